/*
 * Maps a time window onto a horizontal axis. The window is held as a right-edge reference
 * timestamp in server time plus a requested span. CreateDivisions converts the reference to local
 * time, asks a TimeTickCalculator for a tick step, a first tick and a format, then walks backwards
 * from that tick to place labelled divisions. Drag and both Zoom overloads move or resize the
 * window and clamp it to MinTimestamp and MaxTimestamp; SetReference moves it by whole pixels
 * only. ServerToLocal and LocalToServer pick the first time converter available from the manager,
 * and only the requested span is saved to XML.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using qualelia.View.Utility;
using qualelia.Client;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.HD.Client.Interfaces;

namespace qualelia.View.GraphMan
{
    using XmlHelper = qualelia.View.Utility.XmlHelper;
    using TimeRange = qualelia.Client.Data.TimeRange;
/// <summary>
	/// The time scale class - also holds all the stuff about dates and converting from time
	/// to xposition and back again. Time unit is 1/10 of microsecond
	/// </summary>
	[Serializable()]
	public partial class ScaleTime : Scale, IXScale, ITimeScale
	{
		#region Constants

		/// <summary>
		/// Lower bound in ticks for the left edge of the window; Drag and both Zoom overloads clamp
		/// against it.
		/// </summary>
		protected static long MinTimestamp = new DateTime(1970, 1, 1).Ticks;

		/// <summary>
		/// Upper bound in ticks for the reference, i.e. the right edge; the largest allowed span is
		/// MaxTimestamp minus MinTimestamp.
		/// </summary>
		protected static long MaxTimestamp = new DateTime(2200, 1, 1).Ticks;

		/// <summary>
		/// Smallest span allowed: 100 ticks, i.e. 10 microseconds. The SpanSoll setter and both
		/// Zoom overloads enforce it.
		/// </summary>
		protected static TimeSpan MinimumRange = TimeSpan.FromTicks(100);

		#endregion

		#region Constructors and Cloning

		/// <summary>
		/// Anchors the right edge at the current local time converted to server time. ticksPerPixel
		/// stays 1 until CreateDivisions computes it from the pixel width. The span is stored as
		/// given, without the MinimumRange check that the SpanSoll setter applies.
		/// </summary>
		public ScaleTime(TimeSpan span, GraphManager manager)
		{
            tickCalc = new TimeTickCalculator();
			reference = LocalToServer(manager, DateTime.Now.Ticks);
            lastPos = reference;
            
            spanSoll = spanIst = span;
			ticksPerPixel = 1;
		}

        /// <summary>
        /// Compares requested span, direction and reference; spanIst, lastPos and ticksPerPixel are
        /// not compared.
        /// </summary>
        public override bool Equals(object o)
        {
            var time = o as ScaleTime;
            return time != null && time.spanSoll == spanSoll && time.bReverse == bReverse && time.reference == reference;
        }

        /// <summary>
        /// Like Equals but ignores the reference, so windows of equal length at different times
        /// compare equal.
        /// </summary>
        public override bool IsEqualRange(Scale scale)
        {
            var scaleTime = scale as ScaleTime;
            return scaleTime != null && scaleTime.spanSoll == spanSoll && scaleTime.bReverse == bReverse;		
        }

        public static bool operator== (ScaleTime s1, ScaleTime s2)
        {
            if (ReferenceEquals(s1, s2)) return true;

            // Casting to object keeps these null checks from recursing into this operator.
            if ((object)s1 == null || (object)s2 == null) return false;

            // At this point both are not null and can be used in Equals
            return s1.Equals(s2);
        }
		
        public static bool operator!= (ScaleTime s1, ScaleTime s2)
        {
            return !(s1 == s2);
        }

        public override int GetHashCode()
        {
            // Truncates the 64-bit reference to its low 32 bits; scales equal under Equals share a
            // reference and so hash alike.
            return (int)reference;
        }
		
		#endregion

		#region DrawingMethods

		public override Division[] CreateDivisions(Axis axis, int pixelRange, out int iStart, out double tickPercentage)
		{
			// bReverse is read later by Drag, so the scale takes its direction from the most
			// recent layout.
			this.bReverse = axis.Reverse;
			
			if (pixelRange == 0)
			{
				iStart = 0;
				tickPercentage = 0;
				return Array.Empty<Division>();
			}

			// Integer division rounds spanIst down to a whole number of ticks per pixel, so
			// SetReference can shift by exact pixels. Example: a 10 s span is 100,000,000 ticks;
			// over 300 px that gives 333,333 ticks per pixel and a spanIst of 99,999,900 ticks.
			ticksPerPixel = spanSoll.Ticks / pixelRange;

			spanIst = new TimeSpan(ticksPerPixel * pixelRange);
			// When the span has fewer ticks than there are pixels, ticksPerPixel is 0 and spanIst
			// would be zero, so the requested span is kept instead.
			if (ticksPerPixel == 0)
				spanIst = spanSoll;

			List<Division> divList = new List<Division>();

			// the reference time is stored in server time, so convert it first to local time
			long localRef = ServerToLocal(axis.Manager, this.reference);
			// If the reference time exceeds the DateTime limits return no divisions
			if (localRef > DateTime.MaxValue.Ticks || localRef < DateTime.MinValue.Ticks)
			{
				iStart = 0;
				tickPercentage = 0.0;
				return Array.Empty<Division>();
			}

			DateTime refLocal = new DateTime(localRef);

			TimeAxis tAxis = axis as TimeAxis;
			// Only a TimeAxis can ask for dates or two-digit years; any other axis gets neither.
			tickCalc.CalculateTicks(refLocal, spanIst, tAxis != null && tAxis.ShowDate, tAxis != null && tAxis.TwoDigitYears);

			TimeSpan tick = tickCalc.Tick;
			DateTime val = tickCalc.Val;

			// Share of the span covered by one tick; for example, 1 s ticks over a 12 s span give
			// about 0.083.
			tickPercentage = (double)tick.Ticks / (double)spanIst.Ticks;

			DateTime earliest;
			// The subtraction can fall below DateTime.MinValue and throw; in that case the current
			// time becomes the lower bound of the loop.
			try
			{
				earliest = refLocal - spanIst;
			}
			catch (Exception)
			{
				earliest = DateTime.Now;
			}

			try
			{
				// Index of the first tick, counted in whole steps from tick zero.
				iStart = (int)(val.Ticks / tick.Ticks);

				// Walks backwards one step at a time from the first tick, which is at or before
				// refLocal, until it passes the left edge.
				while (val >= earliest)
				{
					// Month and year steps are fixed day counts, so Round snaps each value back
					// onto a month or year start; other values pass through unchanged.
					val = tickCalc.Round(val);

					// Distance from the right edge in pixels. Example: with pixelRange 300 and
					// spanIst 12 s, a label 3 s before refLocal lands at 75.
					int i = (int)((double)pixelRange * (refLocal - val).Ticks / spanIst.Ticks);

					// Without reversal, time grows to the right, so the pixel is measured from the
					// left edge; a reversed axis uses the distance from the right edge directly.
					int px = bReverse ? i : pixelRange - i;
					string time = val.ToString(tickCalc.TimeFormatStr);

					// Append date if the initial step is smaller than 1 day
					if (tickCalc.AddDate)
						time = val.ToString(tickCalc.TwoDigitYear ? CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.Replace("yyyy", "yy") : "d") + " " + time;

					divList.Add(new Division(px, time));

					val -= tick;
				}
			}
			catch (Exception)
			{
				iStart = 0;
			}

			return divList.ToArray();
		}

		#endregion

		#region ScalePropertyAccess

		/// <summary>
		/// Span requested by callers; CreateDivisions derives spanIst from it.
		/// </summary>
		protected TimeSpan spanSoll;

		public virtual TimeSpan SpanSoll
		{
			get
			{
				return spanSoll;
			}
			set
			{
				spanSoll = spanIst = TimeSpan.FromTicks(Math.Max(MinimumRange.Ticks, value.Ticks)); // do not allow width smaller than the minimum range
			}
		}

		/// <summary>
		/// Right edge of the window in server-time ticks; it is converted to local time only for
		/// labelling.
		/// </summary>
		protected long reference;

		/// <summary>
		/// represents the left side of the time scale
		/// </summary>
		public virtual long XTicks
		{
			get
			{
				return reference - spanIst.Ticks;
			}
		}

		public long YTicks
		{
			get
			{
				return reference;
			}
		}

		/// <summary>
		/// Corresponds to the system time, NOT the actual sample time
		/// </summary>
		public override double Y
		{
			get
			{
				// Integer division by 10 turns 100 ns ticks into whole microseconds before the
				// value becomes a double.
				return (YTicks / 10);
			}
		}
        /// <summary>
        /// Corresponds to the system time, NOT the actual sample time
        /// </summary>
        public override double X
		{
			get
			{
				return (XTicks / 10);
			}
		}

		/// <summary>
		/// Corresponds to the system time, NOT the actual sample time
		/// </summary>
		public TimeRange Range
		{
			get
			{
				return new TimeRange(XTicks, YTicks);
			}
		}

		/// <summary>
		/// Last position given to SetReference, or the reference after a zoom; Drag shifts it by
		/// the same amount as the reference.
		/// </summary>
		protected long lastPos;
		/// <summary>
		/// Set by CreateDivisions; it is 0 when the span has fewer ticks than there are pixels.
		/// </summary>
		protected long ticksPerPixel;
		/// <summary>
		/// spanIst holds the actually displayed time span
		/// </summary>
		protected TimeSpan spanIst;

		protected TimeTickCalculator tickCalc;

		/// <summary>
		/// Moves the reference toward newRef by whole pixels only, drops the remainder and returns
		/// the shift in pixels. Example: ticksPerPixel 1,000, reference 10,000 and newRef 12,500
		/// give a diff of 2,500, a 2 px shift and a reference of 12,000, while lastPos keeps
		/// 12,500.
		/// </summary>
		public virtual int SetReference(long newRef)
		{
			lastPos = newRef;
			long diff = newRef - reference;

			long pixelDiff = ticksPerPixel != 0 ? diff / ticksPerPixel : 0;

			reference += (pixelDiff) * ticksPerPixel;
			return (int)pixelDiff;
		}

		public long Reference
		{
			get { return reference; }
		}

		/// <summary>
		/// Tries converters in this order: the HdGraphManager's own synchronizer, then an
		/// ITimeSynchronizer2 service from the view host keyed by the manager's provider id, then
		/// the view host's synchronizer. With none of these, or with a null manager, the timestamp
		/// is returned as is.
		/// </summary>
		public static long ServerToLocal(GraphManager manager, long timestamp)
		{
			if (manager == null)
				return timestamp;

			if (manager is HdGraphManager hdManager && hdManager.TimeSynchronizer != null)
				return hdManager.TimeSynchronizer.ServerToLocal(timestamp);

			if (manager.ViewHost != null)
			{
				var timesync = manager.ViewHost.GetService(typeof(ITimeSynchronizer2)) as ITimeSynchronizer2;
				if (timesync != null)
					return timesync.SampleToSystem(timestamp, manager.ProviderId);

				if (manager.ViewHost.TimeSynchronizer != null)
					return manager.ViewHost.TimeSynchronizer.SampleToSystem(timestamp);
			}

			return timestamp;
		}

		/// <summary>
		/// Inverse of ServerToLocal, checking the same converters in the same order.
		/// </summary>
		public static long LocalToServer(GraphManager manager, long timestamp)
        {
			if (manager == null)
				return timestamp;

			if (manager is HdGraphManager hdManager && hdManager.TimeSynchronizer != null)
				return hdManager.TimeSynchronizer.LocalToServer(timestamp);

			if (manager.ViewHost != null)
            {
				var timesync = manager.ViewHost.GetService(typeof(ITimeSynchronizer2)) as ITimeSynchronizer2;
				if (timesync != null)
					return timesync.SystemToSample(timestamp, manager.ProviderId);

				if (manager.ViewHost.TimeSynchronizer != null)
					return manager.ViewHost.TimeSynchronizer.SystemToSample(timestamp);
			}

			return timestamp;
        }

		public long LastPosition
		{
			get { return lastPos; }
		}

		public virtual string FormatTime(GraphManager manager, long timestamp, bool asDelta)
		{
			return FormatValue(manager, timestamp, 0.0, 0, asDelta, -1);
		}

		public virtual string FormatValue(GraphManager manager, long timestamp, double scalePos, int extraPrecision, bool asDelta, int forcedPrecision)
		{
			// Absolute times are converted to local time before formatting; deltas are durations
			// and pass through unchanged.
			if (!asDelta)
				timestamp = ServerToLocal(manager, timestamp);
			return tickCalc.FormatValue(timestamp, extraPrecision, asDelta, forcedPrecision);
        }

		public DateTime GetReferenceLocalTime(GraphManager manager)
		{
			return new DateTime(ServerToLocal(manager, reference));
		}

		public void SetReferenceLocalTime(GraphManager manager, DateTime val)
		{
			SetReference(LocalToServer(manager, val.Ticks));
		}
		#endregion

		#region ScalePropertyManipulation

        /// <summary>
        /// Formats a plain number of seconds; a forcedPrecision of 0 or more replaces the
        /// tick-based precision, and precision is capped at 6 digits.
        /// </summary>
        public override string FormatValue(double value, int extraPrecision, int forcedPrecision = -1)
        {
            int precision = Math.Min(6, forcedPrecision >= 0 ? forcedPrecision : tickCalc.BasePrecision + extraPrecision);
            return value.ToString("f" + precision) + " s";
        }

		/// <summary>
		/// Converts a pixel delta into ticks using spanIst and moves the window back by that
		/// amount, so 30 px over 300 px on a 10 s span moves it 1 s earlier. The left edge is
		/// clamped at MinTimestamp and the right edge at MaxTimestamp. Returns false when nothing
		/// moved.
		/// </summary>
		public override bool Drag(int delta, int pixelRange)
		{
			if (bReverse)
				delta = -delta;
			long diff = delta * spanIst.Ticks / pixelRange;

			long left = reference - diff - spanIst.Ticks;
			long right = reference - diff;

			if (left < MinTimestamp)
				diff = reference - (MinTimestamp + spanIst.Ticks);
			else if (right > MaxTimestamp)
				diff = reference - MaxTimestamp;

			reference -= diff;
			lastPos -= diff;
			return diff != 0;
		}

		public override void Zoom(double delta, ZoomPosition position)
		{
			// Each unit of delta changes the requested span by 3%; for example, delta 1 on a 100 s
			// span gives 103 s.
			long diff = (long)(delta * 0.03 * spanSoll.Ticks);

			TimeSpan neu = TimeSpan.FromTicks(spanSoll.Ticks + diff);

			if (neu < MinimumRange)
				neu = MinimumRange;
			else if (neu.Ticks > MaxTimestamp - MinTimestamp)
				neu = TimeSpan.FromTicks(MaxTimestamp - MinTimestamp);

			long newRef;
			// Right keeps the left edge fixed by shifting the reference by the change in span,
			// Center splits the change between both edges, and Left keeps the reference, which is
			// the right edge, fixed.
			switch (position)
			{
				case ZoomPosition.Right: newRef = reference + neu.Ticks - spanSoll.Ticks; break;
				case ZoomPosition.Center: newRef = reference - ((spanSoll.Ticks - neu.Ticks) / 2); break;
				default:
				case ZoomPosition.Left: newRef = reference; break;
			}
			
			// Fits the new window between MinTimestamp and MaxTimestamp; if both limits apply, the
			// MaxTimestamp check runs last and wins.
			if (newRef - neu.Ticks < MinTimestamp)
				newRef = MinTimestamp + neu.Ticks;
			if (newRef > MaxTimestamp)
				newRef = MaxTimestamp;

			spanSoll = neu;
			reference = newRef;
			lastPos = reference;
		}

		/// <summary>
		/// Zooms to the range defined by both ends.
		/// </summary>
		/// <param name="from">Gets the left (start) value of the range to zoom to</param>
		/// <param name="to">Gets the right (end) value of the range to zoom to.</param>
		/// <returns>Scale with the new zoom range.</returns>
		public override Scale Zoom(double from, double to)
		{
			// from and to are fractions of the current window, with 0 at the left and 1 at the
			// right. For example, 0.25 to 0.75 on a 40 s span gives a new span of 20 s.
			TimeSpan neu = TimeSpan.FromTicks((long)Math.Round((to - from) * spanSoll.Ticks));

			//cause integer rounding problems..
			if (neu < MinimumRange)
			{
				// Widens the selection equally on both sides by the missing fraction, so the
				// minimum window stays centred on it.
				double diffSecs = ((double)(MinimumRange.Ticks - neu.Ticks) / (double)spanSoll.Ticks) / 2.0;
				neu = MinimumRange;
				from -= diffSecs;
				to += diffSecs;
			}
			else if (neu.Ticks > MaxTimestamp - MinTimestamp)
				neu = TimeSpan.FromTicks(MaxTimestamp - MinTimestamp);

			// Already at the minimum span, so the scale is left unchanged unless the selection is
			// exactly one full window wide.
			if (neu == spanSoll && neu == MinimumRange && Math.Abs(to - from) != 1)
				return this;

			// The new right edge sits at the 'to' fraction, measured from the current left edge
			// using spanIst.
			long newRef = XTicks + (long)(to * spanIst.Ticks);

			if (newRef - neu.Ticks < MinTimestamp)
				newRef = MinTimestamp + neu.Ticks;
			if (newRef > MaxTimestamp)
				newRef = MaxTimestamp;

			spanSoll = neu;
			reference = newRef;
			lastPos = reference;

			return this;
		}

		/// <summary>
		/// Copies span, reference, direction and lastPos; because no manager is passed, the
		/// constructor's current-time reference is overwritten right away. ticksPerPixel and
		/// spanIst restart until CreateDivisions runs.
		/// </summary>
		public override Scale Clone()
		{
			ScaleTime toReturn = new ScaleTime(spanSoll, null);
			toReturn.reference = reference;
			toReturn.bReverse = this.bReverse;
			toReturn.lastPos = lastPos;
			return toReturn;
		}

		#endregion

		#region load & save

		public override void SaveToXml(XmlWriter xmlOut)
		{
			// Only the requested span is stored, so a loaded scale starts at the current time,
			// like a newly built one.
			XmlHelper.AddElement(xmlOut, "Timespan", spanSoll.Ticks);
		}

		public static ScaleTime LoadFromXml(XmlNode axisNode, GraphManager manager)
		{
			TimeSpan span = TimeSpan.FromTicks(XmlHelper.LoadElementInt64(axisNode, "Timespan"));
			return new ScaleTime(span, manager);
		}

		#endregion
    }
}
