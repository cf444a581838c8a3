/*
 * Represents a channel reference for static channel data, whose ids carry a "{static}" prefix that
 * the static helpers add, test and strip. Name and the Digital fallback use the id without that
 * prefix. SetData swaps in new channel info, takes the id from it and picks a paint style, then
 * refreshes the legend if the reference is already on an axis. There is no data provider, and
 * real-time switching is ignored.
 */
using System;

using qualelia.Utility;

using qualelia.Utility;

using qualelia.Client.Data;
using qualelia.Client.View;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// The class for a reference to a static channel.
    /// </summary>
    [Serializable]
	public class StaticChannelRef : ChannelRef
	{
        #region constructor / destructor

        internal StaticChannelRef(string id, IChannelInfo2 info, IViewHost3 viewHost)
            : base(id, info, viewHost)
        {
        }

        ~StaticChannelRef()
		{
            // The finalizer passes false so that only unmanaged cleanup in the base Dispose path
            // runs.
            Dispose(false);
		}

        #endregion

        #region static methods

        /// <summary>
        /// Adding the prefix is idempotent: "A" becomes "{static}A", and "{static}A" is returned
        /// unchanged.
        /// </summary>
        public static string CreateCompatibleId(string id)
        {
            if (IsCompatibleId(id))
                return id;
            return "{static}" + id;
        }

        public static bool IsCompatibleId(string id)
        {
            // The id must not be null, because StartsWith is called on it directly.
            return id.StartsWith("{static}");
        }

        /// <summary>
        /// Only one leading prefix is removed, so "{static}A" gives "A" and "{static}{static}A"
        /// gives "{static}A".
        /// </summary>
        public static string NormalizeId(string id)
        {
            // remove prefix from id if it exists
            if (id.StartsWith("{static}"))
                return id.Substring("{static}".Length);
            return id;
        }
        #endregion

        #region properties

        public override string Name
        {
            get
            {
                // For id "{static}7" and a channel named "Speed", the result is "7 Speed"; with no
                // channel or an empty name, it is just "7".
                string name = NormalizeId(id);
                if (channelInfo?.Channel != null
                    && !string.IsNullOrEmpty(channelInfo.Channel.Name))
                    return name + " " + channelInfo.Channel.Name;
                else
                    return name;
            }
        }

        public override bool Digital
        {
            get
            {
                if (channelInfo?.Channel != null)
                    return channelInfo.Channel.Digital;

                // oh oh, no channel data yet
                var parser = GraphManViewPlugin.GetChannelIdParser(host);
                // Before channel info arrives, the type is read from the unprefixed id by the
                // plugin's parser; with no parser, the result is false.
                return (parser != null) && (parser.GetChannelType(NormalizeId(id)) == ChannelType.Digital);
            }
        }

        public override bool IsText => ((channelInfo?.Channel != null) && channelInfo.Channel.IsText);

		protected override IDataProvider2 DataProvider => null;	// dont care about synchronized data

		#endregion

		#region public methods

        public void SetData(IChannelInfo2 info)
        {
            // use this data as active data
			
			channelInfo = info;

			// A null info clears channelInfo but keeps the current id and paint style; a non-null
			// info must have a non-null Channel.
			if (info != null)
			{
                id = info.Id;
                // Text takes precedence over digital, so a channel that is both is painted as
                // Text.
                if (info.Channel.IsText)
                    paintStyle = ChannelPaintStyle.Text;
                else if (info.Channel.Digital)
                    paintStyle = ChannelPaintStyle.FilledLine;
                else
                    paintStyle = ChannelPaintStyle.Line;
            }
			// if already added, update legend
			_axis?.Graph.legend.Invalidate(false);
        }

        /// <summary>
        /// Static data has no live feed, so there is nothing to freeze or resume.
        /// </summary>
        public override void SetRealTime(bool bRealtime) { }    // do nothing for remote data

		public override ITextChannelData GetTextData()
		{
            // Only text-capable channel info yields text data; any other info, or none, gives
            // null.
            if (channelInfo is ITextChannelInfo textInfo)
                return textInfo.GetTextData();
            return null;
		}

        /// <summary>
        /// Source: ChannelRef
        /// </summary>
        public override ChannelRef Clone()
        {
            // The clone shares the same channelInfo and host, and copies only paint style, color
            // index and pen width.
            var channel = new StaticChannelRef(id, channelInfo, host)
            {
                paintStyle = paintStyle,
                colorIndex = colorIndex,
                penWidth = penWidth
            };
            return channel;
        }

        #endregion
    }
}
