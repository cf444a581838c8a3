using System;
using MathNet.Numerics;
using MathNet.Numerics.IntegralTransforms;

namespace qualelia.FFT.ThreadSafeNative
{
    /// <summary>
    /// Spectrum of one block of resData real samples, the transform done by MathNet.Numerics.
    /// The block is windowed, packed into resData/2 complex values (rin: even samples, iin: odd
    /// samples), transformed and unpacked into bins 0..resData/2-1 (rout/iout: real and imaginary
    /// part of each bin, unscaled).
    /// Absolute values are the window-corrected peak amplitude of a sine in signal units
    /// (2|X_k|/sum(w), the DC bin |X_0|/sum(w) is the mean); Normalized divides them by the largest
    /// bin. Power is the square of that, Decibel 20*log10 of it (reference 1), Cepstrum
    /// |IFFT(ln|X|)| and PowerCepstrum IFFT(ln|X|^2)^2. SuppressDc takes the block mean off first.
    /// Each instance keeps its own buffers, so instances may run on different threads.
    /// </summary>
    public class ComplexManagedFFTWrapper
    {
        // Floor for amplitudes before a logarithm is taken.
        private const double MinAmplitude = 1e-20;

        private FFTValueMode valueMode;
        private FFTComponent component;
        private bool suppressDc;
        private double[] window;
        private double windowSum;

        public ComplexManagedFFTWrapper(int valueMode, int window, int component, int suppressDc, int resData)
        {
            ChangeSettings(valueMode, window, component, suppressDc, resData);
        }

        public void ChangeSettings(int valueMode, int window, int component, int suppressDc, int resData)
        {
            if (resData < 2 || (resData & 1) != 0) throw new ArgumentOutOfRangeException("resData", "resData must be even and at least 2");
            this.valueMode = (FFTValueMode)valueMode;
            this.component = (FFTComponent)component;
            this.suppressDc = suppressDc != 0;
            this.window = CreateWindow((FFTWindow)window, resData);
            windowSum = 0;
            foreach (double w in this.window) windowSum += w;
        }

        /// <summary>
        /// Periodic window of length n: the first n values of the symmetric window of n+1.
        /// </summary>
        private static double[] CreateWindow(FFTWindow type, int n)
        {
            double[] w;
            switch (type)
            {
                case FFTWindow.Bartlett: w = Window.Bartlett(n + 1); break;
                case FFTWindow.Blackman: w = Window.Blackman(n + 1); break;
                case FFTWindow.Hamming: w = Window.Hamming(n + 1); break;
                case FFTWindow.Hanning: w = Window.Hann(n + 1); break;
                case FFTWindow.BlackmanHarris: w = Window.BlackmanHarris(n + 1); break;
                case FFTWindow.Flattop: w = Window.FlatTop(n + 1); break;
                default: w = Window.Dirichlet(n + 1); break;
            }
            Array.Resize(ref w, n);
            return w;
        }

        public void Free()
        {
            window = null;
        }

        /// <summary>
        /// Spectrum of buffer[beginIndex .. beginIndex+resData-1] into fftData (resData/2 values).
        /// </summary>
        public void CalculateFFT(float[] buffer, int beginIndex, double[] rin, double[] iin, double[] rout, double[] iout, double[] fftData)
        {
            Calculate(buffer, beginIndex, rin, iin, rout, iout, fftData);
        }

        /// <summary>
        /// Spectrum of input[0 .. resData-1]. normalizationDivider is what the absolute amplitudes
        /// were divided by, squared: 1 for Absolute, the largest amplitude squared for Normalized,
        /// -1 for the cepstra.
        /// </summary>
        public void CalculateFFT(float[] input, double[] rin, double[] iin, double[] rout, double[] iout, double[] fftData, ref double normalizationDivider)
        {
            normalizationDivider = Calculate(input, 0, rin, iin, rout, iout, fftData);
        }

        private double Calculate(float[] buffer, int beginIndex, double[] rin, double[] iin, double[] rout, double[] iout, double[] fftData)
        {
            if (window == null) throw new ObjectDisposedException("ComplexManagedFFTWrapper");
            int n = window.Length, m = n / 2;

            double mean = 0;
            if (suppressDc)
            {
                for (int i = 0; i < n; i++) mean += buffer[beginIndex + i];
                mean /= n;
            }
            for (int j = 0; j < m; j++)
            {
                rin[j] = rout[j] = (buffer[beginIndex + 2 * j] - mean) * window[2 * j];
                iin[j] = iout[j] = (buffer[beginIndex + 2 * j + 1] - mean) * window[2 * j + 1];
            }
            Fourier.Forward(rout, iout, FourierOptions.Matlab);

            // Unpack Z (m points) into X (n points): with E = (Z_k + conj Z_(m-k))/2,
            // O = -i(Z_k - conj Z_(m-k))/2 and t = exp(-2 pi i k/n): X_k = E + tO, X_(m-k) = conj(E - tO).
            double nyquist = rout[0] - iout[0];
            rout[0] = rout[0] + iout[0];
            iout[0] = 0;
            for (int k = 1; k <= m / 2; k++)
            {
                int l = m - k;
                double a = rout[k], b = iout[k], c = rout[l], d = iout[l];
                double er = (a + c) / 2, ei = (b - d) / 2, odr = (b + d) / 2, odi = (c - a) / 2;
                double tr = Math.Cos(2 * Math.PI * k / n), ti = -Math.Sin(2 * Math.PI * k / n);
                double pr = tr * odr - ti * odi, pi = tr * odi + ti * odr;
                rout[l] = er - pr;
                iout[l] = -(ei - pi);
                rout[k] = er + pr;
                iout[k] = ei + pi;
            }

            double max = 0;
            for (int k = 0; k < m; k++)
            {
                fftData[k] = Math.Sqrt(rout[k] * rout[k] + iout[k] * iout[k]) * (k == 0 ? 1 : 2) / windowSum;
                if (fftData[k] > max) max = fftData[k];
            }

            if (component == FFTComponent.Cepstrum || component == FFTComponent.PowerCepstrum)
            {
                Cepstrum(fftData, Math.Abs(nyquist) * 2 / windowSum, n);
                return -1;
            }

            double divider = 1;
            if (valueMode == FFTValueMode.Normalized && max > 0)
            {
                for (int k = 0; k < m; k++) fftData[k] /= max;
                divider = max * max;
            }
            for (int k = 0; k < m; k++)
            {
                if (component == FFTComponent.Power) fftData[k] *= fftData[k];
                else if (component == FFTComponent.Decibel) fftData[k] = 20 * Math.Log10(Math.Max(fftData[k], MinAmplitude));
            }
            return divider;
        }

        /// <summary>
        /// Real cepstrum from the amplitudes of bins 0..m-1 and the Nyquist bin, mirrored to n.
        /// </summary>
        private void Cepstrum(double[] fftData, double nyquist, int n)
        {
            int m = n / 2;
            bool power = component == FFTComponent.PowerCepstrum;
            double[] re = new double[n], im = new double[n];
            for (int k = 0; k <= m; k++)
            {
                double amp = Math.Max(k < m ? fftData[k] : nyquist, MinAmplitude);
                re[k] = re[(n - k) % n] = power ? 2 * Math.Log(amp) : Math.Log(amp);
            }
            Fourier.Inverse(re, im, FourierOptions.Matlab);
            for (int q = 0; q < m; q++)
                fftData[q] = power ? re[q] * re[q] : Math.Abs(re[q]);
        }
    }
}
