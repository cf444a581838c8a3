using System;
using qualelia.Client.Data;
using qualelia.View.GraphMan.Utility;

namespace qualelia.View.GraphMan
{
	using TimeRange = qualelia.Client.Data.TimeRange;
	/// <summary>
	/// Cached XY data for a single channel
	/// </summary>
	internal class CachedXYData
	{
		#region construction

		/// <summary>
		/// Starts empty with room for 2048 points per list; unit factor 1 and offset 0 leave stored
		/// values unchanged until a unit is set.
		/// </summary>
		public CachedXYData()
		{
			beginTime = 0;
			endTime = 0;
			nextX = 0;
			xValues = new FastList<double>(2048);
			yValues = new FastList<double>(2048);
			unitFactor = 1;
			unitOffset = 0;
		}

		/// <summary>
		/// A capacity of zero or less leaves that list null, so a subclass passing 0 must never
		/// touch it (the text cache passes 0 for Y).
		/// </summary>
		protected CachedXYData(int capacityX, int capacityY)
		{
			beginTime = 0;
			endTime = 0;
			nextX = 0;
			if (capacityX > 0) 
				xValues = new FastList<double>(capacityX);
			if (capacityY > 0)
				yValues = new FastList<double>(capacityY);
			unitFactor = 1;
			unitOffset = 0;
		}
		#endregion

		#region properties

		public virtual double UnitFactor
		{
			get { return unitFactor; }
			set
			{
				unitFactor = value;
			}
		}

		public virtual double UnitOffset
		{ 
			get { return unitOffset; }
			set
			{
				unitOffset = value;
			}
		}

		public long BeginTime
		{
			get { return beginTime; }
		}

		public long EndTime
		{
			get { return endTime; }
		}

		/// <summary>
		/// Never less than VirtualEndLength, so a virtual end point past the last sample still
		/// counts as data; 0 when nothing is cached.
		/// </summary>
		public double LastX
		{
			get { return xValues.Count > 0 ? Math.Max(VirtualEndLength, xValues[xValues.Count - 1]) : 0; }
		}

		public double VirtualEndLength { get; set; }
		#endregion

		#region methods
		/// <summary>
		/// Find the Y value for the X value.
		/// </summary>
		public virtual double GetYValue(double x, bool bInterpolate)
		{
			// FindIndex returns the exact or left neighbour, or Count when x lies past the last
			// sample.
			int index = FindIndex(x);
			double y;
			if (index < yValues.Count)
			{
				// Interpolates only strictly between two cached samples; an exact hit or the last
				// sample returns the stored value.
				if (bInterpolate && xValues[index] < x && index + 1 < yValues.Count)
				{
					double xLeft = xValues[index];
					double xRight = xValues[index + 1];
					double yLeft = yValues[index];
					double yRight = yValues[index + 1];
					// Example: left (10, 2), right (20, 6), x 15 gives 2 + 4/10*5 = 4.
					y = yLeft + ((yRight - yLeft) / (xRight - xLeft) * (x - xLeft));
					return unitFactor * y + unitOffset;
				}
				y = yValues[index];
				return unitFactor * y + unitOffset;
			}
			// Past the last sample but before the next resolution step, the last Y value is held
			// instead of reporting a gap.
			if (index > 0 && x > LastX && x < nextX)
			{
				y = yValues[yValues.Count - 1];
				return unitFactor * y + unitOffset;
			}
			return Double.NaN;
		}

		/// <summary>
		/// Find the minimum and maximum Y value for the given X interval
		/// </summary>
		public virtual void GetMinMax(double xBegin, double xEnd, out double min, out double max)
		{
			// Linear scan from the start; X values are assumed to rise.
			int pos = 0;
			// With no sample in range, min stays MaxValue and max stays MinValue before the unit
			// transform, so callers get extreme values, not NaN.
			min = Double.MaxValue;
			max = Double.MinValue;
			while (pos < xValues.Count && xValues[pos] < xBegin)
				++pos;
			while (pos < xValues.Count && xValues[pos] <= xEnd)
			{
				double v = yValues[pos];
				if (v < min) min = v;
				if (v > max) max = v;
				++pos;
			}
			// Stored Y is in raw units; the factor and offset are applied only on the way out.
			min = unitFactor * min + unitOffset;
			max = unitFactor * max + unitOffset;
		}

