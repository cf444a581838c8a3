using System;
using System.Linq;
using qualelia.Expressions.Data;
using qualelia.Logging;
using cytaRio.Shared.Preprocessing.ParksMcClellan;

namespace cytaRio.Shared.Preprocessing
{
    public static class InspectraEnveloping
    {
        /// <summary>
        /// Adds the filter steps required for enveloping.
        /// In the enveloping procedure this involves
        /// (i) a downsampling to the target frequency (if applicable)
        /// (ii) a bandpass filtering around the chosen frequency band combined with a Hilbert filter
        /// (iii) an optional final low pass filter
        /// </summary>
        /// <remarks>
        /// The final low pass filter is added when the low pass frequency is greater than zero. The aim of the low pass filter is to
        /// smooth out transients which occur intermittently in the enveloped signal.
        /// </remarks>
        /// <param name="preprocessor">The preprocessor to which the filter steps are added to</param>
        /// <param name="envConfig">The envelope configuration</param>
        /// <param name="timebase">The original timebase of the signal</param>
        /// <param name="downSampleFactor">The downsample factor (1 if no downsampling should be applied)</param>
        public static void AddFilterStepsForEnveloping(InspectraPreprocessor preprocessor, EnvelopeConfiguration envConfig, int timebase, int downSampleFactor)
        {
            // A null preprocessor silently adds nothing.
            if (preprocessor == null)
                return;

            //This is the timebase seperated by 10^7 s for fs[Hz].
            double envInputTimeBase = 1e7 / timebase;
            double hilbertLowFreq = envConfig.HilbertLowFreq;
            double hilbertUppperFreq = envConfig.HilbertUppFreq;
            double finalCutOffFreq = envConfig.FinalCutFreq;

            //The timebase of the output sample rate after downsampling.
            int timebaseWithDownSample = timebase * downSampleFactor;

            if(downSampleFactor > 1)
            {
                double inputTimebase = 1e7 / timebase;
                double downSampledTimebase = 1e7 / timebaseWithDownSample;

                //The cutoff needs to be the Nyquist frequency divided by the SafetyFactor.
                //The nyquist frequency is half of the output Sample Rate.
                //And in order to remove the second factor pi (2*pi*2*f), we divide by two here.
                double normalizedCutoff = 0.9 * downSampledTimebase / 2 / inputTimebase;

                var low = FilterCoefficientsRetriever.RetrieveLowPassFIR(65, normalizedCutoff);
                var lowPassStep = new InspectraFIRFilter(low);
                new InspectraFilterStep(preprocessor, lowPassStep);

                var downSampleFilter = new InspectraDownSampleFilter(downSampleFactor);
                new InspectraFilterStep(preprocessor, downSampleFilter);
            }

            //The output timebase of the downsampling step.
            double outputTimebase = envInputTimeBase / downSampleFactor;

            double normalizedLowBand = hilbertLowFreq / outputTimebase;
            double normalizedUpperBand = hilbertUppperFreq / outputTimebase;

            //Get the coefficients and setup the bandpass filter with the order of EnvOrder
            var bandpass = FilterCoefficientsRetriever.RetrieveBandPassFIR(CEnvelopingSettings.EnvOrder,
                normalizedLowBand, normalizedUpperBand, true);
            // The same band with the last argument false gives the second coefficient set, which
            // is passed to the envelope filter alongside the band-pass.
            var hilbert = FilterCoefficientsRetriever.RetrieveBandPassFIR(CEnvelopingSettings.EnvOrder, normalizedLowBand,
                normalizedUpperBand, false);
            // If either set contains NaN, the envelope step is skipped, only a debug log is
            // written, and the chain goes on without it; the final low-pass may still be added.
            if (bandpass.Any(x => Double.IsNaN(x)) || hilbert.Any(x=>Double.IsNaN(x)))
            {
                garroVik.DebugFormat(
                    "One of the filters for the enveloping contains NaN coefficients. Probably, this is because the configured frequencies are too tight for numeric stability for the remez algorithm. The enveloping cannot be applied.");
            }
            else
            {
                var envelopeStep = new InspectraEnvelopeFilter(bandpass, hilbert);
                new InspectraFilterStep(preprocessor, envelopeStep);
            }

            //Final low pass, Order: LP-Order
            if (finalCutOffFreq > 0)
            {
                double normalizedFinalCutoff = finalCutOffFreq / outputTimebase;
                double[] lp = FilterCoefficientsRetriever.RetrieveLowPassFIR(CEnvelopingSettings.LPOrder, normalizedFinalCutoff);
                // A NaN low-pass is dropped without a log message.
                if (!lp.Any(x => Double.IsNaN(x)))
                {
                    InspectraFIRFilter lp2 = new InspectraFIRFilter(lp);
                    new InspectraFilterStep(preprocessor, lp2);
                }
            }
        }

        public static void AddFilterStepDelay(InspectraPreprocessor preprocessor, int additionalDelaySamples)
        {
            var delay = new InspectraDelayFilter(additionalDelaySamples);
            new InspectraFilterStep(preprocessor, delay);
        }
    }

    public class CEnvelopingSettings
    {
        public const int EnvOrder = 130;
        public const int LPOrder = 80;

        /// <summary>
        /// When Testing is set, all three frequencies are divided by TestFactor; it is static, so
        /// it affects every instance.
        /// </summary>
        public static bool Testing = false;
        public static int TestFactor = 1;
        protected bool bEnvelopingActive;
        protected InspectraResampling resampling;
        protected EnvelopeConfiguration envelopeConfiguration;

        public CEnvelopingSettings(bool bEnvelopingActive, InspectraResampling resampling, EnvelopeConfiguration envelopeConfiguration)
        {
            this.bEnvelopingActive = bEnvelopingActive;
            this.resampling = resampling;
            this.envelopeConfiguration = envelopeConfiguration;
        }

        public bool EnvelopingActive
        {
            get { return bEnvelopingActive; }
        }

        public InspectraResampling Resampling
        {
            get { return resampling; }
        }

        public double HilbertLowFreq
        {
            get
            {
                return Testing ? envelopeConfiguration.HilbertLowFreq / TestFactor : envelopeConfiguration.HilbertLowFreq;
            }
        }

        public double HilbertUppFreq
        {
            get
            {
                return Testing ? envelopeConfiguration.HilbertUppFreq / TestFactor : envelopeConfiguration.HilbertUppFreq;
            }
        }

        public double FinalCutFreq
        {
            get
            {
                return Testing ? envelopeConfiguration.FinalCutFreq / TestFactor : envelopeConfiguration.FinalCutFreq;
            }
        }
    }
}
