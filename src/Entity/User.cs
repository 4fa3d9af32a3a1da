/*
 * Holds a user's identity and profile values and notifies subscribers through PropertyChanged
 * whenever one of them actually changes. Every setter first compares the incoming value with its
 * backing field and returns early on a match, so assigning an equal value raises no event. String
 * properties compare ordinally, while Id and Energy compare by value. Clone produces a shallow
 * copy that shares the same PropertyChanged subscribers.
 */
using Xamarin.Essentials;
using System;
using System.ComponentModel;

namespace Elmezo.Entity
{
    public class User : INotifyPropertyChanged
    {
        /// <summary>
        /// Assigning these backing fields directly skips the change notification, so write through
        /// the properties.
        /// </summary>
        private Guid id;
        private string uid;
        private string email;
        private string providerId;
        private string photoUrl;
        private string displayName;
        private string wcaId;
        private string country;
        private int energy;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Fields keep their defaults: Guid.Empty for Id, null for every string, and 0 for Energy.
        /// </summary>
        public User()
        {
        }

        /// <summary>
        /// The user's unique <see cref="User" /> ID.
        /// </summary>
        public Guid Id
        {
            get => id;
            set
            {
                // Guid equality is by value, so setting an equal Guid raises nothing.
                if (id == value)
                    return;
                id = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Id)));
            }
        }
      
        /// <summary>
        /// The user's unique ID, scoped to the project.
        /// </summary>
        public string Uid
        {
            get => uid;
            set
            {
                // Ordinal comparison is case-sensitive: changing "abc" to "ABC" raises the event,
                // while null to null returns early.
                if (string.Equals(uid, value, StringComparison.Ordinal))
                    return;
                uid = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Uid)));
            }
        }
        
        /// <summary>
        /// The user's primary email, if set.
        /// </summary>
        public string Email
        {
            get => email;
            set
            {
                if (string.Equals(email, value, StringComparison.Ordinal))
                    return;
                email = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Email)));
            }
        }
        
        /// <summary>
        /// The ID of the authentication provider that created this user.
        /// For example, "apple.com" is the ID for Apple Sign In.
        /// </summary>
        public string ProviderId
        {
            get => providerId;
            set
            {
                if (string.Equals(providerId, value, StringComparison.Ordinal))
                    return;
                providerId = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProviderId)));
            }
        }

        /// <summary>
        /// The URL of the user's profile picture.
        /// </summary>
        public string PhotoUrl
        {
            get => photoUrl;
            set
            {
                if (string.Equals(photoUrl, value, StringComparison.Ordinal))
                    return;
                photoUrl = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PhotoUrl)));
            }
        }
        
        /// <summary>
        /// The display name of the user.
        /// </summary>
        public string DisplayName
        {
            get => displayName;
            set
            {
                if (string.Equals(displayName, value, StringComparison.Ordinal))
                    return;
                displayName = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DisplayName)));
            }
        }

        /// <summary>
        /// WcaId and Country have no doc comments but follow the same compare-then-notify rule as
        /// the other string properties.
        /// </summary>
        public string WcaId
        {
            get => wcaId;
            set
            {
                if (string.Equals(wcaId, value, StringComparison.Ordinal))
                    return;
                wcaId = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(WcaId)));
            }
        }

        public string Country
        {
            get => country;
            set
            {
                if (string.Equals(country, value, StringComparison.Ordinal))
                    return;
                country = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Country)));
            }
        }

        public int Energy
        {
            get => energy;
            set
            {
                // No range is enforced, so negative values are stored and reported like any other
                // change.
                if (energy == value)
                    return;
                energy = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Energy)));
            }
        }

        /// <summary>
        /// MemberwiseClone copies every field, including the event's delegate, so handlers attached
        /// to this object also receive the copy's notifications, with the copy as sender.
        /// </summary>
        public User Clone() => (User)MemberwiseClone();

        /// <summary>
        /// Protected so subclasses can raise notifications; the null-conditional invoke does
        /// nothing when there are no subscribers.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }

    
}
