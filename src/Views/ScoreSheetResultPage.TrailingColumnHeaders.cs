/*
 * Supplies header templates for the attempt 3 to 5, best, worst and average columns by passing a
 * label to CreateHeaderTemplate, and looks up the accent color.
 */
using Rg.Plugins.Popup.Extensions;
using Syncfusion.SfDataGrid.XForms;
using System.Reactive.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    using DataTemplate = Xamarin.Forms.DataTemplate;

    public partial class ScoreSheetResultPage : ContentPage
    {
        /// <summary>
        /// Each read calls CreateHeaderTemplate again, because the property is expression-bodied
        /// and does not keep a template.
        /// </summary>
        private DataTemplate Attempt3HeaderTemplate => CreateHeaderTemplate("3");

        private DataTemplate Attempt4HeaderTemplate => CreateHeaderTemplate("4");

        private DataTemplate Attempt5HeaderTemplate => CreateHeaderTemplate("5");

        private DataTemplate BestHeaderTemplate => CreateHeaderTemplate("Best");

        private DataTemplate WorstHeaderTemplate => CreateHeaderTemplate("Worst");

        private DataTemplate AverageHeaderTemplate => CreateHeaderTemplate("Ave");

        private Color GetAccentColor()
        {
            // The page's AccentColor entry is used when present; otherwise the application-wide
            // resource is used.
            if (Resources != null && Resources.TryGetValue("AccentColor", out var value))
                return (Color)value;
            return (Color)Application.Current.Resources["AccentColor"];
        }
    }
}
