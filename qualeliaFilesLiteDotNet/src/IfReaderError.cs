namespace qualelia.qualeliaFilesLiteDotNet
{
    /// <summary>
    /// Result codes of the channel readers' blob reads.
    /// </summary>
    public enum IfReaderError
    {
        NoError = 0,
        /// <summary>The file grew or changed since the read was started.</summary>
        FileChanged = 1
    }
}
