/*
 * Holds one serializable log record: a type code, timestamp, source, message and counter, all
 * fixed at construction. Entries sort by timestamp, with the counter breaking ties. Equality
 * compares all five fields.
 */
using System;
using System.Security.AccessControl;

using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    //-------------------------------------------------

    [DataContract]
    public class HdLogEntry : IComparable<HdLogEntry>, IEquatable<HdLogEntry>
    {
        [DataMember]
        int type;
        [DataMember]
        DateTime stamp;
        [DataMember]
        string source;
        [DataMember]
        string message;
        [DataMember]
        int counter;

        public HdLogEntry(int type, DateTime stamp, string source, string message, int counter)
        {
            this.type = type;
            this.stamp = stamp;
            this.source = source;
            this.message = message;
            this.counter = counter;
        }

        public int Type { get { return type; } }
        public DateTime Stamp { get { return stamp; } }
        public string Source { get { return source; } }
        public string Message { get { return message; } }
        public int Counter { get { return counter; } }

        /// <summary>
        /// Orders by stamp first. For two entries at the same instant the counter decides, so equal
        /// stamps with counters 3 and 5 give a negative result and the first entry sorts before the
        /// second.
        /// </summary>
        public int CompareTo(HdLogEntry other)
        {
            int cmp = this.stamp.CompareTo(other.stamp);
            if (cmp == 0)
                return counter.CompareTo(other.counter);
            else
                return cmp;
        }

        /// <summary>
        /// A null argument yields false. Strings compare by value with ==, and stamps compare by
        /// their tick values through DateTime equality.
        /// </summary>
        public bool Equals(HdLogEntry other)
        {
            return
                other != null &&
                other.type == this.type &&
                other.stamp == this.stamp &&
                other.source == this.source &&
                other.message == this.message &&
                other.counter == this.counter;
        }
    }
}
