namespace qualelia.View.GraphMan
{
    using System.Collections.Generic;

    /// <summary>
    /// Defines the <see cref="XLengthSegment" />.
    /// </summary>
    class XLengthSegment : XSegment
    {
        /// <summary>
        /// The BeginVal.
        /// </summary>
        public double BeginVal;
        /// <summary>
        /// The EndVal.
        /// </summary>
        public double EndVal;

        /// <summary>
        /// The Timestamps.
        /// </summary>
        public List<long> Timestamps;

        /// <summary>
        /// Initializes a new instance of the <see cref="XLengthSegment"/> class.
        /// </summary>
        /// <param name="startTime">The startTime<see cref="long"/>.</param>
        /// <param name="startVal">The startVal<see cref="double"/>.</param>
        public XLengthSegment(long startTime, double startVal)
            : base(startTime)
        {
            // A new segment starts with zero length and a single timestamp for its begin.
            BeginVal = EndVal = startVal;
            Timestamps = new List<long>(100);
            Timestamps.Add(this.Begin);
        }

        /// <summary>
        /// The IncreaseLength.
        /// </summary>
        /// <param name="newLength">The newLength<see cref="double"/>.</param>
        /// <param name="x">The x<see cref="long"/>.</param>
        public void IncreaseLength(double newLength, long x)
        {
            // Gaps in whole length units are filled with the last timestamp so that Timestamps[i]
            // stays the time at BeginVal + i; e.g. BeginVal 0, count 3, newLength 5.2 adds the old
            // last timestamp at 3 and 4, then x at 5.
            int delta = (int)(newLength - BeginVal);
            long last = Timestamps[Timestamps.Count - 1];
            for (int i = Timestamps.Count; i < delta; i++)
            {
                Timestamps.Add(last);
            }

            if (Timestamps.Count == delta)
            {
                Timestamps.Add(x);
            }

            EndVal = newLength;
            End = x;
        }
    }
}
