/*
 * Chooses a tick step, a first tick and a label format for a time axis from the displayed span,
 * and formats single timestamps or durations in a matching style. CalculateTicks must run first.
 * It resets and refills the state that Val, Tick, TimeFormatStr, AddDate, BasePrecision and Round
 * read, aiming for about twelve steps per span and aligning the first tick to a step boundary at
 * or before the reference. For month and year steps, which are fixed day counts, it sets flags so
 * that Round snaps each tick to a month or year start. FormatValue builds its pattern from the
 * last computed format and precision.
 */
using System;
using System.Globalization;

namespace qualelia.View.GraphMan
{
	/// <summary>
	/// Determines tick distance and format to be used for time axis based on current settings.
	/// </summary>
	public class TimeTickCalculator
	{
		/// <summary>
		/// First tick: the reference time aligned down to the chosen step.
		/// </summary>
		DateTime val;
		TimeSpan tick;
		/// <summary>
		/// Set only by the month and year branches so that Round snaps ticks; every CalculateTicks
		/// call clears both.
		/// </summary>
		bool bRoundToMonth;
		bool bRoundToYear;

		#region Properties

		/// <summary>
		/// Number of fractional-second digits the chosen step needs; it is 0 for steps of a second
		/// or more.
		/// </summary>
		public int BasePrecision { get; private set; }
		public DateTime Val { get => val;}
		public TimeSpan Tick { get => tick;}
		public string TimeFormatStr { get; private set; }
		public bool AddDate { get; private set; }
		public bool TwoDigitYear { get; private set; }

		#endregion

		#region PublicMethods

		public TimeTickCalculator()
		{
		}

