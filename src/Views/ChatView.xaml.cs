/*
 * Code-behind for a Xamarin.Forms view whose XAML is compiled at build time.
 */
using Prism.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatView : ContentView
    {
        public ChatView()
        {
            // Builds the controls declared in the XAML.
            InitializeComponent();          
        }

    }
}
