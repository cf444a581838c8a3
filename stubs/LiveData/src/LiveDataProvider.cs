// Stand-in for the acquisition server's live channels (the client's IDataProvider): channels and their
// sample values come from a plain XML data file and are played in time from the moment the file was
// opened, looping over the values: sample k of a channel lies at start + k * timebase and holds value
// k mod n. Only samples up to the clock (local ticks, as the client advances its views) can be read.
//   <LiveData>
//     <Channel id="0:1" name="Speed" unit="m/min" comment1="" comment2="" timebase="0.1" digital="false">1 2 3 2 1</Channel>
//   </LiveData>
// timebase is in seconds. <Inspectra> elements add inSpectra channels over these (LiveInspectra.cs,
// kind="spectrum": LiveSpectrum.cs, kind="cycle": LiveCycle.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using qualelia.Client.Data;

namespace qualelia.LiveData.Stub
{
    using TimeRange = qualelia.Client.Data.TimeRange;

    public class LiveDataProvider : IDataProvider3, IInspectraInfoProvider, IModuleNumberProvider
    {
        private readonly Dictionary<string, LiveChannel> channels = new Dictionary<string, LiveChannel>();
        private readonly Dictionary<string, int> references = new Dictionary<string, int>();

        /// <summary>
        /// The clock in local ticks (the client's system timebase).
        /// </summary>
        public Func<long> Clock { get; }

        public long Start { get; }

        public LiveDataProvider(IEnumerable<LiveChannel> channels, Func<long> clock = null)
        {
            Clock = clock ?? (() => DateTime.Now.Ticks);
            Start = Clock();
            foreach (var channel in channels)
            {
                channel.Provider = this;
                this.channels[channel.Id] = channel;
            }
        }

        public static LiveDataProvider Load(string path, Func<long> clock = null)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            var list = new List<LiveChannel>();
            foreach (XmlElement c in doc.DocumentElement.SelectNodes("Channel"))
            {
                double seconds = double.Parse(c.HasAttribute("timebase") ? c.GetAttribute("timebase") : "1", CultureInfo.InvariantCulture);
                var values = c.InnerText.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                    .Select(v => double.Parse(v, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
                if (values.Length == 0)
                    throw new FormatException("Live channel " + c.GetAttribute("id") + " has no values");
                list.Add(new LiveChannel(c.GetAttribute("id"), c.GetAttribute("name"), c.GetAttribute("unit"), c.GetAttribute("comment1"),
                    c.GetAttribute("comment2"), c.GetAttribute("digital") == "true", (long)Math.Round(seconds * TimeSpan.TicksPerSecond), values) { Type = c.GetAttribute("type") });
            }
            var provider = new LiveDataProvider(list, clock);
            foreach (XmlElement i in doc.DocumentElement.SelectNodes("Inspectra"))
            {
                string id = i.GetAttribute("id");
                if (!cytaRio.Shared.PdaId.ParseInspectraId(id, out int module))
                    throw new FormatException("Not an inSpectra id: " + id);
                provider.inspectra[id] = i.GetAttribute("kind") == "spectrum" ? new LiveSpectrumChannel(provider, id, module, i)
                    : i.GetAttribute("kind") == "cycle" ? new LiveCycleChannel(provider, id, module, i) : new LiveInspectraChannel(provider, id, i.GetAttribute("name"), module,
                    i.GetAttribute("x"), i.GetAttribute("y"), i.GetAttribute("keyphasor"),
                    i.HasAttribute("clearance") ? double.Parse(i.GetAttribute("clearance"), CultureInfo.InvariantCulture) : 1);
            }
            return provider;
        }

        private readonly Dictionary<string, LiveInspectraChannel> inspectra = new Dictionary<string, LiveInspectraChannel>();

        /// <summary>
        /// The inSpectra channel of an id ("{i:N}"), else null.
        /// </summary>
        public LiveInspectraChannel GetInspectraChannel(string id)
        {
            inspectra.TryGetValue(id ?? "", out var channel);
            return channel;
        }

        public object GetInspectraInfo(string id) => GetInspectraChannel(id)?.Info;

        public bool IsInCycleModuleType(string id) => GetInspectraChannel(id)?.Info.ProfileType == cytaRio.Shared.ProfileBaseType.Cycle;

        public int GetModuleNumber(string id) => GetInspectraChannel(id)?.Info.ModuleId ?? -1;

        public IEnumerable<LiveChannel> Channels => channels.Values;

        public IEnumerable<LiveInspectraChannel> InspectraChannels => inspectra.Values;

        public LiveChannel GetChannel(string id)
        {
            channels.TryGetValue(id ?? "", out var channel);
            return channel;
        }

        /// <summary>
        /// One info per id; an unknown id gives an invalid info without channel.
        /// </summary>
        public IChannelInfo[] AddReferences(string[] ids)
        {
            lock (references)
            {
                foreach (string id in ids)
                    references[id] = references.TryGetValue(id, out int n) ? n + 1 : 1;
            }
            return ids.Select(id => GetInspectraChannel(id) is LiveInspectraChannel i ? new LiveInspectraInfo(id, i)
                : (IChannelInfo)new LiveChannelInfo(id, GetChannel(id))).ToArray();
        }

        public void AddReferencesEx(string[] ids, out IChannelInfo2[] infos) =>
            infos = AddReferences(ids).Cast<IChannelInfo2>().ToArray();

        public void AddReferencesEx(string[] ids, out IChannelInfo3[] infos) =>
            infos = AddReferences(ids).Cast<IChannelInfo3>().ToArray();

        public void RemoveReferences(string[] ids)
        {
            lock (references)
            {
                foreach (string id in ids)
                    if (references.TryGetValue(id, out int n))
                    {
                        if (n <= 1) references.Remove(id);
                        else references[id] = n - 1;
                    }
            }
        }

        public bool IsReferenced(string id)
        {
            lock (references)
                return references.ContainsKey(id);
        }

        public bool IsDigital(string id) => GetChannel(id)?.Digital ?? false;
    }

