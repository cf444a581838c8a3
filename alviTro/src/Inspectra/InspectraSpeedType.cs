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

        // Members named by the parts that use this enum; new values follow the stored ones.
        ConstantSpeed = 3,
        NoInput = 4,
        SpeedEstimator = 5,
        SpeedSignal = 6,

    }
}
