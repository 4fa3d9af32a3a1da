using Xamarin.Forms;

namespace Elmezo.Views
{
    public partial class ScoreSheetView : ContentView
    {
        /// <summary>
        /// Each read builds a new DataTemplate.
        /// </summary>
        private DataTemplate SecondSolveHeaderTemplate => CreateHeaderTemplate("2");

        private DataTemplate ThirdSolveHeaderTemplate => CreateHeaderTemplate("3");

        private DataTemplate BestHeaderTemplate => CreateHeaderTemplate("Best");

        private DataTemplate WorstHeaderTemplate => CreateHeaderTemplate("Worst");

        private DataTemplate AverageHeaderTemplate => CreateHeaderTemplate("Ave");

        private DataTemplate CreateHeaderTemplate(string text)
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    FontFamily = "MontserratSemiBold",
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = text,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // The colour is looked up each time the template creates a label, so every header
                // gets the accent in effect at that moment.
                label.TextColor = GetAccentColor();
                return label;
            });
        }

        private Color GetAccentColor()
        {
            object value;
            // An AccentColor in this view's own resources overrides the application-wide one.
            if (Resources != null && Resources.TryGetValue("AccentColor", out value))
            {
                return (Color)value;
            }
            // The indexer throws if the key is absent, and the cast throws if the value is not a
            // Color.
            return (Color)Application.Current.Resources["AccentColor"];
        }
    }
}
