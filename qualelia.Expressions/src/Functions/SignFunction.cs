/*
 * Emits -1, 0 or 1 for the sign of the first argument on each sample.
 */
using System;

namespace qualelia.Expressions.Functions
{
    class SignFunction : ExpressionFunction
    {
        public SignFunction(FunctionInfo info)
            : base(info)
        {
        }

        protected override void OnSample()
        {
            double val = args[0].CurrentDouble;
            // NaN is passed through because Math.Sign throws on NaN.
            if (Double.IsNaN(val))
            {
                ins.Add(val);
                return;
            }
            ins.Add(Math.Sign(val));
        }
    }
}
