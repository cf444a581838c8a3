/*
 * Adapts a plugin function to the expression engine's evaluation loop. Create picks a wrapper by
 * the function's interfaces (text result, text arguments, or plain numeric), each with a retentive
 * variant when the function keeps state. A wrapper walks a time range at the inserter's step,
 * feeding current argument values to the plugin and adding each result. The first Evaluate after
 * construction or Reset initializes the plugin; later calls only reposition the iterators.
 */
using System;
using System.Collections;
using qualelia.Data;
using qualelia.Expressions.Data;
using qualelia.Expressions.Functions;

namespace qualelia.Expressions.Plugin
{
	public class PluginExpressionFunction : IExpressionFunction
    {
		public static PluginExpressionFunction Create(PluginFunctionInfo info, IPluginFunction function)
		{
			// Text result is checked before text arguments, so a function with both interfaces
			// gets a text-result wrapper. A null function falls through to the plain numeric
			// wrapper.
			if (function is IPluginFunctionWithTextResult)
			{
				if (info.Flags.HasFlag(FunctionFlags.CHANGE_ONLY))
				{
					if (IsRetentive(function))
					{
						return new PluginRetentiveExpressionTextResultChangeOnlyFunction(info, function);
					}
					else
					{
						return new PluginExpressionTextResultChangeOnlyFunction(info, function);
					}
				}
				else
				{
					if (IsRetentive(function))
					{
						return new PluginRetentiveExpressionTextResultFunction(info, function);
					}
					else
					{
						return new PluginExpressionTextResultFunction(info, function);
					}
				}
			}
			else if (function is IPluginFunctionWithText)
			{
				if (IsRetentive(function))
				{
					return new PluginRetentiveExpressionTextFunction(info, function);
				}
				else
				{
					return new PluginExpressionTextFunction(info, function);
				}
			}
			else
			{
				if (IsRetentive(function))
				{
					return new PluginRetentiveExpressionFunction(info, function);
				}
				else
				{
					return new PluginExpressionFunction(info, function);
				}
			}
		}


		/// <summary>
		/// Either retentive interface qualifies; the retentive wrappers test the same condition and
		/// throw otherwise.
		/// </summary>
		private static bool IsRetentive(IPluginFunction f)
		{
			return f is IRetentiveFunction || f is IRetentiveStateFunction;
		}

		protected PluginFunctionInfo info;
        protected IPluginFunction function;
        /// <summary>
        /// False until the first Evaluate has filled args and called the plugin's Initialize; Reset
        /// clears it so the next Evaluate initializes again.
        /// </summary>
        protected bool bInitialized;
        /// <summary>
        /// Current numeric argument values in iterator order, refilled in place on each step and
        /// handed to the plugin.
        /// </summary>
        protected double[] args;

        protected PluginExpressionFunction(PluginFunctionInfo info, IPluginFunction function)
        {
            this.info = info;
            this.function = function;
            this.bInitialized = false;
        }

		/// <summary>
		/// Allocates one slot per iterator and reads each value at x; the text-aware subclasses
		/// override this to split numeric and text arguments.
		/// </summary>
		protected virtual void InitializeArguments(long x, IChannelDataIterator[] arguments)
		{
			args = new double[arguments.Length];
			for (int i = 0; i < arguments.Length; i++)
			{
				IChannelDataIterator iter = arguments[i];
				iter.GotoX(x);
				args[i] = iter.CurrentDouble;
			}
		}

		public string Name => info.Name;

        /// <summary>
        /// True only when the metadata allows it and a real plugin function is attached.
        /// </summary>
        public bool CanOptimize => info.CanOptimize && function != null;

        /// <summary>
        /// Produces results for x = Begin, Begin+delta and onward while x &lt; End, where delta is
        /// the inserter's xBase; for example, Begin 0, End 10 and delta 4 give results at 0, 4 and
        /// 8. Returns false as soon as an argument iterator reaches end of buffer, keeping the
        /// results already added.
        /// </summary>
        public virtual bool Evaluate(TimeRange timeRange, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            long x = timeRange.Begin;
            int delta = inserter.xBase;

            if (this.bInitialized)
            {
                for (int i = 0; i < this.args.Length; i++)
                {
                    // Later calls reposition each iterator to the new Begin; end of buffer here
                    // stops before any result is added.
                    arguments[i].GotoX(x);
                    if (arguments[i].IsEob())
                        return false;
                    this.args[i] = arguments[i].CurrentDouble;
                }
            }
            else
            {
				InitializeArguments(timeRange.Begin, arguments);
				function.Initialize(timeRange.Begin, delta, this.args);
                this.bInitialized = true;
            }
            while (x < timeRange.End)
            {
                // Each result is computed before the iterators advance, so an end of buffer hit by
                // NextX comes after the previous step's value was already added.
                inserter.Add(this.function.Calculate(x, this.args));
                x += delta;
                for (int i = 0; i < arguments.Length; i++)
                {
                    arguments[i].NextX(x);
					if (arguments[i].IsEob())
					{
						return false;
					}
                    this.args[i] = arguments[i].CurrentDouble;
                }
            }
            return true;
        }

