/*
 * Names the inputs in order. Phase voltages and currents take 0 to 7, line voltages 8 to 10 and
 * phase powers 11 to 13. Voltages and Currents are pinned at 900 and 901. NotSpecified is 1000,
 * AllInputsFromGrid 1001 and AllPowersFromGrid 1002. A default-initialised PQUInput is therefore
 * PhaseVoltage1, not NotSpecified.
 */
using System;
using System.ComponentModel;

namespace cytaRio.Shared.PQU;

// existing values persist in config
[Serializable]
public enum PQUInput
{
    [Description("PQUPhaseVoltage1")]
    PhaseVoltage1,
    [Description("PQUPhaseVoltage2")]
    PhaseVoltage2,
    [Description("PQUPhaseVoltage3")]
    PhaseVoltage3,
    [Description("PQUPhaseVoltageN")]
    PhaseVoltageN,
    [Description("PQUPhaseCurrent1")]
    PhaseCurrent1,
    [Description("PQUPhaseCurrent2")]
    PhaseCurrent2,
    [Description("PQUPhaseCurrent3")]
    PhaseCurrent3,
    [Description("PQUPhaseCurrentN")]
    PhaseCurrentN,
    [Description("PQULineVoltage12")]
    LineVoltage12,
    [Description("PQULineVoltage23")]
    LineVoltage23,
    [Description("PQULineVoltage31")]
    LineVoltage31,
    [Description("PQUPhasePower1")]
    PhasePower1,
    [Description("PQUPhasePower2")]
    PhasePower2,
    [Description("PQUPhasePower3")]
    PhasePower3,
    [Description("PQUVoltages")]
    Voltages = 900,
    [Description("PQUCurrents")]
    Currents,
    [Description("PQUNotSpecified")]
    NotSpecified = 1000,
    [Description("PQUAllInputsFromGrid")]
    AllInputsFromGrid,
    [Description("PQUAllPowersFromGrid")]
    AllPowersFromGrid
}
