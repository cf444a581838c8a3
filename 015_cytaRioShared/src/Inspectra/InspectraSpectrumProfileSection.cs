namespace cytaRio.Shared.Inspectra
{
    public enum InspectraSpectrumProfileSection
    {
        /// <summary>
        /// Sections of a spectrum profile, numbered implicitly from 0.
        /// </summary>
        Bands,
        Markers,
        Combinations,
        Events
    }
}
