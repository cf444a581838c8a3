/*
 * Provides a vertical strip of zoom, pan and go-to-date buttons that act on the x-axis of the
 * assigned GraphManager. Setting Manager subscribes to XAxisChanged so the auto-zoom button is
 * shown only for an HdGraphManager whose axis is a TimeAxis. LayoutButtons positions the buttons
 * against a rectangle, and it must run once the control has a Parent, because its first call
 * creates the date picker and adds it to the parent. Most clicks forward to IZoomButtonAxis on
 * manager.XAxis. The date button, Enter and Escape open, apply or close the picker.
 */
namespace qualelia.View.GraphMan
{
    using System;
    using System.Windows.Forms;
    using qualelia.View.Utility;
    using System.Drawing;
    using Client.View;
    using Icons.Gui.All;

    public partial class XAxisZoomButtonsVertical : UserControl, IXAxisZoomButtons
    {

        #region Private Fields

        GraphManager manager;

        readonly WaitIndicator m_wtIndic;
        /// <summary>
        /// Set only by a Return KeyDown inside the picker, so KeyUp acts only on a Return whose
        /// press also reached the picker.
        /// </summary>
        bool m_bEnterKeyDown = false;

        #endregion

        public XAxisZoomButtonsVertical()
        {
            InitializeComponent();
            InitializeControlIcons();
            
            // wait indicator
            SuspendLayout();
            m_wtIndic = new WaitIndicator(); 
            Controls.Add(m_wtIndic);
            ResumeLayout();
        }



        #region IXAxisZoomButtons Members

        public RippleDateTimePicker DTPicker { get; private set; }

        public GraphManager Manager
        {
            get { return manager; }
            set
            {
                // Detach from the previous manager first, or it would keep calling this control
                // and keep a reference to it.
                if (manager != null)
                    manager.XAxisChanged -= ManagerOnXAxisChanged;
                manager = value;
                // A null manager fails the "is" test, so the button is hidden.
                btZoomAuto.Visible = manager is HdGraphManager && manager.XAxis is TimeAxis;
                if (manager != null)
                    manager.XAxisChanged += ManagerOnXAxisChanged;
            }
        }

        void ManagerOnXAxisChanged(object sender, EventArgs e)
        {
            btZoomAuto.Visible = manager is HdGraphManager && manager.XAxis is TimeAxis;
        }

