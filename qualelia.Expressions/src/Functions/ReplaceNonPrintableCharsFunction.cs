/*
 * Replaces every character that TextHelper.IsPrint rejects in the first text argument with the
 * second argument, which may be text or a number turned into text. Without a second argument, such
 * characters are removed. The result is added at each sample point.
 */
using qualelia.Expressions.Data;
using qualelia.Utility;
using System.Text;

namespace qualelia.Expressions.Functions
{
    internal class ReplaceNonPrintableCharsFunction : BaseTextFunction
    {
        public ReplaceNonPrintableCharsFunction(FunctionInfo info) : base(info) { }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            textIters = new ITextChannelDataIterator[arguments.Length];

            for (int i = 0; i < textIters.Length; i++)
            {
                textIters[i] = arguments[i] as ITextChannelDataIterator;
                if (textIters[i] == null && i == 1)
                    textIters[i] = FloatToTextDataIterator.CreateIterator(arguments[i]);
            }
        }

        protected override void OnSample(long x)
        {
            string text = textIters[0].CurrentString;
            // Nothing is emitted while there is no current string.
            if (text == null)
                return;

            string replacement = string.Empty;
            if (textIters.Length > 1 && textIters[1] != null)
                replacement = textIters[1].CurrentString ?? string.Empty;

            // The builder is created only at the first rejected character, and the characters
            // before it are copied in. If IsPrint accepts every character, no copy is made and the
            // original string is emitted.
            StringBuilder sb = null;
            for (int i = 0; i < text.Length; i++)
            {
                if (!TextHelper.IsPrint(text[i]))
                {
                    if (sb == null)
                    {
                        sb = new StringBuilder();
                        if (i != 0)
                            sb.Append(text.Substring(0, i));
                    }
                    sb.Append(replacement);
                }
                else if (sb != null)
                    sb.Append(text[i]);
            }

            string result = sb != null ? sb.ToString() : null;
            ins.Add(result ?? text, x);
        }
    }
}
