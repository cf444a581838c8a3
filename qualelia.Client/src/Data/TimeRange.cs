using System;
using System.Runtime.InteropServices;

namespace qualelia.Client.Data
{
    /// <summary>
    /// Two longs laid out in declaration order, Begin then End, 16 bytes in all.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct TimeRange : IEquatable<TimeRange>
    {
        public long Begin;
        public long End;

        /// <summary>
        /// The normal constructor
        /// </summary>
        /// <param name="begin">the beginning of the range</param>
        /// <param name="end">the end of the range</param>
        public TimeRange(long begin, long end)
        {
            Begin = begin;
            End = end;
        }

        /// <summary>
        /// An other constructor
        /// </summary>
        /// <param name="begin">the beginning of the range</param>
        /// <param name="length">the length</param>
        public TimeRange(long begin, TimeSpan length)
        {
            Begin = begin;
            // The length is added in ticks; for example, a one-second TimeSpan adds 10,000,000.
            End = begin + length.Ticks;
        }

        /// <summary>
        /// returns the absolute length
        /// </summary>
        public TimeSpan Range => TimeSpan.FromTicks(End - Begin);

        /// <summary>
        /// checks if the TimeRange object is empty.
        /// A Timerange is empty, if the start is equal or later than the end
        /// </summary>
        public bool IsEmpty => Begin >= End;

        /// <summary>
        /// The == operator
        /// </summary>
        /// <param name="t1">the first timerange</param>
        /// <param name="t2">the second timerange</param>
        /// <returns>True if both are equal, even if they are empty</returns>
        public static bool operator ==(TimeRange t1, TimeRange t2) => t1.Begin == t2.Begin && t1.End == t2.End;

        /// <summary>
        /// Compares field by field, so two different empty ranges such as 5..5 and 9..3 are not
        /// equal.
        /// </summary>
        public static bool operator !=(TimeRange t1, TimeRange t2) => t1.Begin != t2.Begin || t1.End != t2.End;

        /// <summary>
        /// The equals method.
        /// </summary>
        /// <param name="obj">the object</param>
        /// <returns>returns true if the timerange is equal</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (obj is TimeRange tr)
                return this == tr;
            return false;
        }

        /// <summary>
        /// the GetHashCode method
        /// </summary>
        /// <returns>returns an int</returns>
        public override int GetHashCode()
        {
            // Only equal ranges are required to hash alike; distinct ranges may collide.
            return unchecked((int)(Begin / 1000000 + (Begin - End)));
        }

        /// <summary>
        /// Intersects this range with the other timerange.
        /// </summary>
        /// <param name="t">other timerange</param>
        public void Intersect(TimeRange t)
        {
            // Keeps the overlap of both ranges. For example, 10..50 with 30..80 gives 30..50,
            // while disjoint 10..20 with 30..40 gives 30..20, which IsEmpty reports as empty. This
            // changes the instance in place, so calling it on a copy leaves the original
            // unchanged.
            Begin = Math.Max(Begin, t.Begin);
            End = Math.Min(End, t.End);
        }

        /// <summary>
        /// Converts the timerange to a string
        /// </summary>
        /// <returns>the string</returns>
        public override string ToString()
        {
            try
            {
                // Treats the values as DateTime ticks. The DateTime constructor throws for values
                // outside its range, such as negatives, and the fallback then prints the raw
                // numbers.
                var beginTime = new DateTime(Begin);
                var endTime = new DateTime(End);
                // Only the time of day is shown; the date is dropped.
                return $"{beginTime.ToString("HH:mm:ss.ffffff")} -> {endTime.ToString("HH:mm:ss.ffffff")}";
            }
            catch (Exception)
            {
                return $"{Begin} -> {End}";
            }
        }

        /// <summary>
        /// Returns a representation for debugging.
        /// </summary>
        public string DebugString => ToString();

        public bool Equals(TimeRange other) => this == other;
    }
}
