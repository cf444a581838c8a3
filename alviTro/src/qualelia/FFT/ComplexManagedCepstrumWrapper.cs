using System;
using MathNet.Numerics.IntegralTransforms;

namespace qualelia.FFT.ThreadSafeNative
{
    /// <summary>
    /// Cepstrum of one block of n real samples: the amplitude spectrum of ComplexManagedFFTWrapper,
    /// integrated (intDiff &gt; 0) or differentiated (intDiff &lt; 0) |intDiff| times in the
    /// spectrum (lines k*freqStep) and multiplied by factor, then the real cepstrum
    /// |IFFT(ln|X|)| (power: IFFT(ln|X|^2)^2) into n/2 quefrency bins; the inverse transform is
    /// done by MathNet.Numerics.
    /// </summary>
    public class ComplexManagedCepstrumWrapper
    {
        private const double MinAmplitude = 1e-20;

        private ComplexManagedFFTWrapper fft;
        private bool power;
        private int intDiff;
        private double freqStep;
        private double factor;

        public ComplexManagedCepstrumWrapper(bool powerCepstrum, int numberOfSamples, int window, int intDiff, double freqStep, double factor)
        {
            ChangeSettings(powerCepstrum, numberOfSamples, window, intDiff, freqStep, factor);
        }

        public void ChangeSettings(bool powerCepstrum, int numberOfSamples, int window, int intDiff, double freqStep, double factor)
        {
            fft = new ComplexManagedFFTWrapper((int)FFTValueMode.Absolute, window, (int)FFTComponent.Amplitude, 0, numberOfSamples);
            power = powerCepstrum;
            this.intDiff = intDiff;
            this.freqStep = freqStep;
            this.factor = factor;
        }

        public void Free()
        {
            fft?.Free();
            fft = null;
        }

        public void CalculateCepstrum(float[] input, double[] rin, double[] iin, double[] rout, double[] iout, double[] fftData)
        {
            if (fft == null) throw new ObjectDisposedException("ComplexManagedCepstrumWrapper");
            double divider = 0;
            fft.CalculateFFT(input, rin, iin, rout, iout, fftData, ref divider);
            int m = fftData.Length, n = 2 * m;
            double omega = 2 * Math.PI * freqStep;
            double[] re = new double[n], im = new double[n];
            for (int k = 0; k <= m; k++)
            {
                double amp = (k < m ? fftData[k] : fftData[m - 1]) * factor;
                if (intDiff != 0)
                    amp = k == 0 ? 0 : amp * Math.Pow(omega * k, -intDiff);
                double l = Math.Log(Math.Max(Math.Abs(amp), MinAmplitude));
                re[k] = re[(n - k) % n] = power ? 2 * l : l;
            }
            Fourier.Inverse(re, im, FourierOptions.Matlab);
            for (int q = 0; q < m; q++)
                fftData[q] = power ? re[q] * re[q] : Math.Abs(re[q]);
        }
    }
}
