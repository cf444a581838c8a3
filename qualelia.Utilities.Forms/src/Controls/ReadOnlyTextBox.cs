using System.Windows.Forms;

namespace qualelia.Utilities.Forms.Controls
{
	/// <summary>A text box that shows text for reading and copying; it starts read-only.</summary>
	public class ReadOnlyTextBox : TextBox
	{
		public ReadOnlyTextBox()
		{
			ReadOnly = true;
		}
	}
}
