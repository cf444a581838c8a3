/*
 * Smooths argument 0 with a first-order low-pass filter. The coefficient is alpha = xBase / (xBase
 * + 10000000 / d), where d is argument 1; for xBase 10000000 and d 1 that gives 0.5. When an
 * optional argument 2 is true, the output resets to the current input. NaN or infinite inputs
 * leave the output unchanged.
 */
using qualelia.Expressions.Data;
using qualelia.Utility;

namespace qualelia.Expressions.Functions
{
    class LPFunction : ExpressionFunction
    {
        double filtered;
        double timeConstant;
        bool bResetAv;

        public LPFunction(FunctionInfo info) : base(info) { }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            double d = GetFirstVal(1, arguments, xBegin, false);

            if (d > 0)
            {
                timeConstant = 10000000 / d;
                timeConstant = inserter.xBase / (inserter.xBase + timeConstant);
            }
            else
            {
                // A non-positive parameter disables smoothing, so the output stays 0 except for
                // values set by a reset.
                timeConstant = -1;
            }
            filtered = GetFirstVal(0, arguments, xBegin, true);

            if (DoubleEx.IsNaNOrInfinity(filtered) || timeConstant <= 0)
            {
                filtered = 0;
            }

            bResetAv = arguments.Length > 2;
            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            double newd = args[0].CurrentDouble;

            if (bResetAv && args[2].CurrentBool)
            {
                filtered = DoubleEx.IsNaNOrInfinity(newd) ? 0 : newd;
            }
            else if (!DoubleEx.IsNaNOrInfinity(newd) && timeConstant > 0)
            {
                // Moves the output a fraction alpha toward the input; with alpha 0.5 and input 10
                // it goes 0, 5, 7.5.
                filtered += timeConstant * (newd - filtered);
            }
            ins.Add(filtered);
        }
    }
}
