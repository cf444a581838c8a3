using System;
using System.Collections.Generic;

namespace cytaRio.Shared.Preprocessing
{
    /// <summary>
    /// Managed versions of the filter routines of the native qualeliaThreadSafeNativeFFT.dll:
    /// Parks-McClellan (Remez exchange) FIR design and block FIR filtering with kept history.
    /// </summary>
    internal static class NativeFilterFunctions
    {
        private const int NoError = 0, WarnMaxIterations = 1;
        private const int Bandpass = 0, Differentiator = 1;

        /// <summary>
        /// Filters length samples of input into output with filterLength coefficients. buffer
        /// holds the last filterLength-1 samples of the previous call at its start and is at least
        /// filterLength-1+length long; on return it holds those of this call.
        /// </summary>
        public static void firFloat(double[] buffer, double[] coeffs, double[] input, double[] output, int length, int filterLength)
        {
            int history = filterLength - 1;
            Array.Copy(input, 0, buffer, history, length);
            for (int i = 0; i < length; i++)
            {
                double sum = 0;
                int newest = i + history;
                for (int k = 0; k < filterLength; k++)
                    sum += coeffs[k] * buffer[newest - k];
                output[i] = sum;
            }
            Array.Copy(buffer, length, buffer, 0, history);
        }

        /// <summary>
        /// Equiripple FIR design into h (numtaps values). bands holds numband pairs of edges in
        /// cycles per sample (0..0.5), des the desired gain at each edge (linear in between),
        /// weight one weight per band. type: 0 bandpass (symmetric), 1 differentiator, 2 Hilbert
        /// (both antisymmetric). Returns 0, or 1 when maxIterations ran out.
        /// </summary>
        public static int remez(double[] h, int numtaps, int numband, double[] bands, double[] des, double[] weight,
            int type, int gridDensity, int maxIterations)
        {
            bool positive = type == Bandpass;
            bool odd = numtaps % 2 == 1;
            int r = numtaps / 2 + (odd && positive ? 1 : 0);

            // dense grid with desired response and weight
            double delf = 0.5 / (gridDensity * r);
            var grid = new List<double>();
            var d = new List<double>();
            var w = new List<double>();
            for (int b = 0; b < numband; b++)
            {
                double low = bands[2 * b], high = bands[2 * b + 1];
                if (b == 0 && !positive && low < delf) low = delf;
                if (!positive && odd && high > 0.5 - delf) high = 0.5 - delf;
                int k = Math.Max(1, (int)((high - low) / delf + 0.5));
                for (int i = 0; i <= k; i++)
                {
                    double f = i == k ? high : low + i * delf;
                    double t = high > low ? (f - low) / (high - low) : 0;
                    double dv = des[2 * b] + t * (des[2 * b + 1] - des[2 * b]);
                    double wv = weight[b];
                    if (type == Differentiator && dv > 0.0001) { dv *= f; wv /= f; }
                    grid.Add(f); d.Add(dv); w.Add(wv);
                }
            }

            // take the fixed factor of the symmetry case out of the response
            int n = grid.Count;
            for (int i = 0; i < n; i++)
            {
                double c = Symmetry(positive, odd, grid[i]);
                d[i] /= c;
                w[i] *= c;
            }

            var ext = new int[r + 1];
            for (int i = 0; i <= r; i++) ext[i] = (int)((long)i * (n - 1) / r);
            var x = new double[r + 1];
            var y = new double[r + 1];
            var ad = new double[r + 1];
            var e = new double[n];

            int result = WarnMaxIterations;
            for (int iter = 0; iter < maxIterations; iter++)
            {
                Parameters(ext, grid, d, w, x, y, ad);
                for (int i = 0; i < n; i++)
                    e[i] = w[i] * (d[i] - Response(grid[i], x, y, ad));
                Search(e, ext);
                double max = 0, min = double.MaxValue;
                foreach (int i in ext)
                {
                    max = Math.Max(max, Math.Abs(e[i]));
                    min = Math.Min(min, Math.Abs(e[i]));
                }
                if (max == 0 || (max - min) / max < 0.0001)
                {
                    result = NoError;
                    break;
                }
            }
            Parameters(ext, grid, d, w, x, y, ad);

            // sample the response at k/numtaps and transform it back into the impulse response
            var a = new double[numtaps / 2 + 1];
            for (int k = 0; k < a.Length; k++)
            {
                double f = (double)k / numtaps;
                a[k] = Response(f, x, y, ad) * Symmetry(positive, odd, f);
            }
            double m = (numtaps - 1) / 2.0;
            int last = odd ? numtaps / 2 : numtaps / 2 - 1;
            for (int i = 0; i < numtaps; i++)
            {
                double arg = 2 * Math.PI * (i - m) / numtaps;
                double v = positive ? a[0] : (odd ? 0 : a[numtaps / 2] * Math.Sin(Math.PI * (i - m)));
                for (int k = 1; k <= last; k++)
                    v += 2 * a[k] * (positive ? Math.Cos(arg * k) : Math.Sin(arg * k));
                h[i] = v / numtaps;
            }
            return result;
        }

