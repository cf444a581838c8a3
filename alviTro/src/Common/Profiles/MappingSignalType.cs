namespace cytaRio.Shared.Common.Profiles
{
    public enum MappingSignalType
    {
        /// <summary>
        /// Zero is the default for a new MappingSignal, so an unset type reads as Invalid.
        /// </summary>
        Invalid = 0,
        Numeric = 1,
        Digital = 2,
        Text = 3,

        // Members named by the parts that use this enum; new values follow the stored ones.
        Analog = 4,

    }
}
