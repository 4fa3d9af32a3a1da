/*
 * Xamarin.Forms page whose content comes entirely from its paired XAML markup.
 */
namespace Elmezo.Views {
    using Xamarin.Forms;
    
    
    public partial class NewAppVersionPage : ContentPage {
        
        public NewAppVersionPage() {
            // Loads the XAML-declared controls; without this call the page shows nothing.
            this.InitializeComponent();
        }
    }
}
