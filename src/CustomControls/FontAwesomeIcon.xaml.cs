/*
 * Subclass of Label with no added code; its setup is loaded from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.CustomControls
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FontAwesomeIcon : Label
    {
        public FontAwesomeIcon()
        {
            InitializeComponent();
        }
    }
}
