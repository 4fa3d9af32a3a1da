/*
 * Tests for the timing rules: converting times to and from text, the average of five, the mean of
 * three, property-change notification and the value converters. Attempts turns a list of seconds
 * into numbered attempts, with positive infinity standing for a DNF. Each test builds a player
 * model from such a list and compares its computed average and its formatted columns with fixed
 * values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Elmezo.Converters;
using Elmezo.Helpers;
using Elmezo.Model;
using Xunit;

namespace Elmezo.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// A DNF is TimeSpan.MaxValue: the formatter is expected to show it as "DNF", and a model
        /// is expected to give it as an average that can't be counted.
        /// </summary>
        static readonly TimeSpan DNF = TimeSpan.MaxValue;

        /// <summary>
        /// Attempts are numbered from 1 in argument order. Infinity is mapped to DNF before
        /// TimeSpan.FromSeconds, which would throw an OverflowException on it.
        /// </summary>
        static List<PlayerAttemptModel> Attempts(params double[] seconds) =>
            seconds.Select((s, i) => new PlayerAttemptModel(i + 1)
            {
                ResultTimeSpan = double.IsPositiveInfinity(s) ? DNF : TimeSpan.FromSeconds(s)
            }).ToList();

        /// <summary>
        /// Under a minute the text has no leading zero and two decimals ("7.25"). From a minute it
        /// is m:ss.ff, and from an hour it is hh:mm:ss.ff: 3725 s is 1 h 2 min 5 s, so
        /// "01:02:05.00".
        /// </summary>
        [Theory]
        [InlineData(7.25, "7.25")]
        [InlineData(12.5, "12.50")]
        [InlineData(65.3, "1:05.30")]
        [InlineData(725.01, "12:05.01")]
        [InlineData(3725, "01:02:05.00")]
        public void TimeTextRoundTrips(double seconds, string text)
        {
            var time = TimeSpan.FromSeconds(seconds);
            Assert.Equal(text, time.ConvertToString());
            // Parsing the text must give back the same TimeSpan, so the hundredths shown must keep
            // all of each value's precision.
            Assert.Equal(time, text.ConvertToTimeSpan());
        }

        [Fact]
        public void DnfIsShownAndNotParsed()
        {
            Assert.Equal("DNF", DNF.ConvertToString());
            // "DNF" is only for display and must not parse back into a time.
            Assert.Throws<FormatException>(() => "DNF".ConvertToTimeSpan());
        }

        [Fact]
        public void AverageOfFiveDropsBestAndWorst()
        {
            var player = new PlayerAo5Model { PlayerAttempts = Attempts(10, 11, 12, 13, 20) };
            // Dropping 10 and 20 leaves 11, 12 and 13, whose mean is 12 s.
            Assert.Equal(TimeSpan.FromSeconds(12), player.Average);
            Assert.Equal("10.00", player.Best);
            Assert.Equal("20.00", player.Worst);
            // S4 is the fourth attempt in entry order (13), not the fourth fastest.
            Assert.Equal("13.00", player.S4);
        }

        [Fact]
        public void AverageOfFiveSurvivesOneDnfButNotTwo()
        {
            var one = new PlayerAo5Model { PlayerAttempts = Attempts(10, double.PositiveInfinity, 12, 13, 20) };
            // The DNF counts as the worst and is dropped along with the best (10), leaving 12, 13
            // and 20, which average 15 s.
            Assert.Equal(TimeSpan.FromSeconds(15), one.Average);
            Assert.Equal("DNF", one.Worst);

            var two = new PlayerAo5Model { PlayerAttempts = Attempts(10, double.PositiveInfinity, 12, double.PositiveInfinity, 20) };
            // With two DNFs, one is still left after the worst is dropped, so the average text is
            // "DNF".
            Assert.Equal("DNF", two.Ave);
        }

        [Fact]
        public void AverageWaitsForEveryAttempt()
        {
            var player = new PlayerAo5Model { PlayerAttempts = Attempts(10, 11, 12) };
            // Three of five attempts aren't enough, so the average is DNF, and the missing fifth
            // column is null rather than empty text.
            Assert.Equal(DNF, player.Average);
            Assert.Null(player.S5);
        }

        [Fact]
        public void MeanOfThree()
        {
            var player = new PlayerMo3Model { PlayerAttempts = Attempts(10, 11, 15) };
            // Nothing is dropped in a mean of three: (10 + 11 + 15) / 3 = 12 s.
            Assert.Equal(TimeSpan.FromSeconds(12), player.Average);
            Assert.Equal("15.00", player.S3);
        }

        [Fact]
        public void MeanOfThreeWithOneDnfIsDnf()
        {
            var player = new PlayerMo3Model { PlayerAttempts = Attempts(10, double.PositiveInfinity, 15) };
            // A mean of three has no dropped attempt to absorb a DNF, so one DNF makes the whole
            // mean DNF, while Best still shows 10.
            Assert.Equal(DNF, player.Average);
            Assert.Equal("DNF", player.Ave);
            Assert.Equal("10.00", player.Best);
        }

        [Fact]
        public void ModelsRaisePropertyChangedFromAutoProperties()
        {
            var model = new EventModel();
            var raised = new List<string>();
            model.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            model.IsSelected = true;
            // Setting the property must raise PropertyChanged under its own name.
            Assert.Contains(nameof(EventModel.IsSelected), raised);
        }

        [Fact]
        public void Converters()
        {
            var culture = CultureInfo.InvariantCulture;
            Assert.Equal(false, new NegateBoolConverter().Convert(true, typeof(bool), null, culture));
            Assert.Equal(true, new NegateBoolConverter().Convert(false, typeof(bool), null, culture));
            Assert.Equal("1:05.30", new TimeSpanConverter().Convert(TimeSpan.FromSeconds(65.3), typeof(string), null, culture));
            Assert.Equal("DNF", new TimeSpanConverter().Convert(DNF, typeof(string), null, culture));
            // Both null and the empty string must count as false, and any other text as true.
            Assert.Equal(false, new NullToBooleanConverter().Convert(null, typeof(bool), null, culture));
            Assert.Equal(false, new NullToBooleanConverter().Convert("", typeof(bool), null, culture));
            Assert.Equal(true, new NullToBooleanConverter().Convert("Spain", typeof(bool), null, culture));
            Assert.Equal("Square-1", new EventNameCodeToNameConverter().Convert("sq1", typeof(string), null, culture));
        }
    }
}
