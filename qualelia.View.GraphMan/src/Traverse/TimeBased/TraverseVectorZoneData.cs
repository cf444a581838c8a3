/*
 * Stores and reads the series of one traverse zone. TraverseVectorZoneTime wraps a
 * TraverseVectorZoneDataTime that keeps time-ordered points in raw units in a ring buffer created
 * for 5000 points. Reads return UnitFactor*y+UnitOffset, and the zone's Data getter copies those
 * two settings from the value channel first. Read clips a requested range and returns an iterator.
 * The iterator uses FindIndex to reach the last point at or before a time, and it can yield one
 * extra point at VirtualEndTime after the last stored point.
 */
using qualelia.Client.Data;
using System;
using System.Linq;

namespace qualelia.View.GraphMan.Traverse.TimeBased
{
	using TimeRange = qualelia.Client.Data.TimeRange;
	struct XYData
	{
		public XYData(long x, double y)
		{
			X = x;
			Y = y;
		}
		public long X;
		public double Y;

		public override string ToString()
		{
			// X is read as DateTime ticks; the DateTime constructor throws for ticks outside its
			// range, and the raw number is printed instead.
			try
			{
				DateTime dt = new DateTime(X);
				return string.Format("X={0} Y={1}", dt.ToString("HH:mm:ss.ffffff"), Y);
			}
			catch (Exception)
			{
				return string.Format("X={0} Y={1}", X, Y);
			}
		}
	}
	internal class TraverseVectorZoneDataTime : IChannelData, IChannelDataWithUnit
	{
		public TraverseVectorZoneDataTime(long timebase)
		{
			this.timebase = timebase;
			this.data = new SimpleRingBuffer<XYData>(5000);
		}
		public double UnitFactor { get; set; }
		public double UnitOffset { get; set; }

		/// <summary>
		/// A point older than the last one is rejected with long.MaxValue, while equal times are
		/// accepted. Otherwise the previous last X is returned, because the span from it onward
		/// changed, or x itself for the first point.
		/// </summary>
		public long AddData(long x, double y)
		{
			if (data.Count > 0 && x < data[data.Count - 1].X)
				return long.MaxValue; // invalid call? ignore
			data.Add(new XYData(x, y));
			if (data.Count > 1)
				return data[data.Count - 2].X;
			return x;
		}

		public int Timebase => (int)timebase;
		public long TimebaseL => timebase;
		public TimeRange AvailableTimeRange
		{
			get
			{
				// The end is never earlier than VirtualEndTime. A single point spans one timebase:
				// a point at 5000 with timebase 10000 gives 5000–15000. An empty buffer gives a
				// default TimeRange.
				if (data.Count > 1)
					return new TimeRange(data[0].X, Math.Max(VirtualEndTime, data[data.Count - 1].X));
				else if (data.Count == 1)
					return new TimeRange(data[0].X, Math.Max(VirtualEndTime, data[0].X + timebase));
				return new TimeRange();

			}
		}
		public long VirtualEndTime { get; set; }
		/// <summary>
		/// Returns the value of the last point at or before timestamp, held like a step, or NaN
		/// outside the available range.
		/// </summary>
		public double GetDouble(long timestamp)
		{
			int index = FindIndex(timestamp);

			if (index < 0)
				return double.NaN;
			return UnitFactor * data[index].Y + UnitOffset;
		}
		public float GetFloat(long timestamp)
		{
			return (float)GetDouble(timestamp);
		}
		public long GetLong(long timestamp)
		{
			double val = GetDouble(timestamp);
			if (!double.IsNaN(val))
				return (long)val;
			return 0;
		}

		/// <summary>
		/// Returns -1 before the range and -2 after it; otherwise it returns the index of the last
		/// point with X at or before timestamp. The start is guessed by linear interpolation, then
		/// walked. For points 0, 10, 20, 30 and timestamp 25, Floor(25/30*3) = 2; X=20 fits, so the
		/// walk stops at 30 and returns 2. A time between the last point and VirtualEndTime returns
		/// the last index.
		/// </summary>
		internal int FindIndex(long timestamp)
		{
			TimeRange range = AvailableTimeRange;
			if (timestamp < range.Begin)
				return -1;
			else if (timestamp > range.End)
				return -2;

			int foundIndex = Math.Max(0, Math.Min(data.Count - 1, (int)Math.Floor((double)(timestamp - range.Begin) / (range.End - range.Begin) * (data.Count - 1))));
			XYData foundData = data[foundIndex];
			if (foundData.X == timestamp)
				return foundIndex;

			if (foundData.X > timestamp)
			{
				for (; foundIndex > 0 && data[foundIndex].X > timestamp; --foundIndex)
					;
				return foundIndex;
			}
			else
			{
				for (; foundIndex < data.Count && data[foundIndex].X <= timestamp; ++foundIndex)
					;
				return foundIndex - 1;
			}
		}

		internal SimpleRingBuffer<XYData> Data => data;

		/// <summary>
		/// The caller's range is narrowed to what is available; null means no overlap.
		/// </summary>
		public IChannelDataIterator Read(ref TimeRange requestedRange)
		{
			requestedRange.Intersect(AvailableTimeRange);
			if (requestedRange.IsEmpty)
				return null;
			return new TraverseVectorZoneDataIterator(this, requestedRange);
		}
		public TraverseVectorZoneDataTime Clone()
		{
			return new TraverseVectorZoneDataTime(this);
		}
		protected TraverseVectorZoneDataTime(TraverseVectorZoneDataTime src)
		{
			timebase = src.timebase;
			data = src.Data.Clone();
			VirtualEndTime = src.VirtualEndTime;
			UnitFactor = src.UnitFactor;
			UnitOffset = src.UnitOffset;
		}

