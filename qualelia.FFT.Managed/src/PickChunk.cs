/*
 * Resamples a buffered data signal at arbitrary timestamps by linear interpolation and writes the
 * results into the conversion input. A converter calls Update to drop slices that end before the
 * last used timestamp, then passes lists of step stamps and step counts to CopyTo. Each stamp i
 * gets freqs[i] evenly spaced picks across one stamps timebase. CopyTo is called repeatedly,
 * tracking progress in sampleCountDone and handing each full buffer on, until Handled. A
 * forward-only slice cursor, reset by CopyTo, serves the lookups, so picks within one call must
 * come in nondecreasing time order.
 */
using System;
using System.Collections.Generic;

namespace qualelia.FFT.Managed
{
    #region PickChunk
    internal class PickChunk : SignalChunk, IDoNotSkipSamples
    {
        /// <summary>
        /// When true, backlog is never skipped.
        /// </summary>
        private bool bDoNotSkipSamples;
        /// <summary>
        /// Half a sample interval, used as tolerance when deciding whether a slice ends before
        /// tLast.
        /// </summary>
        Int32 tbDiv2;
        /// <summary>
        /// tPrev is the newest accepted slice start, consulted while the list is empty; tLast is
        /// the last step stamp from CopyTo, and slices ending before it are dropped by the next
        /// Update.
        /// </summary>
        Int64 tPrev, tLast;
        /// <summary>
        /// Cursor for PickExact; it only moves forward and is reset by each CopyTo.
        /// </summary>
        Int32 iSlice = 0;
        Int32 sampleCountDone = 0;
        bool handled = false;

        public PickChunk(Int32 timebase, bool bDoNotSkipSamples)
            : base(timebase)
        {
            tPrev = -1;
            this.bDoNotSkipSamples = bDoNotSkipSamples;
            tbDiv2 = timebase / 2;
        }
        #region Add/Remove
        public override void Add(SignalSlice slice)
        {
            lock (sliceLock)
            {
                bool bAdd = false;
                // Only strictly increasing slice start times are accepted; unlike AnalyzeChunk
                // there is no loss filter.
                if (slices.Count == 0)
                    bAdd = (tPrev == -1 || tPrev < slice.TimeStamp);
                else
                    bAdd = (slices[slices.Count - 1].TimeStamp < slice.TimeStamp);
                if (bAdd)
                {
                    slices.Add(slice);
                    tPrev = slice.TimeStamp;
                }
            }              

        }

        protected override void RemoveSlices()
        {
            lock (sliceLock)
            {
                Int32 iStart = -1;
                for (Int32 i = 0; i < sliceCount; ++i)
                {
                    // A leading slice is dropped when its last sample plus half a timebase lies
                    // before tLast, and removal stops at the first slice that reaches it. Example:
                    // timebase 10, slice at 0 with 5 samples ends at 40+5 = 45, so it goes when
                    // tLast is 50 but stays when tLast is 45.
                    if (slices[i].TimeStamp + (slices[i].Count - 1) * timebase + tbDiv2 < tLast)
                        iStart = i;
                    else break;
                }
                if (iStart > -1)
                    slices.RemoveRange(0, iStart + 1);
                sliceCount = slices.Count;
            }
        }

        /// <summary>
        /// Starts a new pass by dropping old slices and resetting progress; returns false when no
        /// data remains, and the converters then skip preparing output.
        /// </summary>
        public bool Update()
        {
            RemoveSlices();
            sampleCountDone = 0;
            handled = false;
            return sliceCount > 0;
        }

        #endregion

