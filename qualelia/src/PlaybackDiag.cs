/*
 * Carries playback diagnostics: a file name and a 64-bit relative position.
 */
using System;

namespace qualelia
{
    [Serializable]
    public class PlaybackDiag
    {
        public string Filename;
        public Int64 RelativePos;
    }
}
