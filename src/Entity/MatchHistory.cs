/*
 * Describes one finished match: its id, last update time, mode, event code, solve count, and the
 * lists of scrambles, players and their attempts. Every setter skips equal assignments, and
 * otherwise stores the value and raises PropertyChanged with the matching PropertyChange argument.
 * Scalar and string properties compare by value. The three list properties compare by reference,
 * so only swapping in a new list notifies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Elmezo.Entity
{
    public class MatchHistory : INotifyPropertyChanged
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

        private DateTime _dateUpdated;
        public DateTime DateUpdated
        {
            get { return _dateUpdated; }
            set
            {
                // DateTime == compares ticks and ignores Kind, so re-assigning the same instant
                // marked with a different Kind is treated as no change.
                if (_dateUpdated == value)
                    return;
                _dateUpdated = value;
                OnPropertyChanged(PropertyChange.DateUpdated);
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
                // String == is the same ordinal value comparison as string.Equals, so null and ""
                // are still distinct here.
                if (_eventNameCode == value)
                    return;
                _eventNameCode = value;
                OnPropertyChanged(PropertyChange.EventNameCode);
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
        /// This list starts as an empty list, while Players and PlayerAttempts start as null until
        /// they are assigned, so readers of those two must handle null.
        /// </summary>
        private List<ScrambleAttempt> _scrambles = new List<ScrambleAttempt>();
        public List<ScrambleAttempt> Scrambles
        {
            get { return _scrambles; }
            set
            {
                // List does not override Equals, so this is a reference check: Add or Remove on
                // the existing list raises no event. Only assigning a different list instance
                // does.
                if (Equals(Scrambles, value))
                    return;
                _scrambles = value;
                OnPropertyChanged(PropertyChange.Scrambles);
            }
        }

        private List<Player> _players;
        public List<Player> Players
        {
            get { return _players; }
            set
            {
                if (Equals(Players, value))
                    return;
                _players = value;
                OnPropertyChanged(PropertyChange.Players);
            }
        }

        private List<PlayerAttempt> _playerAttempts;
        public List<PlayerAttempt> PlayerAttempts
        {
            get { return _playerAttempts; }
            set
            {
                if (Equals(PlayerAttempts, value))
                    return;
                _playerAttempts = value;
                OnPropertyChanged(PropertyChange.PlayerAttempts);
            }
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
