/*
 * Wraps HD iterators as graph channel sources for length channels, text channels and event
 * channels. Each class holds one iterator, which stays null until Update sets it. Until then,
 * metadata reads as empty strings and value reads give a NaN, long.MinValue or null result. Value
 * reads seek that iterator with GotoX and then read its current sample, so every read moves the
 * shared position. Read builds a new iterator object over the same underlying HD iterator, so
 * building or using it also moves the position that the direct reads rely on.
 */
namespace qualelia.View.GraphMan
{
	using TimeRange = qualelia.Client.Data.TimeRange;
	using System;

	using HD.Client.Interfaces;
	using HD.Common;
	using qualelia.Client.Data;
	using qualelia.Logging;

	#region General

	/// <summary>
	/// The channel type sets two things: Read makes a digital (step) iterator for hdMATH_FTEXT, and
	/// GetInterpolatedDouble returns plain step values for hdDIGITAL.
	/// </summary>
	internal class HdLengthChannelData : IHdChannelData, IChannelData, IInterpolatedChannelData, IChannelDataWithUnit
	{
		private readonly HdChannelType type;
		/// <summary>
		/// The same object is passed to the iterators made by Read, so they and this class share
		/// one position.
		/// </summary>
		private IHdLengthIterator iterator;

		#region Constructor, properties

		public HdLengthChannelData(HdChannelType type)
		{
			iterator = null;
			this.type = type;
			// A factor of 1 and an offset of 0 leave values unchanged until a caller sets a unit
			// conversion.
			UnitFactor = 1.0;
			UnitOffset = 0.0;
		}

		public IHdIterator HdIterator => iterator;

		public IHdLengthIterator HdLengthIterator => iterator;

		public void Update(IHdLengthIterator iterator)
		{
			this.iterator = iterator;
		}

		#endregion

		#region Timebase, Lengthbase etc

		public int Lengthbase => iterator?.Lengthbase ?? 100;

		public int GetLengthbaseMin(long start, long stop)
		{
			int result = iterator?.GetLengthbaseMin(start, stop) ?? -1;
			// An int.MaxValue from the iterator is reported as -1, the same result as having no
			// iterator.
			if (result == int.MaxValue)
				result = -1;
			return result;
		}

		#endregion

		#region Metadata

		public string Name
		{
			get
			{
				if (iterator?.Details != null)
					return iterator.Details.Name;
				return string.Empty;
			}
		}

		public string Comment1
		{
			get
			{
				if (iterator?.Details != null)
					return iterator.Details.Comment1;
				return string.Empty;
			}
		}

		public string Comment2
		{
			get
			{
				if (iterator?.Details != null)
					return iterator.Details.Comment2;
				return string.Empty;
			}
		}

		public string Unit
		{
			get
			{
				if (iterator?.Details != null)
					return iterator.Details.Unit;
				return string.Empty;
			}
		}

		public double UnitFactor { get; set; }

		public double UnitOffset { get; set; }

		#endregion

		#region IChannelData Members

		/// <summary>
		/// The fallback is 100 ms, which is 1,000,000 ticks. A timebase from the iterator is
		/// narrowed to int here, while TimebaseL keeps the full long.
		/// </summary>
		public int Timebase => (int)((iterator == null) ? TimeSpan.FromMilliseconds(100).Ticks : iterator.Timebase);

		public long TimebaseL => (iterator != null) ? iterator.Timebase : TimeSpan.FromMilliseconds(100).Ticks;

		public TimeRange AvailableTimeRange
		{
			get
			{
				if (iterator != null)
					return new TimeRange(iterator.XStart, iterator.XStop);
				return new TimeRange(0, 0);
			}
		}

		public float GetFloat(long timestamp)
		{
			// Timestamps outside XStart..XStop give NaN rather than the nearest sample.
			if ((iterator == null) || (timestamp < iterator.XStart) || (timestamp > iterator.XStop))
				return float.NaN;

			iterator.GotoX(timestamp);

			return (float)(UnitFactor * iterator.Y.FloatValue + UnitOffset);
		}

		public double GetDouble(long timestamp)
		{
			if ((iterator == null) || (timestamp < iterator.XStart) || (timestamp > iterator.XStop))
				return double.NaN;

			iterator.GotoX(timestamp);

			return UnitFactor * iterator.Y.DoubleValue + UnitOffset;
		}

