using System;
using System.Runtime.InteropServices;
using qualelia.Expressions;

namespace cytaRio.Shared.Preprocessing
{    
    /// <summary>
    /// Base class for filters in Inspectra
    /// </summary>
    public abstract class InspectraFilter : IDebugOutputRetriever
    {
        public InspectraFilterStep Step { get; set; }

        public double[] Output { get; set; }

        /// <summary>
        /// With reuse, the filter writes straight into the step's array, so Step.Output is the
        /// result. Without reuse, the filter keeps its own array sized by the same grow/shrink
        /// rule.
        /// </summary>
        public virtual void Initialize(bool bReuseStepOutput)
        {
            if (bReuseStepOutput)
            {
                Output = Step.Output;
            }
            else
            {
                if (Output == null)
                {
                    Output = new double[0];
                }
                int outputSamplesPerPreprocessPeriod = Step.OutputSamplesPerPreprocessPeriod;
                if (Output.Length < outputSamplesPerPreprocessPeriod)
                {
                    Output = new double[2 * outputSamplesPerPreprocessPeriod];
                }
                else
                {
                    if (Output.Length > 2 * outputSamplesPerPreprocessPeriod)
                    {
                        Output = new double[(int)(1.5 * outputSamplesPerPreprocessPeriod)];
                    }
                }
            }
        }
        
        public virtual void Initialize()
        {
            Initialize(true);
        }

        /// <summary>
        /// Resets the internal state of the filter
        /// </summary>
        public virtual void Reset()
        {
        }

        /// <summary>
        /// Gets the sub sampling factor 
        /// </summary>
        /// <returns></returns>
        public virtual int GetSubSamplingFactor()
        {
            return 1;
        }

        /// <summary>
        /// Gets the group delay.
        /// </summary>
        /// <returns>The group delay.</returns>
        public abstract int GetGroupDelayInSamples();

        public virtual void PreprocessPeriodChanged(long newPreprocessPeriod)
        {
            Initialize();
        }

        public abstract void AdvanceOnePreprocessingPeriod(double[] input);
    }

    /// <summary>
    /// Class for a standard Finite Impulse Response Filter
    /// </summary>
    class InspectraFIRFilter : InspectraFilter
    {
        [DllImport("qualeliaThreadSafeNativeFFT.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void firFloat([In, Out] double[] buffer, [In] double[] coeffs, [In] double[] input, [Out] double[] output, int length, int filterLength);

        /// <summary>
        /// Gets the filter coefficients
        /// </summary>
        protected double[] coefficients;  // filter coefficients

        /// <summary>
        /// Gets the buffer used for the FIR algorithm storing the internal states
        /// </summary>
        protected double[] buffer;  // buffer needed for FIR-calculation in native code

        /// <summary>
        /// Initializes a new instance of the <see cref="InspectraFIRFilter"/> class.
        /// </summary>
        /// <param name="coefficients">The filter coefficients.</param>
        public InspectraFIRFilter(double[] coefficients)
        {
            this.coefficients = coefficients;
        }

        public override void Initialize(bool bReuseStepOutput)
        {
            base.Initialize(bReuseStepOutput);
            int firOrder = coefficients.Length;
            // The native FIR keeps the last filterLength-1 samples ahead of each period's input;
            // that history is copied over on resize.
            int newBufferLength = firOrder - 1 + Step.InputSamplesPerPreprocessPeriod;
            if (buffer != null)
            {
                if (buffer.Length < newBufferLength)
                {
                    double[] oldBuffer = buffer;
                    buffer = new double[2 * newBufferLength];
                    Array.Copy(oldBuffer, 0, buffer, 0, firOrder - 1);
                    return;
                }
                if (buffer.Length > 2 * newBufferLength)
                {
                    double[] oldBuffer2 = buffer;
                    buffer = new double[(int)(1.5 * newBufferLength)];
                    Array.Copy(oldBuffer2, 0, buffer, 0, firOrder - 1);
                    return;
                }
            }
            else
            {
                buffer = new double[2 * newBufferLength];
            }
        }

        public override void Reset()
        {
            base.Reset();
            Array.Clear(buffer, 0, buffer.Length);
        }

        public override int GetGroupDelayInSamples()
        {
            // Linear-phase delay, e.g. 65 taps give 32 samples.
            return (coefficients.Length - 1) / 2;
        }

        public override void AdvanceOnePreprocessingPeriod(double[] input)
        {
            int inputLength = Step.InputSamplesPerPreprocessPeriod;
            int filterLength = coefficients.Length;
            NativeFilterFunctions.firFloat(buffer, coefficients, input, Output, inputLength, filterLength);
        }
    }

    /// <summary>
    /// A filter that operates with configurations from <see cref="FilterConfiguration"/>
    /// </summary>
    public class InspectraConfiguredFilter : InspectraFilter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InspectraConfiguredFilter"/> class.
        /// </summary>
        /// <param name="filterConfig">The filter configuration</param>
        public InspectraConfiguredFilter(FilterConfiguration filterConfig)
        {
            this.filterConfiguration = filterConfig;
        }

        private readonly FilterConfiguration filterConfiguration;

        private Filter filter;

        public override int GetGroupDelayInSamples()
        {
            if (filter.bIIR)
                return 0;

            return filter.order / 2;
        }

        public override void Initialize(bool bReuseStepOutput)
        {
            base.Initialize(bReuseStepOutput);
            // A fresh Filter is built on every Initialize, including each period change, so the
            // internal state of an IIR filter restarts.
            filter = new Filter(filterConfiguration);

            filter.Initialize(Step.InputTimebase);
        }

        public override void AdvanceOnePreprocessingPeriod(double[] input)
        {
            int inputSamples = Step.InputSamplesPerPreprocessPeriod;
            for (int i = 0; i < inputSamples; i++)
            {
                Output[i] = filter.Calculate(input[i]);
            }
        }
    }

