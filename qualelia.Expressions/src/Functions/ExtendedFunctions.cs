/*
 * Logic, latch, timer, edge, toggle and switch functions built on the base sample loop. Most of
 * them keep state in fields: OnInitialize seeds it from the argument values at xBegin, and
 * OnSample updates it, so the state carries across Evaluate calls until Reset. The timers turn a
 * time argument into a whole number of steps. The text-valued switches emit a string only when it
 * changes, and otherwise add null with x -1. Set/reset and toggle expose their state through
 * RetentiveValue.
 */
using System;
using qualelia.Expressions.Data;
using qualelia.Expressions.Plugin;

namespace qualelia.Expressions.Functions
{

	class NotFunction : ExpressionFunction
	{
        public NotFunction(FunctionInfo info) : base(info)
		{ }

		protected override void OnSample()
		{
			//assume value is boolean!
			this.ins.Add(!args[0].CurrentBool);
		}
	}

	class IfFunction : ExpressionFunction
	{
        public IfFunction(FunctionInfo info) : base(info)
		{ }

		protected override void OnSample()
        {
			bool cond = args[0].CurrentBool;
			// Only the condition picks the output; the iterators of both branches are still
			// advanced every step.
			if (cond)
				ins.Add(args[1].CurrentDouble);
			else
				ins.Add(args[2].CurrentDouble);
		}
	}

	/// <summary>
	/// Outputs 1 on a sample whose value differs from the last value seen, otherwise 0. Because NaN
	/// == NaN is false, a NaN input gives 1 on every sample.
	/// </summary>
	class OneShotFunction : ExpressionFunction
	{
		public OneShotFunction(FunctionInfo info) : base(info)
		{ }

		private double prevValue;

		protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{
			arguments[0].GotoX(xBegin);

			// Seeded at xBegin, so the first sample gives 0 unless the value changes there.
			prevValue = arguments[0].CurrentDouble;

			base.OnInitialize(xBegin, inserter, arguments);
		}

		protected override void OnSample()
		{
			double dNew = args[0].CurrentDouble;
			if (dNew == prevValue)
			{
				ins.Add(0);
			}
			else
			{
				prevValue = dNew;
				ins.Add(1);
			}
		}
	}

	class OneShotTextFunction : ExpressionFunction
	{
		public OneShotTextFunction(FunctionInfo info) : base(info)
		{ }

		private string prevValue;

		protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{
			var arg0 = arguments[0] as ITextChannelDataIterator;
			arg0.GotoX(xBegin);

			prevValue = arg0.CurrentString;

			base.OnInitialize(xBegin, inserter, arguments);
		}

		protected override void OnSample()
		{
			var val = ((ITextChannelDataIterator)args[0]).CurrentString;
			// Strings are compared by content. A null current string equals a null previous one.
			if (val == prevValue)
			{
				ins.Add(0);
			}
			else
			{
				prevValue = val;
				ins.Add(1);
			}
		}
	}

	/// <summary>
	/// Latch driven by rising edges of set and reset. When both rise on the same sample, setDom
	/// decides: with true the result becomes true, with false it becomes false.
	/// </summary>
	class SetResetFunction : ExpressionFunction, IRetentiveFunction
	{
        public SetResetFunction(FunctionInfo info) : base(info)
		{ }

		private bool prevSet;
		private bool prevReset;
		private bool setDom;

		private bool result;

		/// <summary>
		/// Stores the latch as 1 or 0; any nonzero value assigned sets it.
		/// </summary>
		public double RetentiveValue { get { return result ? 1 : 0; } set { result = value != 0; } }

		protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{
			// Seeding the previous states from the values at xBegin means an input that is already
			// high at the start is not an edge. GetFirstVal throws if any of these values is NaN.
			prevSet = GetFirstVal(0, arguments, xBegin) != 0;
			prevReset = GetFirstVal(1, arguments, xBegin) != 0;
			setDom = true;
			// Without a third argument, set dominates.
			if (arguments.Length >= 3)
				setDom = GetFirstVal(2, arguments, xBegin) != 0;

			base.OnInitialize(xBegin, inserter, arguments);
		}

