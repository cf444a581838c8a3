using System.Windows.Forms;
using qualelia.Utility.Definitions;
using qualelia.Utility.Forms;
using qualelia.Utility;
using qualelia.Data;
using DevExpress.Data;
using garroVik;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Data for one legend row; errorIndex is -1 unless set.
    /// </summary>
    public class SlaveLegendEntry
	{
		public int iColorAxis = 0;
		public int iColorCurve = 0;
		public LegendArrow arrow = null;
        public LegendNode node = null;
        public string text;
        public int errorIndex = -1;
        public SlaveLegendEntry() { }
    }
	
}
