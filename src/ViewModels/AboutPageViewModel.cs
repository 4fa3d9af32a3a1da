/*
 * Backs the About page. On each navigation to it, the page shows the installed app version, and
 * two commands open the store listing in the browser and compose a feedback email. Failures from
 * the browser or the email launch are caught and dropped, so a device that lacks either feature
 * leaves the page unchanged.
 */
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace Elmezo.ViewModels
{
    public class AboutPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;

        private string currentVersion;
        public string CurrentVersion
        {
            get => currentVersion;
            set
            {
                // Ordinal comparison skips the change notification when the version text is
                // unchanged.
                if (string.Equals(currentVersion, value, StringComparison.Ordinal))
                    return;
                currentVersion = value;
                OnPropertyChanged(nameof(CurrentVersion));
            }
        }

        /// <summary>
        /// Each read of these properties builds a new command object.
        /// </summary>
        public System.Windows.Input.ICommand RateCommand => new DelegateCommand(async () => await Rate());
        public System.Windows.Input.ICommand EmailUsCommand => new DelegateCommand(async () => await EmailUs());

        public AboutPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Refreshed every time the page is shown, from the version of the running build.
            CurrentVersion = VersionTracking.CurrentVersion;
        }

        private async System.Threading.Tasks.Task Rate()
        {
            try
            {
                await Browser.OpenAsync("https://play.google.com/store/apps/details?id=com.example.app", BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Opens the device mail composer with the subject and recipient filled in, leaving the
        /// body for the user.
        /// </summary>
        public async System.Threading.Tasks.Task EmailUs()
        {
            try
            {
                await Email.ComposeAsync(new EmailMessage
                {
                    Subject = "Kyubr App Feedback",
                    To = new System.Collections.Generic.List<string> { "feedback@mail.example" }
                });
            }
            catch (FeatureNotSupportedException)
            {
                // Email is not supported on this device
            }
            catch (Exception)
            {
            }
        }
    }
}