    /// <summary>
    /// A reference to a live channel as a view holds it.
    /// </summary>
    public class LiveChannelInfo : IChannelInfo3
    {
        private readonly IChannel channel;

        public LiveChannelInfo(string id, IChannel channel)
        {
            Id = id;
            this.channel = channel;
            Valid = channel != null;
        }

        public string Id { get; }
        public IChannel Channel => channel;
        public bool Valid { get; set; }
        public IChannelData Data => channel as IChannelData;
        public IChannelData CloneData() => Data;
        public int ProviderId => ProviderIds.PDALive;
        public object GetChannelProperty(ChannelInfoType type) => null;
    }

    public class LiveChannel : IChannel2, IChannelData
    {
        private readonly double[] values;

        public LiveChannel(string id, string name, string unit, string comment1, string comment2, bool digital, long timebase, double[] values)
        {
            Id = id;
            Name = name;
            Unit = unit;
            Comment1 = comment1;
            Comment2 = comment2;
            Digital = digital;
            TimebaseL = Math.Max(1, timebase);
            this.values = values;
        }

        public LiveDataProvider Provider { get; internal set; }
        public string Id { get; }
        public string IdString => Id;
        public string Name { get; }
        public string Unit { get; }
        public string Comment1 { get; }
        public string Comment2 { get; }
        public bool Digital { get; }
        /// <summary>A ChannelType name from the file (e.g. "PA", the channels the FFT view takes), else empty.</summary>
        public string Type { get; set; }
        public bool IsText => false;
        public int ImageIndex => Digital ? 1 : 0;
        public int Timebase => (int)Math.Min(int.MaxValue, TimebaseL);
        public long TimebaseL { get; }
        public int DataType => (int)(Digital ? ChannelDataType.Bool : ChannelDataType.Float);
        public int Dimension => 1;

        /// <summary>
        /// Index of the last sample at or before a stamp (-1 before the start).
        /// </summary>
        internal long IndexAt(long stamp) => stamp < Provider.Start ? -1 : (stamp - Provider.Start) / TimebaseL;

        internal long StampOf(long index) => Provider.Start + index * TimebaseL;

        internal double ValueOf(long index) => values[(int)(index % values.Length)];

        /// <summary>
        /// From the first sample to now (End exclusive).
        /// </summary>
        public TimeRange AvailableTimeRange
        {
            get
            {
                long last = IndexAt(Provider.Clock());
                return last < 0 ? new TimeRange(Provider.Start, Provider.Start) : new TimeRange(Provider.Start, StampOf(last) + 1);
            }
        }

        /// <summary>
        /// The samples of the range that are already recorded; the range is cut to what is available.
        /// </summary>
        public IChannelDataIterator Read(ref TimeRange requestedRange)
        {
            requestedRange.Intersect(AvailableTimeRange);
            return new LiveIterator(this, requestedRange);
        }

        public float GetFloat(long timestamp) => (float)GetDouble(timestamp);

        public double GetDouble(long timestamp)
        {
            long i = IndexAt(Math.Min(timestamp, Provider.Clock()));
            return i < 0 ? double.NaN : ValueOf(i);
        }

        public long GetLong(long timestamp)
        {
            double d = GetDouble(timestamp);
            return double.IsNaN(d) ? 0 : (long)d;
        }
    }

    /// <summary>
    /// Walks the samples of a range [Begin, End), oldest first.
    /// </summary>
    public class LiveIterator : IChannelDataIterator
    {
        private readonly LiveChannel channel;
        private readonly TimeRange range;
        private long index;

        public LiveIterator(LiveChannel channel, TimeRange range)
        {
            this.channel = channel;
            this.range = range;
            index = range.IsEmpty ? long.MaxValue : channel.IndexAt(range.Begin - 1) + 1;
        }

        public long Timebase => channel.TimebaseL;
        public long CurrentX => IsEob() ? range.End : channel.StampOf(index);
        public bool CurrentBool => CurrentDouble != 0;
        public float CurrentValue => CurrentFloat;
        public float CurrentFloat => (float)CurrentDouble;
        public double CurrentDouble => IsEob() ? double.NaN : channel.ValueOf(index);
        public long CurrentLong => IsEob() ? 0 : (long)CurrentDouble;

        /// <summary>
        /// To the sample at or before x, kept inside the range.
        /// </summary>
        public void GotoX(long x)
        {
            if (range.IsEmpty)
                return;
            long first = channel.IndexAt(range.Begin - 1) + 1;
            index = Math.Max(first, channel.IndexAt(x));
        }

        public void NextX(long x) => GotoX(x);

        public void Next()
        {
            if (!IsEob())
                index++;
        }

        public void NextPoint() => Next();

        public bool IsEob() => range.IsEmpty || index < 0 || channel.StampOf(index) >= range.End;
    }
}
