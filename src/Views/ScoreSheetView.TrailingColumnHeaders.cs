/*
 * Builds the header cells for the trailing score-sheet columns as centered semibold labels. The
 * accent color is looked up from the view's own resources first, then from the application's.
 */
using Elmezo.Entity;
using Xamarin.Forms;

namespace Elmezo.Views
{
    using DataTemplate = Xamarin.Forms.DataTemplate;

    public partial class ScoreSheetView : ContentView
    {
        /// <summary>
        /// Each read of these properties creates a new template.
        /// </summary>
        public DataTemplate Attempt5HeaderTemplate => CreateHeaderTemplate("5");

        public DataTemplate BestHeaderTemplate => CreateHeaderTemplate("Best");

        public DataTemplate WorstHeaderTemplate => CreateHeaderTemplate("Worst");

        public DataTemplate AverageHeaderTemplate => CreateHeaderTemplate("Ave");

        private DataTemplate CreateHeaderTemplate(string text)
        {
            // The factory runs for every label the template creates, so the color is resolved at
            // that moment, not when the template is built.
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    FontFamily = "MontserratSemiBold",
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = text
                };
                label.TextColor = GetAccentColor();
                label.VerticalTextAlignment = TextAlignment.Center;
                return label;
            });
        }

        private Color GetAccentColor()
        {
            // A view-level AccentColor overrides the application-wide one.
            if (Resources != null && Resources.TryGetValue("AccentColor", out var value))
            {
                return (Color)value;
            }

            return (Color)Application.Current.Resources["AccentColor"];
        }
    }
}
