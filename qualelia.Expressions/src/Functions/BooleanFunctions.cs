using qualelia.Expressions.Data;

namespace qualelia.Expressions.Functions
{
	class AndFunction : ExpressionFunction
	{
		public AndFunction(FunctionInfo info) : base(info)
		{		}

		protected override void OnSample()
        {
			// Logic functions read channel values as booleans through CurrentBool, whatever the
			// channel's numeric value.
			this.ins.Add(args[0].CurrentBool && args[1].CurrentBool);
		}
	}

	class OrFunction : ExpressionFunction
	{
		public OrFunction(FunctionInfo info) : base(info)
		{		}


		protected override void OnSample()
		{
			this.ins.Add(args[0].CurrentBool || args[1].CurrentBool);
		}
	}

	class XorFunction : ExpressionFunction
	{
		public XorFunction(FunctionInfo info) : base(info)
		{		}


		protected override void OnSample()
		{
			// Exclusive or is expressed as inequality of the two boolean values.
			this.ins.Add(args[0].CurrentBool != args[1].CurrentBool);
		}
	}


	class BwAnd : ExpressionFunction
	{
		public BwAnd(FunctionInfo info) : base(info)
		{
		}

		/// <summary>
		/// Operands are truncated toward zero to 32-bit integers, so 5.9 &amp; 3 gives 5 &amp; 3 =
		/// 1.
		/// </summary>
		protected override void OnSample()
        {
			//convert to int explicitly and then to convert to double!
			this.ins.Add((double)((int)args[0].CurrentDouble & (int)args[1].CurrentDouble));
		}
	}

	class BwOr : ExpressionFunction
	{
		public BwOr(FunctionInfo info) : base(info)
		{
		}


		protected override void OnSample()
		{
			//convert to int explicitly and then to convert to double!
			this.ins.Add((double)((int)args[0].CurrentDouble | (int)args[1].CurrentDouble));
		}
	}

	class BwXor : ExpressionFunction
	{
		public BwXor(FunctionInfo info) : base(info)
		{
		}


		protected override void OnSample()
		{
			//convert to int explicitly and then to convert to double!
			this.ins.Add((double)((int)args[0].CurrentDouble ^ (int)args[1].CurrentDouble));
		}
	}

	class BwNot : ExpressionFunction
	{
		public BwNot(FunctionInfo info) : base(info)
		{
		}

		/// <summary>
		/// Negative results follow two's complement: ~5 gives -6.
		/// </summary>
		protected override void OnSample()
		{
			//convert to int explicitly and then to convert to double!
			this.ins.Add((double)~(int)args[0].CurrentDouble);
		}
	}



}//namespace
