/*
 * Backs a pop-up where the user either picks one of twelve bundled avatar image names or supplies
 * a photo from the gallery or camera. Either way the pop-up closes by going back with the choice
 * as navigation parameters. A chosen avatar returns under "SelectedAvatar". A photo is copied into
 * the cache directory and returns as "PhotoPath", together with a read stream opened on it under
 * "Stream". The avatar list is filled on each arrival at the page.
 */
using Prism.Navigation;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.Generic;
using Acr.UserDialogs;
using Prism;
using Prism.Commands;
using Xamarin.Essentials;

namespace Elmezo.ViewModels
{
    public class AvatarSelectionPopUpPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Read stream opened on the chosen photo in SelectPhotoAsync; it is set before
        /// LoadPhotoAsync runs, because that method puts it into the back-navigation parameters.
        /// </summary>
        private Stream _stream;
        /// <summary>
        /// Full path of the cached copy written by LoadPhotoAsync.
        /// </summary>
        private string _photoPath;

        #region --- Public properties ---
        private List<string> _avatars;
        public List<string> Avatars
        {
            get { return _avatars; }
            set
            {
                // The static Equals falls back to reference equality for List, so assigning a new
                // list holding the same names still raises the change.
                if (Equals(Avatars, value))
                    return;

                _avatars = value;

                OnPropertyChanged(nameof(Avatars));
            }
        }
        #endregion



        #region --- Public command properties ---
        /// <summary>
        /// Each read of the property builds a new DelegateCommand, and the async lambda is
        /// fire-and-forget, so the command returns before the photo flow ends.
        /// </summary>
        public ICommand SelectPhotoCommand => new DelegateCommand(async () => await SelectPhotoAsync());

        /// <summary>
        /// The bound parameter is the avatar file name string, which is passed back unchanged.
        /// </summary>
        public ICommand PickAvatarCommand => new DelegateCommand<string>(async (string avatar) => await PickAvatar(avatar));
        #endregion

        public AvatarSelectionPopUpPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Rebuilt on every arrival, so returning to this pop-up resets the list to these
            // twelve names.
            Avatars = new List<string>()
            {
                "avatar1.png",
                "avatar2.png",
                "avatar3.png",
                "avatar4.png",
                "avatar5.png",
                "avatar6.png",
                "avatar7.png",
                "avatar8.png",
                "avatar9.png",
                "avatar10.png",
                "avatar11.png",
                "avatar12.png"
            };
        }

        private async Task SelectPhotoAsync()
        {
            try
            {
                // "Cancel" or dismissing the sheet matches neither option and ends here.
                var action = await UserDialogs.Instance.ActionSheetAsync("Select option", "Cancel", null, null, "Capture Photo", "Pick Photo");

                FileResult photo;

                // These comparisons must match the button titles given to ActionSheetAsync
                // exactly, including case.
                if (action == "Pick Photo")
                    photo = await MediaPicker.PickPhotoAsync();
                else if (action == "Capture Photo")
                    photo = await MediaPicker.CapturePhotoAsync();
                else
                    return;

                // Null means the user left the picker or camera without choosing.
                if (photo == null)
                    return;

                // Opened before the copy, so this stream is separate from the one LoadPhotoAsync
                // opens, reads and disposes.
                _stream = await photo.OpenReadAsync();

                await LoadPhotoAsync(photo);
            }
            catch (FeatureNotSupportedException)
            {
                // Feature is not supported on the device
                UserDialogs.Instance.Alert("Feature is not supported on the device.", "Not supported", "OK");
            }
            catch (PermissionException)
            {
                // Permissions not granted
                UserDialogs.Instance.Alert("Permission not granted on the device.", "Permission denied", "OK");
            }
            catch (Exception)
            {
                // Other error has occurred.
                UserDialogs.Instance.Alert("Something went wrong.", "Oops", "OK");
            }
        }

        private async Task LoadPhotoAsync(FileResult photo)
        {
            if (photo == null)
                return;

            // save the file into local storage
            var newFile = Path.Combine(FileSystem.CacheDirectory, photo.FileName);
            // File.Create truncates, so a shorter photo written over an older file of the same
            // name keeps none of its bytes.
            using (var stream = await photo.OpenReadAsync())
            using (var newStream = File.Create(newFile))
                await stream.CopyToAsync(newStream);

            _photoPath = newFile;

            var param = new NavigationParameters
            {
                { "PhotoPath", _photoPath },
                { "Stream", _stream }
            };

            // Going back closes the pop-up and hands both keys to the page beneath. The cache name
            // comes from the FileResult, so a photo named "a.jpg" lands at CacheDirectory/a.jpg.
            await _navigationService.GoBackAsync(param);
        }

        private async Task PickAvatar(string avatar)
        {
            var param = new NavigationParameters
            {
                { "SelectedAvatar", avatar }
            };

            // This path returns only the avatar name; no photo keys are sent.
            await _navigationService.GoBackAsync(param);
        }
    }
}
