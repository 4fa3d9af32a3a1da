/*
 * Xamarin.Forms page whose UI comes entirely from its XAML markup.
 */
using Xamarin.Forms;

namespace Elmezo.Views
{
    public partial class CreateRoomPage : ContentPage
    {
        public CreateRoomPage()
        {
            // Builds the XAML-declared controls, which are not usable before this runs.
            InitializeComponent();
        }
    }
}
