/*
 * Emits at every sample the value of whichever text argument changed most recently. When several
 * change at the same sample the lowest-index one wins, and when none changes the previous result
 * repeats. The result is exposed as RetentiveState.
 */
using qualelia.Expressions.Data;
using qualelia.Expressions.Plugin;

namespace qualelia.Expressions.Functions
{
    internal class LastChangeOfTextFunction : BaseTextFunction, IRetentiveStateFunction
    {
        string[] prevValues;
        string curVal;

        public LastChangeOfTextFunction(FunctionInfo info) : base(info)
        {
            curVal = string.Empty;
        }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            int count = arguments.Length;
            textIters = new ITextChannelDataIterator[count];
            prevValues = new string[count];

            for (int i = 0; i < count; i++)
            {
                var ti = arguments[i] as ITextChannelDataIterator;
                textIters[i] = ti;
                // Baselines are taken at the range begin, so a string already current there is not
                // treated as a change at the first sample.
                ti.GotoX(xBegin);
                prevValues[i] = ti.CurrentString ?? string.Empty;
            }
        }

        protected override void OnSample(long x)
        {
            bool bSame = true;
            for (int i = 0; i < prevValues.Length; i++)
            {
                var val = textIters[i].CurrentString ?? string.Empty;
                if (bSame && val != prevValues[i])
                {
                    bSame = false;
                    curVal = val;
                }
                // Every baseline is updated, including those after the first changed argument, so
                // their changes are not reported later.
                prevValues[i] = val;
            }
            ins.Add(curVal, x);
        }

        public string RetentiveState { get { return curVal; } set { curVal = value; } }
    }
}
