/*
 * Lets a user join a password-protected room. OnNavigatedTo takes the room passed under the
 * "CurrentRoom" key. JoinRoomCommand runs JoinRoom, which checks connectivity, compares the typed
 * password and reads the room's player list to enforce capacity. It then records the user's status
 * and role and navigates to the lobby with the same room. The player state written is the shared
 * CurrentAppUser.CurrentPlayer object, so later pages see the role and room id set here, and any
 * exception during the join ends in a single alert.
 */
using Acr.UserDialogs;
using Elmezo.Entity;
using Elmezo.Repositories;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Elmezo.ViewModels
{
    public class EnterRoomPasswordPopUpPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IPlayerRepository _playerRepository;

        private Room _currentRoom;
        public Room CurrentRoom 
        {
            get => _currentRoom;
            set
            {
                if (Equals(_currentRoom, value))
                {
                    return;
                }

                _currentRoom = value;
                OnPropertyChanged();
            }
        }
    
        private string _passwordEntered;
        public string PasswordEntered
        {
            get => _passwordEntered;
            set
            {
                if (string.Equals(_passwordEntered, value, StringComparison.Ordinal))
                {
                    return;
                }

                _passwordEntered = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A new DelegateCommand is built on every read of this property; it awaits JoinRoom, which
        /// catches its own exceptions.
        /// </summary>
        public ICommand JoinRoomCommand => new DelegateCommand(async () =>
        {
            await JoinRoom();
        });

        public EnterRoomPasswordPopUpPageViewModel(INavigationService navigationService, IPlayerRepository playerRepository)
            :base(navigationService)
        {
            _navigationService = navigationService;
            _playerRepository = playerRepository;
        }

        #region -- Overrides --
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("CurrentRoom"))
            {
                // An entry that is not a Room is stored as null through the as cast.
                CurrentRoom = parameters["CurrentRoom"] as Room;
            }
        }
        #endregion

        private async Task JoinRoom()
        {
            try
            {
                // When the connectivity check fails, the join stops here with nothing written.
                if (!IsConnectedToInternet())
                {
                    return;
                }

                // String inequality here is ordinal and case-sensitive; a null room password
                // matches only a null entry, not an empty one.
                if (CurrentRoom.Password != PasswordEntered)
                {
                    await UserDialogs.Instance.AlertAsync("Incorrect password. Please try again.", "", "OK");
                    return;
                }

                // Membership and capacity below are both judged from this single read of the
                // room's players.
                var players = await _playerRepository.GetAllPlayersInRoomAsync(CurrentRoom.Id.ToString());

                // A full room still lets in a player who is already listed in it.
                if (players.Count() >= CurrentRoom.MaxPlayers && !players.Any(p => p.Id == CurrentAppUser.CurrentUser.Id))
                {
                    await UserDialogs.Instance.AlertAsync("Room is full.", string.Empty, "OK");
                    return;
                }
                else if (players.Any(p => p.Id == CurrentAppUser.CurrentUser.Id))
                {
                    // With MaxPlayers 4 and four listed players that include this user, the full
                    // check above is skipped and this branch runs; the user's listed entry decides
                    // the role.
                    var player = players.FirstOrDefault(p => p.Id == CurrentAppUser.CurrentUser.Id);

                    // A listed host keeps the host role and is marked Ready locally, with no write
                    // to the repository.
                    if (player.PlayerRole == "Host")
                    {
                        CurrentAppUser.CurrentPlayer.PlayerStatus = "Ready";
                        CurrentAppUser.CurrentPlayer.PlayerRole = "Host";
                    }
                    else
                    {
                        CurrentAppUser.CurrentPlayer.PlayerStatus = "NotReady";
                        CurrentAppUser.CurrentPlayer.PlayerRole = "Joiner";

                        // AddOrUpdate rewrites the existing entry, resetting a returning joiner to
                        // NotReady.
                        await _playerRepository.AddOrUpdatePlayerInRoomAsync(CurrentRoom.Id, CurrentAppUser.CurrentPlayer);
                    }
                }
                else
                {
                    // A user not yet listed always joins as a NotReady joiner.
                    CurrentAppUser.CurrentPlayer.PlayerStatus = "NotReady";
                    CurrentAppUser.CurrentPlayer.PlayerRole = "Joiner";

                    await _playerRepository.AddOrUpdatePlayerInRoomAsync(CurrentRoom.Id, CurrentAppUser.CurrentPlayer);
                }

                // Set only after the repository write, so a failed write leaves the room id
                // unchanged.
                CurrentAppUser.CurrentPlayer.CurrentRoomId = CurrentRoom.Id;
                var navParam = new NavigationParameters
                {
                    { "CurrentRoom", CurrentRoom }
                };

                // The leading slash makes Prism treat this as an absolute route, replacing the
                // navigation stack with NavPage and LobbyPage.
                await _navigationService.NavigateAsync("/NavPage/LobbyPage", navParam);
            }
            catch (Exception)
            {
                UserDialogs.Instance.Alert("Something went wrong in joining the room.", string.Empty, "OK");
            }
            finally
            {
                // Runs on every exit, including the early returns above.
                IsBusy = false;
            }
        }
    }
}
