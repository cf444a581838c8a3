/*
 * Handler signature for channel tree events, passing the tree and the channel id concerned.
 */
namespace qualelia.Client.View
{
    public delegate void ChannelNodeEventHandler(IChannelTree sender,string id);
}
