using System;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Gets the reference values of a signal.
    /// </summary>
    [Serializable]
    public struct TeachReferenceValues
    {
        /// <summary>
        /// True sets all three references to NaN, meaning not taught; false sets them to 0.0, which
        /// counts as a valid reference.
        /// </summary>
        public TeachReferenceValues(bool bInvalid)
        {
            ReferenceMin = bInvalid ? double.NaN : 0.0;
            ReferenceMax = bInvalid ? double.NaN : 0.0;
            ReferenceAvg = bInvalid ? double.NaN : 0.0;
        }

        /// <summary>
        /// The reference minimum value.
        /// </summary>
        public double ReferenceMin;

        /// <summary>
        /// The reference maximum value.
        /// </summary>
        public double ReferenceMax;

        /// <summary>
        /// The reference average value.
        /// </summary>
        public double ReferenceAvg;
    }
}
