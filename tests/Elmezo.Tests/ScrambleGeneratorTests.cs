/*
 * Tests that the scramble generator gives each event code in Moves scrambles made only of that
 * puzzle's moves, and that an unknown code throws. Each scramble is split on whitespace, and every
 * token must match the event's pattern in full.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Elmezo.Services;
using Xunit;

namespace Elmezo.Tests
{
    public class ScrambleGeneratorTests
    {
        // Each event code ScrambleGenerator handles, with the pattern every move of its puzzle matches.
        static readonly Dictionary<string, string> Moves = new Dictionary<string, string>
        {
            ["222"] = "[RUF]['2]?",
            ["333"] = "[RLUDFB]['2]?",
            ["333oh"] = "[RLUDFB]['2]?",
            ["333bf"] = "[RLUDFB]['2]?",
            ["444"] = "[RLUDFB]w?['2]?",
            ["555"] = "[RLUDFB]w?['2]?",
            ["666"] = "3?[RLUDFB]w['2]?|[RLUDFB]['2]?",
            ["777"] = "3?[RLUDFB]w['2]?|[RLUDFB]['2]?",
            ["minx"] = "[RD](\\+\\+|--)|U'?",
            ["pyram"] = "[ULRBulrb]'?",
            ["skewb"] = "[RULB]'?",
            ["sq1"] = "\\(-?[0-6],-?[0-6]\\)|/",
            ["clock"] = "(UR|DR|DL|UL|U|R|D|L|ALL)[0-6][+-]|y2|UR|DR|DL|UL",
        };

        [Fact]
        public void EveryEventGivesMovesOfItsPuzzleAndAnUnknownCodeThrows()
        {
            var generator = new ScrambleGenerator();
            // Scrambles are random, so each event is drawn twenty times to catch moves that come
            // up only now and then.
            foreach (var (code, move) in Moves)
                for (int i = 0; i < 20; i++)
                {
                    var scramble = generator.GenerateScramble(code);
                    // A null separator splits on any whitespace, and RemoveEmptyEntries drops the
                    // empty tokens that double spaces would leave.
                    var moves = scramble.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    Assert.NotEmpty(moves);
                    // The group inside ^( )$ anchors every alternative. Without it, ^a|b$ would
                    // anchor only the first alternative at the start and the last at the end.
                    var wrong = moves.Where(m => !Regex.IsMatch(m, $"^({move})$")).ToList();
                    Assert.True(wrong.Count == 0, $"{code}: {string.Join(" ", wrong)} in {scramble}");
                }
            // Each token may be either a pair or "/", so this also requires at least one (x,y)
            // pair in a Square-1 scramble.
            Assert.Contains(",", generator.GenerateScramble("sq1"));

            // Assert.Throws<Exception> passes only when the type is exactly Exception, so a
            // derived exception for these codes would fail the test.
            foreach (var code in new[] { "3x3", "", null })
                Assert.Throws<Exception>(() => generator.GenerateScramble(code));
        }
    }
}
