using System;
using System.Windows.Forms;

namespace qualelia.Utilities.Forms
{
	/// <summary>
	/// a Numeric Control that can either display no value or a number
	/// </summary>
	public class NullableNumericUpDown: NumericUpDown
	{
		bool bTyping = false;
		/// <summary>
		/// The current value is held here; null means the box is empty and base.Value is left
		/// unchanged.
		/// </summary>
		double? _value = null;
		/// <summary>
		/// Gets or sets the value assigned to the System.Windows.Forms.UpDownBase text box.
		/// </summary>
		/// Returns the double value of the NumericUpDown control, or null if not present.
		public new double? Value
		{
			get    {    return _value;    }
			set    
			{
				_value = value;
				if (value.HasValue)
				{
					// The cast to decimal throws OverflowException for NaN, infinity or values
					// outside the decimal range.
					base.Value = (decimal)value.Value;
					if (!bTyping)
						Text = Value.ToString(); 
				}
				else
					Text = "";
			}
		}

		/// <summary>
		/// event used when Value is changed.
		/// </summary>
		/// <param name="e">an System.EventArgs that contains the event data.</param>
		protected override void OnValueChanged(EventArgs e)
		{
			// Every change of base.Value, including spin buttons, makes the stored value non-null
			// again.
			_value = (double)base.Value;
			base.OnValueChanged (e);
		}

		/// <summary>
		/// Event used when Text is changed i.e. when a user edits
		/// </summary>
		/// <param name="e">an System.EventArgs that contains the event data.</param>
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged (e);
			if (!UserEdit)
				return;
			string s = Text;
			// Clearing the text is how a user sets the value to null.
			if (string.IsNullOrEmpty(s))
			{
				bTyping = true;
				Value = null;
				bTyping = false;
			}
			else
			{
				double val;
				// Text outside Minimum and Maximum is ignored.
				if (double.TryParse(s, out val) && val >= (double)Minimum && val <= (double)Maximum)
				{
					// bTyping keeps the Value setter from rewriting the text under the user's
					// caret.
					bTyping = true;
					Value = val;
					bTyping = false;
				}
			}
		}

		/// <summary>
		/// Displays the current value of the spinner in the correct text format.
		/// </summary>
		protected override void UpdateEditText()
		{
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
			if (_value.HasValue)
				UpdateEditText();
			base.OnValidated(e);
		}
	}
}
