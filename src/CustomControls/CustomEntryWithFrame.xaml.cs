/*
 * Code-behind for a Frame-derived control whose content is built by compiled XAML in
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomEntryWithFrame : Frame
    {
        public CustomEntryWithFrame()
        {
            InitializeComponent();
        }
    }
}
