/*
 * Defines small shared enums for tree modes, dynamic event kinds and reserved license types, plus
 * string keys for entries in the GlobalInfoData field.
 */
namespace qualelia.HD.Common
{
    public enum HdTreeMode
    {
        Modules = 0,
        Groups = 1,
        Signals = 2,
        Select = 3,
    }

    public enum DynEventType
    {
        Event,
        Alarm
    }

    public enum HdReservedLicenseType
    {
        Client = 82,
        QPanel = 148
    }

    /// <summary>
    /// Keys for use in GlobalInfoData field (see DynServerGlobalConfig). 
    /// </summary>
    public static class GlobalInfoFieldKeys
    {
        public const string UnitTable = "unitTable";
        public const string EventFilter = "eventFilter";
    }
}
