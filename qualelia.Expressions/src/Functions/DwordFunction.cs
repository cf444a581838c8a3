/*
 * Packs the low 16 bits of the first argument with the second argument as the high half into one
 * 32-bit value, so low 1 and high 2 give 131073.
 */
using System;

namespace qualelia.Expressions.Functions
{
    class DwordFunction : ExpressionFunction
    {
        public DwordFunction(FunctionInfo info)
            : base(info)
        {
        }

        protected override void OnSample()
        {
            var low = (Int16)(args[0].CurrentDouble);
            var high = (Int16)(args[1].CurrentDouble);
            uint dword = (((uint)high) << 16) | (ushort)low;
            ins.Add(dword);
        }
    }
}
