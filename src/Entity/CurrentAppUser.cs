/*
 * Keeps the player and user of the current session and notifies listeners whenever either
 * reference is replaced by a different object.
 */
using System.ComponentModel;

namespace Elmezo.Entity
{
    public class CurrentAppUser : ICurrentAppUser, INotifyPropertyChanged
    {
        private Player _currentPlayer;
        public Player CurrentPlayer
        {
            get { return _currentPlayer; }
            set
            {
                // Player does not override Equals, so this is a reference check: assigning a Clone
                // with identical values still raises the event.
                if (Equals(_currentPlayer, value))
                    return;
                _currentPlayer = value;
                OnPropertyChanged(PropertyChange.CurrentPlayer);
            }
        }

        private User _currentUser;
        public User CurrentUser
        {
            get { return _currentUser; }
            set
            {
                if (Equals(_currentUser, value))
                    return;
                _currentUser = value;
                OnPropertyChanged(PropertyChange.CurrentUser);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
