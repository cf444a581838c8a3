/*
 * Keeps a sliding time window of min/max pairs and reports the average, maximum and minimum of
 * each series over it. Add trims entries older than the window before appending, and the
 * properties fall back to +1 or -1 when no data is stored.
 */
using System.Collections.Generic;

namespace qualelia.View.FFT
{
    internal class SlideCalc
    {
        long tSlide;

        List<long> bufTime;
        List<double> bufMin;
        List<double> bufMax;

        /// <summary>
        /// Window length after clamping, kept so that Reset() can rebuild with the same length.
        /// </summary>
        int storedMs;

        public SlideCalc(int ms)
        {
            Reset(ms);
        }

        public void Reset()
        {
            Reset(storedMs);
        }

        void Reset(int ms)
        {
            // Windows shorter than 100 ms are raised to 100, e.g. 30 becomes 100 and gives a
            // tSlide of 1,000,000.
            if (ms < 100) ms = 100;
            storedMs = ms;
            // Milliseconds to 100-nanosecond ticks, 10,000 per millisecond, the unit the time
            // references are compared in.
            tSlide = ms * 10000L;
            // The initial capacity assumes about one entry per 50 ms; the lists still grow beyond
            // it.
            bufMin = new List<double>(ms / 50);
            bufMax = new List<double>(ms / 50);
            bufTime = new List<long>(ms / 50);
        }

        public void Add(double min, double max, long timeRef)
        {
            if (tSlide == 0)
            {
                bufMin.Clear();
                bufMax.Clear();
                bufTime.Clear();
            }
            else
            {
                // Index of the oldest entry still inside the window, from timeRef − tSlide onward,
                // assuming timeRefs arrive in ascending order. Example: with a window of
                // 1,000,000, entries at 0, 500,000 and 900,000, and a timeRef of 1,200,000, the
                // cutoff is 200,000 and the index is 1, so the entry at 0 is removed.
                int i = bufTime.FindIndex((t) => t >= (timeRef - tSlide));
                if (i > 0)
                {
                    bufMin.RemoveRange(0, i);
                    bufMax.RemoveRange(0, i);
                    bufTime.RemoveRange(0, i);
                }
                else if (bufTime.Count > 0)
                {
                    // Reached when nothing needs trimming (index 0) or no entry is in the window
                    // (index -1); only the latter leaves the newest entry older than the cutoff,
                    // and then the lists are cleared.
                    if (bufTime[bufTime.Count - 1] < (timeRef - tSlide))
                    {
                        bufMin.Clear();
                        bufMax.Clear();
                        bufTime.Clear();
                    }
                }
            }
            // The new pair is always stored, and the three lists are always changed together, so
            // they share indices and counts.
            bufMin.Add(min);
            bufMax.Add(max);
            bufTime.Add(timeRef);
        }

        static double Avg(List<double> list)
        {
            double result = 0;

            foreach (var d in list)
                result += d;

            return result / list.Count;
        }

        static double Max(List<double> list)
        {
            double result = double.NegativeInfinity;
            foreach (var d in list)
                if (d > result) result = d;

            return result;
        }

        static double Min(List<double> list)
        {
            double result = double.PositiveInfinity;
            foreach (var d in list)
                if (d < result) result = d;

            return result;
        }

        /// <summary>
        /// With nothing stored since the last reset, the max-series statistics report +1 and the
        /// min-series ones -1, instead of NaN or an infinity.
        /// </summary>
        public double MaxAvg
        {
            get { return bufMax.Count == 0 ? 1 : Avg(bufMax); }
        }
        public double MaxMax
        {
            get { return bufMax.Count == 0 ? 1 : Max(bufMax); }
        }
        public double MaxMin
        {
            get { return bufMax.Count == 0 ? 1 : Min(bufMax); }
        }
        public double MinAvg
        {
            get { return bufMin.Count == 0 ? -1 : Avg(bufMin); }
        }
        public double MinMin
        {
            // Because both lists always have equal counts, testing either count gives the same
            // result.
            get { return bufMax.Count == 0 ? -1 : Min(bufMin); }
        }
        public double MinMax
        {
            get { return bufMin.Count == 0 ? -1 : Max(bufMin); }
        }
    }
}
