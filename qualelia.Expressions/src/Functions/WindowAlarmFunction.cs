/*
 * Raises a boolean alarm when the first argument has stayed at or above an upper limit, or at or
 * below a lower limit, for a hold time in seconds. Each limit has its own deadband, which the
 * value must clear before that side's alarm drops. The arguments are upper limit and deadband,
 * lower limit and deadband, hold time, and an optional reset. Parameters are read again on each
 * sample, and any change restarts the evaluation, as does the reset returning to 0; while the
 * reset is nonzero the output is frozen, and switching it to 1 clears the output.
 */
using System;
using qualelia.Utility;

namespace qualelia.Expressions.Functions
{
    class WindowAlarmFunction : ExpressionFunction
    {
        private bool bHighArmed;				//	high alarm is possible if value >= limit1
        private bool bLowArmed;				    //	low   alarm is possible if value <= limit2
        private long limitX;					// X-Value when the limit was last crossed
        private long requiredTime;			// required time the limit has to be held
        private double limit1;
        private double deadband1;
        private double limit2;
        private double deadband2;
        /// <summary>
        /// Last seen reset value, truncated to an integer.
        /// </summary>
        private Int32 resetVal;
        private bool bResetAvailable;
        private bool doRestartReset;		// reset value has returned to 0
        private bool prevResult;	

        public WindowAlarmFunction(FunctionInfo info)
            : base(info)
        {
        }

        protected override void OnInitialize(long xBegin, Data.IChannelDataInserter inserter, Data.IChannelDataIterator[] arguments)
        {
            limit1 = GetFirstVal(1, arguments, xBegin);
            deadband1 = Math.Abs(GetFirstVal(2, arguments, xBegin));
            limit2 = GetFirstVal(3, arguments, xBegin);
            deadband2 = Math.Abs(GetFirstVal(4, arguments, xBegin));
            // Both hysteresis bands must stay apart: with upper 10, deadband 2, lower 5 and
            // deadband 1, the upper alarm drops below 8 and the lower one above 6, both between
            // the limits; a lower limit of 9 is rejected.
            if (limit1 - deadband1 < limit2 || limit2 + deadband2 > limit1)
                throw new ExpressionArgumentException(this.Info.type, 1);
            {
                var time = GetFirstVal(5, arguments, xBegin);
                //time is not negative
                if (time < 0)
                    throw new ExpressionArgumentException(this.Info.type, 5);
                requiredTime = TimeSpanEx.FromSeconds(time).Ticks; //must convert into raw counter scale
            }

            limitX = xBegin;
            // check current value once to set start state correct
            arguments[0].GotoX(xBegin);
            double val1 = arguments[0].CurrentDouble;
            // If limit1 equals limit2 and both deadbands are zero, both flags can start true;
            // OnSample checks the high side first.
            bHighArmed = val1 >= limit1;
            bLowArmed = val1 <= limit2;

            // Without a seventh argument resetVal stays 0 and every sample is evaluated.
            if (arguments.Length > 6)
            {
                resetVal = (int) GetFirstVal(6, arguments, xBegin);
                bResetAvailable = true;
            }

            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            if (bResetAvailable)
            {
                var reset = (int)args[6].CurrentDouble;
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
                if (Double.IsNaN(val))
                {
                    prevResult = false;
                    ins.Add(prevResult);
                    return;
                }

                // UpdateParameters is called before the restart flag is checked, so changed stream
                // parameters are stored even on the restart sample.
                if (UpdateParameters() || doRestartReset)
                {
                    doRestartReset = false;
                    //reset the state
                    bLowArmed = false;
                    bHighArmed = false;

                    // The restart checks the upper limit first and starts the hold timer at the
                    // current sample on whichever side is reached.
                    if (val >= limit1)
                    {
                        limitX = (long) args[0].CurrentX;
                        bHighArmed = true;
                        prevResult = (requiredTime == 0);
                    }
                    else if (val <= limit2)
                    {
                        limitX = (long) args[0].CurrentX;
                        bLowArmed = true;
                        prevResult = (requiredTime == 0);
                    }
                    else
                    {
                        prevResult = false;
                    }
                }
                else if (bHighArmed)
                {
                    // Example with upper 10, deadband 2 and lower 5: a value of 9 keeps the high
                    // side armed, while a value of 4 drops it and arms the low side in the same
                    // sample, restarting the timer.
                    if (val < limit1 - deadband1)
                    {
                        // limit is broken
                        bHighArmed = false;
                        bLowArmed = val <= limit2;
                        if (bLowArmed)
                        {
                            limitX = (long) args[0].CurrentX;
                            prevResult = (requiredTime == 0);
                        }
                        else
                            prevResult = false;
                    }
                    else
                        prevResult = ((long) args[0].CurrentX >= limitX + requiredTime);
                }
                else if (bLowArmed)
                {
                    // Leaving the low side needs a value above limit2 plus deadband2; a jump
                    // straight to limit1 or higher arms the high side at once.
                    if (val > limit2 + deadband2)
                    {
                        // limit broken
                        bLowArmed = false;
                        bHighArmed = (val >= limit1);
                        if (bHighArmed)
                        {
                            limitX = (long) args[0].CurrentX;
                            prevResult = (requiredTime == 0);
                        }
                        else
                            prevResult = false;
                    }
                    else
                        prevResult = ((long) args[0].CurrentX >= limitX + requiredTime);
                }
                else if (val >= limit1)	// in low limit, rising over high limit 
                {
                    bHighArmed = true;
                    limitX = (long) args[0].CurrentX;
                    prevResult = (requiredTime == 0);
                }
                else if (val <= limit2)	// in high limit, falling under low limit
                {
                    bLowArmed = true;
                    limitX = (long) args[0].CurrentX;
                    prevResult = (requiredTime == 0);
                }
                else
                {
                    // Between the limits, with neither side armed, the alarm stays off.
                    prevResult = false;
                }
            }

            ins.Add(prevResult);
        }

        /// <summary>
        /// Reads both limits, both deadbands and the hold time from the current sample and reports
        /// whether any of them changed; a negative time keeps the previous hold time.
        /// </summary>
        protected bool UpdateParameters()
        {
            bool parametersChanged = false;

            if (limit1 != args[1].CurrentDouble)
            {
                limit1 = args[1].CurrentDouble; // get upper limit from stream
                parametersChanged = true;
            }
            if (deadband1 != Math.Abs(args[2].CurrentDouble))
            {
                deadband1 = Math.Abs(args[2].CurrentDouble); // get upper deadband from stream
                parametersChanged = true;
            }
            if (limit2 != args[3].CurrentDouble)
            {
                limit2 = args[3].CurrentDouble; // get lower limit from stream
                parametersChanged = true;
            }
            if (deadband2 != Math.Abs(args[4].CurrentDouble))
            {
                deadband2 = Math.Abs(args[4].CurrentDouble); // get lower deadband from stream
                parametersChanged = true;
            }
            var time = args[5].CurrentDouble;
            if (time >= 0)
                if (requiredTime != TimeSpanEx.FromSeconds(time).Ticks)	// get time from stream
                {
                    requiredTime = TimeSpanEx.FromSeconds(time).Ticks;	//must convert into raw counter scale
                    parametersChanged = true;
                }
            return parametersChanged;
        }
    }
}
