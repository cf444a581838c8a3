using cytaRio.Shared.Inspectra;

namespace qualelia.View.FFT
{
    public class StackBand
    {
        /// <summary>
        /// Data for one band marker shown in the stacked band display.
        /// </summary>
        public ViewBandMetadata SpectrumBandMetadata;
        public BandInformation BandInformation;

        /// <summary>
        /// The position of the band center in pixel
        /// </summary>
        public int CenterFreqPixel;

        /// <summary>
        /// Position of marker in diagram
        /// </summary>
        public double X;
        public SpectrumSlaveCurve Curve;

        public StackBand(double x, int centerFreqPixel, ViewBandMetadata spectrumBandMetadata, BandInformation bandInformation, SpectrumSlaveCurve curve)
        {
            X = x;
            CenterFreqPixel = centerFreqPixel;
            SpectrumBandMetadata = spectrumBandMetadata;
            BandInformation = bandInformation;
            Curve = curve;
        }
    }
}
