/*
 * Holds one scramble used in a numbered attempt, with an id, the attempt number and the scramble
 * text. Each setter skips equal values and otherwise stores the value and raises PropertyChanged
 * with the matching PropertyChange argument.
 */
using System;
using System.ComponentModel;

namespace Elmezo.Entity
{
    public class ScrambleAttempt : INotifyPropertyChanged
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

        private int _attemptNumber;
        public int AttemptNumber
        {
            get { return _attemptNumber; }
            set
            {
                if (_attemptNumber == value)
                    return;
                _attemptNumber = value;
                OnPropertyChanged(PropertyChange.AttemptNumber);
            }
        }

        private string _scramble;
        public string Scramble
        {
            get { return _scramble; }
            set
            {
                // Scramble text is compared ordinally, so a difference in whitespace or case is
                // stored and raises the event.
                if (string.Equals(_scramble, value))
                    return;
                _scramble = value;
                OnPropertyChanged(PropertyChange.Scramble);
            }
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