		public void CalculateTicks(DateTime refLocal, TimeSpan spanIst, bool bForceDate, bool bTwoDigitYear)
		{
			AddDate = bForceDate;
			TwoDigitYear = bTwoDigitYear;
			BasePrecision = 0;
			val = refLocal;
			tick = TimeSpan.FromTicks(0);
			TimeFormatStr = "HH:mm:ss";
			bRoundToMonth = false;
			bRoundToYear = false;

			// Below 12 s the step is span/12 in milliseconds, rounded up to 0.001, 0.005, 0.01 and
			// so on. Example: a 3 s span gives 250 ms and "HH:mm:ss.ff".
			if (spanIst < TimeSpan.FromSeconds(12))
			{
				double d = spanIst.TotalMilliseconds / 12;

				if (d <= 0.001)
				{
					d = 0.001;
					BasePrecision = 6;
					TimeFormatStr = "HH:mm:ss.ffffff";
				}
				else if (d <= 0.005)
				{
					d = 0.005;
					BasePrecision = 6;
					TimeFormatStr = "HH:mm:ss.ffffff";
				}
				else if (d <= 0.01)
				{
					d = 0.01;
					BasePrecision = 5;
					TimeFormatStr = "HH:mm:ss.fffff";
				}
				else if (d <= 0.05)
				{
					d = 0.05;
					BasePrecision = 5;
					TimeFormatStr = "HH:mm:ss.fffff";
				}
				else if (d <= 0.1)
				{
					d = 0.1;
					BasePrecision = 4;
					TimeFormatStr = "HH:mm:ss.ffff";
				}
				else if (d <= 0.5)
				{
					d = 0.5;
					BasePrecision = 4;
					TimeFormatStr = "HH:mm:ss.ffff";
				}
				else if (d <= 1)
				{
					d = 1;
					BasePrecision = 3;
					TimeFormatStr = "HH:mm:ss.fff";
				}
				else if (d <= 5)
				{
					d = 5;
					BasePrecision = 3;
					TimeFormatStr = "HH:mm:ss.fff";
				}
				else if (d <= 10)
				{
					d = 10;
					BasePrecision = 2;
					TimeFormatStr = "HH:mm:ss.ff";
				}
				else if (d <= 50)
				{
					d = 50;
					BasePrecision = 2;
					TimeFormatStr = "HH:mm:ss.ff";
				}
				else if (d <= 100)
				{
					d = 100;
					BasePrecision = 1;
					TimeFormatStr = "HH:mm:ss.f";
				}
				else if (d <= 250)
				{
					d = 250;
					BasePrecision = 2;
					TimeFormatStr = "HH:mm:ss.ff";
				}
				else
				{
					d = 500;
					BasePrecision = 1;
					TimeFormatStr = "HH:mm:ss.f";
				}
				// Cuts the time to whole seconds; the sub-second part is added back below, rounded
				// down to a multiple of the step.
				val = new DateTime(refLocal.Year, refLocal.Month, refLocal.Day, refLocal.Hour, refLocal.Minute, refLocal.Second);

				// Steps of 1 ms or more are aligned in milliseconds and smaller ones in
				// microseconds; for example, 0.005 ms gives us = 5 and a tick of 50 ticks.
				int ms = (int)d;
				if (ms >= 1)
				{
					val = new DateTime(val.Ticks + (refLocal.Millisecond / ms) * ms * TimeSpan.TicksPerMillisecond);
					tick = TimeSpan.FromMilliseconds(d);
				}
				else
				{
					int us = (int)(d * 1000);
					// Sub-second remainder in microseconds, rounded down to a multiple of us;
					// multiplying by 10 converts it back to ticks.
					long us2 = (refLocal.Ticks - val.Ticks) / 10;
					val = new DateTime(val.Ticks + (us2 / us) * us * 10);
					tick = TimeSpan.FromTicks((long)(d * TimeSpan.TicksPerMillisecond));
				}
			}
			else if (spanIst < TimeSpan.FromSeconds(360))
			{
				// Step in seconds: span/12 rounded up to 1, 5, 10 or 30. Example: 90 s gives 7, so
				// the step is 10 s, and the first tick's seconds are cut to a multiple of 10.
				int i = (int)spanIst.TotalSeconds / 12;
				if (i <= 1) i = 1;
				else if (i <= 5) i = 5;
				else if (i <= 10) i = 10;
				else i = 30;
				val = new DateTime(refLocal.Year, refLocal.Month, refLocal.Day, refLocal.Hour, refLocal.Minute, (refLocal.Second / i) * i);
				tick = TimeSpan.FromSeconds(i);
			}
			else if (spanIst < TimeSpan.FromHours(6))
			{
				TimeFormatStr = "HH:mm";
				// Same scheme in minutes, giving 1-, 5-, 10- or 30-minute steps with the seconds
				// cleared.
				int i = (int)spanIst.TotalMinutes / 12;
				if (i <= 1) i = 1;
				else if (i <= 5) i = 5;
				else if (i <= 10) i = 10;
				else i = 30;
				val = new DateTime(refLocal.Year, refLocal.Month, refLocal.Day, refLocal.Hour, (refLocal.Minute / i) * i, 0);
				tick = TimeSpan.FromMinutes(i);
			}
			else if (spanIst < TimeSpan.FromDays(6))
			{
				TimeFormatStr = "HH:mm";
				// Step in hours: 1, 2, 4 or 12. Example: a 48 h span gives 4, so the step is 4 h.
				int i = (int)spanIst.TotalHours / 12;
				if (i <= 1) i = 1;
				else if (i <= 2) i = 2;
				else if (i <= 4) i = 4;
				else i = 12;
				val = new DateTime(refLocal.Year, refLocal.Month, refLocal.Day, (refLocal.Hour / i) * i, 0, 0);
				tick = TimeSpan.FromHours(i);
			}
			else if (spanIst < TimeSpan.FromDays(180))
			{
				// Steps of 1, 2, 4, 7 or 14 days, with day groups counted from the first of the
				// month.
				int i = (int)spanIst.TotalDays / 12;
				if (i <= 1) i = 1;
				else if (i <= 2) i = 2;
				else if (i <= 4) i = 4;
				else if (i <= 7) i = 7;
				else i = 14;
				val = new DateTime(refLocal.Year, refLocal.Month, ((refLocal.Day - 1) / i) * i + 1, 0, 0, 0);
				// Weekly and fortnightly first ticks are moved back to the preceding Monday.
				if (i >= 7)
				{
					switch (val.DayOfWeek)
					{
						case DayOfWeek.Tuesday: val -= TimeSpan.FromDays(1); break;
						case DayOfWeek.Wednesday: val -= TimeSpan.FromDays(2); break;
						case DayOfWeek.Thursday: val -= TimeSpan.FromDays(3); break;
						case DayOfWeek.Friday: val -= TimeSpan.FromDays(4); break;
						case DayOfWeek.Saturday: val -= TimeSpan.FromDays(5); break;
						case DayOfWeek.Sunday: val -= TimeSpan.FromDays(6); break;
					}
				}
				tick = TimeSpan.FromDays(i);
			}
			else if (spanIst < TimeSpan.FromDays(365.2425 * 6))
			{
				bRoundToMonth = true;
				// 30.436875 is 365.2425 / 12, the length in days used for one month. Steps are 1,
				// 3 or 6 such months, starting at the first month of the group.
				int i = (int)(spanIst.TotalDays / 30.436875) / 12;
				if (i <= 1) i = 1;
				else if (i <= 3) i = 3;
				else i = 6;

				val = new DateTime(refLocal.Year, ((refLocal.Month - 1) / i) * i + 1, 1, 0, 0, 0);
				tick = TimeSpan.FromDays(i * 30.436875);
			}
			else
			{
				bRoundToYear = true;
				// Step in average years: span/12 rounded up to 1, 2, 5, 10, 25, 50 or 100. The
				// first tick is the start of the year rounded down to a multiple of the step.
				int i = (int)(spanIst.TotalDays / 365.2425) / 12;
				if (i <= 1) i = 1;
				else if (i <= 2) i = 2;
				else if (i <= 5) i = 5;
				else if (i <= 10) i = 10;
				else if (i <= 25) i = 25;
				else if (i <= 50) i = 50;
				else i = 100;

				val = new DateTime((refLocal.Year / i) * i, 1, 1, 0, 0, 0);
				tick = TimeSpan.FromDays(i * 365.2425);
			}

			// Year steps show only the year and month steps show month and year. Spans of a day or
			// more show a date alone for whole-day steps, otherwise hours and minutes with the
			// date prepended. AddDate is cleared whenever the label already holds the date.
			if (bRoundToYear)
			{
				TimeFormatStr = "yyyy";
				AddDate = false;
			}
			else if (bRoundToMonth)
			{
				TimeFormatStr = "MMM yyyy";
				AddDate = false;
			}
			else if (spanIst.TotalDays >= 1)
			{
				if ((tick.Ticks % TimeSpan.TicksPerDay) == 0)
				{
					TimeFormatStr = bTwoDigitYear ? CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.Replace("yyyy", "yy") : "d";
					AddDate = false;
				}
				else
				{
					TimeFormatStr = "HH:mm";
					AddDate = true;
				}
			}
		}

