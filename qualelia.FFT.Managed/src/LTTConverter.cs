/*
 * Turns a time-sampled data signal into one sampled at equal length steps, driven by a second
 * signal that carries length values. PrepareInput scans the new length samples and, each time the
 * length crosses one or more multiples of resLength, records a timestamp and the number of steps
 * crossed. CreateNextOutput then has the PickChunk interpolate data at those points into the
 * conversion input. PrepareInput must run first, and CreateNextOutput is called until the data
 * chunk reports Handled.
 */
using System;
using System.Collections.Generic;

namespace qualelia.FFT.Managed
{
    internal class LTTConverter : InputConverter
    {
        private PickChunk dataChunk;
        private IteratorChunk lengthChunk;
        private Int32 prevRes = 0, scale;
        private double resLength;
        private float startLength;

        /// <summary>
        /// Length at the last recorded step; NaN means there is no reference yet, so the next
        /// length sample becomes it.
        /// </summary>
        private float prevValue;

        private List<Int32> freqs;
        private List<Int64> stamps;

        /// <summary>
        /// Set by Clear so the first step found afterwards is dropped, while its length still
        /// becomes the reference.
        /// </summary>
        private bool bSkipFirstValue;


        public LTTConverter(ConversionStore store, Int32 tbData, Int32 tbLength, double resLength, 
            bool bDoNotSkipSamples)
        {
            startLength = 0.0f;
            prevValue = Single.NaN;
            this.store = store;
            this.resLength = resLength;
            dataChunk = new PickChunk(tbData, bDoNotSkipSamples);
            lengthChunk = new IteratorChunk(tbLength);            
        }

        public float StartLength
        {
            get { return startLength; }
            set { startLength = value; }
        }

        #region Conversion
        public override void Add(SignalSlice data, SignalSlice advanceData)
        {
            dataChunk.Add(data);
            lengthChunk.Add(advanceData);

        }

        public override void PrepareInput()
        {
            freqs = null;
            stamps = null;
            // No data slices remain, so nothing is prepared and CreateNextOutput does nothing.
            if (!dataChunk.Update()) return;
            Int32 oldClearCount = store.Input.ClearCount;
            lengthChunk.Analyze(store.Input);
            lengthChunk.CalcIteration();

            // Analyze may clear the input when loss is too high, which raises ClearCount; the
            // length reference is then reset.
            if(oldClearCount < store.Input.ClearCount)
                prevValue = Single.NaN;
            while (Single.IsNaN(prevValue))
            {
                if (lengthChunk.HasNext())
                {
                    prevValue = lengthChunk.CurrentValue;
                    prevRes = (Int32)(prevValue / resLength);                    
                    lengthChunk.Next();
                }
                else break;
            }

            Int32 curRes;
            Single curLength;
            Int32 tb = lengthChunk.Timebase;
            // count num revolutions
            freqs = new List<int>();
            stamps = new List<Int64>();
            while (lengthChunk.HasNext())
            {
                curLength = lengthChunk.CurrentValue;
                if (curLength > StartLength)
                {
                    curRes = (Int32)(curLength / resLength);
                    // Each crossed multiple of resLength is one output sample. Example: resLength
                    // 0.5, previous step 4 (length 2.1) and length 3.2 give step 6, so 2 samples
                    // are added for the interval starting one timebase before this sample.
                    if(curRes - prevRes >= 1)
                    {
                        if (!bSkipFirstValue)
                        {
                            freqs.Add(curRes - prevRes);
                            stamps.Add(lengthChunk.CurrentStamp - tb);
                        }
                        else
                            bSkipFirstValue = false;
                        prevValue = curLength;
                        prevRes = curRes;
                    }
                }
                else if (prevValue != StartLength)
                {
                    // At or below StartLength the input buffer is cleared once and the reference
                    // returns to StartLength, so step counting restarts from there.
                    store.Input.Clear(false);
                    prevValue = StartLength;
                    prevRes = (int)(prevValue / resLength);
                }
                lengthChunk.Next();
                    
            }
        }

        public override void CreateNextOutput()
        {
            if (stamps != null && freqs != null)
            {
                dataChunk.CopyTo(stamps, freqs, lengthChunk.Timebase, store);
                // Once all picked samples are copied, the lists are dropped until the next
                // PrepareInput.
                if (dataChunk.Handled)
                {
                    stamps = null;
                    freqs = null;
                }
            }
        }
        #endregion

        #region Start/Stop
        public override void Clear()
        {
            dataChunk.Clear();
            lengthChunk.Clear();
            prevRes = 0;
            bSkipFirstValue = true;
        }

        public override void ChangeDoNotSkipSamples(bool bDoNotSkipSamples)
        {
            if (dataChunk != null)
                dataChunk.ChangeDoNotSkipSamples(bDoNotSkipSamples);
            IDoNotSkipSamples lengthInterface = lengthChunk as IDoNotSkipSamples;
            if (lengthInterface != null)
                lengthInterface.ChangeDoNotSkipSamples(bDoNotSkipSamples);
        }


        #endregion
    }
}