    /// <summary>
    /// Class for a Filter that Delays the Signal by nbSamplesToDelay
    /// </summary>
    class InspectraDelayFilter : InspectraFilter
    {
        /// <summary>
        /// Gets the buffer used for storing the delayed data
        /// </summary>
        protected double[] buffer;

        /// <summary>
        /// Gets the number of samples to delay.
        /// </summary>
        protected int nbSamplesToDelay;

        /// <summary>
        /// Initializes a new instance of the <see cref="InspectraDelayFilter"/> class.
        /// </summary>
        /// <param name="nbSamplesToDelay">The number of samples to delay.</param>
        public InspectraDelayFilter(int nbSamplesToDelay)
        {
            this.nbSamplesToDelay = nbSamplesToDelay;
        }

        public override void Initialize(bool bReuseStepOutput)
        {
            base.Initialize(bReuseStepOutput);
            // The buffer holds the delayed tail followed by the new period. After output, the last
            // nbSamplesToDelay samples move to the front, e.g. delay 3 with 10 inputs emits 3 old
            // samples then 7 new ones.
            int newBufferLength = nbSamplesToDelay + Step.InputSamplesPerPreprocessPeriod;
            if (buffer != null)
            {
                if (buffer.Length < newBufferLength)
                {
                    double[] oldBuffer = buffer;
                    buffer = new double[newBufferLength];
                    Array.Copy(oldBuffer, 0, buffer, 0, nbSamplesToDelay);
                    return;
                }
                if (buffer.Length > 2 * newBufferLength)
                {
                    double[] oldBuffer2 = buffer;
                    buffer = new double[(int)(1.5 * newBufferLength)];
                    Array.Copy(oldBuffer2, 0, buffer, 0, nbSamplesToDelay);
                    return;
                }
            }
            else
            {
                buffer = new double[2 * newBufferLength];
            }
        }

        public override int GetGroupDelayInSamples()
        {
            return nbSamplesToDelay;
        }

        public override void AdvanceOnePreprocessingPeriod(double[] input)
        {
            int inputLength = Step.InputSamplesPerPreprocessPeriod;
            Array.Copy(input, 0, buffer, nbSamplesToDelay, inputLength);
            Array.Copy(buffer, 0, Output, 0, inputLength);
            Array.Copy(buffer, inputLength, buffer, 0, nbSamplesToDelay);
        }
    }
}
