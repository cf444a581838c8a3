/*
 * Base class for a traverse vector channel reference. It keeps a TraverseVectorConfig and
 * registrations for a position channel, a value channel and an optional reset channel. It counts
 * as valid only when position and value are both registered and valid. A subclass builds its zones
 * in ApplyConfiguration, and XML loading fills Config in place and then calls it, so registrations
 * and zones follow the loaded settings. UpdateChannel moves each registration to the configured
 * id, and Dispose releases any registration still held.
 */
using System.Collections.Generic;
using System.Xml;

using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.GraphMan.Utility;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan.Traverse
{
    abstract class HdTraverseVectorChannelRefBase : HdVectorChannelRef, ITraverseVectorChannelRef
    {
        /// <summary>
        /// Stays null until a subclass constructor assigns it. Name, GetAllChannels and
        /// GetFirstZone dereference it without a check.
        /// </summary>
        protected TraverseVectorConfig config = null;

        protected IChannelInfo2 positionChannel = null;
        protected IChannelInfo2 valueChannel = null;
        protected IChannelInfo2 resetChannel = null;

        /// <summary>
        /// Zero means no window has been read yet. The time-based subclass then starts a fresh
        /// window instead of continuing.
        /// </summary>
        protected long prevTimestamp = 0;
        protected double zoneHalfWidth = 0;
        protected double zoneWidth = 0;
        protected bool inReset = false;

        protected HdTraverseVectorChannelRefBase(string id, IChannelInfo2 info, IViewHost3 viewHost)
            : base(id, info, viewHost)
        {
        }

        public TraverseVectorConfig Config
        {
            get { return config; }
        }

        public override bool Digital
        {
            get { return false; }
        }

        public override string Name
        {
            get { return config.Name; }
        }

        public override bool Valid
        {
            get { return positionChannel != null && positionChannel.Valid && valueChannel != null && valueChannel.Valid; }
        }

        /// <summary>
        /// Only the time-based id prefix is recognized, so NormalizeId returns any other id
        /// unchanged.
        /// </summary>
        public static bool IsCompatibleId(string id)
        {
            return HdTraverseVectorChannelRefTime.IsCompatibleId(id);
        }

        public static string NormalizeId(string id)
        {
            if (!HdTraverseVectorChannelRefTime.IsCompatibleId(id))
                return id;
            return HdTraverseVectorChannelRefTime.NormalizeId(id);
        }

        public abstract int AdvanceTime(long refTimestamp);

        /// <summary>
        /// The source channels are appended after the base's channels. resetChannel is null here
        /// when the config names no reset channel.
        /// </summary>
        public override void AddChannels(List<HdChannel> channels, bool addVisualizationChannels)
        {
            base.AddChannels(channels, addVisualizationChannels);

            HdChannelRefHelper.AddChannel(positionChannel, channels);
            HdChannelRefHelper.AddChannel(valueChannel, channels);
            HdChannelRefHelper.AddChannel(resetChannel, channels);
        }

        /// <summary>
        /// Ids come from the config, not from the registered channels, and entries equal to
        /// Util.InvalidId are skipped. The order is value, position, reset.
        /// </summary>
        public override void GetAllChannels(List<string> channels)
        {
            if (config.ValueChannelId != Util.InvalidId)
                channels.Add(config.ValueChannelId);
            if (config.PositionChannelId != Util.InvalidId)
                channels.Add(config.PositionChannelId);
            if (config.ResetChannelId != Util.InvalidId)
                channels.Add(config.ResetChannelId);
        }

        public abstract void ApplyConfiguration(TraverseVectorConfig newConfig);

        public double GetFirstZone()
        {
            return config.Min;
        }

        public double GetZoneWidth()
        {
            return this.zoneWidth;
        }

        protected override void Dispose(bool disposing)
        {
            channelInfo = null;

            if (positionChannel != null)
            {
                UnregisterData(positionChannel.Id, DataProvider);
                positionChannel = null;
            }

            if (valueChannel != null)
            {
                UnregisterData(valueChannel.Id, DataProvider);
                valueChannel = null;
            }

            if (resetChannel != null)
            {
                UnregisterData(resetChannel.Id, DataProvider);
                resetChannel = null;
            }

            host = null;

            base.Dispose(disposing);
        }

        protected override void InternalLoadFromXml(XmlNode channelNode, int version)
        {
            base.InternalLoadFromXml(channelNode, version);

            // Without a Config element the current config is kept and ApplyConfiguration is not
            // called, so the registrations stay as they were.
            XmlNode configNode = channelNode["Config"];
            if (configNode == null)
                return;

            this.Config.LoadFromXml(configNode);
            this.ApplyConfiguration(this.Config);
        }

        protected override void InternalSaveToXml(XmlWriter xmlOut)
        {
            base.InternalSaveToXml(xmlOut);

            xmlOut.WriteStartElement("Config");
            this.Config.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// An unchanged id keeps the existing registration. A different id releases the old
        /// registration before the new id is registered, and Util.InvalidId leaves the field null.
        /// For example, setting the reset id to InvalidId unregisters the old reset channel, and
        /// AdvanceTime then runs without reset while Valid is unaffected.
        /// </summary>
        protected static void UpdateChannel(string newId, IDataProvider2 dataProvider, ref IChannelInfo2 channel)
        {
            if (channel != null)
            {
                if (channel.Id == newId)
                    return;
                UnregisterData(channel.Id, dataProvider);
                channel = null;
            }
            if (newId != Util.InvalidId)
                channel = RegisterData(newId, dataProvider);
        }
    }
}
