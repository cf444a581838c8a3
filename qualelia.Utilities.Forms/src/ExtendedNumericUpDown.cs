using System.Windows.Forms;

namespace qualelia.Utilities.Forms
{
	/// <summary>
	/// Base of the formatted and immediate spinners: a NumericUpDown that can be set from code
	/// without range errors.
	/// </summary>
	public class ExtendedNumericUpDown : NumericUpDown
	{
		/// <summary>
		/// Sets Value, clamped to Minimum..Maximum (Value itself throws outside the range).
		/// </summary>
		public void SetValue(decimal value)
		{
			if (value < Minimum)
				value = Minimum;
			else if (value > Maximum)
				value = Maximum;
			Value = value;
		}

		/// <summary>
		/// Sets Value from a double, clamped the same way; NaN leaves Value as it is.
		/// </summary>
		public void SetValue(double value)
		{
			if (double.IsNaN(value))
				return;
			SetValue(value >= (double)Maximum ? Maximum : value <= (double)Minimum ? Minimum : (decimal)value);
		}

		/// <summary>
		/// Sets Value from an int (without it, an int argument fits both overloads above).
		/// </summary>
		public void SetValue(int value)
		{
			SetValue((decimal)value);
		}
	}
}
