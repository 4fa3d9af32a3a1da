using System;
using System.Globalization;
using Xamarin.Forms;

namespace Elmezo.Converters
{
    /// <summary>
    /// Maps an event code to a readable event name; the codes match those in
    /// EventNameCodeToImageConverter.
    /// </summary>
    public class EventNameCodeToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value (a new room has no event yet) falls to the default case.
            switch (value?.ToString())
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
                // Unknown codes show the same name as "333", so an unrecognised event cannot be
                // told apart from that one.
                default:
                    return "Rubik's Cube";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This returns the exception object as the converted value and does not throw it.
            return new NotImplementedException();
        }
    }
}
