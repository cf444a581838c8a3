/*
 * Two teach delta calculation choices: Average (0) and Sum (1), each with a Description text.
 */
using System;
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    public enum InspectraTeachDeltaCalculationType
    {
        [Description("Average")]
        Average = 0,

        [Description("Sum")]
        Sum = 1
    }
}
