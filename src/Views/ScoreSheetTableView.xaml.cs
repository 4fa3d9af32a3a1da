/*
 * Xamarin.Forms content view whose layout comes from compiled XAML; the constructor only loads it.
 */
using Elmezo.CustomControls;
using Elmezo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScoreSheetTableView : ContentView
    {
        public ScoreSheetTableView()
        {
            // Builds the XAML-declared elements; without it the view stays empty.
            InitializeComponent();
        }
    }
}
