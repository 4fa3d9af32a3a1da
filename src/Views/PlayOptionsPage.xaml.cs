/*
 * Code-behind for a Xamarin.Forms page that builds its XAML-declared layout.
 */
using Xamarin.Forms;

namespace Elmezo.Views
{
    public partial class PlayOptionsPage : ContentPage
    {
        public PlayOptionsPage()
        {
            // Elements named in the XAML exist only after this call.
            InitializeComponent();
        }
    }
}
