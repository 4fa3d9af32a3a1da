/*
 * Code-behind for a Rg.Plugins.Popup page whose content comes entirely from its compiled XAML.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayerAttemptsPopUpPage : PopupPage
    {
        public PlayerAttemptsPopUpPage()
        {
            // Builds the XAML-defined controls; without this call the popup shows nothing.
            InitializeComponent();
        }
    }
}
