using System;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Contains the result values of a signal.
    /// </summary>
    [Serializable]
    public class HelpSignalResult
    {
        /// <summary>
        /// The name of the signal the results belong to.
        /// </summary>
        // ReSharper disable once InconsistentNaming
        public string Name = String.Empty;
        /// <summary>
        /// Resulting value (Minimum, RMS, Peak, etc.)
        /// </summary>
        // ReSharper disable once InconsistentNaming
        public double Value;
    }
}
