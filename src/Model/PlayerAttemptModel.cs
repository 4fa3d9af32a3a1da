/*
 * One solve attempt: its number, scramble and result time. PlayerModel treats a result of
 * TimeSpan.MaxValue as a DNF.
 */
using System;
using System.ComponentModel;

namespace Elmezo.Model
{
    public class PlayerAttemptModel : INotifyPropertyChanged
    {
        public PlayerAttemptModel(int attemptNumber)
        {
            AttemptNumber = attemptNumber;
        }

        /// <summary>
        /// Leaves AttemptNumber at 0.
        /// </summary>
        public PlayerAttemptModel()
        {

        }
        public string Scramble { get; set; }
        public int AttemptNumber { get; set; }
        public TimeSpan ResultTimeSpan { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
