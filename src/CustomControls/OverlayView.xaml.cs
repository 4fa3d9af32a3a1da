/*
 * Code-behind for a Grid whose children and layout come from its paired XAML, compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OverlayView : Grid
    {
        public OverlayView()
        {
            InitializeComponent();
        }
    }
}
