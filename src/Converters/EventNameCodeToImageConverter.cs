/*
 * Maps an event code, taken as text, to the file name of its SVG image through an exact,
 * case-sensitive switch on the string.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Elmezo.Converters
{
    public class EventNameCodeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value (a new room has no event yet) falls to the default case.
            switch (value?.ToString())
            {
                // These codes are the same as those in EventNameCodeToNameConverter, so a new
                // event needs a case in both switches to get both its image and its name.
                case "222":
                    return "two.svg";
                case "333":
                    return "three.svg";
                case "333oh":
                    return "threeoh.svg";
                case "333bf":
                    return "threebf.svg";
                case "444":
                    return "four.svg";
                case "555":
                    return "five.svg";
                case "666":
                    return "six.svg";
                case "777":
                    return "seven.svg";
                case "minx":
                    return "minx.svg";
                case "pyram":
                    return "pyram.svg";
                case "skewb":
                    return "skewb.svg";
                case "sq1":
                    return "sq1.svg";
                case "clock":
                    return "clock.svg";
                // Unknown codes land here too, and so does a case mismatch: "333OH" gives 333.svg
                // rather than threeoh.svg.
                default:
                    return "333.svg";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new NotImplementedException();
        }
    }
}
