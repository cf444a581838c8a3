/*
 * Runs a chain of InspectraFilterStep objects over samples read from an IChannelDataIterator, one
 * preprocess period at a time, and copies the last step's output into the caller's array. Steps
 * register through AddStep and run in that order; each step's sample count and timebase follow
 * from the sub-sampling factors of the steps before it. ApplyRawData must run before Advance.
 * Advance first picks up the current preprocess period, resizing buffers and notifying steps if it
 * changed, then processes as many whole periods as both the range and the output array allow.
 * NextX holds the start of the next period and is -1 until started.
 */
using qualelia;
using qualelia.Expressions.Data;
using System;
using System.Collections.Generic;

namespace cytaRio.Shared.Preprocessing
{
    public class InspectraPreprocessor
    {
        protected double[] inputBuffer;

        protected IChannelDataIterator inputData;

        protected List<InspectraFilterStep> steps;

        protected long preprocessPeriod;

        /// <summary>
        /// Supplies the preprocess period; when null, the period is one input sample
        /// (inputData.xBase).
        /// </summary>
        protected Func<long> getPreprocessingPeriod;

        protected IRangeProvider ssProvider;

        public InspectraPreprocessor(Func<long> getPreprocessingPeriod)
        {
            steps = new List<InspectraFilterStep>();
            this.getPreprocessingPeriod = getPreprocessingPeriod;
        }

        public int InputTimebase
        {
            get
            {
                return inputData.xBase;
            }
        }

        public bool HasSteps
        {
            get
            {
                return steps.Count > 0;
            }
        }

        /// <summary>
        /// Input timebase times every step's sub-sampling factor: 100 with one step of factor 4
        /// gives 400. Returns -1 with no steps.
        /// </summary>
        public int OutputTimebase
        {
            get
            {
                if (steps.Count == 0)
                {
                    return -1;
                }
                int subSamplingFactor = 1;
                foreach (InspectraFilterStep current in steps)
                {
                    subSamplingFactor *= current.GetSubSamplingFactor();
                }
                return InputTimebase * subSamplingFactor;
            }
        }

        public int InputSamplesPerPreprocessPeriod
        {
            get
            {
                // Truncating division: a period of 10000 at timebase 100 gives 100 samples; at
                // timebase 300 it gives 33.
                return (int)(preprocessPeriod / InputTimebase);
            }
        }

        public int OutputSamplesPerPreprocessPeriod
        {
            get
            {
                return (int)(preprocessPeriod / OutputTimebase);
            }
        }

        public int DownSampleFactor
        {
            get
            {
                int outputTimeBase = OutputTimebase;
                int inputTimeBase = InputTimebase;
                int downSampleFactor = outputTimeBase / inputTimeBase;
                return downSampleFactor;
            }
        }

        public long NextX { get; protected set; }

        public double[] Output
        {
            get
            {
                if (steps.Count == 0)
                {
                    return null;
                }
                return steps[steps.Count - 1].Output;
            }
        }

        public double[] Input
        {
            get
            {
                return inputBuffer;
            }
        }

        public void Reset()
        {
            foreach (InspectraFilterStep current in steps)
            {
                current.Reset();
            }
            NextX = -1L;
        }

        public void ApplyRawData(IChannelDataIterator inputData)
        {
            this.inputData = inputData;
            // Sized from the current preprocessPeriod, which stays 0 until CheckPreprocessPeriod
            // first runs. Buffers may therefore start empty, and the first Advance grows them.
            inputBuffer = new double[InputSamplesPerPreprocessPeriod];
            foreach (InspectraFilterStep current in steps)
            {
                current.ApplyRawData();
            }
            // -1 makes the next CanAdvanceOnePreprocessPeriod start from the beginning of its
            // range.
            NextX = -1L;
        }

        /// <summary>
        /// The first step gets the raw per-period count, and each later step gets the previous
        /// step's output count, which in turn calls back here for that step. A step that is not
        /// registered gets -1.
        /// </summary>
        public int GetInputSamplesPerPreprocessPeriod(InspectraFilterStep step)
        {
            int stepIndex = steps.IndexOf(step);
            if (stepIndex < 0)
            {
                return -1;
            }
            if (stepIndex == 0)
            {
                return InputSamplesPerPreprocessPeriod;
            }
            return steps[stepIndex - 1].OutputSamplesPerPreprocessPeriod;
        }

