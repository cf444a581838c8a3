/*
 * Counts rising edges of the first boolean argument upward and rising edges of the second
 * downward, and emits the count after every sample. Each direction arms while its input is false
 * and counts once when the input turns true, so an input that is already true at start is not
 * counted. The third argument clears the count after both edges are applied. Optional limits in
 * the fourth and fifth arguments clamp the count, or reset it to zero when the sixth argument is
 * true.
 */
using System;
using qualelia.Expressions.Plugin;
using qualelia.Utility;

namespace qualelia.Expressions.Functions
{
    class CountUpDownFunction : ExpressionFunction, IRetentiveFunction
    {
        private double count;
        bool bUpArmed;
        bool bDownArmed;
        bool bLimitsDefined;

        public CountUpDownFunction(FunctionInfo info)
            : base(info)
        {
            count = 0;
        }

        protected override void OnInitialize(long xBegin, Data.IChannelDataInserter inserter, Data.IChannelDataIterator[] arguments)
        {
            bUpArmed = false;
            bDownArmed = false;
            bLimitsDefined = arguments.Length > 3;
            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            //up counting
            if (args[0].CurrentBool)
            {
                if (bUpArmed)
                {
                    bUpArmed = false;
                    count++;
                }
            }
            else
                bUpArmed = true;

            //down counting
            if (args[1].CurrentBool)
            {
                if (bDownArmed)
                {
                    bDownArmed = false;
                    count--;
                }
            }
            else
                bDownArmed = true;

            //check for reset
            if (args[2].CurrentBool)
                count = 0;

            if (bLimitsDefined)
            {
                double highLim = args[3].CurrentDouble;
                // Without a fifth argument the low limit is Double.MinValue, the most negative
                // double, so only the upper limit binds.
                double lowLim = args.Length > 4 ? args[4].CurrentDouble : Double.MinValue;
                if (lowLim > highLim)
                    throw new Exception(Localizer.Format("ErrUpperLimitLowerThanLowerLimit", highLim, lowLim));

                bool resetOnOverflow = (args.Length > 5 && args[5].CurrentBool);

                // Example: with highLim 10, a count of 11 becomes 10, or 0 when resetOnOverflow is
                // set.
                if (count > highLim)
                    count = resetOnOverflow ? 0 : highLim;
                else if (count < lowLim)
                    count = resetOnOverflow ? 0 : lowLim;
            }

            ins.Add(count);
        }

        public double RetentiveValue
        {
            get { return count; }
            set { count = value; }
        }
    }
}
