/*
 * Computes averages of a sampled input: an average over back-to-back windows, a moving average
 * updated every update interval, a moving average of values captured on rising trigger edges, a
 * mean across the arguments of one sample, and a running mean with optional restart whose state
 * can be saved as text. The windowed classes share one pattern. OnInitialize reads the window and
 * reset arguments; OnSample then updates the sums at each sample and adds the held result to ins;
 * a reset argument switches between running (0), outputting zero (1) and holding values.
 * MAvgFunction and MAvgOnTriggerFunction keep a ring of values with a running total that is
 * periodically recomputed from the ring.
 */
using System;
using System.Linq;
using System.Globalization;
using qualelia.Expressions.Plugin;
using qualelia.Expressions.Data;
using qualelia.Utility;

namespace qualelia.Expressions.Functions
{
    /// <summary>
    /// Average over back-to-back windows of length interval. The sample that closes a window ends
    /// it and also counts as the first value of the next one.
    /// </summary>
    internal class AvgInTimeFunction : ExpressionFunction
    {
        double prevAvg;
        double sum;
        /// <summary>
        /// Kept as a double so that sum / count is a floating-point division.
        /// </summary>
        double count;
        long   nextX;
        long   interval;
        int    prevReset;
        bool   bResetAvailable;

        public AvgInTimeFunction(FunctionInfo info) : base(info) {}

        protected override void OnInitialize(long xBegin, qualelia.Expressions.Data.IChannelDataInserter inserter, qualelia.Expressions.Data.IChannelDataIterator[] arguments)
        {
            arguments[0].GotoX(xBegin);     //snapshot is valid if this argument is valid

            // The initial input seeds the first window with count 1. Setting nextX = xBegin makes
            // the first sample at or after xBegin close that window.
            sum = arguments[0].CurrentDouble;
            if (Double.IsNaN(sum)) sum = 0;
            count = 1;
            // Argument 1 is the window length in seconds, with its sign dropped and raised to at
            // least one sample spacing. Unlike the moving functions, it is not rounded to a
            // multiple of the spacing.
            interval = TimeSpanEx.FromSeconds(Math.Abs(GetFirstVal(1, arguments, xBegin))).Ticks;
            interval = Math.Max(interval, (long)inserter.xBase);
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
            double value = args[0].CurrentDouble;
            if (this.bResetAvailable)
            {                      
                int reset = (int)args[2].CurrentDouble;
                if (reset != prevReset)
                {                                 
                    if (reset == 0)
                    {         
                        // Leaving state 1 starts the window from the current value; leaving any
                        // other state starts it from the held average, weighted as one sample.
                        if (prevReset == 1)
                        {
                            sum = Double.IsNaN(value) ? 0 : value;
                            count = 1;
                        }
                        else //actual resetFunction (RESET_FNC_AVG || RESET_FNC_MEDIAN)
                        {     
                            sum = prevAvg;
                            count = 1;
                        }
                        
                        nextX = args[0].CurrentX;
                        interval = Math.Max(TimeSpanEx.FromSeconds(Math.Abs(args[1].CurrentDouble)).Ticks, (long)ins.xBase);
                    }
                    else if (reset == 1)
                        prevAvg = 0;
                    else if (reset == 3)
                        prevAvg = sum / count;

                    prevReset = reset;
                }               
            }

            if (prevReset == 0)
            {
                long curX = args[0].CurrentX;
                // NaN inputs are skipped, so they add to neither sum nor count.
                if (curX < nextX && !Double.IsNaN(value))
                {
                    sum += value;
                    ++count;
                }

                // Example: a seed of 2, then 4 and 6 before nextX, then 8 as the closing sample.
                // The output is 12 / 3 = 4, and the next window starts at sum 8 with count 1.
                if(curX >= nextX || curX == snapshotEnd) //insertion of resetValues can mess up snapshotEnd
                {
                    prevAvg = sum / count;            
                    // The closing sample starts the next window as its first element; if it is NaN
                    // it starts it with zero.
                    sum     = Double.IsNaN(value) ? 0 : value;
                    count   = 1;
                    nextX += interval;                   
                }                             
            }
            ins.Add(prevAvg);
        }

    }

