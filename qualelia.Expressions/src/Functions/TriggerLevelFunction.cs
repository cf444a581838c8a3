/*
 * Outputs true for each sample once the first argument has been past the level for longer than a
 * dead time, and false otherwise. It checks strictly above the level when the third argument is 1,
 * otherwise strictly below. Bit channels use 0.5 as the level.
 */
using qualelia.Expressions.Data;
using System;
using qualelia.Utility;

namespace qualelia.Expressions.Functions
{
    internal class TriggerLevelFunction : ExpressionFunction
    {
        private double level;
        private int deadNrSamples;
        private int nrSamples;
        private bool bCheckAbove;

        public TriggerLevelFunction(FunctionInfo info) : base(info) { }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            level = arguments[0].NativeDataType == DataType.Bit ? 0.5 : GetFirstVal(1, arguments, xBegin);
            bCheckAbove = GetFirstVal(2, arguments, xBegin) == 1.0;
            double deadTime = GetFirstVal(3, arguments, xBegin);
            if (deadTime < 0)
                throw new ExpressionArgumentException(Info.type, 3);

            // Number of samples past the level to wait: the dead time in ticks divided by the
            // inserter's xBase, truncated.
            deadNrSamples = (int)(TimeSpanEx.FromSeconds(deadTime).Ticks / inserter.xBase);
            nrSamples = 0;

            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            double value = args[0].CurrentDouble;
            
            if(Double.IsNaN(value))
            {
                ins.Add(false);
                return;
            }

            double valueDiff = bCheckAbove ? value - level : level - value;

            if (valueDiff > 0)
            {
                // Post-increment: with deadNrSamples 3 the first true is the fourth consecutive
                // sample past the level. A sample equal to the level resets the count, and a NaN
                // sample gives false but keeps it.
                if (nrSamples++ >= deadNrSamples)
                {
                    ins.Add(true);
                    nrSamples = deadNrSamples; // nrSamples could double each timestamp and overflow..
                    return;
                }
            }
            else
                nrSamples = 0;

            ins.Add(false);
        }
    }
}
