/*
 * Channel infos that also expose their sub-channel infos, in a plain variant and a variant that
 * carries a provider id.
 */
namespace qualelia.Client.Data
{
    public interface IVectorChannelInfo
        :IChannelInfo
    {
        IChannelInfo[] SubChannels { get; }
    }

    public interface IVectorChannelInfo2
        : IChannelInfo2
    {
        IChannelInfo2[] SubChannels { get; }
    }
}
