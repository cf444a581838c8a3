/*
 * Lists seven orbit placeholder kinds, numbered 0 (AngleX) to 6 (Direction) by order, each with a
 * Description equal to its name.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace cytaRio.Shared.Inspectra;

[Serializable]
public enum OrbitPlaceholderType
{
    [Description("AngleX")]
    AngleX,
    [Description("AngleY")]
    AngleY,
    [Description("OffsetX")]
    OffsetX,
    [Description("OffsetY")]
    OffsetY,
    [Description("AngleKeyPhasor")]
    AngleKeyPhasor,
    [Description("ClearanceDiameter")]
    ClearanceDiameter,
    [Description("Direction")]
    Direction
}
