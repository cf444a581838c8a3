using System;

using qualelia.Client.Data;

namespace qualelia.View.Utility
{
    /// <summary>
    /// The running value of a DynValueSettings: the constant, or the value of its channel at the last
    /// UpdateValue time.
    /// </summary>
    public class DynValue
    {
        private DynValueSettings settings;
        private IChannelInfo channel;

        public DynValue()
        {
            CurrentValue = double.NaN;
        }

        public double CurrentValue { get; private set; }

        public string ChannelId => settings?.IsStatic() == false ? settings.ChannelId : null;

        public DynValueSettings Settings => settings;

        /// <summary>
        /// Takes new settings: releases the old channel, references the new one and sets the value.
        /// </summary>
        public void ApplyConfiguration(DynValueSettings newSettings, DelayProvider provider, long? timeRef = null)
        {
            if (settings != null && newSettings != null && settings.EqualsNotOverride(newSettings) && (channel != null || settings.IsStatic()))
            {
                settings = newSettings;
                return;
            }
            Remove(provider);
            settings = newSettings;
            if (settings == null)
            {
                CurrentValue = double.NaN;
                return;
            }
            CurrentValue = settings.DefaultValue;
            if (!settings.IsStatic() && provider != null)
            {
                var infos = provider.AddReferences(new[] { settings.ChannelId });
                channel = infos != null && infos.Length > 0 ? infos[0] : null;
            }
            if (timeRef.HasValue)
                UpdateValue(timeRef.Value);
        }

        /// <summary>
        /// Reads the channel at the time given; keeps the last value when no data is there.
        /// </summary>
        public void UpdateValue(long timeRef)
        {
            if (settings == null)
                return;
            if (settings.IsStatic())
            {
                CurrentValue = settings.DefaultValue;
                return;
            }
            var data = channel?.Data;
            if (data == null)
                return;
            try
            {
                double v = data.GetDouble(timeRef);
                if (!double.IsNaN(v))
                    CurrentValue = v;
            }
            catch (Exception)
            {
                // no data at this time
            }
        }

        public void Remove(DelayProvider provider)
        {
            if (channel != null && settings != null && !settings.IsStatic())
                provider?.RemoveReferences(new[] { settings.ChannelId });
            channel = null;
        }
    }
}
