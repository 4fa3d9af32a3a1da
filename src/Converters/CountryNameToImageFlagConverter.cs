/*
 * Looks up a flag image for a country name by reading the embedded countries.json resource on
 * every call, deserializing it into CountryModel entries and returning the image of the first
 * entry whose name matches. Conversion back returns the value unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Elmezo.Model;

namespace Elmezo.Converters
{
    public class CountryNameToImageFlagConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var countryName = value?.ToString();

            // Null, empty or whitespace-only names return null without touching the resource.
            if (string.IsNullOrWhiteSpace(countryName))
            {
                return null;
            }

            var flag = string.Empty;
            var jsonFile = "countries.json";

            var assembly = IntrospectionExtensions.GetTypeInfo(typeof(CountryNameToImageFlagConverter)).Assembly;
            using (var sr = new StreamReader(assembly.GetManifestResourceStream($"{assembly.GetName().Name}.{jsonFile}")))
            {
                // Matching is exact and case-sensitive, and no match gives null through the ?.
                // operator.
                flag = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CountryModel>>(sr.ReadToEnd()).FirstOrDefault(c => c.name == countryName)?.image;
            }

            return flag;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
