/*
 * Reduces the sample rate by keeping every downSampleFactor-th input sample without filtering, so
 * it reports zero group delay and its factor as the subsampling factor.
 */
using cytaRio.Shared.Properties;

namespace cytaRio.Shared.Preprocessing
{
    class InspectraDownSampleFilter : InspectraFilter
    {
        protected int downSampleFactor;

        public InspectraDownSampleFilter(int downSampleFactor)
            : base()
        {
            this.downSampleFactor = downSampleFactor;
        }

        public override int GetGroupDelayInSamples()
        {
            return 0;
        }

        public override int GetSubSamplingFactor()
        {
            return downSampleFactor;
        }

        public override void AdvanceOnePreprocessingPeriod(double[] input)
        {
            // With a factor of 4, output i takes input[4*i], so the outputs come from inputs 0, 4,
            // 8 and so on.
            for (int i = 0; i < Step.OutputSamplesPerPreprocessPeriod; ++i)
                Output[i] = input[downSampleFactor * i]; // enough to take only the first element of each "bin"
        }
    }
}