		public string FormatValue(long timestamp, int extraPrecision, bool asDelta, int forcedPrecision)
		{
			// Uses the step's digits plus extraPrecision, or forcedPrecision when it is 0 or more,
			// capped at 6.
			int precision = Math.Min(6, forcedPrecision >= 0 ? forcedPrecision : BasePrecision + extraPrecision);

			if (!asDelta)
			{
				//there are problems with dates outside of DateTime.MinValue and DateTime.MaxValue. e.g. -62135679991238791 (-DateTime.MaxValue.AddMilliseconds(8)) 
				//see http://bugs.mysql.com/33842, http://stackoverflow.com/questions/1103173/how-to-handle-double-datetime-ticks
				if (timestamp < DateTime.MinValue.Ticks || timestamp > DateTime.MaxValue.Ticks)
					return String.Empty;

				// The timestamp is read as local time; ScaleTime.FormatValue converts server times
				// before calling.
				DateTime val = new DateTime(timestamp, DateTimeKind.Local);

				// decide wether to show "short date time + no millisecs" or "short date time + millisecs"
				if (String.IsNullOrEmpty(TimeFormatStr))
				{
					string timeStr = "HH:mm:ss";
					if (precision > 0)
						timeStr += "." + new String('f', precision);
					return val.ToString(timeStr);
				}
				else if (TimeFormatStr.EndsWith("yyyy"))
				{
					// For year or month-year steps, a full date is shown rather than the axis
					// label format.
					return val.ToString(TwoDigitYear ? CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.Replace("yyyy", "yy") : "d");
				}
				else if (TimeFormatStr == "d")
				{
					// "d" is the whole-day format from CalculateTicks; here the time of day is
					// appended to the date.
					return val.ToString(TwoDigitYear ? CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.Replace("yyyy", "yy") : "d") + " " + val.ToString("HH:mm");
				}
				else
				{
					// Append date if the initial step is smaller than 1 day
					string format;

					// check if the current format has a sub-seconds appender
					int substrIdx = TimeFormatStr.IndexOf(".f");
					// Resizes the fraction to the requested precision; for example, "HH:mm:ss.fff"
					// with precision 5 becomes "HH:mm:ss.fffff".
					if (substrIdx >= 0)
					{
						// we must adapt the sub-second appender to the current precision
						format = TimeFormatStr.Substring(0, substrIdx + 1) + new String('f', precision);
					}
					else if (TimeFormatStr.EndsWith("ss"))
					{
						// For labels ending in seconds, a positive forcedPrecision adds that many
						// digits, a negative one adds two, and zero shows whole seconds.
						if (forcedPrecision > 0)
							format = TimeFormatStr + "." + new String('f', precision);
						else if (forcedPrecision < 0)
							format = TimeFormatStr + ".ff";
						else
							format = TimeFormatStr;
					}
					else if (TimeFormatStr.EndsWith("mm"))
					{
						// Minute labels gain seconds, plus a fraction only when forcedPrecision is
						// positive.
						if (forcedPrecision > 0)
							format = TimeFormatStr + ":ss." + new String('f', precision);
						else
							format = TimeFormatStr + ":ss";
					}
					else
						format = TimeFormatStr;

					string timeString = val.ToString(format);
					if (AddDate)
					{
						// check if time is 00:00:00
						if ((val.Ticks % TimeSpan.TicksPerDay) == 0)
							timeString = val.ToString(TwoDigitYear ? CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.Replace("yyyy", "yy") : "d");
						else
							timeString = val.ToString(TwoDigitYear ? CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.Replace("yyyy", "yy") : "d") + " " + timeString;
					}

					return timeString;
				}
			}
			else // Timespan
			{
				bool neg = false;
				if (timestamp < 0)
				{
					neg = true;
					timestamp = -timestamp;
				}
				// n is the tick count of one unit of the last shown digit, e.g. 10,000 ticks at
				// precision 3. A remainder of 89% or more of n is raised by 11% of n, which
				// carries it into the next unit before formatting.
				double n = Math.Pow(10, 7 - precision);
				if ((timestamp % n) / n >= 0.89)
				{
					timestamp += (long)(n * 0.11);
				}
				TimeSpan val = TimeSpan.FromTicks(timestamp);

				string twoDigits = "d2";
				string secondAndMillisecs = "00." + new string('#', precision);
				string result;

				// Under a minute the result is seconds with the chosen digits. Under an hour it is
				// m:ss and under a day h:mm:ss, with optional fraction digits. Longer spans show
				// days and hh:mm:ss without a fraction.
				if (val.TotalSeconds < 60)
					result = val.TotalSeconds.ToString("f" + precision) + " s";
				else if (val.TotalMinutes < 60)
					result = val.Minutes.ToString() + ":" + (val.TotalSeconds - val.Minutes * 60).ToString(secondAndMillisecs, System.Globalization.CultureInfo.InvariantCulture);
				else if (val.TotalHours < 24)
					result = val.Hours.ToString() + ":" + val.Minutes.ToString(twoDigits) + ":" + (val.TotalSeconds - val.Minutes * 60 - val.Hours * 3600).ToString(secondAndMillisecs, System.Globalization.CultureInfo.InvariantCulture);
				else
					result = val.Days.ToString() + " " + val.Hours.ToString(twoDigits) + ":" + val.Minutes.ToString(twoDigits) + ":" + val.Seconds.ToString(twoDigits);

				return neg ? "-" + result : result;
			}
		}

