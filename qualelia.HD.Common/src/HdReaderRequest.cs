/*
 * Defines the request messages sent to the HD reader as a DataContract class tree under an
 * abstract base that carries a RequestId. Time, length, event and time-period requests each add
 * their own members. The KnownType attributes register the subclasses, so DataContractSerializer
 * can rebuild the concrete type when only a base type is declared. Enum settings travel as int
 * fields, and a typed read-only property casts each one back. Members without DataMember, such as
 * RequestName, are not serialized.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    #region Request classes

    /// <summary>
    /// A subclass sent under this declared type needs a KnownType entry before the serializer can
    /// resolve it. The event and length subclasses are listed on their own intermediate bases.
    /// </summary>
    [DataContract]
    [KnownType(typeof(TimeRequest))]
    [KnownType(typeof(EventRequest))]
    [KnownType(typeof(LengthRequest))]
    [KnownType(typeof(TimePeriodRequest))]
    [KnownType(typeof(TimePeriodQueryRequest))]
    public abstract class HdReaderRequest
    {
        /// <summary>
        /// EventAckRequest and EventNoteRequest always pass -1 here.
        /// </summary>
        [DataMember]
        public int RequestId;

        protected HdReaderRequest(int requestId)
        {
            this.RequestId = requestId;
        }
    }

    [DataContract]
    public class TimeRequest : HdReaderRequest
    {
        [DataMember]
        public string StoreName;

        [DataMember]
        public string SignalId; //may be blank, this is the custom given signal name

        [DataMember]
        public TimeRangeUtc Range;

        [DataMember]
        public long Timebase;

        [DataMember]
        public int Level;

        [DataMember]
        public int Mode;

        [DataMember]
        public long MaxBytes;

        [DataMember]
        public bool GetLastValue;

        public string RequestName;

        /// <summary>
        /// The mode is stored as its int value, so the wire form is a plain number. RequestName
        /// stays in memory only, because it has no DataMember attribute.
        /// </summary>
        public TimeRequest(int requestId, string storeName, string signalId, TimeRequestMode mode, long timebase, int level, TimeRangeUtc range, long maxBytes, bool bGetLastValue = false, string requestName = "")
            : base(requestId)
        {
            this.Mode = (int)mode;
            this.Range = range;
            this.Level = level;
            this.Timebase = timebase;
            this.SignalId = signalId;
            this.MaxBytes = maxBytes;
            this.StoreName = storeName;
            this.GetLastValue = bGetLastValue;
            this.RequestName = requestName;
        }

        /// <summary>
        /// DataContractSerializer does not run constructors, so this callback sets the default
        /// before the members are read. A stream that carries MaxBytes overwrites it, and one that
        /// lacks it leaves Int64.MaxValue.
        /// </summary>
        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            //so chat old client's don't send MaxBytes
            MaxBytes = Int64.MaxValue;
        }

        /// <summary>
        /// The cast does no range check, so an unknown number read from the stream comes back as an
        /// undefined TimeRequestMode value.
        /// </summary>
        public TimeRequestMode RequestMode
        {
            get { return (TimeRequestMode)Mode; }
        }
    }

    /// <summary>
    /// The constructor is protected, so this type is only ever created through a subclass.
    /// </summary>
    [DataContract]
    [KnownType(typeof(LengthRequestX))]
    [KnownType(typeof(LengthRequestY))]
    [KnownType(typeof(LengthRequestXY))]
    public class LengthRequest : HdReaderRequest
    {
        [DataMember]
        public string StoreName;

        [DataMember]
        public string Location;

        [DataMember]
        public string SignalId; //may be blank, this is the custom given signal name

        protected LengthRequest(int requestId, string storeName, string location, string signalId) : base(requestId)
        {
            StoreName = storeName;
            Location = location;
            SignalId = signalId;
        }

        /// <summary>
        /// Takes the digits before the first '.' of Location. For "12. Press", IndexOf gives 2,
        /// Substring gives "12" and the result is 12. With no '.', Substring(0, -1) throws; a null
        /// Location or a non-numeric prefix also throws. Every such exception is caught and becomes
        /// -1.
        /// </summary>
        public int LocationId
        {
            get
            {
                int number = -1;
                try
                {
                    int i = Location.IndexOf('.');
                    number = int.Parse(Location.Substring(0, i));
                }
                catch { number = -1; }
                return number;
            }
        }

        /// <summary>
        /// Returns the text after the first '.', trimmed: "12. Press" gives " Press" and then
        /// "Press". With no '.', IndexOf returns -1 and the increment turns it into 0, so the whole
        /// Location comes back trimmed. Only a null Location yields null.
        /// </summary>
        public string LocationName
        {
            get
            {
                string s = null;
                try
                {
                    int i = Location.IndexOf('.');
                    s = Location.Substring(++i).Trim();
                }
                catch { s = null; }
                return s;
            }
        }
    }

    /// <summary>
    /// Each constructor fills one dictionary and sets the other to null, so a receiver can tell
    /// time ranges from length ranges by which field is non-null.
    /// </summary>
    [DataContract]
    public class LengthRequestX : LengthRequest
    {
        [DataMember]
        public Dictionary<int, List<TimeRangeUtc>> RangesTime;

        [DataMember]
        public Dictionary<int, List<LengthRange>> RangesLength;

        public LengthRequestX(int requestId, string storeName, string location, string signalId, Dictionary<int, List<TimeRangeUtc>> ranges) : base(requestId, storeName, location, signalId)
        {
            RangesTime = ranges;
            RangesLength = null;
        }

        public LengthRequestX(int requestId, string storeName, string location, string signalId, Dictionary<int, List<LengthRange>> ranges) : base(requestId, storeName, location, signalId)
        {
            RangesTime = null;
            RangesLength = ranges;
        }
    }

    /// <summary>
    /// Same pattern as LengthRequestX with single ranges: the unused range is set to its Invalid
    /// value instead of null.
    /// </summary>
    [DataContract]
    public class LengthRequestY : LengthRequest
    {
        [DataMember]
        public TimeRangeUtc RangeTime;

        [DataMember]
        public LengthRange RangeLength;

        public LengthRequestY(int requestId, string storeName, string location, string signalId, LengthRange range) : base(requestId, storeName, location, signalId)
        {
            RangeLength = range;
            RangeTime = TimeRangeUtc.Invalid;
        }

        public LengthRequestY(int requestId, string storeName, string location, string signalId, TimeRangeUtc range) : base(requestId, storeName, location, signalId)
        {
            RangeTime = range;
            RangeLength = LengthRange.Invalid;
        }
    }

    [DataContract]
    public class LengthRequestXY : LengthRequest
    {
        /// <summary>
        /// Each explicit cast from int builds a new instance. Comparing a cast value with Start,
        /// Center or Stop therefore depends on how Enumeration defines equality, not on reference
        /// identity.
        /// </summary>
        [DataContract]
        public class Alignment : Enumeration
        {
            private Alignment(int index) { this.index = index; }

            public static explicit operator Alignment(int index) { return new Alignment(index); }
            
            public static Alignment Start = new Alignment(0);
            public static Alignment Center = new Alignment(1);
            public static Alignment Stop = new Alignment(2);
        }

        [DataMember]
        public Alignment Align;

        [DataMember]
        public long TimeStamp;

        [DataMember]
        public long LengthSpan;

        public LengthRequestXY(int requestId, string storeName, string location, string signalId,
                               long timeStamp, long lengthSpan, Alignment align)
            : base(requestId, storeName, location, signalId)
        {
            Align = align;
            TimeStamp = timeStamp;
            LengthSpan = lengthSpan;
        }
    }

    /// <summary>
    /// Registers every event request subclass, including the subset, cancel, acknowledge and note
    /// requests, for deserialization wherever EventRequest is the declared type.
    /// </summary>
    [DataContract]
    [KnownType(typeof(EventLiveRequest))]
    [KnownType(typeof(EventQueryRequest))]
    [KnownType(typeof(AlarmLiveRequest))]
    [KnownType(typeof(ParetoRequest))]
    [KnownType(typeof(EventCancelRequest))]

    [KnownType(typeof(EventAddSubsetRequest))]
    [KnownType(typeof(EventRemoveSubsetRequest))]

    [KnownType(typeof(EventAckRequest))]
    [KnownType(typeof(EventNoteRequest))]
    public abstract class EventRequest : HdReaderRequest
    {
        protected EventRequest(int requestId) : base(requestId) { }
    }

    [DataContract]
    public class EventLiveRequest : EventRequest
    {
        [DataMember]
        public int SubsetId;

        [DataMember]
        public int MaxResults;

        [DataMember]
        public TimeRangeUtc Range;

        public EventLiveRequest(int requestId, int subsetId, TimeRangeUtc range, int maxResults)
            : base(requestId)
        {
            this.Range = range;
            this.SubsetId = subsetId;
            this.MaxResults = maxResults;
        }
    }

    [DataContract]
    public class EventQueryRequest : EventRequest
    {
        [DataMember]
        public int MaxResults;

        [DataMember]
        public bool SortAscending;

        [DataMember]
        public bool MaxResultsPerEvent; //if set results are given back as StartIndex for each event ('MaxResults' x "number of events in query") instead of StartIndex for all events ('MaxResults') 

        [DataMember]
        public MultiEventQuery Query;

        public EventQueryRequest(int requestId, MultiEventQuery query, int maxResults, bool maxResultsPerEvent, bool sortAscending)
            : base(requestId)
        {
            this.Query = query;
            this.MaxResults = maxResults;
            this.MaxResultsPerEvent = maxResultsPerEvent;
            this.SortAscending = sortAscending;
        }
    }

    [DataContract]
    public class AlarmLiveRequest : EventRequest
    {
        [DataMember]
        public int SubsetId;

        [DataMember]
        public TimeRangeUtc Range;

        [DataMember]
        public bool InclOutgoing;

        public AlarmLiveRequest(int requestId, int subsetId, TimeRangeUtc range, bool outgoing)
            : base(requestId)
        {
            this.Range = range;
            this.SubsetId = subsetId;
            this.InclOutgoing = outgoing;
        }
    }

    [DataContract]
    public class ParetoRequest : EventRequest
    {
        [DataMember]
        public int SubsetId;

        [DataMember]
        public TimeRangeUtc Range;

        [DataMember]
        public bool AlarmsOnly;

        public ParetoRequest(int requestId, int subsetId, TimeRangeUtc range, bool alarmsOnly)
            : base(requestId)
        {
            this.Range = range;
            this.SubsetId = subsetId;
            this.AlarmsOnly = alarmsOnly;
        }
    }
    #endregion
}
