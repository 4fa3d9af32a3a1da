/*
 * Code-behind for a navigation page that adds nothing beyond loading its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavPage : NavigationPage
    {
        public NavPage()
        {
            InitializeComponent();
        }
    }
}
