// Stand-in for the measurement device's inSpectra analysis modules (hardware): the inSpectra channels a
// live data file declares, each an orbit module over live channels of the same file,
//   <Inspectra id="{i:1}" name="Shaft orbit" x="0:1" y="0:2" keyphasor="0:3" clearance="4"/>
// Its results are worked out by alviTro's OrbitCalculator from those channels as the clock runs (one orbit
// per revolution, from key phasor edge to edge) and read through IInspectraChannelData; its setup is
// handed out by the provider's IInspectraInfoProvider / IModuleNumberProvider. clearance is the
// bearing clearance diameter in the unit of X (default 1).
using System;
using System.Collections.Generic;
using System.Linq;
using cytaRio.Shared;
using cytaRio.Shared.Inspectra;
using qualelia.Client.Data;
using Expr = qualelia.Expressions.Data;

namespace qualelia.LiveData.Stub
{
    using TimeRange = qualelia.Client.Data.TimeRange;

    public class LiveInspectraChannel : IChannel2, IInspectraChannelData, ISignalSearcher2
    {
        private readonly OrbitCalculator calculator;
        private readonly List<InspectraResult> results = new List<InspectraResult>();
        private long calculated, end;

        /// <summary>
        /// For other module kinds (LiveSpectrum.cs): they set Info and override Calculate.
        /// </summary>
        protected LiveInspectraChannel(LiveDataProvider provider, string id, string name)
        {
            Provider = provider;
            Id = id;
            Name = name;
            calculated = end = provider.Start;
        }

        public LiveInspectraChannel(LiveDataProvider provider, string id, string name, int module, string x, string y, string keyPhasor, double clearance)
        {
            Provider = provider;
            Id = id;
            Name = name;
            var profile = (InspectraOrbitProfile)ProfileBase.CreateProfile(true, ProfileBaseType.Orbit);
            profile.Name = name;
            profile.ShaftHomePosition = OrbitShaftPosition.Center;
            profile.NrOrbitsPerCalculation = 1;
            profile.AngleX = profile.AngleY = profile.OffsetX = profile.OffsetY = new EnumOrDouble<ConfigureFromOutsideEnum>(0.0);
            profile.ClearanceDiameter = new EnumOrDouble<ConfigureFromOutsideEnum>(clearance);
            profile.SensorUnit = new EnumOrString<InspectraUnit>(InspectraUnit.Default);   // the view shows X's unit
            var profiles = new ProfileManagerBase(null);
            profiles.AddProfile(profile);
            Info = new OrbitInfo(module, name) { XId = x, YId = y, KeyPhasorid = keyPhasor, CalculationProperties = profile.CalculationProperties };
            calculator = new OrbitCalculator(this, profiles);
            var inputs = new InputSettingsOrbit { MainId = x, X = x, Y = y, KeyPhasor = keyPhasor, EnableCalculations = SpecialSignalValues.AlwaysId.ToString() };
            var validation = calculator.ApplyConfiguration(inputs, new ProfileDefinitions(), name);
            if (!validation.Valid)
                throw new FormatException("inSpectra channel " + id + ": " + validation.GetAllMessages(true));
            calculated = end = provider.Start;
        }

        public LiveDataProvider Provider { get; }
        public string Id { get; }
        public CalculationInformation Info { get; protected set; }
        public string IdString => Id;
        public string Name { get; }
        public string Unit => "";
        public bool Digital => false;
        public bool IsText => false;
        public int ImageIndex => 0;
        public int Timebase => 1;
        public long TimebaseL => 1;
        public string Comment1 => "";
        public string Comment2 => "";
        public int Dimension => 1;
        public int DataType => (int)ChannelDataType.Inspectra;

        /// <summary>
        /// Runs the calculation over the samples recorded since the last call and keeps the new results.
        /// </summary>
        private void Update()
        {
            lock (results)
            {
                long now = Provider.Clock() + 1;
                if (now <= calculated)
                    return;
                end = now;
                results.AddRange(Calculate(calculated, now, results.Count));
                calculated = now;
            }
        }

        /// <summary>
        /// The new results of [from, to); done is the count of results so far.
        /// </summary>
        protected virtual IEnumerable<InspectraResult> Calculate(long from, long to, int done)
        {
            calculator.Calculate(from, to);
            return calculator.GetResults().Skip(done);
        }

        public TimeRange AvailableTimeRange => new TimeRange(Provider.Start, Math.Max(Provider.Start, Provider.Clock() + 1));

