using System;
using System.Linq;
using cytaRio.Shared.Preprocessing;
using qualelia.Expressions.Data;
using Xunit;

namespace qualelia.Tests.CytaRioShared
{
    public class PreprocessingTests
    {
        private const int Tb = 100; // 100 kHz
        private const int N = 100000; // 1 s

        /// <summary>Runs 1 s of f through the steps in 10 ms periods; gives the output at period outTb.</summary>
        private static double[] Run(Func<double, double> f, Action<InspectraPreprocessor> addSteps, int outTb)
        {
            var data = new AnalogDataBuffer("in", Tb);
            data.Initialize(new TimeRange(0, (long)N * Tb));
            for (int i = 0; i < N; i++)
                data.Add(f(i * Tb / 1e7));
            var pre = new InspectraPreprocessor(() => 100000);
            addSteps(pre);
            pre.ApplyRawData(data.CreateIterator(data.AvailableTime));
            var output = new double[(long)N * Tb / outTb];
            pre.Advance(output, new TimeRange(0, (long)N * Tb));
            return output;
        }

        private static double Rms(double[] x) => Math.Sqrt(x.Skip(x.Length / 2).Average(v => v * v));

        [Fact]
        public void FilterDownsampleAndEnvelopeChangeTheSignalAsDesigned()
        {
            // a 100 Hz low pass keeps the 20 Hz sine and removes the 5 kHz one
            double[] low = Run(t => Math.Sin(2 * Math.PI * 20 * t) + Math.Sin(2 * Math.PI * 5000 * t),
                p => new InspectraFilterStep(p, new InspectraConfiguredFilter(new FilterConfiguration(FilterSelectivity.LowPass, 4, 100))), Tb);
            Assert.Equal(Math.Sqrt(0.5), Rms(low), 1);

            // down to 20 kHz: five times fewer samples, the 50 Hz sine stays, the 30 kHz one does not fold in
            double[] down = Run(t => Math.Sin(2 * Math.PI * 50 * t) + Math.Sin(2 * Math.PI * 30000 * t),
                p => InspectraDownSampling.AddFilterStepsForDownsampling(p, new DownSampleConfiguration("d", 20000), Tb), 500);
            Assert.Equal(20000, down.Length);
            Assert.Equal(Math.Sqrt(0.5), Rms(down), 1);

            // the envelope of a 2 kHz carrier modulated by 1 + 0.5 sin(10 Hz) is that modulation
            double[] env = Run(t => (1 + 0.5 * Math.Sin(2 * Math.PI * 10 * t)) * Math.Sin(2 * Math.PI * 2000 * t),
                p => InspectraEnveloping.AddFilterStepsForEnveloping(p, new EnvelopeConfiguration("e", 500, 3000, 1000), Tb, 1), Tb);
            double[] late = env.Skip(N / 2).ToArray();
            Assert.Equal(1, late.Average(), 1);
            Assert.Equal(1.5, late.Max(), 1);
        }

        [Fact]
        public void APreprocessorTakesNewDataWhenThePeriodIsNoWholeNumberOfSamples()
        {
            // 300 ticks a sample: a 10 ms period holds 333 1/3 samples. The second ApplyRawData
            // sizes the input buffer to the 333 whole samples of the period known by then.
            var data = new AnalogDataBuffer("in", 300);
            data.Initialize(new TimeRange(0, (long)N * Tb));
            for (int i = 0; i < N * Tb / 300; i++)
                data.Add(Math.Sin(2 * Math.PI * 20 * i * 300 / 1e7));
            var pre = new InspectraPreprocessor(() => 100000);
            new InspectraFilterStep(pre, new InspectraConfiguredFilter(new FilterConfiguration(FilterSelectivity.LowPass, 4, 100)));
            var output = new double[N * Tb / 300];
            for (int block = 0; block < 2; block++)
            {
                pre.ApplyRawData(data.CreateIterator(data.AvailableTime));
                pre.Advance(output, new TimeRange(0, (long)N * Tb));
            }
            Assert.Equal(Math.Sqrt(0.5), Rms(output), 1);
        }
    }
}
