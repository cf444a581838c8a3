namespace qualelia.Utility
{
	/// <summary>
	/// Additions to double-type handling.
	/// </summary>
	public struct DoubleEx
	{
		/// <summary>
        /// Determines whether the specified double-precision floating-point number is NaN or infinity.
		/// </summary>
		/// <param name="d">The double to test.</param>
        /// <returns>True if d is NaN or infinity, otherwise false.</returns>
        public static unsafe bool IsNaNOrInfinity(double d)
        {
            // Clearing the sign bit leaves an all-ones exponent only for infinity or NaN; 1.0 is
            // 0x3ff0000000000000, so it gives false.
            return (*(long*)&d & long.MaxValue) >= 0x7ff0000000000000;
        }
	}
}
