/*
 * Code-behind for a popup page whose layout comes from its compiled XAML.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AvatarSelectionPopUpPage : PopupPage {
        public AvatarSelectionPopUpPage() {
            // Builds the XAML-declared elements, and named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
