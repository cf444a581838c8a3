/*
 * Wraps plugin functions that produce text results, splitting arguments into numeric and text
 * arrays as the text-argument wrapper does. The output differs: a null result from the plugin adds
 * nothing, and each non-null result is added together with its x. The output can therefore skip
 * steps instead of holding one value per step.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using qualelia.Expressions.Data;

namespace qualelia.Expressions.Plugin
{
	public class PluginExpressionTextResultFunction : PluginExpressionFunction
	{
		protected IPluginFunctionWithTextResult textFunction;
		protected int[] argIndexes;
		protected string[] textArgs;
		protected int[] textArgIndexes;

		internal PluginExpressionTextResultFunction(PluginFunctionInfo info, IPluginFunction function) : base(info, function)
		{
			// Null when the function lacks IPluginFunctionWithTextResult; Create picks this class
			// only for functions that have it.
			textFunction = function as IPluginFunctionWithTextResult;
		}

		protected override void InitializeArguments(long x, IChannelDataIterator[] arguments)
		{
			var numberArgs = new List<double>(arguments.Length);
			var numberArgIndexes = new List<int>(arguments.Length);

			var textArgs = new List<string>(arguments.Length);
			var textArgIndexes = new List<int>(arguments.Length);

			for (int i = 0; i < arguments.Length; i++)
			{
				IChannelDataIterator iter = arguments[i];
				iter.GotoX(x);

				// Split by native type as for text arguments; the saved positions let later steps
				// read the matching iterator.
				if (iter.NativeDataType.IsText() && iter is ITextChannelDataIterator textIter)
				{
					textArgs.Add(textIter.CurrentString);
					textArgIndexes.Add(i);
				}
				else
				{
				numberArgs.Add(iter.CurrentDouble);
				numberArgIndexes.Add(i);
			}
			}

			// args keeps only the numeric values, and argIndexes maps each one back to its
			// iterator.
			args = numberArgs.ToArray();
			argIndexes = numberArgIndexes.ToArray();

			this.textArgs = textArgs.ToArray();
			this.textArgIndexes = textArgIndexes.ToArray();
		}

		public override bool Evaluate(TimeRange timeRange, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{
			long x = timeRange.Begin;
			int delta = inserter.xBase;

			// Later calls reposition both numeric and text iterators to the new Begin, stopping
			// with false at the first end of buffer.
			if (this.bInitialized)
			{
				for (int i = 0; i < this.args.Length; i++)
				{
					var iter = arguments[argIndexes[i]];
					iter.GotoX(x);
					if (iter.IsEob())
						return false;
					this.args[i] = iter.CurrentDouble;
				}

				for (int i = 0; i < this.textArgs.Length; i++)
				{
					var iter = arguments[textArgIndexes[i]] as ITextChannelDataIterator;
					iter.GotoX(x);
					if (iter.IsEob())
						return false;
					this.textArgs[i] = iter.CurrentString;
					}
			}
			else
			{
				InitializeArguments(timeRange.Begin, arguments);
				textFunction.Initialize(timeRange.Begin, delta, this.args, this.textArgs);
				this.bInitialized = true;
			}

			while (x < timeRange.End)
			{
				// A null result means no value at this x; because each added value carries its own
				// x, a skipped step leaves no entry there.
				var newValue = textFunction.Calculate(x, this.args, this.textArgs);
				if (newValue != null)
				{
					inserter.Add(newValue, x);
				}

				// x advances by delta whether or not a value was added.
				x += delta;

				for (int i = 0; i < args.Length; i++)
				{
					var iter = arguments[argIndexes[i]];
					iter.NextX(x);
					if (iter.IsEob())
						return false;
					this.args[i] = iter.CurrentDouble;
				}

				for (int i = 0; i < this.textArgs.Length; i++)
				{
					var iter = arguments[textArgIndexes[i]] as ITextChannelDataIterator;
					iter.NextX(x);
					if (iter.IsEob())
						return false;
					this.textArgs[i] = iter.CurrentString;
				}
			}

			return true;
		}
	}

	public class PluginRetentiveExpressionTextResultFunction : PluginExpressionTextResultFunction, IRetentiveStateFunction
	{
		public PluginRetentiveExpressionTextResultFunction(PluginFunctionInfo info, IPluginFunction function) : base(info, function)
		{
			// Same retentive requirement as the other wrappers; any other function throws at
			// construction.
			if (!(function is IRetentiveFunction) && !(function is IRetentiveStateFunction))
			{
				throw new NotSupportedException("Function does not implement IRetentiveFunction or IRetentiveStateFunction");
			}
		}

		public string RetentiveState
		{
			get => RetentiveStateHelper.GetRetentiveState(function);
			set => RetentiveStateHelper.SetRetentiveState(function, value);
		}
	}
}
