/*
 * Page code-behind that passes each grid tap, with its event arguments, to a command on the bound
 * view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    public partial class ScoreSheetResultPage : ContentPage
    {
        public ScoreSheetResultPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Expects BindingContext to be a ScoreSheetResultPageViewModel by the time a tap arrives.
        /// </summary>
        void dataGrid_GridTapped(object sender, Syncfusion.SfDataGrid.XForms.GridTappedEventArgs e)
        {
            (this.BindingContext as ViewModels.ScoreSheetResultPageViewModel).DataGridTappedCommand.Execute(e);
        }
    }
}
