/*
 * Lists the orbit functions numbered 0 (OrbitX) to 7 (OrbitRotationCounter) by declaration order.
 * Each Description text starts with "Inspectra.".
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace cytaRio.Shared.Inspectra;

[Serializable]
public enum OrbitFunction
{
    [Description("Inspectra.OrbitX")]
    OrbitX,
    [Description("Inspectra.OrbitY")]
    OrbitY,
    [Description("Inspectra.OrbitCenterX")]
    OrbitCenterX,
    [Description("Inspectra.OrbitCenterY")]
    OrbitCenterY,
    [Description("Inspectra.PeakToPeakMax")]
    OrbitPeakToPeakMax,
    [Description("Inspectra.Eccentricity")]
    OrbitEccentricity,
    [Description("Inspectra.DistanceToClearance")]
    OrbitDistanceToClearance,
    [Description("Inspectra.RotationCounter")]
    OrbitRotationCounter
}
