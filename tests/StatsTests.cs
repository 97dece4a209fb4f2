/*
 * Checks Stats.Calculate: the formatted mean ± deviation text with a unit, and which value indices
 * are flagged as gross errors.
 */
using System.Globalization;
using System.Threading;
using RalneLio;
using Xunit;

namespace RalneLio.Tests
{
    public class StatsTests
    {
        [Fact]
        public void MeanAndSampleDeviationInGivenFormatAndUnit()
        {
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            // The invariant culture fixes "." as the decimal separator, whatever the machine's
            // settings.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Stats s = new Stats();
                s.Calculate(new double[] { 2, 4, 4, 4, 5, 5, 7, 9 });
                // The mean is 40/8 = 5. The squared deviations sum to 32, and 32/7 gives a
                // standard deviation of about 2.138, which is the n−1 sample form (dividing by 8
                // would give 2.0).
                Assert.Equal("5.000 ± 2.138 [kN]", s.ResultToString("F3", "[kN]"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = old;
            }
        }

        [Fact]
        public void GrossErrorIsFoundAgainstTheOtherValues()
        {
            Stats s = new Stats();
            s.Calculate(new double[] { 10.0, 10.1, 9.9, 10.0, 50.0 });
            // Only index 4 (50.0) lies far from the cluster around 10.
            Assert.Equal(new[] { 4 }, s.IndError);
        }

        [Fact]
        public void FewerThanThreeValuesGiveNoGrossError()
        {
            Stats s = new Stats();
            s.Calculate(new double[] { 10.0, 50.0 });
            // With only two values, nothing is flagged.
            Assert.Empty(s.IndError);
        }
    }
}
