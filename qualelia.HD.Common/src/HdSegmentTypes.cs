using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    /// <summary>
    /// A stored segment (data file) of a store: id and covered time.
    /// </summary>
    [DataContract]
    public class HdSegmentInfo
    {
        [DataMember]
        public long SegmentId;
        [DataMember]
        public DateTime Start;
        [DataMember]
        public DateTime Stop;

        public HdSegmentInfo(long segmentId, DateTime start, DateTime stop)
        {
            SegmentId = segmentId;
            Start = start;
            Stop = stop;
        }
    }

    /// <summary>
    /// Asks for the segments of a store (optionally of one signal) within a range.
    /// </summary>
    [DataContract]
    [KnownType(typeof(TimeSegmentRequest))]
    public class HdSegmentRequest
    {
        [DataMember]
        public string StoreName;
        [DataMember]
        public string SignalId;

        public HdSegmentRequest(string storeName, string signalId)
        {
            StoreName = storeName;
            SignalId = signalId;
        }
    }

    [DataContract]
    public class TimeSegmentRequest : HdSegmentRequest
    {
        [DataMember]
        public int Level;
        [DataMember]
        public TimeRangeUtc Range;

        public TimeSegmentRequest(string storeName, string signalId, int level, TimeRangeUtc range) : base(storeName, signalId)
        {
            Level = level;
            Range = range;
        }
    }

    /// <summary>
    /// What a segment file holds: its range and its signals.
    /// </summary>
    [DataContract]
    public class HdSegmentFileInfo
    {
        [DataContract]
        public class SignalInfo
        {
            [DataMember]
            public string SignalId;
            [DataMember]
            public HdSegmentText Text;
            [DataMember]
            public LogicalType Type;

            public SignalInfo(string signalId, HdSegmentText text, LogicalType type)
            {
                SignalId = signalId;
                Text = text;
                Type = type;
            }
        }

        [DataMember]
        public long SegmentId;
        [DataMember]
        public TimeRangeUtc Range;
        [DataMember]
        public List<SignalInfo> Signals = new List<SignalInfo>();
    }

    /// <summary>
    /// A set of ids, read as signal, module or group ids as SignalIdMode says.
    /// </summary>
    [DataContract]
    public class SignalIdCollection
    {
        [DataMember]
        public List<string> SignalIds;
        [DataMember]
        public HdTreeMode SignalIdMode;

        public SignalIdCollection() : this(new List<string>(), HdTreeMode.Signals) { }

        public SignalIdCollection(List<string> signalIds, HdTreeMode mode)
        {
            SignalIds = signalIds;
            SignalIdMode = mode;
        }
    }
}
