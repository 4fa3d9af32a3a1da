/*
 * Code-behind whose constructor only builds the view declared in its compiled XAML.
 */
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomsPage 
    {
        public RoomsPage()
        {
            InitializeComponent();
        }
    }
}
