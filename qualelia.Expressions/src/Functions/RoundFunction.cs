/*
 * Emits the first argument rounded to the nearest integer; Math.Round's default sends halves to
 * the even neighbour, so 2.5 gives 2 and 3.5 gives 4.
 */
using System;

namespace qualelia.Expressions.Functions
{
    class RoundFunction : ExpressionFunction
    {
        public RoundFunction(FunctionInfo info)
            : base(info)
        {
        }

        protected override void OnSample()
        {
            ins.Add(Math.Round(args[0].CurrentDouble));
        }
    }
}
