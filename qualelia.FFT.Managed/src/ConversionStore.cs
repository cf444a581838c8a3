using System;
using System.Linq;

namespace qualelia.FFT.Managed
{
    /// <summary>
    /// One block of samples; AddIndex counts samples written, and when built from a segment no
    /// stamps array exists.
    /// </summary>
    class ConversionData
    {
        public float[] Buffer;
        public long[] StampsOfBuffer;
        public int BeginIndex;
        public int NrSamples;
        public int AddIndex;
        public int LostCount;
        public int ClearCount;
        public int ResSkipped;

        public ConversionData(int size)
        {
            Buffer = new float[size];
            StampsOfBuffer = new long[size];
            BeginIndex = 0;
            NrSamples = size;
            AddIndex = 0;
            LostCount = 0;
            ClearCount = 0;
            ResSkipped = 0;
        }

        public ConversionData(ArraySegment<float> segment)
        {
            Buffer = segment.Array;
            BeginIndex = segment.Offset;
            NrSamples = segment.Count;
            AddIndex = 0;
            LostCount = 0;
            ClearCount = 0;
            ResSkipped = 0;
        }

        public void Clear(bool increaseCount)
        {
            AddIndex = 0;
            LostCount = 0;
            if (increaseCount) ClearCount++;
        }

        /// <summary>
        /// Share of lost samples relative to the block size.
        /// </summary>
        public float FctLost
        {
            get { return (float)LostCount / (float)NrSamples; }
        }
        public int Free
        {
            get { return NrSamples - AddIndex; }
        }
    }

    class ConversionStore
    {
        //copy of original passed to constructor   
        private int size;

        //keep track how many samples hould overlap in input buffer
        private int overlapCount;

        //instead of a ringbuffer we use input and output
        private ConversionData input;
        private ConversionData output;

        /// <summary>
        /// The block size is rounded to the nearest power of two, so it may differ from the
        /// requested size.
        /// </summary>
        public ConversionStore(int size, float overlap)
        {
            //take size to closest power of two
            this.size = Calc.GetClosestPowerOfTwo(size);
            
            //create store
            input = new ConversionData(this.size);
            this.Overlap = overlap;
        }

        /// <summary>
        /// Overlap is turned into a sample count. Example: 0.5 on a 1024 block keeps 512 samples.
        /// </summary>
        public float Overlap { set { float fOverlap = Math.Min(Math.Max(0.0f, value), 1.0f); overlapCount = (int)((fOverlap) * size); } }
        public ConversionData Input { get { return input; } }
        public int Size { get { return size; } }
        public int OverlapCount { get { return overlapCount; } }

        public void Clear()
        {
            input.Clear(false);
            output = null;
        }

        public float FillFactor
        {
            get { return (float)input.AddIndex / (float)size; }
        }

        /// <summary>
        /// Hands the current input block to output and starts a new block holding the last
        /// overlapCount samples of the old one.
        /// </summary>
        public void InputToOutput()
        {
            if (input.AddIndex == 0) //cannot input to output when input is filled
            {
                //move input to output
                output = input;

                //create new input, copy overlap
                input = new ConversionData(this.size);
                if (overlapCount > 0)
                {
                    // The overlap is taken from the end of the finished block, together with its
                    // time stamps.
                    Array.Copy(output.Buffer, output.Buffer.Length - overlapCount, input.Buffer, 0, overlapCount);
                    Array.Copy(output.StampsOfBuffer, output.Buffer.Length - overlapCount, input.StampsOfBuffer, 0, overlapCount);
                }
                // The new block starts filling after the copied overlap.
                input.AddIndex = overlapCount;
            }
        }

        /// <summary>
        /// Pulls out the prepared output.
        /// </summary>
        /// <returns>
        /// The data with the samples. If output is not ready yet, NULL is returned.
        /// </returns>
        public ConversionData PullOutput()
        {
            // The output is handed over only once; a second pull returns null until a new block is
            // ready.
            ConversionData r = output;
            output = null;
            return r;
        }

        public void SetOutput(ArraySegment<float> outputData)
        {
            output = new ConversionData(outputData);
        }
    }
}
