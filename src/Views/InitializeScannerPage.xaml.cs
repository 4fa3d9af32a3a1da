/*
 * Code-behind for a Xamarin.Forms content page whose layout comes from XAML.
 */
namespace Elmezo.Views {
    public partial class InitializeScannerPage : global::Xamarin.Forms.ContentPage {
        
        public InitializeScannerPage() {
            // Loads the XAML-defined controls; without it the page shows nothing.
            this.InitializeComponent();
        }
    }
}
