using System;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;
namespace qualelia.Utilities.Forms
{
	/// <summary>
	/// formatted number-up/down control with adjustable Notation.
	/// </summary>
	public class FormattedNumericUpDown : ExtendedNumericUpDown
	{
		/// <summary>
		///	Defines default NumberFormatInfo.
		/// </summary>
		private static readonly NumberFormatInfo nfi = Thread.CurrentThread.CurrentCulture.NumberFormat;
		/// <summary>
		/// Adjustable Notation
		/// </summary>
		private NotationType notation = NotationType.Best;
		/// <summary>
		/// Initializes a new instance of the FormattedNumericUpDown class.
		/// </summary>
		public FormattedNumericUpDown()
		{
		}
		/// <summary>
		/// Gets or sets adjustable Notation.
		/// </summary>
		public NotationType Notation
		{
			// Notation only changes how Value is shown; it never changes Value itself.
			get { return notation; }
			set
			{
				// The new notation is stored first, so the text rebuilt by UpdateEditText already
				// uses it.
				notation = value;
				UpdateEditText();
			}
		}
		private bool bTyping;
		/// <summary>
		/// Gets or sets the text associated with this control.
		/// </summary>
		/// <value>
		/// The text associated with this control. By default it is equal to System.Windows.Forms.Control.Text String. This override causes Value and Notation formating.
		/// </value>
		public override string Text
		{
			// Any text set on the control is replaced by the formatted current Value unless
			// Hexadecimal is on, so the string passed in is ignored in other modes.
			set
			{
				base.Text = Hexadecimal ? value : Format(Value, notation);
			}
			get
			{
				return base.Text;
			}
		}
		/// <summary>
		/// Converts the specified decimal value to its equivalent in Decimal Notation .
		/// </summary>
		/// <param name="value">a decimal value to be converted</param>
		/// <returns>a string</returns>
		public static string FormatToDecimalNotation(decimal value)
		{
			// The default ToString keeps the decimal's scale, so 1.500m gives "1.500"; the
			// trailing zeros are trimmed below to give "1.5".
			string result = value.ToString();
			// Zeros are trimmed only when a separator is present, so an integer such as 100 keeps
			// its zeros.
			if (result.Contains(nfi.NumberDecimalSeparator))
			{
				result = result.TrimEnd('0');
				// Dropping a lone separator turns "2." into "2".
				if (result.EndsWith(nfi.NumberDecimalSeparator))
					result = result.Remove(result.Length - 1);
			}
			return result;
		}
		/// <summary>
		/// Converts the specified decimal value to its equivalent in Scientific Notation .
		/// </summary>
		/// <param name="value">a decimal value to be converted</param>
		/// <returns>a string</returns>
		public static string FormatToScientificNotation(decimal value)
		{
			// "e27" asks for 27 fractional digits, so no significant digit of a decimal is lost
			// before the trailing zeros are trimmed.
			string s = value.ToString("e27");
			string mantissa = s.Substring(0, s.IndexOf('e'));
			mantissa = mantissa.TrimEnd('0');
			if (mantissa.EndsWith(nfi.NumberDecimalSeparator))
				mantissa = mantissa.Remove(mantissa.Length - 1);
			// The exponent comes as a sign and three digits, for example "+003".
			string exp = s.Substring(s.IndexOf('e') + 1);
			// Only one leading zero is removed, so "+003" becomes "+03" and 1500 is shown as
			// "1.5e+03".
			exp = exp[1] == '0' ? exp.Remove(1, 1) : exp;
			return mantissa + "e" + exp;
		}
		/// <summary>
		/// Converts the specified decimal value to its equivalent in a proper Notation .
		/// </summary>
		/// <param name="value">a decimal value to be converted</param>
		/// <returns>a string</returns>
		public static string FormatToBestNotation(decimal value)
		{
			// The thresholds are tested on the magnitude so negative values switch notation at the
			// same points as positive ones.
			decimal v = Math.Abs(value);	// also convert any -0 to +0
			// Zero always uses decimal notation; values below 0.00001 or from 1000000 upward use
			// scientific notation.
			if ((v < 0.00001m && v != 0m) || v >= 1000000m)
				return FormatToScientificNotation(value);
			else
				return FormatToDecimalNotation(value);
		}
		/// <summary>
		/// Converts the specified decimal value to its equivalent in proper Notation .
		/// </summary>
		/// <param name="value">a decimal value to be converted</param>
		/// <param name="notation">defines the type of notation to be converted to</param>
		/// <returns>a string</returns>
		public static string Format(decimal value, NotationType notation)
		{
			switch (notation)
			{
				case NotationType.Decimal: return FormatToDecimalNotation(value);
				case NotationType.Scientific: return FormatToScientificNotation(value);
				default: return FormatToBestNotation(value);
			}
		}
		/// <summary>
		/// Convert the string representation of a notation to its System.Decimal equivalent. A return value indicates whether the operation succeeded.
		/// </summary>
		/// <param name="s">a string containing the value to convert</param>
		/// <param name="newValue">can be any of the three types of Notation.</param>
		/// <returns>
		/// Returns true if value parameter was converted successfully.</returns>
		private static bool Parse(string s, out decimal newValue)
		{
			newValue = 0M;
			bool valid = true;
			try
			{
				// NumberStyles.Any accepts an exponent, thousands separators and currency symbols,
				// so typed scientific text can be parsed.
				newValue = decimal.Parse(s, NumberStyles.Any, nfi);
			}
			catch
			{
				valid = false;
			}
			return valid;
		}
		/// <summary>
		/// This method should be called after the user finished typing i.e when control loses focus or Enter key is pressed.
		/// </summary>
		private void TryParse()
		{
			decimal newValue;
			// Text that does not parse leaves Value unchanged; parsed text outside the range is
			// clamped to Minimum or Maximum instead of being rejected.
			if (Parse(Text, out newValue))
			{
				if (newValue < Minimum)
					Value = Minimum;
				else if (newValue > Maximum)
					Value = Maximum;
				else
					Value = newValue;
			}
		}
		/// <summary>
		/// Raises the ExtendedNumericUpDown.OnTextBoxKeyDown(object,KeyEventArgs) case Keys.Return.
		/// </summary>
		protected override void OnTextBoxKeyDown(object source, KeyEventArgs e)
		{
			// Enter commits typed text only when it is a user edit, so text set from code is not
			// parsed here.
			if (e.KeyCode == Keys.Return && UserEdit)
				TryParse();
			base.OnTextBoxKeyDown(source, e);
		}
		/// <summary>
		/// Raises the KeyPress event.
		/// </summary>
		/// <param name="source">The source of the event</param>
		/// <param name="e">A System.Windows.Forms.KeyPressEventArgs that contains the event data.</param>
		protected override void OnTextBoxKeyPress(object source, KeyPressEventArgs e)
		{
			switch (Notation)
			{
				case NotationType.Decimal:
					base.OnTextBoxKeyPress(source, e);
					break;
				default:
					// Outside decimal notation the base handler does not see 'e', so the key is
					// not passed to it; in decimal notation every key goes to the base handler.
					if (e.KeyChar != 'e')
						base.OnTextBoxKeyPress(source, e);
					break;
			}
		}
		/// <summary>
		/// Raises the System.Windows.Forms.Control.LostFocus event.
		/// </summary>
		/// <param name="e">a System.EventArgs that contains the event data.</param>
		protected override void OnLostFocus(EventArgs e)
		{
			// The typed text is parsed before the base focus handling, so Value is already updated
			// when it runs.
			TryParse();
			base.OnLostFocus(e);
		}
		/// <summary>
		/// Raises the System.Windows.Forms.Control.TextChanged event.
		/// </summary>
		/// <param name="e">an System.EventArgs that contains the event data.</param>
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			decimal val;
			// Only text that parses and lies within Minimum and Maximum is applied while typing;
			// other text stays in the box until Enter or focus loss.
			if (UserEdit && decimal.TryParse(Text, out val) && val >= Minimum && val <= Maximum)
			{
				// bTyping stops the Value setter from reformatting the text, which would move the
				// caret while the user is still typing.
				bTyping = true;
				Value = val;
				bTyping = false;
			}
		}
		/// <summary>
		/// Displays the current value of the spinner in the correct text format.
		/// </summary>
		protected override void UpdateEditText()
		{
			// Skipped while a typed value is being applied, so the user's own text stays as
			// entered.
			if (bTyping)
				return;
			base.UpdateEditText();
		}
		/// <summary>
		/// Raises the System.Windows.Forms.Control.Validated event.
		/// </summary>
		/// <param name="e">an System.EventArgs that contains the event data.</param>
		protected override void OnValidated(EventArgs e)
		{
			// After validation the text is rebuilt from Value, which removes partial or
			// out-of-range input.
			UpdateEditText();
			base.OnValidated(e);

		}
	}
}
