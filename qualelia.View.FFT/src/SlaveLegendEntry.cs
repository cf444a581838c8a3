/*
 * Holds one legend row: color axis and curve indexes, arrow and node markers, text, and an error
 * index defaulting to -1.
 */
using System.Windows.Forms;
using qualelia.Utility;
using DevExpress.Data;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    public class SlaveLegendEntry
	{
		public int iColorAxis = 0;
		public int iColorCurve = 0;
		public LegendArrow arrow = LegendArrow.None;
        public LegendNode node = LegendNode.None;
        public string text;
        public int errorIndex = -1;
        public SlaveLegendEntry() { }
    }
	
}
