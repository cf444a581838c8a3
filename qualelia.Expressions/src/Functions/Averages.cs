/*
 * Computes windowed statistics over a sampled input channel: a moving median and a moving standard
 * deviation that are recomputed every update interval over a sliding window, a median across the
 * arguments of one sample, and a median over back-to-back fixed windows. Each class reads its
 * settings once in OnInitialize. After that, OnSample runs once per sample, reads args at the
 * current position, updates its buffered state and adds one output value to ins, holding the last
 * result between recalculations. An optional reset argument switches a function between running
 * (0), outputting zero (1) and holding its value; leaving a non-running state rebuilds the buffers
 * and restarts timing at the current sample.
 */
using System;
using System.Linq;
using qualelia.Expressions;
using qualelia.Expressions.Functions;
using qualelia.Expressions.Data;
using qualelia.Utility;

#pragma warning disable 612, 618
namespace qualelia.Expressions.Functions
{
    /// <summary>
    /// Moving median. It keeps the last interval/xBase inputs in a ring buffer, and each time the
    /// sample position reaches nextX it sorts a copy to produce a new median, then advances nextX
    /// by updateInterval. Until the buffer has been filled once, it outputs forcedOutput instead.
    /// </summary>
    internal class MMedianFunction : ExpressionFunction
	{
		/// <summary>
		/// Sample spacing of the inserter, in the same units as interval and nextX; window lengths
		/// are rounded to multiples of it.
		/// </summary>
		int inserterXBase;
		double     prevMedian;
		/// <summary>
		/// Position at or after which the next median is computed; it moves forward by
		/// updateInterval on each recalculation.
		/// </summary>
		long       nextX;
		/// <summary>
		/// Last seen reset code. 0 means the window is running; any other value freezes
		/// accumulation and output.
		/// </summary>
		int        prevReset;
		bool       bResetAvailable;
		long       interval;
		long       updateInterval;

		/// <summary>
		/// Ring buffer of the window's inputs. nextToAddIndex is the slot written next, so once the
		/// ring has wrapped it also points at the oldest value.
		/// </summary>
		double[]     elements;
		/// <summary>
		/// Scratch copy that gets sorted, so the ring order in elements stays intact.
		/// </summary>
		double[]     helpElements;
		int          nextToAddIndex;
		int          medianIndex; //ONLY USED when N is Even. on pure ODD medians, it is the middle element.
		bool         bOddMedian;

        protected double prevInput;

		/// <summary>
		/// While true, recalculations output forcedOutput because the ring has not yet been filled
		/// once; it is cleared the first time nextToAddIndex wraps.
		/// </summary>
		bool         forceOutput;
		double       forcedOutput;

        public MMedianFunction(FunctionInfo info) : base(info) { }

        protected override void OnInitialize(long xBegin, qualelia.Expressions.Data.IChannelDataInserter inserter, qualelia.Expressions.Data.IChannelDataIterator[] arguments)
        {
            arguments[0].GotoX(xBegin);     //snapshot is valid if this argument is valid

            inserterXBase = inserter.xBase;
            // Argument 1 is the window length in seconds; its sign is dropped, it is converted to
            // ticks and then raised to at least one sample spacing.
            interval = TimeSpanEx.FromSeconds(Math.Abs(GetFirstVal(1, arguments, xBegin))).Ticks;
			
			interval = Math.Max(interval, (long)inserterXBase);
            nextX = xBegin;

            // Argument 2, when given, sets how often the median is recomputed; without it the
            // median updates every sample spacing.
            if (arguments.Length > 2)
                updateInterval = TimeSpanEx.FromSeconds(Math.Abs(GetFirstVal(2, arguments, xBegin))).Ticks;
            else
                updateInterval = inserterXBase;

            prevReset = 0;
            bResetAvailable = false;
            // A fourth argument enables reset handling. Its value at xBegin becomes the starting
            // state, so a nonzero value starts the function frozen.
            if (arguments.Length > 3)
            {
                bResetAvailable = true;     
                prevReset = (int)GetFirstVal(3, arguments, xBegin);                
            }
			
			// The first input, or 0 if it is NaN or infinite, is shown until the window has been
			// filled once.
			double forcedValue = arguments[0].CurrentDouble;
            if (DoubleEx.IsNaNOrInfinity(forcedValue)) forcedValue = 0;
            InitializeParameters(forcedValue);

            base.OnInitialize(xBegin, inserter, arguments);
        }

