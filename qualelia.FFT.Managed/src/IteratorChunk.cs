/*
 * Walks one by one over the new samples found by Analyze, yielding each value and its timestamp.
 * CalcIteration must run after Analyze and before HasNext, Next and the current-value properties
 * are used.
 */
using System;

namespace qualelia.FFT.Managed
{
    #region IteratorChunk
    internal class IteratorChunk : AnalyzeChunk
    {
        #region data
        private Int32 iSlice;
        private Int32 iSample;
        #endregion
        #region Contructor
        public IteratorChunk(Int32 timebase)
            : base(timebase, 0.05f)
        {
            iSlice = 0;
            iSample = 0;
        }
        #endregion

        #region internal properties
        public Int32 Timebase
        {
            get { return timebase; }
        }
        #endregion
        #region Iterator
        //only call this after Analyze is called
        public void CalcIteration()
        {
            // Starts at the first slice kept by Analyze, skipping that slice's already covered
            // samples.
            iSlice = (sliceCount > 0 ? sliceStart : 0);
            iSample = (sliceCount > 0 ? startIndices[sliceStart] : 0);
        }
        public bool HasNext()
        {
            return (iSlice < sliceCount && iSample < slices[iSlice].Count);
        }

        public void Next()
        {
            ++iSample;
            // Moves past exhausted slices to each next slice's start index; on the last slice the
            // index runs past its end, so HasNext turns false.
            while (iSample >= slices[iSlice].Count && iSlice + 1 < sliceCount)
            {
                ++iSlice;
                iSample = startIndices[iSlice];
            }
        }

        public float CurrentValue
        {
            get { return slices[iSlice].Data[iSample]; }
        }

        public Int64 CurrentStamp
        {
            get { return slices[iSlice].TimeStamp + iSample * timebase; }
        }
        #endregion


    }
    #endregion
}
