/*
 * Converts the first argument to a single-precision float and tests the bit of its raw IEEE 754
 * pattern numbered by the second argument; bit 31, the sign, is set for negative inputs.
 */
using qualelia.Utility;

namespace qualelia.Expressions.Functions
{
    unsafe class GetFloatBitFunction : ExpressionFunction
    {
        public GetFloatBitFunction(FunctionInfo info)
            : base(info)
        {
        }

        protected override void OnSample()
        {
            float val = (float)args[0].CurrentDouble;
            bool result =(*(((uint*)&val))&(1<<(int)(args[1].CurrentDouble))) !=0;
            ins.Add(result);
        }
    }
}
