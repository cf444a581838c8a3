/*
 * Emits the first argument with its fraction dropped toward zero, so 2.9 gives 2 and -2.9 gives
 * -2.
 */
using System;

namespace qualelia.Expressions.Functions
{
    class TruncateFunction : ExpressionFunction
    {
        public TruncateFunction(FunctionInfo info)
            : base(info)
        {
        }

        protected override void OnSample()
        {
            ins.Add(Math.Truncate(args[0].CurrentDouble));
        }
    }
}
