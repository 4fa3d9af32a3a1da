/*
 * Code-behind whose only work is building its compiled XAML layout.
 */
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateAccountPage
    {
        public CreateAccountPage()
        {
            // Builds the controls from the markup; named elements stay null until then.
            InitializeComponent();
        }
    }
}
