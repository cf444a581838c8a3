/*
 * Pairs a start X position with the end sync stamp it belongs to.
 */
namespace cytaRio.Shared.Inspectra
{
    public class SyncrTimestampStart
    {
        public long StartRealX;

        public long EndSyncStamp;
    }
}
