using System.Collections.Generic;
using qualelia.HD.Client.Interfaces;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Axis that shows HD channels
    /// </summary>
    public interface IHdAxis
    {
        void AddLiveChannels(ICollection<HdChannel> channels);
        /// <summary>
        /// Returns true when the update needs a repaint.
        /// </summary>
        bool OnChannelDataUpdated(HdChannel chan);
        bool IsPaused();
        /// <summary>
        /// Reference time from before pausing, used to resume live advancing.
        /// </summary>
        long PrevRefUnpaused { get; set; }
        void AdvanceChannels(long timeRef);
        /// <summary>
        /// Advances only live channels; AdvanceChannels covers all of them.
        /// </summary>
        void AdvanceLiveChannels(long timeRef);
    }

    /// <summary>
    /// Channel data that is read through an HD iterator
    /// </summary>
    public interface IHdChannelData
    {
        IHdIterator HdIterator { get; }
    }

    internal interface IHdChannelRef
    {
        void UpdateChannelData();
        void OnChannelDataUpdated(HdChannel.CallbackInfo callbackInfo);
        /// <summary>
        /// addVisualizationChannels also adds the channels made for visualisation.
        /// </summary>
        void AddChannels(List<HdChannel> channels, bool addVisualizationChannels);
    }
}
