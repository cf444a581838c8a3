using System;
using System.Collections.Generic;
using System.Linq;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.HD.Client.Interfaces;


namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Provides data for the Graphman view.
    /// </summary>
    internal class HdGraphManDataProvider : IDelayedDataProvider2
    {
        private readonly IViewHost3 host;
        private int removeRefCounter;
        private readonly List<string> removeIds;

        /// <summary>
        /// Initializes a new instance of the <see cref="HdGraphManDataProvider"/> class.
        /// </summary>
        /// <param name="host">Interface to services provided by the hosting application.</param>
        public HdGraphManDataProvider(IViewHost3 host)
        {
            this.host = host;
            removeRefCounter = 0;
            removeIds = new List<string>();
        }

        /// <summary>
        /// Gets the channel manager.
        /// </summary>
        /// <returns>An <see cref="IHdChannelManager"/> interface.</returns>
        public IHdChannelManager GetHdChannelManager()
        {
            return (host?.GetService(typeof(IHdReader)) as IHdReader)?.ChannelManager;
        }

        private IChannelIdParser GetChannelIdParser()
        {
            return host?.GetService(typeof(IChannelIdParser)) as IChannelIdParser;
        }

        /// <summary>
        /// Gets the unit system manager.
        /// </summary>
        /// <returns>An <see cref="Client.View.IUnitSystemManager"/> interface.</returns>
        private Client.View.IUnitSystemManager GetUnitSystemManager()
        {
            return host?.GetService(typeof(Client.View.IUnitSystemManager)) as Client.View.IUnitSystemManager;
        }

        /// <summary>
        /// Adds references to sample stream channels.
        /// </summary>
        /// <param name="ids">Channel ids.</param>
        /// <returns>Channel information.</returns>
        public IChannelInfo[] AddReferences(string[] ids)
        {
            // This returns the same array typed as IChannelInfo, so it is null whenever
            // AddReferencesEx yields null.
            AddReferencesEx(ids, out IChannelInfo2[] infos);
            return infos;
        }

        /// <summary>
        /// Removes references to sample stream channels.
        /// </summary>
        /// <param name="ids">Channel ids.</param>
        public void RemoveReferences(string[] ids)
        {
            // With no batch open, references are released at once. If no channel manager is
            // available, the ids are dropped rather than queued.
            if (removeRefCounter == 0)
            {
                GetHdChannelManager()?.RemoveReferences(ids);
                return;
            }

            // A batch is open, so the ids are held back until the matching outermost
            // EndRemoveReferences. Duplicate ids are kept and passed through as they are.
            removeIds.AddRange(ids);
        }

        /// <summary>
        /// Determines whether the channel with the specified <paramref name="id"/> is digital.
        /// </summary>
        /// <param name="id">The channel id.</param>
        /// <returns>True if the channel is digital; otherwise false.</returns>
        public bool IsDigital(string id)
        {
            var parser = GetChannelIdParser();
            if (parser == null)
            {
                // If no parser service is available, every channel is reported as not digital.
                return false;
            }

            return parser.GetChannelType(id) == ChannelType.Digital;
        }

        /// <summary>
        /// Adds references to sample stream channels and returns channel information.
        /// </summary>
        /// <param name="ids">Channel ids.</param>
        /// <param name="infos">Channel information.</param>
        public void AddReferencesEx(string[] ids, out IChannelInfo2[] infos)
        {
            IHdChannelManager channelManager = GetHdChannelManager();
            if (channelManager == null)
            {
                // Callers receive null rather than an empty array when no channel manager is
                // registered or it returns no channels.
                infos = null;
                return;
            }

            var channels = channelManager.AddReferences(ids);
            if (channels == null)
            {
                infos = null;
                return;
            }

            // The infos array follows the requested ids position by position, which assumes the
            // manager returns one channel per id in the same order. For example, ids [a, b] give
            // infos[0] for a and infos[1] for b.
            infos = new IChannelInfo2[ids.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                HdChannel hdChannel = HdChannel.Create(ids[i], channels[i]);
                SubscribeToDataInitialized(hdChannel);
                infos[i] = (IChannelInfo2)hdChannel;
            }
        }

        /// <summary>
        /// Subscribes to the data initialized event to update time or length units.
        /// </summary>
        /// <param name="hdChannel">The hd channel.</param>
        private void SubscribeToDataInitialized(HdChannel hdChannel)
        {
            switch (hdChannel)
            {
                case HdTimeChannel _:
                case HdLengthChannel _:
                    hdChannel.DataInitialized += HdChannel_OnDataInitialized;
                    break;
                // Vector channels are walked recursively so that their time and length
                // sub-channels also get units. Other channel types are not subscribed.
                case HdVectorChannel hdVectorChannel:
                    foreach (HdChannel subChannel in hdVectorChannel.SubChannels.OfType<HdChannel>())
                    {
                        SubscribeToDataInitialized(subChannel);
                    }

                    break;
            }
        }

        /// <summary>
        /// Applies the unit id and the unit system once a channel's data is initialized.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void HdChannel_OnDataInitialized(object sender, EventArgs e)
        {
            if (sender is IChannelInfo2 channelInfo)
            {
                // The unit id is set before the unit system is applied, so that the unit system
                // works from the channel's own unit.
                SetUnitId(channelInfo);
            }

            if (sender is HdTimeChannel timeChannel)
            {
                GetUnitSystemManager()?.ApplyUnitSystem(timeChannel);
                // The handler unsubscribes after the first initialization, so units are applied
                // only once per channel, and the provider is no longer referenced by the channel's
                // event.
                timeChannel.DataInitialized -= HdChannel_OnDataInitialized;
                return;
            }

            if (sender is HdLengthChannel lengthChannel)
            {
                GetUnitSystemManager()?.ApplyUnitSystem(lengthChannel);
                lengthChannel.DataInitialized -= HdChannel_OnDataInitialized;
            }
        }

        /// <summary>
        /// Sets the unit id.
        /// </summary>
        /// <param name="channelInfo">The channel information.</param>
        private void SetUnitId(IChannelInfo2 channelInfo)
        {
            List<string> unitInfo = null;
            if (channelInfo.Channel is HdTimeChannel)
            {
                unitInfo = GetHdChannelManager()?.GetTimeSignal(channelInfo.Id)?.GetInfoStrings("unitId");
            }
            else if (channelInfo.Channel is HdLengthChannel)
            {
                unitInfo = GetHdChannelManager()?.GetLengthSignal(channelInfo.Id)?.GetInfoStrings("unitId");
            }

            // With no "unitId" info string, the channel keeps its current unit. When there are
            // several, only the first one is used.
            if (unitInfo == null || unitInfo.Count < 1)
            {
                return;
            }

            if (channelInfo.Channel is HdTimeChannel t)
            {
                t.UnitId = unitInfo[0];
            }
            else if (channelInfo.Channel is HdLengthChannel l)
            {
                l.UnitId = unitInfo[0];
            }
        }

        public void BeginRemoveReferences()
        {
            ++removeRefCounter;
        }
        public void EndRemoveReferences()
        {
            // Closes one batch level. Begin and End must be paired, because an extra End drives
            // the counter below zero and queued ids are then never flushed. Only the outermost End
            // releases the queue, so three Begins need three Ends.
            --removeRefCounter;

            if (removeRefCounter == 0 && removeIds.Count > 0)
            {
                // The counter is already zero here, so this call goes straight to the channel
                // manager instead of queueing the ids again. The queue is cleared only after the
                // call returns.
                RemoveReferences(removeIds.ToArray());
                removeIds.Clear();
            }
        }
    }
}
