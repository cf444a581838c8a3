/*
 * Option enumerations for the FFT settings. A member set to another member is an alias sharing its
 * value, and an unassigned member takes the value after the member written just before it; in
 * FFTWindow, Kayser follows FlatTop (6) and is 7. Reordering or inserting members therefore
 * changes numeric values.
 */
namespace qualelia.FFT.Managed
{
    public enum FFTInputMode { Time, Speed, Length, time = Time, fftInputNormal = Time, TimeSignal = Time, FFT = Time, Spectrum = Time, Angle = Speed, order = Speed, RPM = Speed, fftInputSpeed = Speed, RevSyncSignal = Speed, Direct, Advance, timeorder, FFTAdv, fftInputInspectra, Network, Cycle, LengthOrderBased_LengthAgainstOrder, LengthOrderBased_LengthVsOrderEquidistant, Simple, StatusTool, Hann1 };
    public enum FFTValueMode { Absolute, Normalized };
    public enum FFTComponent { Power, Amplitude, Decibel, Cepstrum, PowerCepstrum, PowerSpectrum = Power, MagSpectrum = Amplitude, PhaseShift, Phase, CPSD, Waterfall, Positive, PolarMagnitude, MillstrumPhase, Millstrum, Spectrum };
    public enum FFTOrderType { Analog, SpeedPulseTrain, SpeedPulseCounter, Off, Length, SpeedChannel, RPM, fftOrderTypeVariableRel, fftOrderTypeVariableAbs };
    public enum AveragingType { Linear, Exponential, Peak, Average = Linear, ExponentialTime = Exponential, ExponentialOrder };
    public enum FFTWindow { Rectangular, Bartlett, Blackman, Hamming, Hanning,
                            BlackmanHarris, Flattop, Rectangle = Rectangular, FlatTop = Flattop, Kayser, Gauss, Cosine};
}