		private readonly SimpleRingBuffer<XYData> data;
		private readonly long timebase;
	}
	internal class TraverseVectorZoneDataIterator : IChannelDataIterator
	{
		public TraverseVectorZoneDataIterator(TraverseVectorZoneDataTime zoneDataTime, TimeRange requestedRange)
		{
			this.zoneDataTime = zoneDataTime;
			this.requestedRange = requestedRange;
			GotoX(requestedRange.Begin);
		}
		public long Timebase => zoneDataTime.TimebaseL;
		public long CurrentX => curData.X;
		public bool CurrentBool => CurrentDouble > 0.5;
		public float CurrentValue => (float)CurrentDouble;
		public float CurrentFloat => (float)CurrentDouble;
		public double CurrentDouble
		{
			get
			{
				double temp = curData.Y;
				return zoneDataTime.UnitFactor * temp + zoneDataTime.UnitOffset;
			}
		}
		public long CurrentLong => (long)CurrentDouble;
		/// <summary>
		/// Lands on the last point at or before x. Before the first point it lands on the first
		/// point, and past the range on the last point. An empty buffer gives end of block with a
		/// NaN value.
		/// </summary>
		public void GotoX(long x)
		{
			bEob = false;
			bInVirtualPoint = false;
			index = zoneDataTime.FindIndex(x);
			if (index < 0)
			{
				if (zoneDataTime.Data.Count == 0)
				{
					curData = new XYData(x, double.NaN);
					bEob = true;
					return;
				}
				if (index == -2)
				{
					curData = zoneDataTime.Data[zoneDataTime.Data.Count - 1];
					index = zoneDataTime.Data.Count - 1; // will need to do a NextX to get virtual
					return;
				}

				curData = zoneDataTime.Data[0];
				index = 0;
				return;
			}
			curData = zoneDataTime.Data[index];
		}
		public bool IsEob() { return bEob; }
		public void Next() { NextPoint(); }
		/// <summary>
		/// After the last stored point, a zone with VirtualEndTime above 0 yields one more point
		/// that repeats the last value at VirtualEndTime, provided the current X is still before
		/// the requested end. After that, the iterator reports end of block with X one timebase
		/// past the range end and a NaN value.
		/// </summary>
		public void NextPoint()
		{
			++index;
			if (index < zoneDataTime.Data.Count)
			{
				bEob = curData.X > requestedRange.End;
				curData = zoneDataTime.Data[index];
			}
			else
			{
				if (!bInVirtualPoint &&
					zoneDataTime.VirtualEndTime > 0 && curData.X < requestedRange.End)
				{
					bInVirtualPoint = true;
					curData.X = zoneDataTime.VirtualEndTime;
					return;
				}

				bEob = true;
				curData = new XYData(requestedRange.End + Timebase, double.NaN);
			}
		}
		public void NextX(long x) { GotoX(x); }

		private readonly TraverseVectorZoneDataTime zoneDataTime;
		private readonly TimeRange requestedRange;
		private int index;
		private XYData curData;
		private bool bEob;
		private bool bInVirtualPoint;
	}
	internal class TraverseVectorZoneTime : IChannelInfo2, IChannel
	{
		public TraverseVectorZoneTime(ITraverseVectorChannelRef parent, int zoneIndex, IChannelInfo2 valueChannel)
		{
			this.parent = parent;
			ZoneIndex = zoneIndex;
			this.valueChannel = valueChannel;
			// Falls back to a timebase of 10000 when the value channel has none.
			data = new TraverseVectorZoneDataTime(valueChannel?.Channel?.TimebaseL ?? 10000);
		}

		public int ProviderId => parent.ProviderId;
		public string Id => string.Format("{0}[{1}]", parent.Id, ZoneIndex);
		public IChannel Channel => this;
		public bool Valid { get => parent.Valid; set { } }
		/// <summary>
		/// Unit settings are refreshed on every access so reads follow the value channel,
		/// defaulting to factor 1 and offset 0.
		/// </summary>
		public IChannelData Data
		{
			get
			{
				IChannelDataWithUnit cdata = valueChannel?.Data as IChannelDataWithUnit;
				data.UnitFactor = cdata?.UnitFactor ?? 1.0;
				data.UnitOffset = cdata?.UnitOffset ?? 0;
				return data;
			}
		}
		public IChannelData CloneData()
		{
			return data.Clone();
		}
		internal TraverseVectorZoneDataTime ZoneData => data;

		public string IdString => Id;

		public string Name
		{
			get
			{
				if (parent != null)
					return parent.Config.Name;
				return string.Empty;
			}
		}

		public string Unit
		{
			get
			{
				return valueChannel?.Channel?.Unit ?? string.Empty;
			}
		}

		public bool Digital => false;
		public bool IsText => false;
		public int ImageIndex => 112;
		public int Timebase => data.Timebase;
		public long TimebaseL => data.TimebaseL;
		public string Comment1 => valueChannel?.Channel?.Comment1 ?? string.Empty;
		public string Comment2 => valueChannel?.Channel?.Comment2 ?? string.Empty;
		public int DataType => 3;

		public long AddData(long x, double y)
		{
			return data.AddData(x, y);
		}
		/// <summary>
		/// Only the points are dropped; unit settings and VirtualEndTime are kept.
		/// </summary>
		public void Clear()
		{
			data.Data.Reset();
		}

		public int ZoneIndex { get; }
		/// <summary>
		/// Bounds are set by ApplyConfiguration and searched by GetZoneIndex.
		/// </summary>
		public double ZoneStart;
		public double ZoneMiddle;
		public double ZoneEnd;

		private readonly ITraverseVectorChannelRef parent;
		private readonly TraverseVectorZoneDataTime data;
		private readonly IChannelInfo2 valueChannel;
	}
}
