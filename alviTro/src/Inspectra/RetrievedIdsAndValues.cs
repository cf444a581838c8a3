/*
 * Collects values by id for one timestamp, exposing its end sync, end real and start real stamps
 * as SyncStamp, RealX and RealXStart.
 */
using System.Collections.Generic;

namespace cytaRio.Shared.Inspectra
{
    public class RetrievedIdsAndValues
    {
        private readonly SynchrTimestamp stamp;

        public RetrievedIdsAndValues(SynchrTimestamp stamp)
        {
            // The stamp is cloned so the setters below change only this object's copy, not the
            // caller's timestamp.
            this.stamp = stamp.Clone();
            this.IdsToValues = new Dictionary<string, double>();
        }

        public Dictionary<string, double> IdsToValues { get; set; }

        public long SyncStamp
        {
            get { return stamp.EndSyncStamp;}
            set { stamp.EndSyncStamp = value; }
        }

        public long RealX
        {
            get { return stamp.EndRealStamp; }
            set { stamp.EndRealStamp = value; }
        }

        public long RealXStart
        {
            get { return stamp.StartRealStamp; }
            set { stamp.StartRealStamp = value; }
        }

        public MonitoredSignalData[] HelpSignalData { get; set; } = new MonitoredSignalData[0];
    }
}
