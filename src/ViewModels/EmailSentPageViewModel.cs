/*
 * Backs the page shown after a confirmation or password-reset email goes out. It holds the address
 * and which kind of email was sent, and it keeps a resend disabled for a 60-second countdown.
 * Arriving here starts the countdown and reads the Email and Action parameters. A resend sends the
 * matching Firebase email and restarts the countdown, and each timer tick counts down and
 * re-enables resend at zero. The countdown state is shared between StartTimerCountdown and the
 * tick handler through _countSeconds and _timer.
 */
using Elmezo.DependencyService;
using Prism.Commands;
using Prism.Navigation;
using Syncfusion.SfDataGrid.XForms;
using System;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using Plugin.CloudFirestore;
using Plugin.FirebaseAuth;
using Acr.UserDialogs;
using Elmezo.Entity;


namespace Elmezo.ViewModels
{
    public partial class EmailSentPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;

        /// <summary>
        /// Replaced each time a countdown starts. No SynchronizingObject is set, so its Elapsed
        /// ticks arrive on thread-pool threads.
        /// </summary>
        private System.Timers.Timer _timer;

        private string _email;
        public string Email
        {
            get { return _email; }
            set
            {
                if (string.Equals(_email, value, StringComparison.Ordinal)) return;

                _email = value;
                OnPropertyChanged();
            }
        }

        private string _action;
        public string Action
        {
            get { return _action; }
            set
            {
                if (string.Equals(_action, value, StringComparison.Ordinal)) return;

                _action = value;
                OnPropertyChanged();
            }
        }

        private bool _isResendEmailEnabled;
        public bool IsResendEmailEnabled
        {
            get { return _isResendEmailEnabled; }
            set
            {
                if (_isResendEmailEnabled == value) return;

                _isResendEmailEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Written only by the tick handler. It starts at 0 and first shows 59 one second after a
        /// countdown starts.
        /// </summary>
        private int _secondsToRetry;
        public int SecondsToRetry
        {
            get { return _secondsToRetry; }
            set
            {
                if (_secondsToRetry == value) return;

                _secondsToRetry = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Each read of these properties builds a new DelegateCommand around the same method.
        /// </summary>
        public ICommand ResendEmailCommand => new DelegateCommand(async () => await ResendEmail());
        public ICommand BackToLoginCommand => new DelegateCommand(async () => await BackToLogin());

        #region --- Constructor ---

        public EmailSentPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        #endregion

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Runs before the parameters are read, so resend is disabled from the moment the page
            // appears.
            StartTimerCountdown();

            if (parameters.ContainsKey("Email"))
            {
                Email = parameters["Email"].ToString();
            }

            if (parameters.ContainsKey("Action"))
            {
                Action = parameters["Action"].ToString();
            }

            // Without an Action, ResendEmail has no email type to choose, so the page is left at
            // once.
            if (string.IsNullOrWhiteSpace(Action))
            {
                await _navigationService.GoBackAsync();
            }
        }

        #region --- Private Helpers ---

        public async Task ResendEmail()
        {
            try
            {
                // Keeps a resend from going out while the countdown is still running, even when
                // the method is called directly.
                if (!IsResendEmailEnabled)
                    return;

                if (Action == "confirmation")
                {
                    await CrossFirebaseAuth.Current.Instance.CurrentUser.SendEmailVerificationAsync();
                }

                else if (Action == "reset")
                {
                    await CrossFirebaseAuth.Current.Instance.SendPasswordResetEmailAsync(Email);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync("Something went wrong.", "Oops", "OK");
                }

                // Reached after any of the three branches, including the unknown-action alert, so
                // the countdown restarts in every case.
                StartTimerCountdown();

                await UserDialogs.Instance.AlertAsync($"An email was sent to {Email}.", "Email Sent!", "OK");
            }
            catch (FirebaseAuthException ex)
            {
                // Only this rate-limit message becomes a friendly alert. Any other Firebase error
                // is rethrown to the command's caller.
                if (ex.Message.Contains("We have blocked all requests from this device due to unusual activity. Try again later."))
                {
                    await UserDialogs.Instance.AlertAsync($"We already sent a verification email. Please try again later.", "Too many requests", "OK");

                    return;
                }

                throw;
            }

        }

        private async Task BackToLogin()
        {
            NavigationParameters param = new NavigationParameters()
            {
                { "Email", Email }
            };

            // The leading slash makes Prism reset the stack to NavPage/LoginPage, and the address
            // travels along as the Email parameter.
            await _navigationService.NavigateAsync("/NavPage/LoginPage", param);
        }

        /// <summary>
        /// Seconds left in the current countdown. It is reset to 60 only when it reaches zero, so a
        /// countdown restarted early continues from the current count.
        /// </summary>
        private int _countSeconds = 60;
        /// <summary>
        /// Each call stops the previous timer and starts a new one with its own handler.
        /// </summary>
        private void StartTimerCountdown()
        {
            IsResendEmailEnabled = false;
            _timer?.Dispose();
            _timer = new System.Timers.Timer { Interval = 1000 };
            _timer.Elapsed += OnTimedEvent;
            _timer.Enabled = true;
        }

        private void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            // Example: starting at 60, ticks one second apart give 59, 58 and so on. The sixtieth
            // tick, about 60 s in, reaches 0, stops the timer and enables resend.
            _countSeconds--;

            SecondsToRetry = _countSeconds;

            if (_countSeconds == 0)
            {
                _timer.Stop();

                _countSeconds = 60;

                IsResendEmailEnabled = true;
            }
        }

        #endregion
    }
}
