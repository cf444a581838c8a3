/*
 * Serializable timing diagnostics: a timebase, a sampling figure and a fixed-size array of
 * per-channel timing records.
 */
using System;

namespace qualelia
{
    [Serializable]
    public class SDTimingDiag
    {
        public int Timebase;
        public int SamplingEff;
        public SDChannelTiming[] Channels;

        public SDTimingDiag()
        {
            // Allocates 50 slots that each stay null until filled, so readers must skip null
            // entries and index only 0 to 49.
            Channels = new SDChannelTiming[50];
        }

        [Serializable]
        public class SDChannelTiming
        {
            public string PNName;
            public bool Valid;
            public int ValidData;
            public int ValidDataCounter;
        }
    }
}
