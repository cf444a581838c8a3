/*
 * Represents a channel reference for a vector channel, whose IVectorChannelInfo2 holds one
 * sub-channel per dimension. GetData serves each sub-channel's data either live or from the
 * snapshot array that SetRealTime builds whenever the base class holds cloned data. GetMinMax
 * scans every dimension over a time range for finite values. It falls back to the channel's scaled
 * limits or 0..100 and can add a 1% margin. Drops go to the attached graph; when detached, they go
 * to the manager, and only in PLR mode.
 */
using System;
using System.Drawing;


using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
	using DoubleEx = qualelia.View.Utility.DoubleEx;
	using TimeRange = qualelia.Client.Data.TimeRange;
	/// <summary>
	/// The class for a reference to a vector channel.
	/// </summary>
	public class VectorChannelRef : ChannelRef
	{
		/// <summary>
		/// Null while live; otherwise it holds one cloned data object per sub-channel, at the same
		/// indexes as SubChannels.
		/// </summary>
		protected IChannelData[] clonedSubChannels;

		#region constructor / destructor

		internal VectorChannelRef(string id, IChannelInfo2 info, IViewHost3 viewHost) : base(id, info, viewHost)
		{
		}
        #endregion

		#region properties

		public override bool IsVector { get { return true; } }

		public int GetDimension()
		{
            // The result is never below 1, even with zero sub-channels; channelInfo is assumed to
            // be IVectorChannelInfo2.
            if (channelInfo != null)
                return Math.Max(1, ((IVectorChannelInfo2)channelInfo).SubChannels.Length);
            return 1;
		}

		public override bool GetValueIsSupported { get { return false; } }

		#endregion

		#region public methods

		public override string GetLegendText(long timestamp, double scalePos)
		{
			if (string.IsNullOrEmpty(Unit))
				return Name;
			return Name + " (" + Unit + ")";
		}

		public IChannelData GetData(int dimension)
		{
			if (channelInfo == null)
				return null;
            IVectorChannelInfo2 vecInfo = (IVectorChannelInfo2)channelInfo;
			if (vecInfo.SubChannels == null)
				return null;
			// An index past the last sub-channel gives null rather than an exception, which lets
			// callers loop up to GetDimension safely when there are no sub-channels.
			if (dimension >= vecInfo.SubChannels.Length)
				return null;

			// A snapshot, once taken, takes priority over the live sub-channel data.
			if (clonedSubChannels == null)
                return vecInfo.SubChannels[dimension]?.Data;
			else
				return clonedSubChannels[dimension];
		}

		public override void SetRealTime(bool bRealtime)
		{
			// The base call decides whether clonedData exists, and the sub-channel snapshot
			// follows it: it is cleared when there is none and built only once otherwise.
			base.SetRealTime(bRealtime);
			if (clonedData == null)
			{
				clonedSubChannels = null;
				return;
			}

			if (clonedSubChannels == null)
			{
                IVectorChannelInfo2 vecInfo = (IVectorChannelInfo2)channelInfo;
                clonedSubChannels = new IChannelData[vecInfo.SubChannels.Length];
				for (int i = 0; i < clonedSubChannels.Length; i++)
                    clonedSubChannels[i] = vecInfo.SubChannels[i].CloneData();
			}
		}

		public override void GetMinMax(TimeRange range, bool bAddMargin, out bool dataAv, out double min, out double max)
		{
			// These are sentinels; min stays at MaxValue when no finite point is found in any
			// dimension.
			min = double.MaxValue;
			max = double.MinValue;
			if (channelInfo != null)
			{
				for (int i = GetDimension(), subChannel = 0; subChannel < i; subChannel++)
				{
					IChannelData data = GetData(subChannel);
					if (data != null)
					{
						TimeRange scanRange = range;
						// Read may narrow scanRange; an empty range or a null iterator skips this
						// sub-channel, and the do-while reads the first point before checking
						// IsEob.
						IChannelDataIterator iter = data.Read(ref scanRange);
						if (scanRange.IsEmpty || iter == null)
							continue;
						do
						{
							if (!DoubleEx.IsNaNOrInfinity(iter.CurrentDouble))
							{
								if (iter.CurrentDouble < min)
									min = iter.CurrentDouble;
								if (iter.CurrentDouble > max)
									max = iter.CurrentDouble;
							}
							iter.NextPoint();
						} while (!iter.IsEob());
					}
				}
			}
			// With no usable points, the scaled channel's limits are used, then 0..100 as a last
			// resort, and dataAv is false.
			if (min == double.MaxValue)		// no data
			{
				if (channelInfo != null)
				{
					IScaledChannel scaledChannel = channelInfo.Channel as IScaledChannel;
					if (scaledChannel != null)
					{
						min = scaledChannel.Min;
						max = scaledChannel.Max;
					}
				}
				if (min == double.MaxValue)
				{
					min = 0;
					max = 100;
				}
				dataAv = false;
			}
			else
				dataAv = true;
			if (bAddMargin)
			{
				// The margin is 1% of the span, so 0..100 becomes -1..101; it is skipped when
				// span/100 reaches 1E+17.
				double marg = (max - min) / 100;
				//don't add margin when exceeding double range
				if (marg < 1E+17)
				{
					min -= marg;
					max += marg;
				}
			}
		}

        /// <summary>
        /// When attached, the owning graph handles the drop. When detached, the target is mapped to
        /// its manager from a graph, a y-axis or a channel ref's axis.
        /// </summary>
        protected override void OnInternalDrop(object dropOver, int position, Point dropPoint)
        {
            //if we are attached, use the yAxis to drop what we want
            if (yAxis != null)
                yAxis.Graph.OnDrop(dropOver, position, dropPoint);
            else
            {
                //redirect to manager
                Graph graph = dropOver as Graph;
                if (graph != null)
                    dropOver = graph.manager;
                else
                {
                    YAxis axis = dropOver as YAxis;
                    if (axis != null)
                        dropOver = axis.Manager;
                    else
                    {
                        ChannelRef chRef = dropOver as ChannelRef;
                        if (chRef != null)
                            dropOver = chRef.yAxis.Manager;
                    }
                }
                // The resolved target is treated as a GraphManager, and the base drop runs only
                // when its PlrMode is set.
                if (!((GraphManager)dropOver).PlrMode)
                    return;
                base.OnInternalDrop(dropOver, position, dropPoint);
            }
        }
        #endregion
    }
}
