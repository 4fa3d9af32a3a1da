/*
 * Runs the lobby of a competition room. The room arrives as a navigation parameter; Initialize
 * starts a chat listener on the Realtime Database, and OnNavigatedTo starts three Cloud Firestore
 * listeners on the room document and its Players collection. Those listeners rebuild the seat
 * list, handle removals (a kick, or the host ending the game) and navigate to the competition page
 * once the room status turns "Playing". The host's StartGame marks the room "Loading", generates
 * scrambles on a background task while advancing LoadingPercentage, saves the round and then marks
 * the room "Playing". Each path that leaves the lobby disposes the listeners first.
 */
using Elmezo.Entity;
using Elmezo.Entity.Enums;
using Elmezo.Model;
using Elmezo.Repositories;
using Elmezo.Services.Interfaces;
using Acr.UserDialogs;
using Plugin.CloudFirestore;
using Plugin.CloudFirestore.Reactive;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Firebase.Database;
using Firebase.Database.Query;
using Firebase.Database.Streaming;

namespace Elmezo.ViewModels
{
    public class LobbyPageViewModel : ViewModelBase
    {
        #region Fields

        #region Static
        /// <summary>
        /// Default chat entry placeholder, restored when the send cooldown reaches zero.
        /// </summary>
        private const string TypeMessage = "Type message...";
        #endregion

        #region Private & Internal
        private readonly INavigationService _navigationService;
        private readonly IPlayerRepository _playerRepository;
        private readonly IRoundRepository _roundRepository;
        private readonly IRoomRepository _roomRepository;
        private readonly IScrambleGenerator _scrambleGenerator;
        private readonly IChatRepository _chatRepository;
        
        /// <summary>
        /// These three Firestore subscriptions are disposed and recreated on each OnNavigatedTo,
        /// and disposed again on every path that leaves the lobby.
        /// </summary>
        private IDisposable _playersSubscriber;
        private IDisposable _playersRemovedSubscriber;
        private IDisposable _currentRoomSubscriber;
        /// <summary>
        /// The chat subscription is made once in Initialize, so it is only disposed when the lobby
        /// is left, not on re-entry.
        /// </summary>
        private IDisposable _chatsListener;
        /// <summary>
        /// Realtime Database client used by both the chat listener and DeleteAllMessages; it is
        /// created in the constructor from _url.
        /// </summary>
        private FirebaseClient _firebaseClient;
        private Timer _chatTimer;

        private bool _isLive = true;
        /// <summary>
        /// Read by the constructor only when _isLive is false; otherwise the constructor replaces
        /// it before building the client.
        /// </summary>
        private string _url = "https://beta-realtime-db.example/";

        /// <summary>
        /// Seconds left in the send cooldown; ChatTimerElapsed counts it down and resets it to 5.
        /// </summary>
        private int _chatCountSeconds = 5;

        /// <summary>
        /// Set before this user's own player document is deleted, so the removal listener does not
        /// read that deletion as a kick.
        /// </summary>
        private bool _isUserLeftVoluntarily;
        private bool _isFromResults;

        /// <summary>
        /// Real players from the latest snapshot, without the empty placeholder seats that Players
        /// also holds.
        /// </summary>
        private List<Player> _allPlayers = new List<Player>();
        /// <summary>
        /// Filled in Initialize; NextTip picks from it at random.
        /// </summary>
        private List<string> _loadingTexts = new List<string>();
        #endregion
        #endregion

        #region Get, Set
        private ObservableCollection<Player> _players;
        /// <summary>
        /// Holds the real players first and then empty Player instances that pad the list up to
        /// MaxPlayers. The setter compares collection references, so only assigning a new
        /// collection raises a change.
        /// </summary>
        public ObservableCollection<Player> Players
        {
            get => _players;
            set
            {
                if (Equals(Players, value)) return;

                _players = value;
                OnPropertyChanged(nameof(Players));
            }
        }

        private ObservableCollection<ChatModel> _chatModels;
        public ObservableCollection<ChatModel> ChatModels
        {
            get => _chatModels;
            set
            {
                if (Equals(ChatModels, value)) return;

                _chatModels = value;
                OnPropertyChanged(nameof(ChatModels));
            }
        }

