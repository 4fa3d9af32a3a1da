/*
 * Represents one player: identity, last solved scramble, current room, nickname, role, status and
 * avatar, each announced through PropertyChanged when it really changes. Guid properties compare
 * by value and string properties compare ordinally, with null allowed. Clone produces a shallow
 * copy that other code can change without touching the original's fields.
 */
using System;
using System.ComponentModel;

namespace Elmezo.Entity
{
    public class Player : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private Guid _id;
        public Guid Id
        {
            get { return _id; }
            set
            {
                // Guid fields start as Guid.Empty, so assigning Guid.Empty to a new Player raises
                // no event.
                if (_id == value)
                    return;
                _id = value;
                OnPropertyChanged(PropertyChange.Id);
            }
        }

        private Guid _lastScrambleSolvedId;
        public Guid LastScrambleSolvedId
        {
            get { return _lastScrambleSolvedId; }
            set
            {
                if (_lastScrambleSolvedId == value)
                    return;
                _lastScrambleSolvedId = value;
                OnPropertyChanged(PropertyChange.LastScrambleSolvedId);
            }
        }

        private Guid _currentRoomId;
        public Guid CurrentRoomId
        {
            get { return _currentRoomId; }
            set
            {
                if (_currentRoomId == value)
                    return;
                _currentRoomId = value;
                OnPropertyChanged(PropertyChange.CurrentRoomId);
            }
        }

        private string _nickname;
        public string Nickname
        {
            get { return _nickname; }
            set
            {
                // A change that only alters letter case still counts, because the comparison is
                // ordinal.
                if (string.Equals(_nickname, value))
                    return;
                _nickname = value;
                OnPropertyChanged(PropertyChange.Nickname);
            }
        }

        private string _playerRole;
        public string PlayerRole
        {
            get { return _playerRole; }
            set
            {
                if (string.Equals(_playerRole, value))
                    return;
                _playerRole = value;
                OnPropertyChanged(PropertyChange.PlayerRole);
            }
        }

        private string _playerStatus;
        public string PlayerStatus
        {
            get { return _playerStatus; }
            set
            {
                if (string.Equals(_playerStatus, value))
                    return;
                _playerStatus = value;
                OnPropertyChanged(PropertyChange.PlayerStatus);
            }
        }

        private string _avatar;
        public string Avatar
        {
            get { return _avatar; }
            set
            {
                if (string.Equals(_avatar, value))
                    return;
                _avatar = value;
                OnPropertyChanged(PropertyChange.Avatar);
            }
        }

        /// <summary>
        /// MemberwiseClone copies every field, including the PropertyChanged delegate. Handlers
        /// attached to the original at cloning time therefore also receive the copy's changes, with
        /// the copy as sender. The cast cannot yield null, since the copy has the runtime type of
        /// this instance.
        /// </summary>
        public Player Clone()
        {
            return this.MemberwiseClone() as Player;
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // Handlers run synchronously on the thread that called the setter, after the field
            // already holds the new value.
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
