/*
 * Raises a boolean alarm once the first argument has stayed at or above a limit for a hold time
 * given in seconds, with a deadband for hysteresis. Limit, deadband and time are read at
 * initialization and again on every sample, and any change restarts the evaluation from the
 * current value. An optional fifth argument acts as a reset: while it is nonzero the output is
 * frozen, a switch to 1 clears the output, and the return to 0 forces a fresh start.
 */
using System;
using qualelia.Utility;

namespace qualelia.Expressions.Functions
{
    class LimitAlarmFunction : ExpressionFunction
    {
        private bool bArmed;					// alarm is possible 
        private long limitX;					// X-Value when the limit was last crossed
        private long requiredTime;			// required time the limit has to be held
        private double limit;
        private double deadband;
        private Int32 resetVal;
        private bool bResetAvailable;
        private bool doRestartReset;
        private bool prevResult;

        public LimitAlarmFunction(FunctionInfo info)
            : base(info)
        {
        }

        protected override void OnInitialize(long xBegin, Data.IChannelDataInserter inserter, Data.IChannelDataIterator[] arguments)
        {
            limit = GetFirstVal(1, arguments, xBegin);
            deadband = Math.Abs(GetFirstVal(2, arguments, xBegin));
            {
                var time = GetFirstVal(3, arguments, xBegin);
                //time is not negative
                if (time < 0)
                    throw new ExpressionArgumentException(this.Info.type, 3);
                requiredTime = TimeSpanEx.FromSeconds(time).Ticks;	//must convert into raw counter scale
            }

            limitX = xBegin;
            // check current value once to set start state correct
            arguments[0].GotoX(xBegin);
            double val1 = arguments[0].CurrentDouble;
            // If the input already meets the limit at start, the hold timer counts from xBegin.
            bArmed = val1 >= limit;

            if (arguments.Length > 4)
            {
                // Without this argument resetVal stays 0, so every sample is evaluated.
                resetVal = (int) GetFirstVal(4, arguments, xBegin);
                bResetAvailable = true;
            }

            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            if (bResetAvailable)
            {
                var reset = (int) args[4].CurrentDouble;
                // Only a change of the reset value acts; a nonzero value other than 1 freezes the
                // output without clearing it.
                if (reset != resetVal)
                {
                    if (reset == 1) //true
                        prevResult = false;
                    doRestartReset = (reset == 0);
                    resetVal = reset;
                }
            }

            if (resetVal == 0)
            {
                // get input signal
                double val = args[0].CurrentDouble;

                if(Double.IsNaN(val))
                {
                    prevResult = false;
                    ins.Add(prevResult);
                    return;
                }

                // UpdateParameters runs first, so new stream values are stored even on the sample
                // where the reset restart fires; with the operands swapped, the restart would skip
                // that update.
                if (UpdateParameters() || doRestartReset)
                {
                    doRestartReset = false;

                    if (val >= limit)
                    {
                        limitX = (long) args[0].CurrentX;
                        bArmed = true;
                        // With zero hold time the alarm is raised on the very sample the limit is
                        // reached.
                        prevResult = (requiredTime == 0);
                    }
                    else
                    {
                        bArmed = false;
                        prevResult = false;
                    }
                }
                else if (bArmed)
                {
                    // Example: limit 10 and deadband 2 keep the alarm armed down to 8; only a
                    // value below 8 drops it.
                    if (val < limit - deadband)
                    {
                        // limit is broken
                        bArmed = false;
                        prevResult = false;
                    }
                    else
                        prevResult = ((long) args[0].CurrentX >= limitX + requiredTime);
                }
                else 
                {
                    if (val >= limit)
                    {
                        bArmed = true;
                        limitX = (long) args[0].CurrentX;
                        prevResult = (requiredTime == 0);
                    }
                    else
                        prevResult = false;
                }
            } //else if reset is false, skip the test, do not update the result
            ins.Add(prevResult);
        }

        /// <summary>
        /// Reads limit, deadband and hold time from the current sample and reports whether any of
        /// them differ from the stored values; a negative time keeps the previous hold time.
        /// </summary>
        protected bool UpdateParameters()
        {
            bool parametersChanged = false;

            if (limit != args[1].CurrentDouble)
            {
                limit = args[1].CurrentDouble; // get limit from stream
                parametersChanged = true;
            }
            if (deadband != Math.Abs(args[2].CurrentDouble))
            {
                deadband = Math.Abs(args[2].CurrentDouble); // get deadband from stream
                parametersChanged = true;
            }
            var time = args[3].CurrentDouble;
            if (time >= 0)
                if (requiredTime != TimeSpanEx.FromSeconds(time).Ticks)			// get time from stream
                {
                    requiredTime = TimeSpanEx.FromSeconds(time).Ticks;	//must convert into raw counter scale
                    parametersChanged = true;
                }
            return parametersChanged;
        }
    }
}
