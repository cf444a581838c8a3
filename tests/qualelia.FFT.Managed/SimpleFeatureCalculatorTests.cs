using System;
using qualelia.FFT.Managed;
using Xunit;

namespace qualelia.Tests.FFTManaged
{
    public class SimpleFeatureCalculatorTests
    {
        [Fact]
        public void BlockStatistics()
        {
            var info = new TimeInformation { inputForFFT = new double[] { 3, -4, 1, 0 } };
            info.CalculateTimeParameters();
            Assert.Equal(-4, info.min);
            Assert.Equal(3, info.max);
            Assert.Equal(0, info.average);
            Assert.Equal(Math.Sqrt(6.5), info.rms, 12);
            Assert.Equal(4 / Math.Sqrt(6.5), info.crest, 12);
            Assert.True(info.rmsActive && info.crestActive);
        }

        [Fact]
        public void CrestOfANegativeBlockIsPositive()
        {
            Assert.Equal(Math.Sqrt(2), SimpleFeatureCalculator.GetCrest(new double[] { -1, 0, -1, 0 }), 12);
        }
    }
}
