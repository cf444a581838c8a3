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
	}
}
