/*
 * Formats a tick count as a UTC date with microsecond precision, optionally converted to local
 * time first.
 */
using System;

namespace cytaRio.Shared.Common
{
    public static class TimestampFormatter
    {
        public static string Format(long x, bool convertToLocal = false)
        {
            try
            {
                DateTime dt = new DateTime(x, DateTimeKind.Utc);
                if (convertToLocal)
                    dt = dt.ToLocalTime();
                return dt.ToString("yyyy/MM/dd HH:mm:ss.ffffff");
            }
            catch (Exception)
            {
                // Ticks outside DateTime's range make the conversion throw, for example a negative
                // count; the raw number is returned instead.
                return x.ToString();
            }
        }
    }
}