        #region Copy to Buffer
        private void PickWithInterpolation(Int64 timestamp, Int32 orderTimebase, Int32 freq, Int32 freqOffset, Int32 totalFreq,
            float[] buffer, Int64[] stampsOfBuffer, Int32 bufferOffset)
        {
            // addOffset is fractional so use double
            double addOffset = ((double)orderTimebase) / totalFreq;            
            // Picks are spaced orderTimebase/totalFreq apart starting at index freqOffset, so a
            // group split across calls continues where it stopped. Example: orderTimebase 100,
            // totalFreq 4, freqOffset 1 and freq 3 pick at +25, +50 and +75.
            double offsetOffset = freqOffset + 1;

            Int64 t = timestamp;
            if(freqOffset > 0)
                t += (Int32)(addOffset * freqOffset);

            for(Int32 i = 0; i < freq; ++i)
            {
                float val = PickExact(t);
                buffer[bufferOffset + i] = val;
                stampsOfBuffer[bufferOffset + i] = t;
                // Each offset is computed afresh from the group's start stamp, so truncation does
                // not add up over the group.
                t = timestamp + (Int32)(addOffset * offsetOffset);
                offsetOffset ++;
            }
        }
        private float Pick(Int64 timestamp)
        {
            Int32 iSample = 0;
            bool found = false;
            while (iSlice < sliceCount)
            {
                if (timestamp > slices[iSlice].TimeStamp - tbDiv2 &&
                    timestamp < slices[iSlice].TimeStamp + (slices[iSlice].Count - 1) * timebase + tbDiv2)
                {
                    iSample = (Int32)((timestamp - slices[iSlice].TimeStamp) / timebase);
                    found = true;
                    break;
                }
                ++iSlice;
            }
            if (!found)
            {
                // copy last value
                iSlice = sliceCount - 1;
                iSample = slices[iSlice].Data.Count - 1;
            }
            return slices[iSlice].Data[iSample];
        }

