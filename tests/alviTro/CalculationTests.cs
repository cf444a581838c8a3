using System;
using System.Collections.Generic;
using System.Linq;
using cytaRio.Shared;
using cytaRio.Shared.Inspectra;
using cytaRio.Shared.Preprocessing;
using qualelia.Expressions.Data;
using Xunit;

namespace qualelia.Tests.CytaRioShared
{
    public class CalculationTests
    {
        // 10 kHz sampling: one sample every 1000 ticks of 100 ns.
        private const int Tb = 1000;
        private const double Fs = 1e7 / Tb;

        /// <summary>The acquisition side: channels by id, made from sample functions.</summary>
        private class Channels : ISignalSearcher2
        {
            private readonly Dictionary<string, AnalogDataBuffer> buffers = new Dictionary<string, AnalogDataBuffer>();

            public Channels Add(string id, int n, Func<double, double> f)
            {
                var b = new AnalogDataBuffer(id, Tb);
                b.Initialize(new TimeRange(0, (long)n * Tb));
                for (int i = 0; i < n; i++)
                    b.Add(f(i / Fs));
                buffers[id] = b;
                return this;
            }

            public IChannelDataIterator Search(string id)
            {
                return id != null && buffers.TryGetValue(id, out var b) ? b.CreateIterator(b.AvailableTime) : null;
            }

            public string GetUnit(string id) { return ""; }

            public List<VectorSignal> SearchVector(string vectorId) { return vectorId.Split(',').Select(id => new VectorSignal { Id = id, Unit = "", Iterator = Search(id) }).ToList(); }
        }

        [Fact]
        public void SpectrumOfASineHasItsPeakAtTheSineFrequency()
        {
            var profile = (InspectraSpectrumProfile)ProfileBase.CreateProfile(true, ProfileBaseType.Spectrum);
            profile.Name = "s";
            var profiles = new ProfileManagerBase(null);
            profiles.AddProfile(profile);
            int n = profile.CalculationProperties.NumberOfSamples * 4;
            var channels = new Channels().Add("1:1", n, t => 2 * Math.Sin(2 * Math.PI * 1000 * t));

            var calc = new SpectrumCalculator(channels, profiles, new PreprocessManager(null));
            var ips = new InputSettingsSpectrum { MainId = "1:1", EnableCalculations = SpecialSignalValues.AlwaysId.ToString() };
            Assert.True(calc.ApplyConfiguration(ips, new ProfileDefinitions(), "s").Valid);
            calc.Calculate(0, (long)n * Tb, null);

            var result = calc.GetResults().OfType<InspectraNormalSpectrumResult>().First();
            double[] spectrum = result.ResultArray;
            int peak = Array.IndexOf(spectrum, spectrum.Max());
            double lineWidth = Fs / profile.CalculationProperties.NumberOfSamples;
            Assert.Equal(1000 / lineWidth, peak, 0);
        }
    
        [Fact]
        public void RmsOfOneBinIsTheSameFromAmplitudeAndPowerSpectrum()
        {
            EasyCalculations.GetRMSVibrationOverall(new double[] { 0, 2, 0, 0 }, 1, 1, 1, false, false, 1, InspectraWindow.Rectangle, 0, out double fromAmplitude);
            EasyCalculations.GetRMSVibrationOverall(new double[] { 0, 4, 0, 0 }, 1, 1, 1, true, false, 1, InspectraWindow.Rectangle, 0, out double fromPower);
            Assert.Equal(Math.Sqrt(2), fromAmplitude, 9);
            Assert.Equal(fromAmplitude, fromPower, 9);
        }

        [Fact]
        public void AnAccelerationSensorIsIntegratedTwiceForADisplacementSpectrum()
        {
            Assert.Equal(2, SpectrumCalculationProperties.GetNumberOfTimesToIntegrateOrDifferentiate(InspectraSpectrumType.Displacement, InspectraSensorType.Acceleration));
            Assert.Equal(0, SpectrumCalculationProperties.GetNumberOfTimesToIntegrateOrDifferentiate(InspectraSpectrumType.NoIntegration, InspectraSensorType.Acceleration));
        }

        private static ProfileManagerBase Profiles(ProfileBaseType type, out ProfileBase profile)
        {
            profile = ProfileBase.CreateProfile(true, type);
            profile.Name = "p";
            var profiles = new ProfileManagerBase(null);
            profiles.AddProfile(profile);
            return profiles;
        }

