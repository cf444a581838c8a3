/*
 * Trims whitespace from the text argument at each sample point. An optional second argument
 * chooses the kind: 1 trims the start, 2 the end, 3 removes all blanks via StringHelper, and any
 * other value or none trims both ends.
 */
using System;
using qualelia.Expressions.Data;
using qualelia.Utility;

namespace qualelia.Expressions.Functions
{
    internal class TrimTextFunction : BaseTextFunction
    {
        public TrimTextFunction(FunctionInfo info) : base(info) { }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            textIters = new ITextChannelDataIterator[1];

            textIters[0] = arguments[0] as ITextChannelDataIterator;
            if (textIters[0] == null)
                throw new ExpressionArgumentException(Info.type, 0);

            // The trim type is always read from dataIters. Only when it is not a constant is it
            // also wrapped as a text iterator, so that its changes create sample points.
            if (arguments.Length > 1)
            {
                dataIters = new IChannelDataIterator[1] { arguments[1] };
                if (arguments[1] as ConstantAnalogDataBuffer.ConstantAnalogIterator == null)
                {
                    textIters = new ITextChannelDataIterator[2] { textIters[0], FloatToTextDataIterator.CreateIterator(arguments[1]) };
                }
            }
        }

        protected override void OnSample(long x)
        {
            string text = textIters[0].CurrentString;
            // Nothing is emitted while there is no current string.
            if (text == null)
                return;

            // The double is truncated toward zero, so 1.9 selects type 1.
            int trimType = dataIters != null ? (int)dataIters[0].CurrentDouble : 0;
            switch (trimType)
            {
                case 1:
                    text = text.TrimStart();
                    break;
                case 2:
                    text = text.TrimEnd();
                    break;
                case 3: // remove all blanks
                    text = StringHelper.RemoveAllBlanks(text);
                    break;
                default:
                    text = text.Trim();
                    break;
            }
            ins.Add(text, x);
        }
    }
}
