/*
 * View model for a profile tab that turns bound commands into page navigation, a confirmed log-out
 * and a pre-filled support email. Each navigation command forwards to the injected navigation
 * service with a page name. Log-out first asks for confirmation, then signs out of Firebase auth
 * and navigates to the login page. The support email reuses CurrentVersion, which the constructor
 * fills once from VersionTracking.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;

using Acr.UserDialogs;

using Prism.Commands;
using Prism.Navigation;

using Plugin.FirebaseAuth;

using Xamarin.Essentials;

namespace Elmezo.ViewModels
{
    public class ProfilePageViewModel : TabItemViewModeBase
    {
        /// <summary>
        /// Kept so the navigation methods below can call it; the same instance is also handed to
        /// the base class.
        /// </summary>
        private readonly INavigationService _navigationService;

        public ICommand NavigateToSettingPageCommand
        {
            // Each read of the property builds a new DelegateCommand. The async lambda is passed
            // as a plain action, so Execute returns before the navigation finishes.
            get => new DelegateCommand(async () => await NavigateToSettingPage());
        }

        private string _currentVersion;
        public string CurrentVersion
        {
            get => _currentVersion;
            set
            {
                // Ordinal comparison, so setting an equal string raises no PropertyChanged.
                if (string.Equals(_currentVersion, value, StringComparison.Ordinal))
                    return;

                _currentVersion = value;
                OnPropertyChanged(nameof(CurrentVersion));
            }
        }

        public ICommand NavigateToEditProfilePageCommand
        {
            get => new DelegateCommand(async () => await NavigateToEditProfilePage());
        }

        public ICommand NavigateToTimerSettingsPageCommand
        {
            get => new DelegateCommand(async () => await NavigateToTimerSettingsPage());
        }

        public ICommand NavigateToAcknowledgementsPageCommand
        {
            get => new DelegateCommand(async () => await NavigateToAcknowledgementsPage());
        }

        public ICommand NavigateToAboutPageCommand
        {
            get => new DelegateCommand(async () => await NavigateToAboutPage());
        }

        public ICommand NavigateToDonationPageCommand
        {
            get => new DelegateCommand(async () => await NavigateToDonationPage());
        }

        public ICommand EmailUsCommand
        {
            get => new DelegateCommand(async () => await EmailUs());
        }

        public ICommand LogOutCommand
        {
            get => new DelegateCommand(async () => await LogOut());
        }

        public ProfilePageViewModel(
            INavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;

            // Read once here; later changes to the version are not observed.
            CurrentVersion = VersionTracking.CurrentVersion;
        }

        public async Task NavigateToSettingPage() =>
            await _navigationService.NavigateAsync(nameof(Views.SettingsPage));

        private async Task NavigateToEditProfilePage() =>
            await _navigationService.NavigateAsync(nameof(Views.EditProfilePage));

        private async Task NavigateToTimerSettingsPage() =>
            await _navigationService.NavigateAsync(nameof(Views.TimerSettingsPage));

        private async Task NavigateToAcknowledgementsPage() =>
            await _navigationService.NavigateAsync(nameof(Views.AcknowledgementsPage));

        private async Task NavigateToAboutPage() =>
            await _navigationService.NavigateAsync(nameof(Views.AboutPage));

        private async Task NavigateToDonationPage() =>
            await _navigationService.NavigateAsync(nameof(Views.DonationPage));

        public async Task LogOut()
        {
            // ConfirmAsync resolves to true only when "Yes, log out" is picked, so dismissing or
            // choosing "No" leaves the session untouched.
            if (await UserDialogs.Instance.ConfirmAsync("Are you sure you want to log out?", "", "Yes, log out", "No, stay logged in"))
            {
                // Signs out before navigating, so the login page opens with no user signed in.
                CrossFirebaseAuth.Current.Instance.SignOut();
                // The leading slash makes this an absolute Prism navigation, which replaces the
                // navigation stack instead of pushing onto it.
                await _navigationService.NavigateAsync("/LoginPage");
            }
        }

        public async Task EmailUs()
        {
            try
            {
                var deviceModel = DeviceInfo.Model;
                var deviceManufacturer = DeviceInfo.Manufacturer;

                var platformVersion = DeviceInfo.VersionString;
                var platform = DeviceInfo.Platform;

                var idiom = DeviceInfo.Idiom;

                // The body puts a placeholder line, then blank lines, then a marked block of
                // device and app details, so the user types above the details.
                var message = new StringBuilder();
                message.Append("--- Describe your issue here ---");
                message.Append("\n\n\n\n\n--- Kindly keep the details below ---\n\n\n");
                message.Append("Device: " + deviceManufacturer + " - " + deviceModel + "\n");
                message.Append($"Platform: {platform} {platformVersion}\n");
                message.Append("App Version: " + CurrentVersion + "\n");

                var emailMessage = new EmailMessage
                {
                    Subject = "Kyubr App - Issue",
                    Body = message.ToString(),
                    To = new System.Collections.Generic.List<string> { "support@mail.example" }
                };

                // Opens the device's mail composer with the body filled in; the user still has to
                // send it.
                await Email.ComposeAsync(emailMessage);
            }
            catch (FeatureNotSupportedException)
            {
                // ComposeAsync raises this when the device cannot compose email; it is caught
                // before the general handler.
                UserDialogs.Instance.Alert("Feature is not supported on the device.", "Not supported", "OK");
            }
            catch (Exception)
            {
                // Any other failure is shown as a generic alert instead of being rethrown.
                UserDialogs.Instance.Alert("Something went wrong.", "Oops", "OK");
            }
        }
    }
}
