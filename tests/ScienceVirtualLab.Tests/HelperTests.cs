/*
 * Checks the text, list and axis helpers: clock and duration text convert to and from seconds,
 * Negate builds a new sequence without touching its source, and an axis scale picks a rounded
 * range that survives a JSON round trip.
 */
namespace ScienceVirtualLab.Tests
{
    public class HelperTests
    {
        [Fact]
        public void RunTimeClockTextParsesBackToSeconds()
        {
            // 3725 seconds is 3600 + 120 + 5, so one hour, two minutes and five seconds, shown as
            // 01:02:05.
            string clock = "3725".ToClockText();
            Assert.Equal("01:02:05", clock);
            Assert.Equal("3725", clock.ParseDurationSeconds());
            Assert.Equal("65", "1 min 5 secs".ParseDurationSeconds());
            Assert.Equal("1 hour 2 mins 5 secs", "3725".ToShortDurationText());
        }

        [Fact]
        public void NegateGivesTheValuesAndTheirNegativesAndLeavesTheListAlone()
        {
            List<int> values = new List<int> { 2, 3 };
            Assert.Equal(new[] { 2, 3, -2, -3 }, values.Negate());
            Assert.Equal(new[] { -2, -3 }, values.Negate(false));
            Assert.Equal(new[] { 2, 3 }, values);
        }

        [Fact]
        public void AxisScaleChoosesNiceRangeAndRoundTripsJson()
        {
            AxisScale scale = AxisScale.CreateScale(0, 50);
            Assert.Equal(10f, scale.Step);
            Assert.True(scale.Min <= 0 && scale.Max >= 50);
            // Built from a different range so that FromJson has to overwrite all three values.
            AxisScale copy = AxisScale.CreateScale(1, 2);
            copy.FromJson(scale.ToJson());
            Assert.Equal(new[] { scale.Min, scale.Max, scale.Step }, new[] { copy.Min, copy.Max, copy.Step });
        }
    }
}
