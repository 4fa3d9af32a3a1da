// Stands in for TNoodle.NET's puzzles: random-move scrambles in each puzzle's WCA notation (no random-state search).
using System;
using System.Collections.Generic;
using System.Linq;

namespace TNoodle.Puzzles
{
    public abstract class Puzzle
    {
        /// <summary>One scramble, moves separated by whitespace. The Random may be shared between threads, so it is locked.</summary>
        public string GenerateWcaScramble(Random r)
        {
            lock (r) return string.Join(Separator, Moves(r));
        }

        protected abstract IEnumerable<string> Moves(Random r);

        protected virtual string Separator => " ";

        protected static T Pick<T>(Random r, IList<T> items) => items[r.Next(items.Count)];

        /// <summary>count turns from the axes' moves with the given suffixes, never two on one axis in a row.</summary>
        protected static IEnumerable<string> Turns(Random r, int count, string[][] axes, params string[] suffixes)
        {
            for (int i = 0, last = -1; i < count; i++)
            {
                last = last < 0 ? r.Next(axes.Length) : (last + 1 + r.Next(axes.Length - 1)) % axes.Length;
                yield return Pick(r, axes[last]) + Pick(r, suffixes);
            }
        }
    }

    public class CubePuzzle : Puzzle
    {
        readonly int size;
        readonly string[][] axes;

        public CubePuzzle(int size)
        {
            this.size = size;
            var faces = size == 2 ? new[] { "R", "U", "F" } : new[] { "RL", "UD", "FB" };
            // Slices deeper than the outer layer are wide moves: Rw, then 3Rw... up to half the cube.
            axes = faces.Select(axis => (from face in axis
                                         from depth in Enumerable.Range(1, size / 2)
                                         select depth == 1 ? $"{face}" : depth == 2 ? $"{face}w" : $"{depth}{face}w").ToArray()).ToArray();
        }

        protected override IEnumerable<string> Moves(Random r) =>
            Turns(r, size == 2 ? 11 : size == 3 ? 20 : 20 * (size - 2), axes, "", "'", "2");
    }

    public class TwoByTwoCubePuzzle : CubePuzzle { public TwoByTwoCubePuzzle() : base(2) { } }
    public class ThreeByThreeCubePuzzle : CubePuzzle { public ThreeByThreeCubePuzzle() : base(3) { } }
    public class FourByFourCubePuzzle : CubePuzzle { public FourByFourCubePuzzle() : base(4) { } }
    public class NoInspectionFiveByFiveCubePuzzle : CubePuzzle { public NoInspectionFiveByFiveCubePuzzle() : base(5) { } }

    public class MegaminxPuzzle : Puzzle
    {
        static readonly string[] Signs = { "++", "--" }, UTurns = { "U", "U'" };

        // Seven lines of five R/D pairs, each line ending with U or U'.
        protected override IEnumerable<string> Moves(Random r) =>
            Enumerable.Range(0, 7).Select(_ => string.Join(" ", Enumerable.Range(0, 5)
                .SelectMany(__ => new[] { "R" + Pick(r, Signs), "D" + Pick(r, Signs) }).Concat(new[] { Pick(r, UTurns) })));

        protected override string Separator => "\n";
    }

    public class PyraminxPuzzle : Puzzle
    {
        // Ten face turns, then each tip turned or left alone.
        protected override IEnumerable<string> Moves(Random r) =>
            Turns(r, 10, new[] { new[] { "U" }, new[] { "L" }, new[] { "R" }, new[] { "B" } }, "", "'")
                .Concat("ulrb".Select(tip => Pick(r, new[] { "", $"{tip}", $"{tip}'" })).Where(m => m != ""));
    }

    public class SkewbPuzzle : Puzzle
    {
        protected override IEnumerable<string> Moves(Random r) =>
            Turns(r, 9, new[] { new[] { "R" }, new[] { "U" }, new[] { "L" }, new[] { "B" } }, "", "'");
    }

    public class SquareOnePuzzle : Puzzle
    {
        // Twelve (top,bottom) turns, each followed by a slice "/"; a turn never leaves both layers still.
        protected override IEnumerable<string> Moves(Random r) =>
            Enumerable.Range(0, 12).SelectMany(_ =>
            {
                int top, bottom;
                do { top = r.Next(-5, 7); bottom = r.Next(-5, 7); } while (top == 0 && bottom == 0);
                return new[] { $"({top},{bottom})", "/" };
            });
    }

    public class ClockPuzzle : Puzzle
    {
        static readonly string[] Front = { "UR", "DR", "DL", "UL", "U", "R", "D", "L", "ALL" }, Back = { "U", "R", "D", "L", "ALL" }, Pins = { "UR", "DR", "DL", "UL" };

        static string Turn(Random r, string pins)
        {
            int turn = r.Next(-5, 7);
            return turn < 0 ? $"{pins}{-turn}-" : $"{pins}{turn}+";
        }

        // Turns with the front up, "y2", turns with the back up, then the pins left up.
        protected override IEnumerable<string> Moves(Random r) =>
            Front.Select(p => Turn(r, p)).Concat(new[] { "y2" }).Concat(Back.Select(p => Turn(r, p)))
                .Concat(Pins.Where(_ => r.Next(2) == 0));
    }
}
