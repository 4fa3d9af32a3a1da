/*
 * Popup view model that receives a Room through navigation and exposes it as a QR code payload and
 * as a copyable room ID. OnNavigatedTo sets CurrentRoom and builds QRCodeValue from it, and
 * CopyToClipboard reads the same CurrentRoom later. This means the copy command depends on the
 * room having arrived in the navigation parameters first.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

using Acr.UserDialogs;

using Elmezo.Entity;

using Prism.Commands;
using Prism.Navigation;

using Xamarin.Essentials;

namespace Elmezo.ViewModels
{
    public class RoomQRCodePopUpPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;

        private Room _currentRoom;
        public Room CurrentRoom
        {
            get => _currentRoom;
            set
            {
                if (object.Equals(_currentRoom, value))
                    return;

                _currentRoom = value;
                OnPropertyChanged(nameof(CurrentRoom));
            }
        }

        private string _qrCodeValue;
        public string QRCodeValue
        {
            get => _qrCodeValue;
            set
            {
                if (string.Equals(_qrCodeValue, value, StringComparison.Ordinal))
                    return;

                _qrCodeValue = value;
                OnPropertyChanged(nameof(QRCodeValue));
            }
        }

        /// <summary>
        /// Starts true; nothing in this class changes it.
        /// </summary>
        private bool _isQRVisible = true;
        public bool IsQRVisible
        {
            get => _isQRVisible;
            set
            {
                if (_isQRVisible == value)
                    return;

                _isQRVisible = value;
                OnPropertyChanged(nameof(IsQRVisible));
            }
        }

        public ICommand CopyToClipboardCommand
        {
            get => new DelegateCommand(async () => await CopyToClipboard());
        }

        public RoomQRCodePopUpPageViewModel(
            INavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        { }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // The key is the string "CurrentRoom". Without it, both CurrentRoom and QRCodeValue
            // stay unset.
            if (parameters.ContainsKey(nameof(CurrentRoom)))
            {
                CurrentRoom = parameters[nameof(CurrentRoom)] as Room;

                // Payload is "KYUBR" followed by tag-style segments. For example, Id 42, private,
                // password "abc" gives
                // KYUBR<RoomId>42</RoomId><Private>True</Private><Password>abc</Password>, with
                // the bool rendered as "True" or "False".
                QRCodeValue = "KYUBR" +
                    $"<RoomId>{CurrentRoom.Id}</RoomId>" +
                    $"<Private>{CurrentRoom.IsPrivate}</Private>" +
                    $"<{nameof(CurrentRoom.Password)}>{CurrentRoom.Password}</{nameof(CurrentRoom.Password)}>";
            }
        }

        private async Task CopyToClipboard()
        {
            // Only the room ID is copied, not the password that the QR payload carries.
            await Clipboard.SetTextAsync(CurrentRoom.Id.ToString());
            await Clipboard.GetTextAsync();

            // Shown for two seconds once the clipboard calls complete.
            UserDialogs.Instance.Toast("Room ID was successfully copied.", TimeSpan.FromSeconds(2));
        }
    }
}
