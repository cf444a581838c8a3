namespace qualelia.Expressions.Script
{
	/// <summary>
	/// Binding strength of the parser's items, as the function table gives it: a higher value binds
	/// tighter. Functions are written name(arguments); the rest are infix operators.
	/// </summary>
	public static class Parser
	{
		public enum Precedence
		{
			UnaryMinus = 0,
			Or = 1,
			Xor = 2,
			And = 3,
			Equality = 4,
			Comparison = 5,
			Additive = 6,
			Multiplicative = 7,
			Function = 8
		}
	}
}
