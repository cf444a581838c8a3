using System;
using qualelia.Client.Data;
using qualelia.View.GraphMan.Utility;

namespace qualelia.View.GraphMan
{
	using TimeRange = qualelia.Client.Data.TimeRange;
	/// <summary>
	/// Cached XText and color data for a single channel
	/// </summary>
	internal class CachedXTextColorData : CachedXYData
	{
		#region construction

		public CachedXTextColorData()
			:
			base(16, 0) // allocate only 16 elements for X values
		{
			// Text markers are sparse, so 16 slots are enough to start; the Y list is never
			// created.
			textValues = new FastList<string>(16);
			colorValues = new FastList<int>(16);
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
				textValues.Clear();
				colorValues.Clear();
				beginTime = range.Begin;
				oldEnd = beginTime;
			}
			else
			{
				if (endTime == range.End)
					return; // no new info
				oldEnd = endTime;
			}

			if (xData == null) return;

			TimeRange timeRange = new TimeRange(oldEnd, range.End);
			IChannelDataIterator xIter = xData.Read(ref timeRange);
			if (xIter == null || timeRange.IsEmpty)
				return; // no x data read

			ITextChannelData txtData = channel.GetTextData();
			if (txtData == null)
				return;

			// get Text iterator
			timeRange = new TimeRange(oldEnd, range.End);
			ITextChannelDataIterator txtIter = txtData.Read(timeRange);
			if (txtIter == null)
				return; // no text data read

			timeRange = new TimeRange(oldEnd, range.End);
			IChannelData dynColorData = channel.GetDynamicColorData();
			IChannelDataIterator colorIter = dynColorData != null ? dynColorData.Read(ref timeRange) : null;
			int currentColor = channel.ColorIndex;

			while (!txtIter.IsEob())
			{
				// Points are driven by the text iterator; X is looked up per text entry, not the
				// other way round.
				if (txtIter.CurrentX >= xIter.CurrentX)
				{
					// advance iterator in case of equal timebases
					xIter.NextX(txtIter.CurrentX - xIter.Timebase);
					if (xIter.IsEob())
						break;

					double xprev = xIter.CurrentDouble;
					
					// step forward
					// since the value needs to be next (perhaps distinct)
					double xcurr;
					// Advances to the next X strictly greater than the previous one, so each text
					// gets a distinct, increasing X; NaN also ends the loop.
					do
					{
						xIter.NextPoint();
						if (xIter.IsEob())
						{
							// End of X data counts as fully read up to the requested end.
							endTime = range.End; // additional iteration is not needed
							return;
						}
						xcurr = xIter.CurrentDouble;
					} while (!Double.IsNaN(xcurr) && xcurr <= xprev);

					// add current info
					xValues.Add(xcurr);

					// add text val
					textValues.Add(txtIter.CurrentValue);

					if (colorIter != null)
					{
						colorIter.NextX(xIter.CurrentX);
						if (!colorIter.IsEob())
							currentColor = (int)colorIter.CurrentDouble;
					}
					colorValues.Add(currentColor);
				}

				txtIter.Next();
			}

			// update end time
			endTime = range.End;
		}

		/// <summary>
		/// Find the text value for an exact X value
		/// </summary>
		/// <param name="x">The x value.</param>
		public virtual string GetTextValue(double x)
		{
			if (textValues.Count == 0)
				return null;

			int index = FindIndex(x);
			// An x before the first marker has no text.
			if (index == 0 && xValues[0] > x)
				return null;

			// Past the last marker the last text is still shown.
			return index < textValues.Count ? textValues[index] : textValues[textValues.Count - 1];
		}

		/// <summary>
		/// Returns a data iterator for this string xdata
		/// </summary>
		/// <param name="xBegin">Begin of X range.</param>
		/// <param name="xEnd">End of X range.</param>
		/// <returns>The data iterator.</returns>
		public override IXYDataIterator CreateIterator(double xBegin, double xEnd, int dimIndex)
		{
			if (xValues.Count == 0)
				return null; // no data read at all

			// Skips the base overlap check, so an X after the last marker still yields an
			// iterator.
			return new CachedXTextColorDataIterator(this, textValues, colorValues, xBegin, xEnd);
		}

		/// <summary>
		/// Data iterator implementation for cached data.
		/// </summary>
		protected class CachedXTextColorDataIterator : CachedXYDataIterator, IXTextDataIterator
		{
			public CachedXTextColorDataIterator(
				CachedXTextColorData data,
				FastList<string> textValues,
				FastList<int> colorValues,
				double xBegin,
				double xEnd)
				:
				base(data, null, xBegin, xEnd)
			{
				this.textValues = textValues;
				this.colorValues = colorValues;
			}

			public string CurrentText
			{
				get { return textValues[Math.Min(currentIndex, textValues.Count - 1)]; }
			}

			public int CurrentColor
			{
				get { return colorValues[Math.Min(currentIndex, colorValues.Count - 1)]; }
			}

			private readonly FastList<string> textValues;
			private readonly FastList<int> colorValues;
		}

		#endregion methods

		#region data members

		protected FastList<string> textValues;
		protected FastList<int> colorValues;
		#endregion
	}
}
