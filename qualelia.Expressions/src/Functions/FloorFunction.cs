using System;

namespace qualelia.Expressions.Functions
{
    class FloorFunction : ExpressionFunction
    {
        public FloorFunction(FunctionInfo info)
            : base(info)
        {
        }

        /// <summary>
        /// Emits, for each sample, the largest integer not above the first argument, so 2.9 gives 2
        /// and -2.1 gives -3.
        /// </summary>
        protected override void OnSample()
        {
            ins.Add(Math.Floor(args[0].CurrentDouble));
        }
    }
}
