/*
 * String extensions that turn an event code into its display name and parse a timed result into a
 * TimeSpan. The parse formats cover every string TimeSpanExtensions.ConvertToString writes except
 * "DNF".
 */
using System;
using System.Globalization;
using Elmezo.Model;

namespace Elmezo.Helpers
{
    public static class StringExtensions
    {
        public static string ConvertToEventName(this string eventNameCode)
        {
            // Matching is exact and case-sensitive.
            switch (eventNameCode)
            {
                case "222":
                    return "2x2x2 Cube";

                case "333":
                    return "Rubik's Cube";

                case "333oh":
                    return "Rubik's Cube One Handed";

                case "333bf":
                    return "Rubik's Cube Blindfolded";

                case "444":
                    return "4x4x4 Cube";

                case "555":
                    return "5x5x5 Cube";

                case "666":
                    return "6x6x6 Cube";

                case "777":
                    return "7x7x7 Cube";

                case "minx":
                    return "Megaminx";

                case "pyram":
                    return "Pyraminx";

                case "skewb":
                    return "Skewb";

                case "sq1":
                    return "Square-1";

                case "clock":
                    return "Clock";

                // Unknown codes, including null, get the same name as "333".
                default:
                    return "Rubik's Cube";

            }
        }

        public static TimeSpan ConvertToTimeSpan(this string timeString)
        {
            CultureInfo CI = new CultureInfo("en-US");
            // Each format needs exactly two fraction digits, so "1:05.23" parses as 1 minute 5.23
            // seconds, but "5.2" fails.
            string[] formats = { @"s\.ff",
                @"ss\.ff",
                @"m\:ss\.ff",
                @"mm\:ss\.ff",
                @"h\:mm\:ss\.ff",
                @"hh\:mm\:ss\.ff" };

            // A string that matches no format, such as "DNF", throws FormatException.
            return TimeSpan.ParseExact(timeString, formats, CI.NumberFormat);
        }
    }
}
