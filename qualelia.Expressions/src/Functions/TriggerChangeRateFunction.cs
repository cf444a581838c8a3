/*
 * Emits a digital output per sample: true when the first argument has moved by at least the delta
 * limit in the same direction as that limit, compared with its value one window earlier, once the
 * move has lasted longer than a dead time. The window and the dead time come in seconds and are
 * turned into sample counts using the inserter's xBase. A ring buffer, filled with the start
 * value, holds the past window of values, and index points at the oldest one.
 */
using System;
using qualelia.Expressions.Data;
using qualelia.Utility;

namespace qualelia.Expressions.Functions
{
    class TriggerChangeRateFunction : ExpressionFunction
    {

        int index;
        double[] buffer;
        double deltaYLimit;
        int nrSamples;
        int deadNrSamples;

        public TriggerChangeRateFunction(FunctionInfo info) : base(info) { }



        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, 
            IChannelDataIterator[] arguments)
        {

            // The limit's sign picks the direction; 0 lets every change qualify.
            deltaYLimit = GetFirstVal(1, arguments, xBegin, false);


            //BufferLength with min and max
             double lengthSecond = GetFirstVal(2, arguments, xBegin, false);


            // Number of samples in the window: the length's ticks divided by xBase, truncated.
            // Counts outside 1 to 1000000 throw for argument 2.
            var length =  (int)(TimeSpanEx.FromSeconds(lengthSecond).Ticks / inserter.xBase);
            if(length <1 || length > 1000000)
                throw new ExpressionArgumentException(this.Info.type,2,null);

            double deadTime =  GetFirstVal(3, arguments, xBegin, false);
            if(deadTime < 0 )
                throw new ExpressionArgumentException(this.Info.type,3,null);
            // Truncated the same way, so a dead time shorter than one sample gives 0, and the
            // first qualifying sample triggers.
            deadNrSamples =  (int)(TimeSpanEx.FromSeconds(deadTime).Ticks / inserter.xBase);

            buffer = new double[length];
            index = 0;

            //Initialize buffer with current value
            arguments[0].GotoX(xBegin);
            // Filling with the start value makes early samples compare against it rather than
            // against 0.
            double currentVal = arguments[0].CurrentDouble; 
            for (int i = 0; i < buffer.Length; i++)
                buffer[i] = currentVal;


            base.OnInitialize(xBegin, inserter, arguments);



        }

        protected override void OnSample()
        {
            // buffer[index] is the value one window back; for example with length 3, sample 3 is
            // compared with sample 0.
            var diff = args[0].CurrentDouble - buffer[index];

            // For example, limit -2 with diff -3 gives |-3| >= 2 and (-3)(-2) = 6 >= 0, so it
            // qualifies, while diff +3 gives -6 and fails.
            if ((Math.Abs(diff) >= Math.Abs(deltaYLimit)) && ((diff * deltaYLimit) >= 0))    //signs must be the same
            {
                // Post-increment: with deadNrSamples 2, the first two qualifying samples output
                // false (count 0, then 1) and the third outputs true.
                if (nrSamples++ >= deadNrSamples)
                {
                    // Clamping keeps the counter at the threshold, so later qualifying samples
                    // keep triggering.
                    nrSamples = deadNrSamples;  //to prevent a overflow
                    //we are above the deadtime, so trigger
                    ins.Add(true);
                }
                else
                {
                    //we are in deadtime, don't trigger
                    ins.Add(false);
                }
            }
            else //delta below, end of deadtime
            {
                //don't trigger and reset deadtime
                nrSamples = 0;
                // Any sample that does not qualify restarts the dead-time count.
                ins.Add(false);
            }

             //Keep track of old value 
            buffer[index] = args[0].CurrentDouble;
            // Moves to the next oldest slot, wrapping at the window length.
            index = (index + 1) % buffer.Length;
        }
    }
}
