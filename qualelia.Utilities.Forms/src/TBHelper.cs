using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace qualelia.Utilities.Forms
{
	/// <summary>
	/// Provides various helper methods for text box (TextBox)
	/// </summary>
	public static class TBHelper
	{
		private const int EM_LINEINDEX = 0xBB;
		private const int EM_POSFROMCHAR = 0xD6;
		private const int EM_CHARFROMPOS = 0xD7;

		[DllImport("user32", EntryPoint = "SendMessage", CharSet=CharSet.Auto)]
		extern private static int SendMessageInt(System.IntPtr handle, int msg, int wParam, int lParam);

		/// <summary>
		/// Update text box text in control label
		/// </summary>
		/// <param name="tb">provide text of this text box</param>
		/// <param name="newText">text in control label</param>
		public static void Update(TextBox tb, string newText)
		{
			// Writing only on change avoids needless TextChanged events and redraws, and keeps the
			// caret and selection.
			if (tb.Text != newText)
				tb.Text = newText;
		}

		/// <summary>
		/// Update text box text in control label
		/// </summary>
		/// <param name="lb">provide text of this control</param>
		/// <param name="newText">text in TextBox</param>
		public static void Update(Label lb, string newText)
		{
			if (lb.Text != newText)
				lb.Text = newText;
		}
		/// <summary>
		/// Update text in control label and change color to on/off color
		/// </summary>
		/// <param name="lb">label</param>
		/// <param name="val">value</param>
		/// <param name="bitnr">bitnumer</param>
		/// <param name="onColor">on color</param>
		/// <param name="offColor">off color</param>
		public static void Update(Label lb, uint val, int bitnr, Color onColor, Color offColor)
		{
			// bitnr is masked to its low five bits by the shift, so 32 tests bit 0 again.
			uint bit = ((uint)1) << bitnr;
			string text = ((val & bit) > 0) ? "1" : "0";
			Color color = ((val & bit) > 0) ? onColor : offColor;
			if (lb.Text != text)
				lb.Text = text;
			if (lb.BackColor != color)
				lb.BackColor = color;
		}

		/// <summary>
		/// writes val.ToString() to text box if the value has changed
		/// </summary>
		/// <param name="tb">TextBox to write</param>
		/// <param name="val">value to write</param>
		public static void Update(TextBox tb, byte val)
		{
			Update(tb, val.ToString());
		}

		/// <summary>
		/// writes val.ToString() to text box if the value has changed
		/// </summary>
		/// <param name="tb">TextBox to write</param>
		/// <param name="val">value to write</param>
		public static void Update(TextBox tb, sbyte val)
		{
			Update(tb, val.ToString());
		}

		/// <summary>
		/// writes val.ToString() to text box if the value has changed
		/// </summary>
		/// <param name="tb">TextBox to write</param>
		/// <param name="val">value to write</param>
		public static void Update(TextBox tb, char val)
		{
			Update(tb, val.ToString());
		}

		/// <summary>
		/// writes val.ToString() to text box if the value has changed
		/// </summary>
		/// <param name="tb">TextBox to write</param>
		/// <param name="val">value to write</param>
		public static void Update(TextBox tb, short val)
		{
			Update(tb, val.ToString());
		}

		/// <summary>
		/// writes val.ToString() to text box if the value has changed
		/// </summary>
		/// <param name="tb">TextBox to write</param>
		/// <param name="val">value to write</param>
		public static void Update(TextBox tb, ushort val)
		{
			Update(tb, val.ToString());
		}

		/// <summary>
		/// writes val.ToString() to text box if the value has changed
		/// </summary>
		/// <param name="tb">TextBox to write</param>
		/// <param name="val">value to write</param>
		public static void Update(TextBox tb, int val)
		{
			Update(tb, val.ToString());
		}

		/// <summary>
		/// writes val.ToString() to text box if the value has changed
		/// </summary>
		/// <param name="tb">TextBox to write</param>
		/// <param name="val">value to write</param>
		public static void Update(TextBox tb, uint val)
		{
			Update(tb, val.ToString());
		}

		/// <summary>
		/// writes val.ToString() to text box if the value has changed
		/// </summary>
		/// <param name="tb">TextBox to write</param>
		/// <param name="val">value to write</param>
		public static void Update(TextBox tb, float val)
		{
			Update(tb, val.ToString());
		}

		/// <summary>
		/// writes val.ToString() to text box if the value has changed
		/// </summary>
		/// <param name="tb">TextBox to write</param>
		/// <param name="val">value to write</param>
		public static void Update(TextBox tb, ulong val)
		{
			Update(tb, val.ToString());
		}
		/// <summary>
		/// writes val.ToString() to text box if the value has changed
		/// </summary>
		/// <param name="tb">TextBox to write</param>
		/// <param name="val">value to write</param>
		public static void Update(TextBox tb, double val)
		{
			Update(tb, val.ToString());
		}

		/// <summary>
		/// converts newValue to a hexadecimal representation and writes it to text box if the value has changed
		/// </summary>
		/// <param name="tb">TextBox to write</param>
		/// <param name="newValue">value to write</param>
		/// <param name="digits">number of digits</param>
		public static void UpdateHex(TextBox tb, int newValue, int digits)
		{
			// digits is a minimum width: 255 with 2 digits gives "0xFF", and with 4 digits
			// "0x00FF". A negative value shows all eight hex digits.
			string text = "0x" + newValue.ToString("X" + digits.ToString());
			Update(tb, text);
		}

		/// <summary>
		/// converts newValue to a hexadecimal representation and writes it to text box if the value has changed
		/// </summary>
		/// <param name="tb">TextBox to write</param>
		/// <param name="newValue">value to write</param>
		public static void UpdateHex(TextBox tb, byte newValue)
		{
			string text = "0x" + newValue.ToString("X2");
			Update(tb, text);
		}
		/// <summary>
		/// converts newValue to a binary representation and writes it to text box if the value has changed
		/// </summary>
		/// <param name="tb">TextBox to write</param>
		/// <param name="newValue">value to write</param>
		public static void UpdateBinary(TextBox tb, short newValue)
		{
			// The cast to uint sign-extends, so a negative short gives a uint with its upper 16
			// bits set.
			string text = TextFormatting.FormatBinary((uint)newValue, 2);
			Update(tb, text);
		}

		public static void UpdateBytes(TextBox tb, ulong newValue)
		{
			string text = TextFormatting.FormatBytes(newValue, 0);
			Update(tb, text);
		}

		/// <summary>
		/// Update text in TextBox and change color to on/off color
		/// </summary>
		/// <param name="tb">TextBox</param>
		/// <param name="val">value</param>
		/// <param name="bitnr">bitnumer</param>
		/// <param name="onColor">on color</param>
		/// <param name="offColor">off color</param>
		public static void Update(TextBox tb, uint val, int bitnr, Color onColor, Color offColor)
		{
			// The shift is masked the same way as in the Label overload, and the text and colour
			// are written only when they change.
			uint bit = ((uint)1) << bitnr;
			string text = ((val & bit) > 0) ? "1" : "0";
			Color color = ((val & bit) > 0) ? onColor : offColor;
			if (tb.Text != text)
				tb.Text = text;
			if (tb.BackColor != color)
				tb.BackColor = color;
		}

		/// <summary>
		/// Change the TextBox's back color to specified color if it has changed.
		/// </summary>
		/// <param name="tb">TextBox</param>
		/// <param name="backColor">backColor</param>
		public static void UpdateBackColor(TextBox tb, Color backColor)
		{
			if (tb.BackColor == backColor)
				return;
			tb.BackColor = backColor;
		}

		/// <summary>
		/// Change the Label's back color to specified color if it has changed.
		/// </summary>
		/// <param name="label">Label</param>
		/// <param name="backColor">backColor</param>
		public static void UpdateBackColor(Label label, Color backColor)
		{
			if (label.BackColor == backColor)
				return;
			label.BackColor = backColor;
		}

		/// <summary>
		/// The SendMessage result packs the x coordinate in its low word and y in its high word,
		/// and Point(int) unpacks it the same way; reading Handle creates the window if it does not
		/// exist yet.
		/// </summary>
		public static Point PosFromChar(this TextBox txt, int charIndex)
		{
			return new Point(SendMessageInt(txt.Handle, EM_POSFROMCHAR, charIndex, 0));
		}

		public static int CharFromPos(TextBox txt, Point pt)
		{
			// The point is packed with x in the low word and y in the high word, and it is passed
			// as lParam.
			int wParam = (pt.X & 0xFFFF) + ((pt.Y & 0xFFFF) << 16);
			int res = SendMessageInt(txt.Handle, EM_CHARFROMPOS, 0, wParam);
			// Masking with 0xFFFF before shifting by 16 always gives 0, so line is always 0 here.
			int line = (res & 0xFFFF) >> 16;
			int index = res & 0xFFFF;
			// The index within the line is added to the start index of the line to give the index
			// in the whole text.
			int char_idx = SendMessageInt(txt.Handle, EM_LINEINDEX, line, 0) + index;
			return char_idx;
		}

	}
}
