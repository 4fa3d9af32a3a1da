/*
 * Drives email-and-password sign-in against Firebase Authentication and the user repository, and
 * also offers account creation, password reset and a contact email. Login checks connectivity and
 * input, then signs in. Unverified users go to an email-sent page, and the verification mail is
 * resent at most once per 60-second countdown, which toggles IsResendEmailEnabled. Verified users
 * are loaded into CurrentAppUser. If no display name is set they go to player creation; otherwise
 * AppSettings is loaded from Firestore once and they continue to the tabbed pages, flagged as just
 * started.
 */
using Elmezo.Repositories;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Plugin.FirebaseAuth;
using System.Linq;
using Plugin.CloudFirestore;
using Prism.Navigation;
using Xamarin.Essentials;
using System.Timers;
using Prism.Commands;

namespace Elmezo.ViewModels
{
    public class LoginPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IUserRepository _userRepository;

        /// <summary>
        /// A new timer is created by each StartTimerCountdown call; it ticks once a second until
        /// the countdown reaches zero.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// Seconds left before a resend is allowed again; set back to 60 when it reaches zero.
        /// </summary>
        private int _countSeconds = 60;

        #region --- Public properties ---

        private string _email;
        public string Email
        {
            get { return _email; }
            set
            {
                if (string.Equals(_email, value, StringComparison.Ordinal))
                    return;

                _email = value;

                OnPropertyChanged(nameof(Email));
            }
        }

        private string _password;
        public string Password
        {
            get { return _password; }
            set
            {
                if (string.Equals(_password, value, StringComparison.Ordinal))
                    return;

                _password = value;

                OnPropertyChanged(nameof(Password));
            }
        }

        private string _isRememberMe;
        public string IsRememberMe
        {
            get { return _isRememberMe; }
            set
            {
                if (string.Equals(_isRememberMe, value, StringComparison.Ordinal))
                    return;

                _isRememberMe = value;

                OnPropertyChanged(nameof(IsRememberMe));
            }
        }

        private string _currentVersion;
        public string CurrentVersion
        {
            get { return _currentVersion; }
            set
            {
                if (string.Equals(_currentVersion, value, StringComparison.Ordinal))
                    return;

                _currentVersion = value;

                OnPropertyChanged(nameof(CurrentVersion));
            }
        }

        /// <summary>
        /// Starts true so the first unverified login sends a mail, and stays false while the
        /// countdown runs.
        /// </summary>
        private bool _isResendEmailEnabled = true;
        public bool IsResendEmailEnabled
        {
            get { return _isResendEmailEnabled; }
            set
            {
                if (_isResendEmailEnabled == value)
                    return;

                _isResendEmailEnabled = value;

                OnPropertyChanged(nameof(IsResendEmailEnabled));
            }
        }
        #endregion

        #region --- Public command properties ---
        public ICommand LoginCommand => new DelegateCommand(async () => await Login());

        public ICommand ContinueWithGoogleCommand => new DelegateCommand(async () => await ContinueWithGoogle());

        public ICommand ContinueWithFacebookCommand => new DelegateCommand(async () => await ContinueWithFacebook());

        public ICommand NavigateToCreateAccountPageCommand => new DelegateCommand(async () => await NavigateToCreateAccountPage());

        public ICommand NavigateToForgotPasswordPageCommand => new DelegateCommand(async () => await NavigateToForgotPasswordPage());

        public ICommand EmailUsCommand => new DelegateCommand(async () => await EmailUs());
        #endregion

        public LoginPageViewModel(INavigationService navigationService, IUserRepository userRepository)
            : base(navigationService)
        {
            _navigationService = navigationService;
            _userRepository = userRepository;

            // Read once, at construction, from the installed app version.
            CurrentVersion = VersionTracking.CurrentVersion;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // A caller can prefill the address by passing it under the key "Email".
            if (parameters.ContainsKey(nameof(Email)))
                Email = parameters[nameof(Email)].ToString();
        }

        #region --- Private helpers ---

