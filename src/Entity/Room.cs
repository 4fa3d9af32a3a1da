/*
 * Holds a game room's settings and live state: name, event code, password, player counts, solve
 * count, status, loading progress, privacy flag, active round and owner. Every setter compares
 * against the stored value, returns early on a match, and otherwise assigns and raises
 * PropertyChanged with the matching PropertyChange argument. Listeners therefore see one
 * notification per property that really changed, in the order the assignments are made.
 */
using System;
using System.ComponentModel;

namespace Elmezo.Entity
{
    public class Room : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private Guid _id;
        public Guid Id
        {
            get { return _id; }
            set
            {
                if (_id == value)
                    return;
                _id = value;
                OnPropertyChanged(PropertyChange.Id);
            }
        }

        private string _roomName;
        public string RoomName
        {
            get { return _roomName; }
            set
            {
                if (string.Equals(_roomName, value))
                    return;
                _roomName = value;
                OnPropertyChanged(PropertyChange.RoomName);
            }
        }

        private string _eventNameCode;
        public string EventNameCode
        {
            get { return _eventNameCode; }
            set
            {
                if (string.Equals(_eventNameCode, value))
                    return;
                _eventNameCode = value;
                OnPropertyChanged(PropertyChange.EventNameCode);
            }
        }

        private string _password;
        public string Password
        {
            get { return _password; }
            set
            {
                // The password is compared ordinally and case-sensitively, so a change in letter
                // case alone is stored and announced.
                if (string.Equals(_password, value))
                    return;
                _password = value;
                OnPropertyChanged(PropertyChange.Password);
            }
        }

        private int _noOfPlayers;
        public int NoOfPlayers
        {
            get { return _noOfPlayers; }
            set
            {
                // NoOfPlayers and MaxPlayers are set independently. Nothing here keeps NoOfPlayers
                // at or below MaxPlayers, and setting both fires two separate events.
                if (_noOfPlayers == value)
                    return;
                _noOfPlayers = value;
                OnPropertyChanged(PropertyChange.NoOfPlayers);
            }
        }

        private int _maxPlayers;
        public int MaxPlayers
        {
            get { return _maxPlayers; }
            set
            {
                if (_maxPlayers == value)
                    return;
                _maxPlayers = value;
                OnPropertyChanged(PropertyChange.MaxPlayers);
            }
        }

        private int _numberOfSolves;
        public int NumberOfSolves
        {
            get { return _numberOfSolves; }
            set
            {
                if (_numberOfSolves == value)
                    return;
                _numberOfSolves = value;
                OnPropertyChanged(PropertyChange.NumberOfSolves);
            }
        }

        private string _status;
        public string Status
        {
            get { return _status; }
            set
            {
                if (string.Equals(_status, value))
                    return;
                _status = value;
                OnPropertyChanged(PropertyChange.Status);
            }
        }

        private float _loadingPercentage;
        public float LoadingPercentage
        {
            get { return _loadingPercentage; }
            set
            {
                // Float == is false for NaN against NaN, so assigning NaN repeatedly fires every
                // time. 0f and -0f compare equal, so switching between them is silent.
                if (_loadingPercentage == value)
                    return;
                _loadingPercentage = value;
                OnPropertyChanged(PropertyChange.LoadingPercentage);
            }
        }

        private bool _isPrivate;
        public bool IsPrivate
        {
            get { return _isPrivate; }
            set
            {
                if (_isPrivate == value)
                    return;
                _isPrivate = value;
                OnPropertyChanged(PropertyChange.IsPrivate);
            }
        }

        private string _currentActiveRound;
        public string CurrentActiveRound
        {
            get { return _currentActiveRound; }
            set
            {
                // The active round is held as a string, compared ordinally; null and "" are
                // treated as different values.
                if (string.Equals(_currentActiveRound, value))
                    return;
                _currentActiveRound = value;
                OnPropertyChanged(PropertyChange.CurrentActiveRound);
            }
        }

        private string _roomOwner;
        public string RoomOwner
        {
            get { return _roomOwner; }
            set
            {
                if (string.Equals(_roomOwner, value))
                    return;
                _roomOwner = value;
                OnPropertyChanged(PropertyChange.RoomOwner);
            }
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // With no subscribers this does nothing. Otherwise each handler runs synchronously
            // before the setter returns.
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
