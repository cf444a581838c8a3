/*
 * Removes a character range from the text argument at each sample. The second argument is the
 * start index and the optional third is the length; without a length, everything from the start is
 * removed. Numeric arguments are wrapped as text iterators only so that their changes create
 * sample points; their values are read from args directly.
 */
using qualelia.Expressions.Data;
using System;

namespace qualelia.Expressions.Functions
{
    internal class DeleteTextFunction : BaseTextFunction
    {
        public DeleteTextFunction(FunctionInfo info) : base(info) { }

        private string prevText;
        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            textIters = new ITextChannelDataIterator[arguments.Length];

            textIters[0] = arguments[0] as ITextChannelDataIterator;
            if (textIters[0] == null)
                throw new ExpressionArgumentException(Info.type, 0);

            for (int i = 1; i < textIters.Length; i++)
            {
                textIters[i] = FloatToTextDataIterator.CreateIterator(arguments[i]);
            }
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
            int startIdx = Math.Max(0, (int)args[1].CurrentDouble);
            // A start past the end or a non-positive length keeps the text whole. For example,
            // "HELLO" with start 1 and length 2 gives "HLO", and with length 9 or no length gives
            // "H".
            if (startIdx >= text.Length)
            {
                result = text;
            }
            else if (args.Length > 2)
            {
                int len = (int)args[2].CurrentDouble;
                if (len <= 0)
                    result = text;
                else if (len >= text.Length - startIdx)
                    result = text.Remove(startIdx);
                else
                    result = text.Remove(startIdx, len);
            }
            else
                result = text.Remove(startIdx);


            // Output is added at each start of a new input string, and otherwise only when the
            // result differs from the last one, for example after the start or length changed.
            if (x == textIters[0].CurrentStringX)
                ins.Add(result, x);
            else if (prevText != result)
                ins.Add(result, x);

            prevText = result;
        }
    }
}
