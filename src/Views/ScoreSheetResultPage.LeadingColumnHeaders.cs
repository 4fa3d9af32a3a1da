/*
 * Builds the grids' leading column headers and binds the page's controls to view-model members by
 * property name. All four headers come from one label factory, which takes its text colour from
 * the page's accent colour, falling back to the application's. The bind helpers set paths only, so
 * they resolve against whatever BindingContext each control inherits. The two grids share one
 * visibility flag, one of them inverted, so they always show opposite states.
 */
using Elmezo.ViewModels;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;

namespace Elmezo.Views {
    using DataTemplate = Xamarin.Forms.DataTemplate;

    public partial class ScoreSheetResultPage : global::Xamarin.Forms.ContentPage {

        /// <summary>
        /// Evaluated on every access, so an AccentColor in the page's own resources overrides the
        /// application-wide entry.
        /// </summary>
        private Color AccentColor =>
            Resources != null && Resources.TryGetValue("AccentColor", out var color)
                ? (Color)color
                : (Color)Application.Current.Resources["AccentColor"];

        /// <summary>
        /// Each access builds a new template instead of reusing a cached one.
        /// </summary>
        private DataTemplate IndexHeaderTemplate => CreateHeaderTemplate("#");

        private DataTemplate PlayerHeaderTemplate => CreateHeaderTemplate("Player");

        private DataTemplate Attempt1HeaderTemplate => CreateHeaderTemplate("1");

        private DataTemplate Attempt2HeaderTemplate => CreateHeaderTemplate("2");

        private DataTemplate CreateHeaderTemplate(string text) {
            // The lambda runs each time a header label is created, so AccentColor is read then,
            // not when the template is made.
            return new DataTemplate(() => new Label {
                FontFamily = "MontserratSemiBold",
                HorizontalTextAlignment = TextAlignment.Center,
                Text = text,
                TextColor = AccentColor,
                VerticalTextAlignment = TextAlignment.Center
            });
        }

        private static void BindGoBack(BindableObject target, BindableProperty commandProperty) {
            target.SetBinding(commandProperty, nameof(ScoreSheetResultPageViewModel.GoBackCommand));
        }

        private static void BindShareSession(BindableObject target, BindableProperty commandProperty) {
            target.SetBinding(commandProperty, nameof(ScoreSheetResultPageViewModel.ShareSessionCommand));
        }

        private static void BindCurrentEvent(Label label) {
            label.SetBinding(Label.TextProperty, nameof(ScoreSheetResultPageViewModel.CurrentEvent));
        }

        private static void BindAverageOf5Grid(SfDataGrid grid) {
            // Both grids read the same FrozenColumnsCount, so leading columns stay pinned alike in
            // either view.
            grid.SetBinding(SfDataGrid.FrozenColumnsCountProperty, nameof(ScoreSheetResultPageViewModel.FrozenColumnsCount));
            grid.SetBinding(VisualElement.IsVisibleProperty, nameof(ScoreSheetResultPageViewModel.IsAverageOf5));
            grid.SetBinding(SfDataGrid.ItemsSourceProperty, nameof(ScoreSheetResultPageViewModel.PlayerAo5Models));
        }

        private static void BindMeanOf3Grid(SfDataGrid grid) {
            grid.SetBinding(SfDataGrid.FrozenColumnsCountProperty, nameof(ScoreSheetResultPageViewModel.FrozenColumnsCount));
            // When IsAverageOf5 is true this grid hides and the Ao5 grid shows; when it is false
            // the reverse holds.
            grid.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(ScoreSheetResultPageViewModel.IsAverageOf5), converter: new InvertedBoolConverter()));
            grid.SetBinding(SfDataGrid.ItemsSourceProperty, nameof(ScoreSheetResultPageViewModel.PlayerMo3Models));
        }

        private static void BindBanner(View banner) {
            // A dotted path, resolved segment by segment from the banner's binding context.
            banner.SetBinding(VisualElement.IsVisibleProperty, "AppConfiguration.AppSettings.IsBannerAdsEnabled");
        }
    }
}
