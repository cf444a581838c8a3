/*
 * Computes an envelope as the magnitude of two parallel FIR outputs. The base class filters with
 * the Hilbert coefficients, while a second filter built from otherCoefficients on the same Step
 * filters the same input. Each period both filters run on the input, and the square root of their
 * summed squares is written into the Step's output.
 */
using cytaRio.Shared.Preprocessing.Pipeline;
using System;

namespace cytaRio.Shared.Preprocessing
{
    class InspectraEnvelopeFilter : InspectraFIRFilter
    {
        protected InspectraFIRFilter firHelpFilter;
        protected double[] otherCoefficients;

        public InspectraEnvelopeFilter(double[] hilbertCoefficients, double[] otherCoefficients)
            : base(hilbertCoefficients)
        {
            this.otherCoefficients = otherCoefficients;
        }

        public IDebugOutputRetriever DelayHelpFilterDebugOutputRetriever
        {
            get { return firHelpFilter; }
        }

        public override void Initialize(bool bReuseStepOutput)
        {
            base.Initialize(bReuseStepOutput);
            // The help filter is created only once and shares this Step; later Initialize calls
            // only reset it.
            if (firHelpFilter == null)
            {
                firHelpFilter = new InspectraFIRFilter(otherCoefficients);
                firHelpFilter.Step = Step;
            }
            firHelpFilter.Initialize(false);
        }

        public override void Initialize()
        {
            Initialize(false);
        }

        public override void AdvanceOnePreprocessingPeriod(double[] input)
        {
            base.AdvanceOnePreprocessingPeriod(input);
            firHelpFilter.AdvanceOnePreprocessingPeriod(input);
            double[] addOutput = firHelpFilter.Output;
            double[] helpOutput = Output;
            // If the help filter's output length differs, nothing is written for this period.
            if ((helpOutput.Length != Output.Length) || (addOutput.Length != Output.Length))
                return;
            double[] firOutput = Step.Output;
            int nOutputCount = Step.OutputSamplesPerPreprocessPeriod;
            // For filter outputs of 3 and 4, the envelope sample is 5.
            for (int i = 0; i < nOutputCount; ++i)
                firOutput[i] = Math.Sqrt(helpOutput[i] * helpOutput[i] + addOutput[i] * addOutput[i]);
        }
    }
}
