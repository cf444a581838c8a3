/*
 * Declares enums for arrow glyph direction and vertical or horizontal orientation.
 */
using System.Windows.Forms;

namespace qualelia.Utility.Controls
{
	public enum ArrowGlyph
	{
		Up,
		Down,
		Left,
		Right,
	};

	public enum Direction
	{
		Vertical,
		Horizontal,
	};
}
