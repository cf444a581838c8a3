/*
 * Lists the aggregation intervals, numbered 0 (HalfPeriod) to 6 (Custom) by order, so the default
 * value is HalfPeriod. Inserting a member before Custom would change Custom's number.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace cytaRio.Shared.PQU;

// existing values persist in config
[Serializable]
[Obfuscation(Exclude = true)] // this needs to be serialized
public enum PQUAggregationIntervalType
{
    [Description("PQUDINENHalfPeriod")]
    HalfPeriod,
    [Description("PQUDINENFFTWindow")]
    FFTWindow,
    [Description(@"PQUDINEN3Sec")]
    Sec3,
    [Description(@"PQUDINEN10Sec")]
    Sec10,
    [Description(@"PQUDINEN10Min")]
    Min10,
    [Description(@"PQUDINEN2Hrs")]
    Hrs2,
    [Description(@"Custom")]
    Custom
}
