/*
 * Holds one event definition attached to a band or combination: its type, number and name, the
 * time, limit and dead-band settings kept as strings, and what it monitors. Each property reads
 * and writes its field with no checks. Clone builds a separate instance by copying every field one
 * by one. BandMetadata.Clone uses it for each event entry, so edits to a copied band's events do
 * not reach the source.
 */
using System;

namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    public class BandEventMetadata
    {
        private BandEventType type;
        private string name;
        private int bandEventNumber;
        private string time;
        private string limit;
        private string deadBand;
        private InspectraToMonitor toMonitor;

        #region Properties
        public BandEventType Type
        {
            get { return type; }
            set { type = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public int EventNumber
        {
            get { return bandEventNumber; }
            set { bandEventNumber = value; }
        }

        public string Time
        {
            get { return time; }
            set { time = value; }
        }
        public string Limit
        {
            get { return limit; }
            set { limit = value; }
        }
        public string DeadBand
        {
            get { return deadBand; }
            set { deadBand = value; }
        }

        //analog bands
        public InspectraToMonitor ToMonitor
        {
            get { return toMonitor; }
            set { toMonitor = value; }
        }

        /// <summary>
        /// Copies all seven fields; a field added to the class must also be copied here or clones
        /// will lose it.
        /// </summary>
        public BandEventMetadata Clone()
        {
            var bsm = new BandEventMetadata();
            bsm.type = this.type;
            bsm.name = this.name;
            bsm.bandEventNumber = this.bandEventNumber;

            bsm.time = this.time;
            bsm.limit = this.limit;
            bsm.deadBand = this.deadBand;

            bsm.toMonitor = this.toMonitor;
            return bsm;
        }
        #endregion
    }
}