        /// <summary>
        /// Aligns interval and updateInterval to the sample spacing and makes the window a whole
        /// number of updates. Example with insertTimebase 10, interval 105 and updateInterval 30:
        /// interval rounds down to 100 and updateInterval stays 30. Since 100 % 30 is 10, nUpdates
        /// is 4 and interval becomes 120.
        /// </summary>
        protected void ModifyInterval(int insertTimebase)
        {
            if (interval % insertTimebase != 0)
                interval = (interval / insertTimebase) * insertTimebase;

            if (updateInterval % insertTimebase != 0)
                updateInterval = (updateInterval / insertTimebase) * insertTimebase;

            // Rounding down gives 0 for values below one spacing, so both are raised to at least
            // one spacing.
            interval = Math.Max(insertTimebase, interval);
            updateInterval = Math.Max(insertTimebase, updateInterval);

            if (interval == updateInterval)
                return;

            // An update period longer than the window stretches the window to match it, so each
            // recalculation sees fresh data.
            if (updateInterval > interval)
                interval = updateInterval;

            // now interval > updateInterval
            if (updateInterval < interval && interval % updateInterval != 0)
            {
                long nUpdates = (interval / updateInterval) + 1;
                interval = updateInterval * nUpdates;
            }
        }

        protected void InitializeParameters(double forcedValue)
        {
            ModifyInterval(inserterXBase);

			// Window size in samples. After ModifyInterval, interval is a multiple of
			// inserterXBase, so the division is exact.
			int sampleCount = (int)(interval / inserterXBase);
			if (sampleCount > 10000)
                throw new Exception(Localizer.Format("ErrMedianTooManyValuesInWindow", 10000));

			// Bounds the sorting work: 10000000 divided by updateInterval, times the number of
			// values sorted each time, must stay at or below 100000. For example, updateInterval
			// 1000 with sampleCount 100 gives 10000 * 100, which exceeds the limit and throws.
			if ((int)(10000000/updateInterval)*sampleCount > 100000)
				throw new Exception(Localizer.Format("ErrMedianTooManyValuesAndCalculationsInWindow", 100000));

			elements = new double[sampleCount];
			helpElements = new double[sampleCount];
            // With sampleCount 4, medianIndex is 2 and the median averages sorted items 1 and 2;
            // with 5 it is item 2 alone.
            medianIndex = sampleCount / 2; 
            // A one-sample window has medianIndex 0, so it must take the single-element branch,
            // because medianIndex - 1 would be -1.
            bOddMedian = sampleCount % 2 == 1 || medianIndex == 0;
            nextToAddIndex = 0;

			forcedOutput = forcedValue;
			forceOutput = true;
        }

