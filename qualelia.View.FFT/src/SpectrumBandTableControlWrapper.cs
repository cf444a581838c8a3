/*
 * Hosts a SpectrumBandsTableControl that fills this print-aware container, so the band table is
 * shown on screen and is also drawn when printed. The constructor passes the manager and this
 * wrapper to the inner control. PrintTo draws the base content first and then the table into the
 * same rectangle.
 */
using qualelia.View.FFT.Tables;
using qualelia.View.Utility;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.FFT
{
    public class SpectrumBandTableControlWrapper : CustomPrintControlChild, ITableControl
    {
        readonly SpectrumManager spectrumManager;

        public SpectrumBandTableControlWrapper(CustomPrintControlChild printControl, SpectrumManager slaveManager)
            : base(printControl)
        {
            this.spectrumManager = slaveManager;
            TableControl = new SpectrumBandsTableControl(slaveManager, this);

            Controls.Add(TableControl);
            TableControl.Dock = DockStyle.Fill;

            Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
        }

        public SpectrumBandsTableControl TableControl { get; }

        protected override void PrintTo(Graphics printGfx, Rectangle printRect)
        {
            base.PrintTo(printGfx, printRect);
            TableControl?.Print(printGfx, printRect);
        }
    }
}
