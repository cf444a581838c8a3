/*
 * Integrates the first argument over time as a running sum of value times sample step, and skips
 * values flagged by IsNaNOrInfinity. A true second argument clears the sum, and RetentiveValue
 * lets the sum be read and restored.
 */
using static qualelia.Expressions.Data.ConstantAnalogDataBuffer;
using qualelia.Expressions.Plugin;
using qualelia.Expressions.Util;
using qualelia.Utility;

namespace qualelia.Expressions.Functions
{
    internal class IntFunction : ExpressionFunction, IRetentiveFunction
    {
        private double sum;
        private double mul;
        
        public IntFunction(FunctionInfo info)
            : base(info)
        {
        }

        public double RetentiveValue
        {
            get => sum;
            set => sum = value;
        }

        protected override void OnInitialize(long xBegin, Data.IChannelDataInserter inserter, Data.IChannelDataIterator[] arguments)
        {
            // xBase scaled by 1e-7 is the sample step in seconds when xBase counts 100-ns units;
            // xBase 10000 gives 0.001.
            mul = inserter.xBase / 10000000.0;
            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            if (args.Length > 1 && args[1 ].CurrentBool)
            {
                sum = 0;
                ins.Add(sum);
            }
            else
            {

                if (!args[0].CurrentDouble.IsNaNOrInfinity() )
                    sum += args[0].CurrentDouble * mul;
                ins.Add(sum);
            }
        }
    }
}
