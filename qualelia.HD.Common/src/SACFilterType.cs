using System;

namespace qualelia.HD.Common
{
    /// <summary>
	/// Access control filter type
	/// </summary>
	[Serializable]
    public enum SACFilterType
    {
        /// <summary>
        /// Allow specified filter
        /// </summary>
        Allow,
        /// <summary>
        /// Deny specified filter
        /// </summary>
        Deny
    }
}
