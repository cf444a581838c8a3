/*
 * Describes one combination by number, name and expression string, with the event entries attached
 * to it and the event numbers active on it. CompareTo lets a list of combinations be sorted by
 * combination number, and IsEventActive answers membership in the active-number list.
 */
using System;
using System.Collections.Generic;

namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    public class CombinationMetadata : IComparable
    {
        private string name;
        private int combinationNumber;
        private string expressionString;

        #region IComparable Members
        /// <summary>
        /// Ascending by combination number; null counts as smaller, and an argument that is not a
        /// CombinationMetadata throws.
        /// </summary>
        public int CompareTo(object other)
        {
            if (other == null)
                return 1;

            CombinationMetadata otherClass = other as CombinationMetadata;
            if (otherClass == null)
                throw new Exception("Comparing is impossible due to object type");

            if (this.combinationNumber > otherClass.combinationNumber)
                return 1;
            if (this.combinationNumber < otherClass.combinationNumber)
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
        public int CombinationNumber
        {
            get { return combinationNumber; }
            set { combinationNumber = value; }
        }

        public string ExpressionString
        {
            get { return expressionString; }
            set { expressionString = value; }
        }

        /// <summary>
        /// Both lists start empty rather than null, so callers can add entries without creating the
        /// lists first.
        /// </summary>
        private List<BandEventMetadata> bandEventMetadata = new List<BandEventMetadata>();
        public List<BandEventMetadata> BandEventMetadata
        {
            get { return bandEventMetadata; }
            set { bandEventMetadata = value; }
        }

        //digital signals
        private List<int> activeEventNumbers = new List<int>();
        public List<int> DigitalSignalsActive
        {
            get { return activeEventNumbers; }
            set { activeEventNumbers = value; }
        }
        /// <summary>
        /// Returns false if the list was set to null instead of throwing.
        /// </summary>
        public bool IsEventActive(int eventNumber)
        {
            return (activeEventNumbers != null) && activeEventNumbers.Contains(eventNumber); 
        }

        #endregion
    }
}
