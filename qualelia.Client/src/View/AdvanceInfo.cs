using qualelia.Client.Data;

namespace qualelia.Client.View
{
    /// <summary>
    /// Structure to contain the indication of 'no data available' placed in data components.
    /// </summary>
    public class AdvanceInfo
    {
        /// <summary>
        /// Equal to long.MaxValue.
        /// </summary>
        public static readonly long InvalidStamp = 0x7FFFFFFFFFFFFFFF;

        /// <summary>
        /// Initializes new instance with a 'no data available' indication.
        /// </summary>
        public AdvanceInfo() : this(-1, false) { }

        /// <summary>
        /// Initializes new instance which is a copy of the given instance.
        /// </summary>
        /// <param name="other">The instance to copy from.</param>
        public AdvanceInfo(AdvanceInfo other)
        {
            // other must not be null.
            AdvanceTime = other.AdvanceTime;
            Resynchronize = other.Resynchronize;
        }

        /// <summary>
        /// The parameterless constructor passes -1 and false here as its no-data indication.
        /// </summary>
        public AdvanceInfo(long advanceTime, bool bResynchronize)
        {
            AdvanceTime = advanceTime;
            Resynchronize = bResynchronize;
        }

        public long AdvanceTime;
        public bool Resynchronize;
    }
}
