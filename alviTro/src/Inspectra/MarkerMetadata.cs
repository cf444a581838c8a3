/*
 * Describes a marker by number, name and a frequency kept as a string; CompareTo lets a list of
 * markers be sorted by marker number.
 */
using System;

namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    public class MarkerMetadata : IComparable
    {
        private string name;
        private int markerNumber;
        private string freq;

        #region IComparable Members
        /// <summary>
        /// Ascending by marker number; a null argument counts as smaller, and any object that is
        /// not a MarkerMetadata throws.
        /// </summary>
        public int CompareTo(object other)
        {
            if (other == null)
                return 1;

            MarkerMetadata otherClass = other as MarkerMetadata;
            if (otherClass == null)
                throw new Exception("Comparing is impossible due to object type");

            if (this.markerNumber > otherClass.markerNumber)
                return 1;
            if (this.markerNumber < otherClass.markerNumber)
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
        public int MarkerNumber
        {
            get { return markerNumber; }
            set { markerNumber = value; }
        }

        public string Freq
        {
            get { return freq; }
            set { freq = value; }
        }

        #endregion
    }
}
