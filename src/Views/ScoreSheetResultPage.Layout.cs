/*
 * Builds the results page in code: title bar, event labels, two score grids switched by
 * IsAverageOf5, and an ad.
 */
using Elmezo.CustomControls;
using MarcTron.Plugin.Controls;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Mvvm;

namespace Elmezo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScoreSheetResultPage : ContentPage
    {
        /// <summary>
        /// Both grids share dataGrid_GridTapped and frozen-column binding; they differ only in
        /// attempt columns and source.
        /// </summary>
        private void InitializeComponent()
        {
            ViewModelLocator.SetAutowireViewModel(this, true);
            NavigationPage.SetHasBackButton(this, false);

            var titleView = new CustomTitleView();
            titleView.SetValue(CustomTitleView.TitleProperty, "Results");
            titleView.LeftIcon = (string)Application.Current.Resources["fa-arrow-left"];
            titleView.SetBinding(CustomTitleView.LeftIconCommandProperty, new Binding("GoBackCommand"));
            titleView.RightIcon = (string)Application.Current.Resources["fa-share-alt"];
            titleView.SetBinding(CustomTitleView.RightIconCommandProperty, new Binding("ShareSessionCommand"));
            NavigationPage.SetTitleView(this, titleView);

            var layout = new StackLayout();

            var eventLabel = new Label
            {
                Margin = new Thickness(20, 10, 20, 0),
                FontFamily = "MontserratSemiBold",
                FontSize = (double)Application.Current.Resources["FontSizeBody"]
            };
            eventLabel.SetBinding(Label.TextProperty, new Binding("CurrentEvent",
                converter: (IValueConverter)Application.Current.Resources["EventNameCodeToNameConverter"]));
            layout.Children.Add(eventLabel);

            var hintLabel = new Label
            {
                Margin = new Thickness(20, 0),
                FontSize = (double)Application.Current.Resources["FontSizeCaption"],
                Text = "Swipe to view table. \nTap the time to see the solve summary."
            };
            layout.Children.Add(hintLabel);

            var average5Grid = new SfDataGrid
            {
                Margin = new Thickness(20, 0, 10, 0),
                AutoGenerateColumns = false,
                ColumnSizer = ColumnSizer.None,
                FrozenRowsCount = 1
            };
            average5Grid.SetBinding(SfDataGrid.FrozenColumnsCountProperty, new Binding("FrozenColumnsCount"));
            average5Grid.GridTapped += dataGrid_GridTapped;
            average5Grid.SetBinding(IsVisibleProperty, new Binding("IsAverageOf5"));
            average5Grid.SetBinding(SfDataGrid.ItemsSourceProperty, new Binding("PlayerAo5Models"));
            average5Grid.GridStyle = new DefaultStyle
            {
                AlternatingRowColor = (Color)Application.Current.Resources["RoyalBlueLight"],
                GridLinesVisibility = GridLinesVisibility.Horizontal,
                HeaderBackgroundColor = (Color)Application.Current.Resources["RoyalBlueSecondary"]
            };
            foreach (var (mappingName, header) in new[] { ("Position", IndexHeaderTemplate), ("PlayerName", PlayerHeaderTemplate),
                ("S1", Attempt1HeaderTemplate), ("S2", Attempt2HeaderTemplate), ("S3", Attempt3HeaderTemplate), ("S4", Attempt4HeaderTemplate),
                ("S5", Attempt5HeaderTemplate), ("Best", BestHeaderTemplate), ("Worst", WorstHeaderTemplate), ("Ave", AverageHeaderTemplate) })
            {
                average5Grid.Columns.Add(new GridTextColumn { MappingName = mappingName, HeaderTemplate = header });
            }
            layout.Children.Add(average5Grid);

            var mean3Grid = new SfDataGrid
            {
                Margin = new Thickness(20, 0, 10, 0),
                AutoGenerateColumns = false,
                ColumnSizer = ColumnSizer.None,
                FrozenRowsCount = 1
            };
            mean3Grid.SetBinding(SfDataGrid.FrozenColumnsCountProperty, new Binding("FrozenColumnsCount"));
            mean3Grid.GridTapped += dataGrid_GridTapped;
            mean3Grid.SetBinding(IsVisibleProperty, new Binding("IsAverageOf5",
                converter: (IValueConverter)Application.Current.Resources["NegateBoolConverter"]));
            mean3Grid.SetBinding(SfDataGrid.ItemsSourceProperty, new Binding("PlayerMo3Models"));
            mean3Grid.GridStyle = new DefaultStyle
            {
                AlternatingRowColor = (Color)Application.Current.Resources["RoyalBlueLight"],
                GridLinesVisibility = GridLinesVisibility.Horizontal,
                HeaderBackgroundColor = (Color)Application.Current.Resources["RoyalBlueSecondary"]
            };
            foreach (var (mappingName, header) in new[] { ("Position", IndexHeaderTemplate), ("PlayerName", PlayerHeaderTemplate),
                ("S1", Attempt1HeaderTemplate), ("S2", Attempt2HeaderTemplate), ("S3", Attempt3HeaderTemplate),
                ("Best", BestHeaderTemplate), ("Worst", WorstHeaderTemplate), ("Ave", AverageHeaderTemplate) })
            {
                mean3Grid.Columns.Add(new GridTextColumn { MappingName = mappingName, HeaderTemplate = header });
            }
            layout.Children.Add(mean3Grid);

            var adView = new MTAdView
            {
                Margin = new Thickness(20, 20, 20, 10),
                BackgroundColor = (Color)Application.Current.Resources["ColorLighterGray"],
                HeightRequest = 60,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            adView.SetValue(MTAdView.AdsIdProperty, "ca-app-pub-0000000000000000/0000000000");
            adView.SetBinding(IsVisibleProperty, new Binding("AppConfiguration.AppSettings.IsBannerAdsEnabled"));
            layout.Children.Add(adView);

            Content = layout;
        }
    }
}
