/*
 * Replaces every occurrence of the second argument in the first with the third, turning numeric
 * arguments into text, and emits the result at each sample point even when nothing was replaced.
 */
using qualelia.Expressions.Data;

namespace qualelia.Expressions.Functions
{
    internal class ReplaceTextFunction : BaseTextFunction
    {
        public ReplaceTextFunction(FunctionInfo info) : base(info) { }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            textIters = new ITextChannelDataIterator[arguments.Length];

            for (int i = 0; i < textIters.Length; i++)
            {
                textIters[i] = arguments[i] as ITextChannelDataIterator;
                if (textIters[i] == null)
                    textIters[i] = FloatToTextDataIterator.CreateIterator(arguments[i]);
            }
        }

        protected override void OnSample(long x)
        {
            string text = textIters[0].CurrentString;
            if (text == null)
                return;

            string pattern = textIters[1].CurrentString;
            string replacement = textIters[2].CurrentString;

            // A null or empty pattern, which string.Replace cannot take, or a null replacement
            // leaves the text unchanged.
            if (!string.IsNullOrEmpty(pattern) && replacement != null)
                text = text.Replace(pattern, replacement);

            ins.Add(text, x);
        }
    }
}