        private Room _currentRoom;
        public Room CurrentRoom
        {
            get => _currentRoom;
            set
            {
                if (Equals(_currentRoom, value)) return;

                _currentRoom = value;
                OnPropertyChanged(nameof(CurrentRoom));
            }
        }

        private bool _isGameReadyToStart;
        public bool IsGameReadyToStart
        {
            get => _isGameReadyToStart;
            set
            {
                if (_isGameReadyToStart == value) return;

                _isGameReadyToStart = value;
                OnPropertyChanged(nameof(IsGameReadyToStart));
            }
        }

        private bool _isLoadingPageVisible;
        public bool IsLoadingPageVisible
        {
            get => _isLoadingPageVisible;
            set
            {
                if (_isLoadingPageVisible == value) return;

                _isLoadingPageVisible = value;
                OnPropertyChanged(nameof(IsLoadingPageVisible));
            }
        }

        private bool _isHostPresent;
        public bool IsHostPresent
        {
            get => _isHostPresent;
            set
            {
                if (_isHostPresent == value) return;

                _isHostPresent = value;
                OnPropertyChanged(nameof(IsHostPresent));
            }
        }

        private bool _isChatViewVisible;
        public bool IsChatViewVisible
        {
            get => _isChatViewVisible;
            set
            {
                if (_isChatViewVisible == value) return;

                _isChatViewVisible = value;
                // The toggle command's binding is also notified whenever the chat's visibility
                // changes.
                OnPropertyChanged(nameof(ToggleChatViewVisibilityCommand));
                OnPropertyChanged(nameof(IsChatViewVisible));
            }
        }

        private bool _isSendEnabled = true;
        /// <summary>
        /// False during the cooldown that follows a successful send.
        /// </summary>
        public bool IsSendEnabled
        {
            get => _isSendEnabled;
            set
            {
                if (_isSendEnabled == value) return;

                _isSendEnabled = value;
                OnPropertyChanged(nameof(IsSendEnabled));
            }
        }

        private string _loadingText;
        public string LoadingText
        {
            get => _loadingText;
            set
            {
                if (string.Equals(_loadingText, value, StringComparison.Ordinal)) return;

                _loadingText = value;
                OnPropertyChanged(nameof(LoadingText));
            }
        }