		/// <summary>
		/// Find the average Y value for the given X interval (equal weighting of intermediate Y values)
		/// </summary>
		public virtual double GetAverage(double xBegin, double xEnd)
		{
			double sum = 0;
			int tot = 0;
			int pos = 0;
			while (pos < xValues.Count && xValues[pos] < xBegin)
				++pos;
			while (pos < xValues.Count && xValues[pos] <= xEnd)
			{
				sum += yValues[pos];
				++tot;
				++pos;
			}
			// An empty interval returns MaxValue, not NaN or zero.
			if (tot == 0)
				return Double.MaxValue;

			double avg = sum / tot;
			return unitFactor * avg + unitOffset;
		}

		public virtual void Clear()
		{
			xValues.Clear();
			yValues.Clear();
		}

		/// <summary>
		/// Finds the index of a exact (if found), left, or right neighbour for an X value
		/// </summary>
		/// <param name="xValue">The X value</param>
		protected int FindIndex(double xValue)
		{
			if (xValues.Count == 0)
				return 0;

			int rightIndex = xValues.Count - 1;
			// The x values are not always spread equally, but depending on the channel resolution setting,
			// the distance between to points is _at least_ chResolution.
			// Hence, the following estimation should be approximately correct.
			double offsetX = xValues[0];
			// Average spacing estimate; example: X from 0 to 99 over 100 points gives 0.99 per
			// point.
			double estimatedPointDist = (xValues[rightIndex] - offsetX) / (rightIndex + 1);

			// The guess divides x itself, not x minus the first X, so with a large first X it
			// starts far off and the walk below does the work.
			int index = Math.Max(0, Math.Min(rightIndex, (int)(xValue / estimatedPointDist)));
			if (xValues[index] == xValue)
				return index;
			// Count means "right of all data", which callers test for.
			if (xValue > xValues[rightIndex])
				return rightIndex + 1;
			// if index is not exactly right, search up or down until it fits
			if (xValues[index] < xValue)
			{
				while (index < rightIndex)
				{
					++index;
					if (xValues[index] == xValue)
						return index;
					if (xValues[index] > xValue)
						return index - 1; //we have the left neighbour here
				}
				return rightIndex;
			}
			// Walking down returns the first sample not above x; below all data it gives 0, which
			// callers must check against xValues[0].
			while (index > 0)
			{
				--index;
				if (xValues[index] <= xValue)
					return index;
			}
			return 0;
		}

		/// <summary>
		/// Appends only the part of the range after the last read end; a new begin time drops the
		/// whole cache and rereads.
		/// </summary>
		public virtual void UpdateData(TimeRange range, IChannelData xData, ChannelRef channel)
		{
			long oldEnd;
			// check if new
			if (beginTime != range.Begin)
			{
				xValues.Clear();
				yValues.Clear();
				beginTime = range.Begin;
				oldEnd = beginTime;
				nextX = 0;
			}
			else
			{
				if (endTime == range.End) return; // no new info
				oldEnd = endTime;
			}

			if (xData == null) return;

			float lengthRes = channel.LengthResolution;
			TimeRange timeRange = new TimeRange(oldEnd, range.End);
			// Read may shrink timeRange to what the source holds; an empty result means nothing
			// new.
			IChannelDataIterator xIter = xData.Read(ref timeRange);
			if (xIter == null || timeRange.IsEmpty)
				return; // no x data read

			IChannelData yData = channel.GetData();
			if (yData == null)
				return;

			// get Y iterator
			timeRange = new TimeRange(oldEnd, range.End);
			IChannelDataIterator yIter = yData.Read(ref timeRange);
			if (yIter == null || timeRange.IsEmpty)
				return; // no y data read

			while (!xIter.IsEob())
			{
				// filter out data which is not at least chResolution apart
				if (xIter.CurrentDouble >= nextX)
				{
					// check if y value range has the point
					yIter.NextX(xIter.CurrentX);
					// Stops at the end of the Y data; endTime below then marks where the next
					// update resumes.
					if (yIter.IsEob())
						break;

					xValues.Add(xIter.CurrentDouble);
					// Stores Y in raw units by undoing the current unit transform, so later
					// changes to factor or offset apply on read.
					double yDbl = (yIter.CurrentDouble - unitOffset) / unitFactor;
					yValues.Add(yDbl);

					// Example: resolution 0.5, X 1.2 gives ceil(1.7/0.5)*0.5 = 2.0 as the next
					// accepted X.
					nextX = Math.Ceiling((xIter.CurrentDouble + lengthRes) / lengthRes) * lengthRes; // round to next resolution
				}
					
				xIter.NextPoint();
			}

			// update end time
			endTime = xIter.CurrentX;
		}

