/*
 * Player row for a mean of three: S1 to S3 format the first three attempts, and Average calls the
 * base calculation with three.
 */
using System;

namespace Elmezo.Model
{
    public class PlayerMo3Model : PlayerModel
    {
        public string S1
        {
            get 
            {
                try
                {
                    // An attempt not yet made throws on indexing, and the catch returns null for
                    // it.
                    return FormatTimeSpan(PlayerAttempts[0]?.ResultTimeSpan);
                }
                catch (Exception ex) {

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


        /// <summary>
        /// With exactly three attempts nothing is trimmed, so this is the plain mean: 10, 11 and 12
        /// seconds give 11.00. A single DNF among the three makes the result DNF.
        /// </summary>
        public override TimeSpan Average
        {
            get
            {
                return CalculateAverage(3);
            }
        }
    }
}