        private string _message;
        public string Message
        {
            get => _message;
            set
            {
                if (string.Equals(_message, value, StringComparison.Ordinal)) return;

                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        private string _chatEntryPlaceholder = TypeMessage;
        public string ChatEntryPlaceholder
        {
            get => _chatEntryPlaceholder;
            set
            {
                if (string.Equals(_chatEntryPlaceholder, value, StringComparison.Ordinal)) return;

                _chatEntryPlaceholder = value;
                OnPropertyChanged(nameof(ChatEntryPlaceholder));
            }
        }

        private int _unreadMessagesCount;
        /// <summary>
        /// Counts chat inserts that arrive while the chat view is hidden; showing the view resets
        /// it to 0.
        /// </summary>
        public int UnreadMessagesCount
        {
            get => _unreadMessagesCount;
            set
            {
                if (_unreadMessagesCount == value) return;

                _unreadMessagesCount = value;
                OnPropertyChanged(nameof(UnreadMessagesCount));
            }
        }

        /// <summary>
        /// Each getter builds a new DelegateCommand on every read. The async lambdas are passed as
        /// plain actions, so the command does not wait for them.
        /// </summary>
        public ICommand NextTipCommand => new DelegateCommand(NextTip);
        public ICommand LeaveRoomCommand => new DelegateCommand(async () => await LeaveRoom());
        public ICommand StartGameCommand => new DelegateCommand(async () => await StartGame());
        public ICommand KickPlayerCommand => new DelegateCommand<Player>(async (Player p) => await KickPlayer(p));
        public ICommand ViewRoomQRCodeCommand => new DelegateCommand(async () => await ViewRoomQRCode());
        public ICommand EditRoomDetailsCommand => new DelegateCommand(async () => await EditRoomDetails());
        public ICommand PlayerReadyCommand => new DelegateCommand(async () => await ChangePlayerStatus(PlayerStatus.Ready));
        public ICommand PlayerNotReadyCommand => new DelegateCommand(async () => await ChangePlayerStatus(PlayerStatus.NotReady));
        public ICommand SendMessageCommand => new DelegateCommand(async () => await SendMessage());
        public ICommand ToggleChatViewVisibilityCommand => new DelegateCommand(() => ToggleChatViewVisibility());
        #endregion

        #region Constructor
        public LobbyPageViewModel(INavigationService navigationService,
            IScrambleGenerator scrambleGenerator,
            IPlayerRepository playerRepository,
            IRoundRepository roundRepository,
            IRoomRepository roomRepository,
            IChatRepository chatRepository) : base(navigationService)
        {
            _navigationService = navigationService;
            _scrambleGenerator = scrambleGenerator;
            _playerRepository = playerRepository;
            _roundRepository = roundRepository;
            _roomRepository = roomRepository;
            _chatRepository = chatRepository;

            // Chooses which database the chat client connects to.
            if (_isLive)
            {
                _url = "https://live-realtime-db.example/";
            }

            _firebaseClient = new FirebaseClient(_url);
        }
        #endregion

        /// <summary>
        /// Left empty, so the listeners keep running while another page covers the lobby; the
        /// removal handler returns early in that case through its IsCurrentPageActive check.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        #region Override Methods
        /// <summary>
        /// Reads the navigation parameters and starts the chat stream for the room. IsFromResults
        /// goes through bool.Parse, so a value whose text is not "True" or "False" throws.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("IsFromResults"))
            {
                _isFromResults = bool.Parse(parameters["IsFromResults"].ToString());
            }

            if (parameters.ContainsKey("CurrentRoom"))
            {
                CurrentRoom = parameters["CurrentRoom"] as Room;
                // The chat subscription starts here rather than in OnNavigatedTo, so coming back
                // from a pushed page does not add a second chat listener.
                SubscribeToMessages(CurrentRoom.Id.ToString());
            }

            _loadingTexts = new List<string>()
            {
                "Square-1 and large cube puzzles may take a while to generate scramble.",
                "OLL Tip: Learn to recognize every case from only 2 sides.",
                "F2L Tip: Go slow... and look ahead.",
                "A Rubik's Cube has 43,252,003,274,489,856,000 different possible color combinations",
                "Rubik's Cube can be solved in twenty moves or less."
            };

            // The first tip is shown until NextTip picks another one.
            LoadingText = _loadingTexts[0];

            // A CurrentRoom parameter that is not a Room has already thrown at the CurrentRoom.Id
            // access above; this check catches a missing one.
            if (CurrentRoom == null)
            {
                // Tells the user, then leaves the lobby without any listeners having been started.
                await UserDialogs.Instance.AlertAsync("Oops. Something went wrong in getting the room details.", null, "OK");
                await _navigationService.GoBackAsync();
                return;
            }
        }

        /// <summary>
        /// Starts the Firestore listeners for the room on each arrival at the page.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Without a room, Initialize has already told the user and gone back.
            if (CurrentRoom == null) return;

            // Coming back from the QR code or the edit page calls this again: listen once.
            DisposeListener(_playersSubscriber);
            DisposeListener(_playersRemovedSubscriber);
            DisposeListener(_currentRoomSubscriber);

            //Subscribe to players being updated
            _playersSubscriber = Plugin.CloudFirestore.CrossCloudFirestore.Current
                    .Instance
                    .Collection("CompetitionRooms")
                    .Document($"{CurrentRoom.Id}")
                    .Collection("Players")
                    .AsObservable()
                    .Subscribe(documentChange =>
                    {
                        // Each snapshot holds the whole Players collection. For example, with
                        // MaxPlayers 4, a host and one joiner, Players becomes [host, joiner,
                        // empty, empty]. OrderByDescending on the bool puts the host first and
                        // keeps the others in snapshot order.
                        _allPlayers = documentChange.ToObjects<Player>().ToList();
                        IsHostPresent = _allPlayers.Any(p => p.PlayerRole == "Host");
                        Players = new ObservableCollection<Player>(_allPlayers.OrderByDescending(p => p.PlayerRole == "Host"));

                        // No padding is added when the real player count already reaches
                        // MaxPlayers.
                        for (int i = _allPlayers.Count(); i < CurrentRoom.MaxPlayers; i++)
                        {
                            Players.Add(new Player());
                        }

                        // The game counts as ready only when every real player has status "Ready".
                        // All returns true for an empty list.
                        IsGameReadyToStart = _allPlayers.All(player => player.PlayerStatus == "Ready");
                    });

            _playersRemovedSubscriber = Plugin.CloudFirestore.CrossCloudFirestore.Current
                .Instance
                .Collection("CompetitionRooms")
                .Document($"{CurrentRoom.Id}")
                .Collection("Players")
                .ObserveRemoved().Subscribe(async (documentChange) =>
                {
                    // Firestore errors and disposal during teardown are swallowed by the two
                    // catches below.
                    try
                    {
                        // Skips removals that arrive while another page is on top of the lobby.
                        if (!IsCurrentPageActive(typeof(Elmezo.Views.LobbyPage))) return;

                        Player p = documentChange.Document.ToObject<Player>();

                        // This user's own document was removed without a voluntary leave, so the
                        // host kicked them: the user is alerted, all listeners are disposed and
                        // the app goes back to the tabbed page.
                        if (p.Id == CurrentAppUser.CurrentPlayer.Id && !_isUserLeftVoluntarily)
                        {
                            await UserDialogs.Instance.AlertAsync("You have been kicked by the host.", null, "OK");
                            _isUserLeftVoluntarily = false;
                            DisposeListener(_playersSubscriber);
                            DisposeListener(_playersRemovedSubscriber);
                            DisposeListener(_currentRoomSubscriber);
                            DisposeListener(_chatsListener);
                            await NavigateToTabbedPage(null);
                            return;
                        }

                        // Removal uses the Player type's own equality, since p is a new object
                        // built from the removed document.
                        Players.Remove(p);

                        if (Players == null || Players.Count <= 0) return;

                        // A removed Id equal to the room's Id, belonging to someone else, is
                        // treated as the host ending the game. The voluntary flag is set before
                        // this user's own document is deleted, so the echo of that deletion does
                        // not reach the kick branch.
                        if (p.Id == CurrentRoom.Id && p.Id != CurrentAppUser.CurrentPlayer.Id)
                        {
                            await UserDialogs.Instance.AlertAsync("Host decided to end the game.", "", "Quit");
                            _isUserLeftVoluntarily = true;
                            await _playerRepository.DeletePlayerInRoomAsync(CurrentRoom.Id, CurrentAppUser.CurrentPlayer.Id);

                            DisposeListener(_playersSubscriber);
                            DisposeListener(_playersRemovedSubscriber);
                            DisposeListener(_currentRoomSubscriber);
                            DisposeListener(_chatsListener);
                            await NavigateToTabbedPage(null);
                        }
                    }
                    catch (CloudFirestoreException) { }
                    catch (ObjectDisposedException) { }
                });

            // Follows the room document itself; status changes written by the host's StartGame
            // arrive here.
            _currentRoomSubscriber = CrossCloudFirestore.Current
                .Instance
                .Collection("CompetitionRooms")
                .Document($"{CurrentRoom.Id}")
                .AsObservable()
                .Subscribe(async documentChange =>
                {
                    // Each snapshot replaces CurrentRoom; whether a change is raised depends on
                    // Room's equality.
                    CurrentRoom = documentChange.ToObject<Room>();

                    // Shows the loading overlay on this client while the host generates scrambles.
                    if (CurrentRoom?.Status == "Loading")
                    {
                        IsLoadingPageVisible = true;
                    }

                    // The round is saved before the room is marked "Playing", so
                    // CurrentActiveRound already refers to a stored round. The leading "/" makes
                    // Prism navigate absolutely and replace the lobby's stack. The listeners are
                    // disposed only after the navigation completes.
                    if (CurrentRoom?.Status == "Playing")
                    {
                        var navigationParameters = new NavigationParameters
                        {
                            { "CurrentRoundId", CurrentRoom.CurrentActiveRound },
                            { "CurrentRoomId", CurrentRoom.Id }
                        };
                        await _navigationService.NavigateAsync("/NavPage/CompetitionRoomTabbedPage", navigationParameters);
                        DisposeListener(_playersSubscriber);
                        DisposeListener(_playersRemovedSubscriber);
                        DisposeListener(_currentRoomSubscriber);
                        DisposeListener(_chatsListener);
                    }
                });
        }