        private float PickExact(Int64 timestamp)
        {
            Int32 iSample = -1;
            Int64 stampSample = -1;
            Int32 jSlice = -1;
            // Moves the cursor to the slice whose span from start to start + Count*timebase
            // contains the timestamp; a timestamp in a gap before the cursor's slice stops the
            // search with no sample found.
            while (iSlice < sliceCount)
            {
                if (timestamp < slices[iSlice].TimeStamp)
                    break;
                if (timestamp < slices[iSlice].TimeStamp + slices[iSlice].Count * timebase)
                {
                    iSample = (Int32)((timestamp - slices[iSlice].TimeStamp) / timebase);
                    stampSample = slices[iSlice].TimeStamp + iSample * timebase;
                    break;
                }
                ++iSlice;
            }
            
            // Searches from the newest slice down to the cursor for the sample at or after the
            // timestamp, which may lie in the next slice. Example: timebase 10, slice at 100 with
            // 5 samples, timestamp 123: the first loop finds 120, this one finds index (23+9)/10 =
            // 3, i.e. 130.
            Int32 j = sliceCount - 1;
            for (; j >= iSlice; --j)
            {
                if (timestamp > slices[j].TimeStamp - timebase && timestamp <= slices[j].TimeStamp + ((slices[j].Count - 1) * timebase))
                {
                    jSlice = (Int32)((timestamp - slices[j].TimeStamp + timebase - 1) / timebase);
                    break;
                }
            }

            // No sample at or before the timestamp: 0 is returned.
            if (stampSample < 0)
                return 0.0f;
            // No later sample: the earlier sample is returned unchanged.
            if (jSlice < 0)
                return (Single)slices[iSlice].Data[iSample];
            double res = slices[iSlice].Data[iSample];
            double res2 = slices[j].Data[jSlice];

            // Linear interpolation by position between the two samples; in the example, fraction
            // 0.3 gives 0.7 of the value at 120 plus 0.3 of the value at 130.
            double fraction = ((double)(timestamp - stampSample)) / timebase;
            return (Single)(res * (1.0 - fraction) + res2 * fraction);
        }
        private void InternalCopy(
            List<Int64> stamps, List<Int32> freqs, Int32 stampsTimebase,
            Int32 iSource, Int32 amount, ConversionData dest, Int32 iDest)
        {
            // Without steps nothing is picked. stamps and freqs are read at the same index, so
            // they must have equal length.
            if (freqs.Count == 0)
                return;
            Int32 freqOffset = 0;
            Int32 iStampOffset = 0;
            Int32 curFreq = 0;
            // Finds which stamp group holds logical output index iSource, how many picks remain in
            // it and how many it already produced. Example: freqs 3 and 2 with iSource 4 give
            // group 1, one remaining, offset 1.
            if (iSource == 0)
            {
                curFreq = freqs[0];
                iStampOffset = 0;
                freqOffset = 0;
            }
            else
            {
                Int32 totalFreq = 0;
                for (Int32 i = 0; i < stamps.Count; ++i)
                {
                    totalFreq += freqs[i];
                    if (totalFreq > iSource)
                    {
                        curFreq = totalFreq - iSource;
                        freqOffset = freqs[i] - curFreq;
                        iStampOffset = i;
                        break;
                    }
                }
            }
            Int32 toCopyOfBuffer = 0;
            float[] buffer = dest.Buffer;
            Int64[] stampsOfBuffer = dest.StampsOfBuffer;
            Int32 totalToCopy = iDest + amount;

            while (iDest < totalToCopy)
            {
                // curFreq stays 0 when iSource lies past all groups, which ends the copy.
                if(curFreq == 0)
                    break;
                toCopyOfBuffer = Math.Min(curFreq, totalToCopy - iDest);
                // totalFreq is the group's full step count, so a partly done group keeps its
                // original spacing.
                Int32 totalFreq = curFreq + freqOffset;
                PickWithInterpolation(stamps[iStampOffset], stampsTimebase, toCopyOfBuffer, freqOffset, totalFreq,
                    buffer, stampsOfBuffer, iDest);
                iDest += toCopyOfBuffer;
                ++iStampOffset;
                // Groups after the first start at their own stamp.
                freqOffset = 0;
                if (iStampOffset < freqs.Count)
                    curFreq = freqs[iStampOffset];
            }

            dest.AddIndex = (iDest % buffer.Length);
        }
        public void CopyTo(List<Int64> stamps, List<Int32> freqs, Int32 stampsTimebase, ConversionStore store)
        {
            // Each call rescans the slices from the first one.
            iSlice = 0;
            ConversionData dest = store.Input;
            Int32 totalFreq = 0;
            // The summed step counts are the number of output samples this pass produces.
            foreach (Int32 res in freqs)
                totalFreq += res;
            Int32 toCopy = totalFreq - sampleCountDone;
            if (toCopy <= 0) return;
            Int32 iSkip = 0;
            // Everything fits without filling the buffer: it is all copied and no output is
            // produced.
            if (toCopy < dest.Free)
            {
                iSkip = toCopy;
                InternalCopy(stamps, freqs, stampsTimebase, sampleCountDone, toCopy, dest, dest.AddIndex);
            }
            else
            {
                Int32 newIterSize = store.Size - store.OverlapCount;
                // If the buffer holds less than the overlap, it is filled up to the overlap first,
                // then one hop (Size minus OverlapCount).
                if (dest.AddIndex < store.OverlapCount)
                {
                    Int32 toCopyFirst = store.OverlapCount - dest.AddIndex;
                    InternalCopy(stamps, freqs, stampsTimebase, sampleCountDone, toCopyFirst, dest, dest.AddIndex);
                    sampleCountDone += toCopyFirst;
                    iSkip = newIterSize;
                }
                else
                {
                    iSkip = dest.Free;
                }
                if (!bDoNotSkipSamples)
                {
                    toCopy = totalFreq - sampleCountDone;
                    // With two or more hops of backlog, whole hops are dropped so that one to two
                    // hops remain, using the same arithmetic as CopyChunk.
                    if (toCopy - 2 * newIterSize >= 0)
                    {
                        Int32 remainder = toCopy % newIterSize + newIterSize;
                        Int32 toSkip = toCopy - remainder;
                        sampleCountDone += toSkip;
                        Int32 toSkip2 = toSkip / newIterSize;
                        dest.ResSkipped += toSkip2;
                    }
                }
                InternalCopy(stamps, freqs, stampsTimebase, sampleCountDone, iSkip, dest, dest.AddIndex);
                store.InputToOutput();
            }
            // The last stamp of this pass becomes tLast, so the next Update discards slices that
            // end before it.
            tLast = stamps[stamps.Count - 1];
            sampleCountDone += iSkip;
            // Handled once every step of the pass has been written.
            handled = (sampleCountDone >= totalFreq);
        }

        #endregion
        #region Clear
        public sealed override void Clear()
        {
            lock (sliceLock)
            {
                // A tLast of 0 makes the next Update keep every slice whose end time is not
                // negative.
                tLast = 0;
                tPrev = -1;
                iSlice = 0;
                sliceCount = 0;
                slices.Clear();
                sampleCountDone = 0;
                handled = false;
            }
        }
        #endregion

        #region internal properties
        public bool Handled
        {
            get { return handled; }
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
