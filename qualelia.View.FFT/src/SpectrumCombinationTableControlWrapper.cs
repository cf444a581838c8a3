/*
 * Hosts a SpectrumCombinationTableControl that fills this print-aware container, so the
 * combination table is shown on screen and also drawn when printed. The constructor passes the
 * manager and this wrapper to the inner control. PrintTo draws the base content and then the table
 * into the same rectangle.
 */
using qualelia.View.FFT.Tables;
using qualelia.View.Utility;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.FFT
{
    public class SpectrumCombinationTableControlWrapper : CustomPrintControlChild, ITableControl
    {
        readonly SpectrumManager spectrumManager;

        public SpectrumCombinationTableControlWrapper(CustomPrintControlChild printControl, SpectrumManager slaveManager)
            : base(printControl)
        {
            this.spectrumManager = slaveManager;
            TableControl = new SpectrumCombinationTableControl(slaveManager, this);

            Controls.Add(TableControl);
            TableControl.Dock = DockStyle.Fill;

            // Anchoring to left, right and top makes the width follow the parent while the height
            // stays as set.
            Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
        }

        public SpectrumCombinationTableControl TableControl { get; }

        protected override void PrintTo(Graphics printGfx, Rectangle printRect)
        {
            base.PrintTo(printGfx, printRect);
            TableControl?.Print(printGfx, printRect);
        }
    }
}
