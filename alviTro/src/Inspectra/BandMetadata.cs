/*
 * Describes one band of a cycle: its number, name, center and delta expression strings, the analog
 * functions computed for it, and the event entries and event numbers active on it. The static
 * factories build a band list either from a fixed count numbered from zero or from a list of
 * configured bands. The overloads that take an event mode then pass the list to AddEvents, which
 * gives every band the same pair of teach events. CompareTo orders bands by number, and Clone
 * produces a copy with its own lists.
 */
using System;
using System.Collections.Generic;
using cytaRio.Shared.Properties;

namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    public class BandMetadata : IComparable
    {
        private string name;
        private int bandNumber;
        private string centerString;
        private string deltaString;

        #region IComparable Members
        /// <summary>
        /// Orders by band number only, so sorting a list puts bands in ascending number order; a
        /// null argument counts as smaller than any band, and an object that is not a BandMetadata
        /// makes the comparison throw.
        /// </summary>
        public int CompareTo(object other)
        {
            if (other == null)
                return 1;

            BandMetadata otherClass = other as BandMetadata;
            if (otherClass == null)
                throw new Exception("Comparing is impossible due to object type");

            if (this.bandNumber > otherClass.BandNumber)
                return 1;
            if (this.bandNumber < otherClass.BandNumber)
                return -1;
            return 0;
        }
        #endregion

        #region Properties
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public int BandNumber
        {
            get { return bandNumber; }
            set { bandNumber = value; }
        }

        public string Center
        {
            get { return centerString; }
            set { centerString = value; }
        }

        public string Delta
        {
            get { return deltaString; }
            set { deltaString = value; }
        }

        /// <summary>
        /// Starts as an empty list so AddEvents can append without a null check; the setter can
        /// still replace it with another list or null.
        /// </summary>
        private List<BandEventMetadata> bandEventMetadata = new List<BandEventMetadata>();
        public List<BandEventMetadata> BandEventMetadata
        {
            get { return bandEventMetadata; }
            set { bandEventMetadata = value; }
        }

        //function analog signals
        private List<InspectraAnalogSignalFunction> activeFunctions = new List<InspectraAnalogSignalFunction>();
        public List<InspectraAnalogSignalFunction> ActiveFunctions
        {
            get { return activeFunctions; }
            set { activeFunctions = value; }
        }
        /// <summary>
        /// Returns false instead of throwing when the list has been set to null.
        /// </summary>
        public bool IsFunctionActive(InspectraAnalogSignalFunction f)
        {
            return (activeFunctions != null) && activeFunctions.Contains(f);
        }

        private List<int> activeEventNumbers = new List<int>();
        public List<int> DigitalSignalsActive
        {
            get { return activeEventNumbers; }
            set { activeEventNumbers = value; }
        }
        /// <summary>
        /// Same null-tolerant lookup, over the event numbers that AddEvents adds.
        /// </summary>
        public bool IsEventActive(int eventNumber)
        {
            return (activeEventNumbers != null) && activeEventNumbers.Contains(eventNumber); 
        }

        /// <summary>
        /// Creates new list of band metadata items. To be used in CInspectaProperties
        /// </summary>
        /// <param name="nrBands">Total number of bands</param>
        /// <param name="activeFunctions">Active function calculations</param>
        /// <returns></returns>
        public static List<BandMetadata> CreateCycleBandMetadataListForFixedBands(int nrBands, List<InspectraAnalogSignalFunction> activeFunctions, InspectraEventMode eventMode, InspectraTeachMonitoringMode teachMonitoringMode)
        {
            //create new meta data list
            List<BandMetadata> l = CreateCycleBandMetadataListForFixedBands(nrBands, activeFunctions);
            AddEvents(l, eventMode, teachMonitoringMode);
            return l;
        }

        /// <summary>
        /// Gets two event numbers from CycleTeachEventNumbers for the mode pair, one with the last
        /// argument false and one with it true, plus their event types. Every band then gets both
        /// numbers in its active list and two new event entries, in that order, so all bands carry
        /// identical event settings.
        /// </summary>
        private static void AddEvents(List<BandMetadata> l, InspectraEventMode eventMode, InspectraTeachMonitoringMode teachMonitoringMode)
        {
            int nr = CycleTeachEventNumbers.Instance.GetEventNumber(eventMode, teachMonitoringMode, false);
            int nrGoOut = CycleTeachEventNumbers.Instance.GetEventNumber(eventMode, teachMonitoringMode, true);
            BandEventType type = CycleTeachEventNumbers.Instance.GetEventType(nr);
            BandEventType typeOut = CycleTeachEventNumbers.Instance.GetEventType(nrGoOut);

            foreach (BandMetadata bm in l)
            {
                BandEventMetadata bsm = new BandEventMetadata();
                bsm.EventNumber = nr;
                bsm.ToMonitor = InspectraToMonitor.Other;
                bsm.Type = type;

                BandEventMetadata bsmOut = new BandEventMetadata();
                bsmOut.EventNumber = nrGoOut;
                bsmOut.ToMonitor = InspectraToMonitor.Other;
                bsmOut.Type = typeOut;
                // Name, limit, dead band and time are set to empty strings instead of being left
                // null.
                bsm.Name = "";
                bsm.Limit = "";
                bsm.DeadBand = "";
                bsm.Time = "";
                bsmOut.Name = "";
                bsmOut.Limit = "";
                bsmOut.DeadBand = "";
                bsmOut.Time = "";

                bm.activeEventNumbers.Add(nr);
                bm.activeEventNumbers.Add(nrGoOut);
                bm.bandEventMetadata.Add(bsm);
                bm.bandEventMetadata.Add(bsmOut);
            }
        }

        public static List<BandMetadata> CreateCycleBandMetadataListForCustomBands(List<CInspectraBand> usedBands, List<InspectraAnalogSignalFunction> activeFunctions, InspectraEventMode eventMode, InspectraTeachMonitoringMode teachMonitoringMode, bool bProtection, string protectedString)
        {
            // The bands are built first without events, then AddEvents appends the event pair to
            // each.
            List<BandMetadata> l = CreateCycleBandMetadataListForCustomBands(usedBands, activeFunctions, bProtection, protectedString);
            AddEvents(l, eventMode, teachMonitoringMode);

            return l;
        }

        /// <summary>
        /// Creates new list of band metadata items. To be used in CInspectaProperties
        /// </summary>
        /// <param name="usedBands">Bands to create metadata for</param>
        /// <param name="activeFunctions">Active function calculations</param>
        /// <returns></returns>
        public static List<BandMetadata> CreateCycleBandMetadataListForCustomBands(List<CInspectraBand> usedBands, List<InspectraAnalogSignalFunction> activeFunctions, bool bProtection, string protectedString)
        {
            List<BandMetadata> l = new List<BandMetadata>();
            // One entry per configured band, in the order of usedBands; the number comes from the
            // configured band, not the loop index, so numbers can have gaps.
            for (int i = 0; i < usedBands.Count; i++)
            {
                BandMetadata bm = new BandMetadata();
                l.Add(bm);
                bm.BandNumber = usedBands[i].Number;
                // A null or empty band name falls back to the Resources.Band text, a space and the
                // number; band number 3, for example, gives that text followed by " 3".
                bm.Name = String.IsNullOrEmpty(usedBands[i].Name)
                    ? Resources.Band + " " + bm.BandNumber
                    : usedBands[i].Name;
                // Every band gets the same list reference, so a change to one band's
                // ActiveFunctions list shows in all of them until Clone gives a band its own copy.
                bm.ActiveFunctions = activeFunctions;
                // With bProtection set, both expressions are replaced by protectedString, so the
                // band's own expressions are not placed in the metadata.
                bm.Center = bProtection ? protectedString : usedBands[i].CenterExpressionString;
                bm.Delta = bProtection ? protectedString : usedBands[i].DeltaExpressionString;
            }

            return l;
        }

        /// <summary>
        /// Creates new list of band metadata items. To be used in CInspectaProperties
        /// </summary>
        /// <param name="nrBands">Total number of bands</param>
        /// <param name="activeFunctions">Active function calculations</param>
        /// <returns></returns>
        public static List<BandMetadata> CreateCycleBandMetadataListForFixedBands(int nrBands, List<InspectraAnalogSignalFunction> activeFunctions)
        {
            //create new meta data list
            List<BandMetadata> l = new List<BandMetadata>();
            // Bands are numbered 0 to nrBands - 1, so nrBands 3 gives bands 0, 1 and 2; a count of
            // zero or less returns an empty list.
            for (int i = 0; i < nrBands; i++)
            {
                BandMetadata bm = new BandMetadata();
                l.Add(bm);
                bm.BandNumber = i;
                bm.Name = Resources.Band + " " + i;
                bm.ActiveFunctions = activeFunctions;
                //No band expressions for fixed bands
                bm.Center = "";
                bm.Delta = "";
            }

            return l;
        }

        /// <summary>
        /// Copies the scalar fields, clones each event entry through BandEventMetadata.Clone, and
        /// fills fresh function and event-number lists with the source's elements, so the copy
        /// shares no list instances with the source; AddRange needs both source lists to be
        /// non-null.
        /// </summary>
        public BandMetadata Clone()
        {
            BandMetadata bm = new BandMetadata();
            bm.name = this.name;
            bm.bandNumber = this.bandNumber;
            bm.centerString = this.centerString;
            bm.deltaString = this.deltaString;
            bm.bandEventMetadata.Clear();
            foreach (BandEventMetadata bem in this.bandEventMetadata)
                bm.bandEventMetadata.Add(bem.Clone());
            bm.activeFunctions.Clear();
            bm.activeFunctions.AddRange(this.activeFunctions);
            bm.activeEventNumbers.Clear();
            bm.activeEventNumbers.AddRange(this.activeEventNumbers);
            return bm;
        }
        #endregion
    }
}
