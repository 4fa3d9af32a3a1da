/*
 * Holds one chat message (inbox id, time, sender and text) and raises PropertyChanged whenever an
 * assignment really changes one of those values. Each setter compares the incoming value with the
 * stored one and returns early on a match. It then stores the value and only afterwards notifies,
 * so a handler that reads the property back sees the new value.
 */
using System;
using System.ComponentModel;

namespace Elmezo.Entity
{
    public class Chat : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _parentInboxId;
        public string ParentInboxId
        {
            get { return _parentInboxId; }
            set
            {
                // Static string.Equals is ordinal and accepts nulls: assigning null over null
                // stays silent, but assigning "" over null counts as a change and fires.
                if (string.Equals(_parentInboxId, value))
                    return;
                _parentInboxId = value;
                OnPropertyChanged(PropertyChange.ParentInboxId);
            }
        }

        private DateTime _date;
        public DateTime Date
        {
            get { return _date; }
            set
            {
                // Boxed DateTime equality compares ticks only, so a value that differs just in
                // Kind (Utc versus Local) raises no event and is not stored.
                if (object.Equals(_date, value))
                    return;
                _date = value;
                OnPropertyChanged(PropertyChange.Date);
            }
        }

        private Guid _senderId;
        public Guid SenderId
        {
            get { return _senderId; }
            set
            {
                if (_senderId == value)
                    return;
                _senderId = value;
                OnPropertyChanged(PropertyChange.SenderId);
            }
        }

        private string _content;
        public string Content
        {
            get { return _content; }
            set
            {
                if (string.Equals(_content, value))
                    return;
                _content = value;
                OnPropertyChanged(PropertyChange.Content);
            }
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The null-conditional call reads the delegate once, so with no subscribers nothing
            // happens, and an unsubscribe racing this line cannot cause a null dereference.
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