		/// <summary>
		/// Truncates or rounds a timestamp
		/// </summary>
		/// <param name="dt">input timestamp</param>
		/// <returns>output timestamp</returns>
		/// <remarks>
		/// This method takes the results from Calculate
		/// to Decide whether to round down or up the current Time tick value, so as to get smooth transition when scrolling.
		/// </remarks>
		public DateTime Round(DateTime dt)
		{
			// Only month and year steps are snapped, as flagged by the last CalculateTicks call.
			if (bRoundToMonth)
				return RoundToMonth(dt);
			else if (bRoundToYear)
				return RoundToYear(dt);
			return dt;
		}

		#endregion

		#region HelperFunctions

		/// <summary>
		/// Snaps to the nearest month start: day 16 or later goes to the first of the next month,
		/// with December rolling into January of the next year.
		/// </summary>
		private static DateTime RoundToMonth(DateTime dt)
		{
			if (dt.Day > 15)
			{
				if (dt.Month == 12)
				{
					dt = new DateTime(dt.Year + 1, 1, 1);
				}
				else
				{
					dt = new DateTime(dt.Year, dt.Month + 1, 1);
				}
			}
			else
			{
				dt = new DateTime(dt.Year, dt.Month, 1);
			}
			return dt;
		}

		/// <summary>
		/// July to December round up to the next January 1; the other months go back to January 1
		/// of the same year.
		/// </summary>
		private static DateTime RoundToYear(DateTime dt)
		{
			if (dt.Month > 6)
			{
				dt = new DateTime(dt.Year + 1, 1, 1);
			}
			else
			{
				dt = new DateTime(dt.Year, 1, 1);
			}
			return dt;
		}

		#endregion
	}
}
