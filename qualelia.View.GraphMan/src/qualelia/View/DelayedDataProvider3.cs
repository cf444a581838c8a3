using qualelia.Client.Data;

namespace qualelia.View
{
    /// <summary>
    /// IDelayedDataProvider2 for providers that also hand out IChannelInfo3 (IDataProvider3).
    /// </summary>
    public interface IDelayedDataProvider3 : IDelayedDataProvider2, IDataProvider3
    {
    }
}
