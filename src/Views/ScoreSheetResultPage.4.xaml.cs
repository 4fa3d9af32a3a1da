using Elmezo.Models;
using Elmezo.Utils;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.SfDataGrid.XForms;
using System.Reactive.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    public partial class ScoreSheetResultPage : ContentPage
    {
        /// <summary>
        /// Each access builds a new DataTemplate.
        /// </summary>
        private DataTemplate Solve3HeaderTemplate => CreateHeaderTemplate("3");

        private DataTemplate Solve4HeaderTemplate => CreateHeaderTemplate("4");

        private DataTemplate Solve5HeaderTemplate => CreateHeaderTemplate("5");

        private DataTemplate BestHeaderTemplate => CreateHeaderTemplate("Best");

        private DataTemplate WorstHeaderTemplate => CreateHeaderTemplate("Worst");

        private DataTemplate AverageHeaderTemplate => CreateHeaderTemplate("Ave");

        private DataTemplate CreateHeaderTemplate(string text)
        {
            // The factory runs once per header label, so the accent colour is read at that moment
            // rather than when the template is made.
            return new DataTemplate(() => new Label
            {
                FontFamily = "MontserratSemiBold",
                HorizontalTextAlignment = TextAlignment.Center,
                Text = text,
                TextColor = GetAccentColor(),
                VerticalTextAlignment = TextAlignment.Center
            });
        }

        /// <summary>
        /// The page's own resources are checked first, so a page-level "AccentColor" overrides the
        /// application's; when neither dictionary has the key, the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        private Color GetAccentColor()
        {
            if (Resources != null && Resources.TryGetValue("AccentColor", out var value))
                return (Color)value;
            return (Color)Application.Current.Resources["AccentColor"];
        }
    }
}
