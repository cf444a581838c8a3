/*
 * Inserts the second text argument into the first at the index given by the third argument,
 * emitting the result at sample points where needed. Only these three arguments are iterated, and
 * the index is wrapped as a text iterator so that its changes create sample points.
 */
using qualelia.Expressions.Data;
using System;

namespace qualelia.Expressions.Functions
{
    internal class InsertTextFunction : BaseTextFunction
    {
        public InsertTextFunction(FunctionInfo info) : base(info) { }

        private string prevText;
        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            textIters = new ITextChannelDataIterator[3];

            textIters[0] = arguments[0] as ITextChannelDataIterator;
            if (textIters[0] == null)
                throw new ExpressionArgumentException(Info.type, 0);

            textIters[1] = arguments[1] as ITextChannelDataIterator;
            if (textIters[1] == null)
                throw new ExpressionArgumentException(Info.type, 1);

            textIters[2] = FloatToTextDataIterator.CreateIterator(arguments[2]);
        }

        protected override void OnSample(long x)
        {
            string text = textIters[0].CurrentString;
            if (text == null)
            {
                prevText = null;
                return;
            }

            string result;
            string insertion = textIters[1].CurrentString;
            if (insertion == null)
                result = text;
            else
            {
                // The index is clamped to 0..length. "ABC" with "x" at 1 gives "AxBC", and an
                // index of 10 appends to give "ABCx".
                int insertIdx = Math.Max(0, Math.Min(text.Length, (int)args[2].CurrentDouble));
                result = text.Insert(insertIdx, insertion);
            }


            // Emitted at new strings of either text, and otherwise only when the result changed,
            // such as after an index change.
            if (x == textIters[0].CurrentStringX || x == textIters[1].CurrentStringX)
                ins.Add(result, x);
            else if (prevText != result)
                ins.Add(result, x);

            prevText = result;
        }
    }
}
