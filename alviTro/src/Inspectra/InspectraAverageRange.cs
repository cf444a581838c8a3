/*
 * Holds a start and end X position, as produced by SynchrTimestamp.GetRange.
 */
namespace cytaRio.Shared.Inspectra
{
    public class InspectraAverageRange
    {
        public long StartRealX;
        public long EndRealX;
    }
}
