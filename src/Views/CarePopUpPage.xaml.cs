/*
 * Code-behind for a popup page built on Rg.Plugins.Popup, with its layout in build-time-compiled
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Elmezo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarePopUpPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public CarePopUpPage()
        {
            // Creates the controls declared in the XAML; they do not exist until this runs.
            InitializeComponent();
        }
    }
}
