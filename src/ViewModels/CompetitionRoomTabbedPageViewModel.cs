/*
 * Runs the live competition room screen. It loads the round and room from navigation parameters,
 * listens to Firestore for the room's players and the round's attempts, and listens to a Realtime
 * Database stream for the round's chat. Each players snapshot can move the room to the next
 * scramble, once every player is Done on the current one, or end the match after the last
 * scramble. Each attempts snapshot rebuilds either the average-of-5 or the mean-of-3 table.
 * Locally the user moves through ShowScramble, ResetTimer, StartTimer, StopTimer and SubmitScore.
 * Listeners are disposed when the user leaves, is kicked, or the match ends.
 */
using Acr.UserDialogs;
using Firebase.Database;
using Firebase.Database.Query;
using Elmezo.Entity;
using Elmezo.Entity.Enums;
using Elmezo.Helpers;
using Elmezo.Model;
using Elmezo.Repositories;
using Plugin.CloudFirestore;
using Plugin.CloudFirestore.Reactive;
using Prism.Commands;
using Prism.Navigation;
using Syncfusion.SfDataGrid.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Core;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elmezo.ViewModels
{
    /// <summary>
    /// Reads and writes the shared CurrentAppUser.CurrentPlayer. Room-wide state lives in the
    /// Firestore documents, and every client changes its own screen only in response to snapshots
    /// of those documents.
    /// </summary>
    public class CompetitionRoomTabbedPageViewModel : ViewModelBase
    { 
        /// <summary>
        /// Chooses which database endpoint the constructor passes to the chat client. When this is
        /// true the constructor overwrites _url before it creates _firebaseClient.
        /// </summary>
        private bool _isLive = true;
        private string _url = "https://beta-rtdb.example/";
        /// <summary>
        /// Also works as a state marker. StopTimer writes this text into Scramble, and StartTimer
        /// refuses to start while Scramble still holds it. The timer therefore cannot run again
        /// until a players snapshot loads the next scramble.
        /// </summary>
        private const string WaitingForOthersToFinish = "Waiting for other players to finish...";
        private const string ViewResults = "View Results";
        private const string TypeMessage = "Type message...";

        /// <summary>
        /// _timer runs the end-of-match countdown to the results button, and _chatTimer runs the
        /// cooldown after a chat message is sent. Each is created anew every time its countdown
        /// starts.
        /// </summary>
        private System.Timers.Timer _timer;
        private System.Timers.Timer _chatTimer;
        /// <summary>
        /// The data grid keeps the player name in column 0. DataGridTapped ignores taps there, so
        /// only attempt columns open a popup.
        /// </summary>
        private const int PlayerNameColumnIndex = 0;
        /// <summary>
        /// Only passed on to the attempt popup as a parameter. Nothing in this class reads it for
        /// its own use.
        /// </summary>
        private int _frozenColumnsCount = 1;
        /// <summary>
        /// The starting value of the results countdown. Initialize shows it on the results button,
        /// OnTimedEvent lowers it by one each second, and it is set back to 5 when it reaches zero.
        /// </summary>
        private int _countSeconds = 5;
        /// <summary>
        /// The starting value of the chat cooldown. ChatTimerElapsed lowers it once per second and
        /// sets it back to 5 when it reaches zero.
        /// </summary>
        private int _chatCountSeconds = 5;

        private readonly INavigationService _navigationService;
        private readonly IPlayerRepository _playerRepository;
        private readonly IPlayerAttemptRepository _playerAttemptRepository;
        private readonly IRoundRepository _roundRepository;
        private readonly IChatRepository _chatRepository;
        /// <summary>
        /// A Realtime Database client, used only for the Chats stream and for deleting chats.
        /// Players, attempts and rounds go through Firestore and the repositories instead.
        /// </summary>
        private FirebaseClient _firebaseClient;

        /// <summary>
        /// These fields hold the subscription handles that the Firestore and chat Subscribe calls
        /// return. Disposing a handle stops its callbacks, which is how each way out of the room
        /// silences the room.
        /// </summary>
        private IDisposable _newPlayersListener;
        private IDisposable _playersStatusListener;
        private IDisposable _playersAttemptsListener;

        private IDisposable _chatsListener;
        private IDisposable _playersRemovedSubscriber;

        /// <summary>
        /// _stopwatch measures the solve itself. _holdStopWatch measures how long the timer has
        /// been held after ResetTimer, and that hold decides whether _isTimerEnabled becomes true.
        /// </summary>
        private Stopwatch _stopwatch, _holdStopWatch;
        /// <summary>
        /// _isTimerAlreadyStopped ends the display loop that StartTimer starts. _isTimerEnabled is
        /// the gate that both StartTimer and StopTimer check. _isTimerDisplayed and
        /// _isHoldToStartEnabled are reloaded from preferences in every OnNavigatedTo.
        /// </summary>
        private bool _isTimerAlreadyStopped, _isTimerEnabled, _areAllPlayersDoneSolving, _isTimerDisplayed, _isHoldToStartEnabled;
        /// <summary>
        /// _isResultsButtonEnabled becomes true only when the results countdown reaches zero.
        /// _isUserLeftVoluntarily tells the removed-player handler whether the current user's own
        /// removal was a choice or a kick.
        /// </summary>
        private bool _isResultsButtonEnabled, _isUserLeftVoluntarily;
        private string _roomId, _scramble, _timerText, _timeEntered, _resultsButtonText, _chatEntryPlaceholder = TypeMessage, _message;
        private Color _timerTextColor;
        private int _timerTextSize, _scrambleTextSize, _selectedTabIndex;
        /// <summary>
        /// _isSubmitScoreEnabled, _isMainViewEnabled and _isSendEnabled start as true. Every other
        /// flag in this declaration starts as false.
        /// </summary>
        private bool _isStartButtonVisible, _isSubmitScoreButtonVisible, _isGameReadyToStart, _isScrambleCoverVisible,
            _isUndoButtonVisible, _isScrambleStateVisible, _isPlayerSolving, _isSubmitScoreEnabled = true,
            _isManualTimeInputSettingEnabled, _isManualTimeInputVisible, _isSubmitManualTimeInputError,
            _isEndOfMatch, _isMainViewEnabled = true, _isSendEnabled = true;

        private ObservableCollection<Player> _players;
        private SolveAttemptRound _currentRound;

        /// <summary>
        /// The latest full snapshot of the round's PlayerAttempts subcollection. It stays null
        /// until the first snapshot arrives, and both table builders return early while it is null.
        /// </summary>
        private PlayerAttempt[] _playerAttempts;
        private List<PlayerAo5Model> _playerAo5Models;
        private List<PlayerMo3Model> _playerMo3Models;

        private ObservableCollection<ChatModel> _chatModels;

        private TimeSpan _elapsedTime;

        private MediaElement _beepSound, _winSound;

        public int FrozenColumnsCount
        {
            get => _frozenColumnsCount;
            set
            {
                if (_frozenColumnsCount == value) return;
                _frozenColumnsCount = value;
                OnPropertyChanged(nameof(FrozenColumnsCount));
            }
        }
        /// <summary>
        /// Setting this rebuilds whichever results table matches the round format. IsAverageOf5
        /// reads CurrentRound, so CurrentRound must already be set when this setter runs.
        /// </summary>
        public ObservableCollection<Player> Players
        {
            get => _players;
            set
            {
                // ObservableCollection uses reference equality. Every snapshot creates a new
                // collection, so this guard skips only a reassignment of the very same instance.
                if (Equals(Players, value)) return;
                _players = value;
                if (IsAverageOf5)
                {
                    RecreateTableForAo5();
                }
                else
                {
                    RecreateTableForMo3();
                }
                
                OnPropertyChanged(nameof(Players));
            }
        }

        /// <summary>
        /// Each Firestore snapshot replaces the whole array, and the setter then rebuilds the table
        /// in the same way as Players does.
        /// </summary>
        public PlayerAttempt[] PlayerAttempts
        {
            get => _playerAttempts;
            set
            {
                if (Equals(PlayerAttempts, value)) return;
                _playerAttempts = value;
                if (IsAverageOf5)
                {
                    RecreateTableForAo5();
                }
                else
                {
                    RecreateTableForMo3();
                }
                OnPropertyChanged(nameof(PlayerAttempts));
            }
        }

        /// <summary>
        /// Holds either the scramble that is on screen or the WaitingForOthersToFinish text. The
        /// ordinal comparison avoids raising a change when the same text is assigned again.
        /// </summary>
        public string Scramble
        {
            get => _scramble;
            set
            {
                if (string.Equals(_scramble, value, StringComparison.Ordinal)) return;
                _scramble = value;
                OnPropertyChanged(nameof(Scramble));
            }
        }

        /// <summary>
        /// The shown time is also the value that SubmitScore sends when manual input is hidden. A
        /// +2 or DNF applied through the penalty commands therefore ends up in the submitted
        /// result.
        /// </summary>
        public string TimerText
        {
            get => _timerText;
            set
            {
                if (string.Equals(_timerText, value, StringComparison.Ordinal)) return;
                _timerText = value;
                OnPropertyChanged(nameof(TimerText));
            }
        }

        /// <summary>
        /// The text of a manually typed time. SubmitScore sends this instead of TimerText whenever
        /// manual input is visible.
        /// </summary>
        public string TimeEntered
        {
            get => _timeEntered;
            set
            {
                if (string.Equals(_timeEntered, value, StringComparison.Ordinal)) return;
                _timeEntered = value;
                OnPropertyChanged(nameof(TimeEntered));
            }
        }

        /// <summary>
        /// Shows the remaining seconds of the results countdown, and then the ViewResults text once
        /// the countdown ends.
        /// </summary>
        public string ResultsButtonText
        {
            get => _resultsButtonText;
            set
            {
                if (string.Equals(_resultsButtonText, value, StringComparison.Ordinal)) return;
                _resultsButtonText = value;
                OnPropertyChanged(nameof(ResultsButtonText));
            }
        }

        /// <summary>
        /// The chat entry placeholder. ChatTimerElapsed writes the cooldown text here and then sets
        /// it back to TypeMessage.
        /// </summary>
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

        /// <summary>
        /// The draft chat text. SendMessage clears it only after the repository returns a result.
        /// </summary>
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

        public Color TimerTextColor
        {
            get => _timerTextColor;
            set
            {
                if (_timerTextColor == value) return;
                _timerTextColor = value;
                OnPropertyChanged(nameof(TimerTextColor));
            }
        }

        public int TimerTextSize
        {
            get => _timerTextSize;
            set
            {
                if (_timerTextSize == value) return;
                _timerTextSize = value;
                OnPropertyChanged(nameof(TimerTextSize));
            }
        }

        public int ScrambleTextSize
        {
            get => _scrambleTextSize;
            set
            {
                if (_scrambleTextSize == value) return;
                _scrambleTextSize = value;
                OnPropertyChanged(nameof(ScrambleTextSize));
            }
        }

        /// <summary>
        /// The display loop forces this to 0 on every tick while a solve runs. The end-of-match
        /// branch sets it to 1.
        /// </summary>
        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set
            {
                if (_selectedTabIndex == value) return;
                _selectedTabIndex = value;
                OnPropertyChanged(nameof(SelectedTabIndex));
            }
        }

        public bool IsStartButtonVisible
        {
            get => _isStartButtonVisible;
            set
            {
                if (_isStartButtonVisible == value) return;
                _isStartButtonVisible = value;
                OnPropertyChanged(nameof(IsStartButtonVisible));
            }
        }

        public bool IsSubmitScoreButtonVisible
        {
            get => _isSubmitScoreButtonVisible;
            set
            {
                if (_isSubmitScoreButtonVisible == value) return;
                _isSubmitScoreButtonVisible = value;
                OnPropertyChanged(nameof(IsSubmitScoreButtonVisible));
            }
        }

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

        /// <summary>
        /// The change event for StopTimerCommand makes bindings read the command again. Because the
        /// getter builds a new DelegateCommand on each read, the binding receives a fresh instance.
        /// </summary>
        public bool IsScrambleCoverVisible
        {
            get => _isScrambleCoverVisible;
            set
            {
                if (_isScrambleCoverVisible == value) return;
                _isScrambleCoverVisible = value;

                OnPropertyChanged(nameof(StopTimerCommand));
                OnPropertyChanged(nameof(IsScrambleCoverVisible));
            }
        }

        public bool IsUndoButtonVisible
        {
            get => _isUndoButtonVisible;
            set
            {
                if (_isUndoButtonVisible == value) return;
                _isUndoButtonVisible = value;
                OnPropertyChanged(nameof(IsUndoButtonVisible));
            }
        }

        public bool IsScrambleStateVisible
        {
            get => _isScrambleStateVisible;
            set
            {
                if (_isScrambleStateVisible == value) return;
                _isScrambleStateVisible = value;
                OnPropertyChanged(nameof(IsScrambleStateVisible));
            }
        }

        public bool IsPlayerSolving
        {
            get => _isPlayerSolving;
            set
            {
                if (_isPlayerSolving == value) return;
                _isPlayerSolving = value;
                OnPropertyChanged(nameof(IsPlayerSolving));
            }
        }

        /// <summary>
        /// SubmitScore sets this to false while it writes, so a second tap cannot submit the same
        /// solve twice.
        /// </summary>
        public bool IsSubmitScoreEnabled
        {
            get => _isSubmitScoreEnabled;
            set
            {
                if (_isSubmitScoreEnabled == value) return;
                _isSubmitScoreEnabled = value;
                OnPropertyChanged(nameof(IsSubmitScoreEnabled));
            }
        }

        public bool IsManualTimeInputSettingEnabled
        {
            get => _isManualTimeInputSettingEnabled;
            set
            {
                if (_isManualTimeInputSettingEnabled == value) return;
                _isManualTimeInputSettingEnabled = value;
                OnPropertyChanged(nameof(IsManualTimeInputSettingEnabled));
            }
        }

        public bool IsManualTimeInputVisible
        {
            get => _isManualTimeInputVisible;
            set
            {
                if (_isManualTimeInputVisible == value) return;
                _isManualTimeInputVisible = value;
                OnPropertyChanged(nameof(IsManualTimeInputVisible));
            }
        }

        /// <summary>
        /// Set to true when manual input opens and to false when it closes. Nothing else in this
        /// class changes it.
        /// </summary>
        public bool IsSubmitManualTimeInputError
        {
            get => _isSubmitManualTimeInputError;
            set
            {
                if (_isSubmitManualTimeInputError == value) return;
                _isSubmitManualTimeInputError = value;
                OnPropertyChanged(nameof(IsSubmitManualTimeInputError));
            }
        }

        /// <summary>
        /// Once this is true, KickPlayer refuses to act.
        /// </summary>
        public bool IsEndOfMatch
        {
            get => _isEndOfMatch;
            set
            {
                if (_isEndOfMatch == value) return;
                _isEndOfMatch = value;
                OnPropertyChanged(nameof(IsEndOfMatch));
            }
        }

        public bool IsMainViewEnabled
        {
            get => _isMainViewEnabled;
            set
            {
                if (_isMainViewEnabled == value) return;
                _isMainViewEnabled = value;
                OnPropertyChanged(nameof(IsMainViewEnabled));
            }
        }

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

        /// <summary>
        /// A round with five or more solves uses the average-of-5 table, and any smaller count uses
        /// mean-of-3. For example, NumberOfSolves 3 gives false. This reads CurrentRound, so it
        /// throws while CurrentRound is null.
        /// </summary>
        public bool IsAverageOf5 => CurrentRound.NumberOfSolves >= 5;

        /// <summary>
        /// IsAverageOf5 is derived from the round, so its change is raised here as well.
        /// </summary>
        public SolveAttemptRound CurrentRound
        {
            get => _currentRound;
            set
            {
                if (Equals(_currentRound, value)) return;
                _currentRound = value;


                // Bindings to IsAverageOf5 have no setter of their own to notify them, so they
                // rely on this event.
                OnPropertyChanged(nameof(IsAverageOf5));
                OnPropertyChanged(nameof(CurrentRound));
            }
        }

        public List<PlayerAo5Model> PlayerAo5Models
        {
            get => _playerAo5Models;
            set
            {
                if (Equals(PlayerAo5Models, value)) return;
                _playerAo5Models = value;
                OnPropertyChanged(nameof(PlayerAo5Models));
            }
        }

        public List<PlayerMo3Model> PlayerMo3Models
        {
            get => _playerMo3Models;
            set
            {
                if (Equals(PlayerMo3Models, value)) return;
                _playerMo3Models = value;
                OnPropertyChanged(nameof(PlayerMo3Models));
            }
        }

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

        /// <summary>
        /// The raw stopwatch time with no penalty applied. AddPlusTwo and UndoPenalty both start
        /// from this value, and their commands are re-raised so that bindings pick up fresh
        /// instances.
        /// </summary>
        public TimeSpan ElapsedTime
        {
            get => _elapsedTime;
            set
            {
                if (TimeSpan.Equals(_elapsedTime, value)) return;
                _elapsedTime = value;
                OnPropertyChanged(nameof(AddPlusTwoCommand));
                OnPropertyChanged(nameof(UndoPenaltyCommand));
                OnPropertyChanged(nameof(ElapsedTime));
            }
        }

        /// <summary>
        /// The constructor creates this once. PlayBeepSound plays it each time a new scramble is
        /// shown.
        /// </summary>
        public MediaElement BeepSound
        {
            get => _beepSound;
            set
            {
                if (Equals(_beepSound, value)) return;
                _beepSound = value;
                OnPropertyChanged(nameof(BeepSound));
            }
        }

        /// <summary>
        /// Created and played on the main thread when the match ends.
        /// </summary>
        public MediaElement WinSound
        {
            get => _winSound;
            set
            {
                if (Equals(_winSound, value)) return;
                _winSound = value;
                OnPropertyChanged(nameof(WinSound));
            }
        }

        /// <summary>
        /// Each getter returns a new DelegateCommand every time it is read, and none has a
        /// CanExecute. All guards therefore live inside the target methods.
        /// </summary>
        public ICommand StartTimerCommand => new DelegateCommand(async () => await StartTimer());
        public ICommand StopTimerCommand => new DelegateCommand(StopTimer);
        public ICommand ResetTimerCommand => new DelegateCommand(ResetTimer);
        public ICommand SubmitScoreCommand => new DelegateCommand(async () => await SubmitScore());
        public ICommand ShowScrambleCommand => new DelegateCommand(async () => await ShowScramble());
        public ICommand LeaveRoomCommand => new DelegateCommand(async () => await LeaveRoom());
        public ICommand NavigateToScrambleStatePopUpPageCommand => new DelegateCommand(async () => await NavigateToScrambleStatePopUpPage());
        public ICommand NavigateToTimerSettingsPageCommand => new DelegateCommand(async () => await NavigateToTimerSettingsPage());
        public ICommand NavigateToResultsPageCommand => new DelegateCommand(async () => await NavigateToResultsPage());
        public ICommand DataGridTappedCommand => new DelegateCommand<GridTappedEventArgs>(async args => await DataGridTapped(args));
        public ICommand AddPlusTwoCommand => new DelegateCommand(() => AddPlusTwo());
        public ICommand AddDnfCommand => new DelegateCommand(() => AddDnf());
        public ICommand UndoPenaltyCommand => new DelegateCommand(() => UndoPenalty());
        public ICommand DisplayManualTimeInputCommand => new DelegateCommand(() => DisplayManualTimeInput());
        public ICommand HideManualTimeInputCommand => new DelegateCommand(() => HideManualTimeInput());
        public ICommand AddManualDNFCommand => new DelegateCommand(() => AddManualDNF());
        public ICommand SendMessageCommand => new DelegateCommand(async () => await SendMessage());
        public ICommand KickPlayerCommand => new DelegateCommand<Player>(async p => await KickPlayer(p));

        /// <summary>
        /// Stores the dependencies, creates both stopwatches, picks the database endpoint, builds
        /// the chat client and prepares the beep. No subscription starts here; Initialize starts
        /// them all.
        /// </summary>
        public CompetitionRoomTabbedPageViewModel(INavigationService navigationService, IPlayerAttemptRepository playerAttemptRepository, IPlayerRepository playerRepository,
            IRoundRepository roundRepository, IChatRepository chatRepository) : base(navigationService)
        {
            _navigationService = navigationService;
            _playerRepository = playerRepository;
            _playerAttemptRepository = playerAttemptRepository;
            _roundRepository = roundRepository;
            _chatRepository = chatRepository;

            _stopwatch = new Stopwatch();
            _holdStopWatch = new Stopwatch();

            // The endpoint has to be chosen before the client below is built, because the client
            // keeps the URL it was given.
            if (_isLive)
            {
                _url = "https://live-rtdb.example/";
            }

            _firebaseClient = new FirebaseClient(_url);

            BeepSound = new MediaElement
            {
                Source = "ms-appx:///beep1.mp3",
                AutoPlay = false,
                ShowsPlaybackControls = false
            };
        }

        /// <summary>
        /// Does nothing, so the listeners stay active while popups such as the timer settings or
        /// scramble pages are shown on top of this page.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {


        }

        /// <summary>
        /// Rereads the timer preferences on every arrival, including a return from
        /// TimerSettingsPage, so changed settings apply at once. The defaults are: hold to start
        /// on, timer shown, manual input off, timer text size 55 and scramble text size 14.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _isHoldToStartEnabled = Preferences.Get("IsHoldToStart", true);
            _isTimerDisplayed = Preferences.Get("IsTimerDisplayed", true);
            IsManualTimeInputSettingEnabled = Preferences.Get("IsManualTimeInput", false);
            TimerTextSize = Preferences.Get(nameof(TimerTextSize), 55);
            ScrambleTextSize = Preferences.Get(nameof(ScrambleTextSize), 14);
            // If manual input is open but the setting has just been turned off, this hides the
            // input and drops the typed text. SubmitScore then falls back to TimerText.
            if (IsManualTimeInputVisible && !IsManualTimeInputSettingEnabled)
            {
                IsManualTimeInputVisible = false;
                TimeEntered = string.Empty;
            }
        }

        /// <summary>
        /// The round block runs before the room block because the players handler reads
        /// CurrentRound. IsBusy is always cleared in finally. An ObjectDisposedException simply
        /// ends initialization without further handling.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            try
            {
                IsBusy = true;

                // Each match a player starts costs one energy.
                await DecreaseUserEnergyAsync();

                // Sets the display to 0.00. The timer stays disabled until ResetTimer arms it
                // again.
                InitTimer();
                _isTimerEnabled = false;

                IsStartButtonVisible = false;
                // The results button shows the starting count, which is "5", until the countdown
                // runs.
                ResultsButtonText = _countSeconds.ToString();

                if (parameters.ContainsKey("CurrentRoundId"))
                {
                    var currentRoundId = parameters["CurrentRoundId"].ToString();
                    CurrentRound = await _roundRepository.GetRoundById(currentRoundId);

                    SubscribeToMessages(CurrentRound.Id.ToString());

                    // Every change to the attempts subcollection delivers the full set. Assigning
                    // it to PlayerAttempts rebuilds the table.
                    _playersAttemptsListener = CrossCloudFirestore.Current
                                                    .Instance
                                                    .Collection("Rounds")
                                                    .Document(CurrentRound.Id.ToString())
                                                    .Collection("PlayerAttempts")
                                                    .AsObservable()
                                                    .Subscribe(documentChange =>
                                                    {
                                                        PlayerAttempts = documentChange.ToObjects<PlayerAttempt>().ToArray();
                                                    });

                    // The local round always begins at the first scramble, as attempt number 1.
                    CurrentRound.CurrentActiveAttemptId = CurrentRound.Scrambles.First().Id;
                    CurrentRound.CurrentActiveAttemptNumber = 1;
                    var scramble = CurrentRound.Scrambles.FirstOrDefault(s => s.Id == CurrentRound.CurrentActiveAttemptId)
                        .Scramble;
                    // For event code "sq1" the stored scramble is kept as it is. For any other
                    // event, commas become spaces, so "R,U,F" is shown as "R U F".
                    Scramble = CurrentRound.EventNameCode.Equals("sq1")
                        ? scramble
                        : scramble.Replace(",", " ");
                    PlayBeepSound();
                    // The cover hides the new scramble until ShowScramble reveals it, and while
                    // the cover is up both StartTimer and StopTimer refuse to act.
                    IsScrambleCoverVisible = true;
                }

                if (parameters.ContainsKey("CurrentRoomId"))
                {
                    _roomId = parameters["CurrentRoomId"].ToString();

                    // Each change to the room's Players subcollection delivers every player, and
                    // the handler decides from that full list whether to end the match or advance
                    // it.
                    _playersStatusListener = CrossCloudFirestore.Current
                                            .Instance
                                            .Collection("CompetitionRooms")
                                            .Document(_roomId)
                                            .Collection("Players")
                                            .AsObservable()
                                            .Subscribe(async documentChange =>
                                             {
                                                 // Assigning the list rebuilds the results table from
                                                 // the latest players and attempts.
                                                 Players = new ObservableCollection<Player>(documentChange.ToObjects<Player>().ToList());

                                                 // The match ends only when all three hold: every
                                                 // player is Done, every player last solved the final
                                                 // scramble, and the active attempt is that final
                                                 // scramble. For a 5-scramble round this is true
                                                 // after every player submits attempt 5.
                                                 if (Players.All(player => player.PlayerStatus == PlayerStatus.Done.ToString())
                                                     && Players.All(player => player.LastScrambleSolvedId == CurrentRound.Scrambles.LastOrDefault().Id)
                                                     && CurrentRound.Scrambles.LastOrDefault().Id == CurrentRound.CurrentActiveAttemptId)
                                                 {
                                                     // Listeners are released before the UI changes, so
                                                     // later snapshots cannot advance the round or
                                                     // rebuild the tables. The removed-player subscriber
                                                     // stays active until the results page opens.
                                                     DisposeListener(_newPlayersListener);
                                                     DisposeListener(_playersAttemptsListener);
                                                     DisposeListener(_playersStatusListener);
                                                     DisposeListener(_chatsListener);

                                                     // Switches to the results tab, so the table is in
                                                     // view when the countdown starts.
                                                     SelectedTabIndex = 1;

                                                     // Waits half a second before starting the results
                                                     // countdown.
                                                     await Task.Delay(500);

                                                     StartTimerCountdown();

                                                     // MediaElement is a view, so it is created and
                                                     // played on the main thread.
                                                     Device.BeginInvokeOnMainThread(() =>
                                                     {
                                                         WinSound = new MediaElement
                                                         {
                                                             Source = "ms-appx:///win.mp3",
                                                             AutoPlay = false,
                                                             ShowsPlaybackControls = false
                                                         };
                                                         WinSound?.Play();
                                                     });

                                                     IsEndOfMatch = true;
                                                     // Locks the main view once the match is over.
                                                     IsMainViewEnabled = false;

                                                     // Only the host deletes the round's chats, so the
                                                     // delete request is sent from one client rather than
                                                     // from all of them.
                                                     if (CurrentAppUser.CurrentPlayer.PlayerRole == "Host")
                                                     {
                                                         DeleteAllMessages();
                                                     }
                                                     return;
                                                 }

                                                 // The round advances when every player is Done and
                                                 // every player's last solved scramble is the active
                                                 // one. Any player still Scrambling or Solving keeps
                                                 // this false.
                                                 _areAllPlayersDoneSolving = Players
                                                    .All(player => player.PlayerStatus == PlayerStatus.Done.ToString())
                                                    && Players.All(player => player.LastScrambleSolvedId == CurrentRound.CurrentActiveAttemptId);

                                                 if (_areAllPlayersDoneSolving)
                                                 {
                                                     // The next attempt number is capped at 5. For
                                                     // example, finishing attempt 2 moves the room to 3,
                                                     // while attempt 5 stays at 5.
                                                     var currentAttemptNumber = CurrentRound.Scrambles.FirstOrDefault(s => s.Id == CurrentRound.CurrentActiveAttemptId).AttemptNumber;
                                                     if (currentAttemptNumber < 5) currentAttemptNumber++;
                                                     // This needs a scramble with the new attempt number
                                                     // to exist, because FirstOrDefault followed by .Id
                                                     // has nothing to fall back on.
                                                     CurrentRound.CurrentActiveAttemptId = CurrentRound.Scrambles.FirstOrDefault(s => s.AttemptNumber == currentAttemptNumber).Id;
                                                     CurrentRound.CurrentActiveAttemptNumber = currentAttemptNumber;
                                                     var scramble = CurrentRound.Scrambles.FirstOrDefault(s => s.Id == CurrentRound.CurrentActiveAttemptId).Scramble;
                                                     Scramble = CurrentRound.EventNameCode.Equals("sq1") ? scramble : scramble.Replace(",", " ");
                                                     PlayBeepSound();
                                                     // Once CurrentActiveAttemptId has changed, later
                                                     // snapshots with the same Done statuses no longer
                                                     // match the condition above. The round therefore
                                                     // advances only once per scramble.
                                                     IsScrambleCoverVisible = true;
                                                 }
                                             });

                    // Reacts only to removal events in the room's Players subcollection. This is
                    // how kicks, voluntary leaves and the host's departure reach each client.
                    _playersRemovedSubscriber = CrossCloudFirestore.Current
                                            .Instance
                                            .Collection("CompetitionRooms")
                                            .Document(_roomId)
                                            .Collection("Players")
                                            .ObserveRemoved()
                                            .Subscribe(async documentChange =>
                                            {
                                                try
                                                {
                                                    var player = documentChange.Document.ToObject<Player>();

                                                    // If the removed document is this user's own player
                                                    // and the user did not choose to leave, the host
                                                    // kicked them.
                                                    if (player.Id == CurrentAppUser.CurrentPlayer.Id && !_isUserLeftVoluntarily)
                                                    {

                                                        await UserDialogs.Instance.AlertAsync("You have been kicked by the host.", null, "OK");

                                                        _isUserLeftVoluntarily = false;
                                                        // Disposes every listener, including this one,
                                                        // before going back, so no later event acts on a
                                                        // page that has been left.
                                                        DisposeListener(_playersRemovedSubscriber);
                                                        DisposeListener(_newPlayersListener);
                                                        DisposeListener(_playersAttemptsListener);
                                                        DisposeListener(_playersStatusListener);
                                                        DisposeListener(_chatsListener);

                                                        await NavigateToTabbedPage();
                                                    }
                                                    else
                                                    {
                                                        // Another player left, so they are dropped from the
                                                        // local list.
                                                        Players.Remove(player);

                                                        // A removed player whose id equals the room id is
                                                        // taken to be the host leaving, as long as that
                                                        // player is not this user. Guid.Parse expects
                                                        // _roomId to be a GUID string.
                                                        if (Players is not null && Players.Count > 0)
                                                            if (player.Id == Guid.Parse(_roomId) && player.Id != CurrentAppUser.CurrentPlayer.Id)
                                                            {
                                                                await UserDialogs.Instance.AlertAsync("Host decided to end the game.", "", "Quit");

                                                                // The flag is set before this user's own player is
                                                                // deleted. The deletion fires this same handler
                                                                // again, and the flag stops it from showing the kick
                                                                // alert.
                                                                _isUserLeftVoluntarily = true;
                                                                await _playerRepository.DeletePlayerInRoomAsync(_roomId, CurrentAppUser.CurrentPlayer.Id);

                                                                DisposeListener(_playersRemovedSubscriber);
                                                                DisposeListener(_newPlayersListener);
                                                                DisposeListener(_playersAttemptsListener);
                                                                DisposeListener(_playersStatusListener);
                                                                DisposeListener(_chatsListener);

                                                                await NavigateToTabbedPage();
                                                            }
                                                    }
                                                }
                                                catch (CloudFirestoreException) { }
                                                catch (ObjectDisposedException) { }
                                            });

                    // Leaves an empty list in place if no players snapshot has arrived yet, so
                    // later code that counts or searches Players does not meet null.
                    Players ??= new ObservableCollection<Player>();
                }
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Plays on the main thread, and skips the call while the beep is still playing so it does
        /// not restart mid-sound.
        /// </summary>
        private void PlayBeepSound()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (BeepSound?.CurrentState != MediaElementState.Playing)
                    BeepSound?.Play();
            });
        }

        /// <summary>
        /// Returns after only resetting the display if the scramble is covered, the player is
        /// waiting for others, or the hold has not armed the timer. Otherwise it starts the solve
        /// stopwatch and a display loop that runs until StopTimer sets _isTimerAlreadyStopped.
        /// </summary>
        private async Task StartTimer()
        {
            if (IsScrambleCoverVisible || Scramble == WaitingForOthersToFinish || !_isTimerEnabled)
            {
                InitTimer();
                return;
            }

            // Stopping the hold stopwatch here also ends ResetTimer's polling loop on its next
            // tick.
            _holdStopWatch.Stop();
            _stopwatch.Start();
            IsStartButtonVisible = false;
            IsUndoButtonVisible = false;
            IsScrambleStateVisible = false;
            IsPlayerSolving = true;

            TimerTextColor = Color.FromHex("#444655");
            Device.BeginInvokeOnMainThread(() => {
                // A callback that returns true runs again, and one that returns false stops. The 1
                // ms request is limited by how often the platform actually fires.
                Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
                {
                    if (_isTimerAlreadyStopped)
                    {
                        return false;
                    }

                    SelectedTabIndex = 0;
                    ElapsedTime = _stopwatch.Elapsed;

                    // With the timer display turned off, the text reads "Solve" while the
                    // stopwatch still runs underneath.
                    TimerText = _isTimerDisplayed ? _stopwatch.Elapsed.ConvertToString() : "Solve";

                    return true;
                });
            });

            // The Solving status is written only after timing has begun, so network delay cannot
            // hold back the start.
            await ChangePlayerStatus(PlayerStatus.Solving);
        }

        /// <summary>
        /// Writes the attempt, then marks this player Done on the active scramble. That second
        /// write is the one that lets the players listener advance or end the match. If the device
        /// is offline it returns quietly, and finally enables the button again.
        /// </summary>
        private async Task SubmitScore()
        {
            try
            {
                IsSubmitScoreEnabled = false;

                if (!IsConnectedToInternet())
                {
                    return;
                }

                // The result is the typed time when manual input is visible, and otherwise
                // TimerText, which may already include a +2 or DNF. SolveAttemptRoundId holds the
                // active scramble's id.
                var newPlayerAttempt = new PlayerAttempt
                {
                    Id = Guid.NewGuid(),
                    PlayerId = CurrentAppUser.CurrentPlayer.Id,
                    Result = IsManualTimeInputVisible ? TimeEntered : TimerText,
                    SolveAttemptRoundId = CurrentRound.CurrentActiveAttemptId,
                    AttemptNumber = CurrentRound.CurrentActiveAttemptNumber
                };

                // The attempt is written first. If this write fails, the player is never marked
                // Done for the scramble.
                await _playerAttemptRepository.AddAttemptToRoundAsync(CurrentRound.Id, newPlayerAttempt);

                IsSubmitScoreButtonVisible = false;
                IsScrambleStateVisible = false;
                IsStartButtonVisible = true;

                // The status changes go on a clone, so CurrentAppUser.CurrentPlayer is replaced
                // only after the room write has succeeded.
                var playerClone = CurrentAppUser.CurrentPlayer.Clone();

                playerClone.LastScrambleSolvedId = CurrentRound.CurrentActiveAttemptId;
                playerClone.PlayerStatus = PlayerStatus.Done.ToString();

                // This write can bring the final Done status that makes the players listener
                // advance the round or end it.
                await _playerRepository.AddOrUpdatePlayerInRoomAsync(_roomId, playerClone);

                CurrentAppUser.CurrentPlayer = playerClone;

                // Disarms the timer until ResetTimer arms it for the next solve.
                _isTimerEnabled = false;

                if (IsManualTimeInputSettingEnabled && IsManualTimeInputVisible)
                {
                    // Keeps the typed time on screen as the recorded result, then closes the input
                    // and clears it.
                    TimerText = TimeEntered;
                    IsManualTimeInputVisible = false;
                    TimeEntered = string.Empty;
                }

            }
            catch (Exception)
            {
                await UserDialogs.Instance.AlertAsync("Something went wrong in submitting the score. Please try again.", null, "OK");
                IsSubmitScoreEnabled = true;
            }
            finally
            {
                IsBusy = false;
                IsSubmitScoreEnabled = true;
            }
        }

        /// <summary>
        /// Marks the player as Scrambling before revealing the scramble. ChangePlayerStatus catches
        /// its own exceptions, so the scramble is revealed whether or not that status write
        /// succeeded.
        /// </summary>
        private async Task ShowScramble()
        {
            await ChangePlayerStatus(PlayerStatus.Scrambling);

            IsScrambleCoverVisible = false;
            IsStartButtonVisible = true;
            IsScrambleStateVisible = true;
        }

        /// <summary>
        /// The local status changes only after the remote update returns. If the update throws, the
        /// local status stays as it was.
        /// </summary>
        private async Task ChangePlayerStatus(PlayerStatus playerStatus)
        {
            try
            {
                await _playerRepository.UpdatePlayerStatusInRoomAsync(_roomId, CurrentAppUser.CurrentPlayer, playerStatus);
                CurrentAppUser.CurrentPlayer.PlayerStatus = playerStatus.ToString();
            }
            catch (Exception)
            {

            }
        }

        private async Task NavigateToTimerSettingsPage()
        {
            await _navigationService.NavigateAsync("TimerSettingsPage");
        }

        /// <summary>
        /// Does nothing until the results countdown has finished. It passes whichever table matches
        /// the round format, together with the event code and the round id.
        /// </summary>
        private async Task NavigateToResultsPage()
        {
            if (_isResultsButtonEnabled)
            {
                NavigationParameters parameters = new NavigationParameters
                {
                    {"IsAverageOf5", IsAverageOf5},
                    {"PlayerModels", IsAverageOf5 ? (object)PlayerAo5Models : PlayerMo3Models},
                    {"CurrentEvent", CurrentRound.EventNameCode},
                    {"CurrentRoundId", CurrentRound.Id}
                };

                // The countdown handler and the removed-player subscriber are released before
                // leaving, so they no longer act for this view model. The leading "/" in the route
                // makes Prism reset the navigation stack.
                _timer.Elapsed -= OnTimedEvent;
                DisposeListener(_playersRemovedSubscriber);
                await _navigationService.NavigateAsync("/ResultsPage", parameters);
            }
        }

        /// <summary>
        /// Returns without acting while the scramble is covered or the timer is not armed.
        /// Otherwise, on the main thread, it stops the solve, ends the display loop, shows the
        /// final time and offers submission.
        /// </summary>
        private void StopTimer()
        {
            if (IsScrambleCoverVisible || !_isTimerEnabled)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                _stopwatch.Stop();
                // The raw time is the stopped time; the loop may not have caught up with it.
                ElapsedTime = _stopwatch.Elapsed;
                _isTimerAlreadyStopped = true;
                _isTimerEnabled = false;
                TimerTextColor = Color.FromHex("#444655");
                TimerText = _stopwatch.Elapsed.ConvertToString();
                IsSubmitScoreButtonVisible = true;
                // Putting the waiting text in Scramble stops StartTimer from running again until
                // the next players snapshot loads a real scramble.
                Scramble = WaitingForOthersToFinish;
                IsPlayerSolving = false;
            });
        }

        private void DisplayManualTimeInput()
        {
            IsManualTimeInputVisible = true;
            IsSubmitManualTimeInputError = true;
        }

        private void HideManualTimeInput()
        {
            IsManualTimeInputVisible = false;
            IsSubmitManualTimeInputError = false;
            TimeEntered = string.Empty;
        }

        /// <summary>
        /// Builds one row per player in the order of the players snapshot. Position counts from 1
        /// in that order, not by ranking. A DNF becomes TimeSpan.MaxValue so it sorts as the
        /// slowest result. If any step throws, the previous table stays in place.
        /// </summary>
        private void RecreateTableForAo5()
        {
            try
            {
                if (PlayerAttempts == null)
                    return;

                PlayerAo5Models ??= new List<PlayerAo5Model>();

                // ++index makes positions 1-based, so the first player in the snapshot is 1 and
                // the second is 2.
                PlayerAo5Models = Players.Select((player, index) => new PlayerAo5Model
                {
                    Position = ++index,
                    PlayerName = player.Nickname,
                    AvatarImage = player.Avatar,
                    PlayerAttempts = PlayerAttempts?.Where(playerAttempt => playerAttempt.PlayerId == player.Id)
                        .Select(playerAttempt => new PlayerAttemptModel
                        {
                            AttemptNumber = PlayerAttempts.FirstOrDefault(attempt => attempt.SolveAttemptRoundId == playerAttempt.SolveAttemptRoundId)?.AttemptNumber ?? 0,
                            ResultTimeSpan = playerAttempt.Result == "DNF" ? TimeSpan.MaxValue : playerAttempt.Result.ConvertToTimeSpan(),
                            Scramble = CurrentRound.Scrambles.FirstOrDefault(s => s.AttemptNumber == playerAttempt.AttemptNumber).Scramble
                        }).OrderBy(attempt => attempt.AttemptNumber).ToList()
                }).ToList();

            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Builds the mean-of-3 table with exactly the same rules as the average-of-5 table, only
        /// into PlayerMo3Model rows.
        /// </summary>
        private void RecreateTableForMo3()
        {
            try
            {
                if (PlayerAttempts == null)
                    return;

                PlayerMo3Models ??= new List<PlayerMo3Model>();

                PlayerMo3Models = Players.Select((player, index) => new PlayerMo3Model
                {
                    Position = ++index,
                    PlayerName = player.Nickname,
                    AvatarImage = player.Avatar,
                    PlayerAttempts = PlayerAttempts?.Where(playerAttempt => playerAttempt.PlayerId == player.Id)
                        .Select(playerAttempt => new PlayerAttemptModel
                        {
                            AttemptNumber = PlayerAttempts.FirstOrDefault(attempt => attempt.SolveAttemptRoundId == playerAttempt.SolveAttemptRoundId)?.AttemptNumber ?? 0,
                            ResultTimeSpan = playerAttempt.Result == "DNF" ? TimeSpan.MaxValue : playerAttempt.Result.ConvertToTimeSpan(),
                            Scramble = CurrentRound.Scrambles.FirstOrDefault(s => s.AttemptNumber == playerAttempt.AttemptNumber).Scramble
                        }).OrderBy(attempt => attempt.AttemptNumber).ToList()
                }).ToList();
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Restart followed by Stop leaves the solve stopwatch at zero and not running. Clearing
        /// _isTimerAlreadyStopped lets the display loop of the next StartTimer keep running.
        /// </summary>
        private void InitTimer()
        {
            _stopwatch.Restart();
            _stopwatch.Stop();
            _holdStopWatch.Stop();

            TimerText = "0.00";
            TimerTextColor = Color.FromHex("#444655");
            _isTimerAlreadyStopped = false;
        }

        /// <summary>
        /// With hold-to-start on, this polls the hold stopwatch: under half a second the timer text
        /// is orange and the timer stays disarmed, over half a second it turns green and is armed.
        /// For example, releasing after 0.3 s leaves it disarmed, so StartTimer only resets. With
        /// hold-to-start off it arms at once.
        /// </summary>
        private void ResetTimer()
        {
            InitTimer();
            SelectedTabIndex = 0;

            if (_isHoldToStartEnabled)
            {
                _holdStopWatch.Reset();
                _holdStopWatch.Start();

                Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>
                {
                    if (!_holdStopWatch.IsRunning)
                    {
                        return false;
                    }

                    // 5,000,000 ticks is 0.5 seconds, because one TimeSpan tick is 100 ns.
                    if (_holdStopWatch.Elapsed < new TimeSpan(5000000))
                    {
                        TimerTextColor = Color.Orange;
                        _isTimerEnabled = false;
                    }
                    else if (_holdStopWatch.Elapsed > new TimeSpan(5000000))
                    {
                        TimerTextColor = Color.Green;
                        _isTimerEnabled = true;
                        // Stopping the hold stopwatch ends this polling loop on its next tick, and
                        // the timer stays armed.
                        _holdStopWatch.Stop();
                    }

                    return true;
                });
            }
            else
            {
                _isTimerEnabled = true;
            }
        }

        /// <summary>
        /// Only the shown text changes. ElapsedTime is untouched, so UndoPenalty can restore the
        /// real time afterwards.
        /// </summary>
        private void AddDnf()
        {
            TimerText = "DNF";
            IsUndoButtonVisible = true;
        }

        /// <summary>
        /// Adds two seconds to the raw ElapsedTime, not to the shown text, so repeated presses do
        /// not add up. An elapsed 12.34 s always gives 14.34 s, however many times it is pressed.
        /// </summary>
        private void AddPlusTwo()
        {
            var plusTwo = new TimeSpan(hours: 0, minutes: 0, seconds: 2);

            TimerText = ElapsedTime.Add(plusTwo).ConvertToString();
            IsUndoButtonVisible = true;
        }

        /// <summary>
        /// Shows the raw stopwatch time again, which removes either a +2 or a DNF.
        /// </summary>
        private void UndoPenalty()
        {
            TimerText = ElapsedTime.ConvertToString();
            IsUndoButtonVisible = false;
        }

        /// <summary>
        /// Puts DNF into the manual entry, so the next submission records a DNF.
        /// </summary>
        private void AddManualDNF()
        {
            TimeEntered = "DNF";
        }

        /// <summary>
        /// Does nothing when the device is offline or the user cancels. Otherwise it disposes the
        /// listeners, then either removes this player from the room or, when this player is the
        /// last one, deletes the whole round.
        /// </summary>
        private async Task LeaveRoom()
        {
            try
            {
                if (!IsConnectedToInternet())
                {
                    return;
                }

                if (await UserDialogs.Instance.ConfirmAsync("Do you want to leave the room?", "Quit", "LEAVE", "CANCEL"))
                {
                    DisposeListener(_newPlayersListener);
                    DisposeListener(_playersAttemptsListener);
                    DisposeListener(_playersStatusListener);
                    DisposeListener(_chatsListener);

                    // The count includes this user, so a value above 1 means someone else is still
                    // in the room.
                    if (Players.Count > 1)
                    {
                        // Set before the delete because _playersRemovedSubscriber is disposed only
                        // after it. Its handler must see this removal as voluntary.
                        _isUserLeftVoluntarily = true;
                        await _playerRepository.DeletePlayerInRoomAsync(_roomId, CurrentAppUser.CurrentPlayer.Id);
                    }
                    else
                    {
                        await _roundRepository.DeleteRoundById(CurrentRound.Id);
                    }

                    // The removal subscriber is disposed last, after the delete it has to see as
                    // voluntary.
                    DisposeListener(_playersRemovedSubscriber);
                    await NavigateToTabbedPage();
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
        
        /// <summary>
        /// Sends the currently shown scramble text and the event code to the scramble-state popup,
        /// asking for the flat view.
        /// </summary>
        private async Task NavigateToScrambleStatePopUpPage()
        {
            NavigationParameters parameters = new NavigationParameters
            {
                {"Scramble", Scramble},
                {"Puzzle", CurrentRound.EventNameCode},
                {"View", "Flat"},
            };

            await _navigationService.NavigateAsync("ScrambleStatePopUpPage", parameters);
        }

        /// <summary>
        /// Ignores rows that are not PlayerModel, the name column, empty indices, and columns past
        /// the player's attempt count. For example, with 2 attempts a tap on column 3 is ignored
        /// because 2 &lt; 3, while a tap on column 2 opens the popup.
        /// </summary>
        private async Task DataGridTapped(GridTappedEventArgs args)
        {
            try
            {
                if (args.RowData is not PlayerModel playerModel)
                    return;

                if (args.RowColumnIndex.ColumnIndex == PlayerNameColumnIndex
                    || args.RowColumnIndex.IsEmpty
                    || playerModel.PlayerAttempts.Count < args.RowColumnIndex.ColumnIndex)
                    return;

                NavigationParameters parameters = new NavigationParameters
                {
                    {"Puzzle", CurrentRound.EventNameCode},
                    {"GridTappedEventArgs", args},
                    {"View", PuzzleViewEnum.Flat},
                    {nameof(FrozenColumnsCount), FrozenColumnsCount}
                };

                await _navigationService.NavigateAsync("ScrambleAttemptPopUpPage", parameters);
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// System.Timers.Timer fires on a thread-pool thread, so OnTimedEvent sets bound properties
        /// from that thread every second.
        /// </summary>
        private void StartTimerCountdown()
        {
            _timer = new System.Timers.Timer { Interval = 1000 };
            _timer.Elapsed += OnTimedEvent;
            _timer.Enabled = true;
        }


        /// <summary>
        /// Runs the chat cooldown after a successful send, firing once every second.
        /// </summary>
        private void StartChatTimerCountdown()
        {
            _chatTimer = new System.Timers.Timer { Interval = 1000 };
            _chatTimer.Elapsed += ChatTimerElapsed;
            _chatTimer.Enabled = true;
        }

        /// <summary>
        /// Starting from 5, the placeholder counts down 4, 3, 2, 1. At 0 the timer stops, the count
        /// goes back to 5, the placeholder returns to TypeMessage and sending is enabled again.
        /// </summary>
        private void ChatTimerElapsed(object sender, ElapsedEventArgs e)
        {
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
        /// Starting from 5, the button shows 4, 3, 2 and 1. On the fifth tick the timer stops, the
        /// count goes back to 5, and the results button becomes usable.
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            _countSeconds--;

            ResultsButtonText = _countSeconds.ToString();

            if (_countSeconds <= 0)
            {
                _timer.Stop();
                _countSeconds = 5;
                ResultsButtonText = ViewResults;
                _isResultsButtonEnabled = true;
            }
        }

        /// <summary>
        /// An InsertOrUpdate appends one chat line. A Delete event clears the whole list, which
        /// matches the host clearing the round's chats at the end of the match. The sender's name
        /// and avatar come from the current Players list; a sender who is not in it, or a message
        /// that loads before the first players snapshot, gets an empty name and the placeholder avatar.
        /// </summary>
        private void SubscribeToMessages(string roundId)
        {
            // The handle is stored so that every exit path can stop the chat stream.
            _chatsListener = _firebaseClient.Child("Chats").Child(roundId)
                    .AsObservable<Chat>()
                    .Subscribe(obs =>
                    {
                        switch (obs.EventType)
                        {
                            case Firebase.Database.Streaming.FirebaseEventType.InsertOrUpdate:
                                // Events that carry no chat object are skipped.
                                if (obs?.Object is null)
                                {
                                    return;
                                }

                                ChatModels ??= new ObservableCollection<ChatModel>();

                                var sender = Players?.FirstOrDefault(p => p.Id == obs.Object.SenderId);
                                ChatModels.Add(new ChatModel { Chat = obs.Object, Username = sender?.Nickname ?? string.Empty, AvatarImage = sender?.Avatar ?? "userplaceholder.png" });
                                break;

                            case Firebase.Database.Streaming.FirebaseEventType.Delete:
                                if (ChatModels?.Count > 0)
                                {
                                    ChatModels.Clear();
                                }
                                break;
                        }
                    });
        }

        /// <summary>
        /// Rejects the send when offline, when the message is blank, or while the cooldown is
        /// running. The message is cleared and the cooldown started only when the repository
        /// returns a non-null result.
        /// </summary>
        private async Task SendMessage()
        {
            try
            {
                if (!IsConnectedToInternet() || string.IsNullOrWhiteSpace(Message) || !IsSendEnabled)
                {
                    return;
                }

                // The chat is stamped in UTC and stored under the round's id.
                var newChatObj = new Chat
                {
                    Date = DateTime.UtcNow,
                    ParentInboxId = CurrentRound?.Id.ToString(),
                    Content = Message,
                    SenderId = CurrentAppUser.CurrentUser.Id
                };

                var result = await _chatRepository.AddChatInRound(CurrentRound.Id.ToString(), newChatObj);

                if (result != null)
                {
                    Message = string.Empty;
                    IsSendEnabled = false;
                    StartChatTimerCountdown();
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Only a user whose role is not "Joiner" can kick, and only before the match ends.
        /// Deleting the player's document fires the removed-player handler on the kicked client,
        /// and that client shows the kick alert.
        /// </summary>
        private async Task KickPlayer(Player player)
        {
            try
            {
                if (!IsConnectedToInternet() || IsEndOfMatch)
                {
                    return;
                }

                // A Joiner can open the command, but it returns here before any dialog is shown.
                if (CurrentAppUser.CurrentPlayer.PlayerRole == "Joiner")
                {
                    return;
                }

                if (await UserDialogs.Instance.ConfirmAsync($"Do you want to kick {player.Nickname}?", "Kick player", "YES", "NO"))
                {
                    await _playerRepository.DeletePlayerInRoomAsync(_roomId, player.Id);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Deletes the whole chat node for the round, and listening clients receive this as a
        /// Delete event. The call is started without being awaited, so the end-of-match handler
        /// carries on at once.
        /// </summary>
        private void DeleteAllMessages()
        {
            try
            {
                _firebaseClient.Child("Chats").Child(CurrentRound.Id.ToString()).DeleteAsync();

            }
            catch (Exception)
            {

            }
        }
    }
}
