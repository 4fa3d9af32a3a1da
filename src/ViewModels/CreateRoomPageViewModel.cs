/*
 * Drives the room form, which both creates a new room and edits an existing one. Initialize builds
 * the player-count, solve-count and title options, then either loads a passed CurrentRoom for
 * editing or fills in defaults. OnNavigatedTo takes back the event chosen in the event popup. The
 * option commands keep one entry selected in each list and copy its number into CurrentRoom.
 * Saving goes through SaveRoom, which validates the room and stores it under the current user's
 * Id. A new room is then joined as host and the app moves to the lobby, while an edit just returns
 * to the previous page.
 */
using FFImageLoading.Config;
using Elmezo.Entity;
using Elmezo.Model;
using Elmezo.Repositories;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Prism.Commands;

namespace Elmezo.ViewModels
{
    public class CreateRoomPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IUserRepository _userRepository;
        private readonly IPlayerRepository _playerRepository;
        private readonly IRoomRepository _roomRepository;

        /// <summary>
        /// Starts as an empty Room, which InitializeDefaultValues fills for a new room; editing
        /// replaces it with the passed room.
        /// </summary>
        private Room _currentRoom = new Room();
        public Room CurrentRoom 
        { 
            get => _currentRoom;
            set
            {
                if (Equals(_currentRoom, value))
                    return;

                _currentRoom = value;
                // The select commands are rebuilt on every read, so these notifications make
                // bindings fetch fresh command instances along with the new room.
                OnPropertyChanged(nameof(SelectNumberOfPlayersCommand));
                OnPropertyChanged(nameof(SelectNumberOfSolvesCommand));
                OnPropertyChanged();
            }
        }

        private EventModel _selectedEvent;
        public EventModel SelectedEvent 
        { 
            get => _selectedEvent;
            set
            {
                if (Equals(_selectedEvent, value))
                    return;

                _selectedEvent = value;
                OnPropertyChanged();
            }
        }

        private bool _isForEditing;
        public bool IsForEditing 
        { 
            get => _isForEditing;
            set
            {
                if (_isForEditing == value)
                    return;

                _isForEditing = value;
                OnPropertyChanged();
            }
        }

