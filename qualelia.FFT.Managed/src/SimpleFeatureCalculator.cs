/*
 * Computes simple statistics of a sample array and bundles them in TimeInformation, one set per
 * FFT input block.
 */
using System;

namespace qualelia.FFT.Managed
{
    public class SimpleFeatureCalculator
    {
        static public double GetMinimum(double[] array)
        {
            // Starting at positive infinity means an empty array returns positive infinity.
            double min = double.PositiveInfinity;
            foreach (var d in array)
            {
                if (min > d) min = d;
            }
            return min;
        }

        static public double GetMaximum(double[] array)
        {
            // Starting at negative infinity means an empty array returns negative infinity.
            double max = double.NegativeInfinity;
            foreach (var d in array)
            {
                if (max < d) max = d;
            }
            return max;
        }

        static public double GetRMS(double[] array)
        {
            // Empty input returns positive infinity instead of dividing by zero. Example: {3, -4}
            // gives sqrt(25/2) ≈ 3.54.
            if (array.Length == 0) return double.PositiveInfinity;

            double sum = 0;
            for (int i = 0; i < array.Length; i++)
            {
                sum += array[i] * array[i];
            }
            return Math.Sqrt(sum / array.Length);
        }

        static public double GetAverage(double[] array)
        {
            // Empty input returns positive infinity, as in GetRMS.
            if (array.Length == 0) return double.PositiveInfinity;

            double sum = 0;
            for (int i = 0; i < array.Length; i++)
            {
                sum += array[i];
            }
            return sum / array.Length;
        }

        /// <summary>
        /// Crest is peak over RMS, the peak being the largest magnitude. Example: {3, -4} has peak 4
        /// and RMS about 3.54, crest about 1.13. An all-zero input gives 0.
        /// </summary>
        static public double GetCrest(double[] array)
        {
            if (array.Length == 0) return double.PositiveInfinity;

            // Negating the minimum turns the most negative sample into a magnitude to compare with
            // the maximum.
            double max = Math.Max(GetMaximum(array), -GetMinimum(array));
            double rms = GetRMS(array);
            if (rms == 0) return 0;
            return max / rms;
        }
    }

    /// <summary>
    /// Statistics of one FFT input block; the Active flags are set only once the values have been
    /// computed.
    /// </summary>
    public class TimeInformation
    {
        public double min, max, average, rms, crest;
        public bool minActive, maxActive, averageActive, rmsActive, crestActive;
        public double[] inputForFFT;

        public void CalculateTimeParameters()
        {
            // Null or empty input leaves every value at 0 and every flag false.
            if (inputForFFT == null || inputForFFT.Length == 0) return;

            min = SimpleFeatureCalculator.GetMinimum(inputForFFT);
            max = SimpleFeatureCalculator.GetMaximum(inputForFFT);
            average = SimpleFeatureCalculator.GetAverage(inputForFFT);
            rms = SimpleFeatureCalculator.GetRMS(inputForFFT);
            crest = SimpleFeatureCalculator.GetCrest(inputForFFT);

            minActive = maxActive = averageActive = rmsActive = crestActive = true;
        }
    }
}
