/*
 * Defines a popup page with no logic of its own; its content is declared in XAML.
 */
using Rg.Plugins.Popup.Pages;

namespace Elmezo.Views
{
    public partial class JoinRoomOptionsPopUpPage : PopupPage
    {
        public JoinRoomOptionsPopUpPage()
        {
            // Builds the XAML-declared content before the page is shown.
            InitializeComponent();
        }
    }
}
