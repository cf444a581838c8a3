/*
 * Column identifiers for the spectrum band table and the band combinations table; members are
 * numbered from 0 in the order listed, so Enable is 14 and Alarm is 4.
 */
namespace qualelia.View.FFT.Tables
{
    public enum SpectrumBandTableColumn
    {
        BandNumber,
        BandName,
        Module,
        Center,
        Delta,
        Lower,
        Upper,
        Peak,
        PeakFreq,
        RMS,
        PeakAlarm,
        PeakAlert,
        RMSAlarm,
        RMSAlert,
        Enable,
        Collapsed
    }

    public enum SpectrumCombinationsTableColumn
    {
        CombinationNumber,
        CombinationName,
        Value,
        Alert,
        Alarm
    }
}
