using Elmezo.ViewModels;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    public partial class ScoreSheetResultPage : ContentPage
    {
        /// <summary>
        /// Each call builds a new DataTemplate, and its factory creates a fresh Label every time
        /// the template is realised, so header cells never share one Label.
        /// </summary>
        private DataTemplate CreateWorstHeaderTemplate()
        {
            return new DataTemplate(() => CreateHeaderLabel("Worst"));
        }

        private DataTemplate CreateAverageHeaderTemplate()
        {
            return new DataTemplate(() => CreateHeaderLabel("Ave"));
        }

        private Label CreateHeaderLabel(string text)
        {
            return new Label
            {
                FontFamily = "MontserratSemiBold",
                HorizontalTextAlignment = TextAlignment.Center,
                Text = text,
                TextColor = (Color)FindResource("AccentColor"),
                VerticalTextAlignment = TextAlignment.Center
            };
        }

        /// <summary>
        /// Page resources win over application resources. If neither holds the key, the application
        /// dictionary's indexer throws, so "AccentColor" must exist in one of them.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }
    }
}
