/*
 * Holds the data for one legend row: axis and curve colour indices, item index, arrow, node, text,
 * active state and icon display.
 */
using System.Windows.Forms;

namespace qualelia.View.Orbit
{
	//--------------------------------------------------------------------------------
	//--------------------------------------------------------------------------------
	//
	//	LegendEntry
	//

	internal class LegendEntry
	{
		public int	iColorAxis;
		public int	iColorCurve;
		public int	itemIndex;
		public LegendArrow arrow;
		public LegendNode node;
		public string text;
		public bool active;
        public bool showIcon;
    }
}
