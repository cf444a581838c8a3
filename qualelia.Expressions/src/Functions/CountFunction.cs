using System;
using qualelia.Expressions.Plugin;
using qualelia.Expressions.Util;

namespace qualelia.Expressions.Functions
{
    /// <summary>
    /// Counts crossings of a hysteresis band around target with width deadband; an optional
    /// argument 4 resets the count.
    /// </summary>
    class CountFunction : ExpressionFunction, IRetentiveFunction
    {
        private double count;
        private double low;
        private double high;
        bool bHighCheck;

        private int edgeType;  // 1 only positive edges, 0 any change, -1 negative edges

        public CountFunction(FunctionInfo info)
            : base(info)
        {
            count = 0;
        }

        protected override void OnInitialize(long xBegin, Data.IChannelDataInserter inserter, Data.IChannelDataIterator[] arguments)
        {
            var target = GetFirstVal(1, arguments, xBegin);
            var deadband = GetFirstVal(2, arguments, xBegin);
            low = target - deadband/2;
            high = target + deadband/2;	//assuming that deadband is always positive;
            // Keeps low at or below high even when the deadband is negative.
            if (low > high)
            {
                double temp = low;
                low = high;
                high = temp;
            }
																	
			// edgeType, if it is zero of positive do nothing, going from
			// negative to positive is always counted as a count
			// all other cases are interpreted as negative values
            double p4 = GetFirstVal(3, arguments, xBegin);
			edgeType = 0;								
			if (p4 < 0)				// negative edges only
				edgeType = -1;
			else if (p4 > 0)			// positive edges only
				edgeType = 1;

			// determine the current state (highcheck is needed!)
			arguments[0].GotoX(xBegin);
			var val = arguments[0].CurrentDouble;
			// The starting side is taken from the first sample, so that sample alone is never
			// counted as an edge.
			bHighCheck = val < target;
            base.OnInitialize(xBegin, inserter, arguments);
        }

		protected override void OnSample()
		{
			double val = args[0].CurrentDouble;
			if (Double.IsNaN(val) )
			{
				ins.Add(count);
				return;
			}
			if (bHighCheck )
				// last check was value < lower limit
			{
				if (val > high)
				{
					bHighCheck = false;
					if (edgeType >= 0)
						count ++;			// count on positive edges
				}
			}
			else
				// last check was value > upper limit
			{
				if (val < low)
				{
					bHighCheck = true;
					if (edgeType <= 0)
						count ++;			// count on negative edges
				}
			}
            // The reset comes after counting, so an edge on a reset sample is discarded.
            if (args.Length > 4 && args[4].CurrentBool)                 // reset
                count = 0;
			ins.Add(count);
		}

        public double RetentiveValue
        {
            get { return count; }
            set { count = value; }
        }
    }
}
