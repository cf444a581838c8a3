using System;
using System.Linq;
using qualelia.FFT.Managed;
using Xunit;
using static qualelia.Tests.FFTManaged.FFTCalculatorTests;

namespace qualelia.Tests.FFTManaged
{
    public class OrderAnalysisTests
    {
        // Speed ramps 4 -> 10 units/s over 3 s; the signal has 8 cycles per unit of length, so in
        // time its frequency sweeps, but resampled at 64 samples per unit it is bin 8*1024/64 = 128.
        [Theory]
        [InlineData(FFTInputMode.Speed)]
        [InlineData(FFTInputMode.Length)]
        public void ResamplingOverDistanceTurnsASweepIntoOneOrder(FFTInputMode mode)
        {
            const int tb = 1000, n = 30000;
            var s = new CalcSettings { InputMode = mode, TbData = tb, TbAdvance = tb, ResData = 1024, ResLength = 1.0 / 64, Window = FFTWindow.Hanning };
            Func<double, double> length = t => 4 * t + t * t;
            var data = Slice(n, tb, t => Math.Sin(2 * Math.PI * 8 * length(t)));
            var r = Run(s, 1, c =>
            {
                if (mode == FFTInputMode.Speed) c.AddSpeedData(data, Slice(n, tb, t => 4 + 2 * t));
                else c.AddLengthData(data, Slice(n, tb, length));
            });
            Assert.Equal(128, Array.IndexOf(r.Data, r.Max));
            Assert.InRange(r.Max, 0.9, 1.05);
        }
    }
}
