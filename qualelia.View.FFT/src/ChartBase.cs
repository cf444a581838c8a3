using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Utility;
using qualelia.View.Utility;
using qualelia.View.FFT.Properties;

namespace qualelia.View.FFT
{
    /// <summary>
    /// The main chart of an FFT view (base of GraphChart and ContourChart): the mouse state shared by
    /// both charts (zoom rubber band, marker drags, tooltips), the throttled marker update timer, the
    /// right-click menu and the drag and drop of signals onto the chart.
    /// </summary>
    [ToolboxItem(false)]
    public abstract class ChartBase : Control
    {
        protected Manager manager;

        protected MouseOperation leftMouseMode = MouseOperation.None;
        protected Marker movingMarker;
        protected Marker tooltipMarker;
        protected Point pMouseDown;
        protected Rectangle frontPlaneBounds = new Rectangle();
        protected RubberBand zoomRubberBand;
        protected ContextMenuStrip menu;
        protected bool bWasPausedBeforeDragging;

        protected ToolTip tooltipForMarker = new ToolTip();
        protected ToolTip tooltipForSidebandMarker = new ToolTip();

        protected System.Windows.Forms.Timer markersUpdateTimer;
        protected long nbTicksForMarkerMovement = 0;

        Point lastMouseLocation;

        /// <summary>
        /// Set when new data was painted: the next paint ends with a fake mouse move, so the cursor
        /// fits what is now under it.
        /// </summary>
        public bool CheckCursorAfterPainting { get; set; }

        protected ChartBase(Manager manager)
        {
            this.manager = manager;
            AllowDrop = true;
            Cursor = QualeliaCursors.BlackCross;
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            markersUpdateTimer = new System.Windows.Forms.Timer();
            markersUpdateTimer.Interval = 100;
            markersUpdateTimer.Tick += markersUpdateTimer_Tick;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                markersUpdateTimer.Tick -= markersUpdateTimer_Tick;
                markersUpdateTimer.Dispose();
                tooltipForMarker.Dispose();
                tooltipForSidebandMarker.Dispose();
                if (menu != null)
                {
                    menu.Dispose();
                    menu = null;
                }
            }
            base.Dispose(disposing);
        }

        public abstract void DoPaint(Graphics gfx);

        /// <summary>
        /// While the view prints, the place the print layout gave the chart (Manager.Print paints there).
        /// </summary>
        public new Rectangle ClientRectangle => manager.Printing ? Bounds : base.ClientRectangle;

