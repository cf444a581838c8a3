/*
 * Emits, for each sample, the smallest integer not below the first argument, so 2.1 gives 3 and
 * -2.1 gives -2.
 */
using System;

namespace qualelia.Expressions.Functions
{
    class CeilingFunction : ExpressionFunction
    {
        public CeilingFunction(FunctionInfo info)
            : base(info)
        {
        }

        protected override void OnSample()
        {
            ins.Add(Math.Ceiling(args[0].CurrentDouble));
        }
    }
}