        public void LayoutButtons(Rectangle rectangle)
        {
            // With no manager, the layout is treated as bottom-to-top.
            bool topToBottom = (manager != null && manager.LayoutType == LayoutType.TopToBottom);

            var buttonSize = btZoomIn.Size.Height;
            // The four pan buttons are stacked around the midpoint: with Top 10, Bottom 210 and a
            // button height of 20, middle is 110 and PanUpFast, PanUp, PanDown and PanDownFast
            // land at 70, 90, 110 and 130.
            var middle = (rectangle.Top + rectangle.Bottom)>>1;
            if (topToBottom)
            {
                // In top-to-bottom layout the zoom group sits at the bottom end of the rectangle.
                // Otherwise it sits at the top end.
                btZoomAuto.Location = new Point(0, rectangle.Bottom - 3 * buttonSize);
                btZoomOut.Location = new Point(0, rectangle.Bottom - 2 * buttonSize);
                btZoomIn.Location = new Point(0, rectangle.Bottom - 1*buttonSize);
            }
            else
            {
                btZoomOut.Location = new Point(0, rectangle.Top);
                btZoomIn.Location = new Point(0, rectangle.Top + 1 * buttonSize);
                btZoomAuto.Location = new Point(0, rectangle.Top + 2 * buttonSize);
            }
            btPanUpFast.Location = new Point(0, middle - 2*buttonSize);
            btPanUp.Location = new Point(0, middle - 1*buttonSize);
            btPanDown.Location = new Point(0, middle);
            btPanDownFast.Location = new Point(0, middle + 1*buttonSize);

            // Created on the first call only. It goes into Parent.Controls rather than this
            // control so that, at seven buttons wide, it can extend beyond the strip. It starts
            // hidden until the date button is clicked.
            if (DTPicker == null)
            {
                DTPicker = new RippleDateTimePicker
                {
                    Format = DateTimePickerFormat.Custom,
                    CustomFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " HH:mm:ss",
                    Size = new Size(7 * btZoomIn.Size.Width, btZoomIn.Size.Height),
                    Visible = false
                };

                DTPicker.Leave += m_dtPicker_Leave;
                DTPicker.KeyDown += m_dtPicker_KeyDown;
                DTPicker.KeyUp += m_dtPicker_KeyUp;
                Parent.Controls.Add(DTPicker);
            }

            // The date button takes the end opposite the zoom group, and the tab indices follow
            // the visual order from top to bottom.
            if (topToBottom)
            {
                btDateTimePicker.Location = new Point(0, rectangle.Top);
                // The picker sits just right of the date button, one pixel lower.
                DTPicker.Location = new Point(buttonSize, rectangle.Top + 1);
                btDateTimePicker.TabIndex = 0;
                DTPicker.TabIndex = 1;
                btPanUpFast.TabIndex = 2;
                btPanUp.TabIndex = 3;
                btPanDown.TabIndex = 4;
                btPanDownFast.TabIndex = 5;
                btZoomOut.TabIndex = 6;
                btZoomIn.TabIndex = 7;
            }
            else
            {
                btDateTimePicker.Location = new Point(0, rectangle.Bottom - buttonSize);
                DTPicker.Location = new Point(buttonSize, rectangle.Bottom - buttonSize + 1);
                btZoomOut.TabIndex = 0;
                btZoomIn.TabIndex = 1;
                btPanUpFast.TabIndex = 2;
                btPanUp.TabIndex = 3;
                btPanDown.TabIndex = 4;
                btPanDownFast.TabIndex = 5;
                btDateTimePicker.TabIndex = 6;
                DTPicker.TabIndex = 7;
            }

            // Centres the indicator within a button-sized square. A button of 24 and an indicator
            // of 16 give 4, which is used for both the x and y inset.
            var xCenter = (buttonSize - m_wtIndic.Size.Width) >> 1;
            if (topToBottom)
            {
                // The indicator goes in the square just above the rectangle in this layout, and
                // just below it otherwise.
                m_wtIndic.Location = new Point(xCenter, rectangle.Top - buttonSize + xCenter);
            }
            else
            {
                m_wtIndic.Location = new Point(xCenter, xCenter + rectangle.Bottom);
            }


            if (manager != null)
            {
                // The background is refreshed from the manager's config on every layout.
                BackColor = manager.Config.BackgroundColor;
            }

        }

        #endregion

        #region Icons

        void InitializeControlIcons()
        {
            btZoomIn.Image = Images.ZoomIn(16);
            btZoomOut.Image = Images.ZoomOut(16);
            btZoomAuto.Image = Images.ZoomExpand(16);

            btDateTimePicker.Image = Images.ScheduleCalendarDate(16);

            btPanUpFast.Image = Images.ControlSkipForwardTop(16);
            btPanUp.Image = Images.ControlPlayBackwardTop(16);
            btPanDownFast.Image = Images.ControlSkipForwardBottom(16);
            btPanDown.Image = Images.ControlPlayBackwardBottom(16);
        }

        #endregion

        #region Event Handlers

        private void m_dtPicker_KeyDown(object sender, KeyEventArgs e)
        {
            // Any other key clears the flag, so only a Return press directly followed by its
            // release counts.
            m_bEnterKeyDown = false;
            if (e.KeyData == Keys.Return)
            {
                m_bEnterKeyDown = true;
            }
        }

        private void m_dtPicker_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter applies the picked value through the same toggle as a click. The picker is
            // visible here, so the apply branch runs. Escape hides the picker without applying.
            // Focus returns to the date button in both cases.
            if (e.KeyData == Keys.Return && m_bEnterKeyDown)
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

        /// <summary>
        /// A null manager, or an axis that is not an IZoomButtonAxis, makes the click do nothing.
        /// Zoom out passes true and zoom in passes false.
        /// </summary>
        void btZoomOut_Click(object sender, EventArgs e)
        {
            (manager?.XAxis as IZoomButtonAxis)?.ButtonZoom(true);
        }

        void btZoomIn_Click(object sender, EventArgs e)
        {
            (manager?.XAxis as IZoomButtonAxis)?.ButtonZoom(false);
        }

        void btZoomAuto_Click(object sender, EventArgs e)
        {
            if (manager is HdGraphManager hdGraphManager)
            {
                // Auto zoom exists only for HD managers and is anchored at the current time.
                hdGraphManager.ExecuteCommand(new HDTimeAxisCommand(DateTime.Now, HDTimeAxisCommandType.ZoomExpand));
            }
        }

