/*
 * Turns an event code into a random scramble string using TNoodle puzzle objects. The puzzle
 * objects and the random source are static, so every instance of the class shares them.
 * GenerateScrambles calls GenerateScramble once per attempt on a thread-pool thread and wraps each
 * result in a numbered ScrambleAttempt.
 */
using Elmezo.Entity;
using Elmezo.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TNoodle.Puzzles;

namespace Elmezo.Services
{
    public class ScrambleGenerator : IScrambleGenerator
    {
        // Reuse the same instance of each puzzle to save a few tens of milliseconds.
        private static readonly TwoByTwoCubePuzzle _twoByTwoCubePuzzleInstance = new TwoByTwoCubePuzzle();
        private static readonly ThreeByThreeCubePuzzle _threeByThreeCubePuzzleInstance = new ThreeByThreeCubePuzzle();
        private static readonly FourByFourCubePuzzle _fourByFourCubePuzzleInstance = new FourByFourCubePuzzle();
        private static readonly NoInspectionFiveByFiveCubePuzzle _fiveByFiveCubePuzzleInstance = new NoInspectionFiveByFiveCubePuzzle();
        /// <summary>
        /// The 6x6 and 7x7 cubes have no dedicated types and use the generic CubePuzzle with the
        /// size as its argument.
        /// </summary>
        private static readonly CubePuzzle _sixBySixCubePuzzleInstance = new CubePuzzle(6);
        private static readonly CubePuzzle _sevenBySevenCubePuzzleInstance = new CubePuzzle(7);
        private static readonly PyraminxPuzzle _pyraminxPuzzleInstance = new PyraminxPuzzle();
        private static readonly MegaminxPuzzle _megaminxPuzzleInstance = new MegaminxPuzzle();
        private static readonly SquareOnePuzzle _squareOnePuzzleInstance = new SquareOnePuzzle();
        private static readonly SkewbPuzzle _skewbPuzzleInstance = new SkewbPuzzle();
        private static readonly ClockPuzzle _clockPuzzleInstance = new ClockPuzzle();
        /// <summary>
        /// A separate Random supplies the seed for _random, and _random is then used by every
        /// scramble from every instance.
        /// </summary>
        private static readonly Random _seedGenerator = new Random();
        private static readonly Random _random = new Random(_seedGenerator.Next());

        /// <summary>
        /// Picks the puzzle by an exact, case-sensitive match on eventCode and returns its
        /// scramble. For example, "333", "333oh" and "333bf" all produce ordinary 3x3 scrambles.
        /// </summary>
        public string GenerateScramble(string eventCode)
        {
            string scramble;

            switch (eventCode)
            {
                case "222":
                    scramble = _twoByTwoCubePuzzleInstance.GenerateWcaScramble(_random);
                    break;

                case "333":
                case "333oh":
                case "333bf":
                    scramble = _threeByThreeCubePuzzleInstance.GenerateWcaScramble(_random);
                    break;

                case "444":
                    scramble = _fourByFourCubePuzzleInstance.GenerateWcaScramble(_random);
                    break;

                case "555":
                    scramble = _fiveByFiveCubePuzzleInstance.GenerateWcaScramble(_random);
                    break;

                case "666":
                    scramble = _sixBySixCubePuzzleInstance.GenerateWcaScramble(_random);
                    break;

                case "777":
                    scramble = _sevenBySevenCubePuzzleInstance.GenerateWcaScramble(_random);
                    break;

                case "minx":
                    scramble = _megaminxPuzzleInstance.GenerateWcaScramble(_random);
                    break;

                case "pyram":
                    scramble = _pyraminxPuzzleInstance.GenerateWcaScramble(_random);
                    break;

                case "skewb":
                    scramble = _skewbPuzzleInstance.GenerateWcaScramble(_random);
                    break;

                case "sq1":
                    scramble = _squareOnePuzzleInstance.GenerateWcaScramble(_random);
                    break;

                case "clock":
                    scramble = _clockPuzzleInstance.GenerateWcaScramble(_random);
                    break;
                default:
                    // This branch is reached for null, for empty strings and for any code not
                    // listed above, whatever the message says.
                    throw new Exception("eventCode is null or empty");
            }

            return scramble;
        }

        /// <summary>
        /// Builds one round of attempts numbered 1 to scrambleCount, each with a new Id. The work
        /// runs off the calling thread because generating a scramble can be slow.
        /// </summary>
        public async Task<List<ScrambleAttempt>> GenerateScrambles(string eventCode, int scrambleCount)
        {
            // Only the background delegate writes to this list, and it is returned after the
            // await, so the caller receives it complete.
            var scrambles = new List<ScrambleAttempt>();

            await Task.Run(() =>
            {
                // Attempt numbers start at 1: a scrambleCount of 5 gives attempts 1 to 5, and zero
                // or a negative count gives an empty list. An unknown eventCode throws inside
                // Task.Run, and the await rethrows that exception to the caller.
                for (int x = 1; x <= scrambleCount; x++)
                {
                    var scramble = GenerateScramble(eventCode);

                    scrambles.Add(new ScrambleAttempt()
                    {
                        AttemptNumber = x,
                        Id = Guid.NewGuid(),
                        Scramble = scramble
                    });
                }
            });

            return scrambles;
        }
    }
}
