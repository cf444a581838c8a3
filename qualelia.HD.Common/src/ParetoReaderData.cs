/*
 * Holds one entry of a Pareto result: where the event comes from (server, store, id), how often it
 * occurred, its segment text, its priority and its raw message. Ordering and equality both come
 * from CompareTo, which ranks by count first and then by store, id, text, priority and message.
 * The server does not take part in that comparison. An IEventReaderSignal can be attached after
 * construction to supply the folder, but it is not a data member, so it is not serialized.
 */
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    [DataContract]
    public class ParetoReaderData : System.IEquatable<ParetoReaderData>, System.IComparable<ParetoReaderData>
    {
        [DataMember]
        private string server;
        [DataMember]
        private string store;
        [DataMember]
        private string id;
        [DataMember]
        private long count;
        [DataMember]
        private HdSegmentText text;
        [DataMember]
        private string priority;
        [DataMember]
        private string rawMessage;

        /// <summary>
        /// Signal starts out unset; Folder returns "" until a signal is assigned through the Signal
        /// property.
        /// </summary>
        public ParetoReaderData(string server, string store, string id, long count, HdSegmentText text, string priority, string rawMessage)
        {
            signal = null;
            this.server = server;
            this.store = store;
            this.id = id;
            this.count = count;
            this.text = text;
            this.priority = priority;
            this.rawMessage = rawMessage;
        }

        /// <summary>
        /// Ascending by count, with the other fields used only to break ties; a null argument sorts
        /// before this item. Example: counts 5 and 3 give a positive result before any string is
        /// compared. Two entries that differ only in server compare as 0.
        /// </summary>
        public int CompareTo(ParetoReaderData other)
        {
            //first sort by count
            if (other == null) return 1;
            int r = count.CompareTo(other.Count);
            if (r != 0)
                return r;

            r = store.CompareTo(other.Store);
            if (r != 0)
                return r;

            r = id.CompareTo(other.Id);
            if (r != 0)
                return r;

            r = text.CompareTo(other.Text);
            if (r != 0)
                return r;

            r = priority.CompareTo(other.Priority);
            if (r != 0)
                return r;

            return string.Compare(rawMessage, other.rawMessage);
        }

        /// <summary>
        /// A null argument gives false, because CompareTo returns 1 for null.
        /// </summary>
        public bool Equals(ParetoReaderData other)
        {
            return CompareTo(other) == 0;
        }

        public override bool Equals(object other)
        {
            return CompareTo(other as ParetoReaderData) == 0;
        }

        /// <summary>
        /// Uses only count and id, both of which must match for CompareTo to return 0, so equal
        /// items hash alike. C# binds + tighter than &gt;&gt;, so this evaluates as the count hash
        /// shifted right by (1 + id hash) and then by 1.
        /// </summary>
        public override int GetHashCode()
        {
            return count.GetHashCode() >> 1 + id.GetHashCode() >> 1;
        }

        public string Server { get { return server; } }
        public string Store { get { return store; } }
        public string Id { get { return id; } }
        public HdSegmentText Text { get { return text; } }
        public string Name { get { return text.Name; } }

        public long Count
        {
            get { return count; }
            set { count = value; }
        }
        public string Comment1 { get { return text.Comment1; } }
        public string Comment2 { get { return text.Comment2; } }
        public string Priority { get { return priority; } }
        public string Message { get { return rawMessage; } }

        private IEventReaderSignal signal;
        public IEventReaderSignal Signal { get { return signal; } set { signal = value; } }
        public string Folder { get { return signal != null ? signal.Folder : ""; } }

        /// <summary>
        /// Each entry's estimate is added up by ParetoResponse.ByteSize.
        /// </summary>
        public int ByteSize => 12 + ByteSizeCalulator.Calculate(server) + ByteSizeCalulator.Calculate(store) + ByteSizeCalulator.Calculate(id) + ByteSizeCalulator.Calculate(text) + ByteSizeCalulator.Calculate(priority);
    }
}
