using System;
using System.Windows.Forms;

namespace qualelia.Utilities.Forms
{
	/// <summary>
	///     Extended NumericUpDown control with immediate Update in OnTextChanged routine.
	/// </summary>
	public class ImmediateNumericUpDown : ExtendedNumericUpDown
	{
		/// <summary>
		/// Set while a typed value is applied, so UpdateEditText leaves the user's text untouched.
		/// </summary>
		private bool bTyping;


		/// <summary>
		/// Initializes a new instance of the ImmediateNumericUpDown class.
		/// </summary>
		public ImmediateNumericUpDown()
		{ }

		/// <summary>
		/// Raises the System.Windows.Forms.Control.TextChanged event.
		/// </summary>
		/// <param name="e">an System.EventArgs that contains the event data.</param>
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			decimal val;
			// Only text that parses and lies within range updates Value right away; other text
			// changes nothing until validation.
			if (UserEdit && decimal.TryParse(Text, out val) && val >= Minimum && val <= Maximum)
			{
				bTyping = true;
				// The Value assignment runs with bTyping set, so the caret and the user's text
				// stay as typed.
				Value = val;
				bTyping = false;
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
			// The text is rebuilt from Value on validation, which drops any text that was never
			// applied.
			UpdateEditText();
			base.OnValidated(e);
		}
	}
}
