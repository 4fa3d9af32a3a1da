/*
 * Code-behind for a popup page whose layout is defined in XAML compiled at build time.
 */
using Prism.Mvvm;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventSelectionPopUpPage : PopupPage
    {
        public EventSelectionPopUpPage()
        {
            // Creates the XAML-declared elements; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
