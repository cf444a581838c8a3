/*
 * One block of samples starting at a timestamp, with non-finite values replaced and counted as
 * lost.
 */
using System;

namespace qualelia.FFT.Managed
{
    public class SignalSlice
    {
        private Int64 tFirst;
        private ListWithArrayAccess<float> data;
        private bool nan = true;
        private Int32 nanCount = 0;

        private SignalSlice() { }

        public SignalSlice(Int64 tFirst, Int32 capacity)
        {
            this.tFirst = tFirst;
            data = new ListWithArrayAccess<float>(capacity);
        }

        public void Add(float value)
        {
            // While only NaN or infinite values have arrived, they are stored as they are; the
            // first finite value overwrites all of them and counts them as lost. Example: NaN,
            // NaN, 2, Inf stores 2, 2, 2, 2 with 3 lost.
            if (nan)
            {
                if (!(Single.IsNaN(value) || Single.IsInfinity(value)))
                {
                    nan = false;
                    nanCount += data.Count;
                    for (Int32 i = 0; i < data.Count; ++i)
                        data[i] = value;
                }
            }
            else if (Single.IsNaN(value) || Single.IsInfinity(value))
            {
                // Later non-finite values repeat the previous sample and count as lost.
                ++nanCount;
                value = (Single)data[data.Count - 1];
            }
            data.Add(value);
        }

        #region internal properties
        internal Int64 TimeStamp
        {
            get { return tFirst; }
        }

        internal ListWithArrayAccess<float> Data
        {
            get { return data; }
        }

        internal Int32 Count
        {
            get { return data.Count; }
        }

        internal float FctNan
        {
            get 
            {
                // A slice with no finite value, including an empty one, reports total loss, so
                // AnalyzeChunk.Add always rejects it.
                if (nan)
                    return 1.0f;
                return (Single)nanCount / (Single)data.Count;
            }
        }

        #endregion
    }
}
