/*
 * Comparison operators. Each reads the current doubles of both arguments and appends a bool. Under
 * IEEE rules, any comparison involving NaN is false, except != which is true.
 */
using qualelia.Expressions.Data;

namespace qualelia.Expressions.Functions
{
	/// <summary>
	/// Because NaN != NaN is true, a NaN on either side always yields true.
	/// </summary>
	class NotEqualFunction : ExpressionFunction
	{
		public NotEqualFunction(FunctionInfo info) : base(info)
		{	}

		protected override void OnSample()
		{
			this.ins.Add(args[0].CurrentDouble != args[1].CurrentDouble);
		}
	}


	class EqualFunction : ExpressionFunction
	{
		public EqualFunction(FunctionInfo info) : base(info)
		{	}

		protected override void OnSample()
		{
			// Uses exact floating-point equality, so 0.1 + 0.2 compared with 0.3 gives false.
			this.ins.Add(args[0].CurrentDouble == args[1].CurrentDouble);
		}
	}


	class GreaterOrEqualFunction : ExpressionFunction
	{
		public GreaterOrEqualFunction(FunctionInfo info) : base(info)
		{	}

		protected override void OnSample()
		{
			// With NaN on either side this gives false, and so do the other ordering operators
			// below.
			this.ins.Add(args[0].CurrentDouble >= args[1].CurrentDouble);
		}
	}

	class LessOrEqualFunction : ExpressionFunction
	{
		public LessOrEqualFunction(FunctionInfo info) : base(info)
		{	}

		protected override void OnSample()
		{
			this.ins.Add(args[0].CurrentDouble <= args[1].CurrentDouble);
		}
	}

	class GreaterFunction : ExpressionFunction
	{
		public GreaterFunction(FunctionInfo info) : base(info)
		{	}

		protected override void OnSample()
		{
			this.ins.Add(args[0].CurrentDouble > args[1].CurrentDouble);
		}
	}


	class LessFunction : ExpressionFunction
	{
		public LessFunction(FunctionInfo info) : base(info)
		{	}

		protected override void OnSample()
		{
			this.ins.Add(args[0].CurrentDouble < args[1].CurrentDouble);
		}
	}


}//namespace
