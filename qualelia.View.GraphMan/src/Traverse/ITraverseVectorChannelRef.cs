/*
 * Declares an internal channel reference that takes a TraverseVectorConfig, advances to a
 * reference timestamp and reports its zones.
 */
using qualelia.Client.Data;
using qualelia.Client;

namespace qualelia.View.GraphMan.Traverse
{
    internal interface ITraverseVectorChannelRef
    {
        TraverseVectorConfig Config { get; }
        int ProviderId { get; }
        string Id { get; }
        bool Valid { get; }

        void ApplyConfiguration(TraverseVectorConfig newConfig);

        int AdvanceTime(long refTimestamp);

        double GetFirstZone();

        double GetZoneWidth();
    }
}
