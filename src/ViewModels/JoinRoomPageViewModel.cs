/*
 * Lets the player join a game room by scanning a QR code, pasting, or typing a room ID, then
 * applies the admission rules and moves to the lobby. Scanning and typing both reduce the input to
 * a GUID-formatted ID and pass it to JoinRoomId. That method loads the room through the room
 * repository and rejects rooms that are missing, in progress or full. It sends private rooms to a
 * password popup; otherwise it sets the current player's role, adds the player if not already
 * listed, and navigates to LobbyPage. CurrentAppUser supplies the signed-in user and player that
 * this flow reads and updates.
 */
using Elmezo.DependencyService;
using Elmezo.Entity;
using Elmezo.Repositories;
using Prism.Commands;
using Prism.Navigation;
using Syncfusion.SfDataGrid.XForms;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.CloudFirestore;
using Plugin.FirebaseAuth;
using System.Linq;
using Acr.UserDialogs;
using Plugin.CloudFirestore.Attributes;

namespace Elmezo.ViewModels
{
    public partial class JoinRoomPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IPlayerRepository _playerRepository;
        private readonly IRoomRepository _roomRepository;

        private string _roomIdEntered;

        public string RoomIdEntered
        {
            get { return _roomIdEntered; }
            set
            {
                if (string.Equals(_roomIdEntered, value, StringComparison.Ordinal)) return;

                _roomIdEntered = value;
                OnPropertyChanged();
            }
        }

        public ICommand ScanQRCodeCommand => new DelegateCommand(async() => await ScanQRCode()); 
        public ICommand PasteCodeCommand => new DelegateCommand(async() => await PasteCode()); 
        public ICommand JoinRoomCommand => new DelegateCommand(async() => await JoinRoom()); 
  
        #region --- Constructor ---

