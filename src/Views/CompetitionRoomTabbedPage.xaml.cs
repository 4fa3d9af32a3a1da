/*
 * Builds a content page from compiled XAML and blocks the hardware back button, so users cannot
 * leave it by going back.
 */
using Elmezo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elmezo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompetitionRoomTabbedPage : ContentPage
    {
        public CompetitionRoomTabbedPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returning true marks the press as handled, so Xamarin.Forms does not pop the page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Do not execute anything: disable the back button:
            return true;
        }
    }
}
