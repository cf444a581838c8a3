namespace qualelia.Utility
{
	internal static class DoubleExtensions
	{
		public static bool IsNaNOrInfinity(this double d)
		{
			return DoubleEx.IsNaNOrInfinity(d);
		}
	}
}
