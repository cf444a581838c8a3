/*
 * Base class for functions evaluated sample by sample. Evaluate runs OnInitialize once, on the
 * first call after construction or Reset. It then walks from the range start to its end in steps
 * of the inserter's xBase, moves all argument iterators together, and calls OnSample at each x.
 * Subclasses keep their state in fields across Evaluate calls and write results through ins. The
 * class also works out the step from its arguments, the result type, a snapshot end rebased to the
 * step, and a textual form of the expression.
 */
using System;
using System.Collections;
using qualelia.Expressions.Data;
using qualelia.Expressions.Plugin;
using qualelia.Expressions.Script;
using qualelia.Utility;

namespace qualelia.Expressions.Functions
{
	public class ExpressionFunction : IExpressionFunction, IIndicatorExpression
	{
		public static int StabilityResetBoundary = 10;

		protected FunctionInfo info;
		protected ArrayList arguments;
		protected IChannelDataIterator[] args;
		protected IChannelDataInserter ins;

		protected bool bInitialized;
		protected long snapshotEnd;
		/// <summary>
		/// Value passed to SetSnapshotEnd; -1 means none has been set. snapshotEnd holds the copy
		/// rebased by OnInitialize.
		/// </summary>
		private long snapshotEndRaw = -1;

		public ExpressionFunction(FunctionInfo info)
		{
			this.info = info;
			bInitialized = false;
			snapshotEnd = -1;
		}

		protected virtual void OnSample()
		{
		}

		protected virtual void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{
			// Subtracts one step from the raw end; for example, SetSnapshotEnd(1000) with xBase 10
			// gives snapshotEnd 990.
			if (snapshotEndRaw != -1)
			{
				snapshotEnd = snapshotEndRaw - inserter.xBase;
			}
		}

		protected FunctionInfo Info => info;

		public string Name => info.Name;

		public bool CanOptimize => info.CanOptimize;
		
		public virtual bool Evaluate(TimeRange timeRange, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{
			if (!bInitialized)
			{
				// OnInitialize runs before args and ins are assigned below, so overrides must use
				// its parameters, not those fields.
				OnInitialize(timeRange.Begin, inserter, arguments);
				bInitialized = true;
			}

			// Reassigned on every call, so OnSample always uses the iterators and inserter of the
			// current Evaluate.
			args = arguments;
			ins = inserter;
			
			//all iterators first at same start position
			long x = timeRange.Begin;
			int step = inserter.xBase;
			for (int i = 0; i < args.Length; i++)
			{
				args[i].GotoX(x);
				// If any argument is already at end of buffer, the call returns false before
				// producing any sample.
				if (args[i].IsEob()) return false;
			}

			// Samples are taken at Begin, Begin+step, and so on while below End. Begin 0, End 30,
			// step 10 gives samples at 0, 10 and 20.
			while (x < timeRange.End)
			{
				OnSample();

				//update x
				x += step;

				//increase all the positions
				for (int i = 0; i < args.Length; i++)
				{
					args[i].NextX(x);
					// Samples already added stay in the inserter when this returns false part-way
					// through the range.
					if (args[i].IsEob()) return false;
				}
			}

			return true;
		}

		public virtual void Reset()
		{
			bInitialized = false;
		}

		
		public virtual int GetXBase(System.Collections.ArrayList arguments)
		{
			// Takes the smallest step among the arguments, so steps 10 and 100 give 10. With no
			// arguments the result is Int32.MaxValue.
			int xb = Int32.MaxValue;
			foreach (IExpressionItem arg in arguments)
			{
				xb = Math.Min(arg.xBase, xb);
			}

			return xb;
		}

		public ResultTypeEnum GetResultType(ArrayList arguments)
		{
			// The cast throws InvalidCastException if info is not a PluginFunctionInfo.
			return PluginExpressionFunction.GetResultType((PluginFunctionInfo)info, arguments);
		}

		public void SetSnapshotEnd(long xEnd)
		{
			snapshotEnd = xEnd;
			snapshotEndRaw = xEnd;
		}

		protected double GetFirstVal(int argIndex, IChannelDataIterator[] arguments, long xBegin, bool bAllowNaN = false)
		{
			arguments[argIndex].GotoX(xBegin);
			double val = arguments[argIndex].CurrentDouble;
			// Unless NaN is allowed, a NaN first value raises an argument error naming the
			// argument index.
			if (!bAllowNaN)
			{
				if (Double.IsNaN(val))
					throw new ExpressionArgumentException(Info.type, argIndex, Localizer.GetString("ValueCannotBeNaN"));
			}
			return val;
		}

		public string GetFullExpression(System.Collections.ArrayList items, IFullExpressionHelper helper)
		{
			string name = info.Name;
			string res = string.Empty;
			// Function-style items render as name(a, b). Items that are not IExpressionItem are
			// skipped, and any argument that renders empty makes the whole result empty.
			if (info.Precedence == (int)Parser.Precedence.Function)
			{
				res = name + "(";
				for (int i = 0; i < items.Count; i++)
				{
					if (items[i] is IExpressionItem arg)
					{
						if (i != 0)
							res += ", ";
						string sArg = arg.GetFullExpression(helper);
						if (string.IsNullOrEmpty(sArg))
							return string.Empty;
						res += sArg;
					}
						
				}
				res += ")";
				return res;
			}

			// binary operator
			if (items.Count == 2)
			{
				if (items[0] is IExpressionItem left && items[1] is IExpressionItem right)
				{
					var sLeft = left.GetFullExpression(helper);
					var sRight = right.GetFullExpression(helper);
					if (string.IsNullOrEmpty(sLeft) || string.IsNullOrEmpty(sRight))
						return string.Empty;

					// Operands other than channel references or constants are put in brackets, so
					// a channel a with a product b * c becomes a + (b * c) for operator name +.
					if (!(left is ExpressionChannelRef) && !(left is ExpressionConstant))
					{
						sLeft = "(" + sLeft + ")";
					}

					if (!(right is ExpressionChannelRef) && !(right is ExpressionConstant))
					{
						sRight = "(" + sRight + ")";
					}

					if (!string.IsNullOrEmpty(sLeft) && !string.IsNullOrEmpty(sRight))
					{
						res = sLeft + " " + info.Name + " " + sRight;
					}
				}
			}

			// Returns an empty string for non-function items whose count is not 2.
			return res;
		}
	}

	class UnaryMinFunction : ExpressionFunction
	{
		public UnaryMinFunction(FunctionInfo info) : base(info)
		{
		}

		/// <summary>
		/// Negation is applied directly; a NaN input gives NaN.
		/// </summary>
		protected override void OnSample()
		{
			ins.Add(-this.args[0].CurrentDouble);
		}
	}

}//namespace
