/*
 * A popup page whose content comes from its XAML markup.
 */
using Rg.Plugins.Popup.Pages;

namespace Elmezo.Views
{
    public partial class TemplatePopUpPage : PopupPage
    {
        public TemplatePopUpPage()
        {
            // Builds the XAML-declared content, which stays unloaded without this call.
            InitializeComponent();
        }
    }
}
