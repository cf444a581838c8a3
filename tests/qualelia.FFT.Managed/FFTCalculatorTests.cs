using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using qualelia.FFT.Managed;
using Xunit;

namespace qualelia.Tests.FFTManaged
{
    public class FFTCalculatorTests
    {
        private const long T0 = 1000000;
        private const int Tb = 1000; // 100 ns ticks: 10 kHz
        private const double Df = 1e7 / (Tb * 1024.0); // bin width for ResData 1024

        private class Client : ICalcClient
        {
            public readonly List<FFTResult> Results = new List<FFTResult>();
            public ISynchronizeInvoke Invoker { get { return null; } }
            public ResultAvailableHandler ResultAvailable { get { return r => { lock (Results) Results.Add(r); }; } }
            public EventHandler WaitingForInput { get { return (s, e) => { }; } }
        }

        internal static SignalSlice Slice(int n, int tb, Func<double, double> f)
        {
            var s = new SignalSlice(T0, n);
            for (int i = 0; i < n; i++) s.Add((float)f(i * tb / 1e7));
            return s;
        }

        internal static FFTResult Run(CalcSettings s, int results, Action<FFTCalculator> feed)
        {
            var client = new Client();
            var calc = new FFTCalculator(client, s, true);
            try
            {
                feed(calc);
                Assert.True(SpinWait.SpinUntil(() => { lock (client.Results) return client.Results.Count >= results; }, 10000));
                lock (client.Results) return client.Results.Last();
            }
            finally { calc.Dispose(); }
        }

        private static CalcSettings Settings()
        {
            return new CalcSettings { TbData = Tb, ResData = 1024 };
        }

        [Theory]
        [InlineData(FFTWindow.Rectangular, 100.0)]
        [InlineData(FFTWindow.Hanning, 100.0)]
        [InlineData(FFTWindow.Flattop, 100.5)]
        public void SineShowsItsAmplitudeInItsBin(FFTWindow window, double bin)
        {
            var s = Settings();
            s.Window = window;
            var r = Run(s, 1, c => c.AddTimeData(Slice(1024, Tb, t => 2 * Math.Sin(2 * Math.PI * bin * Df * t))));
            Assert.Equal(512, r.Data.Length);
            Assert.Equal((int)bin, Array.IndexOf(r.Data, r.Max));
            Assert.Equal(2.0, r.Max, 2);
        }

        [Theory]
        [InlineData(FFTComponent.Power, FFTValueMode.Absolute, 3.0, 36.0)]
        [InlineData(FFTComponent.Amplitude, FFTValueMode.Normalized, 3.0, 1.0)]
        [InlineData(FFTComponent.Decibel, FFTValueMode.Absolute, 1.0, 6.0206)]
        public void ComponentModeAndFactorScaleThePeak(FFTComponent component, FFTValueMode mode, double factor, double expected)
        {
            var s = Settings();
            s.Component = component;
            s.ValueMode = mode;
            s.Factor = factor;
            var r = Run(s, 1, c => c.AddTimeData(Slice(1024, Tb, t => 2 * Math.Sin(2 * Math.PI * 64 * Df * t))));
            Assert.Equal(64, Array.IndexOf(r.Data, r.Max));
            Assert.Equal(expected, r.Max, 3);
        }
    }
}
