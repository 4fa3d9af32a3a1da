/*
 * Defines a popup page from the Rg.Plugins.Popup library, with its layout built from XAML markup.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;

using Xamarin.Forms;
namespace Elmezo.Views
{
    public partial class ScrambleStatePopUpPage : PopupPage
    {
        public ScrambleStatePopUpPage()
        {
            // Builds the XAML layout; named elements are unset until this runs.
            InitializeComponent();
        }
    }
}
