using System;

namespace qualelia.Utility
{
	/// <summary>
	/// Additions to Single-type handling.
	/// </summary>
	public struct SingleEx
	{
        /// <summary>
        /// Determines whether the specified single-precision floating-point number is NaN or infinity.
        /// </summary>
        /// <param name="f">The float to test.</param>
        /// <returns>True if f is NaN or infinity, otherwise false.</returns>
        public static unsafe bool IsNaNOrInfinity(float f)
        {
            // With the sign bit cleared, only infinity or NaN reach 0x7f800000; 1.0f is
            // 0x3f800000, so it gives false.
            return (*(int*)&f & int.MaxValue) >= 0x7f800000;
        }
    }
}
