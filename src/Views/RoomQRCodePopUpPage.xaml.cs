using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    /// <summary>
    /// To handle QRCode PopUp
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomQRCodePopUpPage : PopupPage
    {
        /// <summary>
        /// Constructor 
        /// </summary>
        public RoomQRCodePopUpPage()
        {
            // Builds the XAML-declared view; bindings resolve against the view model wired by
            // Prism's ViewModelLocator.
            InitializeComponent();
        }
    }
}
