/*
 * Defines serializable marker, combination and computation definitions. Each one has a
 * field-by-field comparison and a Clone that calls Clone on nested values instead of sharing the
 * references. The comparison is a separate method and Equals is not overridden, so Equals and
 * hashing still compare these objects by reference.
 */
using System;
using System.Collections.Generic;

using qualelia.Utility;

namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    public class MarkerDefinition
    {
        public int MarkerNumber = 0;
        public string MarkerName;
        /// <summary>
        /// May be null; the comparison and Clone below treat null as a value of its own.
        /// </summary>
        public StaticOrStringValue CenterFreq;


        public bool EqualsNotOverride( MarkerDefinition other )
        {
            if ( ( MarkerNumber != other.MarkerNumber ) ||
                ( MarkerName != other.MarkerName ) )
            {
                return false;
            }
            // A null CenterFreq matches only another null; when both are set,
            // StaticOrStringValue.Equals decides.
            if ( ( CenterFreq == null && other.CenterFreq != null ) ||
                ( other.CenterFreq == null && CenterFreq != null ) ||
                ( ( CenterFreq != null && other.CenterFreq != null ) &&
                !CenterFreq.Equals( other.CenterFreq ) ) )
            {
                return false;
            }
            return true;
        }

        public MarkerDefinition Clone()
        {
            MarkerDefinition res = new MarkerDefinition
            {
                MarkerNumber = MarkerNumber,
                MarkerName = MarkerName,
                CenterFreq = CenterFreq?.Clone(),
            };
            return res;
        }
    }

    [Serializable]
    public class CombinationDefinition
    {
        public int CombinationNumber = 0;
        public string CombinationName;
        public List<EventDefinition> Events;

        /// <summary>
        /// Linear scan that returns the first event with the given number, so later events with a
        /// duplicate number are never found. Returns null when Events is null or nothing matches.
        /// </summary>
        public EventDefinition GetEventDefinition( int eventNumber )
        {
            if ( Events != null )
            {
                foreach ( EventDefinition ed in Events )
                {
                    if ( ed.EventNumber == eventNumber )
                    {
                        return ed;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Events are compared by position, so the same events in a different order count as
        /// unequal; a null Events list equals only another null list.
        /// </summary>
        public bool EqualsNotOverride(CombinationDefinition other)
        {
            if ( ( CombinationNumber != other.CombinationNumber ) ||
                ( CombinationName != other.CombinationName ) )
            {
                return false;
            }
            // && binds tighter than ||, so Count is read only when Events is non-null. The first
            // test has already made sure that other.Events is then non-null too.
            if ( ( Events == null ) != ( other.Events == null ) || Events != null && Events.Count != other.Events.Count )
            {
                return false;
            }
            // The null test in the loop condition skips the loop when both lists are null, which
            // the previous check lets through as equal.
            for (int i = 0; Events != null && i < Events.Count; i++)
            {
                if (!Events[i].EqualsNotOverride(other.Events[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A null Events list stays null; each event is cloned, never shared.
        /// </summary>
        public CombinationDefinition Clone()
        {
            CombinationDefinition res = new CombinationDefinition();
            res.CombinationNumber = CombinationNumber;
            res.CombinationName = CombinationName;
            res.Events = Events == null ? null : new List<EventDefinition>();
            for ( int i=0; Events != null && i<Events.Count; i++ )
            {
                res.Events.Add(Events[i].Clone());
            }
            return res;
        }

    }
    
    [Serializable]
    public class ComputationDefinition
    {
        public int ComputationNumber = 0;
        public string ComputationName;
        public StaticOrStringValue Value;
        public bool Analog = false;

        /// <summary>
        /// Fields are checked in turn and the first difference returns false.
        /// </summary>
        public bool EqualsNotOverride(ComputationDefinition other)
        {
            if ( ComputationNumber != other.ComputationNumber )
            {
                return false;
            }
            if ( ComputationName != other.ComputationName )
            {
                return false;
            }
            if ( Analog != other.Analog )
            {
                return false;
            }
            // Value?.Equals gives null when Value is null, and ?? then turns that into true only
            // if other.Value is also null. Examples: both null gives true; this null and other set
            // gives false; both set defers to Equals.
            if ( ! (Value?.Equals(other.Value) ?? (other.Value == null) ))
            {
                return false;
            }

            return true;
        }

        public ComputationDefinition Clone()
        {
            ComputationDefinition res = new ComputationDefinition
            {
                ComputationNumber = ComputationNumber,
                ComputationName = ComputationName,
                Analog = Analog,
                Value = Value?.Clone(),
            };
            return res;
        }
    }

}
