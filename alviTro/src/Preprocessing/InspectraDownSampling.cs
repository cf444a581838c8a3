using qualelia.Expressions.Data;
using cytaRio.Shared.Preprocessing.ParksMcClellan;

namespace cytaRio.Shared.Preprocessing
{
    /// <summary>
    /// Offers functionality to support down sampling with the help of the Inspectra pre-processing infrastructure
    /// </summary>
    public static class InspectraDownSampling
    {
        /// <summary>
        /// Adds the filter steps required for down-sampling to the specified preprocessor.
        /// In the down-sampling procedure this consists of
        /// (i) a low pass FIR filter which removes frequencies above the Nyquist frequency of
        /// the down-sampled signal
        /// (ii) a down-sampling step which only retains every nth sample
        /// </summary>
        /// <param name="preprocessor">The preprocessor to append the down-sampling steps to</param>
        /// <param name="dsConfig">The measurement configuration setting</param>
        /// <param name="timebase">The timebase of the measurement before down-sampling</param>
        public static void AddFilterStepsForDownsampling(InspectraPreprocessor preprocessor, DownSampleConfiguration dsConfig, int timebase)
        {
            // Integer division: a target timebase that is not a multiple of the input timebase is
            // truncated, e.g. 25/10 gives 2.
            int downSampleFactor = dsConfig.TargetTimebase / timebase; // 1 for no downsampling.

            //This is the timebase seperated by 10^7 s for fs[Hz].
            double inputTimeBase = 1e7 / timebase;
            double outputSampleRateWithoutTimebase = 1e7 / dsConfig.TargetTimebase;
            //The cutoff needs to be the Nyquist frequency divided by the SafetyFactor.
            //The nyquist frequency is half of the output Sample Rate.
            //And in order to remove the second factor pi (2*pi*2*f), we divide by two here.
            double normalizedCutoff = CDownSamplingSettings.DownSampleFilterSafetyFactor * outputSampleRateWithoutTimebase / 2 / inputTimeBase;

            var low = FilterCoefficientsRetriever.RetrieveLowPassFIR(CDownSamplingSettings.Order, normalizedCutoff);
            var lowPassStep = new cytaRio.Shared.Preprocessing.InspectraFIRFilter(low);
            // The step constructor registers itself with the preprocessor, so the created object
            // need not be kept. Order matters: the low-pass is added before decimation so aliasing
            // is removed first.
            new InspectraFilterStep(preprocessor, lowPassStep);

            var downSampleFilter = new InspectraDownSampleFilter(downSampleFactor);
            new InspectraFilterStep(preprocessor, downSampleFilter);
        }
    }

    /// <summary>
    /// Hold constant definitions for down-sampling
    /// </summary>
    public class CDownSamplingSettings
    {
        /// <summary>
        /// Filter order
        /// </summary>
        public const int Order = 65;
        /// <summary>
        /// Safety factor used for determining the cutoff frequency for the down-sampled signal
        /// </summary>
        public const double DownSampleFilterSafetyFactor = 0.9;
        /// <summary>
        /// Down-sampling configuration.
        /// </summary>
        protected DownSampleConfiguration config;

        /// <summary>
        /// Constructor initializing the needed data.
        /// </summary>
        /// <param name="c">The configuration of the down-sampling.</param>
        public CDownSamplingSettings(DownSampleConfiguration c)
        {
            config = c;
        }

        /// <summary>
        /// Get the down-sampled sample rate.
        /// </summary>
        /// <param name="inputTimebase">The original recording time base.</param>
        /// <param name="acqPeriod">The original acquisition period.</param>
        /// <returns>The down-sampled sample rate.</returns>
        public int GetFFTInputSignalTimebase(int inputTimebase, int acqPeriod)
        {
            //There is actually no need for the input time base, in case it is larger than the downsample timebase
            return config.TargetTimebase;
        }
    }
}
