/*
 * Base player row holding the attempts and deriving best, worst and average times, plus their
 * display strings for binding. Subclasses override Average to call CalculateAverage with their
 * solve count; the base Average has no setter, so it stays TimeSpan.Zero.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Elmezo.Helpers;

namespace Elmezo.Model
{
    public class PlayerModel : INotifyPropertyChanged
    {
        public int Position { get; set; }

        public string PlayerName { get; set; }

        public string AvatarImage { get; set; }

        public List<PlayerAttemptModel> PlayerAttempts { get; set; }

        /// <summary>
        /// DNFs are MaxValue, so they sort last. A null or empty list gives null, which displays as
        /// an empty string.
        /// </summary>
        public TimeSpan? BestSolve
        {
            get
            {
                if (PlayerAttempts != null && PlayerAttempts.Count() > 0) 
                {
                    return PlayerAttempts.OrderBy(x => x.ResultTimeSpan).FirstOrDefault().ResultTimeSpan;
                }
                else return null;
                
            }
            
        }



        /// <summary>
        /// A single DNF makes this MaxValue, shown as "DNF".
        /// </summary>
        public TimeSpan? WorstSolve
        {
            get
            {
                if (PlayerAttempts != null && PlayerAttempts.Count() > 0)
                {
                    return PlayerAttempts.OrderByDescending(x => x.ResultTimeSpan).FirstOrDefault().ResultTimeSpan;
                }
                else return null;
            }
        }

        public virtual TimeSpan Average { get; }

        public string FormatTimeSpan(TimeSpan? timeSpan)
        {
            // A missing time becomes an empty string, not "DNF".
            if (timeSpan == null)
            {
                return string.Empty;
            }
            return timeSpan.Value.ConvertToString();
        }

        public TimeSpan CalculateAverage(int numberOfSolves)
        {
            // A null PlayerAttempts throws here, and Ave catches it.
            if(PlayerAttempts.Count < 2)
            {
                return TimeSpan.MaxValue;
            }

            // Two or more DNFs give DNF, because trimming can remove only one.
            if(PlayerAttempts.Where(x => x.ResultTimeSpan == TimeSpan.MaxValue).Count() >= 2)
            {
                return TimeSpan.MaxValue;
            }

            if (PlayerAttempts.Count() >= numberOfSolves)
            {
                // Sorting puts any DNF last, so the trim below drops it.
                var singleResults = PlayerAttempts.OrderBy(x => x.ResultTimeSpan).ToList();

                // The test uses the attempt count, not numberOfSolves. For example, 10, 12, DNF,
                // 11 and 9 sort to 9…DNF, trim to 10, 11 and 12, and give 11.00.
                if (PlayerAttempts.Count() > 3)
                {
                    singleResults.RemoveAt(0);
                    singleResults.RemoveAt(singleResults.Count() - 1);
                }

                // A DNF still counted (a mean of three with one DNF) makes the average a DNF.
                if (singleResults.Any(x => x.ResultTimeSpan == TimeSpan.MaxValue))
                    return TimeSpan.MaxValue;
                // The mean of the tick counts is a double, which is rounded back to whole ticks.
                var averageTicks = Convert.ToInt64(singleResults.Average(attempt => attempt.ResultTimeSpan.Ticks));

                return new TimeSpan(averageTicks);
            }
            // Fewer attempts than numberOfSolves also yields DNF.
            return TimeSpan.MaxValue;
        }

        public string Best
        {
            get
            {
                try
                {
                 return FormatTimeSpan(BestSolve);
                }
                catch (Exception ex) {
                    return null;
                }
            }
        }

        public string Worst
        {
            get
            {
                try
                {
                    return FormatTimeSpan(WorstSolve);
                }
                catch (Exception ex)
                {
                    return null;
                }
            }
        }

        public string Ave
        {
            get
            {
                try
                {
                    // This calls the virtual Average, so the subclass's solve count applies.
                    return FormatTimeSpan(Average);
                }
                catch (Exception ex)
                {
                    return null;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

    }
}
