using System;
using System.Collections.Generic;
using System.Linq;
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
        [DataMember] public string Store { get; set; }
        [DataMember] public string Id;
        [DataMember] public long UtcTicks;
        [DataMember] public long Duration;
        [DataMember] public HdSegmentText Text;
        [DataMember] public string Priority { get; set; }
        [DataMember] public string Message { get; set; }
        [DataMember] public bool Ack;
        /// <summary>
        /// Acknowledged once the event carries an acknowledge (flag or time); else as set.
        /// </summary>
        [DataMember] public EventState AckState
        {
            get => Ack || AckUtcTicks != 0 ? EventState.Acknowledged : ackState;
            set => ackState = value;
        }
        private EventState ackState;
        [DataMember] public long AckUtcTicks;
        [DataMember] public string AckUser;
        [DataMember] public string AckComment { get; set; }
        [DataMember] public string UserHd { get; set; }
        [DataMember] public string UserOs { get; set; }
        [DataMember] public string UserClient { get; set; }
        /// <summary>
        /// The event came (in) and/or went (out); a transitional event has both.
        /// </summary>
        [DataMember] public bool TriggerIn { get; set; } = true;
        [DataMember] public bool TriggerOut { get; set; }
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
        public string Name => Text?.Name;
        public string Comment1 => Text?.Comment1;
        public string Comment2 => Text?.Comment2;
        public string Path => Signal?.Path;
        public bool Trigger => TriggerIn;
        public DateTime AckStamp => new DateTime(AckUtcTicks, DateTimeKind.Utc);
        public string Uri => GetTextValue("Uri");

        /// <summary>
        /// An annotation: an event with a comment or an attached file.
        /// </summary>
        public bool IsNote() => TextValues != null && (TextValues.ContainsKey("Comment") || TextValues.ContainsKey("FileName"));

        public string GetTextValue(string fieldName) =>
            fieldName != null && TextValues != null && TextValues.TryGetValue(fieldName, out string s) ? s : null;

        /// <summary>
        /// A field's value: its text, or else its number (NaN for none); the event holds no raw data.
        /// </summary>
        public void GetFieldValue(string fieldName, out string text, out float number, out byte[] raw)
        {
            text = GetTextValue(fieldName);
            number = fieldName != null && FloatValues != null && FloatValues.TryGetValue(fieldName, out double d) ? (float)d : float.NaN;
            raw = null;
        }

        public List<KeyValuePair<string, string>> GetTexts() => TextValues == null ? new List<KeyValuePair<string, string>>() : new List<KeyValuePair<string, string>>(TextValues);

        public List<KeyValuePair<string, float>> GetFloats()
        {
            var result = new List<KeyValuePair<string, float>>();
            if (FloatValues != null)
                foreach (var pair in FloatValues)
                    result.Add(new KeyValuePair<string, float>(pair.Key, (float)pair.Value));
            return result;
        }

        /// <summary>
        /// Adds the names of the event's text and/or float fields that are not in the list yet.
        /// </summary>
        public void AddFieldNames(List<string> names, bool texts, bool floats, bool blobs)
        {
            if (texts && TextValues != null)
                foreach (string name in TextValues.Keys)
                    if (!names.Contains(name)) names.Add(name);
            if (floats && FloatValues != null)
                foreach (string name in FloatValues.Keys)
                    if (!names.Contains(name)) names.Add(name);
        }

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

    /// <summary>
    /// The acknowledge state of an event; Pending: acknowledged here, the server's answer not yet in.
    /// </summary>
    public enum EventState
    {
        NotAcknowledged,
        Pending,
        Acknowledged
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
        [DataMember] public EventAckItem[] Items;
        [DataMember] public long AckUtcTicks;
        [DataMember] public string User;
        [DataMember] public string Comment;

        public EventAckResponse(int requestId, string store, List<EventAckItem> items, long ackUtcTicks, string user, string comment) : base(requestId)
        {
            Store = store;
            Items = items?.ToArray() ?? new EventAckItem[0];
            AckUtcTicks = ackUtcTicks;
            User = user;
            Comment = comment;
        }

        public string StoreName => Store;
        public long AckStamp => AckUtcTicks;
        public string AckComment => Comment;
        [DataMember] public string UserHd;
        [DataMember] public string UserOs;
        [DataMember] public string UserClient;

        public override int ByteSize => 24 * Items.Length + ByteSizeCalulator.Calculate(User) + ByteSizeCalulator.Calculate(Comment);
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