        /// <summary>
        /// The results whose time (the end of their revolution) lies in the range.
        /// </summary>
        public IChannelDataIterator Read(ref TimeRange requestedRange)
        {
            Update();
            requestedRange.Intersect(AvailableTimeRange);
            TimeRange range = requestedRange;
            lock (results)
                return new LiveInspectraIterator(results.Where(r => !range.IsEmpty && r.X >= range.Begin && r.X < range.End).ToList());
        }

        /// <summary>
        /// The last result at or before the time.
        /// </summary>
        public object GetObjectValue(long timestamp)
        {
            Update();
            lock (results)
                return results.LastOrDefault(r => r.X <= timestamp);
        }

        public void addObject(object obj)
        {
            lock (results)
                results.Add((InspectraResult)obj);
        }

        public float GetFloat(long timestamp) => (float)GetDouble(timestamp);
        public double GetDouble(long timestamp) => (GetObjectValue(timestamp) as InspectraResult)?.Counter ?? double.NaN;
        public long GetLong(long timestamp) => (long)((GetObjectValue(timestamp) as InspectraResult)?.Counter ?? 0);

        // The calculator's view of the live channels: their samples up to the end it calculates to.
        Expr.IChannelDataIterator ISignalSearcher.Search(string id)
        {
            LiveChannel channel = Provider.GetChannel(id);
            return channel == null ? null : new SampleIterator(channel, () => end);
        }

        string ISignalSearcher.GetUnit(string id) => Provider.GetChannel(id)?.Unit ?? "";

        List<VectorSignal> ISignalSearcher2.SearchVector(string vectorId) => new List<VectorSignal>();

        /// <summary>
        /// Walks the samples of a live channel from the first one at or after a time up to the end the
        /// calculation has reached (exclusive); the calculator moves on that end before each run.
        /// </summary>
        private class SampleIterator : Expr.IChannelDataIterator
        {
            private readonly LiveChannel channel;
            private readonly Func<long> end;
            private long index;

            public SampleIterator(LiveChannel channel, Func<long> end)
            {
                this.channel = channel;
                this.end = end;
            }

            public int xBase => channel.Timebase;
            public long CurrentX => channel.StampOf(index);
            public double CurrentDouble => channel.ValueOf(index);
            public bool CurrentBool => CurrentDouble != 0;
            public void GotoX(long x) => index = Math.Max(0, channel.IndexAt(x - 1) + 1);
            public void NextX(long x) => GotoX(x);
            public void Next() => index++;
            public bool IsEob() => CurrentX >= end();
            public qualelia.Expressions.DataType NativeDataType => qualelia.Expressions.DataType.Float;
        }
    }

    /// <summary>
    /// A view's reference to an inSpectra channel.
    /// </summary>
    public class LiveInspectraInfo : LiveChannelInfo, IInspectraChannelInfo
    {
        private readonly LiveInspectraChannel channel;

        public LiveInspectraInfo(string id, LiveInspectraChannel channel) : base(id, channel)
        {
            this.channel = channel;
        }

        public IInspectraChannelData GetInspectraData() => channel;
        public IInspectraChannelData CloneInspectraData() => channel;
        public int getModuleId() => channel?.Info.ModuleId ?? -1;
        public void setInvalidAndAdaptBuffer(bool bufferWanted) => Valid = false;
        public void clearBuffer() { }
    }

    /// <summary>
    /// The results of a read, oldest first; CurrentX is a result's time.
    /// </summary>
    public class LiveInspectraIterator : IInspectraChannelDataIterator
    {
        private readonly List<InspectraResult> results;
        private int index;

        public LiveInspectraIterator(List<InspectraResult> results)
        {
            this.results = results;
        }

        public object CurrentResultValue => IsEob() ? null : results[index];
        public long Timebase => 1;
        public long CurrentX => IsEob() ? long.MaxValue : results[index].X;
        public bool CurrentBool => CurrentDouble != 0;
        public float CurrentValue => CurrentFloat;
        public float CurrentFloat => (float)CurrentDouble;
        public double CurrentDouble => IsEob() ? double.NaN : results[index].Counter;
        public long CurrentLong => (long)CurrentDouble;

        /// <summary>
        /// To the first result at or after x.
        /// </summary>
        public void GotoX(long x)
        {
            index = results.FindIndex(r => r.X >= x);
            if (index < 0)
                index = results.Count;
        }

        public void NextX(long x) => GotoX(x);
        public void Next() => index = Math.Min(index + 1, results.Count);
        public void NextPoint() => Next();
        public bool IsEob() => index >= results.Count;
    }
}
