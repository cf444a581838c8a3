namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Contains all possible teach signals.
    /// </summary>
    public static class TeachSignals
    {
        /// <summary>
        /// Offset for nr. of bands to allow teaching more than 10 bands
        /// </summary>
        public const int BandNrOffset = 100000;
    }
}