        /// <summary>
        /// Picks a uniformly random index from 0 to Count - 1; the same tip can come up twice in a
        /// row.
        /// </summary>
        private void NextTip()
        {
            LoadingText = _loadingTexts[new Random().Next(_loadingTexts.Count)];
        }

        /// <summary>
        /// Asks for confirmation, then removes this player from the room. A host first clears the
        /// room's chat, which fires the chat listener's Delete case.
        /// </summary>
        private async Task LeaveRoom()
        {
            try
            {
                if (!IsConnectedToInternet()) return;

                bool response = await UserDialogs.Instance.ConfirmAsync("Do you want to leave the room?", "Quit", "LEAVE", "CANCEL");
                
                if (response && CurrentAppUser.CurrentPlayer.PlayerRole == "Host")
                {
                    DeleteAllMessages();
                }

                if (response)
                {
                    _isUserLeftVoluntarily = true;
                    // Listeners are disposed before this player's document is deleted, so the
                    // removal is not handled as a kick.
                    DisposeListener(_playersSubscriber);
                    DisposeListener(_playersRemovedSubscriber);
                    DisposeListener(_currentRoomSubscriber);
                    DisposeListener(_chatsListener);

                    await _playerRepository.DeletePlayerInRoomAsync(CurrentRoom.Id, CurrentAppUser.CurrentPlayer.Id);
                    await NavigateToTabbedPage(null);
                }
            }
            finally
            {
                // IsBusy is reset on every exit, including the early return when offline.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Only a non-"Joiner" can kick. Deleting the player's document is what makes the kicked
        /// player's own removal listener show the kick alert.
        /// </summary>
        private async Task KickPlayer(Player player)
        {
            try
            {
                if (!IsConnectedToInternet()) return;
                if (CurrentAppUser.CurrentPlayer.PlayerRole == "Joiner") return;

                if (await UserDialogs.Instance.ConfirmAsync($"Do you want to kick {player.Nickname}?", "Kick player", "YES", "NO"))
                {
                    await _playerRepository.DeletePlayerInRoomAsync(CurrentRoom.Id, player.Id);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Only runs for a host when every real player is ready. A null current user or player is
        /// treated as host.
        /// </summary>
        private async Task StartGame()
        {
            try
            {
                if (!IsConnectedToInternet()) return;

                // The overlay appears even when the game is not ready; the finally hides it again.
                IsLoadingPageVisible = true;

                if (IsGameReadyToStart)
                {
                    if ((CurrentAppUser?.CurrentPlayer?.PlayerRole ?? "Host") == "Host")
                    {
                        // Writing "Loading" first lets each room listener show its loading overlay
                        // while scrambles are generated.
                        CurrentRoom.Status = "Loading";
                        DeleteAllMessages();

                        var currentRound = new SolveAttemptRound
                        {
                            Id = Guid.NewGuid(),
                            RoomId = CurrentRoom.Id,
                            EventNameCode = CurrentRoom.EventNameCode,
                            NumberOfSolves = CurrentRoom.NumberOfSolves
                        };

                        // For "sq1" the progress starts at 0.1 and is saved after each scramble.
                        // With 5 solves that gives 0.1 + 5 × 0.16 = 0.9 before the final 1. Other
                        // events save progress only at "Loading" and at completion.
                        if (currentRound.EventNameCode.Equals("sq1"))
                        {
                            CurrentRoom.LoadingPercentage = 0.1f;
                        }

                        await _roomRepository.AddOrUpdateRoom(CurrentRoom);
                        await GenerateScrambles(currentRound);

                        // The status, round id and final progress are all written in a single room
                        // update after the round itself is saved.
                        CurrentRoom.Status = "Playing";
                        CurrentRoom.CurrentActiveRound = currentRound.Id.ToString();
                        await _roundRepository.AddOrUpdateRound(currentRound);

                        CurrentRoom.LoadingPercentage = 1f;
                        await _roomRepository.AddOrUpdateRoom(CurrentRoom);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                IsBusy = false;
                // The overlay is hidden whether the start succeeded, was skipped or threw.
                IsLoadingPageVisible = false;
            }
        }

        /// <summary>
        /// Runs on a thread pool task so the UI stays responsive. Attempts are numbered from 1 to
        /// NumberOfSolves.
        /// </summary>
        private async Task GenerateScrambles(SolveAttemptRound currentRound)
        {
            await Task.Run(async () =>
            {
                for (int i = 1; i <= CurrentRoom.NumberOfSolves; i++)
                {
                    string generatedScramble = string.Empty;
                    bool isRuntimeErrorOccurred = false;

                    // Calls the generator again for the same attempt until one call returns
                    // without throwing.
                    do
                    {
                        isRuntimeErrorOccurred = false;

                        try
                        {
                            generatedScramble = _scrambleGenerator.GenerateScramble(CurrentRoom.EventNameCode);
                        }
                        catch (Exception)
                        {
                            isRuntimeErrorOccurred = true;
                        }
                    }
                    while (isRuntimeErrorOccurred);

                    currentRound.Scrambles.Add(new ScrambleAttempt
                    {
                        AttemptNumber = i,
                        Id = Guid.NewGuid(),
                        Scramble = generatedScramble
                    });

                    //For every scramble generated, increment the percentage
                    CurrentRoom.LoadingPercentage += 0.80f / CurrentRoom.NumberOfSolves;

                    if (currentRound.EventNameCode.Equals("sq1"))
                    {
                        // Only "sq1" pushes each step to the room document, so other clients can
                        // follow its slower generation.
                        await _roomRepository.AddOrUpdateRoom(CurrentRoom);
                    }
                }
            });
        }

        /// <summary>
        /// Writes the new status through the repository; on failure the user sees an alert and the
        /// local status stays as it was.
        /// </summary>
        private async Task ChangePlayerStatus(PlayerStatus playerStatus)
        {
            try
            {
                await _playerRepository.UpdatePlayerStatusInRoomAsync(CurrentRoom.Id, CurrentAppUser.CurrentPlayer, playerStatus);
                // The local status is updated only after the repository call succeeds.
                CurrentAppUser.CurrentPlayer.PlayerStatus = playerStatus.ToString();
            }
            catch (Exception)
            {
                await UserDialogs.Instance.AlertAsync("Something went wrong in changing your status. Please try again.", null, "OK");
            }
        }

        /// <summary>
        /// The popup receives the current room; returning from it runs OnNavigatedTo again.
        /// </summary>
        private async Task ViewRoomQRCode()
        {
            var navigationParameters = new NavigationParameters
            {
                { "CurrentRoom", CurrentRoom }
            };
            await _navigationService.NavigateAsync(nameof(Views.RoomQRCodePopUpPage), navigationParameters);
        }

        /// <summary>
        /// Opens the room form with the current room so its details can be edited.
        /// </summary>
        private async Task EditRoomDetails()
        {
            var navigationParameters = new NavigationParameters
            {
                { "CurrentRoom", CurrentRoom }
            };
            await _navigationService.NavigateAsync(nameof(Views.CreateRoomPage), navigationParameters);
        }
        #endregion

        #region Chat
        /// <summary>
        /// Chat is stored per room under Chats/{roomId}.
        /// </summary>
        private void SubscribeToMessages(string roomId)
        {
            // Null events are filtered out. Only InsertOrUpdate and Delete are handled; other
            // event types are ignored.
            _chatsListener = _firebaseClient
            .Child("Chats")
            .Child(roomId)
            .AsObservable<Chat>()
            .Where(f => f != null)
            .Subscribe(obs =>
            {
                switch (obs.EventType)
                {
                    case FirebaseEventType.InsertOrUpdate:
                           
                        if (obs?.Object == null) return;

                        if (ChatModels == null) ChatModels = new ObservableCollection<ChatModel>();

                        // The sender is looked up among the current Players, so a sender who is
                        // not in the list shows an empty name and the placeholder avatar.
                        var player = Players?.FirstOrDefault(p => p.Id == obs.Object.SenderId);
                        ChatModels.Add(new ChatModel
                        {
                            Chat = obs.Object,
                            Username = player?.Nickname ?? string.Empty,
                            AvatarImage = player?.Avatar ?? "userplaceholder.png"
                        });

                        if (!IsChatViewVisible)
                        {
                            UnreadMessagesCount++;
                        }
                        
                        break;
                    case FirebaseEventType.Delete:

                        // A delete on the room's chat node, as from DeleteAllMessages, empties the
                        // whole local chat list.
                        if (ChatModels?.Count > 0)
                        {
                            ChatModels.Clear();
                        }

                        break;
                }
            });
        }

        /// <summary>
        /// Sends only when online, the text is not blank and no cooldown is running. On success the
        /// entry is cleared and the cooldown starts; a null result from the repository leaves the
        /// text in place and sending enabled.
        /// </summary>
        private async Task SendMessage()
        {
            if (IsConnectedToInternet() && !string.IsNullOrWhiteSpace(Message) && IsSendEnabled)
            {
                Chat chat = new Chat
                {
                    Date = DateTime.UtcNow,
                    ParentInboxId = CurrentRoom?.Id.ToString(),
                    Content = Message,
                    SenderId = CurrentAppUser.CurrentUser.Id
                };

                var newChat = await _chatRepository.AddChatInRound(CurrentRoom.Id.ToString(), chat);

                if (newChat != null)
                {
                    Message = string.Empty;
                    IsSendEnabled = false;
                    StartChatTimerCountdown();
                }
            }

            // IsBusy is reset whether or not a message was sent.
            IsBusy = false;
        }

        /// <summary>
        /// Removes the whole Chats/{roomId} node. The task is not awaited, so the method returns
        /// before the delete finishes and the catch sees only exceptions raised while the delete is
        /// being started.
        /// </summary>
        private void DeleteAllMessages()
        {
            try
            {
                _firebaseClient
               .Child("Chats")
               .Child(CurrentRoom?.Id.ToString())
               .DeleteAsync();
            }
            catch (Exception)
            {
            }
        }

        private void StartChatTimerCountdown()
        {
            // A new timer is created for each successful send. Its Elapsed event is raised on a
            // thread pool thread.
            _chatTimer = new Timer
            {
                Interval = 1000 //1 second
            };
            _chatTimer.Elapsed += ChatTimerElapsed;
            _chatTimer.Enabled = true;
        }

        private void ChatTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Starting from 5, the ticks show "Send a message in 4" through "in 1". On the fifth
            // tick the count reaches 0, so the timer stops, the count resets to 5, the placeholder
            // is restored and sending is enabled again.
            _chatCountSeconds--;

            ChatEntryPlaceholder = $"Send a message in {_chatCountSeconds}";

            if (_chatCountSeconds <= 0)
            {
                _chatTimer.Stop();
                _chatCountSeconds = 5;
                ChatEntryPlaceholder = TypeMessage;
                IsSendEnabled = true;
            }
        }

        /// <summary>
        /// Showing the chat marks all messages read by resetting the unread count.
        /// </summary>
        private void ToggleChatViewVisibility()
        {
            IsChatViewVisible = !IsChatViewVisible;
            if (IsChatViewVisible)
            {
                UnreadMessagesCount = 0;
            }
        }
        #endregion
    }
}
