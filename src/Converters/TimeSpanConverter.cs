using System;
using System.Globalization;
using Elmezo.Helpers;
using Xamarin.Forms;

namespace Elmezo.Converters
{
    /// <summary>
    /// Shows a solve time as text; TimeSpan.MaxValue shows as "DNF".
    /// </summary>
    public class TimeSpanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is TimeSpan timeSpan ? timeSpan.ConvertToString() : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