        protected override void OnSample()
        {
            // snapshot value settings.
			double value = args[0].CurrentDouble;
			bool bIsNaN = DoubleEx.IsNaNOrInfinity(value);

            // The reset argument is acted on only when it changes, so holding a steady code does
            // nothing extra per sample.
            if (this.bResetAvailable)
            {                    
                int reset = (int)args[3].CurrentDouble;
                if (reset != prevReset)
                {                   
                    if (reset == 0)
                    {
                        // Entering the running state restarts timing at this sample and rereads
                        // the interval arguments as they are now, so they can differ from run to
                        // run.
                        this.nextX      = args[0].CurrentX;
                        this.interval   = Math.Max(TimeSpanEx.FromSeconds(Math.Abs(args[1].CurrentDouble)).Ticks, (long)ins.xBase);
                        this.updateInterval = Math.Max(TimeSpanEx.FromSeconds(Math.Abs(args[2].CurrentDouble)).Ticks, (long)ins.xBase);

                        // Coming from state 1, the output continues from 0; coming from any other
                        // state, it continues from the held median until the new window fills.
                        this.InitializeParameters(prevReset == 1 ? 0 : this.prevMedian);                    
                    }
                    else if (reset == 1)
                    {
                        this.InitializeParameters(0);
                        this.prevMedian = 0;
                    }
                    prevReset = reset;
                }               
            }

			// In any nonzero reset state nothing is accumulated and prevMedian is output
			// unchanged.
			if (prevReset == 0)
			{
				// NaN or infinite inputs are replaced with the last finite input (0 before there
				// is one), so every slot holds a number.
				double curInput = bIsNaN ? prevInput : value;
				// Between recalculations the input is only stored. After sampleCount stores the
				// ring wraps, which ends the forced phase.
				if (args[0].CurrentX < nextX)
				{
					elements[nextToAddIndex++] = curInput;
					if (nextToAddIndex >= elements.Length)
					{
						nextToAddIndex = 0;
						forceOutput = false;
					}
				}
				else
				{
					// The median is computed before the current sample is stored, so it covers the
					// previous sampleCount inputs.
					if (forceOutput)
						prevMedian = forcedOutput; // 0 or value at triggertime depending of reset value; 
					else
					{
						// prepare order :[**************** 0 ****************** -1 ************0**************  +1 ************] for median calculation.
						if (nextToAddIndex != 0)
						{
							// Unrolls the ring oldest first: from nextToAddIndex to the end, then
							// from 0 up to nextToAddIndex.
							int lastPartLength = elements.Length - nextToAddIndex;
							Array.Copy(elements, nextToAddIndex, helpElements, 0, lastPartLength);

							int firstPartLength = nextToAddIndex;
							Array.Copy(elements, 0, helpElements, elements.Length - nextToAddIndex, firstPartLength);
						}
						else
							Array.Copy(elements, helpElements, elements.Length);

						// Each recalculation pays for a full sort of sampleCount values, which is
						// the cost the limits in InitializeParameters bound.
						Array.Sort(helpElements);

						if (bOddMedian)
							prevMedian = helpElements[medianIndex];
						else
							prevMedian = (helpElements[medianIndex] + helpElements[medianIndex - 1]) * 0.5;
					}
					// nextX moves by one updateInterval per recalculation, so at most one median
					// is computed per sample.
					this.nextX += updateInterval;
					elements[nextToAddIndex++] = curInput;
					if (nextToAddIndex >= elements.Length)
					{
						nextToAddIndex = 0;
						forceOutput = false;
					}
				}                
			}

			// Only finite inputs become the substitute for later invalid ones.
			if (!bIsNaN) prevInput = value;

            this.ins.Add(prevMedian);
        }
    }

    /// <summary>
    /// Moving sample standard deviation. The window is split into ratio blocks of samplesPerMiniSum
    /// samples each; each block's sum and sum of squares go into a ring, and running totals over
    /// the ring give the result at every update time.
    /// </summary>
    internal class MStddevFunction : ExpressionFunction
    {
        int         inserterXBase;
        double      prevResult;
        long        nextX;
        int         prevReset;
        bool        bResetAvailable;
        long        interval;
        long        updateInterval;
        /// <summary>
        /// Blocks per window. The value is exact because ModifyInterval makes interval a multiple
        /// of updateInterval.
        /// </summary>
        int         ratio; // maybe bad name interval/updateInterval converted to int
        int         nbElementsUsed;
        double[]    miniSums;
        double[]    miniSumsOfSquare;
        int         miniSumsNextAddIndex;
        /// <summary>
        /// Sum of all block sums in the ring, kept up to date by subtracting the overwritten block
        /// and adding the new one.
        /// </summary>
        double      totalSum;
        double      totalSumOfSquare;
        int         samplesPerMiniSum;
        int         count; //temporary result of current miniStddev 
        double      sum;   //temporary result of current miniStddev 
        double      sumOfSquare; //temporary result of current miniStddev 
        /// <summary>
        /// Number of samples in a full window, ratio * samplesPerMiniSum, used as n in the
        /// variance.
        /// </summary>
        int         totalCount;

