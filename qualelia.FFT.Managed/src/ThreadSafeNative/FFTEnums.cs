namespace qualelia.FFT.ThreadSafeNative
{
    // The settings of ComplexManagedFFTWrapper; callers pass them cast to int, in the same order
    // as the enums of the same names in qualelia.FFT.Managed.
    public enum FFTValueMode { Absolute, Normalized };
    public enum FFTWindow { Rectangular, Bartlett, Blackman, Hamming, Hanning,
                            BlackmanHarris, Flattop};
    public enum FFTComponent { Power, Amplitude, Decibel, Cepstrum, PowerCepstrum };
}
