/*
 * Draws the synchronization curve's contour bitmap with its markers, adds fundamental-tracking
 * commands to the context menu, and turns left-mouse gestures into legend actions, marker drags or
 * a rubber-band zoom. A button-less mouse move acts as the hit test: it picks a cursor and may
 * keep a marker in movingMarker. The next mouse-down reads that cursor to choose leftMouseMode,
 * and later moves and the mouse-up act on that mode. State shared across these handlers includes
 * leftMouseMode, movingMarker, bWasPausedBeforeDragging, pMouseDown, frontPlaneBounds and
 * zoomRubberBand. A flag set by the S key lets a single left click select a plane.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using qualelia.View.Utility;
using qualelia.Utility;
using qualelia.View.FFT.Tracking;
using qualelia.View.FFT.Forms;
using qualelia.View.FFT.Properties;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Chart surface where screen positions map to the tick axis along the base direction and to
    /// the time axis across it; which screen direction is which follows LayoutManager.BaseAlign.
    /// </summary>
    public class ContourChart : ChartBase
    {
        public ContourChart(Manager manager)
            : base(manager)
        { }

        /// <summary>
        /// Paints nothing when there is no synchronization curve. The curve's painter is cast to
        /// ContourPainter, so a curve with another painter type throws here. Markers are drawn
        /// directly only when they are enabled and not using the overlay.
        /// </summary>
        public override void DoPaint(System.Drawing.Graphics gfx)
        {
            Curve curv = manager.AcManager.GetSynchronizationCurve();
            if (curv == null)
                return;
            ContourPainter contourPainter = (ContourPainter)curv.painter;
            contourPainter.PaintContourBitmap(gfx);
            MarkerManager mm = manager.MarkerManager;
            if (mm.Enabled && (!mm.UseOverlay))
                mm.PaintMarkers(gfx);
        }

        /// <summary>
        /// Appends the tracking items after the base menu. Start is enabled only while tracking is
        /// off; Stop, Reset and Add are enabled only while it is on. Save appears only on an
        /// offline host.
        /// </summary>
        protected override void ConfigureMenu(MouseEventArgs e)
        {
            base.ConfigureMenu(e);
            menu.Items.Add(new ToolStripSeparator());
            ToolStripMenuItem item = new ToolStripMenuItem(Resources.StartTracking, null, StartTracking);
            item.Enabled = !manager.MarkerManager.TrackingMarkerEnabled;
            menu.Items.Add(item);

            item = new ToolStripMenuItem(Resources.StopTracking, null, StopTracking);
            item.Enabled = manager.MarkerManager.TrackingMarkerEnabled;
            menu.Items.Add(item);

            item = new ToolStripMenuItem(Resources.ResetTracking, null, ResetTracking);
            item.Enabled = manager.MarkerManager.TrackingMarkerEnabled;
            menu.Items.Add(item);

            item = new ToolStripMenuItem(Resources.AddTrackingPoint + " (" +
                Resources.AddTrackingPointShortcut + ")", null, AddTrackingPoint);
            item.Enabled = manager.MarkerManager.TrackingMarkerEnabled;
            menu.Items.Add(item);

            if (manager.View.OfflineHost)
            {
                item = new ToolStripMenuItem(Resources.SaveTracking, null, SaveTracking);
                // The null-conditional compared with true disables Save both when TrackingData is
                // null and when it has no points.
                item.Enabled = manager.MarkerManager.TrackingMarkerEnabled && manager.MarkerManager.TrackingData?.AnyPoints == true;
                menu.Items.Add(item);
            }

            ConfigureMenu_Properties(e);

            // The cursor position is captured in client coordinates as the menu opens, so Add
            // Tracking Point later uses the spot that was right-clicked rather than where the menu
            // item sits.
            contextMenuPoint = PointToClient(Cursor.Position);
        }

        /// <summary>
        /// Turns tracking off and then on again. The order matters: reversing the two calls would
        /// leave tracking disabled.
        /// </summary>
        protected void ResetTracking(object sender, EventArgs e)
        {
            manager.MarkerManager.ChangeTrackingEnabled(false);
            manager.MarkerManager.ChangeTrackingEnabled(true);
        }

        private void StartTracking(object sender, EventArgs e)
        {
            manager.MarkerManager.ChangeTrackingEnabled(true);
        }

        /// <summary>
        /// The save event fires only when the name dialog closes with OK. The using block disposes
        /// the form on every path.
        /// </summary>
        private void SaveTracking(object sender, EventArgs e)
        {
            using (var nameForm = new TrackingFundamentalNameForm(manager.View))
            {
                nameForm.ShowDialog(this);
                if (nameForm.DialogResult == DialogResult.OK)
                {
                    manager.View.FireFundamentalTrackingMarkerSave(nameForm.SignalName);
                }
            }
        }

        private void AddTrackingPoint(object sender, EventArgs e)
        {
            AddTrackingPoint(contextMenuPoint);
        }

        /// <summary>
        /// The client point goes to screen coordinates and then into each axis control's own client
        /// coordinates, because the axes are separate controls. With horizontal base alignment, X
        /// reads the tick axis and Y reads the time axis; vertical alignment swaps them. The bin is
        /// the rounded time-scale value minus one, clamped at zero. For example, 3.4 rounds to 3
        /// and gives bin 2, while 0.2 rounds to 0, gives -1 and is clamped to 0. Slaves are then
        /// told that a frequency marker moved.
        /// </summary>
        private void AddTrackingPoint(Point p)
        {
            Point pScreen = PointToScreen(p);
            bool horiz = manager.LayoutManager.BaseAlign == Orientation.Horizontal;

            Point pTemp = manager.AbManager.TickAxis.Control.PointToClient(pScreen);
            double val = manager.AbManager.TickAxis.CurrentScale.TransformToScale(horiz ? pTemp.X : pTemp.Y);

            pTemp = manager.AtManager.Axis.Control.PointToClient(pScreen);
            int bin = (int)Math.Round(manager.AtManager.Axis.CurrentScale.TransformToScale(horiz ? pTemp.Y : pTemp.X)) - 1;
            bin = Math.Max(0, bin);

            manager.MarkerManager.AddTrackingPoint(val, bin);
            manager.View.AllSlavesManager.FrequencyMarkerMoved(false);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            //if we are dragging a drag line, this has to the last thing to do, so we exit now
            if (manager.View.IsDraggingDragLine())
                return;

            if (e.Button == MouseButtons.Left)
            {
                // Each left press starts from no mode, so a press that hits nothing below leaves
                // every drag handler idle.
                leftMouseMode = MouseOperation.None;

                bool ctrlDown = (ModifierKeys & Keys.Control) == Keys.Control;

                // add tracking point
                if (manager.MarkerManager.TrackingMarkerEnabled && ctrlDown)
                {
                    AddTrackingPoint(e.Location);
                    return;
                }

                // The cursor chosen by the last hover test decides what the press does, so these
                // branches must stay in step with the cursor choices in OnMouseMove.
                if (Cursor == QualeliaCursors.DragAnalog)
                {
                    if (manager.Legend.WantsToHandleMouseDown(e))
                    {
                        leftMouseMode = MouseOperation.Legend;
                        manager.Legend.LeftMouseDown(e);
                        leftMouseMode = MouseOperation.None;
                        return;
                    }
                }
                else if (Cursor == Cursors.Arrow && manager.Legend.CanChangeVisiblity(e))
                {
                    manager.Legend.ChangeVisiblity(e);
                    return;
                }
                else if (Cursor == Cursors.SizeNS || Cursor == Cursors.SizeWE)
                {
                    // A size cursor with movingMarker set means the hover test found a
                    // non-interactive marker, which is dragged like the split-cursor markers below;
                    // without it the cursor came from an interactive marker.
                    leftMouseMode = (movingMarker != null ? MouseOperation.DragNonInteractiveMarker : MouseOperation.DragInteractiveMarker);
                    // Remembering whether the view was already paused lets mouse-up resume it only
                    // if it was running when the drag began.
                    bWasPausedBeforeDragging = manager.Paused;
                }
                else if (Cursor == Cursors.HSplit || Cursor == Cursors.VSplit)
                {
                    leftMouseMode = MouseOperation.DragNonInteractiveMarker;
                    // Mouse-up resumes the view only if it was running when the drag began.
                    bWasPausedBeforeDragging = manager.Paused;
                }
                else
                {
                    // Zooming can start only inside the chart's display rectangle. That rectangle
                    // is kept so the rubber band can be clipped to it while dragging.
                    frontPlaneBounds = manager.Chart.DisplayRectangle;
                    if (frontPlaneBounds.Contains(e.Location))
                    {
                        leftMouseMode = MouseOperation.Zooming;
                        pMouseDown = e.Location;
                    }
                }
            }
        }

        /// <summary>
        /// With no button pressed, the hover tests run in priority order: legend item move, legend
        /// visibility, interactive marker, then non-interactive movable marker. The first match
        /// sets the cursor.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e, ref Cursor newCursor)
        {
            if (e.Button == MouseButtons.None)
            {
                bool resetTooltipForMarker = false;
                Cursor cursor = QualeliaCursors.BlackCross;

                if (manager.Legend.CanMoveLegendItem(e))
                {
                    cursor = QualeliaCursors.DragAnalog;
                }
                else if (manager.Legend.CanChangeVisiblity(e))
                {
                    cursor = Cursors.Arrow;
                }
                else if (manager.MarkerManager.MouseOverInteractiveMarker(e))
                {
                    cursor = (manager.LayoutManager.BaseAlign == Orientation.Horizontal ? Cursors.SizeWE : Cursors.SizeNS);
                }
                else if (manager.MarkerManager.MouseOverNonInteractiveMovableMarker(e, out movingMarker))
                {
                    // Value alignment picks the cursor direction: sideband markers get a split
                    // cursor and other markers get a size cursor.
                    if (manager.LayoutManager.ValueAlign == Orientation.Vertical)
                        cursor = movingMarker.IsSideBand ? Cursors.VSplit : Cursors.SizeWE;
                    else
                        cursor = movingMarker.IsSideBand ? Cursors.HSplit : Cursors.SizeNS;
                    UpdateSidebandTooltip(e.Location);
                    resetTooltipForMarker = true;
                }

                // Value labels refresh only when the pointer is over none of the special targets.
                if (cursor == QualeliaCursors.BlackCross)
                    manager.MarkerManager.UpdateValueLabels();

                if (manager.MarkerManager.EnableCollapsedMarkers)
                    tooltipMarker = null;
                // movingMarker survives the hover pass only when a non-interactive marker was
                // found. Mouse-down relies on this to tell the two marker drags apart under a size
                // cursor.
                if (!resetTooltipForMarker)
                    movingMarker = null;
                newCursor = cursor;
            }
            else if (e.Button == MouseButtons.Left)
            {
                if (leftMouseMode == MouseOperation.Legend)
                {
                    manager.Legend.LeftMouseDrag(e.Location);
                }
                else if (leftMouseMode == MouseOperation.DragInteractiveMarker)
                {
                    // slow down repainting
                    if (!markersUpdateTimer.Enabled)
                    {
                        UpdateMarkerUpdateTimerInterval(-1);
                        markersUpdateTimer_Tick(null, null);
                    }
                }
                else if (leftMouseMode == MouseOperation.DragNonInteractiveMarker)
                {
                    // Moves are rate-limited by DateTime ticks, which are 100-ns units. A move
                    // happens only once more than DeltaTicksForMarkerMovement has passed since the
                    // last one; otherwise the work goes to markersUpdateTimer.
                    if (nbTicksForMarkerMovement < DateTime.Now.Ticks - DeltaTicksForMarkerMovement)
                    {
                        markersUpdateTimer.Stop();
                        if (movingMarker != null)
                            manager.MarkerManager.MoveNonInteractiveMarker(e.Location, ref movingMarker);
                        nbTicksForMarkerMovement = DateTime.Now.Ticks;
                        manager.View.AllSlavesManager.FrequencyMarkerMoved(false);
                        UpdateSidebandTooltip(e.Location);
                    }
                    else
                    {
                        UpdateMarkerUpdateTimerInterval(-1);
                        markersUpdateTimer.Start();
                    }
                }
                else if (leftMouseMode == MouseOperation.Zooming)
                {
                    // The two zoom points are turned into a rectangle with positive size whatever
                    // the drag direction. For example, p1=(50,80) and p2=(20,100) give X=20,
                    // Width=30, Y=80, Height=20. The rectangle is then clipped to
                    // frontPlaneBounds.
                    Point p1, p2;
                    GetZoomPoints(out p1, e, out p2, false);
                    Rectangle rcRect = Rectangle.Empty;
                    if (p2.X < p1.X)
                    {
                        rcRect.X = p2.X;
                        rcRect.Width = p1.X - p2.X;
                    }
                    else
                    {
                        rcRect.X = p1.X;
                        rcRect.Width = p2.X - p1.X;
                    }
                    if (p2.Y < p1.Y)
                    {
                        rcRect.Y = p2.Y;
                        rcRect.Height = p1.Y - p2.Y;
                    }
                    else
                    {
                        rcRect.Y = p1.Y;
                        rcRect.Height = p2.Y - p1.Y;
                    }
                    rcRect.Intersect(frontPlaneBounds);

                    // The rubber band appears only after the drag exceeds 10 pixels in width or
                    // height. Once it exists, it keeps following even if the rectangle shrinks
                    // again.
                    if ((rcRect.Width > 10) || (rcRect.Height > 10) || (zoomRubberBand != null))
                    {
                        if (zoomRubberBand == null)
                        {
                            // pause and stall during selection
                            bWasPausedBeforeDragging = manager.Paused;
                            manager.Pause();
                            manager.Legend.StallVisualUpdates(true);
                            Color background = manager.Res.chartColor;
                            // Dots are white on a black background and black otherwise, then
                            // adjusted by EnsureVisibility against the chart color.
                            Color dotColor = background.ToArgb() == Color.Black.ToArgb() ? Color.White : Color.Black;
                            dotColor = PrintHelper.EnsureVisibility(dotColor, background);
                            zoomRubberBand = new RubberBand(manager.OlwManager, base.ClientRectangle, pMouseDown, dotColor, 2);
                        }
                        zoomRubberBand.MoveTo(rcRect);
                    }
                }
            }

            // This runs for every button state and hides each tooltip whose marker field is null.
            if (tooltipMarker == null)
                tooltipForMarker.Hide(this);
            if (movingMarker == null)
                tooltipForSidebandMarker.Hide(this);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            //if we are dragging a drag line, this has to the last thing to do, so we exit now
            if (manager.View.IsDraggingDragLine())
                return;

            if (e.Button == MouseButtons.Left)
            {
                if (leftMouseMode == MouseOperation.Legend)
                {
                    manager.Legend.LeftMouseUp();
                }
                else if (leftMouseMode == MouseOperation.DragInteractiveMarker)
                {
                    // The interactive marker is placed at the release point. Ctrl held at release
                    // is passed on to MoveInteractiveMarker.
                    markersUpdateTimer.Stop();
                    bool ctrlDown = (ModifierKeys & Keys.Control) == Keys.Control;
                    manager.MarkerManager.MoveInteractiveMarker(e.Location, ctrlDown);
                    manager.View.AllSlavesManager.FrequencyMarkerMoved(false);
                }
                else if (leftMouseMode == MouseOperation.DragNonInteractiveMarker)
                {
                    markersUpdateTimer.Stop();
                    if (movingMarker != null)
                        manager.MarkerManager.MoveNonInteractiveMarker(e.Location, ref movingMarker);
                    manager.View.AllSlavesManager.FrequencyMarkerMoved(false);
                    UpdateSidebandTooltip(e.Location);
                    // The view resumes only if it was running when the drag started.
                    if (!bWasPausedBeforeDragging)
                        manager.UnPause(false);
                }   
                else if (leftMouseMode == MouseOperation.Zooming)
                {
                    // A zoom happens only if the rubber band was shown. Shorter drags just
                    // invalidate the view and reset the mode.
                    if (zoomRubberBand != null)
                    {
                        zoomRubberBand.Dispose();
                        zoomRubberBand = null;
                        AxisBase axisBase = manager.AbManager.BaseAxis;
                        AxisTime axisTime = manager.AtManager.Axis;
                        Point pOld;
                        // Both points are refreshed from the release event; pMouseDown is
                        // overwritten here.
                        GetZoomPoints(out pOld, e, out pMouseDown, false);
                        // convert point to chart coord system 
                        Point pRef = frontPlaneBounds.Location;
                        // For a vertical base, X and Y are swapped on all three points so that X
                        // always runs along the base axis and Y along the time axis below.
                        if (manager.LayoutManager.BaseAlign == Orientation.Vertical)
                        {
                            pOld = new Point(pOld.Y, pOld.X);
                            pMouseDown = new Point(pMouseDown.Y, pMouseDown.X);
                            pRef = new Point(pRef.Y, pRef.X);
                        }
                        if (!bWasPausedBeforeDragging)
                        {
                            manager.Legend.StallVisualUpdates(false);
                            manager.UnPause(false);
                        }
                        using (Graphics gfx = CreateGraphics())
                        {
                            // Offsets are measured from the front plane's origin, and a zero
                            // offset is sent as -1. For example, pRef.X=40 and pMouseDown.X=40
                            // give -1.
                            int oldFirstPos = pMouseDown.X - pRef.X;
                            if (oldFirstPos == 0)
                                oldFirstPos = -1;
                            int newFirstPos = pOld.X - pRef.X;
                            if (newFirstPos == 0)
                                newFirstPos = -1;
                            axisBase.Zoom(oldFirstPos, newFirstPos, true);

                            // The base axes are recalculated right after the base zoom, before the
                            // time zoom and the layout pass.
                            manager.AbManager.CalcAxes(gfx);

                            // Only Shift held alone skips the time-axis zoom and limits the zoom
                            // to the base axis; Shift with another modifier still zooms time.
                            if (Control.ModifierKeys != Keys.Shift)
                            { 
                                int oldFirstPosTime = pMouseDown.Y - pRef.Y;
                                int newFirstPosTime = pOld.Y - pRef.Y;
                                axisTime.Zoom(oldFirstPosTime, newFirstPosTime, true);

                            }
                            // The empty set is handed to DoLayout and then to View.Invalidate, so
                            // other graph managers are repainted along with this chart.
                            HashSet<IGraphManager> graphManagers = new HashSet<IGraphManager>();
                            manager.LayoutManager.DoLayout(gfx, graphManagers);
                            manager.MarkerManager.Update();
                            manager.CalcPaintData(null, false);
                            manager.Invalidate();
                            manager.View.Invalidate(graphManagers);
                        }
                        manager.OnRectZoom();
                    }
                    manager.View.Invalidate(false);
                    // Resetting the mode stops later moves from updating a zoom that has finished.
                    leftMouseMode = MouseOperation.None;
                }
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // A single left click while S is held selects the plane at the click point. Double
            // clicks are ignored.
            if (bSDown && e.Button == MouseButtons.Left && e.Clicks == 1)
            {
                manager.AtManager.UpdateSelectedPlane(new Point(e.X, e.Y));
            }
        }

        /// <summary>
        /// Clears the S flag so that clicks stop selecting planes.
        /// </summary>
        public override void LetterSUp()
        {
            if (bSDown)
            {
                bSDown = false;
            }
        }

        /// <summary>
        /// Sets the S flag that OnMouseClick checks.
        /// </summary>
        public override void LetterSDown()
        {
            if (!bSDown)
            {
                bSDown = true;
            }
        }

        /// <summary>
        /// Client-coordinate position saved when the context menu opens and used by the Add
        /// Tracking Point menu command.
        /// </summary>
        private Point contextMenuPoint;
        /// <summary>
        /// True while the S key is held, as reported through LetterSDown and LetterSUp.
        /// </summary>
        private bool bSDown;
    }
}