        public virtual void Reset()
        {
            this.bInitialized = false;
        }

        /// <summary>
        /// Takes the smallest step among the argument items, so the result follows the finest
        /// argument. With no arguments it returns Int32.MaxValue.
        /// </summary>
        public virtual int GetXBase(ArrayList arguments)
        {
            int retVal = Int32.MaxValue;
            foreach (IExpressionItem item in arguments)
            {
				retVal = Math.Min(item.xBase, retVal);
            }
            return retVal;
        }

        public ResultTypeEnum GetResultType(ArrayList arguments)
        {
            return GetResultType(info, arguments);
        }

        internal static ResultTypeEnum GetResultType(PluginFunctionInfo info, ArrayList arguments)
        {
	        if (info.ResultType == ResultTypeEnum.TEXT_ARGUMENT1 || info.ResultType == ResultTypeEnum.TEXT_ARGUMENT2 || info.ResultType == ResultTypeEnum.TEXT_ARGUMENT3)
	        {
		        // The offset from TEXT_ARGUMENT1 selects which argument's type the result copies;
		        // TEXT_ARGUMENT1 itself gives index 0. A missing argument, or one that is neither
		        // digital nor text, yields ANALOG.
		        int argumentIndex = (int) info.ResultType - (int) ResultTypeEnum.TEXT_ARGUMENT1;
		        if (arguments.Count > argumentIndex)
		        {
			        var argument = (IExpressionItem) arguments[argumentIndex];
			        if (argument.Digital)
			        {
				        return ResultTypeEnum.DIGITAL;
			        }
			        else if (argument.IsText)
			        {
				        return ResultTypeEnum.TEXT;
			        }
		        }

		        return ResultTypeEnum.ANALOG;
	        }
	        else if (info.ResultType == ResultTypeEnum.TEXT_ARGUMENT_NUMBERED
	                 || info.ResultType == ResultTypeEnum.TEXT_ARGUMENT_NUMBERED_IF || info.ResultType == ResultTypeEnum.TEXT_ARGUMENT_NUMBERED_ELIF)
	        {
		        // The plain numbered form uses arguments 0 and 1. IF uses 0 and 2, and ELIF uses 1
		        // and 2. Both of those need more than two arguments, otherwise the result is
		        // ANALOG.
		        if (info.ResultType == ResultTypeEnum.TEXT_ARGUMENT_NUMBERED || arguments.Count > 2)
		        {
			        var argument1 = (IExpressionItem) (info.ResultType == ResultTypeEnum.TEXT_ARGUMENT_NUMBERED_ELIF ? arguments[1] : arguments[0]);
			        var argument2 = (IExpressionItem) (info.ResultType == ResultTypeEnum.TEXT_ARGUMENT_NUMBERED ? arguments[1] : arguments[2]);

			        // Text beats analog, which beats digital: the result is digital only when both
			        // chosen arguments are digital and neither is text.
			        if (argument1.IsText || argument2.IsText)
			        {
				        return ResultTypeEnum.TEXT;
			        }
			        else if (!argument1.Digital || !argument2.Digital)
			        {
				        return ResultTypeEnum.ANALOG;
			        }
			        else
			        {
				        return ResultTypeEnum.DIGITAL;
			        }
		        }
		        else
		        {
			        return ResultTypeEnum.ANALOG;
		        }
	        }
	        else
	        {
		        return info.ResultType;
	        }
        }
	}

	public class PluginRetentiveExpressionFunction : PluginExpressionFunction, IRetentiveStateFunction
	{
		public PluginRetentiveExpressionFunction(PluginFunctionInfo info, IPluginFunction function) : base(info, function)
		{
			// Create chooses this class only for retentive functions; direct construction with any
			// other function throws.
			if (!(function is IRetentiveFunction) && !(function is IRetentiveStateFunction))
			{
				throw new NotSupportedException("Function does not implement IRetentiveFunction or IRetentiveStateFunction");
			}
		}

		public string RetentiveState
		{
			// The state is read from and written to the wrapped plugin function through the
			// helper.
			get => RetentiveStateHelper.GetRetentiveState(function);
			set => RetentiveStateHelper.SetRetentiveState(function, value);
		}
	}
}
