/*
 * A value-type span between two tick counts, with equality on both ends, in-place intersection and
 * a time-of-day string.
 */
using System;

namespace qualelia
{
	[System.Serializable]
	public struct TimeRange
	{
		public long Begin;
		public long End;

		public TimeRange(long begin, long end)
		{
			Begin = begin;
			End = end;
		}

		public TimeRange(long begin, TimeSpan length)
		{
			Begin = begin;
			End = begin + length.Ticks;
		}

		public TimeSpan Range =>
            new TimeSpan(End - Begin);

        public bool IsEmpty => Begin >= End;

        public static bool operator == (TimeRange t1, TimeRange t2)
		{
			return t1.Begin == t2.Begin && t1.End == t2.End;
		}

		public static bool operator != (TimeRange t1, TimeRange t2)
		{
			return t1.Begin != t2.Begin || t1.End != t2.End;
		}

		public override bool Equals(object obj)
		{
			if (obj is TimeRange t2)
			{
				return this == t2;
			}

			return false;
		}

		public override int GetHashCode()
		{
			// Equal ranges get equal hashes, matching ==: Begin 5,000,000 and End 7,000,000 give 5
			// + (-2,000,000) = -1,999,995.
			return (int)((Begin / 1000000) + (Begin - End));
		}

		/// <summary>
		/// Changes this value in place: [10,20] with [15,30] becomes [15,20], and with [25,30]
		/// becomes [25,20], which IsEmpty reports as empty. Called on a copy, only the copy
		/// changes.
		/// </summary>
		public void Intersect(TimeRange t)
		{
			Begin = Math.Max(Begin, t.Begin);
			End = Math.Min(End, t.End);
		}

        public override string ToString()
        {
            var b1 = new DateTime(Begin);
            var b2 = new DateTime(End);
            return $"{b1:HH:mm:ss.ffffff} -> {b2:HH:mm:ss.ffffff}";
        }

        public string DebugString => ToString();
	}
}
