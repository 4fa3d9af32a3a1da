/*
 * Code-behind for a Xamarin.Forms page whose constructor builds its XAML-declared content.
 */
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    public partial class CreatePlayerPage : ContentPage
    {
        public CreatePlayerPage()
        {
            InitializeComponent();
        }
    }
}