		protected override void OnSample()
		{
			bool set = args[0].CurrentBool;
			bool reset = args[1].CurrentBool;

			if (setDom)
			{
				if (set && !prevSet)
					result = true;
				else if (reset && !prevReset)
					result = false;
			}
			else
			{
				if (reset && !prevReset)
					result = false;
				else if (set && !prevSet)
					result = true;
			}

			ins.Add(result);

			prevSet = set;
			prevReset = reset;
		}

	}

	/// <summary>
	/// Output stays true from a rising input until the input is low and the counted time exceeds
	/// the required time. With xBase 1e6 and a second argument of 0.5, requiredTime is 5e6, so a
	/// one-sample pulse gives true for six samples (pulseTime 0 to 5e6) and false once pulseTime
	/// reaches 6e6.
	/// </summary>
	class ExtendPulseFunction : ExpressionFunction
	{
		public ExtendPulseFunction(FunctionInfo info) : base(info)
		{ }

		private long pulseTime;
		private long requiredTime;
		private bool prevInput;
		private bool bCounting;

		protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{
			pulseTime = 0;
			arguments[0].GotoX(xBegin);
			prevInput = arguments[0].CurrentBool;
			// An input that is already high at the start begins counting from 0, as if an edge had
			// just occurred.
			bCounting = prevInput;
			arguments[1].GotoX(xBegin);
			// The duration is read once, at initialization; later changes to the second argument
			// are ignored.
			requiredTime = (long)(arguments[1].CurrentDouble * 10000000.0);
			base.OnInitialize(xBegin, inserter, arguments);
		}

		protected override void OnSample()
		{
			// Time is added before the edge check, so on a new edge pulseTime is reset to 0 after
			// this addition.
			if (bCounting)
				pulseTime += ins.xBase;
			
			if (!prevInput && args[0].CurrentBool)
			{
				pulseTime = 0;
				bCounting = true;
			}

			prevInput = args[0].CurrentBool;

			if (!args[0].CurrentBool && pulseTime > requiredTime)
				bCounting = false;

			ins.Add(bCounting);
		}
	}

    /// <summary>
    /// On-delay: output becomes true only after the input has been true for more than ptSamples
    /// consecutive samples, and it drops as soon as the input goes false.
    /// </summary>
    class TonFunction : ExpressionFunction
    {
        public TonFunction(FunctionInfo info) : base(info)
        { }

        private uint nrSamplesOn;
        private uint ptSamples;

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            arguments[0].GotoX(xBegin);
            long requiredTime = (long)(GetFirstVal(1, arguments, xBegin) * 10000000.0);
            // A negative time is clamped to 0, and then the first true sample already outputs
            // true.
            if (requiredTime < 0)
                requiredTime = 0;
            // Ceiling division into a step count. With a time argument of 0.25 and xBase 1e6,
            // requiredTime is 2.5e6 and ptSamples is 3, so the first three true samples output
            // false and the fourth outputs true.
            ptSamples = (uint)((requiredTime + inserter.xBase - 1) / inserter.xBase);
        }

