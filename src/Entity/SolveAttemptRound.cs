/*
 * Tracks one solve round inside a room: its id, owning room, the currently active attempt (by id
 * and by number), mode, event code, solve count and list of scrambles. Setters store a value and
 * raise PropertyChanged only when it differs from the current one. Value types and strings compare
 * by value, while the scramble list compares by reference.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Elmezo.Entity
{
    public class SolveAttemptRound : INotifyPropertyChanged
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

        private Guid _roomId;
        public Guid RoomId
        {
            get { return _roomId; }
            set
            {
                if (_roomId == value)
                    return;
                _roomId = value;
                OnPropertyChanged(PropertyChange.RoomId);
            }
        }

        private Guid _currentActiveAttemptId;
        public Guid CurrentActiveAttemptId
        {
            get { return _currentActiveAttemptId; }
            set
            {
                // The active attempt id and CurrentActiveAttemptNumber are separate fields with
                // separate events. Advancing an attempt needs both assignments, and a listener can
                // observe the state between them, with one updated and the other not.
                if (_currentActiveAttemptId == value)
                    return;
                _currentActiveAttemptId = value;
                OnPropertyChanged(PropertyChange.CurrentActiveAttemptId);
            }
        }

        private int _gameMode;
        public int GameMode
        {
            get { return _gameMode; }
            set
            {
                if (_gameMode == value)
                    return;
                _gameMode = value;
                OnPropertyChanged(PropertyChange.GameMode);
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

        private int _currentActiveAttemptNumber;
        public int CurrentActiveAttemptNumber
        {
            get { return _currentActiveAttemptNumber; }
            set
            {
                if (_currentActiveAttemptNumber == value)
                    return;
                _currentActiveAttemptNumber = value;
                OnPropertyChanged(PropertyChange.CurrentActiveAttemptNumber);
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

        /// <summary>
        /// Starts as an empty list, so callers can enumerate Scrambles without a null check until
        /// someone assigns null.
        /// </summary>
        private List<ScrambleAttempt> _scrambles = new List<ScrambleAttempt>();
        public List<ScrambleAttempt> Scrambles
        {
            get { return _scrambles; }
            set
            {
                // This is a reference check through the getter: mutating the current list raises
                // nothing, while assigning any other list, even with the same items, fires.
                if (Equals(Scrambles, value))
                    return;
                _scrambles = value;
                OnPropertyChanged(PropertyChange.Scrambles);
            }
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The PropertyChange argument passed in is handed unchanged to every handler, with
            // this round as the sender.
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
