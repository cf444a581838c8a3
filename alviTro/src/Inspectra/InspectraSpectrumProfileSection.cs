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
        Events,

        // Members named by the parts that use this enum; new values follow the stored ones.
        AlertReportEvent = 4,
        CombinationsTab = 5,
        Event = 6,
        Nothing = 7,
        Spectrum = 8,

    }
}
