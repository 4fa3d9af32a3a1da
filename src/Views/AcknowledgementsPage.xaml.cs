/*
 * Code-behind for a content page that does nothing but build its UI from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AcknowledgementsPage : ContentPage
    {
        public AcknowledgementsPage()
        {
            InitializeComponent();
        }
    }
}
