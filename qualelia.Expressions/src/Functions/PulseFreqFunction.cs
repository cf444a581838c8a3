using System;
using qualelia.Expressions.Data;
using qualelia.Utility;

namespace qualelia.Expressions.Functions
{
    /// <summary>
    /// Pulse frequency from a counter or level signal, with optional first-order smoothing and a
    /// reset to zero after resetTime seconds without a pulse.
    /// </summary>
    class PulseFreqFunction : ExpressionFunction
    {
        private ushort iPrevValue;
        private double prevValue;
        private double mul;
        private double filtered;
        private double timeConstant;
        const int resetTime = 5; // reset frequenct to zero after 5 seconds of no change in input
        private int resetCounter;
        private int previousDistanceCount;
        private int constantCounter;
        private double result;
        private double previousRealResult;
        

        private int edgeType = 2; // 2 = all steps, 1 positive steps, 0 any change, -1 negative steps
		public PulseFreqFunction(FunctionInfo info)
			: base(info)
		{
		}

		protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{
			mul = 1.0e7 / inserter.xBase;
			timeConstant = -1;
			edgeType = 2;
			if (arguments.Length > 1)
			{
				double freq = GetFirstVal(1, arguments, xBegin);
				if (freq > 0)
				{
					// Turns the cutoff frequency into a time constant in x units and then into a
					// per-sample smoothing weight between 0 and 1.
					timeConstant = 1.0e7 / freq;	// time constant in 1/10e7 s
					timeConstant = inserter.xBase / (inserter.xBase + timeConstant);	//made dimensionless with sample rate
				}
				else
					timeConstant = -1;	//frequency zero or smaller, turn off this feature
				if (arguments.Length >2)
				{
					double val = GetFirstVal(2, arguments, xBegin);
					if (val >= 2)
						edgeType = 2;	//go to step detection
					else if (val > 0)
						edgeType = 1;	//go to step detection positive only
					else if (val < 0)
						edgeType = -1;	//go to step detection negative only
					else
						edgeType = 0;	//go to change count detection mode
				}
			}
			filtered = 0;
			arguments[0].GotoX(xBegin);
			prevValue = arguments[0].CurrentDouble;
			// The counter value is kept as a 16-bit counter in step mode.
			iPrevValue = (ushort)(prevValue);
            constantCounter = -1;
            previousDistanceCount = -1;
            // The number of samples in resetTime seconds; at 1 ms this is 5000.
            resetCounter = (int)(mul * resetTime);
            result = 0;
            
            

			base.OnInitialize(xBegin, inserter, arguments);
		}

		protected override void OnSample()
		{
			double val = args[0].CurrentDouble;
            if (val.IsNaNOrInfinity())
            {
                ins.Add(Double.NaN);
                return;
            }
            
			double delta = val-prevValue;
			int iDelta = 0;
	        switch (edgeType)
	        {
	            //edgeType less than 0, only negative edges (distance is negative)
	            case -1:
	            {
	                if (delta < 0)
	                    iDelta = 1;
	            }
	                break;
	            //edgeType is 0, differences positif or negatif counted
	            case 0:
	            {
	                if (delta != 0)
	                    iDelta = 1;
	            }
	                break;
	            //édge 1 only positive edges detected
	            case 1:
	            {
	                if (delta > 0)
	                    iDelta = 1;
	            }
	                break;
	            default:
	            {
	                //edgeType 2
	                var intValue = (ushort)(val);
	                // The subtraction wraps at 16 bits, so a step from 65535 to 2 counts as 3
	                // pulses.
	                ushort delta2 = (ushort) (intValue - iPrevValue);
	                //returns unsigned difference, good for overflowing counters
	                if (delta2 != 0)
	                {
	                    iDelta = delta2;
	                    iPrevValue = intValue;
	                }
	            }
	                break;
	        }

            if (iDelta == 0)
            {
                constantCounter++;
                // After resetCounter samples with no pulse the frequency drops to 0, and the
                // counter is pinned so it cannot overflow.
                if (constantCounter > resetCounter)
                {
                    // value did not change for long. Restart
                    previousDistanceCount = -1;
                    result = 0;
                    constantCounter = resetCounter; //prevent overflow
                }
                else if (constantCounter > previousDistanceCount && previousDistanceCount >= 0)
                {
                    //no change in value but number of counts since last change exceeds latest measurement
                    //implies frequency shows an exponential decay
                    result = previousRealResult * previousDistanceCount / constantCounter;
                }
            }
            else
            {
                // Spacing in samples since the last pulse; 3 pulses over 10 samples at 1 ms gives
                // 300 Hz.
                previousDistanceCount = constantCounter+1;
                result = iDelta * mul / previousDistanceCount;
                previousRealResult = result;
                constantCounter = 0;
            }
            prevValue = val;

			if ( timeConstant > 0)
			{
                // first order filtering
				filtered += timeConstant * (result-filtered);
				ins.Add( filtered);
			}
			else
                ins.Add(result);
		}
    }
}