        /// <summary>
        /// The first argument is true for the up buttons only in BottomToTop layout, and for the
        /// down buttons only in TopToBottom. The second argument selects the fast step. When the
        /// manager is null, "?." skips the call before manager.LayoutType is read.
        /// </summary>
        void btPanUpFast_Click(object sender, EventArgs e)
        {
            (manager?.XAxis as IZoomButtonAxis)?.ButtonPan(manager.LayoutType == LayoutType.BottomToTop, true);
        }

        void btPanUp_Click(object sender, EventArgs e)
        {
            (manager?.XAxis as IZoomButtonAxis)?.ButtonPan(manager.LayoutType == LayoutType.BottomToTop, false);
        }

        void btPanDown_Click(object sender, EventArgs e)
        {
            (manager?.XAxis as IZoomButtonAxis)?.ButtonPan(manager.LayoutType == LayoutType.TopToBottom, false);
        }

        void btPanDownFast_Click(object sender, EventArgs e)
        {
            (manager?.XAxis as IZoomButtonAxis)?.ButtonPan(manager.LayoutType == LayoutType.TopToBottom, true);
        }

        /// <summary>
        /// The first activation opens the picker, pre-filled with the axis reference time. The next
        /// one hides it and applies the value.
        /// </summary>
        void btDateTimePicker_Click(object sender, EventArgs e)
        {
            if (DTPicker.Visible == false)
            {
                ITimeScale timeScale = (manager?.XAxis as IZoomButtonAxis)?.ZoomedTimeScale;
                if (timeScale == null)
                    return;
                var date = timeScale.GetReferenceLocalTime(manager);
                // A value outside MinDate..MaxDate would make the Value setter throw, so the
                // current time is used instead.
                if (date < DTPicker.MinDate || date > DTPicker.MaxDate)
                    date = DateTime.Now;
                DTPicker.Value = date;

                DTPicker.Visible = true;
                // While the picker is open the button shows an arrow. The calendar image is
                // restored after applying and in the Leave handler.
                btDateTimePicker.Image = qualelia.View.Utility.Properties.Resources.arrow_goto_right_16;
                DTPicker.BringToFront();
                DTPicker.Focus();
            }
            else
            {
                DTPicker.Visible = false;
                if (manager == null)
                    return;

                // HD managers receive the time as a command. Other managers have Realtime turned
                // off, and the adjusted scale is assigned back to the axis so that its setter
                // runs.
                if (manager is HdGraphManager)
                {
                    ((HdGraphManager)manager).ExecuteCommand(new TimeStampCommand(DTPicker.Value));
                }
                else
                {
                    var axis = manager.XAxis as IZoomButtonAxis;
                    var timeScale = axis?.ZoomedTimeScale;
                    if (timeScale == null)
                        return;
                    manager.Realtime = false;
                    timeScale.SetReferenceLocalTime(manager, DTPicker.Value);
                    axis.ZoomedTimeScale = timeScale;
                }
                btDateTimePicker.Image = Images.ScheduleCalendarDate(16);
            }
        }

        void m_dtPicker_Leave(object sender, EventArgs e)
        {
            // Leaving by clicking the date button must not hide the picker. Otherwise that click
            // would find it hidden and reopen it instead of applying.
            if (btDateTimePicker.Focused)
                return;
            DTPicker.Visible = false;
            btDateTimePicker.Image = Images.ScheduleCalendarDate(16);
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Both start and stop forward the force flag unchanged.
        /// </summary>
        internal void SetWaitIndicator(bool wait, bool force)
        {
            if (wait)
                m_wtIndic.Start(force);
            else
                m_wtIndic.Stop(force);
        }

        /// <summary>
        /// Acts like a click on the date button: it opens the picker, or applies the value if the
        /// picker is already open.
        /// </summary>
        public void EnterKeyPressed()
        {
            btDateTimePicker_Click(null, null);
        }
        #endregion

        #region Release Resources

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaching here stops the manager from calling into a disposed control. Disposing
                // components also disposes the tooltip it contains.
                if (manager != null)
                    manager.XAxisChanged -= ManagerOnXAxisChanged;
                manager = null;
                components?.Dispose();
            }
            base.Dispose(disposing);
        }


        #endregion
    }
}
