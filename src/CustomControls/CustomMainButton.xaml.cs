/*
 * Button subclass styled by its paired XAML file, which is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomMainButton : Button
    {
        public CustomMainButton()
        {
            // Applies the XAML-defined properties.
            InitializeComponent();
        }
    }
}
