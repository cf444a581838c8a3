/*
 * Two teach signal sort orders: Frequency (0) and Delta (1), each carrying a Description text.
 */
using System;
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    public enum InspectraTeachSignalSorting
    {
        [Description("SortedByFrequency")]
        Frequency = 0,

        [Description("SortedByDelta")]
        Delta
    }


}