        /// <summary>
        /// Samples since the totals were last rebuilt from the arrays; it is compared against
        /// StabilityResetBoundary.
        /// </summary>
        int         stabilityCounter;     

	    protected double prevInput;

        bool        forceOutput;
        double      forcedOutput;

        public MStddevFunction(FunctionInfo info) : base(info) { }

        protected override void OnInitialize(long xBegin, qualelia.Expressions.Data.IChannelDataInserter inserter, qualelia.Expressions.Data.IChannelDataIterator[] arguments)
        {
            arguments[0].GotoX(xBegin);     //snapshot is valid if this argument is valid

            inserterXBase  = inserter.xBase;

            interval       = TimeSpanEx.FromSeconds(Math.Abs(GetFirstVal(1, arguments, xBegin))).Ticks;
			
			interval       = Math.Max(interval, (long)inserterXBase);
            nextX          = xBegin;

            if (arguments.Length > 2)
                updateInterval = TimeSpanEx.FromSeconds(Math.Abs(GetFirstVal(2, arguments, xBegin))).Ticks;
            else
                updateInterval = inserterXBase;

            prevReset = 0;
            bResetAvailable = false;
            if (arguments.Length > 3)
            {
                bResetAvailable = true;     
                prevReset = (int)GetFirstVal(3, arguments, xBegin);                
            }
			
            // Unlike the median, this function starts with a forced output of 0 rather than the
            // first input.
            InitializeParameters(0.0);

            base.OnInitialize(xBegin, inserter, arguments);
        }

        /// <summary>
        /// Same alignment as MMedianFunction.ModifyInterval: both lengths become multiples of
        /// insertTimebase, at least one spacing long, and interval becomes a whole number of
        /// updateIntervals.
        /// </summary>
        protected void ModifyInterval(int insertTimebase)
        {
            if (interval % insertTimebase != 0)
                interval = (interval / insertTimebase) * insertTimebase;

            if (updateInterval % insertTimebase != 0)
                updateInterval = (updateInterval / insertTimebase) * insertTimebase;

            interval = Math.Max(insertTimebase, interval);
            updateInterval = Math.Max(insertTimebase, updateInterval);

            if (interval == updateInterval)
                return;

            if (updateInterval > interval)
                interval = updateInterval;

            // now interval > updateInterval
            if (updateInterval < interval && interval % updateInterval != 0)
            {
                long nUpdates = (interval / updateInterval) + 1;
                interval = updateInterval * nUpdates;
            }
        }

        protected void InitializeParameters(double forcedValue)
        {
            ModifyInterval(inserterXBase);
            ratio             = (int)(interval / updateInterval);
            if (ratio >= 100000)
                throw new Exception(Localizer.Format("ErrIntervalTooLarge", "MAvg"));

            miniSums          = new double[ratio];
            miniSumsOfSquare  = new double[ratio];

            miniSumsNextAddIndex = 0;
            // Example: updateInterval 30, xBase 10 and interval 120 give ratio 4 and
            // samplesPerMiniSum 3, so totalCount is 12.
            samplesPerMiniSum = (int)(updateInterval / inserterXBase);
            count             = 0;
            sum               = 0;
            sumOfSquare       = 0;

            totalCount        = ratio * samplesPerMiniSum;

            stabilityCounter  = 0;
            nbElementsUsed    = 0;
            totalSum          = 0;
            totalSumOfSquare  = 0;

            forcedOutput      = forcedValue;
            forceOutput       = true;
        }

