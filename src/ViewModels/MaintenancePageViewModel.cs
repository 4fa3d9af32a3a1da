/*
 * Backs a page whose one action opens a fixed Facebook page in the browser the system prefers. The
 * page holds no state and does nothing on arrival or departure.
 */
using System;
using Prism.Navigation;
using Xamarin.Essentials;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;

namespace Elmezo.ViewModels
{
    public class MaintenancePageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;

        public ICommand FollowFacebookCommand => new DelegateCommand(async () => await FollowFacebook());

        public MaintenancePageViewModel(INavigationService navigationService)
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

        private async Task FollowFacebook()
        {
            try
            {
                // SystemPreferred lets the platform choose its preferred browser view. Any
                // exception is swallowed, so the user stays on this page with no message.
                await Browser.OpenAsync("https://www.facebook.com/example.page", BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception)
            {

            }
        }
    }
}
