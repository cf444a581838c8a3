/*
 * Holds the serializable settings of one band and its events, with a field-by-field equality check
 * and a copy method for each class. BandDefinition.EqualsNotOverride and Clone hand each event to
 * the matching EventDefinition method, so a field added to either class must be added to both
 * methods of that class. Frequency, time, limit and dead band values are StaticOrStringValue
 * objects: they are compared with Equals and copied with their own Clone, and null counts as a
 * distinct value.
 */
using cytaRio.Shared.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Serializable band settings. Events may be null after construction, which GetEventDefinition,
    /// EqualsNotOverride and Clone allow for.
    /// </summary>
    [Serializable()]
    public class BandDefinition
    {
        public int BandNumber;
        public string BandName;

        /// <summary>
        /// The reference is readonly, so Clone fills the new instance's existing list with AddRange
        /// instead of assigning a list; equality ignores the order of entries.
        /// </summary>
        public readonly List<InspectraAnalogSignalFunction> ChosenFunctions = new List<InspectraAnalogSignalFunction>();

        public StaticOrStringValue CenterFreq; // maybe null

        public StaticOrStringValue DeltaFreq; // maybe null

        public int IntegrDiffFactor;

        public List<EventDefinition> Events;

        /// <summary>
        /// IsTeach becomes true as soon as any of these three references is non-empty.
        /// </summary>
        public string IdReferenceMin;

        public string IdReferenceMax;

        public string IdReferenceAvg;


        public bool HasFunction(InspectraAnalogSignalFunction f)
        {
            return ChosenFunctions.Contains(f);
        }

        public bool IsTeach
        {
            get
            {
                return !string.IsNullOrEmpty(IdReferenceMin)
                    || !string.IsNullOrEmpty(IdReferenceMax)
                    || !string.IsNullOrEmpty(IdReferenceAvg);
            }
        }
        
        /// <summary>
        /// Linear search that returns the first event with the given number, or null when none
        /// matches or Events is null; with duplicate numbers the earlier entry wins.
        /// </summary>
        public EventDefinition GetEventDefinition(int eventNumber)
        {
            if (Events == null)
            {
                return null;
            }

            foreach (EventDefinition ed in Events)
            {
                if (ed.EventNumber == eventNumber)
                {
                    return ed;
                }
            }

            return null;
        }

        /// <summary>
        /// Compares every field by hand, because Equals is not overridden. other must not be null,
        /// since its fields are read at once. Function lists count as equal when they have the same
        /// length and every entry of this list occurs in other, in any order; events are compared
        /// position by position.
        /// </summary>
        public bool EqualsNotOverride(BandDefinition other)
        {
            if (this.BandNumber != other.BandNumber)
                return false;

            if (this.BandName != other.BandName)
                return false;

            if (this.ChosenFunctions.Count != other.ChosenFunctions.Count)
                return false;

            foreach (var f in this.ChosenFunctions)
            {
                if (!other.ChosenFunctions.Contains(f))
                    return false;
            }

            // Null-aware check: two nulls match, a null against a value fails, and two values are
            // compared with Equals. The same pattern is repeated for DeltaFreq and in
            // EventDefinition.
            if (this.CenterFreq == null && other.CenterFreq != null ||
                other.CenterFreq == null && this.CenterFreq != null ||
                this.CenterFreq != null && other.CenterFreq != null && !this.CenterFreq.Equals(other.CenterFreq))
            {
                return false;
            }

            if (this.DeltaFreq == null && other.DeltaFreq != null ||
                other.DeltaFreq == null && this.DeltaFreq != null ||
                this.DeltaFreq != null && other.DeltaFreq != null && !this.DeltaFreq.Equals(other.DeltaFreq))
            {
                return false;
            }

            // Both lists must be null together or have equal counts before the index loop below
            // reads other.Events[i]; the same events in another order therefore compare unequal.
            if ((this.Events == null) != (other.Events == null) || this.Events != null && this.Events.Count != other.Events.Count)
                return false;

            for (int i = 0; this.Events != null && i < this.Events.Count; i++)
            {
                if (!this.Events[i].EqualsNotOverride(other.Events[i]))
                    return false;
            }

            if (this.IntegrDiffFactor != other.IntegrDiffFactor)
                return false;

            if (this.IdReferenceMin != other.IdReferenceMin)
                return false;

            if (this.IdReferenceMax != other.IdReferenceMax)
                return false;

            if (this.IdReferenceAvg != other.IdReferenceAvg)
                return false;

            return true;
        }

        /// <summary>
        /// Builds a new instance with its own function list, cloned frequency values and cloned
        /// events; strings and the remaining value fields are assigned directly.
        /// </summary>
        public BandDefinition Clone()
        {
            var b = new BandDefinition();
            b.BandNumber = this.BandNumber;
            b.BandName = this.BandName;
            b.CenterFreq = this.CenterFreq == null ? null : this.CenterFreq.Clone();
            b.DeltaFreq = this.DeltaFreq == null ? null : this.DeltaFreq.Clone();
            b.IntegrDiffFactor = this.IntegrDiffFactor;
            b.ChosenFunctions.AddRange(this.ChosenFunctions);
            // A null event list stays null instead of becoming empty, so EqualsNotOverride between
            // original and copy still holds.
            b.Events = this.Events == null ? null : new List<EventDefinition>();
            for (int i = 0; this.Events != null && i < this.Events.Count; i++)
            {
                b.Events.Add(this.Events[i].Clone());
            }
            b.IdReferenceMin = this.IdReferenceMin;
            b.IdReferenceMax = this.IdReferenceMax;
            b.IdReferenceAvg = this.IdReferenceAvg;
            return b;
        }
    }

    /// <summary>
    /// Settings of one event inside a band, found by EventNumber through
    /// BandDefinition.GetEventDefinition.
    /// </summary>
    [Serializable()]
    public class EventDefinition
    {
        public int EventNumber;
        public string EventName;
        public BandEventType EventType;
        public InspectraToMonitor ToMonitor;
        public StaticOrStringValue Time;
        public StaticOrStringValue Limit;
        public StaticOrStringValue DeadBand;

        /// <summary>
        /// The three StaticOrStringValue fields are checked first with the null-aware pattern;
        /// number, name, type and monitored value are compared last, and == on the name is an
        /// ordinal string comparison.
        /// </summary>
        public bool EqualsNotOverride(EventDefinition other)
        {
            if (this.Time == null && other.Time != null ||
                other.Time == null && this.Time != null ||
                this.Time != null && other.Time != null && !this.Time.Equals(other.Time))
            {
                return false;
            }

            if (this.Limit == null && other.Limit != null ||
                other.Limit == null && this.Limit != null ||
                this.Limit != null && other.Limit != null && !this.Limit.Equals(other.Limit))
            {
                return false;
            }

            if (this.DeadBand == null && other.DeadBand != null ||
                other.DeadBand == null && this.DeadBand != null ||
                this.DeadBand != null && other.DeadBand != null && !this.DeadBand.Equals(other.DeadBand))
            {
                return false;
            }

            return this.EventNumber == other.EventNumber &&
                this.EventName == other.EventName &&
                this.EventType == other.EventType &&
                this.ToMonitor == other.ToMonitor;
        }

        /// <summary>
        /// Value fields are assigned directly and the three StaticOrStringValue fields are cloned,
        /// with null kept as null.
        /// </summary>
        public EventDefinition Clone()
        {
            var e = new EventDefinition();
            e.EventNumber = this.EventNumber;
            e.EventName = this.EventName;
            e.EventType = this.EventType;
            e.ToMonitor = this.ToMonitor;
            e.Time = this.Time == null ? null : this.Time.Clone();
            e.Limit = this.Limit == null ? null : this.Limit.Clone();
            e.DeadBand = this.DeadBand == null ? null : this.DeadBand.Clone();
            return e;
        }
    }
}