        public async Task Login()
        {
            try
            {
                // When the base check reports no connection, this method returns without a message
                // of its own.
                if (!IsConnectedToInternet())
                    return;

                if (string.IsNullOrWhiteSpace(Email) || string.IsNullOrWhiteSpace(Password))
                {
                    await UserDialogs.Instance.AlertAsync("Please fill all the fields provided.", "Login Failed", "OK");
                    return;
                }

                // The email is trimmed but the password is sent as typed, so spaces around the
                // password count.
                var result = await CrossFirebaseAuth.Current.Instance.SignInWithEmailAndPasswordAsync(Email.Trim(), Password);

                // Sign-in also succeeds for unverified accounts, so verification is checked here,
                // and such users never reach the repository lookup.
                if (!result.User.IsEmailVerified)
                {
                    // While the countdown runs no mail is sent, but the user is still taken to the
                    // confirmation page.
                    if (IsResendEmailEnabled)
                    {
                        // Sent for the account just signed in, which is now the auth instance's
                        // current user.
                        await CrossFirebaseAuth.Current.Instance.CurrentUser.SendEmailVerificationAsync();
                        StartTimerCountdown();
                    }

                    // nameof(result.User.Email) yields "Email", so the address travels under the
                    // same key that OnNavigatedTo here reads.
                    var param = new NavigationParameters
                    {
                        { nameof(result.User.Email), result.User.Email },
                        { "Action", "confirmation" }
                    };

                    await _navigationService.NavigateAsync(nameof(Views.EmailSentPage), param);

                    return;
                }

                // The lookup is keyed by both the email and the Firebase user id.
                var user = await _userRepository.GetUserByEmailAndFirebaseId(result.User.Email, result.User.Uid);

                // Sets the shared session state that other view models read, such as the energy
                // check in PlayOptionsPageViewModel.
                CurrentAppUser.CurrentUser = user;
                CurrentAppUser.CurrentPlayer = new Entity.Player
                {
                    Id = user.Id,
                    Nickname = user.DisplayName,
                    Avatar = user.PhotoUrl
                };

                // An empty display name means no player exists yet. The leading "/" makes the
                // navigation absolute, which resets the stack so the login page is not left
                // behind.
                if (string.IsNullOrEmpty(user.DisplayName))
                {
                    await _navigationService.NavigateAsync($"/{nameof(Views.CreatePlayerPage)}");
                    return;
                }

                // Fetched only while still null. A failed fetch is swallowed and leaves
                // AppSettings null, and a missing snapshot also yields null.
                if(AppConfiguration.AppSettings == null)
                {
                    try
                    {
                        var settings = await CrossCloudFirestore.Current.Instance.Collection("AppSettings")
                                                               .Document("Config")
                                                               .GetAsync();
                        AppConfiguration.AppSettings = settings?.ToObject<Entity.AppSettings>();
                    }
                    catch(Exception)
                    {

                    }
                }

                // PlayOptionsPageViewModel.Initialize looks for this key and shows the care pop-up
                // when it is present.
                var navParam = new NavigationParameters
                {
                    { "IsAppJustStarted", true }
                };

                await NavigateToTabbedPage(navParam);
            }
            catch (FirebaseAuthException ex)
            {
                // The rate limit is recognised only by this exact message text; every other auth
                // error is reported as a wrong email or password.
                if (ex.Message.Contains("We have blocked all requests from this device due to unusual activity. Try again later."))
                {
                    await UserDialogs.Instance.AlertAsync("We already sent a verification email. Please try again later.", "Too many requests", "OK");
                    return;
                }

                await UserDialogs.Instance.AlertAsync("Incorrect email or password.", "Login failed", "OK");
            }
            finally
            {
                // Runs on every exit, including the early returns above.
                IsBusy = false;
            }
        }

        private async Task ContinueWithGoogle()
        {
            await UserDialogs.Instance.AlertAsync("To implement soon!", "", "OK");
        }

        private async Task ContinueWithFacebook()
        {
            await UserDialogs.Instance.AlertAsync("To implement soon!", "", "OK");
        }

        public async Task NavigateToCreateAccountPage()
        {
            await _navigationService.NavigateAsync(nameof(Views.CreateAccountPage));
        }

        private async Task NavigateToForgotPasswordPage()
        {
            await _navigationService.NavigateAsync(nameof(Views.ForgotPasswordPage));
        }

        /// <summary>
        /// Disables resending and starts a one-second timer whose handler turns resending back on
        /// after 60 ticks.
        /// </summary>
        private void StartTimerCountdown()
        {
            IsResendEmailEnabled = false;

            _timer = new Timer
            {
                Interval = 1000
            };

            _timer.Elapsed += OnTimedEvent;
            _timer.Enabled = true;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so IsResendEmailEnabled
        /// changes off the UI thread.
        /// </summary>
        private void OnTimedEvent(Object sender, ElapsedEventArgs e)
        {
            _countSeconds = _countSeconds - 1;

            // For example, starting at 60, the sixtieth tick brings the count to 0, about a minute
            // after the mail was sent.
            if (_countSeconds == 0)
            {
                // Stop the timer and reset countdown
                _timer.Stop();
                _countSeconds = 60;

                IsResendEmailEnabled = true;
            }
        }

        /// <summary>
        /// Opens the device mail composer with a fixed subject and recipient; any failure,
        /// including no mail support, is ignored without a message.
        /// </summary>
        public async Task EmailUs()
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = "Contact Kyubr",
                    To = new System.Collections.Generic.List<string>()
                    {
                        "contact@kyubr.example"
                    }
                };
                await Xamarin.Essentials.Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException)
            {
                // Email is not supported on this device
            }
            catch (Exception)
            {
                // Some other exception occurred
            }
        }
        #endregion
    }
}
