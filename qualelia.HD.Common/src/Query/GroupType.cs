namespace qualelia.HD.Common.Query
{
    /// <summary>
    /// Supported group/operator types
    /// </summary>
    public enum GroupType
    {
        /// <summary>
        /// And condition
        /// </summary>
        And,
        /// <summary>
        /// Or condition
        /// </summary>
        Or
    }
}
