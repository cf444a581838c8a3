/*
 * Adds the first argument to a running sum on samples where the second argument is true, and emits
 * the sum on every sample. An optional true third argument clears the sum, and RetentiveValue
 * exposes the sum for reading and restoring.
 */
using qualelia.Expressions.Plugin;
using qualelia.Expressions.Util;

namespace qualelia.Expressions.Functions
{
    class SumFunction : ExpressionFunction, IRetentiveFunction
    {
        private double sum;

        public SumFunction(FunctionInfo info)
            : base(info)
        {
        }

        protected override void OnSample()
        {
            if (args.Length > 2 && args[2].CurrentBool)
            {
                sum = 0.0;
            }
            else if (args[1].CurrentBool)
            {
                sum += args[0].CurrentDouble;
            }
            ins.Add(sum);
        }

        public double RetentiveValue
        {
            get => sum;
            set => sum = value;
        }
    }
}
