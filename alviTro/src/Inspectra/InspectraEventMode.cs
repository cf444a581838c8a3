using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    public enum InspectraEventMode
    {
        /// <summary>
        /// Events compare against alert/alarm levels or against a lower/upper band.
        /// </summary>
        [Description("AlertAlarm")]
        AlertAlarm = 0,
        [Description("LowerUpper")]
        LowerUpper = 1,

        // Members named by the parts that use this enum; new values follow the stored ones.
        Absolute = 2,
        Detection = 3,
        Event = 4,
        EventOff = 5,
        Master = 6,
        Relative = 7,
        Slave = 8,

    }
}
