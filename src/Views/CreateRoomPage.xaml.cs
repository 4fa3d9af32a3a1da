using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateRoomPage : ContentPage
    {
        public CreateRoomPage()
        {
            // Builds the XAML tree; Prism's autowiring supplies the view model as BindingContext.
            InitializeComponent();
        }
    }
}
