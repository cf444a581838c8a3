using qualelia.Utility;
using System;

using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    //----------------------------------------------------------------
    // support
    //----------------------------------------------------------------   

    [DataContract]
    public class HdSupportOptions
    {
        [DataMember]
        public bool DiagnosticData;
        [DataMember]
        public TimeRangeUtc DiagnosticRange;
        [DataMember]
        public bool WindowsLogs;
    }

    //----------------------------------------------------------------

    [DataContract]
    public class GlobalInfoField
    {
        [DataMember]
        string key;
        [DataMember]
        byte[] data;

        public GlobalInfoField(string key, byte[] data)
        { this.key = key; this.data = data; }

        public string Key { get { return key; } }
        public byte[] Data { get { return data; } }
    }

    //----------------------------------------------------------------
    // HdConnection
    //----------------------------------------------------------------
    [DataContract]
    public class HdConnectionStatus : Enumeration
    {
        //----------------------
        private HdConnectionStatus(int index) { this.index = index; }
        /// <summary>
        /// Always creates a new instance, even for known indexes, so any comparison against the
        /// statics depends on Enumeration's equality.
        /// </summary>
        public static explicit operator HdConnectionStatus(int index) { return new HdConnectionStatus(index); }
        public static HdConnectionStatus Error = new HdConnectionStatus(0);
        public static HdConnectionStatus Offline = new HdConnectionStatus(1);
        public static HdConnectionStatus NoReadWrite = new HdConnectionStatus(2);
        public static HdConnectionStatus Online = new HdConnectionStatus(3);
    }

    //----------------------------------------------------------------
    // Query Range
    //----------------------------------------------------------------

    ///<summary> Represents a query range, where range is given by the TimeRangeUtc struct, and the type of range is given by the RangeUnit Enum</summary> 
    [DataContract]
    public struct QueryRange : IEquatable<QueryRange>
    {
        /// <summary>Represents the unit for measuring a range
        /// The "Minutes, ..., Months" Enum values are used to calculate a fixed time span</summary>
        public enum RangeUnit { Minutes, Hours, Days, Weeks, Months, Samples, Week = Weeks, Records = Samples };
        /// <summary> Represents the unit for measuring a range
        /// The "Minutes, ..., Months" Enum values are used to calculate a fixed time span</summary>
        [DataMember]
        public RangeUnit Unit;
        
        /// <summary> Used to indicate a fixed begin and end date</summary>
        [DataMember]
        public bool FromTo;
        /// <summary> When set true, the range is infinite </summary>
        [DataMember]
        public bool Infinite;

        /// <summary> Represents the fixed time span of a range. When set to TimeSpan.Zero, the span of Range is used</summary>
        [DataMember]
        public TimeSpan Span;
        /// <summary> Represents the actual fixed time span </summary>
        [DataMember]
        public TimeRangeUtc Range;

        public QueryRange(bool fromTo, bool infinite, TimeRangeUtc range, TimeSpan span, RangeUnit unit)
        {
            Unit = unit;
            Range = range;
            FromTo = fromTo;
            Span = span;
            Infinite = infinite;
        }
        public QueryRange(bool fromTo, bool infinite, TimeRangeUtc range, RangeUnit unit)
           : this(fromTo, infinite, range, range.Span, unit)
        {
        }

        public bool Equals(QueryRange other)
        {
            return
                this.Unit == other.Unit &&
                this.FromTo == other.FromTo &&
                this.Infinite == other.Infinite &&
                this.Span == other.Span &&
                this.Range == other.Range;
        }

        public QueryRange Clone()
        {
            return new QueryRange(FromTo, Infinite, Range, Span, Unit);
        }

        /// <summary> Returns true when no timerange can be calculated based on the given fields inside the QueryRange struct. </summary>
        public bool IsVariable() 
        { 
            // True only for a relative range whose stored Range is not valid, meaning there is no
            // span to take a time range from.
            return (FromTo == false && Infinite == false && !Range.IsValid());  
        }


        /// <summary>
        /// enforces conversion to a TimeRangeUtc from a QueryRange
        /// based of member values of the QueryRange, it can returns a variable or fixed timerange
        /// </summary>
        /// <param name="qRange">a QueryRange which to be interpret</param>
        /// <returns>Either a fixed timerange or a range which can be relative to the current time if qrange is not a FROM-TO range</returns>
        public static implicit operator TimeRangeUtc(QueryRange qRange)
        {
            // The checks run in a fixed order: Infinite wins over FromTo, and FromTo wins over the
            // relative span.
            if (qRange.Infinite)
                return TimeRangeUtc.Infinite;
            if (qRange.FromTo)
                return qRange.Range;
            // A relative range ends at the current time and is computed again on every conversion.
            // For a 1-hour span it runs from now minus 1 hour to now.
            long n = DateTime.UtcNow.Ticks;
            // A zero Span falls back to the length of the stored Range.
            TimeSpan ts = qRange.Span == TimeSpan.Zero ? qRange.Range.Span : qRange.Span;
            // The start is clamped at tick 0 so that a span longer than now gives a range starting
            // at tick 0 instead of a negative start.
            return new TimeRangeUtc(Math.Max(0, n - ts.Ticks), n, true);
        }

        public void SaveToXml(System.Xml.XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag) xmlOut.WriteStartElement("QueryRange");
            XmlHelper.AddElement(xmlOut, "FromTo", FromTo);
            XmlHelper.AddElement(xmlOut, "Unit", (int)Unit);
            XmlHelper.AddElement(xmlOut, "Start", Range.StartTicks);
            XmlHelper.AddElement(xmlOut, "Stop", Range.StopTicks);
            // Span is written in ticks, so the load side must read it back as ticks.
            XmlHelper.AddElement(xmlOut, "Span", Span.Ticks);
            XmlHelper.AddElement(xmlOut, "Infinite", Infinite);
            if (outerTag) xmlOut.WriteEndElement();
        }

        public static QueryRange LoadFromXml(System.Xml.XmlNode xmlIn, bool outerTag)
        {
            QueryRange qr = new QueryRange();
            // With outerTag set, a missing QueryRange element leaves xmlIn null and returns a
            // default QueryRange.
            if (outerTag) xmlIn = xmlIn["QueryRange"];
            if (xmlIn != null)
            {
                qr.FromTo = XmlHelper.LoadElementBool(xmlIn, "FromTo", false);
                qr.Infinite = XmlHelper.LoadElementBool(xmlIn, "Infinite", false);
                qr.Unit = (RangeUnit)XmlHelper.LoadElementInt(xmlIn, "Unit", 0);
                long start = XmlHelper.LoadElementLong(xmlIn, "Start", 0);
                long stop = XmlHelper.LoadElementLong(xmlIn, "Stop", 0);
                qr.Range = new TimeRangeUtc(start, stop, true);
                // Read as a double with NaN as the default, so a missing Span element can be told
                // apart from a stored span of zero.
                double spanTicks = XmlHelper.LoadElementDouble(xmlIn, "Span", double.NaN);
                // A missing Span element falls back to the span of the loaded Range.
                if (Double.IsNaN(spanTicks))
                    qr.Span = qr.Range.Span;
                else
                    qr.Span = new TimeSpan(Convert.ToInt64(spanTicks));
            }
            return qr;
        }
    }
}
