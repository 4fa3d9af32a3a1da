/*
 * Shows a competition room's details live and lets the user join it. OnNavigatedTo subscribes to
 * the room's Firestore document. On each change the subscription replaces CurrentRoom, re-reads
 * the room's Players subcollection to count players, and toggles IsDoneLoading around that read.
 * OnNavigatedFrom disposes the subscription. JoinRoom refuses a room in play and sends a private
 * room to the password pop-up; otherwise it writes the user as a NotReady joiner into the Players
 * subcollection before going to the lobby.
 */
using Elmezo.Entity;
using Plugin.CloudFirestore;
using Plugin.CloudFirestore.Reactive;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Elmezo.ViewModels
{
    public class RoomInformationPopUpPageViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Holds the document subscription created in OnNavigatedTo; it is replaced on each
        /// navigation to this page and disposed when leaving it.
        /// </summary>
        private IDisposable _currentRoomListener;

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

        private bool _isDoneLoading;
        public bool IsDoneLoading
        {
            get => _isDoneLoading;
            set
            {
                if (value.Equals(_isDoneLoading))
                {
                    return;
                }

                _isDoneLoading = value;
                OnPropertyChanged();
            }
        }

        public ICommand JoinRoomCommand => new DelegateCommand(async () =>
        {
            await JoinRoom();
        });

        public RoomInformationPopUpPageViewModel(INavigationService navigationService)
            :base(navigationService)
        {
            _navigationService = navigationService;
        }

        #region -- Overrides --
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            DisposeListener(_currentRoomListener);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Back from a pop-up opened over this one, the room is already known: listen again.
            if (parameters.ContainsKey("CurrentRoom") || CurrentRoom != null)
            {
                // A passed room wins; when returning with no room in the parameters, the current
                // one is kept.
                CurrentRoom = parameters["CurrentRoom"] as Room ?? CurrentRoom;

                // The document id is the room Id as text, the same key JoinRoom writes under.
                _currentRoomListener = CrossCloudFirestore.Current.Instance.Collection("CompetitionRooms").Document(CurrentRoom.Id.ToString()).AsObservable()
                    .Subscribe(async documentChange =>
                    {
                        // Every snapshot replaces the whole room object, including NoOfPlayers,
                        // which is recounted below.
                        CurrentRoom = documentChange.ToObject<Room>();
                        // A deleted room reads as null; there are no players to count.
                        if (CurrentRoom == null)
                            return;
                        // Cleared before the player read and set again after it, so the view can
                        // show loading while counting.
                        IsDoneLoading = false;
                        var players = (await CrossCloudFirestore.Current
                        .Instance
                        .Collection("CompetitionRooms")
                        .Document(CurrentRoom.Id.ToString())
                        .Collection("Players")
                        .GetAsync())
                        .ToObjects<Player>();
                        // The count from the subcollection overrides whatever NoOfPlayers the
                        // document held.
                        CurrentRoom.NoOfPlayers = players.Count();

                        IsDoneLoading = true;
                    });
            }
        }
        #endregion

        private async Task JoinRoom()
        {
            try
            {
                if (!IsConnectedToInternet())
                {
                    return;
                }

                // Only the "Playing" status blocks joining; any other status continues.
                if (CurrentRoom.Status == "Playing")
                {
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Cannot join room. Players are already playing.", "", "OK");
                    return;
                }

                if (CurrentRoom.IsPrivate)
                {
                    var navParams = new NavigationParameters
                    {
                        { "CurrentRoom", CurrentRoom }
                    };
                    // Private rooms go to the password pop-up with the same room; nothing is
                    // written to Firestore on this path.
                    await _navigationService.NavigateAsync("EnterRoomPasswordPopUpPage", navParams);
                    return;
                }

                CurrentAppUser.CurrentPlayer.PlayerStatus = "NotReady";
                CurrentAppUser.CurrentPlayer.PlayerRole = "Joiner";

                // SetAsync writes the whole player object under its Id, so joining again
                // overwrites the same entry rather than adding a second one.
                await CrossCloudFirestore.Current
                    .Instance
                    .Collection("CompetitionRooms")
                    .Document(CurrentRoom.Id.ToString())
                    .Collection("Players")
                    .Document(CurrentAppUser.CurrentPlayer.Id.ToString())
                    .SetAsync(CurrentAppUser.CurrentPlayer);

                // Set only after the write succeeds, since a failed write jumps to the catch.
                CurrentAppUser.CurrentPlayer.CurrentRoomId = CurrentRoom.Id;
                var navParam = new NavigationParameters
                {

                    { "CurrentRoom", CurrentRoom }
                };

                // The leading slash makes this an absolute route, replacing the navigation stack
                // with NavPage and LobbyPage.
                await _navigationService.NavigateAsync("/NavPage/LobbyPage", navParam);
            }
            catch (Exception)
            {
                Acr.UserDialogs.UserDialogs.Instance.Alert("Something went wrong in joining the room.", string.Empty, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