        [Fact]
        public void OrbitOfTwoSinesIsTheirEllipse()
        {
            // 50 revolutions per second, x = 3 cos, y = sin, key phasor pulse at each revolution start
            var profiles = Profiles(ProfileBaseType.Orbit, out ProfileBase p);
            var profile = (InspectraOrbitProfile)p;
            profile.ShaftHomePosition = OrbitShaftPosition.Center;
            profile.AngleX = profile.AngleY = profile.OffsetX = profile.OffsetY = new EnumOrDouble<ConfigureFromOutsideEnum>(0.0);
            var channels = new Channels().Add("x", 20000, t => 3 * Math.Cos(2 * Math.PI * 50 * t))
                .Add("y", 20000, t => Math.Sin(2 * Math.PI * 50 * t))
                .Add("k", 20000, t => (t * 50) % 1 < 0.02 ? 1 : 0);
            var calc = new OrbitCalculator(channels, profiles);
            var ips = new InputSettingsOrbit { MainId = "x", X = "x", Y = "y", KeyPhasor = "k", EnableCalculations = SpecialSignalValues.AlwaysId.ToString() };
            var v = calc.ApplyConfiguration(ips, new ProfileDefinitions(), "p");
            Assert.True(v.Valid, v.GetAllMessages(true));
            calc.Calculate(0, 20000L * Tb);

            InspectraOrbitResult orbit = calc.GetResults().First();
            Assert.Equal(6, orbit.PeakToPeak, 1);
            Assert.Equal(0, orbit.CenterX, 1);
            Assert.Equal(0, orbit.CenterY, 1);
            Assert.Equal(3, orbit.XResampledValues.Max(), 1);
            Assert.Equal(1, orbit.YResampledValues.Max(), 1);
        }

        [Fact]
        public void OrbitFollowsItsEnableSignal()
        {
            // calculations are enabled after the first second only
            var profiles = Profiles(ProfileBaseType.Orbit, out ProfileBase p);
            var profile = (InspectraOrbitProfile)p;
            profile.ShaftHomePosition = OrbitShaftPosition.Center;
            profile.AngleX = profile.AngleY = profile.OffsetX = profile.OffsetY = new EnumOrDouble<ConfigureFromOutsideEnum>(0.0);
            var channels = new Channels().Add("x", 20000, t => 3 * Math.Cos(2 * Math.PI * 50 * t))
                .Add("y", 20000, t => Math.Sin(2 * Math.PI * 50 * t))
                .Add("k", 20000, t => (t * 50) % 1 < 0.02 ? 1 : 0)
                .Add("e", 20000, t => t < 1 ? 0 : 1);
            var calc = new OrbitCalculator(channels, profiles);
            var ips = new InputSettingsOrbit { MainId = "x", X = "x", Y = "y", KeyPhasor = "k", EnableCalculations = "e" };
            var v = calc.ApplyConfiguration(ips, new ProfileDefinitions(), "p");
            Assert.True(v.Valid, v.GetAllMessages(true));
            calc.Calculate(0, 20000L * Tb);

            List<InspectraOrbitResult> orbits = calc.GetResults();
            Assert.NotEmpty(orbits);
            Assert.Equal(6, orbits[0].PeakToPeak, 1);
            Assert.Equal(orbits[0].PeakToPeak, orbits[0].GetValue(InspectraAnalogSignalFunction.OrbitPeakToPeakMax));
        }

        [Fact]
        public void CycleResultsHoldTheSignalOfEachCycle()
        {
            // a cycle starts every 0.1 s; within it the signal is a 50 Hz sine of amplitude 2
            var profiles = Profiles(ProfileBaseType.Cycle, out _);
            var channels = new Channels().Add("s", 20000, t => 2 * Math.Sin(2 * Math.PI * 50 * t))
                .Add("t", 20000, t => (t * 10) % 1 < 0.01 ? 1 : 0);
            var calc = new CycleCalculator(channels, profiles);
            var ips = new InputSettingsCycle { MainId = "s", TriggerStart = "t", EnableCalculations = SpecialSignalValues.AlwaysId.ToString() };
            var v = calc.ApplyConfiguration(ips, new ProfileDefinitions(), "p");
            Assert.True(v.Valid, v.GetAllMessages(true));
            calc.Calculate(0, 20000L * Tb);

            InspectraCycleResult cycle = calc.GetResults().First();
            Assert.Equal(2, cycle.Maximum, 1);
            Assert.Equal(-2, cycle.Minimum, 1);
            Assert.Equal(Math.Sqrt(2), cycle.RMS, 1);
        }

