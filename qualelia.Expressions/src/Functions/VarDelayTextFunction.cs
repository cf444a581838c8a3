/*
 * Delays a text signal by a time read on every sample from the second argument. The maximum delay
 * comes from the third argument (default 30) and is set at initialization. History is kept as runs
 * of identical text with repeat counts, oldest first, seeded with the starting text repeated
 * maxSamples times. Each sample extends the newest run, looks back the requested number of
 * samples, and then consumes one sample from the oldest run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using qualelia.Expressions.Data;
using qualelia.Expressions.Plugin;


namespace qualelia.Expressions.Functions
{
    class VarDelayTextFunction : ExpressionFunction
    {
        class TextAndCount
        {
            internal string Text;
            internal int Count;
        }
        private readonly List<TextAndCount> buffer = new List<TextAndCount>();

        int maxSamples;

        public VarDelayTextFunction(FunctionInfo info)
            : base(info)
        { }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            double maxT = 30;
            if (arguments.Length >= 3)
                maxT = Math.Max(0.0, GetFirstVal(2, arguments, xBegin));
            maxSamples = (int)Math.Round(maxT / (inserter.xBase / 10000000.0));
            if (maxSamples > 10000000)
                throw new ExpressionArgumentException(Info.type, 2);

            arguments[0].GotoX(xBegin);
            var textIt = arguments[0] as ITextChannelDataIterator;
            string inputText = textIt.CurrentString;

            var tc = new TextAndCount();
            tc.Count = maxSamples;
            tc.Text = inputText;
            buffer.Add(tc);

            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            var textIt = args[0] as ITextChannelDataIterator;
            string val = textIt.CurrentString;
            var last = buffer[buffer.Count - 1];
            if (last.Text == val)
            {
                last.Count += 1;
            }
            else
            {
                var tc = new TextAndCount();
                tc.Count = 1;
                tc.Text = val;
                buffer.Add(tc);
            }

            var delay = args[1].CurrentDouble;
            if (double.IsNaN(delay))
            {
                ins.Add(double.NaN);
            }
            else
            {
                int numSamples = Math.Min((int)Math.Round(delay / (ins.xBase / 10000000.0)), maxSamples);
                if (numSamples < 0)
                    numSamples = 0;

                string outputText = string.Empty;
                int nRemainingSamples = numSamples;
                // Walks the runs from newest to oldest, subtracting counts until one run covers
                // the target, so a delay of 0 gives the current text. For example, with runs [A:3,
                // B:2] and a delay of 2 samples, 2-2 = 0, then 0-3 < 0, so A is output.
                for (int i = buffer.Count - 1; i >= 0; --i)
                {
                    nRemainingSamples -= buffer[i].Count;
                    if (nRemainingSamples < 0)
                    {
                        outputText = buffer[i].Text;
                        break;
                    }
                }

                ins.Add(outputText, -1);
            }

            // The oldest run is removed only when another run remains, so the list never empties.
            // The total count returns to maxSamples after each sample, so the lookup always
            // reaches the run for any clamped delay.
            if (buffer[0].Count > 1)
                buffer[0].Count -= 1;
            else if (buffer.Count > 1)
                buffer.RemoveAt(0);
        }
    }
}
