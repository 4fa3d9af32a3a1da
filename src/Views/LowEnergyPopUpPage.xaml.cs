/*
 * Defines a popup page whose content comes entirely from its XAML.
 */
using Rg.Plugins.Popup.Pages;

namespace Elmezo.Views
{
    public partial class LowEnergyPopUpPage : PopupPage
    {
        public LowEnergyPopUpPage()
        {
            // Builds the page from its paired XAML markup.
            InitializeComponent();
        }
    }
}