		public long GetLong(long timestamp)
		{
			if ((iterator == null) || (timestamp < iterator.XStart) || (timestamp > iterator.XStop))
				return long.MinValue;

			iterator.GotoX(timestamp);
			// With identity scaling, the raw long is returned so that it does not pass through
			// double, which cannot hold every value above 2^53 exactly.
			if ((UnitFactor == 1.0) && (UnitOffset == 0.0))
				return iterator.Y.LongValue;
			else
				return (long)(UnitFactor * iterator.Y.LongValue + UnitOffset);
		}

		/// <summary>
		/// The caller's range is trimmed in place to the available data, so the caller learns the
		/// range actually served. An empty overlap gives null.
		/// </summary>
		public IChannelDataIterator Read(ref TimeRange requestedRange)
		{
			requestedRange.Intersect(AvailableTimeRange);
			if (requestedRange.IsEmpty)
				return null;

			IChannelDataIterator iterator;
			if (type == HdChannelType.hdMATH_FTEXT)
			{
				// No unit scaling is passed on for this type, so its values stay raw.
				iterator = new HdLengthDigitalIterator(this.iterator, requestedRange);
			}
			else
			{
				iterator = new HdLengthAnalogIterator(this.iterator, requestedRange)
				{
					UnitFactor = UnitFactor, UnitOffset = UnitOffset
				};
			}

			return iterator;
		}

		/// <summary>
		/// Linear interpolation between the sample at or before the timestamp and the one after it.
		/// Example: (10, 2) and (20, 6) at timestamp 15 give 2 + 4·5/10 = 4, which is then scaled.
		/// Unlike GetDouble, there is no XStart..XStop check.
		/// </summary>
		public double GetInterpolatedDouble(long timestamp)
		{
			if (iterator == null)
				return double.NaN;

			// Digital channels keep their step value and the range check that GetDouble applies.
			if (type == HdChannelType.hdDIGITAL)
				return GetDouble(timestamp);

			iterator.GotoX(timestamp);
			if (!iterator.Y.Valid)
				return double.NaN;

			if (iterator.X == timestamp)  // the iterator contains a point exactly at the requested time stamp
				return UnitFactor * iterator.Y.DoubleValue + UnitOffset;

			long x1 = iterator.X;
			double y1 = iterator.Y.DoubleValue;
			if (x1 > timestamp)  // requested time stamp is before all samples of the iterator
				return double.NaN;

			// This leaves the iterator one sample further on, but later reads seek again with
			// GotoX before using it.
			iterator.Next();
			if (!iterator.Y.Valid)
				return double.NaN;

			long x2 = iterator.X;
			double y2 = iterator.Y.DoubleValue;
			if (x2 < timestamp) // requested time stamp is after all samples of the iterator
				return UnitFactor * y1 + UnitOffset; // use the value of the last sample

			if (x2 == x1) // 2 samples at the same time, don't divide by zero
				return UnitFactor * y1 + UnitOffset;

			double value = y1 + ((y2 - y1) * (timestamp - x1) / (x2 - x1));

			return UnitFactor * value + UnitOffset;
		}

		#endregion
	}

	/// <summary>
	/// A text channel with no units, no time range and no value scaling.
	/// </summary>
	internal class HdTextChannelData : IHdChannelData, ITextChannelData
	{
		#region Private members

		private IHdIterator iterator;

		#endregion

		#region Constructor, properties

		public HdTextChannelData()
		{
			iterator = null;
		}

		public IHdIterator HdIterator => iterator;

		public void Update(IHdIterator newIterator)
		{
			iterator = newIterator;
		}

		#endregion

		#region Metadata

		public string Name
		{
			get
			{
				if (iterator?.Details != null)
					return iterator.Details.Name;
				return string.Empty;
			}
		}

		public string Comment1
		{
			get
			{
				if (iterator?.Details != null)
					return iterator.Details.Comment1;
				return string.Empty;
			}
		}

		public string Comment2
		{
			get
			{
				if (iterator?.Details != null)
					return iterator.Details.Comment2;
				return string.Empty;
			}
		}

		#endregion

		#region ITextChannelData Members

		/// <summary>
		/// The requested range is used as given, without intersecting it with the data. The result
		/// is null when there is no iterator.
		/// </summary>
		public ITextChannelDataIterator Read(TimeRange requestedRange)
		{
			HdTextIterator temp = null;
			if (iterator != null)
				temp = new HdTextIterator(iterator, requestedRange);
			return temp;
		}

		public string GetValue(long timestamp)
		{
			if (iterator == null)
				return null;

			iterator.GotoX(timestamp);
			// There is no range check, so a timestamp outside the data returns whatever sample
			// GotoX lands on.
			return iterator.Y.StringValue;
		}

