/*
 * Backs the settings page with navigation commands for four sub-pages, a log-out flow and a
 * support email prefilled with device details. CurrentVersion is read from VersionTracking each
 * time the page is navigated to and is copied into the email body. Log-out asks for confirmation,
 * signs the user out of Firebase Auth and resets navigation to the login page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Elmezo.Entity.Enums;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Essentials;

namespace Elmezo.ViewModels
{
    public class SettingsPageViewModel : ViewModelBase
    {
        #region -- Private helpers --

        private readonly INavigationService _navigationService;
        
        #endregion
        
        #region -- Public properties --

        private string _currentVersion;
        public string CurrentVersion
        {
            get => _currentVersion;
            set
            {
                if (string.Equals(_currentVersion, value, StringComparison.Ordinal))
                    return;
                
                _currentVersion = value;
                OnPropertyChanged();
            }
        }
        #endregion
        
        #region -- Overrides --

        /// <summary>
        /// Each read of these properties builds a new DelegateCommand over the matching method.
        /// </summary>
        public ICommand NavigateToEditProfilePageCommand => new DelegateCommand(async () => await NavigateToEditProfilePage());
        public ICommand NavigateToTimerSettingsPageCommand => new DelegateCommand(async () => await NavigateToTimerSettingsPage());
        public ICommand NavigateToAcknowledgementsPageCommand => new DelegateCommand(async () => await NavigateToAcknowledgementsPage());
        
        public ICommand NavigateToAboutPageCommand => new DelegateCommand(async () => await NavigateToAboutPage());
        public ICommand EmailUsCommand => new DelegateCommand(async () => await EmailUs());
        public ICommand LogOutCommand => new DelegateCommand(async () => await LogOut());
        
        public SettingsPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;
        }
        
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Refreshed on every navigation to the page; the setter's ordinal comparison skips the
            // notification when the version has not changed.
            CurrentVersion = VersionTracking.CurrentVersion;
        }

        #endregion

        #region -- Private helpers --

        /// <summary>
        /// These relative URIs push the page onto the current navigation stack instead of replacing
        /// it.
        /// </summary>
        private async Task NavigateToEditProfilePage() => await _navigationService.NavigateAsync("EditProfilePage");

        private async Task NavigateToTimerSettingsPage() => await _navigationService.NavigateAsync("TimerSettingsPage");

        private async Task NavigateToAcknowledgementsPage() => await _navigationService.NavigateAsync("AcknowledgementsPage");

        private async Task NavigateToAboutPage() => await _navigationService.NavigateAsync("AboutPage");

        #endregion
        #region -- Commands --

        public async Task LogOut()
        {
            ConfirmConfig confirmConfig = new ConfirmConfig
            {
                Title = "",
                Message = "Are you sure you want to log out?",
                OkText = "Yes, log out",
                CancelText = "No, stay logged in"
            };
            
            // Declining only closes the dialog, with no other effect.
            if (await UserDialogs.Instance.ConfirmAsync(confirmConfig))
            {
                // Sign-out happens first; the leading slash in /LoginPage then replaces the whole
                // navigation stack, so the signed-in pages are not left behind it.
                Plugin.FirebaseAuth.CrossFirebaseAuth.Current.Instance.SignOut();
                await _navigationService.NavigateAsync("/LoginPage");
            }
        }

        public async Task EmailUs()
        {
            try
            {
                var deviceModel = DeviceInfo.Model;
                var manufacturer = DeviceInfo.Manufacturer;
                var versionString = DeviceInfo.VersionString;
                var platform = DeviceInfo.Platform;
                var idiom = DeviceInfo.Idiom;
                
                var stringBuilder = new StringBuilder(); 
                // The body starts with a placeholder line and blank lines for the user's
                // description, followed by the device block.
                stringBuilder.Append("--- Describe your issue here ---");
                stringBuilder.Append("\n\n\n\n\n--- Kindly keep the details below ---\n\n\n");
                stringBuilder.Append($"Device: {manufacturer} - {deviceModel}\n");
                stringBuilder.Append($"Platform: {platform} {versionString}\n");
                // CurrentVersion holds whatever OnNavigatedTo last stored; if it is still null,
                // the interpolation writes nothing after the label.
                stringBuilder.Append($"App Version: {CurrentVersion}\n");
                
                var message = new EmailMessage
                {
                    Subject = "Kyubr App - Issue",
                    Body = stringBuilder.ToString(),
                    To = new List<string>() { "support@mail.example" }
                };
                // Opens the mail composer with this subject, body and one recipient; failures
                // other than an unsupported feature fall through to the generic alert below.
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException)
            {
                // Email is not supported on this device
                UserDialogs.Instance.Alert("Feature is not supported on the device.", "Not supported", "OK");
            }
            catch (Exception)
            {
                // Some other exception occurred
                UserDialogs.Instance.Alert("Something went wrong.", "Oops", "OK");
            }
        }
        
        #endregion
    }
}