        private static double Symmetry(bool positive, bool odd, double f)
        {
            if (positive) return odd ? 1 : Math.Cos(Math.PI * f);
            return odd ? Math.Sin(2 * Math.PI * f) : Math.Sin(Math.PI * f);
        }

        /// <summary>Barycentric weights, deviation and interpolation values at the extremals.</summary>
        private static void Parameters(int[] ext, List<double> grid, List<double> d, List<double> w, double[] x, double[] y, double[] ad)
        {
            int r = ext.Length - 1;
            for (int i = 0; i <= r; i++) x[i] = Math.Cos(2 * Math.PI * grid[ext[i]]);
            int step = (r - 1) / 15 + 1;
            for (int i = 0; i <= r; i++)
            {
                double denom = 1;
                for (int j = 0; j < step; j++)
                    for (int k = j; k <= r; k += step)
                        if (k != i) denom *= 2 * (x[i] - x[k]);
                if (Math.Abs(denom) < 1e-5) denom = denom < 0 ? -1e-5 : 1e-5;
                ad[i] = 1 / denom;
            }
            double num = 0, den = 0, sign = 1;
            for (int i = 0; i <= r; i++)
            {
                num += ad[i] * d[ext[i]];
                den += sign * ad[i] / w[ext[i]];
                sign = -sign;
            }
            double delta = num / den;
            sign = 1;
            for (int i = 0; i <= r; i++)
            {
                y[i] = d[ext[i]] - sign * delta / w[ext[i]];
                sign = -sign;
            }
        }

        private static double Response(double f, double[] x, double[] y, double[] ad)
        {
            double xc = Math.Cos(2 * Math.PI * f), num = 0, den = 0;
            for (int i = 0; i < x.Length; i++)
            {
                double c = xc - x[i];
                if (Math.Abs(c) < 1e-7) return y[i];
                c = ad[i] / c;
                den += c;
                num += c * y[i];
            }
            return num / den;
        }

        /// <summary>New extremals: the local extrema of the error, thinned to alternating signs.</summary>
        private static void Search(double[] e, int[] ext)
        {
            int n = e.Length;
            var found = new List<int>();
            for (int i = 0; i < n; i++)
            {
                double prev = i > 0 ? e[i - 1] : double.NaN, next = i < n - 1 ? e[i + 1] : double.NaN;
                bool max = e[i] > 0 && !(prev > e[i]) && !(next >= e[i]);
                bool min = e[i] < 0 && !(prev < e[i]) && !(next <= e[i]);
                if (max || min) found.Add(i);
            }
            if (found.Count < ext.Length) return;
            while (found.Count > ext.Length)
            {
                int remove = -1;
                for (int j = 1; j < found.Count && remove < 0; j++)
                    if (Math.Sign(e[found[j]]) == Math.Sign(e[found[j - 1]]))
                        remove = Math.Abs(e[found[j]]) < Math.Abs(e[found[j - 1]]) ? j : j - 1;
                if (remove < 0)
                    remove = Math.Abs(e[found[found.Count - 1]]) < Math.Abs(e[found[0]]) ? found.Count - 1 : 0;
                found.RemoveAt(remove);
            }
            found.CopyTo(ext);
        }
    }
}
