namespace qualelia.HD.Common
{
    /// <summary>
    /// Time mode of the request. Request can be 'online', 'offline' or live data slice.
    /// </summary>
    public enum TimeRequestMode
    {
        Online = 0,
        Offline = 1,
        /// <summary>
        /// The lowercase name is the enum's text form, so renaming it changes parsed and printed
        /// names.
        /// </summary>
        lastSlice = 2,
        Backward = 3
    }
}
