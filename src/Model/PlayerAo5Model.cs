/*
 * Player row for an average of five: S1 to S5 format the first five attempts, and Average asks the
 * base class for a five-solve average. That average drops the fastest and slowest times.
 */
using System;

namespace Elmezo.Model
{
    public class PlayerAo5Model : PlayerModel
    {
        public string S1
        {
            get
            {
                try
                {
                    // A missing index or a null PlayerAttempts throws, and the catch turns that
                    // into null. A null attempt in the slot yields an empty string through
                    // FormatTimeSpan instead.
                    return FormatTimeSpan(PlayerAttempts[0]?.ResultTimeSpan);
                }
                catch (Exception ex)
                {

                    return null;
                }

            }
        }

        public string S2
        {
            get
            {
                try
                {
                    return FormatTimeSpan(PlayerAttempts[1]?.ResultTimeSpan);
                }
                catch (Exception ex)
                {

                    return null;
                }
            }
        }

        public string S3
        {
            get
            {
                try
                {
                    return FormatTimeSpan(PlayerAttempts[2]?.ResultTimeSpan);
                }
                catch (Exception ex)
                {
                    return null;
                }
            }
        }

        public string S4
        {
            get
            {
                try
                {
                    return FormatTimeSpan(PlayerAttempts[3]?.ResultTimeSpan);
                }
                catch (Exception ex)
                {

                    return null;
                }
            }
        }

        public string S5
        {
            get
            {
                try
                {
                    return FormatTimeSpan(PlayerAttempts[4]?.ResultTimeSpan);
                }
                catch (Exception ex)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// With fewer than five attempts this is MaxValue (DNF). For example, 10, 12, 11, 15 and 9
        /// seconds lose 9 and 15, giving a mean of 11.00.
        /// </summary>
        public override TimeSpan Average
        {
            get
            {
                return CalculateAverage(5);
            }
        }
    }
}