        /// <summary>
        /// The chart is sized by the window system while its manager is still being built; the
        /// resize handling waits until the manager has its legend.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            if (manager.Legend != null)
                base.OnSizeChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DoPaint(e.Graphics);
        }

        protected void OnPaintingFinished()
        {
            if (!CheckCursorAfterPainting)
                return;
            CheckCursorAfterPainting = false;
            Point p = PointToClient(Cursor.Position);
            if (ClientRectangle.Contains(p))
                BeginInvoke((MethodInvoker)(() => OnMouseMove(new MouseEventArgs(MouseButtons, 0, p.X, p.Y, 0))));
        }

        /// <summary>
        /// False while a custom (image) cursor of a drag is shown or a split line is dragged: the
        /// hover cursor must not replace it then.
        /// </summary>
        public static bool ShouldChangeCursor(Control control, FFTView view)
        {
            if (view != null && view.IsDraggingDragLine())
                return false;
            return control.Cursor != Cursors.WaitCursor;
        }

        public Point GetLastMouseLocation()
        {
            return lastMouseLocation;
        }

        #region Mouse
        protected virtual void OnMouseMove(MouseEventArgs e, ref Cursor newCursor)
        {
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Cursor newCursor = Cursor;
            OnMouseMove(e, ref newCursor);
            if (ShouldChangeCursor(this, manager.View))
                Cursor = newCursor;
            lastMouseLocation = e.Location;
            manager.AdditionalLegend?.OnMouseMove();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!Focused)
                Focus();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Right && !manager.View.IsDraggingDragLine())
            {
                ConfigureMenu(e);
                menu.Show(this, e.Location);
            }
        }

        /// <summary>
        /// The zoom corners of a drag: with Shift alone the zoom spans the full plane height, and
        /// both points are clamped into the front plane.
        /// </summary>
        protected void GetZoomPoints(out Point pTo, MouseEventArgs e, out Point pFrom, bool bToScreenCoordinates)
        {
            if (ModifierKeys == Keys.Shift)
            {
                pTo = new Point(e.X, frontPlaneBounds.Bottom);
                pFrom = new Point(pMouseDown.X, frontPlaneBounds.Top);
            }
            else
            {
                pTo = e.Location;
                pFrom = pMouseDown;
            }
            if (bToScreenCoordinates)
            {
                pTo = PointToScreen(pTo);
                pFrom = PointToScreen(pFrom);
            }
            pTo.X = Math.Max(frontPlaneBounds.X, Math.Min(frontPlaneBounds.Right, pTo.X));
            pFrom.X = Math.Max(frontPlaneBounds.X, Math.Min(frontPlaneBounds.Right, pFrom.X));
            pTo.Y = Math.Max(frontPlaneBounds.Y, Math.Min(frontPlaneBounds.Bottom, pTo.Y));
            pFrom.Y = Math.Max(frontPlaneBounds.Y, Math.Min(frontPlaneBounds.Bottom, pFrom.Y));
        }
        #endregion

        #region Marker moves
        /// <summary>
        /// Ticks are 100 ns: 1200000 ticks (120 ms) between two marker moves of a drag.
        /// </summary>
        protected long DeltaTicksForMarkerMovement
        {
            get { return 1200000; }
        }

        /// <summary>
        /// Waits 1.5 times as long as the last move took, but at least half the preferred interval.
        /// </summary>
        protected void UpdateMarkerUpdateTimerInterval(int timeSpentPreviousTimeMs)
        {
            int prefered = (int)(DeltaTicksForMarkerMovement / TimeSpan.TicksPerMillisecond);
            int newInterval = prefered;
            if (timeSpentPreviousTimeMs > 0)
                newInterval = Math.Max((int)(1.5 * timeSpentPreviousTimeMs), prefered / 2);
            markersUpdateTimer.Interval = newInterval;
        }

        /// <summary>
        /// Moves the dragged marker to the cursor; the timer is stopped while moving, so a tick never
        /// overlaps a slow move.
        /// </summary>
        protected void markersUpdateTimer_Tick(object sender, EventArgs e)
        {
            markersUpdateTimer.Stop();
            if (leftMouseMode != MouseOperation.DragInteractiveMarker && leftMouseMode != MouseOperation.DragNonInteractiveMarker
                && leftMouseMode != MouseOperation.DragSidebandMarker)
                return;

            Point mousePosition = PointToClient(Cursor.Position);
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            if (leftMouseMode == MouseOperation.DragInteractiveMarker)
            {
                manager.MarkerManager.MoveInteractiveMarker(mousePosition, (ModifierKeys & Keys.Control) == Keys.Control);
            }
            else if (movingMarker != null)
            {
                manager.MarkerManager.MoveNonInteractiveMarker(mousePosition, ref movingMarker);
                UpdateSidebandTooltip(mousePosition);
            }
            manager.View.AllSlavesManager.FrequencyMarkerMoved(false);

            UpdateMarkerUpdateTimerInterval((int)watch.Elapsed.TotalMilliseconds);
            nbTicksForMarkerMovement = DateTime.Now.Ticks;
            markersUpdateTimer.Start();
        }

        /// <summary>
        /// Shows the offset of the sideband marker under the cursor (e.g. "+2x 12.5 Hz").
        /// </summary>
        protected void UpdateSidebandTooltip(Point location)
        {
            if (movingMarker == null || !movingMarker.IsSideBand)
            {
                tooltipForSidebandMarker.Hide(this);
                return;
            }
            Guid id = movingMarker.Id;
            MarkerDefinition md = manager.MarkerManager.CreateSettings().AllCurrentEnabledMarkerDefinitions.Find(x => x.Id == id);
            if (md == null)
                return;
            string text = manager.MarkerManager.GetSidebandTooltip(md, movingMarker.SidebandMultiplier);
            tooltipForSidebandMarker.Show(text, this, location.X + 12, location.Y + 12);
        }

        protected void StopTracking(object sender, EventArgs e)
        {
            manager.MarkerManager.ChangeTrackingEnabled(false);
        }
        #endregion

        #region Menu
        /// <summary>
        /// The common part of the right-click menu: the legend's signal entries and the zoom and
        /// scale commands; the charts add their own entries after it.
        /// </summary>
        protected virtual void ConfigureMenu(MouseEventArgs e)
        {
            if (menu == null)
                menu = new ContextMenuStrip();
            menu.Items.Clear();
            manager.Legend.AddProperties(menu, e);
            if (menu.Items.Count > 0)
                menu.Items.Add(new ToolStripSeparator());

            ToolStripMenuItem item = new ToolStripMenuItem(Resources.ZoomUndoPopup, null, manager.ZoomUndo);
            item.Enabled = manager.IsZoomed();
            item.ShortcutKeyDisplayString = "F3";
            menu.Items.Add(item);

            item = new ToolStripMenuItem(Resources.ZoomClearPopup, null, manager.ZoomClear);
            item.Enabled = manager.IsZoomed();
            item.ShortcutKeyDisplayString = "F4";
            menu.Items.Add(item);

            item = new ToolStripMenuItem(Resources.AutoScaleAllYAxes, null, manager.AutoScale);
            item.ShortcutKeyDisplayString = "F5";
            menu.Items.Add(item);
        }

        protected void ConfigureMenu_Properties(MouseEventArgs e)
        {
            menu.Items.Add(new ToolStripSeparator());
            ToolStripMenuItem item = new ToolStripMenuItem(Resources.Properties + "...", null, manager.OnShowProperties);
            int curveIndex = manager.Legend.RightMouseUp(e);
            if (curveIndex >= 0 && curveIndex < manager.AcManager.Curves.Count)
                item.Tag = manager.AcManager.Curves[curveIndex];
            item.Enabled = !manager.View.IsLocked();
            menu.Items.Add(item);
        }
        #endregion

        #region Keys
        public virtual void LetterSUp()
        {
        }

        public virtual void LetterSDown()
        {
        }

        public virtual void OnDeleteDown()
        {
        }
        #endregion

        #region DragNDrop
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            manager.OnDragEnterFromLegend(drgevent);
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
            manager.OnDragOverFromLegend(drgevent);
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            manager.OnDragDropFromLegend(drgevent, null);
        }

        protected override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);
            manager.OnDragLeaveFromLegend();
        }
        #endregion
    }
}
