/*
 * Declares a two-value visual style choice: IDE or Plain.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace qualelia.Utility.Controls
{
	public enum VisualStyle
	{
		IDE,
		Plain
	}
}