        public JoinRoomPageViewModel(INavigationService navigationService,
                                     IPlayerRepository playerRepository,
                                     IRoomRepository roomRepository)
            : base(navigationService)
        {
            _navigationService = navigationService;
            _playerRepository = playerRepository;
            _roomRepository = roomRepository;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {

        }

        #endregion

        #region --- Private Helpers ---

        private async Task ScanQRCode()
        {
            try
            {
                 // Permission is requested only when its status is Unknown; any other status,
                 // including denied, goes straight on to scanning.
                 if (await Permissions.CheckStatusAsync<Permissions.Camera>() == PermissionStatus.Unknown)
                {
                    await Permissions.RequestAsync<Permissions.Camera>();
                }

                // Scanning goes through the IQrScanningService registered with Xamarin's
                // DependencyService. A null result is reported as a scan failure.
                string qrCode = await Xamarin.Forms.DependencyService.Get<IQrScanningService>().ScanAsync();
                
                if (qrCode == null)
                {
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Something went wrong in scanning QR code.", string.Empty, "OK");
                    return;
                }

                // Codes without this marker are rejected before the connectivity check or any
                // parsing.
                if (!qrCode.Contains("KYUBR"))
                {
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("The QR code scanned was invalid.", string.Empty, "OK");
                    return;
                }

                if (!IsConnectedToInternet())
                {
                    return;
                }

                // The room ID is the text between the <RoomId> and </RoomId> tags in the scanned
                // code.
                string roomId = GetValueFromQrCode(qrCode, "RoomId");

                // TryParse keeps malformed IDs away from the repository. The parsed Guid is not
                // used; the original string is passed on.
                if (!Guid.TryParse(roomId, out Guid result))
                {
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("The room ID is invalid.", string.Empty, "OK");
                    return;
                }

                await JoinRoomId(roomId);

            }
            catch (Exception ex)
            {
                // Any exception from the permission check, scanning or parsing ends in this one
                // generic alert.
                UserDialogs.Instance.Alert("Something went wrong in scanning QR code.", string.Empty, "OK");
            }
            finally 
            {
                IsBusy = false;
            }
            
        }

        private async Task PasteCode()
        {
            // Only text content replaces the entered ID; JoinRoom validates it when the join
            // command runs.
            if ( Clipboard.HasText)
            {
                RoomIdEntered = await Clipboard.GetTextAsync();
            }
        }

        private async Task JoinRoom()
        {
            // Spaces are removed anywhere in the input, so an ID typed or pasted with spaces still
            // parses. A null entry stays null and fails TryParse.
            string roomId = RoomIdEntered?.Replace(" ", string.Empty);

            if (!Guid.TryParse(roomId, out Guid result))
            {
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("The room ID is invalid.", string.Empty, "OK");
                return;
            }

            await JoinRoomId(roomId);
        }

        private string GetValueFromQrCode(string qrCode, string valueToLookFor)
        {
            int addedLength = ("<" + valueToLookFor + ">").Length;
            int fromIndex = qrCode.IndexOf("<" + valueToLookFor + ">");
            int lastIndex = qrCode.IndexOf("</" + valueToLookFor + ">");

            int length = ("</" + valueToLookFor + ">").Length;
            // The closing tag is one character longer than the opening tag, so length - 1 equals
            // the opening tag's length and count spans exactly the text between the tags. For
            // "<RoomId>abc</RoomId>", fromIndex 0 and lastIndex 11 give count 11 - 9 - 0 + 1 = 3,
            // and Substring(8, 3) returns "abc".
            int count = lastIndex - length - fromIndex + 1;

            return qrCode.Substring(fromIndex + addedLength, count);
        }

        private async Task JoinRoomId(string roomId)
        {
            try
            {
                // Checked again here because typed IDs from JoinRoom reach this method without the
                // scan path's check.
                if (!IsConnectedToInternet())
                {
                    return;
                }

                Room foundRoom = await _roomRepository.GetRoomById(roomId);

                if (foundRoom == null)
                {
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Room was not found.", string.Empty, "OK");
                    return;
                }


                // Statuses are compared as exact, case-sensitive strings; any other status may be
                // joined.
                if (foundRoom.Status == "Playing" || foundRoom.Status == "Loading")
                {
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("The players in room are currently playing.", string.Empty, "OK");
                    return;
                }

                // Private rooms stop here and the popup receives the room object. The capacity
                // check and joining steps below are skipped on this path.
                if (foundRoom.IsPrivate)
                {
                    NavigationParameters passwordParam = new NavigationParameters()
                    {
                        {"CurrentRoom", foundRoom }
                    };

                    await _navigationService.NavigateAsync("EnterRoomPasswordPopUpPage", passwordParam);
                    return;
                }

                // Fetched once, so the capacity check and the already-listed check both work from
                // the same list.
                var playerList = await _playerRepository.GetAllPlayersInRoomAsync(roomId);

                // A full room still lets in a player who is already listed in it.
                if (playerList.Count() >= foundRoom.MaxPlayers && !playerList.Any(p => p.Id == CurrentAppUser.CurrentUser.Id))
                {
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Room is full.", string.Empty, "OK");
                    return;
                }

              

                // A room whose Id equals the current user's Id counts as that user's own room, so
                // they become a Ready host. Everyone else joins as a NotReady joiner.
                if (foundRoom.Id == CurrentAppUser.CurrentUser.Id)
                {
                    CurrentAppUser.CurrentPlayer.PlayerStatus = "Ready";
                    CurrentAppUser.CurrentPlayer.PlayerRole = "Host";
                }
                else
                {
                    CurrentAppUser.CurrentPlayer.PlayerStatus = "NotReady";
                    CurrentAppUser.CurrentPlayer.PlayerRole = "Joiner";
                }

                // Players already listed are not written again. A rejoin leaves the stored record
                // as it was, while the local player object still gets the role set above.
                if (!playerList.Any(p => p.Id == CurrentAppUser.CurrentUser.Id))
                {
                    await _playerRepository.AddOrUpdatePlayerInRoomAsync(foundRoom.Id, CurrentAppUser.CurrentPlayer);
                }

                // Set on the shared player object whether or not the player was newly added.
                CurrentAppUser.CurrentPlayer.CurrentRoomId = foundRoom.Id;

                NavigationParameters param = new NavigationParameters()
                    {
                        {"CurrentRoom", foundRoom }
                    };

                // The absolute URI resets the stack to NavPage/LobbyPage and passes the room
                // object itself.
                await _navigationService.NavigateAsync("/NavPage/LobbyPage", param);
                return;
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.Alert("Something went wrong in joining the room ", string.Empty, "OK");
            }
            finally
            {
                // Cleared on every exit, including each early return.
                IsBusy = false;
            }
        }
        #endregion

    }
}
