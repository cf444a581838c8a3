using System;
using qualelia.FFT.Managed;
using Xunit;
using static qualelia.Tests.FFTManaged.FFTCalculatorTests;

namespace qualelia.Tests.FFTManaged
{
    public class SpectrumProcessingTests
    {
        private const int Tb = 1000;
        private const double Df = 1e7 / (Tb * 1024.0);

        // Three blocks with sine amplitudes 1, 2 and 6 at bin 100.
        [Theory]
        [InlineData(AveragingType.Linear, 3.0)]
        [InlineData(AveragingType.Peak, 6.0)]
        [InlineData(AveragingType.Exponential, 7.25 / 1.75)]
        public void AveragesThreeSpectra(AveragingType type, double expected)
        {
            var s = new CalcSettings { TbData = Tb, ResData = 1024, AveragingCount = 3, AveragingType = type, DoNotSkipSamples = true };
            double[] amp = { 1, 2, 6 };
            var r = Run(s, 3, c => c.AddTimeData(Slice(3072, Tb, t => amp[(int)(t * 1e7 / Tb + 0.5) / 1024] * Math.Sin(2 * Math.PI * 100 * Df * t))));
            Assert.Equal(expected, r.Data[100], 6);
            Assert.Equal(3, r.TimeInformations.Length);
        }

        // Four blocks with amplitudes 1, 2, 4, 8 fill a linear ring of three and wrap it; switched
        // to exponential, the ring holds 2, 4, 8 oldest first: (2/4 + 4/2 + 8) / 1.75 = 6. A fifth,
        // silent block then halves that.
        [Fact]
        public void SwitchToExponentialAfterTheRingWrappedWeighsTheNewestMost()
        {
            var s = new CalcSettings { TbData = Tb, ResData = 1024, AveragingCount = 3, AveragingType = AveragingType.Linear, DoNotSkipSamples = true };
            double[] amp = { 1, 2, 4, 8 };
            var r = Run(s, 5, c =>
            {
                c.AddTimeData(Slice(4096, Tb, t => amp[(int)(t * 1e7 / Tb + 0.5) / 1024] * Math.Sin(2 * Math.PI * 100 * Df * t)));
                Assert.True(System.Threading.SpinWait.SpinUntil(() => c.NrFFTsCalculated >= 4, 10000));
                var exp = s.Clone();
                exp.AveragingType = AveragingType.Exponential;
                c.ApplySettings(exp, false);
                var silent = new SignalSlice(1000000 + 4096L * Tb, 1024);
                for (int i = 0; i < 1024; i++) silent.Add(0f);
                c.AddTimeData(silent);
            });
            Assert.Equal(3.0, r.Data[100], 6);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(-1)]
        public void IntegratesAndDifferentiatesInTheSpectrum(int integration)
        {
            var s = new CalcSettings { TbData = Tb, ResData = 1024, IntegrationNumber = integration };
            var r = Run(s, 1, c => c.AddTimeData(Slice(1024, Tb, t => 2 * Math.Sin(2 * Math.PI * 100 * Df * t))));
            double w = 2 * Math.PI * 100 * Df;
            Assert.Equal(1.0, r.Data[100] / (integration > 0 ? 2 / w : 2 * w), 5);
            Assert.Equal(0.0, r.Data[0]);
        }
    }
}