        [Fact]
        public void ALengthTriggeredCycleStartsOnlyWhenProgressReachesTheStartValue()
        {
            // progress rises from 0 to 20 in 2 s; the cycle runs from 5 to 15
            var profiles = Profiles(ProfileBaseType.Cycle, out ProfileBase p);
            var profile = (InspectraCycleProfile)p;
            profile.TriggerMode = InspectraTriggerMode.LengthTrigger;
            profile.NrCyclesPerCalculation = 1;
            profile.LengthTriggerStartValue = new EnumOrDouble<ConfigureFromOutsideEnum>(5.0);
            profile.LengthTriggerStopValue = new EnumOrDouble<ConfigureFromOutsideEnum>(15.0);
            var channels = new Channels().Add("l", 20000, t => 10 * t);
            var calc = new CycleCalculator(channels, profiles);
            var ips = new InputSettingsCycle { MainId = "l", TriggerProgress = "l", EnableCalculations = SpecialSignalValues.AlwaysId.ToString() };
            var v = calc.ApplyConfiguration(ips, new ProfileDefinitions(), "p");
            Assert.True(v.Valid, v.GetAllMessages(true));
            calc.Calculate(0, 20000L * Tb);

            InspectraCycleResult cycle = Assert.Single(calc.GetResults());
            Assert.Equal(1, cycle.Counter);
            Assert.Equal(5, cycle.Minimum, 2);
        }

        [Fact]
        public void ASpectrumBandEventWaitsForAFractionalDelayBeforeFiring()
        {
            var profiles = Profiles(ProfileBaseType.Spectrum, out ProfileBase p);
            int n = ((InspectraSpectrumProfile)p).CalculationProperties.NumberOfSamples * 4;
            var channels = new Channels().Add("1:1", n, t => 2 * Math.Sin(2 * Math.PI * 1000 * t));
            // a high event on the peak of a band around the sine, limit well below it, delay 0.5 ms
            var high = new EventDefinition { EventNumber = 0, EventType = BandEventType.UPP, ToMonitor = InspectraToMonitor.Peak,
                Limit = new StaticOrStringValue(0.1), Time = new StaticOrStringValue(0.5), DeadBand = new StaticOrStringValue(0.0) };
            var band = new BandDefinition { BandNumber = 0, CenterFreq = new StaticOrStringValue(1000.0), DeltaFreq = new StaticOrStringValue(200.0),
                Events = new List<EventDefinition> { high } };
            band.ChosenFunctions.Add(InspectraAnalogSignalFunction.Peak);
            var definitions = new ProfileDefinitions();
            definitions.BandDefinitions.Add(band);
            var calc = new SpectrumCalculator(channels, profiles, new PreprocessManager(null));
            var ips = new InputSettingsSpectrum { MainId = "1:1", EnableCalculations = SpecialSignalValues.AlwaysId.ToString() };
            Assert.True(calc.ApplyConfiguration(ips, definitions, "p").Valid);
            calc.Calculate(0, (long)n * Tb, null);

            var results = calc.GetResults().OfType<InspectraNormalSpectrumResult>().ToList();
            Assert.False(results[0].FeatureResults.BandResults[0].GetEventResult(0).Value);
            Assert.True(results[1].FeatureResults.BandResults[0].GetEventResult(0).Value);
        }

        [Fact]
        public void OrderSpectrumHasItsPeakAtTheOrderOfTheSine()
        {
            // shaft at 1500 rpm, vibration at 75 Hz: order 3
            var profiles = Profiles(ProfileBaseType.Spectrum, out ProfileBase p);
            var profile = (InspectraSpectrumProfile)p;
            profile.OrderEnable = true;
            profile.CalculationProperties.SpeedSignalUnit = InspectraUnit.rpm;
            profile.OrderMaximumSpeedAntiAliasing = 3000;
            int n = 100000;
            var channels = new Channels().Add("v", n, t => Math.Sin(2 * Math.PI * 75 * t)).Add("rpm", n, t => 1500);
            var calc = new SpectrumCalculator(channels, profiles, new PreprocessManager(null));
            var ips = new InputSettingsSpectrum { MainId = "v", Speed = "rpm", EnableCalculations = SpecialSignalValues.AlwaysId.ToString() };
            var v = calc.ApplyConfiguration(ips, new ProfileDefinitions(), "p");
            Assert.True(v.Valid, v.GetAllMessages(true));
            calc.Calculate(0, (long)n * Tb, null);

            double[] spectrum = calc.GetResults().OfType<InspectraNormalSpectrumResult>().First().ResultArray;
            int peak = Array.IndexOf(spectrum, spectrum.Max());
            // one sample every OrderResolution revolutions: a line is 1 / (N * resolution) orders wide
            Assert.Equal(3 * profile.CalculationProperties.NumberOfSamples * profile.OrderResolution, peak, 0);
        }

