// Stand-in for the acquisition client's channel id parser and channel properties (IChannelIdParser4,
// IChannelPropertiesProvider2) over the live channels of the LiveData stand-in.
using System.Drawing;
using qualelia.Client.Data;

namespace qualelia.LiveData.Stub
{
    public class LiveChannelIdParser : IChannelIdParser4, IChannelPropertiesProvider2
    {
        private readonly LiveDataProvider provider;

        public LiveChannelIdParser(LiveDataProvider provider)
        {
            this.provider = provider;
        }

        public ChannelType GetChannelType(string id)
        {
            // A plain number is a static value (the views' value editors type one in).
            if (double.TryParse(id, out _))
                return ChannelType.StaticDouble;
            var channel = provider.GetChannel(id);
            if (provider.GetInspectraChannel(id) != null)
                return ChannelType.Inspectra;
            return channel == null ? OtherChannelType?.Invoke(id) ?? ChannelType.InvalidId : System.Enum.TryParse(channel.Type, out ChannelType type) ? type : channel.Digital ? ChannelType.Digital : ChannelType.Analog;
        }

        /// <summary>Types the ids of other providers (the client types HD signal ids by the HD type they carry).</summary>
        public System.Func<string, ChannelType> OtherChannelType { get; set; }

        /// <summary>Names the ids of other providers (the client hands HD signal ids to its HD reader).</summary>
        public System.Func<string, string> OtherDisplayName { get; set; }

        public string GetDisplayName(string id) => provider.GetChannel(id)?.Name ?? provider.GetInspectraChannel(id)?.Name ?? OtherDisplayName?.Invoke(id) ?? id;

        public int GetChannelDimension(string id) => provider.GetChannel(id) == null ? 0 : 1;

        public Image GetImage(string id) => null;

        public int GetProviderId(string id) => ProviderIds.PDALive;

        public string GetModuleName(string id) => "";

        public bool UpdateIdBasedOnActualChannelType(ref string id) => false;

        public IChannel GetChannel(string id) => (IChannel)provider.GetChannel(id) ?? provider.GetInspectraChannel(id);

        public IChannel GetFirstChannelOfVector(string vectorId) => provider.GetChannel(vectorId);
    }
}
