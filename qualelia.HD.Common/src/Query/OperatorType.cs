namespace qualelia.HD.Common.Query
{
    /// <summary>
    /// Supported operator types
    /// </summary>
    public enum OperatorType
    {
        /// <summary>
        /// Equal
        /// </summary>
        Equals,
        /// <summary>
        /// Not equal
        /// </summary>
        NotEquals,
        /// <summary>
        /// Less than
        /// </summary>
        Less,
        /// <summary>
        /// Less than or equal
        /// </summary>
        LessOrEqual,
        /// <summary>
        /// Greater than
        /// </summary>
        Greater,
        /// <summary>
        /// Greater than or equal
        /// </summary>
        GreaterOrEqual,
        /// <summary>
        /// Contains
        /// </summary>
        Contains,
        /// <summary>
        /// Begins with
        /// </summary>
        BeginsWith,
        /// <summary>
        /// Ends with
        /// </summary>
        EndsWith,
        /// <summary>
        /// Does not contain
        /// </summary>
        NotContains,
        /// <summary>
        /// Does not begin with
        /// </summary>
        NotBeginsWith,
        /// <summary>
        /// Does not end with
        /// </summary>
        NotEndsWith
    }
}
