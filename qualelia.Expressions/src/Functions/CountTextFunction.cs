/*
 * Counts how often the text argument starts a new string and emits the count at every sample. An
 * optional second argument counts only starts whose content differs from the last counted one. A
 * true third argument resets the count to 0 after that sample's counting. The count is exposed as
 * RetentiveValue and is not cleared by OnInitialize, so a value set from outside carries on.
 */
using qualelia.Expressions.Data;
using qualelia.Expressions.Plugin;

namespace qualelia.Expressions.Functions
{
    internal class CountTextFunction : ExpressionFunction, IRetentiveFunction
    {
        private bool bOnlyDifferent;
        private double count;
        private string prevVal;
        private long prevX;

        public CountTextFunction(FunctionInfo info) : base(info) { }

        public double RetentiveValue
        {
            get { return count; }
            set { count = value; }
        }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            if (arguments[0] as ITextChannelDataIterator == null)
                throw new ExpressionArgumentException(this.Info.type, 0);

            bOnlyDifferent = arguments.Length > 1 && GetFirstVal(1, arguments, xBegin) != 0d;
            prevX = 0L;
            prevVal = null;
        }

        protected override void OnSample()
        {
            var text = (ITextChannelDataIterator)args[0];

            // A new string is detected by its start x, so repeated identical strings still count
            // unless only-different mode is on; in that mode null compares as empty.
            if (prevX != text.CurrentStringX)
            {
                prevX = text.CurrentStringX;
                if (bOnlyDifferent) // only increase if value is different
                {
                    var val = text.CurrentString ?? string.Empty;
                    if (prevVal != val)
                    {
                        count++;
                        prevVal = val;
                    }
                }
                else // always increase
                {
                    count++;
                }
            }

            if (args.Length > 2 && args[2].CurrentBool)
                count = 0d;

            ins.Add(count);
        }
    }
}
