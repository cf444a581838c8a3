using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    /// <summary>
    /// Writer configuration of a time store: its signals and aggregation profiles.
    /// </summary>
    [DataContract]
    public class TimeWriterConfig : HdWriterConfig
    {
        [DataMember]
        public List<TimeWriterSignal> Signals;
        [DataMember]
        public List<HdWriterProfile> Profiles;

        public TimeWriterConfig(HdWriterOrigin origin, HdStoreId storeId, TimeWriterSignal[] signals, HdWriterProfile[] profiles, long originStamp, bool offline = false)
            : base(origin, storeId, originStamp, offline)
        {
            Signals = new List<TimeWriterSignal>(signals ?? new TimeWriterSignal[0]);
            Profiles = new List<HdWriterProfile>(profiles ?? new HdWriterProfile[0]);
        }

        public override HdStoreType Type => HdStoreType.Time;
        protected override HdWriterSignal[] GetSignals() => Signals.ToArray();
    }

    [DataContract]
    public class LengthWriterConfig : HdWriterConfig
    {
        [DataMember]
        public List<LengthWriterSignal> Signals;

        public LengthWriterConfig(HdWriterOrigin origin, HdStoreId storeId, LengthWriterSignal[] signals, long originStamp, bool offline = false)
            : base(origin, storeId, originStamp, offline)
        {
            Signals = new List<LengthWriterSignal>(signals ?? new LengthWriterSignal[0]);
        }

        public override HdStoreType Type => HdStoreType.Length;
        protected override HdWriterSignal[] GetSignals() => Signals.ToArray();
    }

    [DataContract]
    public class EventWriterConfig : HdWriterConfig
    {
        [DataMember]
        public List<EventWriterSignal> Signals;

        public EventWriterConfig(HdWriterOrigin origin, HdStoreId storeId, EventWriterSignal[] signals, long originStamp, bool offline = false)
            : base(origin, storeId, originStamp, offline)
        {
            Signals = new List<EventWriterSignal>(signals ?? new EventWriterSignal[0]);
        }

        public override HdStoreType Type => HdStoreType.Event;
        protected override HdWriterSignal[] GetSignals() => Signals.ToArray();
    }

    /// <summary>
    /// Event writer configuration whose signals carry only id, texts and fields.
    /// </summary>
    [DataContract]
    public class SlimEventWriterConfig : HdWriterConfig
    {
        [DataMember]
        public List<SlimEventWriterSignal> Signals;

        public SlimEventWriterConfig(HdWriterOrigin origin, HdStoreId storeId, SlimEventWriterSignal[] signals, long originStamp, bool offline = false)
            : base(origin, storeId, originStamp, offline)
        {
            Signals = new List<SlimEventWriterSignal>(signals ?? new SlimEventWriterSignal[0]);
        }

        public override HdStoreType Type => HdStoreType.Event;
        protected override HdWriterSignal[] GetSignals() => Signals.ToArray();
    }

    [DataContract]
    public class DynEventWriterConfig : HdWriterConfig
    {
        [DataMember]
        public List<DynEventWriterSignal> Signals;

        public DynEventWriterConfig(HdWriterOrigin origin, HdStoreId storeId, DynEventWriterSignal[] signals, long originStamp, bool offline = false)
            : base(origin, storeId, originStamp, offline)
        {
            Signals = new List<DynEventWriterSignal>(signals ?? new DynEventWriterSignal[0]);
        }

        public override HdStoreType Type => HdStoreType.DynEvent;
        protected override HdWriterSignal[] GetSignals() => Signals.ToArray();
    }

    /// <summary>
    /// Dynamic event configuration as the event source defines it; the server adds the signals.
    /// </summary>
    [DataContract]
    public class SourceDynEventWriterConfig : DynEventWriterConfig
    {
        public SourceDynEventWriterConfig(HdWriterOrigin origin, HdStoreId storeId, DynEventWriterSignal[] signals, long originStamp, bool offline = false)
            : base(origin, storeId, signals, originStamp, offline)
        {
        }
    }

    /// <summary>
    /// The time period configuration a writer sets for a store.
    /// </summary>
    [DataContract]
    public class TimePeriodWriterConfig
    {
        [DataMember]
        public HdWriterOrigin Origin;
        [DataMember]
        public HdStoreId StoreId;
        [DataMember]
        public TimePeriodConfig Config;

        public TimePeriodWriterConfig(HdWriterOrigin origin, HdStoreId storeId, TimePeriodConfig config)
        {
            Origin = origin;
            StoreId = storeId;
            Config = config;
        }
    }
}
