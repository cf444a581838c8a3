using System;
using System.Windows.Forms;

namespace qualelia.Utilities.Forms
{
	/// <summary>
	/// Provides various helper methods for the NumericUpDown control.
	/// </summary>
	public static class NumericUpDownHelper
	{
		/// <summary>
		/// Converts the System.Windows.Forms.NumericUpDown.Value string to its equivalent 32-bit signed integer.
		/// </summary>
		/// <param name="spinner">The spinner from which to get the value.</param>
		/// <returns>The Value converted to an integer.</returns>
		public static int GetIntValue(this NumericUpDown spinner)
		{
			// Convert.ToInt32 rounds half to even, so 2.5 gives 2 and 3.5 gives 4; values beyond
			// the int range throw OverflowException.
			return Convert.ToInt32(spinner.Value);
		}

		/// <summary>
		/// Sets the given new value to the System.Windows.Forms.NumericUpDown.Value, min. to Minimum and max. to Maximum
		/// </summary>
		/// <param name="spinner">The spinner for which to sets the value.</param>
		/// <param name="value">The new decimal value of the spinner i.e Value.</param>
		public static void SetIntValue(this NumericUpDown spinner, int value)
		{
			// The value is clamped into the range so the Value setter never throws for being out
			// of range; with Minimum 0 and Maximum 10, 15 becomes 10.
			spinner.Value = Math.Max(spinner.Minimum, Math.Min(spinner.Maximum, value));
		}

		/// <summary>
		/// Sets the given new value to the System.Windows.Forms.NumericUpDown.Value, min. to Minimum and max. to Maximum
		/// </summary>
		/// <param name="spinner">The spinner for which to sets the value.</param>
		/// <param name="value">The new double(System.Double) value of the spinner i.e Value.</param>
		public static void SetDoubleValue(this NumericUpDown spinner, double value)
		{
			// The cast to decimal throws for NaN, infinity or values outside the decimal range
			// before any clamping takes place.
			spinner.Value = Math.Max(spinner.Minimum, Math.Min(spinner.Maximum, (decimal)value));
		}

		/// <summary>
		/// Sets the given new value to the System.Windows.Forms.NumericUpDown.Value, min. to Minimum and max. to Maximum
		/// </summary>
		/// <param name="spinner">The spinner for which to sets the value.</param>
		/// <param name="value">The new float(System.Single) value of the spinner i.e Value.</param>
		public static void SetFloatValue(this NumericUpDown spinner, float value)
		{
			// The same cast rules apply to float, and the float's rounding error is carried into
			// the decimal.
			spinner.Value = Math.Max(spinner.Minimum, Math.Min(spinner.Maximum, (decimal)value));
		}

		/// <summary>
		/// Sets the given new value to the System.Windows.Forms.NumericUpDown.Value, min. to Minimum and max. to Maximum
		/// </summary>
		/// <param name="spinner">The spinner for which to sets the value.</param>
		/// <param name="value">The new decimal value of the spinner i.e Value.</param>
		public static void SetDecimalValue(this NumericUpDown spinner, decimal value)
		{
			// Minimum wins if Maximum is below Minimum, because Math.Max is applied last.
			spinner.Value = Math.Max(spinner.Minimum, Math.Min(spinner.Maximum, value));
		}
	}
}
