using System;
using System.Globalization;
using Xamarin.Forms;

namespace Elmezo.Converters
{
    /// <summary>
    /// True when a value is set, so a view shows only when there is something to show.
    /// </summary>
    public class NullToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string text ? !string.IsNullOrEmpty(text) : value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
