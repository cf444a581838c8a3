/*
 * Holds one double that is either a fixed default or a sample read from a registered channel's
 * data. ApplyConfiguration swaps the channel registration to match the new settings and then
 * recomputes through UpdateValue. ClearChannel is the only place a channel is unregistered, and it
 * resets the value to the default. Both update methods report whether CurrentValue changed.
 */
using System.Windows.Forms;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    using DoubleEx = qualelia.View.Utility.DoubleEx;
    public class DynamicValue
    {
        private double defaultValue;
        /// <summary>
        /// Set only through ChannelRef.RegisterData; null means the default value is used.
        /// </summary>
        internal IChannelInfo2 channel;

        public DynamicValue()
        {}

        public bool ApplyConfiguration(PrefDynamicValue newConfig, long x, IDataProvider2 dataProvider)
        {
            double previousValue = CurrentValue;
            defaultValue = newConfig.DefaultValue;

            if (newConfig.UseChannel)
            {
                // Registration is kept when the id is unchanged, so repeated configuration does
                // not register twice.
                if (channel == null || channel.Id != newConfig.ChannelId)
                {
                    ClearChannel(dataProvider);
                    channel = ChannelRef.RegisterData(newConfig.ChannelId, dataProvider);
                }
            }
            else
            {
                ClearChannel(dataProvider);
            }

            UpdateValue(x);
            return CurrentValue != previousValue;
        }

        public bool UpdateValue(long x)
        {
            double oldValue = CurrentValue;
            if (channel == null)
            {
                CurrentValue = defaultValue;
            }
            else
            {
                var data = channel.Data;
                if (data != null)
                {
                    // When x is 0 or less, the end of the available time range is read instead, in
                    // both cases offset by the timebase.
                    CurrentValue = data.GetDouble(x > 0 ? x - data.TimebaseL : data.AvailableTimeRange.End - data.TimebaseL);
                    // A NaN or infinite sample keeps the previous value.
                    if (DoubleEx.IsNaNOrInfinity(CurrentValue))
                    {
                        CurrentValue = oldValue;
                    }
                }
            }
            return CurrentValue != oldValue;
        }

        public double CurrentValue { get; private set; }

        private void ClearChannel(IDataProvider2 dataProvider)
        {
            if (channel == null)
                return;

            ChannelRef.UnregisterData(channel.Id, dataProvider);
            CurrentValue = defaultValue;
            channel = null;
        }

        public void Remove(IDataProvider2 dataProvider)
        {
            ClearChannel(dataProvider);
        }

        public string GetChannelId()
        {
            return channel?.Id;
        }
    }
}
