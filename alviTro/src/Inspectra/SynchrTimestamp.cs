/*
 * Holds the end sync, end real and start real positions of one interval.
 */
namespace cytaRio.Shared.Inspectra 
{
    public class SynchrTimestamp
    {
        public long EndSyncStamp;
        public long EndRealStamp;
        public long StartRealStamp;

        public SynchrTimestamp(long endSync, long endReal, long startReal)
        {
            EndSyncStamp = endSync;
            EndRealStamp = endReal;
            StartRealStamp = startReal;
        }

        /// <summary>
        /// The single end value fills both end stamps; e.g. (500, 100) gives end sync 500, end real
        /// 500 and start real 100.
        /// </summary>
        public SynchrTimestamp(long end, long startReal)
        {
            EndSyncStamp = end;
            EndRealStamp = end;
            StartRealStamp = startReal;
        }

        public InspectraAverageRange GetRange()
        {
            // EndSyncStamp is dropped; only the real start and end go into the range.
            return new InspectraAverageRange {EndRealX = EndRealStamp, StartRealX = StartRealStamp};
        }

        public SynchrTimestamp Clone()
        {
            return new SynchrTimestamp(this.EndSyncStamp, this.EndRealStamp, this.StartRealStamp);
        }
    }
}
