namespace qualelia.HD.Common
{
    /// <summary>
    ///     Represents file transfer request types
    /// </summary>
    public enum TransferType
    {
        /// <summary>
        ///     Upload from client to server
        /// </summary>
        Upload,

        /// <summary>
        ///     Download file from server
        /// </summary>
        Download
    }
}
