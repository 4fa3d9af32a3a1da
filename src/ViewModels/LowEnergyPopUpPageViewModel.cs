/*
 * Lets a user get their energy refilled, by watching a rewarded ad when ads are enabled or
 * directly otherwise. AdStatus works as a small state machine driven by the ad plugin's events and
 * by ExecuteActionCommand: Loading, then Success or Failed, then Rewarded once energy is refilled,
 * after which the same command closes the pop-up. The ad event handlers are attached in
 * OnNavigatedTo and detached in OnNavigatedFrom.
 */
using Elmezo.Repositories;
using MarcTron.Plugin;
using MarcTron.Plugin.Extra;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;

namespace Elmezo.ViewModels
{
    public class LowEnergyPopUpPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IUserRepository _userRepository;

        private string _adStatus;
        public string AdStatus
        {
            get => _adStatus;
            set
            {
                if (string.Equals(_adStatus, value, StringComparison.Ordinal))
                {
                    return;
                }

                _adStatus = value;
                OnPropertyChanged();
            }
        }

        public ICommand ExecuteActionCommand => new DelegateCommand(async () =>
        {
            await ExecuteAction();
        });

        public LowEnergyPopUpPageViewModel(INavigationService navigationService, IUserRepository userRepository)
            :base(navigationService)
        {
            _navigationService = navigationService;
            _userRepository = userRepository;
        }

        #region --- Overrides ---
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Removing a handler that was never attached, as when ads are disabled, has no effect
            // on a C# event.
            CrossMTAdmob.Current.OnRewardedOpened -= OnRewardedOpened;
            CrossMTAdmob.Current.OnRewardedImpression -= OnRewardedImpression;
            CrossMTAdmob.Current.OnUserEarnedReward -= OnUserEarnedReward;
            CrossMTAdmob.Current.OnRewardedLoaded -= OnRewardedLoaded;
            CrossMTAdmob.Current.OnRewardedFailedToLoad -= OnRewardedFailedToLoad;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (AppConfiguration.AppSettings.IsAdvertisementEnabled)
            {
                CrossMTAdmob.Current.LoadRewarded("YOUR_REWARDED_AD_UNIT_ID", null);
                // ExecuteAction ignores taps while the status is Loading.
                AdStatus = "Loading";

                CrossMTAdmob.Current.OnRewardedOpened += OnRewardedOpened;
                CrossMTAdmob.Current.OnRewardedImpression += OnRewardedImpression;
                CrossMTAdmob.Current.OnUserEarnedReward += OnUserEarnedReward;
                CrossMTAdmob.Current.OnRewardedLoaded += OnRewardedLoaded;
                CrossMTAdmob.Current.OnRewardedFailedToLoad += OnRewardedFailedToLoad;
            }
            else
            {
                // With no ads to watch, the energy is claimed as when an ad fails to load.
                AdStatus = "Failed";
            }
        }
        #endregion

        private void OnRewardedFailedToLoad(object sender, MTEventArgs e)
        {
            AdStatus = "Failed";
        }

        private void OnRewardedLoaded(object sender, EventArgs e)
        {
            AdStatus = "Success";
        }

        /// <summary>
        /// Energy is refilled before the status changes, so the action turns into closing only
        /// after the write has completed.
        /// </summary>
        private async void OnUserEarnedReward(object sender, MTEventArgs e)
        {
            await RefillPlayerEnergy();
            AdStatus = "Rewarded";
        }

        private void OnRewardedImpression(object sender, EventArgs e)
        {
        }

        private void OnRewardedOpened(object sender, EventArgs e)
        {
        }

        private async Task RefillPlayerEnergy()
        {
            // The repository write comes first, so if it throws the local energy value stays
            // unchanged; both set the value to 5.
            await _userRepository.UpdateUserEnergy(CurrentAppUser.CurrentUser, 5);
            CurrentAppUser.CurrentUser.Energy = 5;
        }

        private async Task ExecuteAction()
        {
            // Success means an ad is loaded: tapping shows it, and the reward arrives later
            // through OnUserEarnedReward.
            if (AdStatus == "Success")
            {
                CrossMTAdmob.Current.ShowRewarded();
            }
            else if (AdStatus == "Failed")
            {
                // Failed covers both a load failure and ads being disabled; the refill is granted
                // without an ad.
                await RefillPlayerEnergy();
                AdStatus = "Rewarded";
            }
            else if (AdStatus == "Rewarded")
            {
                // Only the Rewarded state closes the pop-up.
                await _navigationService.GoBackAsync();
            }
        }
    }
}
