/*
 * Turns the samples of one configured pause channel into a pause or resume signal for each time
 * step. ApplySettings has to run before PauseSignalId or the PauseChannel setter is used, because
 * both write into the stored settings object. Channel references come from the provider passed in
 * and are released on swap or in Dispose. prevX holds the read position between AdvanceTime calls,
 * and OnServerStartRunning sets it back to -1.
 */
using System.Collections.Generic;

namespace qualelia.View.FFT
{
    public class PauseManager
    {
        private readonly Client.Data.IDataProvider2 provider;
        private GeneralSettings settings;
        private Client.Data.IChannelInfo2 iPauseChannel;
        private readonly Manager manager;
        /// <summary>
        /// -1 marks "nothing read yet", so the first read range starts at -1.
        /// </summary>
        private long prevX = -1;

        public PauseManager(Client.Data.IDataProvider2 provider, Manager manager)
        {
            this.provider = provider;
            this.manager = manager;
        }

        public void ApplySettings(GeneralSettings s, SettingsActions actions)
        {
            // Only a changed channel or a changed enable flag clears offline data; calling again
            // with the same values does not. The first call always clears, because settings is
            // still null.
            if (settings == null || settings.pauseChannel != s.pauseChannel || settings.pauseEnable != s.pauseEnable)
            {
                actions.clearAllDataOffline = true;
            }
            settings = s;
            PauseSignalId = s.pauseChannel;
        }

        public Client.Data.IChannelInfo2 PauseChannel
        {
            set
            {
                // A null channel is stored as an empty id.
                settings.pauseChannel = value == null ? "" : value.Id;
                SetChannelInfo(ref iPauseChannel, value);
            }
        }

        public PauseResult AdvanceTime(Client.View.AdvanceInfo[] advanceInfos)
        {
            if (iPauseChannel == null || settings == null || !settings.pauseEnable)
                return PauseResult.Unknown;

            // The pause channel's ProviderId is used as the index into advanceInfos.
            long atb = advanceInfos[iPauseChannel.ProviderId].AdvanceTime;
            // Example: if prevX is 500 and the channel again reports 500, the range would be
            // empty, so the method returns at once.
            if (atb == prevX)
            {
                // then there is no new data, so there can't be a 'pause' event
                // The 'isEob' loop below would be stuck at this point as well
                return PauseResult.Unknown;
            }

            if (iPauseChannel.Data != null)
            {
                // Reads from the last position up to the new advance time, limited to the data the
                // channel actually holds.
                Client.Data.TimeRange range = new Client.Data.TimeRange(prevX, atb);
                range.Intersect(iPauseChannel.Data.AvailableTimeRange);

                Client.Data.IChannelDataIterator iter = iPauseChannel.Data.Read(ref range);
                if (iter != null)
                {

                    float last = float.NaN;
                    for (; !iter.IsEob(); iter.Next())
                    {
                        last = iter.CurrentFloat;
                        // Any nonzero sample means pause. The position jumps straight to atb, so
                        // the rest of the range is not scanned again.
                        if (last != 0)
                        {
                            prevX = atb;
                            return PauseResult.Pause;
                        }
                    }

                    // At least one sample was read and all of them were zero, so recording has
                    // resumed.
                    if (!float.IsNaN(last))
                    {
                        return PauseResult.Resume;
                    }

                    // No samples were read, so the read position moves to wherever the iterator
                    // stopped.
                    prevX = iter.CurrentX;
                }
            }
            return PauseResult.Unknown;
        }

        public string PauseSignalId
        {
            get { return settings.pauseChannel; }
            set
            {
                settings.pauseChannel = value;
                UpdateChannelInfo(ref iPauseChannel, value);
            }
        }

        /// <summary>
        /// If the id is the same, the reference is kept. Otherwise the old reference is released
        /// first and then a new one is requested. If the provider returns no channel, info stays
        /// null.
        /// </summary>
        private void UpdateChannelInfo(ref Client.Data.IChannelInfo2 info, string id)
        {
            if (info != null)
            {
                if (info.Id == id)
                    return;
                provider.RemoveReferences(new string[] { info.Id });
                info = null;
            }

            Client.Data.IChannelInfo2[] ci;
            provider.AddReferencesEx(new string[] { id }, out ci);
            if (ci != null && ci.Length > 0)
                info = ci[0];
        }

        /// <summary>
        /// Adopts a channel object without adding a reference to it. A null argument goes through
        /// UpdateChannelInfo with an empty id.
        /// </summary>
        private void SetChannelInfo(ref Client.Data.IChannelInfo2 iOld, Client.Data.IChannelInfo2 iNew)
        {
            if (iNew == null)
            {
                UpdateChannelInfo(ref iOld, "");
                return;
            }
            if (iOld != null && iOld != iNew)
                provider.RemoveReferences(new string[] { iOld.Id });
            iOld = iNew;
        }

        public void OnServerStartRunning(Client.View.IViewHost3 host)
        {
            prevX = -1;
        }

        public void Dispose()
        {
            RemoveChannelReferences();
        }

        private void RemoveChannelReferences()
        {
            if (iPauseChannel == null)
                return;

            // The reference is released through manager.View.Provider, not through the provider
            // field.
            manager.View.Provider.RemoveReferences(new string[] { iPauseChannel.Id });
            iPauseChannel = null;
        }

        public void GetChannels(List<string> channels)
        {
            if (iPauseChannel != null)
                channels.Add(iPauseChannel.Id);
        }
    }
}