    /// <summary>
    /// Moving average. The window is split into ratio blocks of samplesPerMiniAvg samples; each
    /// block's mean enters a ring, and the output at each update time is the mean of the ring.
    /// Because every block has the same sample count, this equals the mean over the whole window.
    /// </summary>
    internal class MAvgFunction : ExpressionFunction
    {
        int          inserterXBase;
        double       prevAvg;
        long         nextX;
        int          prevReset;
        bool         bResetAvailable;
        long         interval;
        long         updateInterval;
        int          ratio; // maybe bad name interval/updateInterval converted to int
        int          nbElementsUsed;
        double[]     miniAvgs;
        int          miniAvgNextAddIndex;
        /// <summary>
        /// Sum of the block means in the ring.
        /// </summary>
        double       totalSum;
        int          samplesPerMiniAvg;
        int          count; //temporary result of current miniAvg
        double       sum;   //temporary result of current miniAvg

        /// <summary>
        /// Samples since totalSum was last recomputed from the ring.
        /// </summary>
        int          stabilityCounter;     

	    protected double prevInput;

        bool         forceOutput;
        double       forcedOutput;

        public MAvgFunction(FunctionInfo info) : base(info) {}
    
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

            double forcedValue = arguments[0].CurrentDouble;
            if (DoubleEx.IsNaNOrInfinity(forcedValue)) forcedValue = 0;
            // The first finite input, or 0, is output until the window has filled once.
            InitializeParameters(forcedValue);

            base.OnInitialize(xBegin, inserter, arguments);
        }

        /// <summary>
        /// Same alignment as the median and standard deviation windows. Example: spacing 10,
        /// interval 250 and update 100 give an interval of 300, which is 3 updates.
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
            // Exact because interval is a multiple of updateInterval after ModifyInterval; the
            // ring has one slot per block.
            ratio             = (int)(interval / updateInterval);
            if (ratio >= 100000)
                throw new Exception(Localizer.Format("ErrIntervalTooLarge", "MAvg"));

            miniAvgs          = new double[ratio];
            miniAvgNextAddIndex = 0;
            // Block length in samples.
            samplesPerMiniAvg = (int)(updateInterval / inserterXBase);
            count             = 0;
            sum               = 0;
            stabilityCounter  = 0;
            nbElementsUsed    = 0;
            totalSum          = 0;

