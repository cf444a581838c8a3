using System;
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    public enum InspectraSpeedType
    {
        /// <summary>
        /// Values are persisted; a pulse type needs a pulses-per-revolution setting to give a
        /// speed.
        /// </summary>
        [Description("SpeedTypeSpeedAnalog")]
        SpeedAnalog = 0,
        [Description("SpeedTypeSpeedPulseCounter")]
        SpeedPulseCounter = 1,
        [Description("SpeedTypeSpeedPulseTrain")]
        SpeedPulseTrain = 2,
    }
}