        protected override void OnSample()
        {
            //snapshot settings.
            double value = args[0].CurrentDouble;
            bool bIsNaN = DoubleEx.IsNaNOrInfinity(value);
            if (this.bResetAvailable)
            {                    
                int reset = (int)args[3].CurrentDouble;
                if (reset != prevReset)
                {                   
                    if (reset == 0)
                    {
                        this.nextX      = args[0].CurrentX;
                        this.interval   = Math.Max(TimeSpanEx.FromSeconds(Math.Abs(args[1].CurrentDouble)).Ticks, (long)ins.xBase);
                        this.updateInterval = Math.Max(TimeSpanEx.FromSeconds(Math.Abs(args[2].CurrentDouble)).Ticks, (long)ins.xBase);

                        this.InitializeParameters(prevReset == 1 ? 0 : this.prevResult);                    
                    }
                    else if (reset == 1)
                    {
                        this.InitializeParameters(0);
                        this.prevResult = 0;
                    }
                    prevReset = reset;
                }               
            }
            
            if (prevReset == 0)
            {
                // A block is closed at the start of the sample that follows its samplesPerMiniSum
                // values, which is the sample at the update time. The closed block is therefore in
                // the totals before the result is computed below.
                if (this.count > 0 && this.count % samplesPerMiniSum == 0)
                {         
					double firstVal = miniSums[miniSumsNextAddIndex];
					double lastVal = count > 0 ? this.sum : 0; 
					double firstSqVal = miniSumsOfSquare[miniSumsNextAddIndex];
					double lastSqVal = count > 0 ? this.sumOfSquare : 0; 

					miniSums[miniSumsNextAddIndex] = lastVal;
					miniSumsOfSquare[miniSumsNextAddIndex] = lastSqVal;
					
					this.miniSumsNextAddIndex = (miniSumsNextAddIndex + 1) % ratio;
					
					this.count = 0;
					this.sum = 0;
					this.sumOfSquare = 0;

					// Once the ring is full, the totals slide by replacing the oldest block. After
					// StabilityResetBoundary samples they are summed again from the arrays to drop
					// accumulated rounding error.
					if (nbElementsUsed >= ratio)
					{
						//avoid numerical instability/error build up:
						if (stabilityCounter < StabilityResetBoundary)
						{
							totalSum = totalSum - firstVal + lastVal;
							totalSumOfSquare = totalSumOfSquare - firstSqVal + lastSqVal;
						}
						else
						{
							totalSum = 0;
							for (int i = 0; i < ratio; i++)
								totalSum += miniSums[i];

							totalSumOfSquare = 0;
							for (int i = 0; i < ratio; i++)
								totalSumOfSquare += miniSumsOfSquare[i];

							stabilityCounter = 0;
						}
					}
					else
					{
						// While the ring is still filling, the totals are built only once every
						// block slot has been written, and the forced phase ends at that point.
						++this.nbElementsUsed;
						if (nbElementsUsed >= ratio)
						{
							totalSum = 0;
							for (int i = 0; i < ratio; i++)
								totalSum += miniSums[i];

							totalSumOfSquare = 0;
							for (int i = 0; i < ratio; i++)
								totalSumOfSquare += miniSumsOfSquare[i];

						    forceOutput = false;
						}						
					}					
				}
                
                double curInput = bIsNaN ? prevInput : value;
                
                // Before nextX the sample extends the current block; at nextX it starts a new
                // block as its first value.
                if (args[0].CurrentX < this.nextX)
                {
                    this.sum += curInput;
                    this.sumOfSquare += curInput * curInput;
                    ++this.count;
                }
                else
                {
					// Sample standard deviation over totalCount values: sqrt((Σx² −
					// (Σx)²/n)/(n−1)). For inputs 1, 2 and 3, this is (14 − 36/3)/2 = 1, so the
					// result is 1.
					if (forceOutput)
						prevResult = forcedOutput; // 0 or value at triggertime depending of reset value; 
					else
						this.prevResult = Math.Sqrt((totalSumOfSquare - ((totalSum * totalSum) / totalCount)) / (totalCount - 1));
                    
                    this.sum         = curInput;
                    this.sumOfSquare = curInput * curInput;
                    this.count       = 1;

                    this.nextX += updateInterval;
                }                
            }

            if (!bIsNaN) prevInput = value;

            this.ins.Add(prevResult);
            // Counts every sample, including those in a frozen reset state.
            ++this.stabilityCounter;
        }
    }