		/// <summary>
		/// Add a single data point
		/// </summary>
		/// <returns>The new end if not empty</returns>
		public double AddData(double x, double y)
		{
			xValues.Add(x);
			// Unlike UpdateData, the Y value is stored as given, yet the unit transform is still
			// applied when it is read.
			yValues.Add(y); // do not apply any conversion, this is used to add spectra which is already converted
			
			// Returns the previous last X, or x itself for the first point.
			return xValues.Count > 1 ? xValues[xValues.Count-2] : x;
		}

		/// <summary>
		/// Returns a data iterator for this data.
		/// </summary>
		/// <param name="xBegin">Begin of X range.</param>
		public virtual IXYDataIterator CreateIterator(double xBegin, double xEnd, int dimIndex)
		{
			if (xValues.Count == 0)
				return null; // no data read at all

			if (xBegin > Math.Max(VirtualEndLength, xValues[xValues.Count - 1])) 
				return null; // no overlap

			return InternalCreateIterator(xBegin, xEnd, dimIndex);

		}

		protected virtual IXYDataIterator InternalCreateIterator(double xBegin, double xEnd, int dimIndex)
		{
			return new CachedXYDataIterator(this, yValues, xBegin, xEnd);
		}
		#endregion

		#region data iterator

		protected class CachedXYDataIterator : IXYDataIterator
		{
			public CachedXYDataIterator(CachedXYData data, FastList<double> yValues, double xBegin, double xEnd)
			{
				this.data = data;
				this.yValues = yValues;
				int rightIdx = data.xValues.Count - 1;

				// Ends at the last sample if xEnd reaches past it; otherwise one sample beyond
				// xEnd is included so a line can reach the edge.
				if (xEnd >= data.xValues[rightIdx]) 
				{
					endIndex = rightIdx;
				}
				else
				{
					endIndex = Math.Min(rightIdx, data.FindIndex(xEnd) + 1);
				}
				GotoX(xBegin);
			}

			public void GotoX(double x)
			{
				currentIndex = data.FindIndex(x);
				if (currentIndex < data.xValues.Count)
				{
					bEob = false;
					bInVirtualPoint = false;
				}
				else
				{
					// Between the last sample and VirtualEndLength the iterator starts on the last
					// real sample.
					if (x <= data.VirtualEndLength)
					{
						// only one tiny part is hidden
						bEob = false;
						currentIndex = data.xValues.Count - 1;
						bInVirtualPoint = false;
					}
					else
					{
						bEob = true;
						bInVirtualPoint = true;
					}
				}
			}

			public void Next()
			{
				++currentIndex;
				if (currentIndex > endIndex) 
				{
					// After the last real sample, one extra virtual point at VirtualEndLength is
					// yielded before end of buffer.
					if (!bInVirtualPoint && data.VirtualEndLength > 0.0 && endIndex == data.xValues.Count - 1)
						bInVirtualPoint = true;
					else
						bEob = true;
				}
			}

			public void Prev()
			{
				--currentIndex;
				bEob = currentIndex > endIndex;
			}

			public bool IsEob()
			{
				return bEob;
			}

			public double CurrentX
			{
				get
				{
					return bInVirtualPoint ? data.VirtualEndLength : data.xValues[currentIndex];
				}
			}

			public double CurrentY
			{
				get 
				{ 
					// The virtual point repeats the last real Y, since currentIndex is one past
					// the data there.
					return bInVirtualPoint ? data.UnitFactor * yValues[currentIndex - 1] + data.UnitOffset : data.UnitFactor * yValues[currentIndex] + data.UnitOffset;
				}
			}

			protected CachedXYData data;
			protected FastList<double> yValues;
			protected int endIndex;
			protected int currentIndex;
			bool bEob;
			bool bInVirtualPoint;
		}


		#endregion

		#region data members
		/// <summary>
		/// xValues and yValues stay the same length; index i in one matches index i in the other.
		/// </summary>
		protected FastList<double> xValues;
		protected FastList<double> yValues;
		protected long beginTime;
		protected long endTime;
		protected double nextX;
		protected double unitFactor;
		protected double unitOffset;
		#endregion
	}
}
