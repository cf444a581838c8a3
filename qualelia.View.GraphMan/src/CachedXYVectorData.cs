using System;
using System.Diagnostics;
using qualelia.Client.Data;
using qualelia.View.GraphMan.Utility;

namespace qualelia.View.GraphMan
{
	using TimeRange = qualelia.Client.Data.TimeRange;
	/// <summary>
	/// Cached XY vector data, e.g. for FFT or STFT
	/// </summary>
	internal class CachedXYVectorData : CachedXYData
	{
		#region construction

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="dimension">Only affects the cached Y data. Is always at least 1.</param>
		public CachedXYVectorData(int dimension)
		{
			// A dimension below 1 is raised to 1, so level 0 always exists.
			if (dimension < 1)
				dimension = 1;
			yVectorValues = new FastList<double>[dimension];
			// Level 0 shares the base Y list, so base methods such as GetYValue and GetMinMax see
			// the first level.
			yVectorValues[0] = yValues;
			for (int i = 1; i < yVectorValues.Length; ++i)
			{
				yVectorValues[i] = new FastList<double>(2048);
			}
		}

		#endregion

		#region properties

		public int Dimension { get { return yVectorValues.Length; } }

		#endregion

		#region methods

		public override void UpdateData(TimeRange range, IChannelData xData, ChannelRef channel)
		{
			long oldEnd;
			// check if new
			if (beginTime != range.Begin)
			{
				xValues.Clear();
				foreach (var data in yVectorValues)
				{
					data.Clear();
				}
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
			IChannelDataIterator xIter = xData.Read(ref timeRange);
			if (xIter == null || timeRange.IsEmpty)
				return; // no x data read

			VectorChannelRef vectorChannel = channel as VectorChannelRef;

			// get Y iterators
			IChannelDataIterator[] yIters = new IChannelDataIterator[yVectorValues.Length];
			for (int i = 0; i < yVectorValues.Length; ++i)
			{
				// A plain, non-vector channel gives no Y data, so every level is filled with NaN.
				IChannelData yData = vectorChannel != null ? vectorChannel.GetData(i) : null;
				if (yData != null)
				{
					timeRange = new TimeRange(oldEnd, range.End);
					IChannelDataIterator yIter = yData.Read(ref timeRange);
					if (yIter != null && !timeRange.IsEmpty)
						yIters[i] = yIter; 
				}
			}

			// get begin/end index iterators
			IChannelDataIterator beginIter = null;
			IChannelDataIterator endIter = null;
			// Begin and end zone channels of the graph set, per point, which levels carry data.
			if (channel.yAxis != null)
			{
				var graph = channel.yAxis.Graph as Graph2D;
				IChannelData beginData = (graph != null && graph.BeginZone != null) ? graph.BeginZone.Data : null;
				if (beginData != null)
				{
					timeRange = new TimeRange(oldEnd, range.End);
					beginIter = beginData.Read(ref timeRange);
					if (timeRange.IsEmpty)
						beginIter = null;
				}
				IChannelData endData = (graph != null && graph.EndZone != null) ? graph.EndZone.Data : null;
				if (endData != null)
				{
					timeRange = new TimeRange(oldEnd, range.End);
					endIter = endData.Read(ref timeRange);
					if (timeRange.IsEmpty)
						endIter = null;
				}
			}

			while (!xIter.IsEob())
			{
				// filter out data which is not at least chResolution apart
				if (xIter.CurrentDouble >= nextX)
				{
					// level of first (empty) iterator
					int beginLevel = 0;
					if (beginIter != null)
					{
						beginIter.NextX(xIter.CurrentX);
						if (!beginIter.IsEob())
						{
							// Levels below the begin level are NaN; the value is clamped to
							// 0..Dimension.
							beginLevel = Math.Min(yVectorValues.Length, Math.Max(0, (int)beginIter.CurrentDouble));
						}
					}

					// level of first (empty) iterator
					int endLevel = yVectorValues.Length;
					if (endIter != null)
					{
						endIter.NextX(xIter.CurrentX);
						if (!endIter.IsEob())
						{
							// The end zone value is inclusive, hence +1; example: end value 3
							// keeps levels up to 3 and fills 4 onward with NaN.
							endLevel = Math.Min(yVectorValues.Length, Math.Max(0, (int)endIter.CurrentDouble + 1));
						}
					}

					// All y iterators are positioned and checked before any level gets an entry.
					for (int i = beginLevel; i < endLevel; ++i)
					{
						IChannelDataIterator yIter = yIters[i];
						if (yIter == null)
							continue;
						// check if y value range has the point
						yIter.NextX(xIter.CurrentX);
						if (yIter.IsEob())
						{
							Debug.Assert(i != 0); // we hope that the first level is not empty...
							// Ending here returns before any level or xValues gets an entry
							// for this point.
							endTime = xIter.CurrentX;
							return;
						}
					}

					for (int i = 0; i < beginLevel; ++i)
					{
						yVectorValues[i].Add(Double.NaN);
					}
					for (int i = Math.Max(beginLevel, endLevel); i < yVectorValues.Length; ++i)
					{
						yVectorValues[i].Add(Double.NaN);
					}

					// Each level gets exactly one entry per point, so all level lists stay as long
					// as xValues.
					for (int i = beginLevel; i < endLevel; ++i)
					{
						IChannelDataIterator yIter = yIters[i];
						if (yIter == null)
						{
							yVectorValues[i].Add(Double.NaN);
							continue;
						}

						yVectorValues[i].Add(yIter.CurrentDouble);
					}

					xValues.Add(xIter.CurrentDouble);

					nextX = Math.Ceiling((xIter.CurrentDouble + lengthRes) / lengthRes) * lengthRes; // round to next resolution
				}

				xIter.NextPoint();
			}

			// update end time
			endTime = xIter.CurrentX;
		}

		protected override IXYDataIterator InternalCreateIterator(double xBegin, double xEnd, int dimIndex)
		{
			if (dimIndex >= yVectorValues.Length)
				return null;
			return new CachedXYDataIterator(this, yVectorValues[dimIndex], xBegin, xEnd);
		}
		#endregion

		#region data members

		protected FastList<double>[] yVectorValues;

		#endregion
	}
}
