namespace qualelia.HD.Common.Query
{
    /// <summary>
    /// Field types
    /// </summary>
    public enum FieldType
    {
        /// <summary>
        /// Numeric
        /// </summary>
        Float,
        /// <summary>
        /// String
        /// </summary>
        Text
    }
}
