/*
 * Wraps plugin functions that take text as well as numeric arguments. At first evaluation the
 * iterators are split by native data type into a numeric array and a text array, each recording
 * the original argument positions. Both arrays go to the plugin's Initialize and Calculate. Later
 * calls and each step reach the iterators again through those saved positions, so each array keeps
 * the original argument order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using qualelia.Expressions.Data;

namespace qualelia.Expressions.Plugin
{
	public class PluginExpressionTextFunction : PluginExpressionFunction
	{
		protected IPluginFunctionWithText textFunction;
		protected int[] argIndexes;
		protected string[] textArgs;
		protected int[] textArgIndexes;

		internal PluginExpressionTextFunction(PluginFunctionInfo info, IPluginFunction function) : base(info, function)
		{
			// Null when the function lacks IPluginFunctionWithText; Create picks this class only
			// for functions that have it.
			textFunction = function as IPluginFunctionWithText;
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

				// An argument counts as text only if its native type is text and the iterator also
				// offers string access; otherwise its double value is used. For example, iterators
				// (number, text, number) give argIndexes [0, 2] and textArgIndexes [1].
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

			// Here the base args field holds only the numeric values, so its length can be smaller
			// than the argument count.
			args = numberArgs.ToArray();
			argIndexes = numberArgIndexes.ToArray();

			this.textArgs = textArgs.ToArray();
			this.textArgIndexes = textArgIndexes.ToArray();
		}

		public override bool Evaluate(TimeRange timeRange, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{
			long x = timeRange.Begin;
			int delta = inserter.xBase;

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
					// These positions were recorded only for iterators that passed the
					// text-iterator check, so the cast returns the same iterator.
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

			// Steps as the numeric version does, but the numeric iterators advance first and then
			// the text iterators; the first end of buffer stops evaluation with false.
			while (x < timeRange.End)
			{
				inserter.Add(textFunction.Calculate(x, this.args, this.textArgs));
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

	public class PluginRetentiveExpressionTextFunction : PluginExpressionTextFunction, IRetentiveStateFunction
	{
		public PluginRetentiveExpressionTextFunction(PluginFunctionInfo info, IPluginFunction function) : base(info, function)
		{
			// Same retentive requirement as the numeric wrapper; any other function throws at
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
