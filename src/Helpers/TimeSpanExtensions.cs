/*
 * Formats a solve time for display, choosing the shortest pattern that still shows every nonzero
 * unit.
 */
using System;

namespace Elmezo.Helpers
{
    public static class TimeSpanExtensions
    {
        public static string ConvertToString(this TimeSpan elapsedTime)
        {
            // TimeSpan.MaxValue is the DNF marker that PlayerModel.CalculateAverage returns.
            if (elapsedTime == TimeSpan.MaxValue)
            {
                return "DNF";
            }
            // Only the Hours component is printed, so whole days are not shown.
            if (elapsedTime.Hours > 0)
            {
                return elapsedTime.ToString(@"hh\:mm\:ss\.ff");
            }
            if (elapsedTime.Minutes >= 10)
            {
                return elapsedTime.ToString(@"mm\:ss\.ff");
            }
            else if (elapsedTime.Minutes > 0)
            {
                // For example, 65.3 seconds gives "1:05.30".
                return elapsedTime.ToString(@"m\:ss\.ff");
            }
            else if (elapsedTime.Seconds >= 10)
            {
                return elapsedTime.ToString(@"ss\.ff");
            }
            else
            {
                // For example, 9.5 seconds gives "9.50".
                return elapsedTime.ToString(@"s\.ff");
            }
        }
    }
}
