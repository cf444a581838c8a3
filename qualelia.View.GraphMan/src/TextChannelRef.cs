using System;
using System.Linq;

using qualelia.Client.View;
using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
	using TimeRange = qualelia.Client.Data.TimeRange;
	public class TextChannelRef : ChannelRef
	{
		private ITextChannelData clonedTextData;

		#region constructor / destructor

		internal TextChannelRef(string id, IChannelInfo2 info, IViewHost3 viewHost) : base(id, info, viewHost)
		{
		}

		#endregion

		#region properties

		public override bool IsText { get { return true; } }

		public override bool Digital { get { return true; } }

		/// <summary>
		/// Values are read through GetText; GetDouble always returns NaN.
		/// </summary>
		public override bool GetValueIsSupported { get { return true; } }

		#endregion

		#region public methods

		public override string GetLegendText(long timestamp, double scalePos)
		{
			// A negative timestamp yields only the name, with no value in brackets.
			if (timestamp < 0)
				return Name;
			string text = GetText(timestamp, scalePos, false);
			if (text != null)
				return Name + " (" + text + ")";
			else
				return Name + " (?)";
		}

		public override ITextChannelData GetTextData()
		{
			if (!(channelInfo is ITextChannelInfo textInfo))
				return null;

			// While not in real-time mode, the snapshot taken by SetRealTime is returned so the
			// shown text stays fixed.
			if (clonedTextData == null)
				return textInfo.GetTextData();
			else
				return clonedTextData;
		}

		public override void SetRealTime(bool bRealtime)
		{
			if (!(channelInfo is ITextChannelInfo textInfo))
				return;

			if (bRealtime)
				clonedTextData = null;
			else
			{
				// Only the first switch out of real-time takes a snapshot; later calls keep it
				// until real-time is turned back on.
				if (clonedTextData == null)
					clonedTextData = textInfo.CloneTextData();
			}
		}

		public override void GetMinMax(TimeRange range, bool bAddMargin, out bool dataAv, out double min, out double max)
		{
			// Text channels have no numeric range, so a fixed 0..100 is reported and dataAv is
			// always false. With margin this becomes -1..101.
			min = 0;
			max = 100;
			dataAv = false;
			if (!bAddMargin)
				return;
			double marg = (max - min) / 100;
			//don't add margin when exceeding double range
			if (marg < 1E+17)
			{
				min -= marg;
				max += marg;
			}
		}

		public override double GetDouble(long timestamp, double scalePos, bool bInterpolate)
		{
			return double.NaN;
		}

        public override string GetText(long timestamp, double scalePos, bool bInterpolate)
        {
            // Convert a length position to a value in our channel if possible
            if (yAxis?.Graph?.xAxis is PlrLengthAxis plrAxis)
            {
                // On a length axis the text is looked up by length position (scalePos) in the
                // axis's cached data instead of by timestamp.
                return (plrAxis.GetLengthBasedChannelData(this, timestamp) as CachedXTextColorData)?.GetTextValue(scalePos);
            }
            else
            {
                // default is to just retrieve the data with the provided timestamp
                return GetTextData()?.GetValue(timestamp);
            }
        }
		protected override void OnInternalDrop(object dropOver, int position, System.Drawing.Point dropPoint)
		{
			// default drop behavior for text goes here
			Graph2D dropGraph = null;
			Graph2D dropGraph2D = dropOver as Graph2D;
			if (dropGraph2D != null)
				dropGraph = dropGraph2D;
			else
			{
				YAxis dropAxis = dropOver as YAxis;
				if (dropAxis != null)
					dropGraph = dropAxis.Graph as Graph2D;
				else
				{
					// when dropping over a channel we need to drop in the graph
					ChannelRef dropChRef = dropOver as ChannelRef;
					if (dropChRef != null)
						dropGraph = dropChRef.yAxis.Graph as Graph2D;
				}
			}

			// Drops that do not resolve to a Graph2D fall back to the default behaviour.
			if (dropGraph == null)
			{
				base.OnInternalDrop(dropOver, position, dropPoint);
				return;
			}

			// ok so we have a valid graph to drop this in
			// do dropping ourselves

			YAxis dropAxis2D = dropGraph.yAxises[0];

			// Dropped on a channel: insert next to it on the graph's first axis, offset by
			// position.
			ChannelRef dropChRef2 = dropOver as ChannelRef;
			if (dropChRef2 != null)
			{
				// remove us from current axis
				yAxis?.RemoveChannel(this);

				// find index
				int index = dropAxis2D.channelRefs.IndexOf(dropChRef2);
				index += position;
				// Index 0 is never used, so this channel can't be placed ahead of the axis's first
				// entry.
				if (index < 1)
					index = 1;
				dropAxis2D.AddChannel(this, index);
			}
			else
			{
				// A plain drop onto the axis it already belongs to leaves the order unchanged.
				if (yAxis == dropAxis2D)
					return;
				// remove us from current axis
				yAxis?.RemoveChannel(this);				

				dropAxis2D.AddChannel(this, -1);
			}
		}


		#endregion
	}
}
