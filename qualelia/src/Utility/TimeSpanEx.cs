/*
 * Builds a TimeSpan from seconds, truncated toward zero to whole ticks.
 */
using System;

namespace qualelia.Utility
{
	public static class TimeSpanEx
	{
		public static TimeSpan FromSeconds(double seconds)
		{
			return new TimeSpan((long)(seconds * TimeSpan.TicksPerSecond));
		}
	}
}
