namespace qualelia.HD.Common
{
    /// <summary>
    /// Request mode of the store
    /// </summary>
    public enum RequestMode
    {
        /// <summary>
        /// Live data 
        /// </summary>
        Live = 0,
        /// <summary>
        /// Queries (recorded data)
        /// </summary>
        Query = 1
    }
}
