using Elmezo.Entity;
using Elmezo.Model;
using Elmezo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Sf = Syncfusion.SfDataGrid.XForms;
using SF = Syncfusion.SfDataGrid.XForms;


namespace Elmezo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScoreSheetView : ContentView
    {
        public ScoreSheetView()
        {
            BuildLayout();
        }

        private void BuildLayout()
        {
            var playersLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            // Binds against the inherited BindingContext, so the view expects a
            // CompetitionRoomTabbedPageViewModel (or one with matching property names) to be set
            // by its parent.
            playersLayout.SetBinding(BindableLayout.ItemsSourceProperty, nameof(CompetitionRoomTabbedPageViewModel.Players));

            var ao5Grid = new SF.SfDataGrid();
            ao5Grid.SetBinding(SF.SfDataGrid.FrozenColumnsCountProperty, nameof(CompetitionRoomTabbedPageViewModel.FrozenColumnsCount));
            ao5Grid.SetBinding(IsVisibleProperty, nameof(CompetitionRoomTabbedPageViewModel.IsAverageOf5));
            ao5Grid.SetBinding(SF.SfDataGrid.ItemsSourceProperty, nameof(CompetitionRoomTabbedPageViewModel.PlayerAo5Models));

            var mo3Grid = new SF.SfDataGrid();
            mo3Grid.SetBinding(SF.SfDataGrid.FrozenColumnsCountProperty, nameof(CompetitionRoomTabbedPageViewModel.FrozenColumnsCount));
            // The two grids share row 1, so exactly one must be visible; the trigger hides this
            // one whenever IsAverageOf5 is true, making it the inverse of the ao5 binding without
            // needing an inverted property or converter.
            var hideWhenAverageOf5 = new DataTrigger(typeof(SF.SfDataGrid))
            {
                Binding = new Binding(nameof(CompetitionRoomTabbedPageViewModel.IsAverageOf5)),
                Value = true
            };
            hideWhenAverageOf5.Setters.Add(new Setter { Property = IsVisibleProperty, Value = false });
            mo3Grid.Triggers.Add(hideWhenAverageOf5);
            mo3Grid.SetBinding(SF.SfDataGrid.ItemsSourceProperty, nameof(CompetitionRoomTabbedPageViewModel.PlayerMo3Models));

            var resultsButton = new Button();
            resultsButton.SetBinding(Button.CommandProperty, nameof(CompetitionRoomTabbedPageViewModel.NavigateToResultsPageCommand));
            resultsButton.SetBinding(IsVisibleProperty, nameof(CompetitionRoomTabbedPageViewModel.IsEndOfMatch));
            resultsButton.SetBinding(Button.TextProperty, nameof(CompetitionRoomTabbedPageViewModel.ResultsButtonText));

            var layout = new Grid();
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Star row gives the grids all height left after the auto-sized players strip and
            // results button.
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            layout.Children.Add(playersLayout, 0, 0);
            layout.Children.Add(ao5Grid, 0, 1);
            // Added after ao5Grid, so it sits on top in the shared cell; this is harmless only
            // because visibility never lets both show at once.
            layout.Children.Add(mo3Grid, 0, 1);
            layout.Children.Add(resultsButton, 0, 2);

            Content = layout;
        }
    }
}
