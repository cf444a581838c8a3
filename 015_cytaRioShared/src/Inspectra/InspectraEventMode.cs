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
        LowerUpper = 1
    }
}
