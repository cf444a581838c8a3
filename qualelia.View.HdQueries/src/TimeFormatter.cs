/*
 * Builds .NET date-time format strings from the current culture's short date and long time
 * patterns, which are taken once at type initialisation. The static properties give the default
 * patterns, and an instance adjusts them with ShowDate, ShowShortYear and ShowMilliseconds. The
 * static FormatTime renders UTC ticks as local time using only the default pattern, not any
 * instance's options.
 */
using System;
using System.Globalization;
using System.Diagnostics;

namespace qualelia.View.HdQueries
{
	public class TimeFormatter
	{
        private static readonly DateTimeFormatInfo dtFormat;
        
        static TimeFormatter()
        {
            // For one host process name, the culture's format is cloned to get a writable copy,
            // and its long time pattern is forced to 24-hour HH:mm:ss. The culture object itself
            // stays unchanged.
            if (Process.GetCurrentProcess().ProcessName.ToLower() == "ibaanalyzer")
            {
                //qualelia Analyzer uses a cultureinfo with short time pattern not supported by HD
                dtFormat = (CultureInfo.CurrentCulture.DateTimeFormat.Clone() as DateTimeFormatInfo);
			    dtFormat.LongTimePattern = "HH:mm:ss";
			}
			else
            {
                // The format object is captured once, so a later switch of CurrentCulture is not
                // picked up.
                dtFormat = CultureInfo.CurrentCulture.DateTimeFormat;
            }
            DefaultDateFormatString = dtFormat.ShortDatePattern;
            DefaultTimeFormatString = dtFormat.LongTimePattern;
            FormatString = dtFormat.ShortDatePattern + " " + dtFormat.LongTimePattern;
        }
		public TimeFormatter()
		{
            ShowDate = true;
			ShowShortYear = false;
			ShowMilliseconds = false;
		}

        public static string FormatString { get; }

        public static string DefaultDateFormatString { get; }

        public static string DefaultTimeFormatString { get; }

        public bool ShowDate { get; set; }

        public bool ShowShortYear { get; set; }

        public bool ShowMilliseconds { get; set; }

        public string GetFullCustomFormatString()
        {
            if (ShowDate)
            {
                return GetDateCustomFormatString() + " " + GetTimeCustomFormatString();
            }
            else
            {
                return GetTimeCustomFormatString();
            }
        }

        public string GetDateCustomFormatString()
        {
            if (!ShowDate)
            {
                return string.Empty;
            }

            string datePattern = dtFormat.ShortDatePattern;
            if (ShowShortYear)
            {
                // Only a literal "yyyy" is shortened. For example, "dd.MM.yyyy" becomes
                // "dd.MM.yy", and a pattern without "yyyy" stays unchanged.
                datePattern = datePattern.Replace("yyyy", "yy");
            }
            return datePattern;
        }

        public string GetTimeCustomFormatString()
        {
            string timePattern = dtFormat.LongTimePattern;
            if (ShowMilliseconds)
            {
                // Milliseconds are placed after the seconds, so "HH:mm:ss" becomes "HH:mm:ss.fff".
                // A pattern without "ss" gets no milliseconds.
                timePattern = timePattern.Replace("ss", "ss.fff");
            }
            return timePattern;
        }

        /// <summary>
        /// Formats a utc date time according to the current format settings
        /// </summary>
        /// <param name="utcTime">Utc time</param>
        /// <returns>Formatted date-time string</returns>
        public static string FormatTime(long utcTime)
        {
            // Tick counts outside the range DateTime can hold give an empty string instead of an
            // exception.
            if (utcTime < DateTime.MinValue.Ticks || utcTime > DateTime.MaxValue.Ticks)
                return string.Empty;
                
            var dt = new DateTime(utcTime, DateTimeKind.Utc);
            DateTime dtLocal = dt.ToLocalTime();

            return dtLocal.ToString(FormatString);
        }
    }
}
