namespace qualelia.FFT.Managed
{
    /// <summary>
    /// Sources that decide how input samples are taken.
    /// </summary>
    public enum FFTInputMode { Time, Speed, Length };
    public enum FFTValueMode { Absolute, Normalized };
    public enum FFTComponent { Power, Amplitude, Decibel, Cepstrum, PowerCepstrum };
    public enum FFTOrderType { Analog, SpeedPulseTrain, SpeedPulseCounter };
    public enum AveragingType { Linear, Exponential, Peak };
    public enum FFTWindow { Rectangular, Bartlett, Blackman, Hamming, Hanning,
                            BlackmanHarris, Flattop};
}
