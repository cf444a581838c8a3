/*
 * Outputs the newest value of whichever argument changed most recently. Arguments are checked in
 * order, so the lowest-indexed change wins when several change on the same sample. A NaN input
 * never counts as a change, and the output holds between changes; RetentiveValue exposes it.
 */
using qualelia.Expressions.Data;
using qualelia.Expressions.Plugin;


namespace qualelia.Expressions.Functions
{
    class LastChangeOfFunction : ExpressionFunction, IRetentiveFunction
    {
        double[] prevValues;
        double curVal;

        public LastChangeOfFunction(FunctionInfo info)
            : base(info)
        {
            curVal = 0.0;
        }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            prevValues = new double[arguments.Length];
            for (int i = 0; i < prevValues.Length; ++i)
                prevValues[i] = GetFirstVal(i, arguments, xBegin, true);
        }

        protected override void OnSample()
        {
            bool populated = true;
            for (int i = 0; i < prevValues.Length; ++i)
            {
                double curVal = args[i].CurrentDouble;
                if (populated && !double.IsNaN(curVal) && curVal != prevValues[i])
                {
                    populated = false;
                    this.curVal = curVal;//this is the value we should output
                }

                // This is stored even when the value is NaN, so a value that returns after a NaN
                // counts as a change.
                prevValues[i] = curVal;
            }

            ins.Add(this.curVal);
        }

        public double RetentiveValue { get => curVal; set => curVal = value; }
    }
}
