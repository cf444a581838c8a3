/*
 * Buffers incoming signal slices for one channel. On each Analyze call it works out which samples
 * are new compared with the last analyzed time, how many samples were lost in gaps, and where
 * analysis must restart when loss grows too high. Add, RemoveSlices and Clear share sliceLock.
 * Analyze first calls RemoveSlices, which drops the slices handled by the previous pass and fixes
 * sliceCount for this pass. startIndices runs parallel to slices and holds, for each slice, the
 * first sample not already covered. Subclasses read sliceStart, startIndices and sampleCount and
 * advance sampleCountDone until Handled is true.
 */
using System;
using System.Collections.Generic;

namespace qualelia.FFT.Managed
{
    #region AnalyzeChunk
    internal class AnalyzeChunk : SignalChunk
    {
        #region Fields & Contructor
        /// <summary>
        /// Maximum accepted fraction of lost samples, clamped to 0 through 0.99 in the constructor;
        /// it filters slices in Add and triggers a restart in Analyze.
        /// </summary>
        protected float fctToleratedLoss;
        /// <summary>
        /// Timestamp of the last sample covered by the previous Analyze pass, or -1 before the
        /// first pass and after Clear.
        /// </summary>
        private Int64 tLast;
        /// <summary>
        /// Start time of the newest accepted slice; it is only consulted while the list is empty,
        /// so a slice older than already removed ones is still rejected.
        /// </summary>
        private Int64 tPrev;
        protected Int32 sliceStart = 0;
        protected Int32 sampleCount = 0;
        protected List<Int32> startIndices;
        protected Int32 sampleCountDone;
        public AnalyzeChunk(Int32 timebase, float toleratedLoss)
            : base(timebase)
        {
            tLast = -1;
            tPrev = -1;

            startIndices = new List<int>();
            fctToleratedLoss = (Single)Math.Max(0.0, Math.Min(0.99, toleratedLoss));

        }
        #endregion
        #region Add/Remove
        public override void Add(SignalSlice slice)
        {
            lock (sliceLock)
            {
                bool bAdd = false;

                if (slice.FctNan <= fctToleratedLoss)
                {
                    // Slices must arrive with strictly increasing start times; equal or older ones
                    // are dropped, as are slices whose NaN fraction exceeds the tolerance.
                    if (slices.Count == 0)
                        bAdd = (tPrev == -1 || tPrev < slice.TimeStamp);
                    else
                        bAdd = (slices[slices.Count - 1].TimeStamp < slice.TimeStamp);
                }
                if (bAdd)
                {
                    slices.Add(slice);
                    // Kept in step with slices; Analyze fills in the real start index.
                    startIndices.Add(0);
                    tPrev = slice.TimeStamp;
                }
            }
        }

        protected sealed override void RemoveSlices()
        {
            lock (sliceLock)
            {
                if (sliceCount > 0)
                {
                    // Slices counted in the previous pass are dropped; slices added since then
                    // stay and become this pass's batch.
                    slices.RemoveRange(0, sliceCount);
                    startIndices.RemoveRange(0, sliceCount);
                }
                sliceCount = slices.Count;
            }
        }
        #endregion

        #region Analyze
        public void Analyze(ConversionData data)
        {
            RemoveSlices();
            sliceStart = 0;
            sampleCount = 0;
            sampleCountDone = 0;
            if (sliceCount > 0)
            {
                // On the first pass the expected time is set so the first slice starts exactly on
                // it and nothing counts as lost.
                if (tLast == -1) tLast = slices[0].TimeStamp - timebase;
                Int64 nextTimeStamp = tLast + timebase;
                for (Int32 i = 0; i < sliceCount; ++i)
                {
                    if (slices[i].TimeStamp < nextTimeStamp)
                    {
                        // The slice overlaps already covered time, so its leading samples are
                        // skipped. Example: timebase 10, next expected 110, slice at 90 with 5
                        // samples: start index (110-90)/10 = 2, leaving 3 new samples.
                        startIndices[i] = Math.Min((Int32)((nextTimeStamp - slices[i].TimeStamp) / timebase), slices[i].Count);
                        sampleCount += (slices[i].Count - startIndices[i]);
                    }
                    else
                    {
                        startIndices[i] = 0;
                        sampleCount += slices[i].Count;
                        // A gap between the expected and actual start adds the missing sample
                        // count to LostCount, e.g. expected 140 and slice at 160 with timebase 10
                        // adds 2.
                        if (slices[i].TimeStamp > nextTimeStamp)
                            data.LostCount += (Int32)((slices[i].TimeStamp - nextTimeStamp) / timebase);

                    }
                    // When loss exceeds the tolerance, the conversion data is cleared and the
                    // usable samples restart at this slice.
                    if (data.FctLost > fctToleratedLoss)
                    {
                        data.Clear(true);
                        sliceStart = i;
                        sampleCount = slices[i].Count - startIndices[i];
                    }

                    // The next expected time is one timebase past this slice's last sample.
                    nextTimeStamp = slices[i].TimeStamp + slices[i].Count * timebase;
                }
                tLast = nextTimeStamp - timebase;
            }
        }
        #endregion

        #region Clear
        public sealed override void Clear()
        {
            lock (sliceLock)
            {
                tLast = -1;
                tPrev = -1;
                sliceCount = 0;

                sliceStart = 0;

                sampleCount = 0;
                sampleCountDone = 0;

                slices.Clear();
                startIndices.Clear();
            }
        }
        #endregion
        #region internal properties
        /// <summary>
        /// True once the consumer has advanced sampleCountDone over all new samples found by the
        /// last Analyze.
        /// </summary>
        public bool Handled
        {
            get { return sampleCountDone >= sampleCount; }
        }
        #endregion
    }
    #endregion
}
