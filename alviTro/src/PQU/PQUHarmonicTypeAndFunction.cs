/*
 * Numbers four members 0 to 3. Their Description texts match PQUAnalogSignalFunction members 9 to
 * 12 in the same order, for example AbsoluteHarmonic 2 ↔ HarmonicAbsolute 11.
 */
using System;
using System.ComponentModel;

namespace cytaRio.Shared.PQU;

// existing values persist in config
[Serializable]
public enum PQUHarmonicTypeAndFunction
{
    [Description("PQURelativeHarmonic")]
    RelativeHarmonic,
    [Description("PQURelativeInterharmonic")]
    RelativeInterharmonic,
    [Description("PQUAbsoluteHarmonic")]
    AbsoluteHarmonic,
    [Description("PQUAbsoluteInterharmonic")]
    AbsoluteInterharmonic
}
