namespace qualelia.HD.Common
{
    /// <summary>
    /// Determines what failed with store configuration.
    /// </summary>
    public enum WriterConfigError
    {
        /// No error
        None = 0,
        /// Configfile could not be read. Value: 0x0001
        SignalError = 1,
        /// Store directory is invalid. Value: 0x0002
        StoreInvalid = 2,
        /// Write access fails. Value: 0x0003
        WriteAccessDenied = 3,
        /// Existing store is incompatible. Value: 0x0004
        StoreIncompatible = 4,
        /// An existing store has changed. Value: 0x0005
        StoreChanged = 5,
        /// Configuration cannot be changed while a store is being written. Value: 0x0006
        StoreWritten = 6,
        /// A store has a smaller structure than requested. Value: 0x0007
        StoreSize = 7,
        /// Directory is not accessible i.e. the device is not ready. Value: 0x0008
        Inaccessible = 8,
        /// The ANALYSIS8_SIZE_VARIABLE parameter calculation set a negative or to large variable store size. Value: 0x0009
        ProfileError = 9,
        /// The writer has been stopped with ANALYSIS8_WRITER_FLUSH_AND_STOP
        Flushing = 10001,
        /// Restoring of a store is ongoing and no manual store should be added until the restoring has finished
        Restoring = 10002,
        /// The store is being erased, no configuration changes allowed during this time.
        Erasing = 10003,
        /// The store is being backuped, No changes allowed during this time
        ColdBackup = 10004,
        /// Parameters could not be set because the server is using a file config
        SettingConfig = 10005,
        /// No valid license could be found
        License = 10006,
        /// Not enough disk space to add store 
        NoDiskSpace = 10007,
        /// Checking writing is currently active for store 
        StoreMigrationActive = 10008
    }
}
