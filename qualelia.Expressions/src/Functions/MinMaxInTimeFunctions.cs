/*
 * Block minimum and maximum over consecutive fixed time intervals: the output holds the extreme of
 * the last completed interval while the current interval accumulates. Intervals are measured on
 * the first argument's x values; the length comes from the second argument, converted through
 * TimeSpanEx to ticks and kept at least one sample long. An optional third argument is a mode
 * code. Mode 0 processes samples, 1 sets the output to 0, 3 publishes the partial extreme, and any
 * other value pauses processing; a change back to 0 starts a new interval at the current x.
 */
using System;
using System.Linq;
using qualelia.Expressions.Data;
using qualelia.Expressions.Plugin;
using qualelia.Utility;


namespace qualelia.Expressions.Functions
{
    class MinInTimeFunction : ExpressionFunction
    {
        /// <summary>
        /// The extreme of the interval in progress; prevMin is the value that is emitted.
        /// </summary>
        double min;
        double prevMin;
        long nextX;

        long interval;
        int prevReset;
        bool bResetAvailable;

        public MinInTimeFunction(FunctionInfo info)
            : base(info)
        { }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            arguments[0].GotoX(xBegin);
            min = arguments[0].CurrentDouble;
            // A NaN start uses double.MaxValue so the first real value replaces it.
            if (double.IsNaN(min))
                min = double.MaxValue;

            interval = TimeSpanEx.FromSeconds(Math.Abs(GetFirstVal(1, arguments, xBegin))).Ticks;
            interval = Math.Max(interval, inserter.xBase);
            // Because nextX equals xBegin, the first sample closes an interval at once, publishing
            // the starting value and opening the first full interval.
            nextX = xBegin;

            prevReset = 0;
            bResetAvailable = false;
            if (arguments.Length > 2)
            {
                bResetAvailable = true;
                prevReset = (int)GetFirstVal(2, arguments, xBegin);
            }

            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            double input = args[0].CurrentDouble;

            if (bResetAvailable)
            {
                int newReset = (int)args[2].CurrentDouble;
                if (newReset != prevReset)
                {
                    // Re-entering mode 0 seeds from the current input after mode 1, or otherwise
                    // carries the last output over. It also re-reads the interval length.
                    if (newReset == 0)//starting a new snapshot
                    {
                        if (prevReset == 1)//new data, set initial value
                        {
                            min = double.IsNaN(input) ? 0.0 : input;
                        }
                        else
                        {
                            min = prevMin;
                        }

                        this.nextX = args[0].CurrentX;
                        this.interval = Math.Max(TimeSpanEx.FromSeconds(Math.Abs(args[1].CurrentDouble)).Ticks, ins.xBase);
                    }
                    else if (newReset == 1)//new data
                    {
                        prevMin = 0.0;
                    }
                    else if (newReset == 3) //abort
                    {
                        prevMin = min;
                    }

                    prevReset = newReset;
                }
            }

            if (prevReset == 0)
            {
                long curX = args[0].CurrentX;
                if (curX < nextX && !double.IsNaN(input))//in current interval, keep the min:
                    min = Math.Min(input, min);
                // A boundary sample both closes the old interval and seeds the new one with its
                // own input. When curX equals snapshotEnd the interval is also closed, so the last
                // partial interval is published. For example, with xBegin 0, an interval of 10 and
                // one sample per tick, the sample at 10 publishes the minimum of samples 0..9.
                if (curX >= nextX || curX == snapshotEnd)//in next interval, store previous min and start new one:
                {
                    prevMin = min;
                    min = double.IsNaN(input) ? double.MaxValue : input;
                    nextX += interval;
                }
            }

            
            // Emitted on every sample, including while processing is paused.
            ins.Add(prevMin);
        }
    }

    class MaxInTimeFunction : ExpressionFunction
    {
        double max;
        double prevMax;
        long nextX;

        long interval;
        int prevReset;
        bool bResetAvailable;

        public MaxInTimeFunction(FunctionInfo info)
            : base(info)
        { }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            arguments[0].GotoX(xBegin);
            max = arguments[0].CurrentDouble;
            // A NaN start seeds 0.0 here, unlike the minimum.
            if (double.IsNaN(max))
                max = 0.0;

            interval = TimeSpanEx.FromSeconds(Math.Abs(GetFirstVal(1, arguments, xBegin))).Ticks;
            interval = Math.Max(interval, inserter.xBase);
            nextX = xBegin;

            prevReset = 0;
            bResetAvailable = false;
            if (arguments.Length > 2)
            {
                bResetAvailable = true;
                prevReset = (int)GetFirstVal(2, arguments, xBegin);
            }

            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            double input = args[0].CurrentDouble;

            if (bResetAvailable)
            {
                int newReset = (int)args[2].CurrentDouble;
                if (newReset != prevReset)
                {
                    // Same mode transitions as MinInTimeFunction.
                    if (newReset == 0)//starting a new snapshot
                    {
                        if (prevReset == 1)//new data, set initial value
                        {
                            max = double.IsNaN(input) ? 0.0 : input;
                        }
                        else
                        {
                            max = prevMax;
                        }

                        this.nextX = args[0].CurrentX;
                        this.interval = Math.Max(TimeSpanEx.FromSeconds(Math.Abs(args[1].CurrentDouble)).Ticks, ins.xBase);
                    }
                    else if (newReset == 1)//new data
                    {
                        prevMax = 0.0;
                    }
                    else if (newReset == 3) //abort
                    {
                        prevMax = max;
                    }

                    prevReset = newReset;
                }
            }

            if (prevReset == 0)
            {
                long curX = args[0].CurrentX;
                if (curX < nextX && !double.IsNaN(input))//in current interval, keep the max:
                    max = Math.Max(input, max);
                // Same boundary rule as the minimum: the boundary sample publishes the running
                // maximum and seeds the next interval.
                if (curX >= nextX || curX == snapshotEnd)//in next interval, store previous max and start new one:
                {
                    prevMax = max;
                    max = double.IsNaN(input) ? 0.0 : input;
                    nextX += interval;
                }
            }


            ins.Add(prevMax);
        }
    }
}
