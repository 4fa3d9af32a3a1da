/*
 * Defines a tabbed page whose content is built from its compiled XAML markup.
 */
using Elmezo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainTabbedPage : TabbedPage
    {
        public MainTabbedPage()
        {
            // Builds the markup-defined content; it must run before those elements exist.
            InitializeComponent();
        }
    }
}
