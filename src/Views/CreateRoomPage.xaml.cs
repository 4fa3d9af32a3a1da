using Xamarin.Forms;

namespace Elmezo.Views
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class CreateRoomPage : ContentPage
    {
        public CreateRoomPage()
        {
            // Builds the XAML tree; Prism's autowiring supplies the view model as BindingContext.
            InitializeComponent();
        }
    }
}
