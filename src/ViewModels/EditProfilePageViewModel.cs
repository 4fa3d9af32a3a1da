/*
 * Lets the user edit their nickname, photo and country on a copy of the current user. Initialize
 * takes the copy through Clone, and OnNavigatedTo applies avatar, photo and country choices
 * returned from popup pages. SaveProfileAsync validates the nickname and uploads a new photo when
 * one was picked. It then saves the copy under the current user's Id, and only after that makes it
 * CurrentAppUser.CurrentUser with a matching new Player.
 */
using Elmezo.Entity;
using Elmezo.Repositories;
using Elmezo.Model;
using Prism.Navigation;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Plugin.FirebaseStorage;
using Prism.Commands;

namespace Elmezo.ViewModels
{
    public class EditProfilePageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IUserRepository _userRepository;
        private Stream _stream;
        /// <summary>
        /// The upload happens only when this is false and _isPhotoUpdated is true, that is, when a
        /// photo came back and no bundled avatar was chosen after it.
        /// </summary>
        private bool _isPhotoFromLocal;
        /// <summary>
        /// Set only when a stream arrives and never cleared. If a photo is picked and then a
        /// bundled avatar, this stays true, but _isPhotoFromLocal being true skips the upload.
        /// </summary>
        private bool _isPhotoUpdated;
        private bool _isFirstLoad;
        CountryModel _selectedCountry;

        private User _tempCurrentUser;
        /// <summary>
        /// All edits go to this object; CurrentAppUser.CurrentUser is swapped for it only after a
        /// successful save.
        /// </summary>
        public User TempCurrentUser 
        { 
            get => _tempCurrentUser; 
            set
            {
                if (Equals(_tempCurrentUser, value))
                    return;

                _tempCurrentUser = value;
                OnPropertyChanged(nameof(ClearCountryCommand));
                OnPropertyChanged();
            }
        }

        public ICommand SelectAvatarCommand =>
            new DelegateCommand(async () => await SelectAvatar());

        public ICommand SaveProfileCommand =>
            new DelegateCommand(async () =>await SaveProfileAsync());

        public ICommand SelectCountryCommand =>
            new DelegateCommand(async () => await SelectCountry());

        public ICommand ClearCountryCommand =>
            new DelegateCommand(ClearCountry);

        public EditProfilePageViewModel(INavigationService navigationService, IUserRepository UserRepository)
            : base(navigationService)
        {
            _navigationService = navigationService;
            _userRepository = UserRepository;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // Runs once when the page is created; later returns from popups go through
            // OnNavigatedTo and change this same copy.
            TempCurrentUser = CurrentAppUser.CurrentUser.Clone();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {           
            // Any error while reading the parameters is ignored, leaving the copy as it was up to
            // that point.
            try
            {
                _isFirstLoad = true;
                if (parameters.ContainsKey("SelectedAvatar"))
                {
                    // Update the avatar
                    TempCurrentUser.PhotoUrl = parameters["SelectedAvatar"].ToString();
                    _isPhotoFromLocal = true;
                }

                if (parameters.ContainsKey("SelectedCountry"))
                {
                    // The country is stored as the parameter's string form.
                    TempCurrentUser.Country = parameters["SelectedCountry"].ToString();
                }

                // PhotoPath is read after SelectedAvatar, so if both arrive together the photo
                // wins.
                if (parameters.ContainsKey("PhotoPath"))
                {
                    TempCurrentUser.PhotoUrl = parameters["PhotoPath"].ToString();
                    _isPhotoFromLocal = false;
                }

                if (parameters.ContainsKey("Stream"))
                {
                    _stream = parameters["Stream"] as Stream;
                    _isPhotoUpdated = true;
                }
            }
            catch (Exception)
            {               
            }
            finally
            {
                _isFirstLoad = false;
            }
        }

        public async Task SaveProfileAsync()
        {
            // A save still running (IsBusy is raised by IsConnectedToInternet) ignores another tap.
            if (IsBusy)
                return;

            try
            {
                if (!IsConnectedToInternet())
                    return;

                // Validations
                if (string.IsNullOrWhiteSpace(TempCurrentUser.DisplayName))
                {
                    await UserDialogs.Instance.AlertAsync("Please enter your nickname.", "Nickname required", "OK");
                    return;
                }

                // Nickname will only accept alphanumeric characters, 3-30 chars long.
                Regex nicknamePattern = new Regex("^[a-zA-Z0-9]+$");
                // For example "Al" fails on length and "Ann-Marie" fails on the hyphen.
                if (TempCurrentUser.DisplayName.Length < 3 || TempCurrentUser.DisplayName.Length > 30 || !nicknamePattern.IsMatch(TempCurrentUser.DisplayName))
                {
                    await UserDialogs.Instance.AlertAsync("Nickname should be 3-30 characters and does not contain any special character.", string.Empty, "OK");
                    return;
                }

                // If a new photo stream was provided instead of a local avatar.
                if (!_isPhotoFromLocal && _isPhotoUpdated)
                {
                    // The picked photo's stream is closed when the upload ends.
                    using (_stream)
                        await CrossFirebaseStorage.Current
                                            .Instance
                                            .RootReference
                                            .Child("ProfileImages")
                                            .Child($"{CurrentAppUser.CurrentUser.Id}.jpg")
                                            .PutStreamAsync(_stream);

                    var uri = await CrossFirebaseStorage.Current
                                            .Instance
                                            .RootReference
                                            .Child("ProfileImages")
                                            .Child($"{CurrentAppUser.CurrentUser.Id}.jpg")
                                            .GetDownloadUrlAsync();

                    // The uploaded object's URL replaces the local path in the copy, so a URL is
                    // what gets saved.
                    TempCurrentUser.PhotoUrl = uri.ToString();
                }

                // The record is keyed by CurrentAppUser.CurrentUser.Id as a string.
                await _userRepository.AddOrUpdateUserById(CurrentAppUser.CurrentUser.Id.ToString(), TempCurrentUser);

                // The alert is awaited, so the in-memory swap and navigation happen only after the
                // user dismisses it.
                await UserDialogs.Instance.AlertAsync("Profile was saved successfully.", "Success", "OK");

                // Update the current user and player
                CurrentAppUser.CurrentUser = TempCurrentUser;
                // A new Player is built instead of updating the old one, so other fields of the
                // previous CurrentPlayer, such as its room Id or status, are not carried over.
                CurrentAppUser.CurrentPlayer = new Player()
                {
                    Id = TempCurrentUser.Id,
                    Nickname = TempCurrentUser.DisplayName,
                    Avatar = TempCurrentUser.PhotoUrl,
                };
                await _navigationService.GoBackAsync();
            }
            catch (Exception)
            {
                // Failures from upload, save or navigation all end in this generic alert, which is
                // not awaited.
                UserDialogs.Instance.Alert("Something went wrong.", "Oops", "OK");
            }
            finally
            {
                IsBusy = false;
            }            
        }

        async Task SelectAvatar()
        {
            await _navigationService.NavigateAsync("AvatarSelectionPopUpPage");
        }

        /// <summary>
        /// OnNavigatedTo reads a choice returned under "SelectedCountry".
        /// </summary>
        async Task SelectCountry()
        {
            await _navigationService.NavigateAsync("CountrySelectionPopUpPage");
        }

        void ClearCountry()
        {
            // Clears the country on the copy only; it is stored with the next SaveProfileAsync.
            TempCurrentUser.Country = null;
        }
    }
}