    /// <summary>
    /// Median of all argument values at the current sample; the arguments are copied into values
    /// and sorted on every sample.
    /// </summary>
    internal class MedianNFunction : ExpressionFunction
    {
        public MedianNFunction(FunctionInfo info) : base(info) { }

        double[] values;
        bool bOdd;
        int  medianIndex;

        protected override void OnInitialize(long xBegin, qualelia.Expressions.Data.IChannelDataInserter inserter, qualelia.Expressions.Data.IChannelDataIterator[] arguments)
        {
            values = new double[arguments.Length];
            medianIndex = arguments.Length / 2;
            // Example: 4 arguments give medianIndex 2 and the average of sorted items 1 and 2; 3
            // arguments give item 1.
            bOdd = (arguments.Length & 1) == 1; // (n % 2 == 1) -> operation % is more computational expensive
			base.OnInitialize(xBegin, inserter, arguments);
		}
		protected override void OnSample()
		{
			for (int i = 0; i < values.Length; ++i)
				values[i] = args[i].CurrentDouble;

            Array.Sort(values);

            if(bOdd)
                ins.Add(values[medianIndex]);
            else
                ins.Add((values[medianIndex-1] + values[medianIndex]) * 0.5);
		}
	}

    /// <summary>
    /// Median over back-to-back windows of fixed length. Valid inputs collect in elements until the
    /// position reaches nextX (or the snapshot end). The median of what was collected then becomes
    /// the held output, and a new window begins with the closing sample.
    /// </summary>
    internal class MedianInTimeFunction : ExpressionFunction
	{
        /// <summary>
        /// Upper bound on the number of samples in one window; a larger window makes initialization
        /// throw.
        /// </summary>
        private const int MaxSamplesInInterval = 60000;
        
        double    prevMedian;
		double[]  elements;
		int       nextToAddindex;
		long      nextX; 
		long      interval;
		int       prevReset;
		bool      bResetAvailable;

		public MedianInTimeFunction(FunctionInfo info) : base(info) { }

