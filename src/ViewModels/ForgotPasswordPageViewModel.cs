/*
 * Sends a Firebase password-reset email for the typed address. On success it moves to
 * EmailSentPage with that address and the "reset" action, which that page needs to stay open and
 * to resend. Input is checked in order: blank, then connectivity, then format. IsValidEmail does
 * the format check on the trimmed address.
 */
using Elmezo.DependencyService;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.CloudFirestore;
using Plugin.FirebaseAuth;
using Acr.UserDialogs;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Elmezo.ViewModels
{
    public partial class ForgotPasswordPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;

        private string _email;
        public string  Email
        {
            get { return _email; }
            set
            {
                if (string.Equals(_email, value, StringComparison.Ordinal)) return;

                _email = value;
                OnPropertyChanged();
            }
        }

        public ICommand SendEmailCommand => new DelegateCommand(async() => await SendEmail()); 
  
        #region --- Constructor ---

        public ForgotPasswordPageViewModel(INavigationService navigationService)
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

        #endregion

        #region --- Private Helpers ---

        public async Task SendEmail()
        {
            try
            {

                // A blank address returns silently, with no alert and before the connectivity
                // check.
                if (String.IsNullOrWhiteSpace(Email))
                {
                    return;
                }

                // A false result from the base-class connectivity check ends the method with no
                // further message here.
                if (!IsConnectedToInternet())
                {
                    return;
                }

                // Validation, the Firebase call and the navigation parameter all use the trimmed
                // form, so surrounding spaces never reach Firebase.
                var trimmedEmail = Email.Trim();
                if (!IsValidEmail(trimmedEmail))
                {
                    UserDialogs.Instance.Alert("Email is not valid.", null, "OK");
                    return;
                }

                    await CrossFirebaseAuth.Current.Instance.SendPasswordResetEmailAsync(trimmedEmail);
                  
                    NavigationParameters param = new NavigationParameters()

                    {
                        {"Email", trimmedEmail },
                        { "Action", "reset"}
                    };

                    // Relative navigation pushes EmailSentPage above this page, so going back from
                    // there returns here.
                    await _navigationService.NavigateAsync("EmailSentPage", param);

            }
            catch (FirebaseAuthException ex)
            {

                // Every FirebaseAuthException lands here and gets the same not-found message,
                // whatever its actual cause.
                UserDialogs.Instance.Alert("Email was not found. Please try again your different email." ,null,"OK");
                return;
            }
            finally
            {
                IsBusy = false;
            }


        }

        private bool IsValidEmail(string email)
        {
            // Rewrites everything after the first @ with IdnMapping, so a non-ASCII domain becomes
            // its xn-- ASCII form before the pattern check. IdnMapping throws ArgumentException
            // for a domain it cannot map.
            string DomainMapper(Match match)
            {
                var idn = new IdnMapping();
                string domainName = idn.GetAscii(match.Groups[2].Value);
                return match.Groups[1].Value + domainName;
            }

            if (String.IsNullOrWhiteSpace(email))
            {
                return false;
            }

            try
            {
                // The match timeout bounds how long the rewrite can take, and both failures below
                // count as an invalid address.
                email = Regex.Replace(email, @"(@)(.+)$", DomainMapper, RegexOptions.None, TimeSpan.FromMilliseconds(200));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
                // domain name could not be processed (this stage also does some basic validation)
            }
            catch (ArgumentException)
            {
                return false;
                // invalid domain name (workstation name not allowed not accepted as valid)
            }
            try
            {
                return Regex.IsMatch(email, "^[^@\\s]+@[^@\\s]+\\.[^@\\s]+$", RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));

            }
            catch (RegexMatchTimeoutException)
            {
                return false;
                // pattern match timed out
            }
        }

        #endregion

    }
}