        private List<string> _roomTitles;
        public List<string> RoomTitles 
        { 
            get => _roomTitles;
            set
            {
                // Compared by reference, so assigning a new list with the same titles still raises
                // PropertyChanged.
                if (Equals(RoomTitles, value))
                    return;

                _roomTitles = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<NumberOfPlayersModel> _numberOfPlayersModels;
        public ObservableCollection<NumberOfPlayersModel> NumberOfPlayersModels 
        { 
            get => _numberOfPlayersModels;
            set
            {
                if (Equals(NumberOfPlayersModels, value))
                    return;

                _numberOfPlayersModels = value;
                OnPropertyChanged(nameof(SelectNumberOfPlayersCommand));
                OnPropertyChanged();
            }
        }

        private ObservableCollection<NumberOfSolvesModel> _numberOfSolvesModels;
        public ObservableCollection<NumberOfSolvesModel> NumberOfSolvesModels 
        { 
            get => _numberOfSolvesModels;
            set
            {
                if (Equals(NumberOfSolvesModels, value))
                    return;

                _numberOfSolvesModels = value;
                OnPropertyChanged(nameof(SelectNumberOfSolvesCommand));
                OnPropertyChanged();
            }
        }

        public ICommand CreateRoomCommand =>
            new DelegateCommand(async () => await SaveOrCreateRoom());

        public ICommand NavigateToEventSelectionPageCommand =>
            new DelegateCommand(async () => await NavigateToEventSelectionPage());

        /// <summary>
        /// The tapped option model arrives as the command parameter.
        /// </summary>
        public ICommand SelectNumberOfPlayersCommand =>
            new DelegateCommand<NumberOfPlayersModel>((p) => SelectNumberOfPlayers(p));

        public ICommand SelectNumberOfSolvesCommand =>
            new DelegateCommand<NumberOfSolvesModel>((p) => SelectNumberOfSolves(p));

        public CreateRoomPageViewModel(INavigationService navigationService, IUserRepository UserRepository, IPlayerRepository playerRepository,
            IRoomRepository roomRepository)
            : base(navigationService)
        {
            _navigationService = navigationService;
            _userRepository = UserRepository;
            _playerRepository = playerRepository;
            _roomRepository = roomRepository;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("SelectedEvent"))
            {
                // The chosen event's code is copied into the room at once, so the room and
                // SelectedEvent stay in step.
                SelectedEvent = parameters["SelectedEvent"] as EventModel;
                CurrentRoom.EventNameCode = SelectedEvent.EventNameCode;
            }
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // The default selections here (4 players, Average of 5) are the ones
            // InitializeDefaultValues stores.
            NumberOfPlayersModels = new ObservableCollection<NumberOfPlayersModel>()
            {
                new NumberOfPlayersModel { NumberOfPlayers = 2, IsSelected = false },
                new NumberOfPlayersModel { NumberOfPlayers = 4, IsSelected = true },
                new NumberOfPlayersModel { NumberOfPlayers = 6, IsSelected = false },
            };

            NumberOfSolvesModels = new ObservableCollection<NumberOfSolvesModel>()
            {
                new NumberOfSolvesModel { Title = "Mean of 3", NumberOfSolves = 3, IsSelected = false },
                new NumberOfSolvesModel { Title = "Average of 5", NumberOfSolves = 5, IsSelected = true },
            };

            RoomTitles = new List<string>()
            {
                "Are you fast enough?",
                "Let's go!",
                "Join us!",
                "Can you beat me?",
            };

            // Editing mode: the room passed in replaces CurrentRoom, and the option flags are set
            // to match it. A room number that matches no option, say MaxPlayers 3, leaves that
            // list with nothing selected.
            if (parameters.ContainsKey("CurrentRoom"))
            {
                // for editing purposes
                CurrentRoom = parameters["CurrentRoom"] as Room;

                IsForEditing = true;
                // Only the event code is known from the room, so a new EventModel is built from
                // it.
                SelectedEvent = new EventModel { EventNameCode = CurrentRoom.EventNameCode, IsEnabled = true };

                foreach (var player in NumberOfPlayersModels)
                {
                    player.IsSelected = player.NumberOfPlayers == CurrentRoom.MaxPlayers;
                }

                foreach (var solves in NumberOfSolvesModels)
                {
                    solves.IsSelected = solves.NumberOfSolves == CurrentRoom.NumberOfSolves;
                }
                
            }
            else
            {
                InitializeDefaultValues();
            }
        }

        /// <summary>
        /// IsForEditing is set only in Initialize when a room was passed, so it chooses update or
        /// create for the page's whole lifetime.
        /// </summary>
        private async Task SaveOrCreateRoom()
        {
            if (IsForEditing)
            {
                await UpdateRoom();
                return;
            }
            await CreateRoom();
        }

        /// <summary>
        /// Saves, then pops back to the previous page; a failed check leaves the user on the form.
        /// </summary>
        public async Task UpdateRoom()
        {
            try
            {
                if (!await SaveRoom())
                    return;

                await _navigationService.GoBackAsync();
            }
            finally
            {
                IsBusy = false;
            }            
        }

        /// <summary>
        /// Returns false without saving when there is no connection or a check fails (empty room
        /// name, or a private room with no password); the failed checks show an alert. On success
        /// the room is stamped and stored.
        /// </summary>
        private async Task<bool> SaveRoom()
        {
            if (!IsConnectedToInternet())
                return false;

            // Validations
            if (string.IsNullOrWhiteSpace(CurrentRoom.RoomName))
            {
                await UserDialogs.Instance.AlertAsync("Please enter room name.", "Room name required", "OK");
                return false;
            }

            if (CurrentRoom.IsPrivate && string.IsNullOrWhiteSpace(CurrentRoom.Password))
            {
                await UserDialogs.Instance.AlertAsync("You set the room to private. Please enter room password.", "Password Required", "OK");
                return false;
            }

            // The room's Id is the owner's user Id, so each user has one room Id; JoinToRoom uses
            // it as the key for the player entry and for CurrentRoomId.
            CurrentRoom.Id = CurrentAppUser.CurrentUser.Id;
            // Every save, edits included, sets the status back to "InLobby" and takes the owner
            // name from the current DisplayName.
            CurrentRoom.Status = "InLobby";
            CurrentRoom.RoomOwner = CurrentAppUser.CurrentUser.DisplayName;

            await _roomRepository.AddOrUpdateRoom(CurrentRoom);

            return true;
        }

        /// <summary>
        /// The creator joins their own room as a Ready host. The player entry is written under the
        /// room's Id before CurrentRoomId is set locally.
        /// </summary>
        async Task JoinToRoom()
        {
            // join the room
            CurrentAppUser.CurrentPlayer.PlayerStatus = "Ready";
            CurrentAppUser.CurrentPlayer.PlayerRole = "Host";
            await _playerRepository.AddOrUpdatePlayerInRoomAsync(CurrentRoom.Id, CurrentAppUser.CurrentPlayer);

            CurrentAppUser.CurrentPlayer.CurrentRoomId = CurrentRoom.Id;

            var navParam = new NavigationParameters()
            {
                { "CurrentRoom", CurrentRoom },
            };

            // Absolute navigation replaces the stack with NavPage/LobbyPage and passes the room
            // along.
            await _navigationService.NavigateAsync("/NavPage/LobbyPage", navParam);
        }

        public async Task CreateRoom()
        {
            try
            {
                if (!await SaveRoom())
                    return;

                await JoinToRoom();
            }
            catch (Exception)
            {
                // Any failure while saving or joining clears the player's room Id and tells the
                // user.
                CurrentAppUser.CurrentPlayer.CurrentRoomId = Guid.Empty;
                UserDialogs.Instance.Alert("Something went wrong in creating the room.", string.Empty, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Works like a radio group: every option is cleared, then the tapped one is set. Tapping 6
        /// while 4 is selected leaves only 6 selected and sets MaxPlayers to 6.
        /// </summary>
        void SelectNumberOfPlayers(NumberOfPlayersModel numberOfPlayersModel)
        {
            foreach (var p in NumberOfPlayersModels)
            {
                p.IsSelected = false;
            }

            numberOfPlayersModel.IsSelected = true;

            CurrentRoom.MaxPlayers = numberOfPlayersModel.NumberOfPlayers;
        }

        /// <summary>
        /// The same exclusive selection for the solve count: choosing "Mean of 3" sets
        /// NumberOfSolves to 3.
        /// </summary>
        void SelectNumberOfSolves(NumberOfSolvesModel numberOfSolvesModel)
        {
            foreach (var p in NumberOfSolvesModels)
            {
                p.IsSelected = false;
            }

            numberOfSolvesModel.IsSelected = true;

            CurrentRoom.NumberOfSolves = numberOfSolvesModel.NumberOfSolves;
        }

        async Task NavigateToEventSelectionPage()
        {
            // The current selection goes along under "SelectedEvent", the key OnNavigatedTo also
            // reads on return.
            var navParam = new NavigationParameters()
            {
                { "SelectedEvent", SelectedEvent }
            };

            await _navigationService.NavigateAsync("EventSelectionPopUpPage", navParam);
        }

        /// <summary>
        /// Needs RoomTitles filled first, and Initialize does that before calling it.
        /// </summary>
        void InitializeDefaultValues()
        {
            Random rand = new Random();
            // CurrentRoom starts as a new Room, so this guard does not normally fire.
            if (CurrentRoom == null)
                CurrentRoom = new Room();
            // Random.Next's upper bound is exclusive, so with four titles the index runs from 0 to
            // 3.
            CurrentRoom.RoomName = RoomTitles[rand.Next(0, RoomTitles.Count)];
            // SelectedEvent below gets the same event code, so the form and the room agree.
            CurrentRoom.EventNameCode = "333";
            CurrentRoom.MaxPlayers = 4;
            CurrentRoom.NumberOfSolves = 5;

            SelectedEvent = new EventModel()
            {
                EventNameCode = "333",
                IsSelected = false,
                IsEnabled = true
            };
        }
    }
}
