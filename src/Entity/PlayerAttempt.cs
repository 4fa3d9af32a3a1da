/*
 * Records one player's result for one attempt within a solve round, linking to the round and the
 * player by their Guid ids. Each setter ignores assignments equal to the current value, and
 * otherwise stores the value and raises PropertyChanged with the matching PropertyChange argument.
 * Result is kept as free text, so any formatting or parsing of times happens elsewhere.
 */
using System;
using System.ComponentModel;

namespace Elmezo.Entity
{
    public class PlayerAttempt : INotifyPropertyChanged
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

        private Guid _solveAttemptRoundId;
        public Guid SolveAttemptRoundId
        {
            get { return _solveAttemptRoundId; }
            set
            {
                if (_solveAttemptRoundId == value)
                    return;
                _solveAttemptRoundId = value;
                OnPropertyChanged(PropertyChange.SolveAttemptRoundId);
            }
        }

        private Guid _playerId;
        public Guid PlayerId
        {
            get { return _playerId; }
            set
            {
                if (_playerId == value)
                    return;
                _playerId = value;
                OnPropertyChanged(PropertyChange.PlayerId);
            }
        }

        private int _attemptNumber;
        public int AttemptNumber
        {
            get { return _attemptNumber; }
            set
            {
                // AttemptNumber and RoundNumber accept any int, including zero or negative values.
                // Nothing here checks them against the round's solve count.
                if (_attemptNumber == value)
                    return;
                _attemptNumber = value;
                OnPropertyChanged(PropertyChange.AttemptNumber);
            }
        }

        private int _roundNumber;
        public int RoundNumber
        {
            get { return _roundNumber; }
            set
            {
                if (_roundNumber == value)
                    return;
                _roundNumber = value;
                OnPropertyChanged(PropertyChange.RoundNumber);
            }
        }

        private string _result;
        public string Result
        {
            get { return _result; }
            set
            {
                // Ordinal, null-tolerant comparison: clearing the result from null to "" still
                // raises the event.
                if (string.Equals(_result, value))
                    return;
                _result = value;
                OnPropertyChanged(PropertyChange.Result);
            }
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
