/*
 * Drives text functions sample by sample. BaseTextFunction.Evaluate walks a time range, stops at
 * every point where any text iterator starts a new string, and calls OnSample there so a subclass
 * can build output from the current strings. Subclasses must fill textIters in OnInitialize, which
 * Evaluate calls once before sizing its per-iterator state. dataIters, when set, are moved along
 * but never decide the sample points. ConcatTextFunction joins the current strings of all
 * arguments, with numeric arguments turned into text, into one string per sample.
 */
using qualelia.Expressions.Data;
using System;
using System.Text;

namespace qualelia.Expressions.Functions
{
    internal class BaseTextFunction : ExpressionFunction
    {
        protected IChannelDataIterator[] dataIters;
        protected ITextChannelDataIterator[] textIters;
        /// <summary>
        /// Per text iterator, prevX is the string start already handled and nextX is the next
        /// change point still to emit; -1 and long.MaxValue mean none yet.
        /// </summary>
        protected long[] prevX, nextX;

        public BaseTextFunction(FunctionInfo info) : base(info) { }

        public override bool Evaluate(TimeRange timeRange, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            if (!bInitialized)
            {
                OnInitialize(timeRange.Begin, inserter, arguments);
                bInitialized = true;
                // Sized only after OnInitialize, because the subclass creates textIters there.
                prevX = new long[textIters.Length];
                nextX = new long[textIters.Length];
                for (int i = 0; i < prevX.Length; i++)
                {
                    prevX[i] = -1;
                    nextX[i] = long.MaxValue;
                }
            }

            this.ins = inserter;
            this.args = arguments;

            long x = timeRange.Begin;
            long minX = long.MaxValue;
            for (int i = 0; i < textIters.Length; i++)
            {
                textIters[i].GotoX(x);
                if (textIters[i].IsEob())
                    return false; // abort evaluating

                // A string start not handled yet is emitted at its own x, clamped up to the range
                // begin, so a string that began before the range yields one sample at Begin.
                // Otherwise the next sample is the iterator's next string start.
                if (prevX[i] != textIters[i].CurrentStringX)
                    nextX[i] = Math.Max(timeRange.Begin, textIters[i].CurrentStringX);
                else
                    nextX[i] = textIters[i].NextStringX;

                if (nextX[i] < minX)
                    minX = nextX[i];
            }

            if (dataIters != null)
            {
                for (int i = 0; i < dataIters.Length; i++)
                    dataIters[i].GotoX(x);
            }

            // Each pass steps every iterator to the earliest pending change and recomputes its
            // next one. With changes at 10 and 15 on one iterator and at 12 on another, OnSample
            // runs at 10, 12 and 15.
            while (minX < timeRange.End)
            {
                x = minX;
                minX = long.MaxValue;
                for (int i = 0; i < textIters.Length; i++)
                {
                    textIters[i].NextX(x);
                    if (textIters[i].IsEob())
                        return false; // abort evaluating

                    prevX[i] = textIters[i].CurrentStringX;
                    nextX[i] = textIters[i].NextStringX;

                    if (nextX[i] < minX)
                        minX = nextX[i];
                }

                if (dataIters != null)
                {
                    for (int i = 0; i < dataIters.Length; i++)
                        dataIters[i].NextX(x);
                }

                OnSample(x);
            }

            return true;
        }
        protected virtual void OnSample(long x) { }
    }

    internal class ConcatTextFunction : BaseTextFunction
    {
        private StringBuilder sb;

        public ConcatTextFunction(FunctionInfo info) : base(info) { }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            textIters = new ITextChannelDataIterator[arguments.Length];

            for (int i = 0; i < textIters.Length; i++)
            {
                textIters[i] = arguments[i] as ITextChannelDataIterator;
                if (textIters[i] == null)
                    textIters[i] = FloatToTextDataIterator.CreateIterator(arguments[i]);
            }

            sb = new StringBuilder();
        }

        protected override void OnSample(long x)
        {
            sb.Clear();
            for (int i = 0; i < textIters.Length; i++)
            {
                // A null current string counts as empty, so one missing argument does not drop the
                // other parts.
                sb.Append(textIters[i].CurrentString ?? "");
            }

            ins.Add(sb.ToString(), x);
        }
    }
}
