using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    /// <summary>
    /// One stored event as the reader gets it: identity, time, texts, acknowledge state and the
    /// values of its text and float fields.
    /// </summary>
    [DataContract]
    public class EventReaderData : IComparable<EventReaderData>
    {
        [DataMember] public string Server;
        [DataMember] public string Store;
        [DataMember] public string Id;
        [DataMember] public long UtcTicks;
        [DataMember] public long Duration;
        [DataMember] public HdSegmentText Text;
        [DataMember] public string Priority;
        [DataMember] public string Message;
        [DataMember] public bool Ack;
        [DataMember] public int AckState;
        [DataMember] public long AckUtcTicks;
        [DataMember] public string AckUser;
        [DataMember] public string AckComment;
        [DataMember] public Dictionary<string, string> TextValues = new Dictionary<string, string>();
        [DataMember] public Dictionary<string, double> FloatValues = new Dictionary<string, double>();

        public EventReaderData() { }

        public EventReaderData(string server, string store, string id, long utcTicks, HdSegmentText text, string priority)
        {
            Server = server;
            Store = store;
            Id = id;
            UtcTicks = utcTicks;
            Text = text;
            Priority = priority;
        }

        /// <summary>
        /// Not serialized: attached locally after receipt.
        /// </summary>
        public IEventReaderSignal Signal { get; set; }
        public string Folder => Signal != null ? Signal.Folder : "";
        public DateTime Stamp => new DateTime(UtcTicks, DateTimeKind.Utc);

        /// <summary>
        /// The value of a text or float field (text first); null when the event has no such field.
        /// </summary>
        public object GetFieldValue(string fieldName)
        {
            if (fieldName == null)
                return null;
            if (TextValues != null && TextValues.TryGetValue(fieldName, out string s))
                return s;
            if (FloatValues != null && FloatValues.TryGetValue(fieldName, out double d))
                return d;
            return null;
        }

        /// <summary>
        /// Orders by time, then store and id.
        /// </summary>
        public int CompareTo(EventReaderData other)
        {
            if (other == null) return 1;
            int r = UtcTicks.CompareTo(other.UtcTicks);
            if (r == 0) r = string.CompareOrdinal(Store, other.Store);
            if (r == 0) r = string.CompareOrdinal(Id, other.Id);
            return r;
        }
    }

    [DataContract]
    public class EventResponse : HdReaderResponse
    {
        [DataMember] public List<EventReaderData> Events;
        [DataMember] public bool Final;
        [DataMember] public string Error;

        public EventResponse(int requestId) : this(requestId, new List<EventReaderData>(), true) { }

        public EventResponse(int requestId, List<EventReaderData> events, bool final) : base(requestId)
        {
            Events = events;
            Final = final;
        }

        public override int ByteSize
        {
            get
            {
                int size = ByteSizeCalulator.Calculate(Error);
                if (Events != null)
                    foreach (EventReaderData e in Events)
                        size += 40 + ByteSizeCalulator.Calculate(e.Id) + ByteSizeCalulator.Calculate(e.Text);
                return size;
            }
        }
    }

    /// <summary>
    /// Tells the readers which events of a store were acknowledged, when and by whom.
    /// </summary>
    [DataContract]
    public class EventAckResponse : HdReaderResponse
    {
        [DataMember] public string Store;
        [DataMember] public List<EventAckItem> Items;
        [DataMember] public long AckUtcTicks;
        [DataMember] public string User;
        [DataMember] public string Comment;

        public EventAckResponse(int requestId, string store, List<EventAckItem> items, long ackUtcTicks, string user, string comment) : base(requestId)
        {
            Store = store;
            Items = items ?? new List<EventAckItem>();
            AckUtcTicks = ackUtcTicks;
            User = user;
            Comment = comment;
        }

        public override int ByteSize => 24 * Items.Count + ByteSizeCalulator.Calculate(User) + ByteSizeCalulator.Calculate(Comment);
    }

    /// <summary>
    /// Samples of a time signal: X (ticks) and Y data in the signal's storage format.
    /// </summary>
    [DataContract]
    public class TimeResponse : HdReaderResponse
    {
        [DataMember] public DataType Type;
        [DataMember] public byte[] DataX;
        [DataMember] public byte[] DataY;
        [DataMember] public bool Final;
        [DataMember] public string Error;

        public TimeResponse(int requestId, DataType type, byte[] dataX, byte[] dataY, bool final) : base(requestId)
        {
            Type = type;
            DataX = dataX;
            DataY = dataY;
            Final = final;
        }

        public override int ByteSize => (DataX?.Length ?? 0) + (DataY?.Length ?? 0) + ByteSizeCalulator.Calculate(Error);
    }

    [DataContract]
    public class LengthResponse : HdReaderResponse
    {
        [DataMember] public DataType Type;
        [DataMember] public byte[] DataX;
        [DataMember] public byte[] DataY;
        [DataMember] public bool Final;
        [DataMember] public string Error;

        public LengthResponse(int requestId, DataType type, byte[] dataX, byte[] dataY, bool final) : base(requestId)
        {
            Type = type;
            DataX = dataX;
            DataY = dataY;
            Final = final;
        }

        public override int ByteSize => (DataX?.Length ?? 0) + (DataY?.Length ?? 0) + ByteSizeCalulator.Calculate(Error);
    }
}
