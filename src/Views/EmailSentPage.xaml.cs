/*
 * Xamarin.Forms page code-behind whose constructor just builds the XAML-defined content.
 */
using Xamarin.Forms;

namespace Elmezo.Views
{
    public partial class EmailSentPage : ContentPage
    {
        public EmailSentPage()
        {
            InitializeComponent();
        }
    }
}
