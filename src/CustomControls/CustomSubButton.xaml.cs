/*
 * A second Button subclass whose look comes from its own build-compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomSubButton : Button
    {
        public CustomSubButton()
        {
            // Applies that XAML's property settings.
            InitializeComponent();
        }
    }
}
