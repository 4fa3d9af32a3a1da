/*
 * Negates a bound boolean both ways, so it serves one-way and two-way bindings alike; null or any
 * non-bool value is read as false and so becomes true.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Elmezo.Converters
{
    public class NegateBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool boolean && boolean);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool boolean && boolean);
        }
    }
}
