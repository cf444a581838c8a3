/*
 * Hosts a TimeTableControl that fills this print-aware container, so the time table is shown on
 * screen and also drawn when printed. The constructor passes the time manager and this wrapper to
 * the inner control. PrintTo draws the base content and then the table into the same rectangle.
 */
using qualelia.View.FFT.Tables;
using qualelia.View.Utility;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.FFT
{
    public class TimeTableControlWrapper : CustomPrintControlChild, ITableControl
    {
        readonly TimeManager timeManager;

        public TimeTableControlWrapper(CustomPrintControlChild parent, TimeManager slaveManager)
            : base(parent)
        {
            this.timeManager = slaveManager;
            TimeTableControl = new TimeTableControl(slaveManager, this);

            Controls.Add(TimeTableControl);
            TimeTableControl.Dock = DockStyle.Fill;

            // Anchoring to left, right and top makes the width follow the parent while the height
            // stays as set.
            Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
        }

        public TimeTableControl TimeTableControl { get; }

        protected override void PrintTo(Graphics printGfx, Rectangle printRect)
        {
            base.PrintTo(printGfx, printRect);
            TimeTableControl?.Print(printGfx, printRect);
        }
    }
}
