/*
 * Drives the results screen shown after a round of a competition room: it receives the players'
 * results, ranks them, fills the three podium places and the remaining list, and offers
 * score-sheet navigation, screenshot sharing, leaving the room or returning to the lobby. A
 * persisted games counter is bumped on each visit, and from the third visit an interstitial ad is
 * loaded. The ad handlers subscribed in OnNavigatedTo show the ad and reset the counter.
 * BackToRoom resets the room for a host. For a guest it opens two Firestore listeners that move
 * the player to the lobby, or out of the room, when the host acts. The ad handlers and listeners
 * are shared state that BackToRoom, QuitRoom and the listener callbacks detach.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Elmezo.Entity;
using Elmezo.Entity.Enums;
using Elmezo.Model;
using Elmezo.Repositories;
using MarcTron.Plugin;
using MarcTron.Plugin.Extra;
using Plugin.CloudFirestore;
using Plugin.CloudFirestore.Reactive;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elmezo.ViewModels
{
    /// <summary>
    /// Events that happens in results page are:
    /// Average of 5 or Mean of 3,
    /// click on back to room,
    /// click on score sheet,
    /// option to add event
    /// </summary>
    public class ResultsPageViewModel : ViewModelBase
    {

        /// Member Variables

        private readonly INavigationService _navigationService;
        /// <summary>
        /// Used by BackToRoom to load the room document that is passed to the lobby page.
        /// </summary>
        private readonly IRoomRepository _roomRepository;
        /// <summary>
        /// Updates or deletes this player's entry in the room. Used on page entry, on return to the
        /// lobby and when leaving.
        /// </summary>
        private readonly IPlayerRepository _playerRepository;

        // To track the number so we can process ads after 3 games played
        private int _numberOfGamesPlayed;

        // Where AO5 will also be used
        private List<PlayerAo5Model> _playerAo5Models;

        // Where MO3 will also be used
        private List<PlayerMo3Model> _playerMo3Models;

        // Listener of document changes in room
        IDisposable _currentRoomListener;

        // Listeners to check changes in the room
        IDisposable _playersRemovedListener;

        /// <summary>
        /// Backing fields for the bindable properties below; each setter raises OnPropertyChanged
        /// only when the value actually changes.
        /// </summary>
        string currentEventNameCode;
        List<PlayerAo5Model> playerAo5ModelsWithoutPodium;
        List<PlayerMo3Model> playerMo3ModelsWithoutPodium;
        PlayerModel goldPlayer;
        PlayerModel silverPlayer;
        PlayerModel bronzePlayer;

        /// <summary>
        /// Holds the event code passed in by navigation and handed on unchanged to the score sheet.
        /// Compared ordinally, so only an exact string change notifies.
        /// </summary>
        public string CurrentEventNameCode { get => currentEventNameCode; set { if (string.Equals(currentEventNameCode, value, StringComparison.Ordinal)) return; currentEventNameCode = value; OnPropertyChanged(nameof(CurrentEventNameCode)); } }

        /// <summary>
        /// These are the players' ranking after removing first three
        /// </summary>
        public List<PlayerAo5Model> PlayerAo5ModelsWithoutPodium { get => playerAo5ModelsWithoutPodium; set { if (Equals(PlayerAo5ModelsWithoutPodium, value)) return; playerAo5ModelsWithoutPodium = value; OnPropertyChanged(nameof(PlayerAo5ModelsWithoutPodium)); } }

        /// <summary>
        /// These are the players' ranking after removing first three
        /// </summary>
        public List<PlayerMo3Model> PlayerMo3ModelsWithoutPodium { get => playerMo3ModelsWithoutPodium; set { if (Equals(PlayerMo3ModelsWithoutPodium, value)) return; playerMo3ModelsWithoutPodium = value; OnPropertyChanged(nameof(PlayerMo3ModelsWithoutPodium)); } }

        /// <summary>
        /// 1st Place player
        /// </summary>
        public PlayerModel GoldPlayer { get => goldPlayer; set { if (Equals(goldPlayer, value)) return; goldPlayer = value; OnPropertyChanged(nameof(GoldPlayer)); } }

        /// <summary>
        /// 2nd place Player
        /// </summary>
        public PlayerModel SilverPlayer { get => silverPlayer; set { if (Equals(silverPlayer, value)) return; silverPlayer = value; OnPropertyChanged(nameof(SilverPlayer)); } }

        /// <summary>
        /// 3rd place player
        /// </summary>
        public PlayerModel BronzePlayer { get => bronzePlayer; set { if (Equals(bronzePlayer, value)) return; bronzePlayer = value; OnPropertyChanged(nameof(BronzePlayer)); } }

        /// <summary>
        /// Set true for the length of ShareScreenshot, so the view can hide the share button and
        /// show an indicator while the capture runs.
        /// </summary>
        bool isSharing;
        /// <summary>
        /// Handles the activity indicator
        /// on share screenshot
        /// </summary>
        public bool IsSharing { get => isSharing; 
            set 
            { if (isSharing == value) return; 
                isSharing = value; 
                OnPropertyChanged(nameof(IsSharing)); } }

        /// <summary>
        /// Chooses which list type OnNavigatedTo casts the incoming PlayerModels to, and which list
        /// ViewScoreSheet forwards.
        /// </summary>
        private bool _isAverageOf5;

        /// <summary>
        /// The sets if the Average Of 5 (AO5) or 
        /// Mean of 3 (MO3) is to be shown
        /// </summary>
        public bool IsAverageOf5 { get => _isAverageOf5; set { if (_isAverageOf5 == value) return; _isAverageOf5 = value; OnPropertyChanged(nameof(IsAverageOf5)); } }

        /// <summary>
        /// True from the moment an interstitial starts loading until it is shown, closed or fails,
        /// so a skeleton covers the page meanwhile.
        /// </summary>
        private bool _isSkeletonBusy;
        /// <summary>
        /// The set for Skeleton loading
        /// in results page and ads
        /// </summary>
        public bool IsSkeletonBusy { get => _isSkeletonBusy; set { if (_isSkeletonBusy == value) return; _isSkeletonBusy = value; OnPropertyChanged(nameof(IsSkeletonBusy)); } }

        /// <summary>
        /// Command to go back to room lobby
        /// </summary>
        public ICommand BackToRoomCommand { get => new DelegateCommand(async () => await BackToRoom()); }

        /// <summary>
        /// Command to call method to quit the room
        /// </summary>
        public ICommand QuitRoomCommand { get => new DelegateCommand(async () => await QuitRoom()); }

        /// <summary>
        /// Command that will navigate to scoresheet page
        /// where the current players standings will be shown
        /// </summary>
        public ICommand ViewScoreSheetCommand { get => new DelegateCommand(async () => await ViewScoreSheet()); }

        /// <summary>
        /// Command to initiate ShareScreenshotu
        /// </summary>
        public ICommand ShareScreenshotCommand { get => new DelegateCommand(async () => await ShareScreenshot()); }

        /// Class Constructors and Overridden methods

        public ResultsPageViewModel(INavigationService navigationService,
            IRoomRepository roomRepository,
            IPlayerRepository playerRepository) : base(navigationService)
        {
            // Kept separately from the base class so this class can navigate to the lobby, score
            // sheet and tabbed pages.
            _navigationService = navigationService;
            _roomRepository = roomRepository;
            _playerRepository = playerRepository;
        }

        /// <summary>
        /// Left empty, so leaving the page releases nothing. In this class the ad handlers and
        /// Firestore listeners are detached only in BackToRoom, QuitRoom and the listener
        /// callbacks.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        /// <summary>
        /// Handles after interstitial ad is closed
        /// or failed to load or show, resets the games counter
        /// </summary>
        void OnInterstitialClosed(object sender, EventArgs e)
        {
            // Reached when the ad closes, fails to load or fails to show. All three end the ad
            // cycle the same way.
            try
            {
                // Clears the skeleton so the results become visible again.
                IsSkeletonBusy = false;

                // Resets the counter in memory and in Preferences. The next ad then needs three
                // more visits to this page.
                _numberOfGamesPlayed = 0;
                Preferences.Set("NumberOfGamesPlayed", _numberOfGamesPlayed);
            }
            catch(Exception ex)
            {
                // Any exception is reported in a dialog instead of escaping the event handler.
                UserDialogs.Instance.Alert("This should not happen. [" + ex.Message + "]", "Oops");
            }
            finally
            {
                // Repeated in finally so the skeleton is cleared even when the try block throws.
                IsSkeletonBusy = false;                
            }
        }

        /// <summary>
        /// Method to do the processing of the ads if needed to show.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public override async void Initialize(INavigationParameters parameters)
        {
            // Starts cleared, so the skeleton shows only if an ad load is started below.
            IsSkeletonBusy = false;
            try
            {
                // With ads disabled the counter is neither read nor changed.
                if(AppConfiguration.AppSettings.IsInstertialAdsEnabled)
                {
                    // Reads the persisted count, defaulting to 0 on first use. The work down to
                    // the first await runs before this method returns, so OnNavigatedTo can read
                    // the new count.
                    _numberOfGamesPlayed = Preferences.Get("NumberOfGamesPlayed", 0);
                    // Example: a stored 2 becomes 3 here, is saved, and passes the threshold check
                    // below.
                    _numberOfGamesPlayed++; // increment every time the page is navigated

                    Preferences.Set("NumberOfGamesPlayed", _numberOfGamesPlayed);

                    // Counts of 3 or more start an ad. A count stays at or above 3 until an ad
                    // handler resets it.
                    if (_numberOfGamesPlayed >= 3) // must be greater than or equal to 3
                    {
                        // Only starts loading. OnInterstitialLoaded shows the ad, and
                        // OnInterstitialClosed handles failures, once OnNavigatedTo has subscribed
                        // them.
                        CrossMTAdmob.Current.LoadInterstitial("<ADMOB_INTERSTITIAL_AD_UNIT_ID>");
                        // Covers the page until one of the ad handlers clears it.
                        IsSkeletonBusy = true;
                    }
                }   
            }
            catch(Exception ex)
            {
                // Errors in the ad bookkeeping are shown but do not stop the status update below.
                UserDialogs.Instance.Alert("This should not happen. [" + ex.Message + "]", "Oops");
            }            

            // Runs after the ad block even if that block failed.
            try
            {
                // Marks this player as Connecting in the room. The local status is copied only
                // after the remote update succeeds.
                await _playerRepository.UpdatePlayerStatusInRoomAsync(CurrentAppUser.CurrentPlayer.CurrentRoomId, CurrentAppUser.CurrentPlayer, PlayerStatus.Connecting);
                // Any failure of the remote update is swallowed, leaving the local status as it
                // was.
                CurrentAppUser.CurrentPlayer.PlayerStatus = "Connecting";
            }
            catch(Exception)
            {
            }            
        }

        /// <summary>
        /// Passes parameters to this page
        /// </summary>
        /// <param name="parameters"></param>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Each key is optional. A missing key keeps the property's current value.
            if (parameters.ContainsKey("CurrentEvent"))
            {
                // Stored so it can be forwarded to the score sheet.
                CurrentEventNameCode = parameters["CurrentEvent"].ToString();
            }

            // Must be read before PlayerModels, because its value decides which list type the
            // models are cast to.
            if(parameters.ContainsKey("IsAverageOf5"))
            {
                // Parses the string form of the passed value, so a bool true arrives as "True" and
                // parses back to true.
                IsAverageOf5 = bool.Parse(parameters["IsAverageOf5"].ToString());
            }

            // The list is copied into a new list sorted ascending by Average, so the lowest
            // average ranks first. LINQ OrderBy is stable, so tied averages keep their incoming
            // order.
            if(parameters.ContainsKey("PlayerModels"))
            {
                if (IsAverageOf5)
                {
                    // Ao5 path: ranks the models and fills the podium from them.
                    _playerAo5Models = (parameters["PlayerModels"] as List<PlayerAo5Model>).OrderBy(p => p.Average).ToList();

                    // Assigns positions and splits off the podium.
                    ShowAo5Podiums();
                }
                else
                {
                    // Mo3 path, mirroring the Ao5 branch with the Mo3 model type.
                    _playerMo3Models = (parameters["PlayerModels"] as List<PlayerMo3Model>).OrderBy(p => p.Average).ToList();

                    // Assigns positions and splits off the podium.
                    ShowMo3Podiums();
                }
            }


            // Subscribes the ad handlers only when Initialize has just raised the count to 3 or
            // more, that is, only when an ad load was started.
            if (AppConfiguration.AppSettings.IsInstertialAdsEnabled && _numberOfGamesPlayed >= 3)
            {
                // Both failure events share the close handler, so the skeleton is cleared and the
                // counter reset however the ad cycle ends.
                CrossMTAdmob.Current.OnInterstitialLoaded += OnInterstitialLoaded;
                CrossMTAdmob.Current.OnInterstitialClosed += OnInterstitialClosed;
                CrossMTAdmob.Current.OnInterstitialFailedToLoad += OnInterstitialClosed;
                CrossMTAdmob.Current.OnInterstitialFailedToShow += OnInterstitialClosed;
            }            
        }


        /// <summary>
        /// Shows the interstitial ad once it is loaded
        /// This uses Xam.MTAdmob plugin for Google AdMob implementation
        /// </summary>
        void OnInterstitialLoaded(object sender, EventArgs e)
        {
            // Runs when the interstitial requested in Initialize has finished loading.
            try
            {
                // Rechecks the settings and the count before showing, since the handler fires on
                // the shared ad instance.
                if (AppConfiguration.AppSettings.IsInstertialAdsEnabled)
                {
                    // The count is still 3 or more unless another handler already reset it.
                    if ((_numberOfGamesPlayed >= 3))
                    {
                        // Shows the loaded ad, then clears the skeleton right away instead of
                        // waiting for the close event.
                        CrossMTAdmob.Current.ShowInterstitial();
                        
                        IsSkeletonBusy = false;
                    }
                }                
            }
            catch(Exception ex)
            {
                // Errors while showing are reported in a dialog and not rethrown.
                UserDialogs.Instance.Alert("This should not happen. [" + ex.Message + "]", "Oops");
            }
            finally
            {
                // Resets only the in-memory count. It is saved when the close handler runs, or
                // when BackToRoom or QuitRoom save the count.
                _numberOfGamesPlayed = 0;
            }
        }

        /// <summary>
        /// Forwards the ranked list, whose Position values are already set, under the same three
        /// keys this page receives.
        /// </summary>
        private async Task ViewScoreSheet()
        {
            // The (object) cast gives the conditional expression one type, because the two list
            // types differ.
            var parameters = new NavigationParameters
            {
                { "PlayerModels", IsAverageOf5 ? (object)_playerAo5Models : _playerMo3Models },
                { "CurrentEvent", CurrentEventNameCode },
                { "IsAverageOf5", IsAverageOf5 }
            };
            // Relative navigation, so the score sheet is pushed on top of the current navigation
            // stack.
            await _navigationService.NavigateAsync("NavPage/ScoreSheetResultPage", parameters);
        }

        /// <summary>
        /// Navigate back to room, or change room status to InLobby
        /// </summary>
        /// <returns></returns>
        public async Task BackToRoom()
        {
            // With no connection nothing happens: handlers stay attached and no status changes.
            if (!IsConnectedToInternet())
            {
                return;
            }

            // Detaches the ad handlers before leaving, so later ad events do not reach this view
            // model.
            if (AppConfiguration.AppSettings.IsInstertialAdsEnabled)
            {
                CrossMTAdmob.Current.OnInterstitialLoaded -= OnInterstitialLoaded;
                CrossMTAdmob.Current.OnInterstitialClosed -= OnInterstitialClosed;
                CrossMTAdmob.Current.OnInterstitialFailedToLoad -= OnInterstitialClosed;
                CrossMTAdmob.Current.OnInterstitialFailedToShow -= OnInterstitialClosed;

                // Saves the current count. If an ad was already shown, this saves the 0 set by
                // OnInterstitialLoaded.
                Preferences.Set("NumberOfGamesPlayed", _numberOfGamesPlayed);
            }
                
            // The room is fetched first because both branches need its Id, and the host passes it
            // to the lobby.
            Room currentRoom = await _roomRepository.GetRoomById(CurrentAppUser.CurrentPlayer.CurrentRoomId.ToString());

            // The host resets the room and moves at once. A guest waits for the host, as described
            // below.
            if (CurrentAppUser.CurrentPlayer.PlayerRole == "Host")
            {
                // Type-safe paths to the Room properties that the batch below writes.
                FieldPath statusPath = FieldPath.CreateFrom<Room, string>(room => room.Status);
                FieldPath loadingPercentagePath = FieldPath.CreateFrom<Room, float>(room => room.LoadingPercentage);

                // Reference to this room's document in the CompetitionRooms collection.
                var docRef = CrossCloudFirestore
                        .Current
                        .Instance
                        .Collection("CompetitionRooms")
                        .Document(CurrentAppUser.CurrentPlayer.CurrentRoomId.ToString());

                // Both fields are written in one batch commit, so guests never see InLobby with a
                // stale loading percentage. Guest listeners react to this InLobby status.
                await CrossCloudFirestore.Current.Instance
                    .Batch()
                    .Update(docRef, loadingPercentagePath, 0)
                    .Update(docRef, statusPath, "InLobby")
                    .CommitAsync();

                // The local status is set before the remote write. A CloudFirestoreException from
                // the write is swallowed, so the host still navigates.
                CurrentAppUser.CurrentPlayer.PlayerStatus = "Ready";
                try
                {
                    await _playerRepository.UpdatePlayerStatusInRoomAsync(currentRoom.Id, CurrentAppUser.CurrentPlayer, PlayerStatus.Ready);
                }
                catch (CloudFirestoreException) { }

                // IsFromResults tells the lobby that the player arrived from this results page.
                var parameters = new NavigationParameters { { "CurrentRoom", currentRoom }, { "IsFromResults", true } };

                // The leading slash makes this an absolute navigation, which replaces the
                // navigation stack with NavPage/LobbyPage.
                await _navigationService.NavigateAsync("/NavPage/LobbyPage", parameters);
            }
            else
            {
                // Same pattern as the host: local status first, remote write failures ignored.
                CurrentAppUser.CurrentPlayer.PlayerStatus = "NotReady";
                try
                {
                    await _playerRepository.UpdatePlayerStatusInRoomAsync(currentRoom.Id, CurrentAppUser.CurrentPlayer, PlayerStatus.NotReady);
                }
                catch (CloudFirestoreException) { }

                // Guests do not navigate on their own. They follow the host, who triggers the move
                // by setting the room status to InLobby. A second tap replaces the listeners of the
                // first.
                DisposeListener(_currentRoomListener);
                // Both old listeners are disposed before new ones are created.
                DisposeListener(_playersRemovedListener);
                // Observes every snapshot of the room document.
                _currentRoomListener = CrossCloudFirestore
                    .Current
                    .Instance
                    .Collection("CompetitionRooms")
                    .Document(currentRoom.Id.ToString())
                    .AsObservable()
                    .Subscribe(async documentChange =>
                    {
                        // Snapshots that arrive while another page, such as the score sheet, is
                        // active are ignored. A later snapshot can still trigger the move once
                        // this page is back.
                        if (!IsCurrentPageActive(typeof(Elmezo.Views.ResultsPage)))
                        {
                            return;
                        }

                        // Each snapshot is mapped to a Room, and only the InLobby status starts
                        // navigation.
                        Room room = documentChange.ToObject<Room>();
                        // Any other status, for example one still set from the previous round, is
                        // ignored.
                        if (room.Status == "InLobby")
                        {
                            // The room from the snapshot is passed on, so the lobby receives the
                            // state the host just wrote.
                            var parameters = new NavigationParameters
                            {
                                { "CurrentRoom", room },
                                { "IsFromResults", true }
                            };

                            // Both listeners are disposed before navigating, so a further snapshot
                            // cannot start a second navigation.
                            DisposeListener(_currentRoomListener);
                            DisposeListener(_playersRemovedListener);

                            // Absolute navigation, as in the host branch.
                            await _navigationService.NavigateAsync("/NavPage/LobbyPage", parameters);

                        }
                    });

                // Fires once for each player document removed from the room's Players
                // subcollection.
                _playersRemovedListener = CrossCloudFirestore
                    .Current
                    .Instance
                    .Collection("CompetitionRooms").Document(currentRoom.Id.ToString())
                    .Collection("Players")
                    .ObserveRemoved()
                    .Subscribe(async documentChange =>
                    {
                        // Only the removal of the host ends the game for this guest. Other players
                        // leaving are ignored.
                        if (documentChange.Document.ToObject<Player>().PlayerRole == "Host")
                        {
                            // Waits until the user dismisses the alert before cleaning up.
                            await UserDialogs.Instance.AlertAsync("Host decided to end the game.", "", "Quit");

                            // Listeners are released before the delete, so this guest's own
                            // removal cannot trigger further callbacks.
                            DisposeListener(_currentRoomListener);
                            DisposeListener(_playersRemovedListener);

                            // Removes this guest's entry from the room, then clears the local room
                            // id.
                            await _playerRepository.DeletePlayerInRoomAsync(CurrentAppUser.CurrentPlayer.CurrentRoomId, CurrentAppUser.CurrentPlayer.Id);

                            CurrentAppUser.CurrentPlayer.CurrentRoomId = Guid.Empty;
                            // Returns to the tabbed page with no parameters.
                            await NavigateToTabbedPage(null);
                        }
                    });
            }
        }

        /// <summary>
        /// Exits the room and go back to tabbed page
        /// </summary>
        private async Task QuitRoom()
        {
            // The finally block resets IsBusy on every exit, including a cancel or an early
            // return.
            try
            {
                // The user is asked before the connection is checked, so an answer of LEAVE with
                // no connection does nothing.
                bool answer = await UserDialogs.Instance.ConfirmAsync("Do you want to leave the room?", "Quit", "LEAVE", "CANCEL");
                if (!IsConnectedToInternet())
                {
                    return;
                }

                // CANCEL falls through to finally without changing anything.
                if (answer)
                {
                    // If this delete throws, the exception leaves the method after finally runs,
                    // and none of the steps below happen.
                    await _playerRepository.DeletePlayerInRoomAsync(CurrentAppUser.CurrentPlayer.CurrentRoomId, CurrentAppUser.CurrentPlayer.Id);
                    // The room id is cleared, and the room listeners of BackToRoom released, only
                    // after the delete succeeds. If the delete throws, the player stays in the room.
                    CurrentAppUser.CurrentPlayer.CurrentRoomId = Guid.Empty;
                    DisposeListener(_currentRoomListener);
                    DisposeListener(_playersRemovedListener);

                    // Detaches the ad handlers and saves the count, the same way as in BackToRoom.
                    if (AppConfiguration.AppSettings.IsInstertialAdsEnabled)
                    {
                        CrossMTAdmob.Current.OnInterstitialLoaded -= OnInterstitialLoaded;
                        CrossMTAdmob.Current.OnInterstitialClosed -= OnInterstitialClosed;
                        CrossMTAdmob.Current.OnInterstitialFailedToLoad -= OnInterstitialClosed;
                        CrossMTAdmob.Current.OnInterstitialFailedToShow -= OnInterstitialClosed;
                        Preferences.Set("NumberOfGamesPlayed", _numberOfGamesPlayed);

                    }
                    // Leaves the room screens for the tabbed page.
                    await NavigateToTabbedPage(null);
                }
            }
            finally
            {
                // Cleared even though this method never sets it to true.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Captures a screenshot of the page and shares the image file
        /// </summary>
        /// <returns></returns>
        async Task ShareScreenshot()
        {
            // Every exit, whether success, failure or cancel, passes through finally and clears
            // IsSharing.
            try
            {
                // Set before the capture so the view can hide the share button first.
                IsSharing = true;
                // A short pause lets the view update before the screen is captured.
                await Task.Delay(100); // needs time to hide the share button

                // Captures the visible screen and opens its image data as a stream. The stream is
                // disposed when the method ends.
                var screenshot = await Screenshot.CaptureAsync();
                using var stream = await screenshot.OpenReadAsync();
                // A new Guid in each file name keeps names unique in the cache directory, which
                // FileMode.CreateNew needs, because it throws if the file exists.
                var file = Path.Combine(FileSystem.CacheDirectory, $"kyubr-{Guid.NewGuid()}.png");

                // The file is written and flushed, and its stream closed, before sharing, so the
                // share target reads complete data.
                using (var fs = File.Open(file, FileMode.CreateNew))
                {
                    await stream.CopyToAsync(fs);
                    await fs.FlushAsync();
                }
                // Opens the system share sheet for the saved PNG. The full file path is also used
                // as the Title.
                await Share.RequestAsync(new ShareFileRequest
                {
                    Title = file, //Android seems to use this as a Title property
                    File = new ShareFile(file)
                });
                return;
            }
            catch (Exception)
            {
                // Any failure in capture, writing or sharing is swallowed without a message.
                return;
            }
            finally
            {
                // Restores the share button and hides the indicator.
                IsSharing = false;
            }

        }

        /// Ao5 Code

        #region Method to show Results

        /// <summary>
        /// Handles the AO5 Podiums
        /// </summary>
        void ShowAo5Podiums()
        {
            // Positions are 1-based and follow the sorted order. Example: averages 9.8, 10.2, 11.0
            // and 12.5 get positions 1 to 4.
            for (int i = 1; i <= _playerAo5Models.Count; i++)
            {
                // Position is written to each model in place, so the same objects, now numbered,
                // go to the podium, the remaining list and the score sheet.
                _playerAo5Models[i - 1].Position = i; // OrderBy position is seemingly chaotic.
            }

            // With fewer than three players the missing podium places become null, and with none
            // all three are null.
            GoldPlayer = _playerAo5Models.FirstOrDefault();

            SilverPlayer = _playerAo5Models.Skip(1).FirstOrDefault();

            BronzePlayer = _playerAo5Models.Skip(2).FirstOrDefault();

            // Players ranked fourth and below. In the example only the 12.5 player, at position 4,
            // is listed. With three or fewer players the list is empty.
            PlayerAo5ModelsWithoutPodium = new List<PlayerAo5Model>(_playerAo5Models.Skip(3));
        }

        /// <summary>
        /// Handles the MO3 Podiums
        /// </summary>
        void ShowMo3Podiums()
        {
            // Same numbering as the Ao5 version, applied to the sorted Mo3 list.
            for (int i = 1; i <= _playerMo3Models.Count; i++)
            {
                _playerMo3Models[i - 1].Position = i; // OrderBy position is seemingly chaotic.
            }

            // Podium and remaining list are built as in ShowAo5Podiums, with null places for short
            // lists.
            GoldPlayer = _playerMo3Models.FirstOrDefault();

            SilverPlayer = _playerMo3Models.Skip(1).FirstOrDefault();

            BronzePlayer = _playerMo3Models.Skip(2).FirstOrDefault();

            // Players ranked fourth and below, as a new list.
            PlayerMo3ModelsWithoutPodium = new List<PlayerMo3Model>(_playerMo3Models.Skip(3));
        }

        /// <summary>
        /// For preview purposes on Design Mode
        /// </summary>
        void InitializeFakeModelsWithoutPodium()
        {
            // Fills only the remaining-players list for the current mode. The podium properties
            // are left unchanged.
            if (IsAverageOf5)
            {
                // Four sample players with constant 10, 11, 12 and 13 second attempts. Position
                // and Average are not set here.
                PlayerAo5ModelsWithoutPodium = new List<PlayerAo5Model>
            {
                new PlayerAo5Model()
                {
                    PlayerName = "Test1",
                    AvatarImage = "avatar2.png",
                    PlayerAttempts = new List<PlayerAttemptModel>
                    {
                        new PlayerAttemptModel() { AttemptNumber = 1, ResultTimeSpan = TimeSpan.FromSeconds(10) },
                        new PlayerAttemptModel() {  AttemptNumber = 2, ResultTimeSpan = TimeSpan.FromSeconds(10) },
                        new PlayerAttemptModel() {  AttemptNumber = 3, ResultTimeSpan = TimeSpan.FromSeconds(10) },
                        new PlayerAttemptModel() {  AttemptNumber = 4, ResultTimeSpan = TimeSpan.FromSeconds(10) },
                        new PlayerAttemptModel() {  AttemptNumber = 5, ResultTimeSpan = TimeSpan.FromSeconds(10) }
                    }
                },
                new PlayerAo5Model()
                {
                    PlayerName = "Test2",
                    AvatarImage = "avatar3.png",
                    PlayerAttempts = new List<PlayerAttemptModel>
                    {
                        new PlayerAttemptModel() { AttemptNumber = 1, ResultTimeSpan = TimeSpan.FromSeconds(11) },
                        new PlayerAttemptModel() {  AttemptNumber = 2, ResultTimeSpan = TimeSpan.FromSeconds(11) },
                        new PlayerAttemptModel() {  AttemptNumber = 3, ResultTimeSpan = TimeSpan.FromSeconds(11) },
                        new PlayerAttemptModel() {  AttemptNumber = 4, ResultTimeSpan = TimeSpan.FromSeconds(11) },
                        new PlayerAttemptModel() {  AttemptNumber = 5, ResultTimeSpan = TimeSpan.FromSeconds(11) }
                    }
                },
                new PlayerAo5Model()
                {
                    PlayerName = "Test3",
                    AvatarImage = "avatar4.png",
                    PlayerAttempts = new List<PlayerAttemptModel>
                    {
                        new PlayerAttemptModel() { AttemptNumber = 1, ResultTimeSpan = TimeSpan.FromSeconds(12) },
                        new PlayerAttemptModel() {  AttemptNumber = 2, ResultTimeSpan = TimeSpan.FromSeconds(12) },
                        new PlayerAttemptModel() {  AttemptNumber = 3, ResultTimeSpan = TimeSpan.FromSeconds(12) },
                        new PlayerAttemptModel() {  AttemptNumber = 4, ResultTimeSpan = TimeSpan.FromSeconds(12) },
                        new PlayerAttemptModel() {  AttemptNumber = 5, ResultTimeSpan = TimeSpan.FromSeconds(12) }
                    }
                },
                new PlayerAo5Model()
                {
                    PlayerName = "Test4",
                    AvatarImage = "avatar5.png",
                    PlayerAttempts = new List<PlayerAttemptModel>
                    {
                        new PlayerAttemptModel() { AttemptNumber = 1, ResultTimeSpan = TimeSpan.FromSeconds(13) },
                        new PlayerAttemptModel() {  AttemptNumber = 2, ResultTimeSpan = TimeSpan.FromSeconds(13) },
                        new PlayerAttemptModel() {  AttemptNumber = 3, ResultTimeSpan = TimeSpan.FromSeconds(13) },
                        new PlayerAttemptModel() {  AttemptNumber = 4, ResultTimeSpan = TimeSpan.FromSeconds(13) },
                        new PlayerAttemptModel() {  AttemptNumber = 5, ResultTimeSpan = TimeSpan.FromSeconds(13) }
                    }
                }
            };
            }
            else
            {
                // The Mo3 samples mirror the Ao5 ones, including five attempts for each player.
                PlayerMo3ModelsWithoutPodium = new List<PlayerMo3Model>
            {
                new PlayerMo3Model()
                {
                    PlayerName = "Test1",
                    AvatarImage = "avatar2.png",
                    PlayerAttempts = new List<PlayerAttemptModel>
                    {
                        new PlayerAttemptModel() { AttemptNumber = 1, ResultTimeSpan = TimeSpan.FromSeconds(10) },
                        new PlayerAttemptModel() {  AttemptNumber = 2, ResultTimeSpan = TimeSpan.FromSeconds(10) },
                        new PlayerAttemptModel() {  AttemptNumber = 3, ResultTimeSpan = TimeSpan.FromSeconds(10) },
                        new PlayerAttemptModel() {  AttemptNumber = 4, ResultTimeSpan = TimeSpan.FromSeconds(10) },
                        new PlayerAttemptModel() {  AttemptNumber = 5, ResultTimeSpan = TimeSpan.FromSeconds(10) }
                    }
                },
                new PlayerMo3Model()
                {
                    PlayerName = "Test2",
                    AvatarImage = "avatar3.png",
                    PlayerAttempts = new List<PlayerAttemptModel>
                    {
                        new PlayerAttemptModel() { AttemptNumber = 1, ResultTimeSpan = TimeSpan.FromSeconds(11) },
                        new PlayerAttemptModel() {  AttemptNumber = 2, ResultTimeSpan = TimeSpan.FromSeconds(11) },
                        new PlayerAttemptModel() {  AttemptNumber = 3, ResultTimeSpan = TimeSpan.FromSeconds(11) },
                        new PlayerAttemptModel() {  AttemptNumber = 4, ResultTimeSpan = TimeSpan.FromSeconds(11) },
                        new PlayerAttemptModel() {  AttemptNumber = 5, ResultTimeSpan = TimeSpan.FromSeconds(11) }
                    }
                },
                new PlayerMo3Model()
                {
                    PlayerName = "Test3",
                    AvatarImage = "avatar4.png",
                    PlayerAttempts = new List<PlayerAttemptModel>
                    {
                        new PlayerAttemptModel() { AttemptNumber = 1, ResultTimeSpan = TimeSpan.FromSeconds(12) },
                        new PlayerAttemptModel() {  AttemptNumber = 2, ResultTimeSpan = TimeSpan.FromSeconds(12) },
                        new PlayerAttemptModel() {  AttemptNumber = 3, ResultTimeSpan = TimeSpan.FromSeconds(12) },
                        new PlayerAttemptModel() {  AttemptNumber = 4, ResultTimeSpan = TimeSpan.FromSeconds(12) },
                        new PlayerAttemptModel() {  AttemptNumber = 5, ResultTimeSpan = TimeSpan.FromSeconds(12) }
                    }
                },
                new PlayerMo3Model()
                {
                    PlayerName = "Test4",
                    AvatarImage = "avatar5.png",
                    PlayerAttempts = new List<PlayerAttemptModel>
                    {
                        new PlayerAttemptModel() { AttemptNumber = 1, ResultTimeSpan = TimeSpan.FromSeconds(13) },
                        new PlayerAttemptModel() {  AttemptNumber = 2, ResultTimeSpan = TimeSpan.FromSeconds(13) },
                        new PlayerAttemptModel() {  AttemptNumber = 3, ResultTimeSpan = TimeSpan.FromSeconds(13) },
                        new PlayerAttemptModel() {  AttemptNumber = 4, ResultTimeSpan = TimeSpan.FromSeconds(13) },
                        new PlayerAttemptModel() {  AttemptNumber = 5, ResultTimeSpan = TimeSpan.FromSeconds(13) }
                    }
                }
            };
            }

        }

        #endregion
    }
}
