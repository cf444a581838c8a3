namespace cytaRio.Shared.Inspectra
{
    /// <summary>What an exported spectrum file holds: a spectrum's settings or a measurement.</summary>
    public enum InspectraElementType
    {
        Spectrum = 0,
        Measurement = 1
    }

    /// <summary>How a teach profile learns; only continuous learning is supported.</summary>
    public enum TeachLearningMode
    {
        ContinuousLearning = 0
    }
}
