/*
 * Forwards taps on a Syncfusion data grid in this XAML view to the bound view model's tap command.
 */
using Elmezo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfDataGrid.XForms;

namespace Elmezo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScoreSheetView : ContentView
    {
        public ScoreSheetView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Requires BindingContext to be a CompetitionRoomTabbedPageViewModel, and passes the tap
        /// event args unchanged as the command parameter.
        /// </summary>
        private void dataGrid_GridTapped(object sender, GridTappedEventArgs e)
        {
            (BindingContext as CompetitionRoomTabbedPageViewModel).DataGridTappedCommand.Execute(e);
        }
    }
}