        [Fact]
        public void AnInvalidCycleBandValueFiresItsLowAndHighEvents()
        {
            var values = new CycleBandValues { Value = double.NaN, Limit1 = 1, Limit2 = 2 };
            TeachEventNumbers numbers = CycleTeachEventNumbers.Instance;
            Assert.True(values.GetEventValue(numbers.GetEventNumber(InspectraEventMode.LowerUpper, InspectraTeachMonitoringMode.PeakOrMaximum, false)));
            Assert.True(values.GetEventValue(numbers.GetEventNumber(InspectraEventMode.LowerUpper, InspectraTeachMonitoringMode.PeakOrMaximum, true)));
            Assert.True(values.GetEventValue(numbers.GetEventNumber(InspectraEventMode.AlertAlarm, InspectraTeachMonitoringMode.PeakOrMaximum, true)));
        }

        [Fact]
        public void AveragedVectorCyclesHoldTheMeanOfTheVectorsOfEachCycle()
        {
            // both vector elements ramp from 0 to 1 within 0.1 s; a trigger ends every ramp
            var profiles = Profiles(ProfileBaseType.Cycle, out ProfileBase p);
            var profile = (InspectraCycleProfile)p;
            profile.CycleMode = InCycleMode.Vector;
            profile.TriggerMode = InspectraTriggerMode.SingleTrigger;
            profile.SamplingMethodForVectors = InCycleSamplingMethod.Average;
            var channels = new Channels().Add("a", 20000, t => (t * 10) % 1).Add("b", 20000, t => (t * 10) % 1)
                .Add("t", 20000, t => (t * 10) % 1 < 0.01 ? 1 : 0);
            var calc = new CycleCalculator(channels, profiles);
            var ips = new InputSettingsCycle { MainId = "a", InputVector = "a,b", TriggerStart = "t", EnableCalculations = SpecialSignalValues.AlwaysId.ToString() };
            var v = calc.ApplyConfiguration(ips, new ProfileDefinitions(), "p");
            Assert.True(v.Valid, v.GetAllMessages(true));
            calc.Calculate(0, 20000L * Tb);

            InspectraCycleResult cycle = calc.GetResults().Last();
            Assert.Equal(0.5, cycle.Maximum, 1);
            Assert.Equal(0.5, cycle.Minimum, 1);
        }

        [Fact]
        public void ASpectrumTeachBandInLowerUpperModeKeepsItsMonitoringModeAndLimits()
        {
            TeachEventNumbers numbers = TeachEventNumbers.GetInstance(false);
            var band = new InspectraTeachBandResult(0);
            band.AddEventResult(new EventResult(numbers.GetEventNumber(InspectraEventMode.LowerUpper, InspectraTeachMonitoringMode.RMS, false)) { Limit = 1 });
            band.AddEventResult(new EventResult(numbers.GetEventNumber(InspectraEventMode.LowerUpper, InspectraTeachMonitoringMode.RMS, true)) { Limit = 3 });
            Assert.Equal(InspectraTeachMonitoringMode.RMS, band.MonitoringMode);
            Assert.Equal(InspectraAnalogSignalFunction.RMSFreq, band.MonitoredFunction);
            Assert.Equal(1, band.GetLowerAlarmLimit(InspectraEventMode.LowerUpper));
            Assert.Equal(3, band.GetUpperAlarmLimit(InspectraEventMode.LowerUpper));
        }

        [Fact]
        public void AModelFileThatCannotBeReadIsReportedAsNotRead()
        {
            string missing = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".onnx");
            Assert.Null(AIModel.Read(missing));
            var model = new AIModelWithMetadata();
            bool changed = false;
            model.ModelChanged += (s, e) => changed = true;
            Assert.False(model.Read(missing));
            Assert.False(changed);
        }
    }
}
