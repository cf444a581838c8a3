using System;
using qualelia.View.GraphMan.Utility;
using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
	using TimeRange = qualelia.Client.Data.TimeRange;
	/// <summary>
	/// Cached XY data for a single channel, with style (color, line width) information.
	/// </summary>
	internal class CachedXYStyledData : CachedXYData
	{
		#region construction

		public CachedXYStyledData()
		{
			// Colour and width lists run in step with xValues, one entry per accepted point.
			colorValues = new FastList<int>(2048);
			widthValues = new FastList<int>(2048);
		}
		#endregion

		#region methods

		public override void UpdateData(TimeRange range, IChannelData xData, ChannelRef channel)
		{
			long oldEnd;
			// check if new
			if (beginTime != range.Begin)
			{
				xValues.Clear();
				yValues.Clear();
				// All four lists are cleared together so indices stay aligned.
				colorValues.Clear();
				widthValues.Clear();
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

			IChannelData yData = channel.GetData();
			if (yData == null)
				return;

			// get Y iterator
			timeRange = new TimeRange(oldEnd, range.End);
			IChannelDataIterator yIter = yData.Read(ref timeRange);
			if (yIter == null || timeRange.IsEmpty)
				return; // no y data read

			timeRange = new TimeRange(oldEnd, range.End);
			IChannelData dynColorData = channel.GetDynamicColorData();
			IChannelDataIterator colorIter = dynColorData != null ? dynColorData.Read(ref timeRange) : null;
			// Starts from the channel's fixed colour; a dynamic colour channel overrides it only
			// where it has data.
			int currentColor = channel.ColorIndex;

			timeRange = new TimeRange(oldEnd, range.End);
			IChannelData dynWidthData = channel.GetDynamicWidthData();
			IChannelDataIterator widthIter = dynWidthData != null ? dynWidthData.Read(ref timeRange) : null;
			int currentWidth = channel.PenWidth;

			while (!xIter.IsEob())
			{
				// filter out data which is not at least chResolution apart
				if (xIter.CurrentDouble >= nextX)
				{
					// check if y value range has the point
					yIter.NextX(xIter.CurrentX);
					if (yIter.IsEob())
						break;

					xValues.Add(xIter.CurrentDouble);
					double yDbl = (yIter.CurrentDouble - unitOffset) / unitFactor;
					yValues.Add(yDbl);
					if (colorIter != null)
					{
						colorIter.NextX(xIter.CurrentX);
						if (!colorIter.IsEob())
							currentColor = (int)colorIter.CurrentDouble;
					}
					colorValues.Add(currentColor);

					if (widthIter != null)
					{
						widthIter.NextX(xIter.CurrentX);
						if (!widthIter.IsEob())
							currentWidth = (int)widthIter.CurrentDouble;
					}
					widthValues.Add(currentWidth);

					nextX = Math.Ceiling((xIter.CurrentDouble + lengthRes) / lengthRes) * lengthRes; // round to next resolution
				}

				xIter.NextPoint();
			}

			// update end time
			endTime = xIter.CurrentX;
		}

		protected override IXYDataIterator InternalCreateIterator(double xBegin, double xEnd, int dimIndex)
		{
			return new CachedXYStyledDataIterator(this, yValues, xBegin, xEnd, colorValues, widthValues);
		}
		#endregion

		#region data iterator
		protected class CachedXYStyledDataIterator : CachedXYDataIterator, IXYStyledDataIterator
		{
			public CachedXYStyledDataIterator(CachedXYStyledData data, FastList<double> yValues, double xBegin, double xEnd, FastList<int> colorValues, FastList<int> widthValues)
					: base(data, yValues, xBegin, xEnd)
			{
				this.colorValues = colorValues;
				this.widthValues = widthValues;
			}

			public int CurrentColor
			{
				// Indexes by the base iterator's position; at the virtual end point that is one
				// past the lists, so the last stored entry is used there.
				get { return colorValues[Math.Min(currentIndex, colorValues.Count - 1)]; }
			}

			public int CurrentWidth
			{
				get { return widthValues[Math.Min(currentIndex, widthValues.Count - 1)]; }
			}

			private readonly FastList<int> colorValues;
			private readonly FastList<int> widthValues;
		}
		#endregion

		#region data members

		protected FastList<int> colorValues;
		protected FastList<int> widthValues;
		#endregion
	}
}
