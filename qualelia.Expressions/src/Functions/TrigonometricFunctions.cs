/*
 * Trigonometric functions using the radian-based Math methods. NaN inputs are passed through
 * unchanged. Tangent and arctangent report an infinite result as NaN.
 */
using System;
using qualelia.Expressions.Data;

namespace qualelia.Expressions.Functions
{

	class SinFunction : ExpressionFunction
	{
		public SinFunction(FunctionInfo info) : base(info)
		{
		}

		protected override void OnSample()
		{
			double source = args[0].CurrentDouble;
			if (Double.IsNaN(source))
				this.ins.Add(source);
			else
				this.ins.Add(Math.Sin(source));
		}
	}

	class CosFunction : ExpressionFunction
	{
		public CosFunction(FunctionInfo info) : base(info)
		{
		}


		protected override void OnSample()
		{
			double source = args[0].CurrentDouble;
			if (Double.IsNaN(source))
				this.ins.Add(source);
			else
				this.ins.Add(Math.Cos(source));
		}
	}

	class TanFunction : ExpressionFunction
	{
		public TanFunction(FunctionInfo info) : base(info)
		{
		}


		protected override void OnSample()
		{
			double source = args[0].CurrentDouble;
			if (Double.IsNaN(source))
				this.ins.Add(source);
			else
			{
				double y = Math.Tan(source);
				// An infinite tangent is reported as NaN, so the output never contains Infinity.
				if (Double.IsInfinity(y))
					y = Double.NaN;
				this.ins.Add(y);
			}
		}
	}

	class ASinFunction : ExpressionFunction
	{
		public ASinFunction(FunctionInfo info) : base(info)
		{
		}


		protected override void OnSample()
		{
			double source = args[0].CurrentDouble;
			// Math.Asin returns NaN for inputs outside [-1, 1].
			if (Double.IsNaN(source))
				this.ins.Add(source);
			else
				this.ins.Add(Math.Asin(source));
		}
	}

	class ACosFunction : ExpressionFunction
	{
		public ACosFunction(FunctionInfo info) : base(info)
		{
		}


		protected override void OnSample()
		{
			double source = args[0].CurrentDouble;
			// As with arcsine, inputs outside [-1, 1] give NaN from Math.Acos.
			if (Double.IsNaN(source))
				this.ins.Add(source);
			else
				this.ins.Add(Math.Acos(source));
		}
	}

	class ATanFunction : ExpressionFunction
	{
		public ATanFunction(FunctionInfo info) : base(info)
		{
		}


		protected override void OnSample()
		{
			double source = args[0].CurrentDouble;
			if (Double.IsNaN(source))
				this.ins.Add(source);
			else
			{
				// Math.Atan returns values within ±π/2, including for infinite inputs.
				double y = Math.Atan(source);
				if (Double.IsInfinity(y))
					y = Double.NaN;
				this.ins.Add(y);
			}
		}
	}

}//namespace