            forcedOutput      = forcedValue;
            forceOutput       = true;
        }
          
        protected override void OnSample()
        {
            double value = args[0].CurrentDouble;
            bool bIsNaN  = DoubleEx.IsNaNOrInfinity(value);

            //snapshot settings.
            if (this.bResetAvailable)
            {                    
                int reset = (int)args[3].CurrentDouble;
                if (reset != prevReset)
                {                   
                    if (reset == 0)
                    {
					    this.nextX      = args[0].CurrentX;
					    this.interval   = Math.Max(TimeSpanEx.FromSeconds(Math.Abs(args[1].CurrentDouble)).Ticks, (long)ins.xBase);
					    this.updateInterval     = Math.Max(TimeSpanEx.FromSeconds(Math.Abs(args[2].CurrentDouble)).Ticks, (long)ins.xBase);

                        // Leaving state 1 restarts the output at 0; from other states the output
                        // stays at the held average until the ring fills.
                        this.InitializeParameters(prevReset == 1 ? 0 : this.prevAvg);                    
                    }
                    else if (reset == 1)
                    {
                        this.InitializeParameters(0.0);
                        this.prevAvg = 0;
                    }

                    prevReset = reset;
                }               
            }

            if (prevReset == 0)
            {
                // Closes the block at the start of the sample that follows its samplesPerMiniAvg
                // values, before the update below computes a new average.
                if (this.count > 0 && this.count % samplesPerMiniAvg == 0)
                {                   
					double firstVal = miniAvgs[miniAvgNextAddIndex];
					double curResult = count > 0 ? this.sum / this.count : 0;
					miniAvgs[miniAvgNextAddIndex] = curResult;
					
					miniAvgNextAddIndex = (miniAvgNextAddIndex + 1) % ratio;
					
					this.count = 0;
					this.sum = 0;
                    
					// After the ring is full, totalSum slides by one block. Every
					// StabilityResetBoundary samples it is recomputed from the ring to clear
					// rounding drift.
					if (nbElementsUsed >= ratio)
					{
						//avoid numerical instability/error build up:
						if (stabilityCounter < StabilityResetBoundary)
							totalSum = totalSum - firstVal + curResult;
						else
						{
							totalSum = 0;
							for (int i = 0; i < ratio; i++)
								totalSum += miniAvgs[i];

							stabilityCounter = 0;
						}
					}
					else
					{
						// Totals are first built when the last ring slot is written, which also
						// ends the forced output.
						++this.nbElementsUsed;
						if (nbElementsUsed >= ratio)
						{
							totalSum = 0;
							for (int i = 0; i < ratio; i++)
								totalSum += miniAvgs[i];

						    forceOutput = false;
						}						
					}					
				}
                
                // NaN or infinite inputs are replaced by the last finite input, or 0 before there
                // is one.
                double curInput = bIsNaN ? prevInput : value;
                
                if (args[0].CurrentX < this.nextX)
                {
                    this.sum += curInput;
                    ++this.count;
                }
                else
                {
                    // Example: ratio 3 with block means 2, 4 and 6 gives totalSum 12 and an output
                    // of 4.
                    if (forceOutput)
                        prevAvg = forcedOutput; // 0 or value at triggertime depending of reset value; 
                    else
                        this.prevAvg = this.totalSum / ratio;
                    
                    this.sum    = curInput;
                    this.count  = 1;
                    this.nextX += updateInterval;
                }                
            }

            if (!bIsNaN) prevInput = value;

            this.ins.Add(prevAvg);
            // Counted for every sample, frozen states included.
            ++this.stabilityCounter;
        }
    }
    
    /// <summary>
    /// Arithmetic mean of all argument values at the current sample; a NaN in any argument makes
    /// the result NaN.
    /// </summary>
    internal class AvgNFunction : ExpressionFunction
    {
        public AvgNFunction(FunctionInfo info) : base(info)  {}
        protected override void OnSample()
        {
            double avg = args[0].CurrentDouble;
            for (int i = 1; i < args.Length; ++i)
                avg += args[i].CurrentDouble;
            ins.Add(avg / args.Length);
        }
    }

    /// <summary>
    /// Moving average of the last numberOfValues inputs captured on rising edges of argument 1;
    /// between edges the last average is repeated.
    /// </summary>
    internal class MAvgOnTriggerFunction : ExpressionFunction
    {
        double       prevAvg;
        int          prevReset;
        bool         bResetAvailable;
        int          numberOfValues;
        double[]     buffer;
        int          bufferAddIndex;
        int          nbElementsUsed;
        double       totalSum;
        bool         bTriggerValPrev;
        int          stabilityCounter;     

	    protected double prevInput;

        bool         bForceOutput;
        double       forcedOutput; //only applicable when forcing output is true, else this value is undefined.


        public MAvgOnTriggerFunction(FunctionInfo info) : base(info) { }

        protected override void OnInitialize(long xBegin, qualelia.Expressions.Data.IChannelDataInserter inserter, qualelia.Expressions.Data.IChannelDataIterator[] arguments)
        {
            arguments[0].GotoX(xBegin);     //snapshot is valid if this argument is valid
            // Both the input and the trigger are positioned here, so the trigger level at xBegin
            // decides the starting output.
            arguments[1].GotoX(xBegin);

            // Argument 2 gives the ring length; its sign is dropped and it is raised to at least
            // 1.
            numberOfValues = (int)Math.Abs(GetFirstVal(2,arguments,xBegin));
            numberOfValues = Math.Max(1, numberOfValues); // ensure at least 1 value

            prevReset = 0;
            bResetAvailable = false;
            if (arguments.Length > 3)
            {
                bResetAvailable = true;     
                prevReset = (int)GetFirstVal(3, arguments, xBegin);                
            }


            double value = arguments[0].CurrentDouble;
            if (DoubleEx.IsNaNOrInfinity(value))
                value = 0;

            //init output.
            bool bTriggerVal = arguments[1].CurrentBool;
            // If the trigger is already high at xBegin, the current value is shown, otherwise 0.
            // Because bTriggerValPrev is set to that level, a trigger that is high at the start
            // does not count as a rising edge.
            double forcedValue = bTriggerVal ? value : 0;
            InitializeParameters(forcedValue);

            this.bTriggerValPrev = bTriggerVal;

            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected void InitializeParameters(double forcedValue)
        {
            if (numberOfValues >= 100000)
                throw new Exception(Localizer.Format("ErrIntervalTooLarge", "MAvgOnTrigger"));

            buffer = new double[numberOfValues];
            bufferAddIndex = 0;
            stabilityCounter = 0;
            nbElementsUsed = 0;
            totalSum = 0;

            forcedOutput = forcedValue;
            bForceOutput = true;
        }
          
        protected override void OnSample()
        {
            //snapshot settings.
            if (this.bResetAvailable)
            {                    
                int reset = (int)args[3].CurrentDouble;
                if (reset != prevReset)
                {                   
                    if (reset == 0)
                    {
                        // Reset handling here only rebuilds the ring; there are no time intervals
                        // to reread.
                        this.InitializeParameters(prevReset == 1 ? 0 : this.prevAvg);                    
                    }
                    else if (reset == 1)
                    {
                        InitializeParameters(0.0);
                        this.prevAvg = 0;
                    }

                    prevReset = reset;
                }               
            }

            bool bTriggerVal = args[1].CurrentBool;
            if (bTriggerVal && !bTriggerValPrev) //only add when triggered on rising edge
            {
                double value = args[0].CurrentDouble;
                bool bIsNaN = DoubleEx.IsNaNOrInfinity(value);

                // In a frozen reset state, a rising edge still updates prevInput and the stability
                // count but adds nothing to the ring.
                if (prevReset == 0)
                {                   
                    double valToAdd = bIsNaN ? prevInput : value;

                    // Once the ring has wrapped, the slot about to be overwritten holds the oldest
                    // value, so that is the value that leaves the total.
                    double firstVal = buffer[bufferAddIndex];
                    double lastVal = valToAdd;
                    buffer[bufferAddIndex] = lastVal;
                    this.bufferAddIndex = (bufferAddIndex + 1) % numberOfValues;

                    if (nbElementsUsed >= numberOfValues)
                    {
                        //avoid numerical instability/error build up:
                        if (stabilityCounter < StabilityResetBoundary)
                            totalSum = totalSum - firstVal + lastVal;
                        else
                        {
                            totalSum = 0;
                            for (int i = 0; i < numberOfValues; i++)
                                totalSum += buffer[i];

                            stabilityCounter = 0;
                        }
                    }
                    else
                    {
                        ++this.nbElementsUsed;
                        if (nbElementsUsed >= numberOfValues)
                        {
                            totalSum = 0;
                            for (int i = 0; i < numberOfValues; i++)
                                totalSum += buffer[i];

                            bForceOutput = false; // !! VERY important !!
                        }
                    }

                    // prevAvg is not computed until the ring has been filled once; the forced
                    // value is written below instead.
                    if (!bForceOutput)
                    {
                        this.prevAvg = totalSum / numberOfValues;
                    }
                }

                //assumption for accuracy: the stabilitycounter should count only for each non-nan value
                stabilityCounter++;
                
                if (!bIsNaN)
                    prevInput = value;
            }
            bTriggerValPrev = bTriggerVal;

            // Applied on every sample, so while forcing is on the output is always forcedOutput,
            // whatever prevAvg was set to.
            if (bForceOutput)
                prevAvg = forcedOutput;

            ins.Add(prevAvg);
        }
    }

    /// <summary>
    /// Running mean of argument 0 over all samples since the last restart. An optional second
    /// argument restarts the mean at the current value while it is true, and RetentiveState lets
    /// the mean and count be saved and restored as text.
    /// </summary>
    internal class AvgFunction : ExpressionFunction, IRetentiveStateFunction
    {
        double avg;
        int n;
        public AvgFunction(FunctionInfo info) : base(info) { }
        protected override void OnSample()
        {
            // While the restart input stays true, every sample restarts the mean, so the output
            // follows the input.
            if (args.Length == 2 && args[1].CurrentBool)
            {
                avg = args[0].CurrentDouble;
                n = 1;
            }
            else
            {
                ++n;
                // The incremental mean avoids keeping a growing sum. With avg 2 and n 1, an input
                // of 4 gives n 2 and avg 2 + (4 − 2)/2 = 3. With n at 0, the first sample sets avg
                // to that sample.
                avg = avg + (args[0].CurrentDouble - avg) / n;
            }
            ins.Add(avg);
        }

    	/// <summary>
    	/// Returns to the state of a fresh instance, so the next sample alone becomes the mean.
    	/// </summary>
    	public override void Reset()
		{
			avg = 0.0;
			n = 0;
		}

        public string RetentiveState
        {
            get
            {
                // Written as "avg;n" in the invariant culture, so the decimal point is read back
                // the same way in any locale.
                return avg.ToString(CultureInfo.InvariantCulture) + ";" + n.ToString();
            }
            set
            {
                var states = value.Split(';');
                if (states.Length >= 1)
                {
                    // An unreadable mean clears both values.
                    if (!Double.TryParse(states[0], NumberStyles.Float, CultureInfo.InvariantCulture, out avg))
                    {
                        avg = 0;
                        n = 0;
                        return;
                    }
                }   
                   
                // A missing or unreadable count falls back to 1, treating the stored mean as a
                // single sample.
                if (states.Length < 2 || !Int32.TryParse(states[1], out n))
                    n = 1;
            }
        }
    }
}
