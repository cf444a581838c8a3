/*
 * Wraps one InspectraFilter as a link in an InspectraPreprocessor chain. Constructing a step
 * appends it to the preprocessor. The step asks the preprocessor for its input sample count and
 * timebase according to its position in the chain. It owns the output array that the filter takes
 * over when it reuses the step output, and resizes that array when the preprocess period changes.
 */
using qualelia.Expressions.Data;
using System.Diagnostics;

namespace cytaRio.Shared.Preprocessing
{
    public class InspectraFilterStep : IDebugOutputRetriever
    {
        protected InspectraFilter filter;

        protected InspectraPreprocessor preprocessor;

        protected double[] output;

        /// <summary>
        /// The filter's Step link is what its Initialize and Advance calls use to reach the sample
        /// counts.
        /// </summary>
        public InspectraFilterStep(InspectraPreprocessor preprocessor, InspectraFilter filter)
        {
            this.preprocessor = preprocessor;
            preprocessor.AddStep(this);
            this.filter = filter;
            this.filter.Step = this;
        }

        public double[] Output
        {
            get
            {
                return output;
            }
        }

        public int InputSamplesPerPreprocessPeriod
        {
            get
            {
                return preprocessor.GetInputSamplesPerPreprocessPeriod(this);
            }
        }

        /// <summary>
        /// Input count divided by the filter's sub-sampling factor, truncated; 100 input samples
        /// with factor 4 give 25.
        /// </summary>
        public int OutputSamplesPerPreprocessPeriod
        {
            get
            {
                Stopwatch watch = new Stopwatch();
                watch.Start();
                int inputSamplesPerPreprocessPeriod = preprocessor.GetInputSamplesPerPreprocessPeriod(this);
                int subSamplingFactor = GetSubSamplingFactor();
                watch.Stop();
                return inputSamplesPerPreprocessPeriod / subSamplingFactor;
            }
        }

        public int InputTimebase
        {
            get
            {
                return preprocessor.GetInputTimebase(this);
            }
        }

        public void ApplyRawData()
        {
            // Output must exist before filter.Initialize(), which by default takes Step.Output as
            // its own array.
            output = new double[2 * OutputSamplesPerPreprocessPeriod];
            if (filter != null)
            {
                filter.Initialize();
            }
        }

        public void Reset()
        {
            if (filter != null)
            {
                filter.Reset();
            }
        }

        /// <summary>
        /// Group delay in samples times this step's input timebase: 32 samples at timebase 10 give
        /// 320 units.
        /// </summary>
        public long GetDelay()
        {
            long groupDelayInSamples = filter.GetGroupDelayInSamples();
            long inputTimeBase = InputTimebase;
            long delayTime = groupDelayInSamples * inputTimeBase;
            return delayTime;
        }

        public int GetSubSamplingFactor()
        {
            return filter.GetSubSamplingFactor();
        }

        public void AdvanceOnePreprocessingPeriod(double[] input)
        {
            filter.AdvanceOnePreprocessingPeriod(input);
        }

        /// <summary>
        /// The filter is notified after the resize so that its Initialize picks up the new array.
        /// </summary>
        public void PreprocessPeriodChanged(long newPreprocessPeriod)
        {
            int outputSamplesPerPreprocessPeriod = OutputSamplesPerPreprocessPeriod;
            if (output.Length < outputSamplesPerPreprocessPeriod)
            {
                output = new double[2 * outputSamplesPerPreprocessPeriod];
            }
            else
            {
                if (output.Length > 2 * outputSamplesPerPreprocessPeriod)
                {
                    output = new double[(int)(1.5 * outputSamplesPerPreprocessPeriod)];
                }
            }
            filter.PreprocessPeriodChanged(newPreprocessPeriod);
        }
    }
}
