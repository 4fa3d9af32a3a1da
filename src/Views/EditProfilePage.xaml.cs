/*
 * Code-behind for a Xamarin.Forms page that loads its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditProfilePage : ContentPage
    {
        public EditProfilePage()
        {
            // Builds the controls declared in XAML; they are unset until this runs.
            InitializeComponent();
        }
    }
}
