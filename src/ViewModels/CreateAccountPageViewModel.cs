/*
 * Registers a new account from the Email, Password and RepeatPassword fields bound on the page.
 * CreateAccount checks the connection and runs IsUserValidated, which in turn calls IsValidEmail.
 * It then creates the Firebase Auth user with the trimmed email and stores a User record through
 * the user repository. An unverified account gets a verification email and goes to EmailSentPage.
 * Otherwise the new user becomes CurrentAppUser's user and player, and the app moves on to
 * CreatePlayerPage, where CreatePlayerPageViewModel fills in the nickname and photo.
 */
using FFImageLoading.Config;
using Elmezo.Entity;
using Elmezo.Repositories;
using Plugin.FirebaseAuth;
using Prism.Navigation;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Prism.Commands;

namespace Elmezo.ViewModels
{
    public class CreateAccountPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IUserRepository _userRepository;

        private string _email;
        public string Email 
        { 
            get => _email;
            set
            {
                if (string.Equals(_email, value, StringComparison.Ordinal))
                    return;

                _email = value;
                OnPropertyChanged();
            }
        }
        private string _password;
        public string Password 
        { 
            get => _password;
            set
            {
                if (string.Equals(_password, value, StringComparison.Ordinal))
                    return;

                _password = value;
                OnPropertyChanged();
            }
        }
        private string _repeatPassword;
        public string RepeatPassword 
        { 
            get => _repeatPassword;
            set
            {
                if (string.Equals(_repeatPassword, value, StringComparison.Ordinal))
                    return;

                _repeatPassword = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each read of the property builds a new DelegateCommand that runs CreateAccount.
        /// </summary>
        public ICommand CreateAccountCommand =>
            new DelegateCommand(async () =>await CreateAccount());
        public CreateAccountPageViewModel(INavigationService navigationService, IUserRepository UserRepository)
            : base(navigationService)
        {
            _navigationService = navigationService;
            _userRepository = UserRepository;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public async Task CreateAccount()
        {
            try
            {
                if (!IsConnectedToInternet())
                    return;
                
                if (!(await IsUserValidated()))
                    return;                    

                // Only the email is trimmed; the password goes to Firebase exactly as typed,
                // spaces included, which matches the untrimmed comparison in IsUserValidated.
                var result = await CrossFirebaseAuth.Current.Instance.CreateUserWithEmailAndPasswordAsync(Email.Trim(), Password);

                if (result == null)
                {
                    await UserDialogs.Instance.AlertAsync("Something went wrong in creating account. Please try again.", "Error", "OK");
                    return;
                }

                // Energy starts at 5 for every new account. DisplayName and PhotoUrl are not set
                // here; CreatePlayer in CreatePlayerPageViewModel writes them later.
                var createdUser = new User()
                {
                     Id = System.Guid.NewGuid(),
                     Email = result.User?.Email,
                     Uid = result.User?.Uid,
                     ProviderId = result.User?.ProviderId,
                     Energy = 5,
                };

                // The record is stored before the verification branch, so it goes to the
                // repository whether or not the email is verified yet.
                await _userRepository.AddOrUpdateUser(createdUser);
                
                // An unverified address stops the flow here: the verification email is sent for
                // the auth service's current user, and EmailSentPage receives the address and the
                // action "confirmation".
                if(!result.User.IsEmailVerified)
                {
                    await CrossFirebaseAuth.Current.Instance.CurrentUser.SendEmailVerificationAsync();

                    var param = new NavigationParameters()
                    {
                        { "Email", result.User.Email },
                        { "Action","confirmation" }
                    };
                    
                    await _navigationService.NavigateAsync("EmailSentPage", param);
                    return;
                }

                
                // CurrentUser and CurrentPlayer share the new Id. CreatePlayerPageViewModel needs
                // both set before it runs, since it writes the nickname and avatar into them.
                CurrentAppUser.CurrentUser = createdUser;
                CurrentAppUser.CurrentPlayer = new Player()
                {                     
                    Id = createdUser.Id,
                    Nickname = createdUser.DisplayName,
                    Avatar = createdUser.PhotoUrl,
                };

                // The leading slash makes this an absolute Prism navigation, which replaces the
                // navigation stack instead of pushing onto it.
                await _navigationService.NavigateAsync("/CreatePlayerPage");
                
            }
            catch (FirebaseAuthException ex)
            {
                // Only this exact Firebase message is shown to the user as is; any other auth
                // error gets the generic text below.
                if (ex.Message.Contains("The email address is already in use by another account."))
                {
                    await UserDialogs.Instance.AlertAsync(ex.Message, "Registration failed", "OK");
                    return;
                }

                await UserDialogs.Instance.AlertAsync("Something went wrong in creating account. Please try again.", "Registration failed", "OK");
            }
            finally
            {
                // Runs on every exit path, including the early returns from failed checks.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure with one alert: empty fields,
        /// then email format, then password match. Email must hold a non-space character, while the
        /// passwords only need to be non-empty, so "   " passes if both fields match.
        /// </summary>
        async Task<bool> IsUserValidated()
        {

            if (string.IsNullOrWhiteSpace(Email) || string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(RepeatPassword))
            {
                await UserDialogs.Instance.AlertAsync("Please fill all the fields provided.", "Registration Failed", "OK");
                return false;
            }


            if (!IsValidEmail(Email.Trim()))
            {
                await UserDialogs.Instance.AlertAsync("Email is not valid.", "Registration Failed", "OK");
                return false;
            }

            // Ordinal string comparison, so "Abc" and "abc" count as different.
            if (Password != RepeatPassword)
            {
                await UserDialogs.Instance.AlertAsync("Password does not match", "Registration Failed", "OK");
                return false;
            }

            return true;
        }

        static bool IsValidEmail(string email)
        {
            // Called by Regex.Replace for the match: group 1 is the "@" and group 2 is everything
            // after it, which IdnMapping.GetAscii turns into its xn-- ASCII form when it holds
            // non-ASCII letters.
            string DomainMapper(Match match)
            {
                var idn = new IdnMapping();
                string domainName = idn.GetAscii(match.Groups[2].Value);
                return match.Groups[1].Value + domainName;
            }

            if (string.IsNullOrWhiteSpace(email))
                return false;

            try
            {
                // The 200 ms timeout bounds the regex time. A timeout, or an ArgumentException
                // from GetAscii for a domain it cannot map, makes the address invalid instead of
                // throwing.
                email = Regex.Replace(email, @"(@)(.+)$", DomainMapper,
                                      RegexOptions.None, TimeSpan.FromMilliseconds(200));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }

            try
            {
                // The match needs no whitespace, exactly one @, and at least one character on each
                // side of the @ and of a dot that follows it.
                return Regex.IsMatch(email,
                    @"^[^@\s]+@[^@\s]+\.[^@\s]+$",
                    RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }
    }
}
