/*
 * Base class for a traverse vector channel reference built on VectorChannelRef. It keeps a
 * TraverseVectorConfig plus registrations for a position, a value and an optional reset channel.
 * It counts as valid only when position and value are registered and valid. Subclasses build zones
 * in ApplyConfiguration, which XML loading calls after filling Config in place. Ids of both the
 * length-based and the time-based kind are recognized.
 */
using System.Collections.Generic;
using System.Xml;

using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.GraphMan.Traverse.LengthBased;
using qualelia.View.GraphMan.Traverse.TimeBased;
using qualelia.View.GraphMan.Utility;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan.Traverse
{
    abstract class TraverseVectorChannelRefBase : VectorChannelRef, ITraverseVectorChannelRef
    {
        /// <summary>
        /// Assigned by subclasses. Name, GetAllChannels and GetFirstZone use it without a null
        /// check.
        /// </summary>
        protected TraverseVectorConfig config = null;

        protected IChannelInfo2 positionChannel = null;
        protected IChannelInfo2 valueChannel = null;
        protected IChannelInfo2 resetChannel = null;

        protected long prevTimestamp = 0;
        protected double zoneHalfWidth = 0;
        protected double zoneWidth = 0;
        protected bool inReset = false;

        protected TraverseVectorChannelRefBase(string id, IChannelInfo2 info, IViewHost3 viewHost)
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
        /// An id with either prefix is accepted. NormalizeId tries the length-based form first and
        /// returns unrecognized ids unchanged.
        /// </summary>
        public static bool IsCompatibleId(string id)
        {
            return TraverseVectorChannelRefLength.IsCompatibleId(id) || TraverseVectorChannelRefTime.IsCompatibleId(id);
        }

        public static string NormalizeId(string id)
        {
            if (TraverseVectorChannelRefLength.IsCompatibleId(id))
                return TraverseVectorChannelRefLength.NormalizeId(id);
            if (TraverseVectorChannelRefTime.IsCompatibleId(id))
                return TraverseVectorChannelRefTime.NormalizeId(id);
            return id;
        }

        public abstract int AdvanceTime(long refTimestamp);

        /// <summary>
        /// The list comes from the config ids, so a channel is listed even before
        /// ApplyConfiguration registers it. Util.InvalidId entries are skipped.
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

            // A missing Config element leaves the current config in place and skips
            // ApplyConfiguration.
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
        /// The same id keeps the current registration. A different id releases the old registration
        /// before registering the new one. Util.InvalidId leaves the field null, so clearing the
        /// reset id turns off reset handling while Valid stays unchanged.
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
