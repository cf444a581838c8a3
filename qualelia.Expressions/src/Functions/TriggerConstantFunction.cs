/*
 * Outputs true for each sample once the first argument has stayed within epsilon of a level for
 * longer than a dead time, and false otherwise. Level, epsilon and the dead time in seconds are
 * read once at initialization.
 */
using qualelia.Expressions.Data;
using qualelia.Utility;
using System;

namespace qualelia.Expressions.Functions
{
    internal class TriggerConstantFunction : ExpressionFunction
    {
        private double level;
        private int deadNrSamples;
        private int nrSamples;
        private double epsilon;

        public TriggerConstantFunction(FunctionInfo info) : base(info) { }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            level = GetFirstVal(1, arguments, xBegin);
            epsilon = GetFirstVal(2, arguments, xBegin); 
            double deadTime = GetFirstVal(3, arguments, xBegin);
            if (deadTime < 0)
                throw new ExpressionArgumentException(Info.type, 3);

            // The dead time in ticks divided by the inserter's xBase, truncated toward zero, gives
            // the number of in-band samples to wait.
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
            
            if (Math.Abs(value - level) <= epsilon)
            {
                // Post-increment: with deadNrSamples 2 the first true comes on the third
                // consecutive in-band sample, and with 0 on the first. A NaN sample gives false
                // but keeps the count.
                if (nrSamples++ >= deadNrSamples)
                {
                    nrSamples = deadNrSamples; // nrSamples could double each timestamp and overflow..
                    ins.Add(true);
                    return;
                }
            }
            else
                nrSamples = 0;

            ins.Add(false);
        }
    }
}