        /// <summary>
        /// Multiplies only the factors of the steps before this one.
        /// </summary>
        public int GetInputTimebase(InspectraFilterStep step)
        {
            int stepIndex = steps.IndexOf(step);
            if (stepIndex < 0)
            {
                return -1;
            }
            int timebase = InputTimebase;
            for (int i = 0; i < stepIndex; i++)
            {
                timebase *= steps[i].GetSubSamplingFactor();
            }
            return timebase;
        }

        public long GetTotalDelay()
        {
            long totalDelay = 0L;
            foreach (InspectraFilterStep current in steps)
            {
                totalDelay += current.GetDelay();
            }
            return totalDelay;
        }

        public double GetTotalDelaySeconds()
        {
            long totalDelay = GetTotalDelay();
            // Timebase units count as 1e-7 s here, so 320 units are 0.000032 s.
            double delaySeconds = totalDelay / 1e7;
            return delaySeconds;
        }

        public void AddStep(InspectraFilterStep step)
        {
            steps.Add(step);
        }

        /// <summary>
        /// After a reset, anchors NextX at range.Begin. A period is then allowed only if it ends by
        /// range.End: a range of 0-25000 with period 10000 allows periods at 0 and 10000 but not at
        /// 20000.
        /// </summary>
        private bool CanAdvanceOnePreprocessPeriod(TimeRange range)
        {
            if (NextX < 0L)
            {
                NextX = range.Begin;
            }
            return NextX + preprocessPeriod <= range.End;
        }

        private void AdvanceOnePreprocessPeriod(TimeRange range)
        {
            if (inputData != null)
            {
                // Reads one sample per timebase step starting at NextX. NaN samples become 0
                // before they enter the filters.
                long endX = NextX + (long)InputSamplesPerPreprocessPeriod * inputData.xBase;
                long x = NextX;
                inputData.GotoX(x);
                int sampleIndex = 0;
                while (x < endX)
                {
                    double currentDouble = inputData.CurrentDouble;
                    if (double.IsNaN(currentDouble))
                    {
                        currentDouble = 0.0;
                    }
                    inputBuffer[sampleIndex++] = currentDouble;
                    x += inputData.xBase;
                    inputData.NextX(x);
                }
                // Each step consumes the previous step's output array; the raw buffer feeds the
                // first step.
                double[] stepInput = inputBuffer;
                foreach (InspectraFilterStep current in steps)
                {
                    current.AdvanceOnePreprocessingPeriod(stepInput);
                    stepInput = current.Output;
                }
                NextX += preprocessPeriod;
            }
        }
        
        public void CheckPreprocessPeriod()
        {
            if (getPreprocessingPeriod != null)
            {
                // Returns early when the period is unchanged, so buffers and steps are touched
                // only on a real change.
                if (preprocessPeriod == getPreprocessingPeriod())
                {
                    return;
                }
                preprocessPeriod = getPreprocessingPeriod();
            }
            else
            {
                if (inputData == null)
                {
                    return;
                }
                if (preprocessPeriod == inputData.xBase)
                {
                    return;
                }
                preprocessPeriod = inputData.xBase;
            }
            int inputSamplesPerPreprocessPeriod = InputSamplesPerPreprocessPeriod;
            // inputBuffer must already exist, so ApplyRawData has to come first. It grows to twice
            // the need when too small and shrinks to 1.5 times when more than twice.
            if (inputBuffer.Length < inputSamplesPerPreprocessPeriod)
            {
                inputBuffer = new double[2 * inputSamplesPerPreprocessPeriod];
            }
            else
            {
                if (inputBuffer.Length > 2 * inputSamplesPerPreprocessPeriod)
                {
                    inputBuffer = new double[(int)(1.5 * inputSamplesPerPreprocessPeriod)];
                }
            }
            foreach (InspectraFilterStep current in steps)
            {
                current.PreprocessPeriodChanged(preprocessPeriod);
            }
        }

        public void Advance(double[] output, TimeRange range)
        {
            CheckPreprocessPeriod();
            int outputSamplesPerPreprocessPeriod = OutputSamplesPerPreprocessPeriod;
            // Stops when no whole period is left in the range or the array cannot take another
            // full period. For example, 60 slots at 25 samples per period receive periods at
            // offsets 0 and 25.
            for (int outputIndex = 0; CanAdvanceOnePreprocessPeriod(range) && outputIndex + outputSamplesPerPreprocessPeriod <= output.Length; outputIndex += outputSamplesPerPreprocessPeriod)
            {
                AdvanceOnePreprocessPeriod(range);
                Array.Copy(Output, 0, output, outputIndex, outputSamplesPerPreprocessPeriod);
            }
        }
    }
}
