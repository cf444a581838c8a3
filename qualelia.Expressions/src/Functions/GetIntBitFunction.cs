/*
 * Tests the bit numbered by the second argument in the first argument converted to an unsigned
 * integer, and emits false for values flagged by IsNaNOrInfinity; 5 with bit 2 gives true.
 */
using qualelia.Utility;

namespace qualelia.Expressions.Functions
{
    class GetIntBitFunction : ExpressionFunction
    {
        public GetIntBitFunction(FunctionInfo info)
            : base(info)
        {
        }

        protected override void OnSample()
        {
            double val = args[0].CurrentDouble;
            if (val.IsNaNOrInfinity())
            {
                ins.Add(false);
                return;
            }
            bool result = (((uint)val) & (1 << (int)(args[1].CurrentDouble))) != 0;
            ins.Add(result);
        }
    }
}
