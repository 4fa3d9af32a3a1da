/*
 * Backs a page with two outbound links, one to the app's Google Play listing and one to a Facebook
 * page. Each opens in the system-preferred browser, and failures are ignored. The page keeps no
 * state and does nothing on arrival or departure.
 */
using System;
using Prism.Navigation;
using Xamarin.Essentials;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;

namespace Elmezo.ViewModels
{
    public class NewAppVersionPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;

        public ICommand NavigateToPlayStoreCommand => new DelegateCommand(async () => await NavigateToPlayStore());

        public ICommand FollowFacebookCommand => new DelegateCommand(async () => await FollowFacebook());

        public NewAppVersionPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {

        }

        private async Task NavigateToPlayStore()
        {
            try
            {
                // The listing is opened as an ordinary web address through Browser.OpenAsync; any
                // exception leaves the user on this page with no message.
                await Browser.OpenAsync("https://play.google.com/store/apps/details?id=com.example.kyubr", BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception)
            {

            }
        }

        private async Task FollowFacebook()
        {
            try
            {
                // Same address and handling as FollowFacebook in MaintenancePageViewModel and
                // PlayOptionsPageViewModel, so changing the address means changing all three.
                await Browser.OpenAsync("https://www.facebook.com/example.page", BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception)
            {

            }
        }
    }
}
