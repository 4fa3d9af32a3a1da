/*
 * Backs the play tab, which offers creating or joining a room, browsing rooms, and two community
 * links. Creating and joining first pass IsOutOfEnergy, which may open a low-energy pop-up in
 * place of the target page. When initialized with the "IsAppJustStarted" key, the tab opens the
 * care pop-up after a one-second pause. Both the energy check and that key depend on state that
 * LoginPageViewModel sets: AppSettings, CurrentUser and the navigation flag.
 */
using System;
using Prism.Navigation;
using Prism.Commands;
using System.Windows.Input;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Elmezo.ViewModels
{
    public class PlayOptionsPageViewModel : TabItemViewModeBase
    {
        private readonly INavigationService _navigationService;

        public ICommand NavigateToCreateRoomPageCommand => new DelegateCommand(async () => await NavigateToCreateRoomPage());

        public ICommand NavigateToJoinRoomOptionsPageCommand => new DelegateCommand(async () => await NavigateToJoinRoomOptions());

        public ICommand NavigateToRoomsPageCommand => new DelegateCommand(async () => await NavigateToRoomsPage());

        public ICommand JoinOurCommunityCommand => new DelegateCommand(async () => await JoinOurCommunity());

        public ICommand FollowFacebookCommand => new DelegateCommand(async () => await FollowFacebook());

        public PlayOptionsPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        /// <summary>
        /// Declared async void because it overrides a void method, so its caller does not wait for
        /// the delay or the pop-up.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            // Set on the way into the tabs after start-up, login or player creation, so the pop-up
            // shows then, not on every visit to the tab.
            if (parameters.ContainsKey("IsAppJustStarted"))
            {
                // The pop-up opens one second after initialization, on top of the tab that is
                // already shown.
                await Task.Delay(1000);
                await _navigationService.NavigateAsync(nameof(Views.CarePopUpPage));
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {

        }

        #region --- Private helpers ----
        private async Task NavigateToCreateRoomPage()
        {
            // Checked before IsBusy is set, so a user out of energy sees the pop-up and IsBusy is
            // not touched.
            if (await IsOutOfEnergy())
                return;

            try
            {
                // The finally block clears IsBusy even if navigation throws.
                IsBusy = true;
                await _navigationService.NavigateAsync(nameof(Views.CreateRoomPage));
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task NavigateToJoinRoomOptions()
        {
            if (await IsOutOfEnergy())
                return;

            await _navigationService.NavigateAsync(nameof(Views.JoinRoomOptionsPopUpPage));
        }

        /// <summary>
        /// With ads enabled a match costs energy, so a user with none left is offered a refill
        /// instead.
        /// </summary>
        private async Task<bool> IsOutOfEnergy()
        {
            // With ads disabled the check passes whatever the energy. With ads enabled, energy 3
            // passes, while 0 or any negative value opens the refill pop-up.
            if (!AppConfiguration.AppSettings.IsAdvertisementEnabled || CurrentAppUser.CurrentUser.Energy > 0)
                return false;

            // Returns true once the pop-up is opened, so callers stop without opening their own
            // page.
            await _navigationService.NavigateAsync(nameof(Views.LowEnergyPopUpPage));
            return true;
        }

        private async Task NavigateToRoomsPage()
        {
            // Unlike creating or joining a room, browsing rooms has no energy check.
            await _navigationService.NavigateAsync(nameof(Views.RoomsPage));
        }

        private async Task JoinOurCommunity()
        {
            try
            {
                // A failure to open the invite link is swallowed, leaving the tab as it was.
                await Browser.OpenAsync("https://discord.gg/example", BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception)
            {

            }
        }

        private async Task FollowFacebook()
        {
            try
            {
                // Same address as the other FollowFacebook handlers; errors are swallowed the same
                // way.
                await Browser.OpenAsync("https://www.facebook.com/example.page", BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception)
            {

            }
        }
        #endregion
    }
}
