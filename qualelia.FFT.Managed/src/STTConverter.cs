/*
 * Turns a time-sampled data signal into one sampled at equal distance steps by integrating a speed
 * signal. PrepareInput runs the speed samples through Analyze and accumulates the distance covered
 * between each pair of samples. Whenever that distance reaches one or more multiples of resLength,
 * it records a timestamp and a step count. CreateNextOutput passes these to the PickChunk, which
 * interpolates data at the steps into the conversion input, and repeats until the data chunk is
 * Handled.
 */
using System;
using System.Collections.Generic;

namespace qualelia.FFT.Managed
{
    internal class STTConverter : InputConverter
    {
        private PickChunk dataChunk;
        private IteratorChunk speedChunk;
        /// <summary>
        /// curLength is the distance accumulated since the last emitted step; after each emission
        /// it is below resLength.
        /// </summary>
        private double resLength, curLength;
        /// <summary>
        /// Speed at the previous sample; NaN means the next sample only sets it.
        /// </summary>
        private double prevValue;
        private List<Int32> freqs;
        private List<Int64> stamps;
        private bool bSkipFirstValue;

        private Int32 watchCount = 0;

        public STTConverter(ConversionStore store, Int32 tbData, Int32 tbSpeed, double resLength,
            bool bDoNotSkipSamples)
        {
            curLength = 0.0;
            prevValue = Double.NaN;
            this.store = store;
            this.resLength = resLength;
            dataChunk = new PickChunk(tbData, bDoNotSkipSamples);
            speedChunk = new IteratorChunk(tbSpeed);
        }

        public override void Add(SignalSlice data, SignalSlice advanceData)
        {
            dataChunk.Add(data);
            speedChunk.Add(advanceData);

        }

        public override void PrepareInput()
        {
            stamps = null;
            freqs = null;
            if (!dataChunk.Update()) return;
            Int32 oldClearCount = store.Input.ClearCount;
            speedChunk.Analyze(store.Input);
            speedChunk.CalcIteration();

            // When Analyze cleared the input, the accumulated distance and the speed reference are
            // discarded.
            if(oldClearCount < store.Input.ClearCount)
            {
                curLength = 0.0;
                prevValue = Double.NaN;
            }                
            if (Double.IsNaN(prevValue))
            {
                if (speedChunk.HasNext())
                {
                    prevValue = speedChunk.CurrentValue;
                    speedChunk.Next();
                }
            }

            double length;
            Int32 tbRes;
            Int32 tb = speedChunk.Timebase;
            // count number of revolutions
            freqs = new List<Int32>();
            stamps = new List<Int64>();

            double curSpeed;        /// curSpeed is here used for speed and is velocity dependent on direction.
            while (speedChunk.HasNext())
            {
                curSpeed = speedChunk.CurrentValue;

                //works for positive and negative velocities.
                if(prevValue >= 0.0 && curSpeed >= 0.0)
                {
                    // Both speeds are non-negative, so the sum of the two speeds over the full
                    // timebase is used.
                    length = (prevValue + curSpeed);
                    tbRes = tb;
                }
                else if(prevValue > 0.0 && curSpeed < 0.0)
                {
                    length = prevValue;
                    // Speed falls through zero, so only the positive part before the linear zero
                    // crossing counts. Example: timebase 10, previous 3, current -1 give 3/4 of
                    // 10, truncated to 7, with length 3.
                    tbRes = (int)((prevValue / (prevValue - curSpeed)) * tb);
                }
                else if(prevValue < 0.0 && curSpeed > 0.0)
                {
                    length = curSpeed;
                    // Speed rises through zero, so only the part after the crossing counts, using
                    // the current speed.
                    tbRes = (int)((curSpeed / (curSpeed - prevValue)) * tb);
                }
                else
                {
                    // Other sign combinations add no distance and leave prevValue unchanged, so
                    // distance never decreases.
                    speedChunk.Next();
                    continue;
                }
                //Calc distance traveled
                curLength += (length * tbRes / 20000000);

                //get number of output sample
                Int32 freq = (int)(curLength / resLength);

                // Whole steps are emitted and subtracted, keeping the fraction. Example: resLength
                // 0.5 and curLength 1.3 give 2 steps with 0.3 left over. A step dropped after
                // Clear still consumes its distance.
                if (freq > 0)
                {
                    if (!bSkipFirstValue)
                    {
                        freqs.Add(freq);
                        // The step is stamped one timebase before the current speed sample, at the
                        // start of the integrated interval.
                        stamps.Add(speedChunk.CurrentStamp - tb);
                    }
                    else
                        bSkipFirstValue = false;
                    curLength -= freq * resLength;
                }

                prevValue = curSpeed;
                speedChunk.Next();
            }

            if (freqs.Count > watchCount)
                watchCount = 2 * freqs.Count;
            else
                watchCount = Math.Max(20, freqs.Count);
        }

        public override void CreateNextOutput()
        {
            if (stamps != null && freqs != null)
            {                
                dataChunk.CopyTo(stamps, freqs, speedChunk.Timebase, store);
                // copy data
                if (dataChunk.Handled)
                {
                    stamps = null;
                    freqs = null;
                }
            }
        }

        public override void Clear()
        {
            dataChunk.Clear();
            speedChunk.Clear();
            // The first step found after a Clear is dropped.
            bSkipFirstValue = true;
        }

        public override void ChangeDoNotSkipSamples(bool bDoNotSkipSamples)
        {
            if(dataChunk != null)
                dataChunk.ChangeDoNotSkipSamples(bDoNotSkipSamples);
            IDoNotSkipSamples speedInterface = speedChunk as IDoNotSkipSamples;
            if( speedInterface != null)
                speedInterface.ChangeDoNotSkipSamples(bDoNotSkipSamples);
        }
    }
}