		#endregion
	}

	/// <summary>
	/// The numeric reads all return the second out value of GetFieldValue for fieldId, converted to
	/// the requested type.
	/// </summary>
	internal class HdEventChannelData : IHdChannelData, ITextChannelData, INonEquidistantChannelData, IChannelData
	{
		#region Private members

		private IHdEventIterator iterator;
		private readonly string fieldId;

		#endregion

		#region Constructor, properties

		public HdEventChannelData(string fieldId)
		{
			iterator = null;
			this.fieldId = fieldId;
		}

		public IHdIterator HdIterator => iterator;

		/// <summary>
		/// With an iterator, the timebase is fixed at 10000 ticks, which is 1 ms.
		/// </summary>
		public int Timebase => (int)((iterator == null) ? TimeSpan.FromMilliseconds(100).Ticks : 10000);

		public long TimebaseL => (iterator != null) ? 10000 : TimeSpan.FromMilliseconds(100).Ticks;

		public TimeRange AvailableTimeRange
		{
			get
			{
				if (iterator != null)
					return new TimeRange(iterator.XStart, iterator.XStop);
				return new TimeRange(0, 0);
			}
		}

		#endregion

		#region IChannelData

		public float GetFloat(long timestamp)
		{
			// Only the lower bound is checked, so timestamps after XStop still seek and return a
			// value.
			if ((iterator == null) || (timestamp < iterator.XStart))
				return float.NaN;

			iterator.GotoX(timestamp);

			iterator.GetFieldValue(fieldId, out _, out var time, out _);

			return time;
		}

		public double GetDouble(long timestamp)
		{
			if ((iterator == null) || (timestamp < iterator.XStart))
				return double.NaN;

			iterator.GotoX(timestamp);

			iterator.GetFieldValue(fieldId, out _, out var time, out _);
			return time;
		}

		public long GetLong(long timestamp)
		{
			if ((iterator == null) || (timestamp < iterator.XStart))
				return long.MinValue;

			iterator.GotoX(timestamp);

			iterator.GetFieldValue(fieldId, out _, out var time, out _);
			return (long)(time);
		}

		/// <summary>
		/// A null result means the requested range and the available range do not overlap.
		/// </summary>
		public IChannelDataIterator Read(ref TimeRange requestedRange)
		{
			IChannelDataIterator temp = null;
			requestedRange.Intersect(AvailableTimeRange);
			if (!requestedRange.IsEmpty)
				temp = new HdEventIterator(iterator, requestedRange, fieldId);
			return temp;
		}
		#endregion

		#region ITextChannelData implementation
		public string GetValue(long timestamp)
		{
			if (iterator == null)
				return null;

			iterator.GotoX(timestamp);
			iterator.GetFieldValue(fieldId, out var text, out _, out _);
			return text;
		}

		/// <summary>
		/// Unlike the IChannelData Read, this does not intersect the range. Any exception thrown
		/// while building the iterator is logged and turned into a null result.
		/// </summary>
		ITextChannelDataIterator ITextChannelData.Read(TimeRange requestedRange)
		{
			try
			{
				if (iterator != null)
					return new HdEventIterator(iterator, requestedRange, fieldId);
				return null;
			}
			catch (Exception ex)
			{
				garroVik.Log(ex);
				return null;
			}
		}
		#endregion

		/// <summary>
		/// Update must already have supplied an iterator. AdvanceX moves the shared position
		/// forward to the timestamp, and the result says whether that reaches the end of the
		/// buffer.
		/// </summary>
		public bool IsUpdated(long timestamp)
		{
			iterator.AdvanceX(timestamp);
			return iterator.IsEob();
		}

		#region Metadata

		public string Name
		{
			get
			{
				if (iterator?.Details != null)
					return iterator.Details.Name;
				return string.Empty;
			}
		}

		public string Comment1
		{
			get
			{
				if (iterator?.Details != null)
					return iterator.Details.Comment1;
				return string.Empty;
			}
		}

		public string Comment2
		{
			get
			{
				if (iterator?.Details != null)
					return iterator.Details.Comment2;
				return string.Empty;
			}
		}

		#endregion

		/// <summary>
		/// Swapping the iterator affects only iterators that Read creates afterwards. Those already
		/// returned keep the old one.
		/// </summary>
		public void Update(IHdEventIterator newIterator)
		{
			iterator = newIterator;
		}
	}

	#endregion
}
