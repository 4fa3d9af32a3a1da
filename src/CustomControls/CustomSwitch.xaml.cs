/*
 * Extends Syncfusion's SfSwitch as a reusable control whose markup is compiled at build time.
 */
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomSwitch : SfSwitch
    {
        public CustomSwitch()
        {
            // Applies the paired XAML markup to this instance.
            InitializeComponent();
        }
    }
}
