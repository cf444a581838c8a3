/*
 * Provides a horizontal strip of buttons that zoom and pan the x axis of a GraphManager's graph,
 * plus a pop-up date/time picker for jumping to a chosen moment. Each button click goes through
 * the manager's XAxis cast to IZoomButtonAxis, so a null manager or an axis without that interface
 * turns the click into a no-op. Pan direction follows manager.LayoutType, so a screen-left button
 * moves the axis the right way in either layout. The Manager setter keeps one XAxisChanged
 * subscription, which Dispose removes. LayoutButtons reads manager.Config and manager.LayoutType,
 * so Manager must be set before layout runs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
namespace qualelia.View.GraphMan
{
    public partial class XAxisZoomButtonsHorizontal : UserControl, IXAxisZoomButtons
    {
        /// <summary>
        /// Set only by an Enter key-down inside the picker, so an Enter key-up whose key-down
        /// happened elsewhere does not commit a date.
        /// </summary>
        private bool m_bEnterKeyDown = false;
        private GraphManager manager = null;
        private readonly WaitIndicator m_wtIndic = null;

        public XAxisZoomButtonsHorizontal()
        {
            InitializeComponent();
            this.InitializeControlIcons();

            // ripple date time picker
            SuspendLayout();
            // The picker is seven buttons wide and stays hidden until the date button is clicked;
            // with 24-pixel buttons it is 168 pixels wide.
            DTPicker = new qualelia.View.Utility.RippleDateTimePicker();
            DTPicker.Format = DateTimePickerFormat.Custom;
            DTPicker.CustomFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " HH:mm:ss";
            DTPicker.Size = new Size(7 * btZoomIn.Size.Width, btZoomIn.Size.Height);
            DTPicker.Visible = false;
            DTPicker.Leave += m_dtPicker_Leave;
            DTPicker.KeyDown += new KeyEventHandler(m_dtPicker_KeyDown);
            DTPicker.KeyUp += new KeyEventHandler(m_dtPicker_KeyUp);
            this.Controls.Add(DTPicker);

            m_wtIndic = new WaitIndicator();
            Controls.Add(m_wtIndic);
            // The picker is added before the wait indicator, so it is brought to the front to stay
            // above the indicator and buttons when shown.
            DTPicker.BringToFront();
            ResumeLayout();
        }

        private void InitializeControlIcons()
        {
            btPanLeft.Image = Icons.Gui.All.Images.ControlPlayBackward(16);
            btPanLeftFast.Image = Icons.Gui.All.Images.ControlSkipBackward(16);
            btPanRight.Image = Icons.Gui.All.Images.ControlPlayForward(16);
            btPanRightFast.Image = Icons.Gui.All.Images.ControlSkipForward(16);
            btZoomIn.Image = Icons.Gui.All.Images.ZoomIn(16);
            btZoomOut.Image = Icons.Gui.All.Images.ZoomOut(16);
            btZoomAuto.Image = Icons.Gui.All.Images.ZoomExpand(16);
            this.btDateTimePicker.Image = Icons.Gui.All.Images.ScheduleCalendarDate(16);
        }

        void m_dtPicker_KeyDown(object sender, KeyEventArgs e)
        {
            m_bEnterKeyDown = false;
            if (e.KeyData == Keys.Return)
            {
                m_bEnterKeyDown = true;
            }
        }

        /// <summary>
        /// Enter runs the same toggle as the date button; the picker is visible at that point, so
        /// the toggle hides it and applies the date, while Escape only hides it.
        /// </summary>
        void m_dtPicker_KeyUp(object sender, KeyEventArgs e)
        {
            if ((e.KeyData == Keys.Return) && m_bEnterKeyDown)
            {
                btDateTimePicker_Click(null, null);
                e.Handled = true;
                btDateTimePicker.Focus();
            }
            else if (e.KeyData == Keys.Escape)
            {
                m_dtPicker_Leave(null, null);
                e.Handled = true;
                btDateTimePicker.Focus();
            }

            m_bEnterKeyDown = false;
        }

        public qualelia.View.Utility.RippleDateTimePicker DTPicker { get; }

        public GraphManager Manager
        {
            get { return manager; }
            // The old manager is unhooked before the new one is stored, so no handler stays on a
            // replaced manager; a null value hides the auto-fit button.
            set
            {
                if (manager != null)
                    manager.XAxisChanged -= ManagerOnXAxisChanged;
                manager = value;
                btZoomAuto.Visible = manager is HdGraphManager && manager.XAxis is TimeAxis;
                if(manager != null)
                    manager.XAxisChanged += ManagerOnXAxisChanged;
            }
        }

        /// <summary>
        /// The axis can be replaced at runtime, so the auto-fit button's visibility is worked out
        /// again on each change.
        /// </summary>
        private void ManagerOnXAxisChanged(object sender, EventArgs e)
        {
            btZoomAuto.Visible = manager is HdGraphManager && manager.XAxis is TimeAxis;
        }

        public void LayoutButtons(Rectangle rectangle)
        {
            int width = btZoomIn.Size.Width;
            // Addition binds tighter than the shift, so this is (Left + Right) / 2; with Left 0,
            // Right 400 and 24-pixel buttons the midpoint is 200, giving pan buttons at 152, 176,
            // 200 and 224.
            int midPoint = rectangle.Left + rectangle.Right >> 1;

            btZoomOut.Location = new Point(rectangle.Left, 0);
            btZoomIn.Location = new Point(rectangle.Left + width, 0);
            btZoomAuto.Location = new Point(rectangle.Left +2*width, 0);

            btPanLeftFast.Location = new Point(midPoint - (width << 1), 0);
            btPanLeft.Location = new Point(midPoint - width, 0);
            
            btPanRight.Location = new Point(midPoint, 0);
            btPanRightFast.Location = new Point(midPoint + width, 0);

            btDateTimePicker.Location = new Point(rectangle.Right - width, 0);
            // The picker starts eight widths left of the right edge and is seven wide, so it ends
            // exactly at the date button's left edge (208 to 376 in the example above).
            DTPicker.Location = new Point(rectangle.Right - 8 * width, 1);
            
            this.BackColor = manager.Config.BackgroundColor;

            // Gives (button width - indicator width) / 2; a 24-pixel button and a 16-pixel
            // indicator give 4, which centers the indicator in a button-sized cell just outside
            // the rectangle, on the left for LeftToRight and on the right otherwise.
            int centerW = width - m_wtIndic.Size.Width >> 1;

            if(manager.LayoutType == LayoutType.LeftToRight)
                m_wtIndic.Location = new Point(rectangle.Left - width + centerW,  centerW);
            else
                m_wtIndic.Location = new Point(rectangle.Right + centerW, centerW);
        }
       
        /// <summary>
        /// Zoom out passes true to ButtonZoom and zoom in passes false.
        /// </summary>
        private void btZoomOut_Click(object sender, EventArgs e)
        {
            (manager?.XAxis as IZoomButtonAxis)?.ButtonZoom(true);
        }

        private void btZoomIn_Click(object sender, EventArgs e)
        {
            (manager?.XAxis as IZoomButtonAxis)?.ButtonZoom(false);
        }

        private void btZoomAuto_Click(object sender, EventArgs e)
        {
            // Fitting to the measurement range exists only for HD managers; for other managers the
            // button is hidden and the click does nothing.
            if (manager is HdGraphManager hdm)
                hdm.ExecuteCommand(new Client.View.HDTimeAxisCommand(DateTime.Now, Client.View.HDTimeAxisCommandType.FitToMeasurementRange));
        }

        /// <summary>
        /// The first argument is true for left buttons under RightToLeft and for right buttons
        /// under LeftToRight; the second argument picks the fast step.
        /// </summary>
        private void btPanLeftFast_Click(object sender, EventArgs e)
        {
            (manager?.XAxis as IZoomButtonAxis)?.ButtonPan(manager.LayoutType == LayoutType.RightToLeft, true);
        }

        private void btPanLeft_Click(object sender, EventArgs e)
        {
            (manager?.XAxis as IZoomButtonAxis)?.ButtonPan(manager.LayoutType == LayoutType.RightToLeft, false);
        }
       
        private void btPanRight_Click(object sender, EventArgs e)
        {
            (manager?.XAxis as IZoomButtonAxis)?.ButtonPan(manager.LayoutType == LayoutType.LeftToRight, false);
        }

        private void btPanRightFast_Click(object sender, EventArgs e)
        {
            (manager?.XAxis as IZoomButtonAxis)?.ButtonPan(manager.LayoutType == LayoutType.LeftToRight, true);
        }

        /// <summary>
        /// Acts as a toggle: the first call shows the picker, seeded from the axis time scale and
        /// with a go-arrow image, and the second call hides it and applies the chosen time.
        /// </summary>
        private void btDateTimePicker_Click(object sender, EventArgs e)
        {
            if (!DTPicker.Visible) // show
            {
                var t = (manager?.XAxis as IZoomButtonAxis)?.ZoomedTimeScale;
                if (t == null) return;
                
                DateTime date = t.GetReferenceLocalTime(manager);
                // A reference time outside the picker's range is replaced by the current time.
                if (date < DTPicker.MinDate || date > DTPicker.MaxDate)
                    date = DateTime.Now;
                DTPicker.Value = date;
                this.btDateTimePicker.Image = qualelia.View.Utility.Properties.Resources.arrow_goto_right_16;
                DTPicker.Show();
                DTPicker.Focus();
            }
            else // hide
            {
                DTPicker.Visible = false;

                if (manager == null) return;

                if (manager is HdGraphManager hdm)
                {
                    // HD managers take the time as a command and skip the direct time-scale update
                    // below.
                    hdm.ExecuteCommand(new Client.View.TimeStampCommand(DTPicker.Value));
                    return;
                }

                // else, do below as backup for non-HD managers
                var zoomAxis = manager.XAxis as IZoomButtonAxis;
                var timescale = zoomAxis?.ZoomedTimeScale;
                if (timescale == null) return;

                // Realtime is switched off before the reference time is set.
                manager.Realtime = false;
                timescale.SetReferenceLocalTime(manager, DTPicker.Value);
                zoomAxis.ZoomedTimeScale = timescale;
                this.btDateTimePicker.Image = Icons.Gui.All.Images.ScheduleCalendarDate(16);
            }
        }

        /// <summary>
        /// Clicking the date button moves focus to it, so the picker is left visible and the
        /// button's click handler can hide it and apply the value.
        /// </summary>
        void m_dtPicker_Leave(object sender, EventArgs e)
        {
            if (!btDateTimePicker.Focused)
                DTPicker.Visible = false;
            this.btDateTimePicker.Image = Icons.Gui.All.Images.ScheduleCalendarDate(16);
        }

        /// <summary>
        /// Clicking the control's empty area closes the picker in the same way as leaving it.
        /// </summary>
        private void XAxisZoomButtonsHorizontal_MouseUp(object sender, MouseEventArgs e)
        {
            if (!btDateTimePicker.Focused)
                DTPicker.Visible = false;
            this.btDateTimePicker.Image = Icons.Gui.All.Images.ScheduleCalendarDate(16);
        }

        internal void SetWaitIndicator(bool wait, bool force)
        {
            if (wait)
                m_wtIndic.Start(force);
            else
                m_wtIndic.Stop(force);
        }

        /// <summary>
        /// Lets a host send Enter to the same toggle as a date-button click.
        /// </summary>
        public void EnterKeyPressed()
        {
            btDateTimePicker_Click(null, null);
        }
    }
}
