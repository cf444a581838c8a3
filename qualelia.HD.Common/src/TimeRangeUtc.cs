using System;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    /// <summary>
    /// A range of UTC ticks from StartTicks to StopTicks (both included). A range whose start lies
    /// after its stop is invalid.
    /// </summary>
    [Serializable]
    [DataContract]
    public struct TimeRangeUtc : IEquatable<TimeRangeUtc>
    {
        [DataMember]
        public long StartTicks { get; set; }
        [DataMember]
        public long StopTicks { get; set; }

        public static readonly TimeRangeUtc Invalid = new TimeRangeUtc(1, 0);
        public static readonly TimeRangeUtc Infinite = new TimeRangeUtc(DateTime.MinValue.Ticks, DateTime.MaxValue.Ticks);

        public TimeRangeUtc(long startTicks, long stopTicks) : this()
        {
            StartTicks = startTicks;
            StopTicks = stopTicks;
        }

        /// <summary>
        /// isUtc false: the ticks are local time and are converted to UTC.
        /// </summary>
        public TimeRangeUtc(long startTicks, long stopTicks, bool isUtc)
            : this(isUtc ? startTicks : ToUtc(startTicks), isUtc ? stopTicks : ToUtc(stopTicks))
        {
        }

        public TimeRangeUtc(DateTime start, DateTime stop)
            : this(start.ToUniversalTime().Ticks, stop.ToUniversalTime().Ticks)
        {
        }

        private static long ToUtc(long localTicks)
        {
            if (localTicks <= DateTime.MinValue.Ticks || localTicks >= DateTime.MaxValue.Ticks)
                return localTicks;
            return new DateTime(localTicks, DateTimeKind.Local).ToUniversalTime().Ticks;
        }

        private static DateTime ToDate(long ticks) =>
            new DateTime(Math.Min(Math.Max(ticks, DateTime.MinValue.Ticks), DateTime.MaxValue.Ticks), DateTimeKind.Utc);

        public bool IsValid() => StartTicks <= StopTicks;
        public bool IsStamp() => StartTicks == StopTicks;
        public TimeSpan Span => new TimeSpan(StopTicks - StartTicks);
        public DateTime StartTimeUtc => ToDate(StartTicks);
        public DateTime StopTimeUtc => ToDate(StopTicks);
        public DateTime StartTimeLocal => StartTimeUtc.ToLocalTime();
        public DateTime StopTimeLocal => StopTimeUtc.ToLocalTime();

        public bool Contains(long ticks) => StartTicks <= ticks && ticks <= StopTicks;

        public static TimeRangeUtc Inflate(TimeRangeUtc range, TimeSpan ts) =>
            new TimeRangeUtc(range.StartTicks - ts.Ticks, range.StopTicks + ts.Ticks);

        /// <summary>
        /// The overlap of both ranges; invalid when they do not overlap.
        /// </summary>
        public static TimeRangeUtc Intersect(TimeRangeUtc a, TimeRangeUtc b) =>
            new TimeRangeUtc(Math.Max(a.StartTicks, b.StartTicks), Math.Min(a.StopTicks, b.StopTicks));

        public bool Equals(TimeRangeUtc other) => StartTicks == other.StartTicks && StopTicks == other.StopTicks;
        public override bool Equals(object obj) => obj is TimeRangeUtc r && Equals(r);
        public override int GetHashCode() => StartTicks.GetHashCode() ^ StopTicks.GetHashCode();
        public static bool operator ==(TimeRangeUtc a, TimeRangeUtc b) => a.Equals(b);
        public static bool operator !=(TimeRangeUtc a, TimeRangeUtc b) => !a.Equals(b);

        public override string ToString() => StartTimeUtc.ToString("o") + " - " + StopTimeUtc.ToString("o");
    }

    /// <summary>
    /// A range of lengths (from, to); invalid when From lies after To.
    /// </summary>
    [Serializable]
    [DataContract]
    public struct LengthRange
    {
        [DataMember]
        public double From;
        [DataMember]
        public double To;

        public static readonly LengthRange Invalid = new LengthRange(1, 0);

        public LengthRange(double from, double to)
        {
            From = from;
            To = to;
        }

        public bool IsValid() => From <= To;

        /// <summary>From and To as whole lengths.</summary>
        public long Start { get => (long)From; set => From = value; }

        public long Stop { get => (long)To; set => To = value; }
    }
}
