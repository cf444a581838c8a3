namespace qualelia.HD.Common.Collections
{
    /// <summary>
    /// Specifies what action a dictionary should take when a key is already encountered.
    /// </summary>
    public enum DuplicatePolicy
    {
        /// <summary>
        /// Inserts value before the old.
        /// </summary>
        InsertFirst = 0,

        /// <summary>
        /// Inserts value after the old.
        /// </summary>
        InsertLast = 1,

        /// <summary>
        /// Replaces the first duplicate entry.
        /// </summary>
        ReplaceFirst = 2,

        /// <summary>
        /// Replaces the last duplicate entry.
        /// </summary>
        ReplaceLast = 3,

        /// <summary>
        /// Continues with the next entry.
        /// </summary>
        DoNothing = 4
    }
}
