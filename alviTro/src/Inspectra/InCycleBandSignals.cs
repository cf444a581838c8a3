/*
 * Lists which in-cycle bands are signalled, from None (0) through LastBand (3), each with a
 * Description text.
 */
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    public enum InCycleBandSignals
    {
        [Description("None")]
        None = 0,

        [Description("AllBands")]
        AllBands,

        [Description("BandsWithHighestExceedence")]
        BandsWithHighestExceedence,

        [Description("LastUpdatedBand")]
        LastBand
    }
}
