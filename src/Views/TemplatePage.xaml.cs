/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TemplatePage : ContentPage
    {
        public TemplatePage()
        {
            // Builds the XAML-defined content; named elements are unavailable before this call.
            InitializeComponent();
        }
    }
}