		protected override void OnInitialize(long xBegin, qualelia.Expressions.Data.IChannelDataInserter inserter, qualelia.Expressions.Data.IChannelDataIterator[] arguments)
		{
			// Argument 1 is the window length in seconds. A window of fewer than 2 or more than
			// MaxSamplesInInterval samples throws.
			interval = TimeSpanEx.FromSeconds(Math.Abs(GetFirstVal(1, arguments, xBegin))).Ticks;
            if (!InitializeInterval(interval, inserter.xBase))
                throw new Exception(Localizer.Format("ErrMedianTooManyValuesInWindow", MaxSamplesInInterval));

			// The initial value seeds slot 0. Setting nextX = xBegin makes the first sample at or
			// after xBegin close a window right away, so that value becomes the first output.
			arguments[0].GotoX(xBegin); //snapshot is valid if this argument is valid
			elements[0] = arguments[0].CurrentDouble;
			if (Double.IsNaN(elements[0]))
				elements[0] = 0;
			nextToAddindex = 1;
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
        /// <summary>
        /// Returns false without changing anything when the window size is out of range; otherwise
        /// it allocates a new buffer and resets the write position.
        /// </summary>
        protected bool InitializeInterval(long newInterval, int xBase)
        {
            // Example with xBase 10: newInterval 95 gives 9 samples and an interval of 90;
            // newInterval 15 gives 1 sample and is rejected.
            newInterval = Math.Max(newInterval, (long)xBase);
            int sampleCount = (int)(newInterval / xBase);
            if (sampleCount < 2 || sampleCount > MaxSamplesInInterval)
                return false;

            elements = new double[sampleCount];
            interval = sampleCount * xBase;     //round to multiple of sampling rate
            nextToAddindex = 0;

            return true;
        }

		protected override void OnSample()
		{
			double value = args[0].CurrentDouble;
			if (Double.IsNaN(value))
				value = 0;

			if (this.bResetAvailable)
			{                   
				int reset = (int)args[2].CurrentDouble;
				if (reset != prevReset)
				{ 
					if(reset == 0)
					{
						// The window length is reread at the moment running resumes, and the
						// buffer is reallocated only when the length changed.
						long newInterval = Math.Max(TimeSpanEx.FromSeconds(Math.Abs(args[1].CurrentDouble)).Ticks, (long)ins.xBase);

                        if (newInterval != interval)    //interval changed?
							InitializeInterval(newInterval, ins.xBase);

                        //Reset Value:
						if (prevReset == 1) // value                      
						{
                            elements[0] = value;             //median includes the current trigger value
							nextToAddindex = 1;
							nextX = args[0].CurrentX; // +/- snapshot compensation.
						}
						else //actual resetFunction (RESET_FNC_AVG || RESET_FNC_MEDIAN)
						{
                            nextToAddindex = 0;              //median does not include the current trigger value
                            nextX = args[0].CurrentX + interval; 
						}
					}
					else if (reset == 1) // 0
					{         
						prevMedian = 0;
					}
					else if (reset == 3) // Previous median
					{						
                        // Code 3 holds the median of the values collected so far in the current
                        // window; Math.Min keeps count within the buffer.
                        int count = Math.Min(nextToAddindex, elements.Length);
                        
                        if (count > 0)
                        {
                            Array.Sort(elements, 0, count);
                            int idx = count / 2;

                            if (count % 2 == 1) // Odd number of elements
                                prevMedian = elements[idx];
                            else
                                prevMedian = (elements[idx] + elements[idx - 1]) / 2.0;
                        }
                        else
                            prevMedian = 0;
                    }

                    prevReset = reset;
				}
			}

			// Values are collected and windows closed only in the running state; otherwise the
			// held median repeats.
			if (prevReset == 0)
			{
				long curX = args[0].CurrentX;
				// Once the buffer is full, further values in the same window are dropped rather
				// than overwriting earlier ones.
				if (curX < nextX  && !Double.IsNaN(value)
                    && nextToAddindex < elements.Length)
				{                   
					elements[nextToAddindex++] = value;   // only add valid inputs
				}
					
                // A window also closes at snapshotEnd, so a partial last window still produces a
                // median.
                if (curX >= nextX || curX == snapshotEnd) //insertion of resetValues can mess up snapshotEnd
				{
                    int count = Math.Min(nextToAddindex, elements.Length);

                    if (count > 0)
                    {
                        Array.Sort(elements, 0, count);
                        int idx = count / 2;

                        if (count % 2 == 1) // Odd number of elements
                            prevMedian = elements[idx];
                        else
                            prevMedian = (elements[idx] + elements[idx - 1]) / 2.0;
                    }
                    else prevMedian = 0;
 
                    // The closing sample seeds the next window, so the next median covers this
                    // sample plus those that arrive before the next nextX.
                    elements[0] = value; //part of next median window.
					nextToAddindex = 1;
					nextX += interval;
				}                 
			}
			ins.Add(prevMedian);
		}
	}
}
