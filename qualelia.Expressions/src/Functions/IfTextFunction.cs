/*
 * Chooses between the second and third text arguments by the first argument's truth value at each
 * sample. The condition is wrapped as a text iterator so that its changes create sample points.
 */
using qualelia.Expressions.Data;

namespace qualelia.Expressions.Functions
{
    internal class IfTextFunction : BaseTextFunction
    {
        public IfTextFunction(FunctionInfo info) : base(info) { }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            textIters = new ITextChannelDataIterator[arguments.Length];

            textIters[0] = FloatToTextDataIterator.CreateIterator(arguments[0]);

            for (int i = 1; i < textIters.Length; i++)
            {
                textIters[i] = arguments[i] as ITextChannelDataIterator;
                if (textIters[i] == null)
                    throw new ExpressionArgumentException(this.info.type, i);
            }
        }

        protected override void OnSample(long x)
        {
            if (textIters[0].CurrentBool)
            {
                // Adds the chosen text, with null as empty, only at change points of the condition
                // or of that text; changes of the other branch emit nothing.
                if (x == textIters[0].CurrentStringX || x == textIters[1].CurrentStringX)
                    ins.Add(textIters[1].CurrentString ?? string.Empty, x);
            }
            else
            {
                if (x == textIters[0].CurrentStringX || x == textIters[2].CurrentStringX)
                    ins.Add(textIters[2].CurrentString ?? string.Empty, x);
            }
        }
    }
}
