/*
 * Computes expression functions that turn argument channels into one output value per sample. They
 * cover time-windowed standard deviation, kurtosis, skewness, crest factor and root mean square, a
 * running standard deviation whose state can be saved, the standard deviation across arguments,
 * peak-to-peak, and text comparison, search, length and character lookup. OnInitialize reads
 * constant parameters at xBegin through GetFirstVal, and each OnSample call then reads the
 * iterators' current values and adds exactly one value through ins.Add. The windowed classes share
 * an optional mode argument: samples accumulate only in ResetFunction.Normal, a change to 0
 * re-reads the interval and restarts the window, and Clear zeroes the output.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using qualelia.Expressions.Data;
using qualelia.Expressions;
using qualelia.Expressions.Plugin;
using qualelia.Utility;
using qualelia.Expressions.Functions;

namespace qualelia.Expressions.Functions
{
	/// <summary>
	/// Outputs the sample standard deviation of argument 0 over consecutive, non-overlapping
	/// windows of argument 1 seconds. The value of the last finished window repeats until the next
	/// window closes, and argument 2, when present, is the mode channel.
	/// </summary>
	internal class StddevInTimeFunction : ExpressionFunction
	{
		#region Fields

		/// <summary>
		/// Value written on every sample. It changes only when a window closes or on a Clear or
		/// Calculate mode change.
		/// </summary>
		private double prevStd;
		/// <summary>
		/// Reference value subtracted from each sample before summing. This keeps sum and sum2
		/// small, so the sum2 - sum²/count subtraction loses less precision when the signal has a
		/// large offset.
		/// </summary>
		private double refVal;
		private double sum;
		private double sum2;
		/// <summary>
		/// Held as a double so the variance formula divides in floating point. It includes the
		/// reference member, which adds nothing to sum or sum2.
		/// </summary>
		private double count;
		/// <summary>
		/// X at which the current window closes. It is advanced by interval rather than set from
		/// the closing sample's X, so window boundaries keep their grid.
		/// </summary>
		private long nextX;
		private long interval;
		/// <summary>
		/// Last mode value seen. Only used when bResetAvailable; otherwise it stays 0.
		/// </summary>
		private int prevReset;
		private bool bResetAvailable;
		#endregion
		public StddevInTimeFunction(FunctionInfo info) : base(info) { }
		#region Methods
		/// <summary>
		/// Starts a window with val as both reference and first member. count is 1 while sum and
		/// sum2 are 0, because that member's deviation from refVal is 0. A NaN start value gives
		/// reference 0.
		/// </summary>
		private void Init(double val)
		{
			if (double.IsNaN(val)) val = 0;
			refVal = val;
			sum = 0;
			sum2 = 0;
			count = 1;
		}
		protected override void OnInitialize(long xBegin,qualelia.Expressions.Data.IChannelDataInserter inserter, qualelia.Expressions.Data.IChannelDataIterator[] arguments)
		{
			// Positions the iterator at xBegin so the first window's reference is the value there.
			arguments[0].GotoX(xBegin);
			Init(arguments[0].CurrentDouble);
			// The interval is argument 1 in seconds with the sign ignored, converted to ticks and
			// then raised to at least one xBase step.
			interval = TimeSpanEx.FromSeconds(Math.Abs(GetFirstVal(1, arguments, xBegin, false))).Ticks;
			interval = Math.Max(interval, inserter.xBase);
			// With nextX at xBegin, the first sample at or past xBegin closes the seed window,
			// outputs 0 and re-seeds the window from that sample.
			nextX = xBegin;
            prevReset = 0;
            bResetAvailable = false;
            if (arguments.Length>2)
            {
                bResetAvailable = true;
                // The mode in force at xBegin becomes the previous mode, so a mode that never
                // changes never triggers the change handling.
                prevReset = (int)GetFirstVal(2, arguments, xBegin, false);
            }
            base.OnInitialize(xBegin, inserter, arguments);
		}
		protected override void OnSample()
		{
		    // Mode changes are acted on once, on the sample where argument 2 first differs from
		    // prevReset.
		    if (bResetAvailable)
		    {
		        int newReset = (int)(args[2].CurrentDouble);
		        if (newReset != prevReset)
		        {
		            // A return to mode 0 re-reads the interval and restarts the window at the
		            // current sample.
		            if (newReset == 0)
		            {
		                // Leaving Stop sets nextX to the current X. The Normal block below
		                // therefore closes the one-sample window in this same call, outputs 0, and
		                // starts the next window one interval later.
		                if (prevReset == (int)ResetFunction.Stop)
		                {
		                    Init(args[0].CurrentDouble);
		                    nextX = args[0].CurrentX;
                            interval = Math.Max(TimeSpanEx.FromSeconds(Math.Abs(args[1].CurrentDouble)).Ticks, ins.xBase);
		                   
		                }
		                else
		                {
		                    // Leaving any other mode keeps prevStd until the new window closes.
		                    // count is zeroed because the Normal block below adds this same sample
		                    // again, with deviation 0, which brings count back to 1.
		                    Init(args[0].CurrentDouble);
		                    count = 0;
		                    interval = Math.Max(TimeSpanEx.FromSeconds(Math.Abs(args[1].CurrentDouble)).Ticks, ins.xBase);
		                    nextX = args[0].CurrentX + interval;
		                }
		            }
		            else if (newReset == (int)ResetFunction.Clear)
		            {
                        // Clear only zeroes the output and leaves the window sums untouched.
                        prevStd = 0;
		            }
		            else if (newReset == (int)ResetFunction.Calculate)
		            {
		                // Calculate publishes the standard deviation of the samples gathered so
		                // far in the unfinished window, without restarting it.
		                if (count > 1)
                            prevStd = Math.Sqrt((sum2 - ((sum * sum) / count)) / (count - 1));
		                else
                            prevStd = 0;
		            }
		            prevReset = newReset;
		        }
		    }

            // Samples accumulate only in Normal; in every other mode the output repeats prevStd.
            if (prevReset == (int)ResetFunction.Normal)
            {
                double val = args[0].CurrentDouble;
                // A NaN sample counts as a member with deviation 0 from the reference. It raises
                // count without moving sum or sum2.
                if (double.IsNaN(val)) val = 0;
                else
                    val -= refVal;
                long tick = args[0].CurrentX;
                // Only samples before nextX join the window. The closing sample instead becomes
                // the next window's reference member through Init.
                if (tick < nextX)
                {

                    sum += val;
                    sum2 += val * val;
                    ++count;
                }
                // The snapshotEnd test closes a partial window at the last sample so its result is
                // still written. Example: reference 10, then 12 and 14, gives sum 6, sum2 20 and
                // count 3, so the variance is (20 - 36/3) / 2 = 4 and the output is 2.
                if (tick >= nextX || tick == snapshotEnd)
                {
                    if (count > 1)
                        prevStd = Math.Sqrt((sum2 - ((sum * sum) / count)) / (count - 1));
                    else
                        prevStd = 0;
                    Init(args[0].CurrentDouble);
                    // When samples skip more than one interval, each following sample closes a
                    // one-member window, outputting 0, until nextX catches up.
                    nextX += interval;
                }
            }
			ins.Add(prevStd);
		}
		#endregion
	}

	/// <summary>
	/// Outputs the running sample standard deviation of argument 0 since the start, or since the
	/// last sample where the optional boolean argument 1 is true, using Welford's method. Its four
	/// state values can be saved and restored as text through RetentiveState.
	/// </summary>
	internal class StddevFunction : ExpressionFunction, IRetentiveStateFunction
	{
		#region Fields
		/// <summary>
		/// Output value; it stays 0 until two samples have been seen.
		/// </summary>
		private double stddev;
		/// <summary>
		/// NaN marks that no state has been restored or reset, which lets OnInitialize tell a fresh
		/// start apart.
		/// </summary>
		private double avg;
		/// <summary>
		/// Sum of squared deviations from the running mean.
		/// </summary>
		private double m2;
		private int n;
		#endregion
        public StddevFunction(FunctionInfo info) : base(info) { avg = double.NaN; }
		#region Methods
		protected override void OnInitialize(long xBegin,IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{
			// Seeds avg only when no restored or reset value is present. With n at 0 the seed has
			// no effect, because the first Welford step sets avg to that sample and adds 0 to m2.
			if (double.IsNaN(avg))
				avg = GetFirstVal(0, arguments, xBegin, false);
			base.OnInitialize(xBegin, inserter, arguments);
		}
		protected override void OnSample()
		{
			double val = args[0].CurrentDouble;
			// A true reset argument makes this sample the first of a new series and outputs 0.
			if (args.Length == 2 && args[1].CurrentBool)
			{
				stddev = 0;
				avg = val;
				m2 = 0;
				n = 1;
			}
			else
			{
				// Example: samples 2 then 4 give avg 2 and m2 0 after the first step. The second
				// step has delta 2, avg 3, delta2 1 and m2 2, so stddev is sqrt(2/1), about 1.414.
				n++;
				// this is a single step in Welford's algorithm
				double delta = val - avg;
				avg += delta/n;
				double delta2 = val - avg;
				m2 += delta*delta2;
				// until we get 2 samples, we don't have a standard deviation
				if (n >= 2) stddev = Math.Sqrt(m2/(n - 1));
			}
			ins.Add(stddev);
		}
		/// <summary>
		/// Clears the series. avg becomes 0 rather than NaN, so a following OnInitialize keeps it;
		/// with n at 0 this does not change any result.
		/// </summary>
		public override void Reset()
		{
			n = 0;
			m2 = 0;
			stddev = 0;
			avg = 0;
		}

		/// <summary>
		/// The text form is stddev;n;avg;m2 written in the invariant culture, so it parses back the
		/// same under any machine locale.
		/// </summary>
		public string RetentiveState
		{
			get
			{
			    var culture = CultureInfo.InvariantCulture;
				return stddev.ToString(culture) + ";" + n.ToString(culture) + ";" + avg.ToString(culture) + ";" + m2.ToString(culture);
			}
			set
			{
			    CultureInfo culture = CultureInfo.InvariantCulture;
				string[] str = value.Split(';');
				// A single field carries only a standard deviation. m2 is set to its square, n is
				// raised by one when the value is non-zero, and avg is left as it is.
				if (str.Length == 1)
				{
					if (double.TryParse(str[0],NumberStyles.Float,culture,out stddev))
					{
						m2 = stddev*stddev;
						if (stddev != 0)
							++n;
					}
					else
					{
						// An unparsable single field zeroes the output but leaves n, avg and m2
						// unchanged.
						stddev = 0;
					}
				}
				else
				{
					// Two or three fields match neither format and leave the state unchanged;
					// fields past the fourth are ignored.
					if (str.Length >= 4)
					{
						// If any field fails to parse, all four values are discarded, so the state
						// never mixes restored and old parts.
						if (!double.TryParse(str[0], NumberStyles.Float, culture, out stddev) ||
						    !int.TryParse(str[1], out n) ||
						    !double.TryParse(str[2], NumberStyles.Float, culture, out avg) ||
						    !double.TryParse(str[3], NumberStyles.Float, culture, out m2))
						{
							stddev = 0;
                            n = 0;
                            avg = 0;
                            m2 = 0;
						}
					}
				}
			}
		}

		#endregion
	}
	/// <summary>
	/// Outputs, for each sample, the sample standard deviation across all argument values at that
	/// instant. It uses the same Welford step as StddevFunction, with the first argument as the
	/// starting mean.
	/// </summary>
	internal class StddevNFunction : ExpressionFunction
	{
		#region Methods
        public StddevNFunction(FunctionInfo info) : base(info) { }
		protected override void OnSample()
		{
			double avg = args[0].CurrentDouble;
			double m2 = 0;
			for (int i = 1; i < args.Length; i++)
			{
				double x = args[i].CurrentDouble;
				// Element i is the (i + 1)-th value, hence that divisor. Example: 1, 2, 3 gives
				// avg 1.5 and then 2, and m2 0.5 and then 2, so the output is sqrt(2 / 2) = 1.
				double delta = x - avg;
				avg += delta/(i + 1);
				double delta2 = x - avg;
				m2 += delta*delta2;
			}
			double stddev = Math.Sqrt(m2 / (args.Length - 1));
			ins.Add(stddev);
		}
		#endregion
	}

    /// <summary>
    /// Base for windowed statistics that need every raw sample of a window. It stores the valid
    /// values of argument 0 in a buffer, and when a window closes it calls the subclass's Calc,
    /// which reads values[0..count) and sum and sets result. Windows are consecutive and argument 1
    /// seconds long; argument 2 is the optional mode.
    /// </summary>
    abstract class AdvancedStatisticsInTimeFunction : ExpressionFunction
    {
        protected AdvancedStatisticsInTimeFunction(FunctionInfo info) : base(info) { }
        /// <summary>
        /// Buffer sized by InitializeInterval to hold one window's samples. count is both the
        /// number stored and the next free slot.
        /// </summary>
        protected double[] values;
        protected double sum;
        protected double result;
        protected int count;

        /// <summary>
        /// End of the current window in X units.
        /// </summary>
        long nextX;
        long interval;
        int prevReset;
        bool bResetAvailable;
        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            // The interval is read as in the other windowed functions. InitializeInterval may then
            // stretch it to hold RequiredSamples samples, and it sizes the buffer.
            interval = TimeSpanEx.FromSeconds(Math.Abs(GetFirstVal(1, arguments, xBegin, false))).Ticks;
            interval = Math.Max(interval, inserter.xBase);
            // Construction fails when the window would need 100000 or more steps.
            if (!InitializeInterval(interval, inserter.xBase))
                throw new Exception(Localizer.Format("ErrIntervalTooLarge", Info.Name));
            count = 0;
            sum = 0.0;
            result = 0.0;
            nextX = xBegin;
            prevReset = 0;
            bResetAvailable = false;
            if (arguments.Length > 2)
            {
                bResetAvailable = true;
                prevReset = (int) GetFirstVal(2, arguments, xBegin, false);
            }
            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected abstract void Calc();

        protected abstract int RequiredSamples();

        /// <summary>
        /// Derives the buffer length from how many xBase steps fit in newInterval, plus one slot
        /// when there is a remainder, because a window that does not end on a step can hold one
        /// extra sample. Example: xBase 10 and interval 25 give 2 steps with a remainder, so 3
        /// slots; with RequiredSamples 4 the interval is stretched to 40 and 4 slots are used.
        /// Returns false, leaving interval and values unchanged, at 100000 steps or more.
        /// </summary>
        protected bool InitializeInterval(long newInterval, int xBase)
        {
            int newIntervalCount = (int) (newInterval/xBase);
            bool overFlow = newInterval > newIntervalCount * xBase;
            int requiredSamples = RequiredSamples();
            if (newIntervalCount < RequiredSamples())
            {
                newIntervalCount = requiredSamples;
                newInterval = newIntervalCount*xBase;
                overFlow = false;
            }
            else if (newIntervalCount >= 100000)
                return false;
            interval = newInterval;
            values = new double[overFlow ? newIntervalCount + 1 : newIntervalCount];
            return true;
        }

        protected override void OnSample()
        {
            if (bResetAvailable)
            {
                int newReset = (int)(args[2].CurrentDouble);
                if (newReset != prevReset)
                {
                    // A return to mode 0 re-reads the interval and rebuilds the buffer only if the
                    // interval changed. sum and count restart either way.
                    if (newReset == 0) //modify parameters
                    {
                        long newInterval = Math.Max(TimeSpanEx.FromSeconds(Math.Abs(args[1].CurrentDouble)).Ticks, ins.xBase);
                        
                        if (newInterval != interval)
                            InitializeInterval(newInterval, ins.xBase);

                        // Leaving Stop sets nextX to the current X, so the Normal block below
                        // closes an empty window in this same call. Calc then sets result to 0
                        // because count is below the required samples.
                        if (prevReset == (int)ResetFunction.Stop)
                        {
                            sum = 0.0;
                            count = 0;
                            nextX = args[0].CurrentX;
                        }
                        else
                        {
                            // From other modes the result is held until one full interval after
                            // the current sample.
                            sum = 0.0;
                            count = 0;
                            nextX = args[0].CurrentX + interval;
                        }

                    }
                    else if (newReset == (int)ResetFunction.Clear)
                    {
                        result = 0.0;
                    }
                    else if (newReset == (int)ResetFunction.Calculate)
                    {
                        // Calculate evaluates the partial window gathered so far; Calc gives 0
                        // when there are too few samples.
                        Calc();
                    }
                    prevReset = newReset;

                } 
            }
            if (prevReset == (int)ResetFunction.Normal)
            {
                long tick = args[0].CurrentX;
                // Closing is tested before storing, so the closing sample becomes the first
                // element of the next window rather than the last element of the finished one.
                if (tick >= nextX || tick == snapshotEnd)
                {
                    Calc();
                    sum = 0.0;
                    count = 0;
                    // Boundaries advance from the previous boundary, keeping the grid that starts
                    // at xBegin.
                    nextX += interval;
                }
                double val = args[0].CurrentDouble;
                // NaN and infinite samples are skipped: they take no slot and add nothing to sum,
                // so count can be lower than the window's number of steps.
                if (!DoubleEx.IsNaNOrInfinity(val))
                {
                    values[count++] = val;
                    sum += val;
                }
            }
            ins.Add(result);
        }

        /// <summary>
        /// Mean of the stored samples. Both Calc implementations check count before calling it.
        /// </summary>
        protected double Avg()
        {
            return sum/count;
        }

        /// <summary>
        /// Raises arg to a power from 0 to 4 by plain multiplication, without Math.Pow. Case 4
        /// squares twice, using two multiplications instead of three. Other powers stop in debug
        /// builds and return 0.
        /// </summary>
        protected static double ipow(double arg, int p)
        {
            switch (p)
            {
                case 0:
                    return 1.0;
                case 1:
                    return arg;
                case 2:
                    return arg * arg;
                case 3:
                    return arg * arg * arg;
                case 4:
                    arg *= arg;
                    arg *= arg;
                    return arg;
                default: 
                    Debug.Assert(false);
                    return 0.0;
            }
        }

        /// <summary>
        /// Returns the sum, not the mean, of (x - avg)^k over the stored samples; the kurtosis and
        /// skewness formulas are written for these sums. Example: samples 1, 2, 3 with avg 2 give 2
        /// for k = 2 and 0 for k = 3.
        /// </summary>
        protected double Moment(int k, double avg)
        {
            double sum = 0.0;
            for (int i = 0; i < count; i++)
            {
                double delta = values[i] - avg;
                sum += ipow(delta, k);
            }
            return sum;
        }
    }

    /// <summary>
    /// Computes the bias-corrected sample excess kurtosis of each window from the stored samples.
    /// </summary>
    class KurtosisInTimeFunction : AdvancedStatisticsInTimeFunction
    {
        public KurtosisInTimeFunction(FunctionInfo info) : base(info) { }
		/// <summary>
		/// Four samples is the minimum because the formula divides by (N - 2)(N - 3). MKurtosis
		/// reads the same value.
		/// </summary>
		public static int ReqSamples = 4;

        protected override void Calc()
        {
            // Fewer than ReqSamples valid samples yield 0.
            if (count < ReqSamples)
            {
                result = 0.0;
                return;
            }
            var avg = Avg();
            var m4 = Moment(4, avg);
            var m2 = Moment(2, avg);
            double N = count;
            // D1 is the plain excess kurtosis N·Σd⁴/(Σd²)² - 3, and the next line applies the
            // small-sample correction. Example: samples 1, 2, 3, 4 give Σd² 5, Σd⁴ 10.25, D1 -1.36
            // and a result of -1.2.
            var D1 = N * m4 / (m2 * m2) - 3;
            result = (N - 1) * ((N + 1) * D1 + 6) / ((N - 2) * (N - 3));

        }

        /// <summary>
        /// Read by the base class to enforce the minimum window length.
        /// </summary>
        protected override int RequiredSamples()
        {
            return ReqSamples;
        }
    }

    /// <summary>
    /// Computes the adjusted Fisher-Pearson sample skewness of each window from the stored samples.
    /// </summary>
    class SkewnessInTimeFunction : AdvancedStatisticsInTimeFunction
    {
        public SkewnessInTimeFunction(FunctionInfo info) : base(info) { }
		/// <summary>
		/// Three samples is the minimum because the formula divides by N - 2.
		/// </summary>
		public static int ReqSamples = 3;

        protected override void Calc()
        {
            if (count < ReqSamples)
            {
                result = 0.0;
                return;
            }
            var avg = Avg();
            var m3 = Moment(3, avg);
            var m2 = Moment(2, avg);
            double N = count;
            // This is sqrt(N(N - 1)) / (N - 2) · (Σd³/N) / (Σd²/N)^1.5 with the N factors
            // gathered. Example: samples 0, 0, 3 give avg 1, Σd² 6 and Σd³ 6, so the result is
            // 3·sqrt(2)·6 / 6^1.5, about 1.73.
            result = N * Math.Sqrt(N - 1) * m3 / (Math.Pow(m2, 1.5) * (N - 2));
        }

        protected override int RequiredSamples()
        {
            return ReqSamples;
        }
    }

    /// <summary>
    /// Base for moving kurtosis and skewness that never stores raw samples. The window of argument
    /// 1 seconds is split into ratio blocks of argument 2 seconds, each holding the sums of x, x²,
    /// x³ and x⁴, kept in ring buffers with running totals. A new result is computed every update
    /// interval from those totals, and argument 3 is the optional mode.
    /// </summary>
    abstract class AdvancedStatisticsInTimeFunction2 : ExpressionFunction
    {
        protected AdvancedStatisticsInTimeFunction2(FunctionInfo info) : base(info) { }

        /// <summary>
        /// Copy of inserter.xBase. All interval rounding is done in this unit.
        /// </summary>
        protected int inserterXBase;


        protected double result;
        protected long nextX;
        protected int prevReset;
        protected bool bResetAvailable;

        /// <summary>
        /// Window length; after InitializeInterval it is a multiple of updateInterval.
        /// </summary>
        protected long interval;
        /// <summary>
        /// Block length and the spacing between results; a multiple of inserterXBase.
        /// </summary>
        protected long updateInterval;
        /// <summary>
        /// Number of blocks in a window, and the length of each miniSum ring.
        /// </summary>
        protected int ratio;

        /// <summary>
        /// Ring buffers of per-block power sums, indexed together. miniSumNextAddIndex is the slot
        /// overwritten next, which is the oldest block once the ring is full.
        /// </summary>
        protected double[] miniSum1;
        protected double[] miniSum2;
        protected double[] miniSum3;
        protected double[] miniSum4;
        /// <summary>
        /// Number of ring slots filled so far, capped at ratio; Calc waits until it reaches ratio.
        /// </summary>
        protected int nbElementsUsed;
        protected int miniSumNextAddIndex;
        /// <summary>
        /// Running sums over the filled blocks. They are updated by subtracting the overwritten
        /// block and adding the new one.
        /// </summary>
        protected double totalSum1;
        protected double totalSum2;
        protected double totalSum3;
        protected double totalSum4;



        /// <summary>
        /// Samples per block, updateInterval / inserterXBase.
        /// </summary>
        protected int samplesPerMini;
        /// <summary>
        /// Number of samples in the block being filled, whose sums are sum1 to sum4.
        /// </summary>
        protected int count;
        protected double sum1;
        protected double sum2;
        protected double sum3;
        protected double sum4;

        /// <summary>
        /// Samples in a full window, ratio × samplesPerMini; Calc uses it as N.
        /// </summary>
        protected int totalSamples;

        /// <summary>
        /// Last valid input, substituted for NaN or infinite samples; it is 0 until a valid sample
        /// arrives.
        /// </summary>
        protected double prevInput;

        /// <summary>
        /// Samples seen since the totals were last rebuilt from the rings.
        /// </summary>
        protected int stabilityCounter;

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            inserterXBase = inserter.xBase;
            // Without argument 2 the update interval is one xBase step, so a result is produced
            // every sample.
            interval = TimeSpanEx.FromSeconds(Math.Abs(GetFirstVal(1, arguments, xBegin, false))).Ticks;
            if (arguments.Length > 2)
                updateInterval = TimeSpanEx.FromSeconds(Math.Abs(GetFirstVal(2, arguments, xBegin, false))).Ticks;
            else
                updateInterval = inserterXBase;

            prevReset = 0;
            bResetAvailable = false;
            // The mode is argument 3, so giving it requires giving argument 2 as well.
            if (arguments.Length > 3)
            {
                bResetAvailable = true;
                prevReset = (int) GetFirstVal(3, arguments, xBegin, false);
            }

            double firstInputvalue = arguments[0].CurrentDouble;
            if (DoubleEx.IsNaNOrInfinity(firstInputvalue))
                firstInputvalue = 0.0;
            if (!InitializeParameters(firstInputvalue))
                throw new Exception(Localizer.Format("ErrIntervalTooLarge", Info.Name));
            // With nextX at xBegin, the first sample runs Calc once, which outputs 0 while no
            // block is filled, and then starts the first block.
            nextX = xBegin;
            base.OnInitialize(xBegin, inserter, arguments);
        }

        /// <summary>
        /// Normalizes interval and updateInterval, then rebuilds the rings and zeroes every sum and
        /// counter, so each call discards all collected data. Example: xBase 10, interval 95 and
        /// update 20 become 100 and 20, giving ratio 5, samplesPerMini 2 and totalSamples 10.
        /// </summary>
        protected bool InitializeParameters(double firstValue)
        {
            if (!InitializeInterval(inserterXBase))
                return false;
            ratio = (int) (interval/updateInterval);
            if (ratio >= 100000)
                throw new Exception(Localizer.Format("ErrIntervalTooLarge", "MAvg"));
            miniSum1 = new double[ratio];
            miniSum2 = new double[ratio];
            miniSum3 = new double[ratio];
            miniSum4 = new double[ratio];
            miniSumNextAddIndex = 0;
            samplesPerMini = (int) (updateInterval/inserterXBase);
            count = 0;
            sum1 = 0;
            sum2 = 0;
            sum3 = 0;
            sum4 = 0;
            stabilityCounter = 0;

            totalSum1 = 0;
            totalSum2 = 0;
            totalSum3 = 0;
            totalSum4 = 0;

            totalSamples = ratio*samplesPerMini;
            nbElementsUsed = 0;
            return true;
        }

        protected abstract int RequiredSamples();
        protected abstract void Calc();

        /// <summary>
        /// Rounds both lengths down to whole xBase steps, then lifts the window to at least
        /// RequiredSamples steps and the update to one step. The window is then rounded up to a
        /// whole number of update intervals, so the blocks tile it exactly. Example: xBase 10,
        /// interval 95 and update 20 give 90 and 20; 90 is not a multiple of 20, so the window
        /// becomes 5 × 20 = 100. Always returns true.
        /// </summary>
        protected bool InitializeInterval(int insertTimebase)
        {
            // we shift the intervals to exist of a number of base times
            if (interval%insertTimebase != 0)
                interval = (interval/insertTimebase)*insertTimebase;
            if (updateInterval%insertTimebase != 0)
                updateInterval = (updateInterval/insertTimebase)*insertTimebase;
            int requiredSamples = RequiredSamples();
            interval = Math.Max(requiredSamples*insertTimebase, interval);
            updateInterval = Math.Max(insertTimebase, updateInterval);
            if (interval == updateInterval)
                return true;
            // A window shorter than one update becomes a single block.
            if (updateInterval > interval)
                interval = updateInterval;
            if (updateInterval < interval)
            {
                if (interval%updateInterval != 0)
                {
                    long multiple = interval/updateInterval + 1;
                    interval = updateInterval*multiple;
                }
            }
            return true;
        }

        protected override void OnSample()
        {
            // Invalid samples are replaced by prevInput further down, so the block sums stay
            // finite.
            double val = args[0].CurrentDouble;
            bool bValIsInvalid = DoubleEx.IsNaNOrInfinity(val);
            if (bResetAvailable)
            {
                int newReset = (int) (args[3].CurrentDouble);
                if (newReset != prevReset)
                {
                    // A return to mode 0 reads arguments 1 and 2 again and rebuilds everything,
                    // dropping all blocks. Calc reports 0 again until the rings refill.
                    if (newReset == 0) //modify parameters
                    {
                        interval = TimeSpanEx.FromSeconds(Math.Abs(args[1].CurrentDouble)).Ticks;
                        updateInterval = TimeSpanEx.FromSeconds(Math.Abs(args[2].CurrentDouble)).Ticks;

                        InitializeParameters(inserterXBase);
                        // Leaving Stop zeroes the output and sets nextX to the current X, so the
                        // Normal block below runs Calc at once.
                        if (prevReset == (int) ResetFunction.Stop)
                        {
                            nextX = args[0].CurrentX;
                            result = 0.0;
                        }
                        else
                        {
                            // From other modes the previous result is held for one full window, by
                            // which time the rings have refilled.
                            nextX = args[0].CurrentX + interval;
                        }

                    }
                    else if (newReset == (int) ResetFunction.Clear)
                    {
                        result = 0.0;
                    }
                    prevReset = newReset;
                }
            }
            if (prevReset == (int) ResetFunction.Normal)
            {
                // A block is closed at the start of the sample after its last member, before that
                // sample's own checks, so at an update boundary Calc sees the block that just
                // finished. Example: with xBase 1 and updateInterval 2, the samples at X 0 and 1
                // fill a block that is stored when the sample at X 2 arrives, and that sample then
                // runs Calc.
                if (count > 0 && count%samplesPerMini == 0)
                {
                    double oldSum1 = miniSum1[miniSumNextAddIndex];
                    double oldSum2 = miniSum2[miniSumNextAddIndex];
                    double oldSum3 = miniSum3[miniSumNextAddIndex];
                    double oldSum4 = miniSum4[miniSumNextAddIndex];

                    double newSum1 = sum1;
                    double newSum2 = sum2;
                    double newSum3 = sum3;
                    double newSum4 = sum4;
                    miniSum1[miniSumNextAddIndex] = newSum1;
                    miniSum2[miniSumNextAddIndex] = newSum2;
                    miniSum3[miniSumNextAddIndex] = newSum3;
                    miniSum4[miniSumNextAddIndex] = newSum4;
                    // Once the ring is full the oldest block is overwritten. Before that, the
                    // overwritten slots still hold 0, so subtracting them has no effect.
                    miniSumNextAddIndex = (miniSumNextAddIndex + 1) % ratio;
                    count = 0;
                    sum1 = 0.0;
                    sum2 = 0.0;
                    sum3 = 0.0;
                    sum4 = 0.0;
                    if (nbElementsUsed < ratio)
                        ++nbElementsUsed;
                    // Subtracting and adding doubles accumulates rounding error, so once
                    // stabilityCounter reaches StabilityResetBoundary the totals are rebuilt from
                    // the ring.
                    if (stabilityCounter < StabilityResetBoundary)
                    {
                        totalSum1 = totalSum1 - oldSum1 + newSum1;
                        totalSum2 = totalSum2 - oldSum2 + newSum2;
                        totalSum3 = totalSum3 - oldSum3 + newSum3;
                        totalSum4 = totalSum4 - oldSum4 + newSum4;
                    }
                    else
                    {
                        totalSum1 = 0.0;
                        // Slots 0 to nbElementsUsed - 1 are exactly the filled ones, because the
                        // ring fills from index 0.
                        for (int i = 0; i < nbElementsUsed; i++)
                            totalSum1 += miniSum1[i];
                        totalSum2 = 0.0;
                        for (int i = 0; i < nbElementsUsed; i++)
                            totalSum2 += miniSum2[i];
                        totalSum3 = 0.0;
                        for (int i = 0; i < nbElementsUsed; i++)
                            totalSum3 += miniSum3[i];
                        totalSum4 = 0.0;
                        for (int i = 0; i < nbElementsUsed; i++)
                            totalSum4 += miniSum4[i];
                        stabilityCounter = 0;
                    }
                }


                // NaN or infinite input repeats the last valid value, which keeps the number of
                // samples per block fixed.
                double batchVal = bValIsInvalid ? prevInput : val;
                double batchVal2 = batchVal * batchVal;
                long tick = args[0].CurrentX;
                if (tick < nextX)
                {
                    sum1 += batchVal;
                    sum2 += batchVal2;
                    sum3 += batchVal*batchVal2;
                    sum4 += batchVal2*batchVal2;
                    ++count;
                }
                // At an update boundary a result is computed from the totals and the boundary
                // sample starts a new block. nextX then moves by updateInterval, not by interval.
                if (tick >= nextX || tick == snapshotEnd)
                {
                    Calc();
                    sum1 = batchVal;
                    sum2 = batchVal2;
                    sum3 = batchVal * batchVal2;
                    sum4 = batchVal2 * batchVal2;
                    count = 1;
                    nextX += updateInterval;
                }
            }

            // Only valid values update prevInput.
            if (!bValIsInvalid)
                prevInput = val;
            ins.Add(result);
            stabilityCounter++;
        }

        /// <summary>
        /// Mean over the filled blocks. With a full ring N is totalSamples; otherwise it is
        /// samplesPerMini × nbElementsUsed. Both Calc implementations call it only with a full
        /// ring.
        /// </summary>
        protected double Avg()
        {
            if (nbElementsUsed == ratio)
                return totalSum1 / totalSamples;
            return totalSum1 / (totalSamples * nbElementsUsed / ratio);
        }
        /// <summary>
        /// Returns Σ(x - avg)^k over the window, expanded into the stored power sums so no raw
        /// samples are needed. totalSum1·avg stands for N·avg² because avg is totalSum1 / N, which
        /// is why m0 is totalSum1 rather than a count. Example: samples 1, 2, 3 have sums 6 and 14
        /// and avg 2, so k = 2 gives 6·2 + 14 - 2·2·6 = 2.
        /// </summary>
        protected double Moment(int k, double avg)
        {
            if (k == 0) return 1.0;
            if (k == 1) return 0.0;
            double m0 = totalSum1;
            if (k == 2) return m0*avg + totalSum2 - 2*avg*totalSum1;
            double avg2 = avg*avg;
            if (k == 3) return totalSum3 - 3*totalSum2*avg + 3*totalSum1*avg2 - m0*avg2;
            if (k == 4) return totalSum4 - 4*totalSum3*avg + 6*totalSum2*avg2 - 4*totalSum1*avg2*avg + avg2*avg*m0;

            // Powers above 4 have no stored sum and return 0.
            return 0.0;
        }
    };

    /// <summary>
    /// Moving form of KurtosisInTimeFunction: the same bias-corrected excess kurtosis over the
    /// whole window, recomputed every update interval from the block power sums.
    /// </summary>
    class MKurtosis : AdvancedStatisticsInTimeFunction2
    {
        public MKurtosis(FunctionInfo info) : base(info) { }
        protected override void Calc()
        {
            // A result appears only once every block of the window holds data.
            if (nbElementsUsed != ratio)
            {
                result = 0.0;
                return;
            }
            
            double avg = Avg();
            double m4 = Moment(4, avg);
            double m2 = Moment(2, avg);
            // N is the nominal window sample count, which includes samples that were replaced by
            // prevInput.
            double N = totalSamples;

            // The power-sum expansion can leave tiny non-zero values from cancellation on a
            // constant signal, so values below 1e-9 are treated as 0. A zero m2 then outputs 0
            // instead of dividing by zero.
            if (Math.Abs(m4) < 1e-9)
                m4 = 0.0;
            if (Math.Abs(m2) < 1e-9)
                m2 = 0.0;
           
            if (m2 == 0.0)
            {
                result = 0;
                return;
            }
            double D1 = N * m4 / (m2 * m2) - 3;
            result = (N - 1) * ((N + 1) * D1 + 6) / ((N - 2) * (N - 3));
        }

        protected override int RequiredSamples()
        {
            return KurtosisInTimeFunction.ReqSamples;
        }
    }

    /// <summary>
    /// Moving form of SkewnessInTimeFunction, with the same full-ring check and 1e-9 snapping as
    /// MKurtosis.
    /// </summary>
    class MSkewness : AdvancedStatisticsInTimeFunction2
    {
        public MSkewness(FunctionInfo info) : base(info) { }
        protected override void Calc()
        {
            if (nbElementsUsed != ratio)
            {
                result = 0.0;
                return;
            }
            double avg = Avg();
            double m3 = Moment(3, avg);
            double m2 = Moment(2, avg);
            if (Math.Abs(m3) < 1e-9)
                m3 = 0.0;
            if (Math.Abs(m2) < 1e-9)
                m2 = 0.0;
            double N = totalSamples;
            if (m2 == 0.0)
            {
                result = 0;
                return;
            }
            result = N*Math.Sqrt(N - 1)*m3/(Math.Pow(m2, 1.5)*(N - 2));
        }

        protected override int RequiredSamples()
        {
            return SkewnessInTimeFunction.ReqSamples;
        }
    }

	#region Classes

	/// <summary>
	/// Outputs the range max - min of argument 0 since the start, or since the last sample where
	/// the optional boolean argument 1 is true.
	/// </summary>
	internal class PeakToPeakFunction : ExpressionFunction
	{
		private double min, max;
		public PeakToPeakFunction(FunctionInfo info) : base(info) { }
		protected override void OnInitialize(long xBegin,IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{
			// These extreme start values make the first sample set both min and max, so the first
			// output is 0.
			min = double.MaxValue;
			max = double.MinValue;
		}
		protected override void OnSample()
		{
			// The reset sample itself belongs to the new range, so a reset sample outputs 0.
			if (args.Length == 2 && args[1].CurrentBool)
			{
				min = double.MaxValue;
				max = double.MinValue;
			}
			// A NaN sample makes min and max NaN until the next reset, because Math.Min and
			// Math.Max return NaN when either operand is NaN.
			min = Math.Min(min, args[0].CurrentDouble);
			max = Math.Max(max, args[0].CurrentDouble);
			ins.Add(max - min);
		}

	}

	/// <summary>
	/// Outputs the crest factor, the peak absolute value divided by the root mean square, of
	/// argument 0 over consecutive windows of argument 1 seconds. Argument 2 is the optional mode,
	/// and the last finished window's value repeats until the next window closes.
	/// </summary>
	internal class CrestFactorInTimeFunction : ExpressionFunction
	{
		#region Fields
		private double prevCf;
		/// <summary>
		/// prevPeak and prevSum keep the peak and sum of squares as they stood at the last window
		/// close, Calculate or Clear. A restart from a mode other than Stop resumes from them.
		/// </summary>
		private double prevPeak;
		private double prevSum;
		private double peak;
		private double sum;
		private double count;
		private long nextX;
		private long interval;
		private int prevReset;
		private bool bResetAvailable;
		#endregion
        public CrestFactorInTimeFunction(FunctionInfo info) : base(info) { }
		#region Methods
		protected override void OnInitialize(long xBegin,IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{
			arguments[0].GotoX(xBegin);
			double val = arguments[0].CurrentDouble;
			if (double.IsNaN(val)) val = 0;
			// The sample at xBegin seeds the first window, with NaN counting as 0.
			sum = val*val;
			peak = Math.Abs(val);
			count = 1;
			interval = TimeSpanEx.FromSeconds(Math.Abs(GetFirstVal(1, arguments, xBegin, false))).Ticks;
			interval = Math.Max(interval, inserter.xBase);
			// With nextX at xBegin, the first sample at or past xBegin closes the seed window.
			nextX = xBegin;
            prevReset = 0;
            bResetAvailable = false;
            if (arguments.Length > 2)
            {
                bResetAvailable = true;
                prevReset = (int)GetFirstVal(2, arguments, xBegin, false);
            }
			base.OnInitialize(xBegin, inserter, arguments);
		}
		protected override void OnSample()
		{
            double val = args[0].CurrentDouble;
            if (bResetAvailable)
            {
                int newReset = (int)(args[2].CurrentDouble);
                if (newReset != prevReset)
                {
                    // Both restart paths set nextX to the current X below, so the Normal block
                    // closes a window in this same call.
                    if (newReset == 0)
                    {
                        // Leaving Stop seeds the window from the current sample only. Example: a
                        // non-zero value v gives a one-sample window, so the output is |v| /
                        // sqrt(v²/1) = 1.
                        if (prevReset == (int)ResetFunction.Stop)
                        {
                            peak = Math.Abs(val);
                            sum = double.IsNaN(val) ? 0 : val*val;
                            count = 1;

                        }
                        else
                        {
                            // Other modes restore the saved peak and sum, with count 1.
                            peak = prevPeak;
                            sum = prevSum;
                            count = 1;
                        }
                        nextX = args[0].CurrentX;
                        interval = Math.Max(TimeSpanEx.FromSeconds(Math.Abs(args[1].CurrentDouble)).Ticks, ins.xBase);
                    }
                    else if (newReset == (int)ResetFunction.Clear)
                    {
                        prevPeak = 0;
                        prevSum = 0;
                        prevCf = 0;
                    }
                    else if (newReset == (int)ResetFunction.Calculate)
                    {
                        // Calculate publishes the crest factor of the partial window and saves its
                        // peak and sum for a later restart.
                        prevPeak = peak;
                        prevSum = sum;
                        // A zero sum, meaning all samples were 0, gives 0 instead of dividing by
                        // zero.
                        prevCf = (sum == 0 || count == 0) ? 0 : peak / Math.Sqrt(sum / count);
                    }
                    prevReset = newReset;
                }
            }
            if (prevReset == (int)ResetFunction.Normal)
            {
                long tick = args[0].CurrentX;
                // NaN samples are left out of the window but still advance time.
                if (tick < nextX && !double.IsNaN(val))
                {
                    peak = Math.Max(Math.Abs(val), peak);
                    sum += val * val;
                    ++count;
                }
                if (tick >= nextX || tick == snapshotEnd)
                {
                    //write output and get reset			
                    prevPeak = peak;
                    prevSum = sum;
                    // Example: samples 1, -3, 1, 1 give peak 3, sum 12 and count 4, so the RMS is
                    // sqrt(3), about 1.73, and the crest factor is also about 1.73.
                    prevCf = (sum == 0 || count == 0) ? 0 : peak / Math.Sqrt(sum / count);
                    // The closing sample seeds the next window. A NaN sample at this point seeds
                    // it with zero.
                    peak = double.IsNaN(val) ? 0 : Math.Abs(val);
                    sum = double.IsNaN(val) ? 0 : val * val;
                    count = 1;
                    // Boundaries advance from the previous boundary, keeping their grid.
                    nextX += interval;

                }
            }
			ins.Add(prevCf);
		}
		#endregion
	}
	/// <summary>
	/// Outputs the root mean square of argument 0 over consecutive windows of argument 1 seconds.
	/// Windows, seeding and mode handling follow CrestFactorInTimeFunction, without the peak.
	/// </summary>
	internal class EffInTimeFunction : ExpressionFunction
	{
		#region Fields
		private double prevEff;
		private double prevSum;
		private double sum;
		/// <summary>
		/// Starts at 1 and is only ever reset to 1, so the sqrt(sum / count) divisions never divide
		/// by zero.
		/// </summary>
		private double count;
		private long nextX;
		private long interval;
		private int prevReset;
		private bool bResetAvailable;
		#endregion
        public EffInTimeFunction(FunctionInfo info) : base(info) { }
		#region Methods
		protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{
			arguments[0].GotoX(xBegin);
			double val = arguments[0].CurrentDouble;
			if (double.IsNaN(val)) val = 0;
			sum = val * val;
			count = 1;
			interval = TimeSpanEx.FromSeconds(Math.Abs(GetFirstVal(1, arguments, xBegin, false))).Ticks;
			interval = Math.Max(interval, inserter.xBase);
			nextX = xBegin;
            prevReset = 0;
            bResetAvailable = false;
            if (arguments.Length > 2)
            {
                bResetAvailable = true;
                prevReset = (int)GetFirstVal(2, arguments, xBegin, false);
            }
            base.OnInitialize(xBegin, inserter, arguments);
		}
		protected override void OnSample()
		{
            double val = args[0].CurrentDouble;
            if (bResetAvailable)
            {
                int newReset = (int)(args[2].CurrentDouble);
                if (newReset != prevReset)
                {
                    if (newReset == 0)
                    {
                        if (prevReset == (int)ResetFunction.Stop)
                        {
                            sum = double.IsNaN(val) ? 0 : val * val;
                            count = 1;
                        }
                        else
                        {
                            // Other modes resume from the saved sum, with count 1.
                            sum = prevSum;
                            count = 1;
                        }
                        nextX = args[0].CurrentX;
                        interval = Math.Max(TimeSpanEx.FromSeconds(Math.Abs(args[1].CurrentDouble)).Ticks, ins.xBase);
                    }
                    else if (newReset == (int)ResetFunction.Clear)
                    {
                        prevSum = 0;
                        prevEff = 0;
                        
                    }
                    else if (newReset == (int)ResetFunction.Calculate)
                    {
                        prevSum = sum;
                        // Calculate publishes the RMS of the partial window and saves its sum for
                        // a later restart.
                        prevEff = Math.Sqrt(sum / count);
                    }
                    prevReset = newReset;
                }
            }
            if (prevReset == (int)ResetFunction.Normal)
            {
                long tick = args[0].CurrentX;
                if (tick < nextX && !double.IsNaN(val))
                {
                    sum += val * val;
                    ++count;
                }
                if (tick >= nextX || tick == snapshotEnd)
                {
                    //write output and get reset			
                    prevSum = sum;
                    // Example: samples 3 and 4 give sum 25 and count 2, so the output is
                    // sqrt(12.5), about 3.54.
                    prevEff = Math.Sqrt(sum / count);
                    sum = double.IsNaN(val) ? 0 : val * val;
                    count = 1;
                    nextX += interval;

                }
            }
			ins.Add(prevEff);
		}
		#endregion
	}
	/// <summary>
	/// Outputs the culture-sensitive ordering of two text arguments as string.Compare returns it:
	/// negative, 0 or positive. Optional argument 2 selects case handling once, at xBegin.
	/// </summary>
	internal class CompareTextFunction : ExpressionFunction
	{
		#region Fields
		private bool bIgnoreCase;
		#endregion
        public CompareTextFunction(FunctionInfo info) : base(info) { }
		#region Methods
		protected override void OnInitialize(long xBegin,IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{
			// Both inputs must be text channels; otherwise the exception reports the failing
			// argument's index.
			if (!(arguments[0] is ITextChannelDataIterator))
				throw new ExpressionArgumentException(Info.type, 0);
			if (!(arguments[1] is ITextChannelDataIterator))
				throw new ExpressionArgumentException(Info.type, 1);
			if (arguments.Length > 2)
			{
				arguments[2].GotoX(xBegin);
				// A value of 0 means ignore case; any other value compares case-sensitively.
				bIgnoreCase = arguments[2].CurrentDouble == 0 ? true : false;
			}
			else
				bIgnoreCase = false;
		}
		protected override void OnSample()
		{
			// A null string compares as the empty string.
			string str1 = ((ITextChannelDataIterator)args[0]).CurrentString ?? string.Empty;
			string str2 = ((ITextChannelDataIterator)args[1]).CurrentString ?? string.Empty;
			ins.Add(string.Compare(str1, str2, bIgnoreCase));
		}
		#endregion
	}
	/// <summary>
	/// Outputs the 0-based position of the n-th occurrence of argument 1 in argument 0, or -1 when
	/// there is none. Argument 2, read once at xBegin, makes the search ignore case when it is 0,
	/// and argument 3 is the occurrence number n.
	/// </summary>
	internal class FindTextFunction : ExpressionFunction
	{
		#region Fields
		StringComparison compMode;
		#endregion

        public FindTextFunction(FunctionInfo info) : base(info) { }
		#region Methods
		protected override void OnInitialize(long xBegin,IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{
			if (!(arguments[0] is ITextChannelDataIterator))
				throw new ExpressionArgumentException(Info.type, 0);
			if (!(arguments[1] is ITextChannelDataIterator))
				throw new ExpressionArgumentException(Info.type, 1);
			if (arguments.Length > 2)
			{
				arguments[2].GotoX(xBegin);
				compMode = arguments[2].CurrentDouble == 0 ? StringComparison.CurrentCultureIgnoreCase:StringComparison.CurrentCulture;
			}
			else
				compMode = StringComparison.CurrentCulture;
		}
		protected override void OnSample()
		{
			string str1 = ((ITextChannelDataIterator)args[0]).CurrentString;
			string str2 = ((ITextChannelDataIterator)args[1]).CurrentString;
			// A null input outputs -1, the same as not found.
			if (str1 == null || str2 == null)
			{
				ins.Add(-1);
				return;
			}
			// An occurrence number below 1 is raised to 1, and fractions are truncated. It is read
			// only when four arguments are given, so argument 2 must be present too.
			int index = args.Length > 3 ? (int)Math.Max(1, args[3].CurrentDouble) : 1;

			int pos = -1;
			// Each search starts one past the previous match, so overlapping matches count.
			// Example: finding "aa" in "aaaa" with n = 2 matches at 0 and then at 1, giving 1.
			// With fewer than n matches, IndexOf returns -1 and the loop ends with that value.
			while ((pos = str1.IndexOf(str2, ++pos, compMode)) >= 0)
			{
				--index;
				if (index <= 0)
					break;
				// For an empty search text IndexOf returns the start index, which can reach
				// str1.Length. Stopping there keeps the next ++pos from passing IndexOf a start
				// index beyond the string.
				if (pos >= str1.Length)
				{
					pos = -1;
					break;
				}
			}
			ins.Add(pos);
		}
		#endregion
	}
	/// <summary>
	/// Outputs the number of UTF-16 code units in the text argument, or 0 for a null string.
	/// </summary>
	internal class TextLengthFunction : ExpressionFunction
	{
        public TextLengthFunction(FunctionInfo info) : base(info) { }
		#region Methods
		protected override void OnInitialize(long xBegin,IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{
			if (!(arguments[0] is ITextChannelDataIterator))
				throw new ExpressionArgumentException(Info.type, 0);
		}
		protected override void OnSample()
		{
			string str = ((ITextChannelDataIterator)args[0]).CurrentString;
			ins.Add(str == null ? 0 : str.Length);
		}
		#endregion
	}
	/// <summary>
	/// Outputs, as a number, the UTF-16 code unit at the 0-based position given by optional
	/// argument 1, which defaults to 0.
	/// </summary>
	internal class CharValueFunction : ExpressionFunction
	{
        public CharValueFunction(FunctionInfo info) : base(info) { }
		#region Methods
		protected override void OnInitialize(long xBegin,IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{ 
			if (!(arguments[0] is ITextChannelDataIterator))
				throw new ExpressionArgumentException(Info.type, 0);
		}
		protected override void OnSample()
		{
			// The position is truncated toward zero. A null text or a position outside the string
			// outputs 0.
			int pos = args.Length > 1 ? (int)args[1].CurrentDouble : 0;
			string text = ((ITextChannelDataIterator)args[0]).CurrentString;
			if (text != null && pos >= 0 && pos < text.Length)
				ins.Add((double)text[pos]);
			else
				ins.Add(0);
		}
		#endregion
	}

	#endregion
}