        protected override void OnSample()
        {
            //assume value is boolean!
            if (args[0].CurrentBool)
            {
                nrSamplesOn++;
                if (nrSamplesOn > ptSamples)
                {
                    // Clamping keeps the counter from growing without bound while the input stays
                    // on.
                    nrSamplesOn = ptSamples;
                    ins.Add(true);
                }
                else
                    ins.Add(false);
            }
            else
            {
                nrSamplesOn = 0;
                ins.Add(false);
            }
        }
    }

    /// <summary>
    /// Off-delay: output is true while the input is true, and stays true for ptSamples samples
    /// after it drops. It becomes false on the (ptSamples+1)th consecutive false sample.
    /// </summary>
    class TofFunction : ExpressionFunction
    {
        public TofFunction(FunctionInfo info) : base(info)
        { }

        private uint nrSamplesOff;
        private uint ptSamples;

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            arguments[0].GotoX(xBegin);
            long requiredTime = (long)(GetFirstVal(1, arguments, xBegin) * 10000000.0);
            if (requiredTime < 0)
                requiredTime = 0;
            ptSamples = (uint)((requiredTime + inserter.xBase - 1) / inserter.xBase);
            // If the input is already false at the start, the counter starts full, so the output
            // is false at once instead of delayed.
            if (!arguments[0].CurrentBool)
                nrSamplesOff = ptSamples;
        }

        protected override void OnSample()
        {
            //assume value is boolean!
            if (args[0].CurrentBool)
            {
                nrSamplesOff = 0;
                ins.Add(true);
            }
            else
            {
                nrSamplesOff++;
                if (nrSamplesOff > ptSamples)
                {
                    nrSamplesOff = ptSamples;
                    ins.Add(false);
                }
                else
                    ins.Add(true);
            }
        }
    }

    /// <summary>
    /// Pulse timer: a true input starts a pulse of ptSamples true samples that runs to the end even
    /// if the input drops early. With ptSamples 3 and a one-sample input, samples 0 to 2 are true
    /// and sample 3 is false. If the input is held on, the output goes false after 3 samples and
    /// stays false until release. With ptSamples 0 there is no pulse at all.
    /// </summary>
    class TpFunction : ExpressionFunction
    {
        public TpFunction(FunctionInfo info) : base(info)
        { }

        private uint nrSamplesOn;
        private uint ptSamples;

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            arguments[0].GotoX(xBegin);
            long requiredTime = (long)(GetFirstVal(1, arguments, xBegin) * 10000000.0);
            if (requiredTime < 0)
                requiredTime = 0;
            ptSamples = (uint)((requiredTime + inserter.xBase - 1) / inserter.xBase);
        }

        protected override void OnSample()
        {
            //assume value is boolean!
            if (args[0].CurrentBool)
            {
                nrSamplesOn++;
                if (nrSamplesOn <= ptSamples)
                    ins.Add(true);
                else
                {
                    nrSamplesOn = ptSamples;
                    ins.Add(false);
                }
            }
            else
            {
                // Continues a pulse that was started but has not finished. Once the count reaches
                // ptSamples, releasing the input resets it to 0, ready for the next trigger.
                if (nrSamplesOn > 0 && nrSamplesOn < ptSamples)
                {
                    nrSamplesOn++;
                    ins.Add(true);
                }
                else
                {
                    nrSamplesOn = 0;
                    ins.Add(false);
                }
            }
        }
    }

    class EdgeFunction : ExpressionFunction
	{
        /// <summary>
        /// Fires once when the input reaches the target level after having been seen at the
        /// opposite level. bArmed starts false, so the first sample never fires. For a rising edge,
        /// inputs F,T,T,F,T give F,T,F,F,T.
        /// </summary>
        public EdgeFunction(FunctionInfo info) : base(info) { bRising = info.type == FunctionType.RisingEdge; }

		private readonly bool bRising;
		private bool bArmed;

		protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{}

        protected override void OnSample()
		{
			//assume value is boolean!
			bool cond = args[0].CurrentBool;

			if (this.bArmed)
			{
				if (cond == this.bRising)
				{
					ins.Add(true);
					this.bArmed = false;
				}
				else
					ins.Add(false);
			}
			else
			{
				if (cond != this.bRising)
					this.bArmed = true;
				ins.Add(false);
			}
		}

	}

	/// <summary>
	/// Switches between 0 and 1 on each rising trigger. Any value above 0 goes to 0, anything else
	/// goes to 1, so a starting value of 0.3 becomes 0 on the first trigger.
	/// </summary>
	class ToggleFunction : ExpressionFunction, IRetentiveFunction
    {
		public ToggleFunction(FunctionInfo info) : base(info)
		{}

		private bool bPrevTrigger = false;
		private double toggleValue = double.NaN;

		protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{
			// Seeding from the start value means a trigger that is already high does not toggle.
			// The threshold here is 0.5 on the raw double.
			bPrevTrigger = GetFirstVal(0, arguments, xBegin) >= 0.5;
			//Only retain the first toggle value

			if (double.IsNaN(this.toggleValue))
			{
				if (arguments.Length >= 2)
					this.toggleValue = GetFirstVal(1, arguments, xBegin);
				else
					this.toggleValue = 0.0;
			}
		}

		protected override void OnSample()
		{	
			bool wtd = args[0].CurrentBool;

			if (wtd && !bPrevTrigger)
                this.toggleValue = this.toggleValue > 0 ? 0.0 : 1.0;

            bPrevTrigger = wtd;

			ins.Add(this.toggleValue);
		}

		public double RetentiveValue
		{
			get => this.toggleValue;
			set => this.toggleValue = value;
		}
	}

	class SwitchNNFunction : ExpressionFunction
    {
		public SwitchNNFunction(FunctionInfo info) : base(info)
		{}

		protected override void OnSample()
        {
            //first get key, then if not found the else arg will be retrieved!
			double key = args[0].CurrentDouble;

			// Arguments are laid out as key, case1, value1, case2, value2, …, else. The first case
			// that is exactly equal wins, and a NaN key never matches, so it falls to else.
			for (int i = 1; i < args.Length - 1; i += 2)
			{
				if (args[i].CurrentDouble == key)
				{	//retrieve the case value
					ins.Add(args[i + 1].CurrentDouble);
					return;
				}
			}
			//'else' value retrieval
			ins.Add(args[args.Length - 1].CurrentDouble);
		}
	}

	/// <summary>
	/// Same layout as the numeric switch, but the values are text iterators. A string is written
	/// only when the selected argument or its current string's x changes; otherwise null is added
	/// with x -1.
	/// </summary>
	class SwitchNTFunction : ExpressionFunction
    {
		public SwitchNTFunction(FunctionInfo info) : base(info)
		{}

		private int prevValueIndex;
		private long prevValueX;

		protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{
			base.OnInitialize(xBegin, inserter, arguments);
			// -1 matches no real index or x, so the first sample always writes a string.
			prevValueIndex = -1;
			prevValueX = -1;
        }

		protected override void OnSample()
		{
			int valueIndex = args.Length - 1;
			double key = args[0].CurrentDouble;

			for (int i = 1; i < args.Length - 1; i += 2)
			{
				if (args[i].CurrentDouble == key)
				{	 
					valueIndex = i + 1;
					break;
				}
			}

			ITextChannelDataIterator valueIter = (ITextChannelDataIterator)args[valueIndex];

			//Don't add value if no different from previous add
			if ((prevValueIndex != valueIndex) || (valueIter.CurrentStringX != prevValueX))
			{
				prevValueIndex = valueIndex;
				prevValueX = valueIter.CurrentStringX;
				ins.Add(valueIter.CurrentString, ins.NextX);
			}
			else
				ins.Add(null, -1);
		}
	}

	/// <summary>
	/// Switch with a text key and text cases that picks a numeric value. For speed, the string
	/// comparison is redone only when an x stamp of a text input changes. textIters holds argument
	/// 0 and then the case arguments 1, 3, 5, and so on.
	/// </summary>
	class SwitchTNFunction : ExpressionFunction
	{
		public SwitchTNFunction(FunctionInfo info) : base(info)
		{ }

		private long[] timestamps;
		private ITextChannelDataIterator[] textIters;

		private int caseIndex;

		protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{
			base.OnInitialize(xBegin, inserter, arguments);

			// Integer division: 6 arguments (key, c1, v1, c2, v2, else) give 3 tracked text
			// iterators, namely arguments 0, 1 and 3.
			timestamps = new long[arguments.Length / 2];
			textIters = new ITextChannelDataIterator[timestamps.Length];
			for (int i = 0; i < timestamps.Length; i++)
			{
				timestamps[i] = -1;
				int argIndex = Math.Max(0, i * 2 - 1);
                textIters[i] = arguments[argIndex] as ITextChannelDataIterator;
				if (textIters[i] == null)
					throw new ExpressionArgumentException(Info.type, argIndex);
			}

			// caseIndex equal to the length means no case matched, and this maps to the else
			// argument further down.
			caseIndex = textIters.Length;
		}


		protected override void OnSample()
		{
			bool bNewTimestamp = false;

			// If the key has not moved, only the matched case's stamp matters. With no match, any
			// case whose stamp changed forces a new comparison.
			if (timestamps[0] == textIters[0].CurrentStringX)
			{
				if (caseIndex < textIters.Length)
					bNewTimestamp = timestamps[caseIndex] != textIters[caseIndex].CurrentStringX;
				else
				{
					for (int i = 1; i < textIters.Length; i++)
						if (timestamps[i] != textIters[i].CurrentStringX)
						{
							bNewTimestamp = true;
							break;
						}
				}
			}
			else
				bNewTimestamp = true;

			if (bNewTimestamp)
			{
                caseIndex = textIters.Length;

                timestamps[0] = textIters[0].CurrentStringX;
				string key = textIters[0].CurrentString;
				for (int i = 1; i < textIters.Length; i++)
				{
					// Stamps are recorded only up to the first match. Later cases are checked
					// again only after the key or the matched case changes.
					timestamps[i] = textIters[i].CurrentStringX;
					if (key == textIters[i].CurrentString)
					{
						caseIndex = i;
						break;
					}
				}
			}

			// A match at case i selects argument 2i. With 6 arguments and no match, caseIndex 3
			// gives Min(5, 6) = 5, the else value.
			ins.Add(args[Math.Min(args.Length - 1, caseIndex * 2)].CurrentDouble);
		}
	}



	/// <summary>
	/// Text key, text cases and text values. The value iterator is re-chosen only when a text stamp
	/// changes, and a string is written only when the chosen value's x changes.
	/// </summary>
	class SwitchTTFunction : ExpressionFunction
	{
		public SwitchTTFunction(FunctionInfo info) : base(info)
		{ }

		private long[] timestamps;
		private ITextChannelDataIterator[] textIters;

		private int caseIndex;
		private long valueX;
		private ITextChannelDataIterator valueIter;

		protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{
			base.OnInitialize(xBegin, inserter, arguments);

			timestamps = new long[arguments.Length / 2];
			textIters = new ITextChannelDataIterator[timestamps.Length];
			for (int i = 0; i < timestamps.Length; i++)
			{
				timestamps[i] = -1;
				int argIndex = Math.Max(0, i * 2 - 1);
				textIters[i] = arguments[argIndex] as ITextChannelDataIterator;
				if (textIters[i] == null)
					throw new ExpressionArgumentException(Info.type, argIndex);
			}

			caseIndex = textIters.Length;
			valueX = - 1;
			valueIter = null;
		}


		protected override void OnSample()
		{
			bool bNewTimestamp = false;

			if (timestamps[0] == textIters[0].CurrentStringX)
			{
				if (caseIndex < textIters.Length)
					bNewTimestamp = timestamps[caseIndex] != textIters[caseIndex].CurrentStringX;
				else
				{
					for (int i = 1; i < textIters.Length; i++)
						if (timestamps[i] != textIters[i].CurrentStringX)
						{
							bNewTimestamp = true;
							break;
						}
				}
			}
			else
				bNewTimestamp = true;

			if (bNewTimestamp)
			{
				int newCaseIndex = textIters.Length;

				timestamps[0] = textIters[0].CurrentStringX;
				string key = textIters[0].CurrentString;
				for (int i = 1; i < textIters.Length; i++)
				{
					timestamps[i] = textIters[i].CurrentStringX;
					if (key == textIters[i].CurrentString)
					{
						newCaseIndex = i;
						break;
					}
				}

				if (caseIndex != newCaseIndex)
				{
					caseIndex = newCaseIndex;
					// Resetting valueX makes the newly chosen branch emit its current string, even
					// if its x equals the old branch's.
					valueX = -1;
				}

				valueIter = (ITextChannelDataIterator)args[Math.Min(args.Length - 1, caseIndex * 2)];
			}			
			
			if (valueIter.CurrentStringX != valueX)
			{
				valueX = valueIter.CurrentStringX;
				ins.Add(valueIter.CurrentString, ins.NextX);
			}
			else
				ins.Add(null, -1);
		}

	}


}//namespace
