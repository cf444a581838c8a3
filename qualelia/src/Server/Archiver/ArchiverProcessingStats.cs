using System;
using qualelia.Data;
using System.Collections.Generic;
using qualelia.IoConfiguration;

namespace qualelia.Server.Archiver
{
    /// <summary>
    /// Contains the stats for an archiver processing config.
    /// </summary>
    [Serializable]
    public class ArchiverProcessingStats
    {
        public long AnalogSamplesPerSec = 0;
        public long DigitalSamplesPerSec = 0;
        public uint NrAnalogSignals = 0;
        public uint NrDigitalSignals = 0;
        public long BytesPerSec = 0;

        /// <summary>
        /// Returns the amount of total samples per sec for all signals.
        /// </summary>
        public long TotalSamplesPerSec
        {
            get
            {
                return (AnalogSamplesPerSec + DigitalSamplesPerSec);
            }
        }

        /// <summary>
        /// Updates the processing stats based on the signal list in the specified archiver processing configuration.
        /// </summary>
        internal void UpdateProcessingStats(CIoConfig ioconfig, List<ArchiverSignal> signals)
        {
            // The totals only ever grow, so a caller wanting fresh figures must start from a new
            // instance; signals whose id is not found in the io configuration are skipped.
            foreach (ArchiverSignal archSignal in signals)
            {
                CSignal cSignal = ioconfig.Search(archSignal.SignalId);
                if (cSignal != null)
                {
                    TimeSpan timebase = archSignal.Profile.GetProcessingTimebase(TimeSpan.FromTicks(cSignal.Timebase));
                    // Samples per second is one second in ticks divided by the processing
                    // timebase, e.g. a 1 ms timebase (10000 ticks) gives 10000000 / 10000 = 1000;
                    // integer division truncates, so timebases slower than one second give 0.
                    long samplesPerSec = TimeSpan.TicksPerSecond / timebase.Ticks;

                    if (cSignal.Digital)
                    {
                        DigitalSamplesPerSec += samplesPerSec;
                        NrDigitalSignals++;
                        // Digital samples are counted as one bit each, so 1000 samples per second
                        // add 125 bytes and fewer than 8 samples per second add nothing.
                        BytesPerSec += samplesPerSec / 8;
                    }
                    else //analog
                    {
                        AnalogSamplesPerSec += samplesPerSec;
                        NrAnalogSignals++;
                        // Analog samples cost the byte size of the signal data type, e.g. 1000
                        // samples of a 4 byte type add 4000 bytes per second.
                        BytesPerSec += samplesPerSec * cSignal.DataType.GetSize();
                    }
                }
            }
        }
    }
}
