/*
 * Handles a scanned QR code. It checks that the code carries the expected marker text, takes the
 * value between <RoomId> and </RoomId>, checks that it parses as a Guid, and then tries to join
 * that room. Joining looks the room up through IRoomRepository and turns the user away when the
 * room is missing, playing or full. Otherwise it assigns the current player a role and status and
 * stores a joiner through IPlayerRepository. On success navigation resets to the lobby with the
 * room passed as CurrentRoom. IsBusy gates the whole path, and any exception ends in one generic
 * alert.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Elmezo.Entity;
using Elmezo.Entity.Enums;
using Elmezo.Repositories;
using Prism;
using Prism.AppModel;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Prism.Commands;
using Xamarin.Forms;

namespace Elmezo.ViewModels
{
    public class ScannerPageViewModel : ViewModelBase
    {
        #region -- Private helpers --

        private readonly INavigationService _navigationService;
        private readonly IRoomRepository _roomRepository;
        private readonly IPlayerRepository _playerRepository;
        
        #endregion

        #region -- Commands --

        public ICommand OnScanResultCommand => new DelegateCommand<string>(async (qrCodeValue) => await OnScanResult(qrCodeValue));
        public ICommand ScannerPageNavigateToTabbedPageCommand => new DelegateCommand(async () => await ScannerPageNavigateToTabbedPage());

        #endregion

        #region -- Overrides --

        public ScannerPageViewModel(INavigationService navigationService,
                                    IRoomRepository roomRepository, 
                                    IPlayerRepository playerRepository)
            : base(navigationService)
        {
            _navigationService = navigationService;
            _roomRepository = roomRepository;
            _playerRepository = playerRepository;
        }
        
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
        }
        
        #endregion

        #region -- Public methods --

        private async Task ScannerPageNavigateToTabbedPage()
        {
            NavigationParameters parameters = new NavigationParameters
            {
                {"IsFromScannerPage", true}
            };
            // The leading slash makes this an absolute navigation, which replaces the navigation
            // stack instead of pushing onto it; IsFromScannerPage is set to true for the target
            // page.
            await _navigationService.NavigateAsync("/InitializeScannerPage", parameters);
        }
        
        public async Task OnScanResult(string qrCodeValue)
        {
            // Scans that arrive while a previous one is being handled are dropped. The scan that
            // sets IsBusy clears it in the finally block on every exit path, including the early
            // returns.
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                // A null scan result is ignored with no alert.
                if (qrCodeValue == null)
                    return;

                // This is a case-sensitive substring test, so the marker may appear anywhere in
                // the scanned text.
                if (!qrCodeValue.Contains("KYUBR"))
                {
                    await UserDialogs.Instance.AlertAsync("The QR code scanned was invalid.",
                        string.Empty, "OK");
                    return;
                }
                
                if (!IsConnectedToInternet())
                    return;
                
                // Exceptions from the extraction, for instance when a tag is absent, are not
                // handled here and end in the catch below with the generic alert.
                string roomIdValue = GetValueFromQrCode(qrCodeValue, "RoomId");

                // Only the format is checked here; the original string, not the parsed Guid, is
                // what gets passed on and looked up.
                if (!Guid.TryParse(roomIdValue, out Guid result))
                {
                    await UserDialogs.Instance.AlertAsync("The room ID is invalid.",
                        string.Empty, "OK");
                    return;
                }
                
                await JoinRoomId(roomIdValue);
            }
            catch (Exception)
            {
                UserDialogs.Instance.Alert("Something went wrong in scanning QR code.", string.Empty, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion

        #region -- Private helpers --

        /// <summary>
        /// Returns the text between &lt;name&gt; and &lt;/name&gt;, using the first occurrence of
        /// each tag. Example with RoomId and the text &lt;RoomId&gt;abc&lt;/RoomId&gt;: startIndex
        /// 0, startLength 8, endIndex 11 and endLength 9 give length = 11 - 9 - 0 + 1 = 3, so
        /// Substring(8, 3) returns abc. The formula gives the right length because the closing tag
        /// is exactly one character longer than the opening tag.
        /// </summary>
        private string GetValueFromQrCode(string qrCode, string valueToLookFor)
        {
            var formattedStartValue = "<" + valueToLookFor + ">";
            int startLength = formattedStartValue.Length;
            
            var startIndex  = qrCode.IndexOf("<" + valueToLookFor + ">");
            
            var formattedEndValue= "</" + valueToLookFor + ">";
            var endIndex = qrCode.IndexOf("</" + valueToLookFor + ">");
            var endLength = formattedEndValue.Length;
            
            var length = endIndex - endLength - startIndex + 1;
            
            return qrCode.Substring(startIndex + startLength, length);
        }

        /// <summary>
        /// Has no catch of its own, so repository and navigation failures propagate to the handler
        /// in OnScanResult. Its finally clears IsBusy, and the finally in OnScanResult clears it
        /// again.
        /// </summary>
        private async Task JoinRoomId(string roomId)
        {
            try
            {
                if (!IsConnectedToInternet())
                    return;
                
                var foundRoom = await _roomRepository.GetRoomById(roomId);

                if (foundRoom == null)
                {
                    await UserDialogs.Instance.AlertAsync("Room was not found.",
                        string.Empty, "OK");
                    return;
                }

                // Status is compared as a plain string, so only the exact value Playing blocks the
                // join.
                if (foundRoom.Status == "Playing")
                {
                    await UserDialogs.Instance.AlertAsync("The players in room are currently playing.",
                        string.Empty, "OK");
                    return;
                }
                
                var players = await _playerRepository.GetAllPlayersInRoomAsync(roomId);
                // The room counts as full once the stored player count reaches MaxPlayers, so a
                // MaxPlayers of 4 admits a fourth player only while three are present. A player
                // already listed in the room is let in even when it is full.
                if (players.Count() >= foundRoom.MaxPlayers && !players.Any(p => p.Id == CurrentAppUser.CurrentUser.Id))
                {
                    await UserDialogs.Instance.AlertAsync("Room is full.",
                        string.Empty, "OK");
                    return;
                }
                
                // The caller keeps the Host role only when they are already in the room and hold
                // that role there. In that case nothing is written back to the repository.
                // Everyone else joins as a NotReady Joiner and is saved to the room.
                if (players.Any(p => p.Id == CurrentAppUser.CurrentUser.Id) &&
                    players.FirstOrDefault(p => p.Id == CurrentAppUser.CurrentUser.Id).PlayerRole == "Host")
                {
                    CurrentAppUser.CurrentPlayer.PlayerStatus = PlayerStatusEnum.Ready.ToString();
                    CurrentAppUser.CurrentPlayer.PlayerRole = PlayerRoleEnum.Host.ToString();
                }
                else
                {
                    CurrentAppUser.CurrentPlayer.PlayerStatus = PlayerStatusEnum.NotReady.ToString();
                    CurrentAppUser.CurrentPlayer.PlayerRole = PlayerRoleEnum.Joiner.ToString();
                    
                    // Only joiners are written to the repository, stored under the room's Id.
                    await _playerRepository.AddOrUpdatePlayerInRoomAsync(foundRoom.Id, 
                        CurrentAppUser.CurrentPlayer);
                }
                
                // Set on both the host path and the joiner path, before navigating to the lobby.
                CurrentAppUser.CurrentPlayer.CurrentRoomId = foundRoom.Id;

                NavigationParameters parameters = new NavigationParameters
                {
                    {"CurrentRoom", foundRoom}
                };

                // After the pause, navigation is posted to the main thread and not awaited. This
                // method therefore returns and clears IsBusy before the lobby appears. The
                // absolute URI replaces the stack with NavPage and LobbyPage.
                await Task.Delay(500);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _navigationService.NavigateAsync("/NavPage/LobbyPage", parameters);
                });
            }
            finally
            {
                IsBusy = false;
            }
        }
        
        #endregion
    }
}
