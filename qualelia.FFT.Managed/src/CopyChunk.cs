/*
 * Copies the samples that Analyze marked as new into the conversion input buffer, stamping each
 * with its time, and hands the buffer on when it fills. CopyTo is called repeatedly after Analyze.
 * Each call copies what fits, moves a full buffer to the output and records progress in
 * sampleCountDone until Handled. Unless switched off, it drops older backlog in whole hop lengths
 * so that the newest samples are the ones copied.
 */
using System;
using System.Collections.Generic;

namespace qualelia.FFT.Managed
{
    #region CopyChunk
    internal class CopyChunk : AnalyzeChunk, IDoNotSkipSamples
    {
        /// <summary>
        /// When true, backlog is never skipped, so every new sample is eventually copied.
        /// </summary>
        bool bDoNotSkipSamples;
        public CopyChunk(Int32 timebase, bool bDoNotSkipSamples)
            : base(timebase, 0.1f)
        {
            this.bDoNotSkipSamples = bDoNotSkipSamples;
        }

        #region Copy to Buffer
        private void InternalCopy(Int32 iSource, Int32 amount, ConversionData dest, Int32 iDest)
        {
            Int32 beginIndex = 0;
            Int32 iSlice = sliceStart;
            Int32 totalCount = 0;
            // Finds the slice and in-slice index of logical sample iSource, counting only samples
            // from each slice's start index on. Example: counts 5 and 5 with start indices 2 and
            // 0, iSource 4 gives slice 1, index 1.
            for (Int32 i = sliceStart; i < sliceCount; ++i)
            {
                totalCount += slices[i].Count - startIndices[i];
                if (totalCount > iSource)
                {
                    iSlice = i;
                    beginIndex = slices[i].Count - (totalCount - iSource);
                    break;
                }
            }
            Int32 curAmount = 0;
            Int32 toCopy = amount;
            float[] buffer = dest.Buffer;
            Int64[] stampsOfBuffer = dest.StampsOfBuffer;
            for (Int32 i = iSlice; toCopy > 0; ++i)
            {
                if (i != iSlice)
                    beginIndex = startIndices[i];
                // A run stops at the slice end, the requested amount or the buffer end, whichever
                // comes first.
                curAmount = Math.Min(slices[i].Count - beginIndex, Math.Min(toCopy, buffer.Length - iDest));
                // A failed copy is ignored but the counters still advance, so those buffer
                // positions keep their previous contents.
                try
                {
                    slices[i].Data.CopyTo(beginIndex, buffer, iDest, curAmount);
                    Int64 stamp = slices[i].TimeStamp + timebase * beginIndex;
                    for (Int32 j = iDest; j < iDest + curAmount; ++j)
                    {
                        stampsOfBuffer[j] = stamp;
                        stamp += timebase;
                    }
                }
                catch (Exception)
                { }
                toCopy -= curAmount;
                iDest += curAmount;
            }
            // Reaching the buffer end wraps the add index to 0.
            dest.AddIndex = (iDest % buffer.Length);
        }

        public void CopyTo(ConversionStore store)
        {
            ConversionData dest = store.Input;            
            Int32 toCopy = sampleCount - sampleCountDone;
            if (toCopy <= 0) return;
            Int32 iSkip = 0;
            // Everything fits without filling the buffer, so it is all copied and no output is
            // produced.
            if (toCopy < dest.Free)
            {
                iSkip = toCopy;
                InternalCopy(sampleCountDone, toCopy, dest, dest.AddIndex);
            }
            else
            {
                Int32 newIterSize = store.Size - store.OverlapCount;
                // If the buffer holds less than the overlap, that part is filled first, then one
                // hop (Size minus OverlapCount) of further samples.
                if (dest.AddIndex < store.OverlapCount)
                {
                    Int32 toCopyFirst = store.OverlapCount - dest.AddIndex;
                    InternalCopy(sampleCountDone, toCopyFirst, dest, dest.AddIndex);
                    sampleCountDone += toCopyFirst;
                    iSkip = newIterSize;
                }
                else
                {
                    iSkip = dest.Free;
                }
                if (!bDoNotSkipSamples)
                {
                    toCopy = sampleCount - sampleCountDone;
                    // With at least two hops of backlog, whole hops are skipped so that between
                    // one and two hops remain. Example: hop 256 with 1000 left gives remainder
                    // 232+256 = 488, so 512 are skipped and ResSkipped grows by 2.
                    if (toCopy - 2 * newIterSize >= 0)
                    {
                        Int32 remainder = toCopy % newIterSize + newIterSize;
                        Int32 toSkip = toCopy - remainder;
                        sampleCountDone += toSkip;
                        Int32 toSkip2 = toSkip / newIterSize;
                        dest.ResSkipped += toSkip2;
                    }
                }
                InternalCopy(sampleCountDone, iSkip, dest, dest.AddIndex);
                // The buffer is full here, so it is passed on for processing.
                store.InputToOutput();
            }
            sampleCountDone += iSkip;
        }
        #endregion

        #region IDoNotSkipSamples Members

        public void ChangeDoNotSkipSamples(bool bDoNotSkipSamples)
        {
            this.bDoNotSkipSamples = bDoNotSkipSamples;
        }
        #endregion



    }
    #endregion
}
