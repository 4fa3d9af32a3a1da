/*
 * Builds the settings page from its XAML, which is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage
    {
        public SettingsPage()
        {
            // Must run first so that controls declared in the XAML exist.
            InitializeComponent();
        }
    }
}
