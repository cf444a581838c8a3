namespace qualelia.View.GraphMan
{
	using TimeRange = qualelia.Client.Data.TimeRange;
	using System.Windows.Forms;

	using qualelia.Client.Data;
	using qualelia.HD.Client.Interfaces;
	using qualelia.HD.Common;

#if false // repeated in IHdChannelRef.cs (the public copy is built)
	#region IHdChannelData

	internal interface IHdChannelData
	{
		#region Properties

		IHdIterator HdIterator { get;}
		#endregion
	}
	#endregion
#endif

	#region HdTimeIterator

	/// <summary>
	/// Base iterator over a time-based source. A point can be "virtual" (xVirtual &gt;= 0), which
	/// inserts an extra vertex so that values are drawn as steps.
	/// </summary>
	abstract class HdTimeIterator : IChannelDataIteratorMinMax, IChannelDataIterator
	{
		#region members

		protected IHdTimeIterator it;
		protected long xVirtual;
		protected IHdChannelValue yVirtual;
		readonly long xStop;

		#endregion

		#region Constructor

		/// <summary>
		/// The order matters: the end is located first to fix xStop one sample beyond the range,
		/// then the iterator is moved back to the start.
		/// </summary>
		protected HdTimeIterator(IHdTimeIterator hdIterator, TimeRange reqRange)
		{
			it = hdIterator;
			it.GotoX(reqRange.End);			// search end
			it.NextY();						// one point too far
			xStop = it.X;						// don't iterate more than until this value

			xVirtual = -1;
			it.GotoX(reqRange.Begin);
		}

		#endregion

		#region Properties

		public long Timebase => it.Timebase;

		/// <summary>
		/// A negative xVirtual means no virtual point is pending, and the values come from the live
		/// iterator.
		/// </summary>
		public long CurrentX => (xVirtual < 0) ? it.X : xVirtual;

		public bool CurrentBool => (xVirtual < 0) ? it.Y.BoolValue : yVirtual.BoolValue;

		public float CurrentValue => CurrentFloat;

		public virtual float CurrentFloat => (xVirtual < 0) ? it.Y.FloatValue : yVirtual.FloatValue;

		public virtual double CurrentDouble => (xVirtual < 0) ? it.Y.DoubleValue : yVirtual.DoubleValue;

		public virtual long CurrentLong => (xVirtual < 0) ? it.Y.LongValue : yVirtual.LongValue;

		#endregion

		#region hd stuff
		public virtual void GetMinMax(TimeRange t, out double min, out double max)
		{
			it.GetValueRange(t.Begin, t.End, out min, out max);
		}
		#endregion

		public abstract void NextPoint();

		#region IDataIterator members

		public void GotoX(long x)
		{
			xVirtual = -1;
			it.GotoX(x);
		}

		/// <summary>
		/// AdvanceX only works forward; on any failure, such as a backward target, a full GotoX
		/// seek is done instead.
		/// </summary>
		public void NextX(long x)
		{
			xVirtual = -1;
			try
			{
				it.AdvanceX(x);
			}
			catch
			{
				it.GotoX(x);
			}
		}

		/// <summary>
		/// A pending virtual point is consumed first, so the underlying iterator does not advance
		/// on that call.
		/// </summary>
		public void Next()
		{
			if (xVirtual >= 0)
			{
				xVirtual = -1;
				return;
			}

			it.Next();
		}

		public bool IsEob()
		{
			// Iteration stops past xStop even when a virtual point is still pending.
			return (it.X > xStop) || (it.IsEob() && xVirtual < 0);
		}
		#endregion
	}

	class HdTimeAnalogIterator : HdTimeIterator, IChannelDataWithUnit
	{
		public HdTimeAnalogIterator(IHdTimeIterator hdIterator, TimeRange reqRange)
			: base(hdIterator, reqRange)
		{
			UnitFactor = 1.0;
			UnitOffset = 0.0;
		}

		public double UnitFactor { get; set; }

		public double UnitOffset { get; set; }

		#region Properties

		public override float CurrentFloat => (float)(UnitFactor * base.CurrentFloat + UnitOffset);

		public override double CurrentDouble => (UnitFactor * base.CurrentDouble + UnitOffset);

		public override long CurrentLong
		{
			get
			{
				long value = base.CurrentLong;
				if ((UnitFactor ==  1.0) && (UnitOffset == 0.0))
					return value;
				else
					return (long)(UnitFactor * value + UnitOffset);
			}
		}
		#endregion

		#region hd stuff

		public override void GetMinMax(TimeRange t, out double min, out double max)
		{
			base.GetMinMax(t, out min, out max);
			min = UnitFactor * min + UnitOffset;
			max = UnitFactor * max + UnitOffset;
		}

		#endregion

		#region IDataIterator members

		/// <summary>
		/// Inserts a virtual point that carries the old value to just before the next sample.
		/// Example: a sample at X=50 with a gap of 5 gives a virtual X of 45.
		/// </summary>
		public override void NextPoint()
		{
			if (xVirtual >= 0)
			{
				xVirtual = -1;
				return;
			}

			yVirtual = it.Y.Clone();
			long nextTime = it.NextY();
			// When there is no valid gap, the virtual point sits at the next sample's X, or at the
			// last X when the buffer ends or the value is invalid.
			if ((nextTime >= 0) && it.Y.Valid)
				xVirtual = it.X - nextTime;
			else if (it.IsEob() || !it.Y.Valid)
				xVirtual = it.X;
		}
		#endregion
	}

	class HdTimeDigitalIterator : HdTimeIterator
	{
		public HdTimeDigitalIterator(IHdTimeIterator hdIterator, TimeRange reqRange)
			: base(hdIterator, reqRange)
		{
		}

		#region IDataIterator members

		/// <summary>
		/// Step output: the old value is repeated at the next sample's X, so the line jumps
		/// vertically there.
		/// </summary>
		public override void NextPoint()
		{
			if (xVirtual >= 0)
			{
				xVirtual = -1;
				return;
			}

			yVirtual = it.Y.Clone();
			it.NextY();
			xVirtual = it.X;
		}
		#endregion
	}

	#endregion

	#region HdLengthIterator
	/// <summary>
	/// Length-based counterpart of HdTimeIterator. Virtual points also carry a length in lVirtual,
	/// which CurrentLong returns.
	/// </summary>
	abstract class HdLengthIterator : IChannelDataIteratorMinMax, IChannelDataIterator
	{
		#region members
		protected IHdLengthIterator it;
		protected long xVirtual;
		protected long lVirtual;
		protected IHdChannelValue yVirtual;
		readonly long xStop;

		#endregion

		#region Constructor

		protected HdLengthIterator(IHdLengthIterator hdIterator, TimeRange reqRange)
		{
			it = hdIterator;
			it.GotoX(reqRange.End);			// search end
			it.NextY(out _, out _);			// one point too far
			xStop = it.X;						// don't iterate more than until this value

			xVirtual = -1;
			it.GotoX(reqRange.Begin);
		}

		#endregion

		#region Properties

		public long Timebase => it.Timebase;

		public long Lengthbase => it.Lengthbase;

		public long CurrentX => (xVirtual < 0) ? it.X : xVirtual;

		/// <summary>
		/// CurrentLong is the length position; the sample value as a long comes from CurrentInt64.
		/// </summary>
		public virtual long CurrentLong => (xVirtual < 0) ? it.L : lVirtual;

		public bool CurrentBool => (xVirtual < 0) ? it.Y.BoolValue : yVirtual.BoolValue;

		public virtual float CurrentValue => CurrentFloat;

		public virtual float CurrentFloat => (xVirtual < 0) ? it.Y.FloatValue : yVirtual.FloatValue;

		public virtual double CurrentDouble => (xVirtual < 0) ? it.Y.DoubleValue : yVirtual.DoubleValue;

		public virtual long CurrentInt64 => (xVirtual < 0) ? it.Y.LongValue : yVirtual.LongValue;

		#endregion

		#region hd stuff
		public virtual void GetMinMax(TimeRange t, out double min, out double max)
		{
			it.GetValueRangeX(t.Begin, t.End, out min, out max);
		}
		#endregion

		public abstract void NextPoint();

		#region IDataIterator members

		public void GotoX(long x)
		{
			xVirtual = -1;
			it.GotoX(x);
		}

		public void NextX(long x)
		{
			xVirtual = -1;
			try
			{
				it.AdvanceX(x);
			}
			catch
			{
				it.GotoX(x);
			}
		}

		public void Next()
		{
			if (xVirtual >= 0)
			{
				xVirtual = -1;
				return;
			}

			it.Next();
		}

		public bool IsEob()
		{
			// Unlike the time variant, a pending virtual point is always delivered before the end
			// is reported.
			return ((xVirtual < 0) && ((it.X > xStop) || it.IsEob()));
		}
		#endregion
	}

	class HdLengthAnalogIterator : HdLengthIterator, IChannelDataWithUnit
	{
		public HdLengthAnalogIterator(IHdLengthIterator hdIterator, TimeRange reqRange)
			: base(hdIterator, reqRange)
		{
			UnitFactor = 1.0;
			UnitOffset = 0.0;
		}

		public double UnitFactor { get; set; }

		public double UnitOffset { get; set; }

		#region Properties

		public override float CurrentValue => CurrentFloat;

		public override float CurrentFloat => (float)(UnitFactor * base.CurrentFloat + UnitOffset);

		public override double CurrentDouble => (UnitFactor * base.CurrentDouble + UnitOffset);

		public override long CurrentInt64
		{
			get
			{
				long value = base.CurrentInt64;
				if ((UnitFactor == 1.0) && (UnitOffset == 0.0))
					return value;
				else
					return (long)(UnitFactor * value + UnitOffset);
			}
		}
		#endregion

		#region hd stuff

		public override void GetMinMax(TimeRange t, out double min, out double max)
		{
			base.GetMinMax(t, out min, out max);
			min = UnitFactor * min + UnitOffset;
			max = UnitFactor * max + UnitOffset;
		}

		#endregion

		#region IDataIterator members

		/// <summary>
		/// A negative gap leaves lVirtual or xVirtual unchanged, so no virtual point is added when
		/// the time gap is unknown.
		/// </summary>
		public override void NextPoint()
		{
			if (xVirtual >= 0)
			{
				xVirtual = -1;
				return;
			}

			yVirtual = it.Y.Clone();
			it.NextY(out var nextTimeStamp, out var nextLength);
			if (nextLength >= 0)
				lVirtual = it.L - nextLength;
			if (nextTimeStamp >= 0)
				xVirtual = it.X - nextTimeStamp;

		}
		#endregion
	}

	class HdLengthDigitalIterator : HdLengthIterator
	{
		public HdLengthDigitalIterator(IHdLengthIterator hdIterator, TimeRange reqRange)
			: base(hdIterator, reqRange)
		{
		}

		#region IDataIterator members

		public override void NextPoint()
		{
			if (xVirtual >= 0)
			{
				xVirtual = -1;
				return;
			}

			yVirtual = it.Y.Clone();
			it.NextY(out _, out _);
			xVirtual = it.X;
			lVirtual = it.L;
		}
		#endregion
	}

	#endregion


	#region HdTextIterator
	class HdTextIterator : ITextChannelDataIterator
	{
		#region Private members

		private readonly IHdIterator it;
		#endregion

		#region constructor

		public HdTextIterator(IHdIterator it, TimeRange range)
		{
			this.it = it;
			it.GotoX(range.Begin);
		}

		#endregion

		#region ITextChannelDataIterator members

		public long CurrentX => it.X;

		public string CurrentValue => it.Y.StringValue;

		public void GotoX(long x)
		{
			it.GotoX(x);
		}

		public void Next()
		{
			it.Next();
		}

		public bool IsEob()
		{
			return it.IsEob();
		}
		#endregion
	}

	#endregion

	#region HdEventIterator
	/// <summary>
	/// Numeric values are the time field of fieldId; CurrentBool is always false.
	/// </summary>
	class HdEventIterator : IChannelDataIteratorMinMax, IChannelDataIterator, ITextChannelDataIterator
	{
		#region Private members

		private readonly IHdEventIterator it;
		private readonly string fieldId;
		#endregion

		#region constructor

		public HdEventIterator(IHdEventIterator it, TimeRange range, string fieldId)
		{
			this.it = it;
			this.fieldId = fieldId;
			GotoX(range.Begin);
		}

		#endregion

		#region IChannelDataIterator members

		/// <summary>
		/// Fixed at 10000 ticks, which is 1 ms, to match HdEventChannelData.
		/// </summary>
		public long Timebase => 10000;

		public long CurrentX => it.X;

		public bool CurrentBool => false;

		public float CurrentValue
		{
			get
			{
				if (it == null)
					return float.NaN;

				it.GetFieldValue(fieldId, out _, out var value, out _);
				return value;
			}
		}

		public float CurrentFloat => CurrentValue;

		public double CurrentDouble
		{
			get
			{
				if (it == null)
					return double.NaN;

				it.GetFieldValue(fieldId, out _, out var value, out _);
				return value;
			}
		}

		public long CurrentLong
		{
			get
			{
				if (it == null)
					return long.MinValue;

				it.GetFieldValue(fieldId, out _, out var value, out _);
				return (long)value;
			}
		}

		#endregion

		#region ITextChannelDataIterator Members

		string ITextChannelDataIterator.CurrentValue
		{
			get
			{
				if (it == null)
					return string.Empty;
				it.GetFieldValue(fieldId, out var value, out _, out _);
				return value;
			}
		}
		#endregion

		#region IChannelDataIteratorMinMax Members

		/// <summary>
		/// This scans by moving the shared iterator, so the position is left after the range. min
		/// and max start from sentinel values and cover only the values inside the range.
		/// </summary>
		public void GetMinMax(TimeRange t, out double min, out double max)
		{
			min = double.MaxValue;
			max = double.MinValue;

			GotoX(t.Begin);
			while (it.X <= t.End && !IsEob())
			{
				if (CurrentDouble < min)
					min = CurrentDouble;
				if (CurrentDouble > max)
					max = CurrentDouble;
				Next();
			}

			// These sentinels remain when the range holds no values, and are then turned into NaN.
			if (min == double.MaxValue)
				min = double.NaN;
			if (max == double.MinValue)
				max = double.NaN;
		}
		#endregion

		#region IChannelDataIterator members

		public bool IsEob()
		{
			return it.IsEob();
		}

		public void GotoX(long x)
		{
			it.GotoX(x);
		}

		public void NextX(long x)
		{
			try
			{
				it.AdvanceX(x);
			}
			catch
			{
				it.GotoX(x);
			}
		}

		public void Next()
		{
			it.Next();
		}

		/// <summary>
		/// Events have no virtual points, so NextPoint is the same as Next.
		/// </summary>
		public void NextPoint()
		{
			it.Next();
		}
		#endregion
	}

	#endregion
}
