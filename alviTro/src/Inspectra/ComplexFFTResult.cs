namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Result of a complex Fast Fourier Transformation.
    /// When doing a fft of complex signal you need a FFT for the real part and imag part
    /// </summary>
    public class ComplexFFTResult
    {
        /// <summary>
        /// Holds the result for the whole signal together with the transforms of its real and
        /// imaginary parts.
        /// </summary>
        public double[] FFTValues      { get; set; }
        public double[] RealFFTValues  { get; set; }
        public double[] ImagFFTValues  { get; set; }
    }
}
