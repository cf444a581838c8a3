/*
 * Per-sample arithmetic for the expression engine. The base Evaluate loop positions every argument
 * iterator at the same x and then calls OnSample once per step. Each OnSample here reads the
 * current doubles of its arguments and appends exactly one value to the inserter. The binary
 * operators give NaN when either operand is NaN, and Divide also gives NaN for a zero divisor.
 * Diff keeps the previous sample in a field between calls, so its output depends on the order of
 * samples and on the value seeded at initialization.
 */
using System;
using qualelia.Expressions.Data;
using qualelia.Utility;

namespace qualelia.Expressions.Functions
{

	class AddFunction : ExpressionFunction
	{
		public AddFunction(FunctionInfo info) : base(info)
		{	}

		protected override void OnSample()
		{
			double source0 = args[0].CurrentDouble;
			double source1 = args[1].CurrentDouble;

			if (Double.IsNaN(source0) || Double.IsNaN(source1))
				this.ins.Add(Double.NaN);
			else
				this.ins.Add(source0 + source1);
		}
	}


	class SubtractFunction : ExpressionFunction
	{
		public SubtractFunction(FunctionInfo info) : base(info)
		{	}

		protected override void OnSample()
		{
			double source0 = args[0].CurrentDouble;
			double source1 = args[1].CurrentDouble;

			if (Double.IsNaN(source0) || Double.IsNaN(source1))
				this.ins.Add(Double.NaN);
			else
				this.ins.Add(source0 - source1);
		}
	}


	class MultiplyFunction : ExpressionFunction
	{
		public MultiplyFunction(FunctionInfo info) : base(info)
		{	}

		protected override void OnSample()
		{
			double source0 = args[0].CurrentDouble;
			double source1 = args[1].CurrentDouble;

			if (Double.IsNaN(source0) || Double.IsNaN(source1))
				this.ins.Add(Double.NaN);
			else
				this.ins.Add(source0 * source1);
		}
	}


	class DivideFunction : ExpressionFunction
	{
		public DivideFunction(FunctionInfo info) : base(info)
		{	}

		protected override void OnSample()
		{
			double source0 = args[0].CurrentDouble;
			double source1 = args[1].CurrentDouble;

			if (Double.IsNaN(source0) || Double.IsNaN(source1))
				this.ins.Add(Double.NaN);
			else
			{
                // A zero divisor yields NaN instead of the IEEE result of ±Infinity, so 5 / 0
                // gives NaN here.
                if (source1 == 0)
                    this.ins.Add(Double.NaN);
                else
				    this.ins.Add(source0 / source1);
			}
		}
	}


	class ModFunction : ExpressionFunction
	{
		public ModFunction(FunctionInfo info) : base(info)
		{	}

		protected override void OnSample()
		{
			double source0 = args[0].CurrentDouble;
			double source1 = args[1].CurrentDouble;

			if (Double.IsNaN(source0) || Double.IsNaN(source1))
				this.ins.Add(Double.NaN);
			else
			{
                // No zero check is needed here: double % by zero already gives NaN. The sign
                // follows the dividend, so -7 % 3 gives -1.
                this.ins.Add(source0 % source1);
			}
		}
	}

	class PowFunction : ExpressionFunction
	{
		public PowFunction(FunctionInfo info) : base(info)
		{	}

		protected override void OnSample()
		{
			double source0 = args[0].CurrentDouble;
			double source1 = args[1].CurrentDouble;

			if (Double.IsNaN(source0) || Double.IsNaN(source1))
				this.ins.Add(Double.NaN);
			else
			{
                // Math.Pow returns NaN for a negative base with a fractional exponent, so Pow(-8,
                // 1.0 / 3) gives NaN.
                this.ins.Add(Math.Pow(source0, source1));
			}
		}
	}

	class AbsFunction : ExpressionFunction
	{
		public AbsFunction(FunctionInfo info) : base(info)
		{	}

		protected override void OnSample()
		{
			double source = this.args[0].CurrentDouble;
			
			// A NaN input is passed through unchanged.
			if (Double.IsNaN(source))
				this.ins.Add(source);
			else
				this.ins.Add(Math.Abs(source));

		}
	}

	class SqrtFunction : ExpressionFunction
	{
		public SqrtFunction(FunctionInfo info) : base(info)
		{	}

		protected override void OnSample()
		{
			double source = this.args[0].CurrentDouble;
			
			// Negative inputs go on to Math.Sqrt, which returns NaN for them.
			if (Double.IsNaN(source))
				this.ins.Add(source);
			else
				this.ins.Add(Math.Sqrt(source));
		}
	}
	
	class LogFunction : ExpressionFunction
	{
		public LogFunction(FunctionInfo info) : base(info)
		{	}

		protected override void OnSample()
		{
			double source = this.args[0].CurrentDouble;

			// Only zero is special-cased, giving NaN instead of -Infinity. Negative and NaN inputs
			// still reach Math.Log, which returns NaN for both.
			if (source == 0)
				this.ins.Add(Double.NaN);
			else
				this.ins.Add(Math.Log(source));
		}
	}

	class Log10Function : ExpressionFunction
	{
		public Log10Function(FunctionInfo info) : base(info)
		{	}

		protected override void OnSample()
		{
			double source = this.args[0].CurrentDouble;

			// Same handling as the natural log: zero gives NaN, and negative values get NaN from
			// Math.Log10.
			if (source == 0)
				this.ins.Add(Double.NaN);
			else
				this.ins.Add(Math.Log10(source));
		}
	}

	class ExpFunction : ExpressionFunction
	{
		public ExpFunction(FunctionInfo info) : base(info)
		{	}

		protected override void OnSample()
		{
			double source = this.args[0].CurrentDouble;
			
			// Math.Exp overflows to +Infinity for large inputs; for example, Exp(710) exceeds the
			// double range.
			if (Double.IsNaN(source))
				this.ins.Add(source);
			else
				this.ins.Add(Math.Exp(source));
		}
	}

	/// <summary>
	/// Gives the difference between consecutive samples scaled by 1e7 divided by the step. For
	/// example, with xBase 1e6 the factor is 10, so samples 3 then 5 produce (5 - 3) * 10 = 20.
	/// </summary>
	class DiffFunction : ExpressionFunction
	{
		public DiffFunction(FunctionInfo info) : base(info)
		{	}

		/// <summary>
		/// Last sample seen, already cleaned of NaN and Infinity; it carries over between Evaluate
		/// calls until Reset.
		/// </summary>
		private double prevValue;
		private double mul;


		protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{
            // xBase is an int but 1e7 is a double, so this is floating-point division with no
            // truncation.
            mul = 1e7 / inserter.xBase;

			// Seeds prevValue from the value at the start of the range. Evaluate also takes its
			// first sample at xBegin, so the first output after initialization is 0.
			arguments[0].GotoX(xBegin);

			prevValue = arguments[0].CurrentDouble;
			// NaN and Infinity count as 0 so the difference stays finite. A gap between two
			// readings of 4 therefore gives -4*mul and then +4*mul.
			if (prevValue.IsNaNOrInfinity())
				prevValue = 0.0;

			// Lets the base class rebase the snapshot end against the inserter's step.
			base.OnInitialize (xBegin, inserter, arguments);
		}
 
        protected override void OnSample()
		{
			double cur = args[0].CurrentDouble;
			if (cur.IsNaNOrInfinity())
				cur = 0.0;
			ins.Add((cur - prevValue) * mul);
			prevValue = cur;
		}
    }

}//namespace
