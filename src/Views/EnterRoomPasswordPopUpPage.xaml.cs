/*
 * Code-behind for a compiled-XAML Rg.Plugins popup page with no logic of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnterRoomPasswordPopUpPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public EnterRoomPasswordPopUpPage()
        {
            // Builds the controls declared in the page's XAML markup.
            InitializeComponent();
        }
    }
}
