/*
 * Completes a new player's profile after account creation: the user picks a nickname and either a
 * bundled avatar or a photo, and CreatePlayer saves both. Avatar choices come back as navigation
 * parameters in OnNavigatedTo, which records whether the avatar is a local file name or a photo
 * with a stream to upload. CreatePlayer validates the nickname and uploads the photo to Firebase
 * Storage when needed. It then writes the nickname and image into both CurrentAppUser.CurrentUser
 * and CurrentPlayer, persists the user and opens the tabbed page. Both CurrentAppUser objects must
 * already exist, as CreateAccountPageViewModel sets them.
 */
using FFImageLoading.Config;
using Elmezo.Entity;
using Elmezo.Model;
using Elmezo.Repositories;
using Prism.Navigation;
using Prism.Services.Dialogs;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Plugin.CloudFirestore;
using Plugin.FirebaseStorage;
using Prism.Commands;

namespace Elmezo.ViewModels
{
    public class CreatePlayerPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IUserRepository _userRepository;
        /// <summary>
        /// Photo stream handed over in the "Stream" navigation parameter; CreatePlayer disposes it
        /// after uploading.
        /// </summary>
        private Stream _stream;
        private string _playerAvatar;
        public string PlayerAvatar 
        { 
            get => _playerAvatar;
            set
            {
                if (string.Equals(_playerAvatar, value, StringComparison.Ordinal))
                    return;

                _playerAvatar = value;
                OnPropertyChanged();
            }
        }

        private string _playerNickname;
        public string PlayerNickname 
        { 
            get => _playerNickname;
            set
            {
                if (string.Equals(_playerNickname, value, StringComparison.Ordinal))
                    return;

                _playerNickname = value;
                OnPropertyChanged();
            }
        }

        public ICommand CreatePlayerCommand =>
            new DelegateCommand(async () =>await CreatePlayer());

        public ICommand SelectAvatarCommand =>
            new DelegateCommand(async () => await SelectAvatar());
        
        /// <summary>
        /// Starts true, so without a photo pick the avatar name in PlayerAvatar is saved as is.
        /// </summary>
        private bool _isPhotoFromLocal = true;
        public CreatePlayerPageViewModel(INavigationService navigationService, IUserRepository UserRepository)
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
            // A user with no PhotoUrl yet, such as one just created by CreateAccount, starts with
            // "avatar1.png".
            PlayerAvatar = CurrentAppUser.CurrentUser?.PhotoUrl ?? "avatar1.png";
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("SelectedAvatar"))
            {
                // Update the avatar
                PlayerAvatar = parameters["SelectedAvatar"].ToString();
                _isPhotoFromLocal = true;
            }

            // PhotoPath is handled after SelectedAvatar, so if both arrive in one navigation the
            // photo wins and _isPhotoFromLocal ends false.
            if (parameters.ContainsKey("PhotoPath"))
            {
                PlayerAvatar = parameters["PhotoPath"].ToString();
                _isPhotoFromLocal = false;
            }

            // The stream is kept apart from the path; it is what CreatePlayer uploads when
            // _isPhotoFromLocal is false.
            if (parameters.ContainsKey("Stream"))
            {
                _stream = parameters["Stream"] as Stream;
            }
        }

        public async Task CreatePlayer()
        {
            try
            {
                if (!IsConnectedToInternet())
                    return;
                
                // Validations
                if (string.IsNullOrWhiteSpace(PlayerNickname))
                {
                    await UserDialogs.Instance.AlertAsync("Please enter your nickname.", "Nickname required", "OK");
                    return;
                }

                // Nickname will only accept alphanumeric characters, 3-30 chars long.
                Regex nicknamePattern = new Regex("^[a-zA-Z0-9]+$");
                // For example "Bo" fails on length and "Cuber_1" fails on the underscore; letters
                // outside a-z and A-Z, such as accented ones, also fail.
                if (PlayerNickname.Length < 3 || PlayerNickname.Length > 30 || !nicknamePattern.IsMatch(PlayerNickname))
                {
                    await UserDialogs.Instance.AlertAsync("Nickname should be 3-30 characters and does not contain any special character.", string.Empty, "OK");
                    return;
                }

                // If the photo is not one of the local avatars.
                if (!_isPhotoFromLocal)
                {                     
                    // The file is named after the user Id, so a later upload overwrites the
                    // earlier photo. The download URL can only be fetched after the upload
                    // finishes.
                    // The picked photo's stream is closed when the upload ends.
                    using (_stream)
                        await CrossFirebaseStorage.Current
                                            .Instance
                                            .RootReference
                                            .Child("ProfileImages")
                                            .Child($"{CurrentAppUser.CurrentUser.Id}.jpg")
                                            .PutStreamAsync(_stream);

                    // Reads back the URL of the same ProfileImages/{Id}.jpg object just written.
                    var uri = await CrossFirebaseStorage.Current
                                            .Instance
                                            .RootReference
                                            .Child("ProfileImages")
                                            .Child($"{CurrentAppUser.CurrentUser.Id}.jpg")
                                            .GetDownloadUrlAsync();

                    // Both the user's PhotoUrl and the player's Avatar get the uploaded URL.
                    CurrentAppUser.CurrentUser.PhotoUrl = uri.ToString();
                    CurrentAppUser.CurrentPlayer.Avatar = uri.ToString();
                }
                else
                {
                    // With a local avatar the stored value is the file name itself, such as
                    // "avatar1.png", not a URL.
                    CurrentAppUser.CurrentUser.PhotoUrl = PlayerAvatar;
                    CurrentAppUser.CurrentPlayer.Avatar = PlayerAvatar;
                }                

                CurrentAppUser.CurrentUser.DisplayName = PlayerNickname;
                CurrentAppUser.CurrentPlayer.Nickname = PlayerNickname;

                // Only the user is persisted here; the player object is updated in memory.
                await _userRepository.AddOrUpdateUser(CurrentAppUser.CurrentUser);

                var navParam = new NavigationParameters()
                {
                    { "IsAppJustStarted", true },
                };
                
                // The tabbed page receives IsAppJustStarted = true.
                await NavigateToTabbedPage(navParam);
            }
            catch (Exception)
            {
                // Any failure, including upload or repository errors, ends with this generic
                // alert, which is not awaited.
                UserDialogs.Instance.Alert("Something went wrong.", "Oops", "OK");
            }
            finally
            {
                IsBusy = false;
            }            
        }

        async Task SelectAvatar()
        {
            // OnNavigatedTo reads a choice returned under "SelectedAvatar".
            await _navigationService.NavigateAsync("AvatarSelectionPopUpPage");
        }
    }
}
