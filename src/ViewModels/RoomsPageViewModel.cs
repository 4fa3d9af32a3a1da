/*
 * Loads every document from collections with the ID CompetitionRooms, anywhere in the Firestore
 * database, into Rooms. It does this once when the page is initialized and again on each refresh
 * command. Refresh skips the query when offline and shows an alert if the query fails; it clears
 * IsBusy on every exit. Tapping a room opens a pop-up page with that room passed as CurrentRoom,
 * and a separate command opens the room-creation page.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using Elmezo.Entity;
using Prism.AppModel;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Plugin.CloudFirestore;
using Xamarin.Forms.Xaml;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Elmezo.ViewModels
{
    public class RoomsPageViewModel : ViewModelBase
    {
        #region -- Private helpers --

        private readonly INavigationService _navigationService;

        #endregion

        #region -- Public properties --

        private IEnumerable<Room> _rooms;
        public IEnumerable<Room> Rooms
        {
            get => _rooms;
            set
            {
                // Equals on these sequences is a reference comparison unless the sequence type
                // overrides it, so assigning the same instance again raises no change
                // notification.
                if (Equals(Rooms, value))
                    return;
                
                _rooms = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region -- Commands --

        /// <summary>
        /// Each read of these properties creates a new DelegateCommand wrapping an async lambda
        /// over the method below.
        /// </summary>
        public ICommand JoinRoomCommand => new DelegateCommand<Room>(async (room) => await JoinRoom(room));
        public ICommand NavigateToCreateRoomPageCommand => new DelegateCommand(async () => await NavigateToCreateRoomPage());
        public ICommand RefreshCommand => new DelegateCommand(async () => await Refresh());

        #endregion
        
        #region -- Overrides --

        public RoomsPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            _navigationService = navigationService;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public override async void Initialize(INavigationParameters parameters)
        {
            await Refresh();
        }

        #endregion
        
        #region -- Public methods --

        public async Task NavigateToCreateRoomPage()
        {
            await _navigationService.NavigateAsync("CreateRoomPage");
        }

        public async Task JoinRoom(Room room)
        {
            INavigationParameters parameters = new NavigationParameters
            {
                {"CurrentRoom", room}
            };
            // The room is passed under the key CurrentRoom, the same key ScannerPageViewModel uses
            // when it sends a room to the lobby.
            await _navigationService.NavigateAsync("RoomInformationPopUpPage", parameters);
        }
        #endregion

        #region -- Private helpers -- 
        
        private async Task Refresh()
        {
            try
            {
                // When offline the method returns without touching Rooms, so the previous list
                // stays as it was; the finally block still clears IsBusy.
                if (!IsConnectedToInternet())
                    return;
                
                // CollectionGroup matches every collection with this ID at any depth, not only a
                // top-level one, and ToObjects maps each returned document to a Room.
                Rooms = (await CrossCloudFirestore.Current.Instance
                    .CollectionGroup("CompetitionRooms")
                    .GetAsync())
                    .ToObjects<Room>();
            }
            catch (Exception)
            {
                UserDialogs.Instance.Alert("Something went wrong in getting the rooms.", string.Empty, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion
    }
}
