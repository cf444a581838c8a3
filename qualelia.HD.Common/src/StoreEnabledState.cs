namespace qualelia.HD.Common
{
    /// <summary>
    /// Whether store is enable, disable or has an invalid config
    /// </summary>
    public enum StoreEnabledState
    {
        Enabled = 0,
        Disabled = 1,
        /// <summary>
        /// Values 2 and 3 are both disabled, differing only by cause.
        /// </summary>
        DisabledLicense = 2,
        DisabledInvalid = 3,
        TempDisabled = 4
    }
}
