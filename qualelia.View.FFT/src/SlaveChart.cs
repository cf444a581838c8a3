/*
 * Abstract WinForms chart panel for one slave graph: it paints the chart background, optional grid
 * and curves, and turns mouse, keyboard and drag input into legend actions, interactive-marker
 * moves, rubber-band zooms and a context menu. Nearly all data, layout, resources and settings
 * come from the SlaveGraphManager given to the constructor, and most handlers delegate to it or
 * its sub-managers. A left press chooses an operation from the cursor that the previous buttonless
 * mouse move set, and later moves and the release act on that stored mode. Marker dragging is
 * paced by a WinForms timer whose interval adapts to how long the previous marker move took. The
 * Shift and Control keys change the zoom shape and trigger repaints while an operation runs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using qualelia.Utility;
using qualelia.View.Utility;
using qualelia.View.FFT.Properties;
using qualelia.Logging;

namespace qualelia.View.FFT
{
	/// <summary>
	/// Base for the FFT slave charts; derived classes can add painting through PaintExtra, menu
	/// entries through AddOtherToContextMenuStrip and a cursor veto through SureToChangeCursor.
	/// </summary>
	[ToolboxItem(false)]
	public abstract class SlaveChart : CustomPrintControlChild, IMouseWheelHandler
	{
		/// <summary>
		/// Source of layout, axes, curves, legend, markers and resources for every paint and input
		/// handler; assigned only after the base constructor has run.
		/// </summary>
		protected SlaveGraphManager slaveManager;

        /// <summary>
        /// Signals submenu, rebuilt each time the context menu is built; the dropdown mouse
        /// handlers read it to switch auto-close.
        /// </summary>
        protected ToolStripMenuItem curvesToolstrip;
        /// <summary>
        /// Context menu, created on the first right-button release and then cleared and refilled on
        /// every later one.
        /// </summary>
        protected ContextMenuStrip menu;

        /// <summary>
        /// Holds DateTime.Now.Ticks from the last timer-driven marker move.
        /// </summary>
        protected long nbTicksForMarkerMovement = 0;
        /// <summary>
        /// Preferred time between marker moves, in 100 ns ticks, growing with the number of active
        /// slaves; two slaves are assumed when there is no all-slaves manager.
        /// </summary>
        protected long DeltaTicksForMarkerMovement
        {
            get
            {
                long nbSlaves = 2;
                if (slaveManager.AllSlavesManager != null)
                    nbSlaves = slaveManager.AllSlavesManager.GetNumberOfActiveSlaves(false);
                // With 2 slaves: 2 * (2 * 100000 + 400000) = 1,200,000 ticks = 120 ms; with 5
                // slaves it gives 1,800,000 ticks = 180 ms.
                return 2 * (nbSlaves * 100000 + 400000);
            }
        }

        /// <summary>
        /// Sets the marker timer interval from the preferred interval and, once known, the duration
        /// of the last marker move; the result is never below half the preferred interval.
        /// </summary>
        protected void UpdateMarkerUpdateTimerInterval(int timeSpentPreviousTimeMs = -1)
        {
            // make the interval dependent on the number of slaves
            // for a lot of slaves it becomes a bit smoother, with 
            // not so much slaves it also becomes un-sharp.
            // probably dependent on the speed of implementation...
            int preferedUpdateTimerInterval = (int)(DeltaTicksForMarkerMovement / TimeSpan.TicksPerMillisecond);
            // Dividing by TimeSpan.TicksPerMillisecond (10,000) converts the tick value above to
            // milliseconds, so 1,200,000 ticks becomes 120.
            int newInterval;

            // A measured duration of 0 ms is treated like "not measured yet" and also uses the
            // preferred interval.
            if (timeSpentPreviousTimeMs <= 0) // timeSpentPreviousTimeMs = -1 -> not determined yet
                newInterval = preferedUpdateTimerInterval;
            else // make sure there is enough time to allow for the marker painting
            {
                // Leaves 50 % headroom over the last move; with a 120 ms preference a 100 ms move
                // gives 150 ms, while a 30 ms move gives 45, which is raised to the 60 ms floor.
                newInterval = (int)(1.5 * timeSpentPreviousTimeMs);
                if (newInterval < preferedUpdateTimerInterval / 2)
                    newInterval = preferedUpdateTimerInterval / 2;
            }
            // Takes effect the next time the tick handler restarts the timer.
            markersUpdateTimer.Interval = newInterval;
        }
        /// <summary>
        /// Paces marker dragging: each tick moves the dragged marker to the cursor, then the
        /// interval is re-derived and the timer restarted.
        /// </summary>
        protected System.Windows.Forms.Timer markersUpdateTimer;

        /// <summary>
        /// Sets up drag-and-drop, the crosshair cursor and double-buffered user painting, then
        /// creates the marker timer, which stays stopped until a marker drag begins.
        /// </summary>
        protected SlaveChart(SlaveGraphManager slvSubManager)
			: base(slvSubManager.GetPrintControl())
		{
            // Needed so the drag handlers below receive legend and slave drops.
            AllowDrop = true;
            Cursor = QualeliaCursors.BlackCross;
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

			slaveManager = slvSubManager;
            markersUpdateTimer = new System.Windows.Forms.Timer();
            // Placeholder interval; UpdateMarkerUpdateTimerInterval replaces it before the first
            // timer-driven move.
            markersUpdateTimer.Interval = 100;
                                      
            markersUpdateTimer.Tick += markersUpdateTimer_Tick;
		}
        /// <summary>
        /// Disposes the context menu if one was built and detaches and disposes the marker timer,
        /// so no tick can reach a disposed control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (menu != null)
                {
                    menu.Dispose();
                    menu = null;
                }
                markersUpdateTimer.Tick -= markersUpdateTimer_Tick;
                markersUpdateTimer.Dispose();
            }
            base.Dispose(disposing);
        }

		#region Properties
		/// <summary>
		/// Exposes the manager this chart draws for.
		/// </summary>
		public SlaveGraphManager SlaveManager
		{
			get
			{
				return slaveManager;
			}
		}
		#endregion

		/// <summary>
		/// The legend is updated on every resize because its placement depends on the chart size.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
            slaveManager.Legend.Update();
		}
        /// <summary>
        /// Fills only the plane area, PlaneSize at the client origin, with the chart color;
        /// OnPaintBackground already covers the rest.
        /// </summary>
        void FillChart(Graphics gfx)
		{
            Brush chartBrush = slaveManager.ResourceManager.ManagedBrush(slaveManager.ResourceSettings.chartColor, false);
            gfx.FillRectangle(chartBrush, new Rectangle(ClientRectangle.Location, slaveManager.LayoutManager.PlaneSize));
		}

		/// <summary>
		/// Draws grid lines at the layout's tick positions, in a coordinate system temporarily
		/// shifted to the client origin.
		/// </summary>
		void PaintGrid(Graphics gfx)
		{
			Pen gridPen = slaveManager.ResourceManager.ManagedPen(slaveManager.ResourceSettings.gridColor);
            int x = ClientRectangle.X;
            int y = ClientRectangle.Y;
            // Undone at the end of the method; because the catch block does not rethrow, the shift
            // is also removed after an overflow.
            gfx.TranslateTransform(x, y);

            DoubleTickList horTicklist = slaveManager.LayoutManager.HorTickList;
            DoubleTickList verTicklist = slaveManager.LayoutManager.VerTickList;
            try
            {
                // Vertical-axis ticks give horizontal lines across the full control width.
                foreach (DoubleTick dt in verTicklist.ticks)
                {
                    gfx.DrawLine(gridPen, 0, dt.pos, Width, dt.pos);
                }

                // Horizontal-axis ticks give vertical lines across the full control height.
                foreach (DoubleTick dt in horTicklist.ticks)
                {
                    gfx.DrawLine(gridPen, dt.pos, 0, dt.pos, Height);
                }
            }
            catch (OverflowException e)
            {
                // Tick positions that drawing cannot handle end up here; both tick lists and the
                // stack trace are logged at debug level and the grid is left partly drawn.
                garroVik.Log(Level.Debug, "FFTView: Chart.PaintGrid -> OverflowException");
                garroVik.Log(Level.Debug, "HorTickList:");
                garroVik.Log(Level.Debug, horTicklist.ToString());
                garroVik.Log(Level.Debug, "VerTickList:");
                garroVik.Log(Level.Debug, verTicklist.ToString());
                garroVik.Log(Level.Debug, e.StackTrace);
            }

            gfx.TranslateTransform(-x, -y);
		}

        /// <summary>
        /// Empty step after curve painting; DoPaint calls it on every active paint.
        /// </summary>
        void FinishGrid(Graphics gfx)
        {
        }

        /// <summary>
        /// Paints each curve clipped to the plane rectangle and shifted by the plane offset, first
        /// through GDI+ and then, unless Painter.GdiPlusOnly is set, through a raw GDI device
        /// context with the same transform and clip.
        /// </summary>
        void PaintCurves(Graphics gfx)
        {
            // regions
            System.Drawing.Region oldRegion = gfx.Clip.Clone();

            // The original transform and clip are restored before each paint path and after the
            // loop, so each curve starts from the caller's state.
            Matrix oldTransformation = gfx.Transform;
            Size axisTotalSize = slaveManager.LayoutManager.PlaneSize;

            // curves
            Matrix newTransformation = oldTransformation.Clone();
            // Plane offset plus the client origin; the clip rectangle below is in these shifted
            // coordinates, from (0,0) to PlaneSize.
            Size offset = slaveManager.LayoutManager.GetPlaneOffset(0) + new Size(this.ClientRectangle.Location);
            newTransformation.Translate(offset.Width, offset.Height);

            foreach (SlaveCurve curve in slaveManager.AcManager.Curves)
            {
                // Curves the legend has selected are drawn with the thick pen in both paint paths.
                bool legendBoldSelected = slaveManager.Legend.ShouldPaintThick(curve.GetCurveId());
                ////GDI+
                {
                    gfx.Transform = oldTransformation;
                    gfx.Clip = oldRegion;

                    gfx.Transform = newTransformation;
                    // Intersecting with the restored clip keeps any clip region set by the caller.
                    gfx.SetClip(new Region(new Rectangle(Point.Empty, axisTotalSize)), CombineMode.Intersect);
                    curve.Paint(gfx, 0, legendBoldSelected, false);
                }

                ////GDIHighQualityMonochrome
                {
                    gfx.Transform = oldTransformation;
                    gfx.Clip = oldRegion;

                    // Skips only the GDI pass for this curve; the loop continues with the next
                    // curve.
                    if (Painter.GdiPlusOnly) continue;
                    // The Graphics must not be used between GetHdc and ReleaseHdc;
                    // SaveDC/RestoreDC undo the advanced graphics mode, world transform and clip
                    // set here.
                    IntPtr dc = gfx.GetHdc();
                    int savedDC = Gdi32.SaveDC(dc);
                    Gdi32.SetGraphicsMode(dc, Gdi32.GM_ADVANCED); // enable world transforms
                    // Copies the same matrix used by the GDI+ pass so both passes draw at
                    // identical positions.
                    Gdi32.SetWorldTransform(dc, newTransformation.Elements);
                    Gdi32.IntersectClipRect(dc, 0, 0, axisTotalSize.Width, axisTotalSize.Height);
                    curve.Paint(dc, 0, legendBoldSelected, false);
                    Gdi32.RestoreDC(dc, savedDC);
                    gfx.ReleaseHdc(dc);
                }
            }

            gfx.Transform = oldTransformation;
            gfx.Clip = oldRegion;

            // Hook for derived charts, called after the transform and clip have been restored.
            PaintExtra(gfx);
        }

        /// <summary>
        /// Does nothing here; derived charts override it to draw on top of the curves.
        /// </summary>
        protected virtual void PaintExtra(Graphics gfx)
        {
        }

        /// <summary>
        /// When false, DoPaint still draws background and grid but skips the curves.
        /// </summary>
        protected bool paintData = true;
        /// <summary>
        /// Public so the chart can also be painted onto another Graphics, for example when
        /// printing; the Graphics state is saved and restored around the work.
        /// </summary>
        public virtual void DoPaint(Graphics gfx)
        {
            try
            {
                GraphicsState internalState = gfx.Save();
                // Speed over quality; antialiasing is switched off for background, grid and
                // curves.
                gfx.SmoothingMode = SmoothingMode.None;
                gfx.CompositingQuality = CompositingQuality.HighSpeed;
                // An inactive manager leaves the chart as painted by OnPaintBackground only.
                if (slaveManager.Active)
                {
                    try
                    {
                        FillChart(gfx);
                        // GeneralSettings must be a GraphSlaveGeneralSettings here, or the cast
                        // throws, which the outer catch logs and rethrows.
                        if (((GraphSlaveGeneralSettings)slaveManager.GeneralSettings).showGrid)
                            PaintGrid(gfx);
                        if(paintData)
                            PaintCurves(gfx);
                        FinishGrid(gfx);
                    }
                    catch (System.OverflowException o)
                    {
                        // Overflow while painting is logged and swallowed, so the paint ends
                        // normally with whatever was drawn so far.
                        garroVik.Log(Level.Debug, "FFTView: Chart.DoPaint -> OverflowException");
                        garroVik.Log(Level.Debug, o.StackTrace);
                    }
                }

                gfx.Restore(internalState);
            }
            catch (System.Exception e)
            {

                // Any other exception is logged with the current call stack and rethrown to
                // WinForms.
                garroVik.DebugFormat("Exception in paint of this chart " + e.Message +
                    "  Stack trace = " + System.Environment.StackTrace);
                throw;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DoPaint(e.Graphics);
        }

        /// <summary>
        /// Fills only the invalidated rectangle with the chart color, which is also the color
        /// FillChart uses for the plane.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
		{
            System.Drawing.Color backcol = slaveManager.ResourceSettings.chartColor;
            e.Graphics.FillRectangle(slaveManager.ResourceManager.ManagedBrush(backcol, false), e.ClipRectangle);
		}
        
		#region DragNDrop

		/// <summary>
		/// No drop effect shows the default cursors, Copy shows the resource manager's copy cursor
		/// and every other effect shows the arrow.
		/// </summary>
		protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
		{
			if(e.Effect == DragDropEffects.None)
			{
				e.UseDefaultCursors = true;
				return;
			}
					
			e.UseDefaultCursors = false;
			if(e.Effect == DragDropEffects.Copy)
			{
				Cursor.Current = slaveManager.ResourceManager.DragCopyCursor;
				return;
			}
			Cursor.Current = Cursors.Arrow;
		}


		/// <summary>
		/// Each drag event goes first to the slave manager for legend drags and then to the
		/// all-slaves manager; entering is reported to the latter as a drag-over.
		/// </summary>
		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			slaveManager.OnDragEnterFromLegend(drgevent);
            slaveManager.AllSlavesManager.OnDragOver(drgevent);
		}

		/// <summary>
		/// Drops are offered to both managers in the same order as the other drag events.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			slaveManager.OnDragDropFromLegend(drgevent);
            slaveManager.AllSlavesManager.OnDragDrop(drgevent);
		}

		/// <summary>
		/// Unlike enter and drop, the base handler runs first so DragOver subscribers are notified
		/// before the managers.
		/// </summary>
		protected override void OnDragOver(DragEventArgs drgevenOndragOvert)
		{
			base.OnDragOver(drgevenOndragOvert);
			slaveManager.OnDragOverFromLegend(drgevenOndragOvert);
            slaveManager.AllSlavesManager.OnDragOver(drgevenOndragOvert);
		}
		#endregion

        /// <summary>
        /// Press location of a zoom drag; OnMouseUp replaces it with the clamped start point before
        /// zooming.
        /// </summary>
        protected Point pMouseDown;
        /// <summary>
        /// Operation chosen at left-button press; mouse moves and the release act on it, and every
        /// release resets it to None.
        /// </summary>
        protected MouseOperation leftMouseMode = MouseOperation.None;
        /// <summary>
        /// Copy of the layout's front-plane rectangle taken at press time; zoom points are clamped
        /// to it and the rubber band is cut to it.
        /// </summary>
        protected Rectangle frontPlaneBounds = new Rectangle();
        /// <summary>
        /// Non-null only while a zoom rectangle is being shown.
        /// </summary>
        RubberBand zoomRubberBand = null;

        /// <summary>
        /// Takes focus so Shift and Control reach the key handlers, marks this slave selected, and
        /// for the left button chooses the operation from the cursor the previous mouse move set.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // While the view drags its drag line, presses here are ignored completely.
            if (slaveManager.View.IsDraggingDragLine()) return;

            if(!Focused)
                Focus();

            slaveManager.SetSelected(true);
            if (e.Button == MouseButtons.Left)
            {
                leftMouseMode = MouseOperation.None;
                if (Cursor == Cursors.NoMove2D)
                {
                    // should not happen
                }
                else if (Cursor == QualeliaCursors.DragAnalog)
                {
                    // The DragAnalog cursor means the legend was under the pointer; the legend can
                    // still decline and then no operation starts.
                    if (slaveManager.Legend.WantsToHandleMouseDown(e))
                    {
                        leftMouseMode = MouseOperation.Legend;
                        slaveManager.Legend.LeftMouseDown(e);
                        return;
                    }
                }
                else if (Cursor == Cursors.SizeNS
                    || Cursor == Cursors.SizeWE)
                {
                    // The resize cursors mean the last move found an interactive marker, which was
                    // stored then in draggedInteractiveMarker.
                    if (slaveManager.MarkerManager != null)
                    {
                        leftMouseMode = MouseOperation.DragInteractiveMarker;
                        return;
                    }
                }
                else // zooming
                {
                    // Any other cursor starts a zoom, but only if the press lies inside the front
                    // plane.
                    frontPlaneBounds = slaveManager.LayoutManager.FrontPlaneBounds;
                    if (frontPlaneBounds.Contains(e.Location))
                    {
                        leftMouseMode = MouseOperation.Zooming;
                        pMouseDown = e.Location;
                    }
                }
            }
        }

        /// <summary>
        /// Replays a mouse move for this chart while the pointer is over the shared scroll panel
        /// but not over this chart, and not while this slave, the slave set or the view's drag line
        /// is being dragged.
        /// </summary>
        public void ForceOnMouseMove(MouseEventArgs e)
        {
            // Is the mouse over our ManualScrollPanel and not over this Chart??
            // If so, forward OnMouseMove 
            LayoutControls.ManualScrollPanel panel = slaveManager.AllSlavesManager.ScrollPanel;
            if (panel == null) return;
            // Panel membership is tested with the event location, while the check against this
            // chart uses the real cursor position.
            Point mousePosition_screen = this.PointToScreen(e.Location);
            Point mousePosition_inPanel = panel.PointToClient(mousePosition_screen);
            if (!panel.ClientRectangle.Contains(mousePosition_inPanel))
                return;
            Point mousePosition = this.PointToClient(Cursor.Position);
            if (this.ClientRectangle.Contains(mousePosition))
                return;
            if (slaveManager.IsDragging()) return; // no force if in the middle of a drag
            if (slaveManager.AllSlavesManager.IsDragging()) return; // no force if in the middle of a drag
            if (slaveManager.View.IsDraggingDragLine()) return; // no force if in the middle of a drag

            // else: here force an OnMouseMove(...)! 
            OnMouseMove(e);
        }

        /// <summary>
        /// Replays a buttonless mouse move at the current cursor position so the cursor choice and
        /// hover effects are re-evaluated.
        /// </summary>
        public void ForceOnMouseMove()
        {
            Point mousePosition = this.PointToClient(Cursor.Position);
            MouseEventArgs e = new MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, mousePosition.X, mousePosition.Y, 0);
            OnMouseMove(e);
        }

        /// <summary>
        /// Core move handling; it picks the cursor to show through newCursor and drives the
        /// operation chosen at press time.
        /// </summary>
        protected virtual void OnMouseMove(MouseEventArgs e, ref Cursor newCursor)
        {
            // exclude what should not be taken care of now
            if (slaveManager.View.IsDraggingDragLine()) return;
            // Drag-line drags of the slave set or this slave also suspend all hover and drag
            // handling here.
            if (slaveManager.AllSlavesManager.draggingDragLine) return;
            if (slaveManager.draggingDragLine) return;

            if (e.Button == MouseButtons.None)
            {
                // Hover priority: legend, then marker body, then rotatable marker label; the first
                // match sets the cursor and OnMouseDown later reads it.
                newCursor = QualeliaCursors.BlackCross;
                if (slaveManager.Legend.MouseMove(e))
                    newCursor = QualeliaCursors.DragAnalog;
                else if (slaveManager.MarkerManager != null && 
                    slaveManager.MarkerManager.MouseOverInteractiveMarker(e, out draggedInteractiveMarker))
                    newCursor = slaveManager.LayoutManager.BaseAlign == Orientation.Horizontal ? Cursors.SizeWE : Cursors.SizeNS;
                else if(slaveManager.MarkerManager != null && slaveManager.View.CanRotateLabelOfInteractiveMarker() && 
                    slaveManager.MarkerManager.MouseOverInteractiveMarkerLabel(e.Location))
                    newCursor = Cursors.Arrow;
                else if (slaveManager.MarkerManager != null && newCursor == QualeliaCursors.BlackCross)
                    slaveManager.MarkerManager.HandleMouseMove();
            }
            else if (e.Button == MouseButtons.Left)
            {
                if (leftMouseMode == MouseOperation.Legend)
                    slaveManager.Legend.LeftMouseDrag(e);
                else if (leftMouseMode == MouseOperation.ChangingPerspective)
                { }
                else if (leftMouseMode == MouseOperation.DragInteractiveMarker)
                {
                    // The first drag move calls the tick handler directly, which moves the marker
                    // and starts the timer; later moves rely on the timer until it is stopped.
                    if (!markersUpdateTimer.Enabled)
                    {
                        UpdateMarkerUpdateTimerInterval();
                        markersUpdateTimer_Tick(null, null);
                    }
                }
                else if (leftMouseMode == MouseOperation.Zooming)
                {
                    newCursor = QualeliaCursors.BlackCross;
                    Point pTo, pFrom;
                    // Both points come back clamped to the front plane; with Shift held they span
                    // the full plane height.
                    GetZoomPoints(out pTo, e, out pFrom, false);

                    Rectangle zoomRect = Rectangle.Empty;
                    // Normalises to a positive size whatever the drag direction; from (50,40) to
                    // (30,45) gives X=30, Width=20, Y=40, Height=5.
                    if (pTo.X < pFrom.X)
                    {
                        zoomRect.X = pTo.X;
                        zoomRect.Width = pFrom.X - pTo.X;
                    }
                    else
                    {
                        zoomRect.X = pFrom.X;
                        zoomRect.Width = pTo.X - pFrom.X;
                    }
                    if (pTo.Y < pFrom.Y)
                    {
                        zoomRect.Y = pTo.Y;
                        zoomRect.Height = pFrom.Y - pTo.Y;
                    }
                    else
                    {
                        zoomRect.Y = pFrom.Y;
                        zoomRect.Height = pTo.Y - pFrom.Y;
                    }
                    zoomRect.Intersect(frontPlaneBounds);
                    // The band appears only once the box is wider or taller than 10 pixels, then
                    // keeps following even if it shrinks; smaller drags stay clicks.
                    if (zoomRect.Width > 10 || zoomRect.Height > 10 || zoomRubberBand != null)
                    {
                        if (zoomRubberBand == null)
                        {
                            // Updates are paused and legend visuals stalled while the band is
                            // shown; the matching UnPause happens on release.
                            slaveManager.Pause(1);
                            slaveManager.Legend.ChangeStallVisualUpdates(true);

                            Color backcol = slaveManager.ResourceSettings.chartColor;
                            // White on a black background, black otherwise, then adjusted so it
                            // stays visible against the chart color.
                            System.Drawing.Color selCol = (backcol.ToArgb() == Color.Black.ToArgb()) ? Color.White : Color.Black;
                            selCol = PrintHelper.EnsureVisibility(selCol, backcol);

                            zoomRubberBand = new RubberBand(slaveManager.OlwManager, ClientRectangle, pMouseDown, selCol, 2);
                        }
                        zoomRubberBand.MoveTo(zoomRect);
                    }
                }
            }
        }

        /// <summary>
        /// Marker found by the last buttonless hover; both the timer ticks and the release move
        /// this marker.
        /// </summary>
        SlaveMarker draggedInteractiveMarker;

        /// <summary>
        /// Lets the core handler and any override pick a cursor, then applies it only when
        /// ChartBase.ShouldChangeCursor and SureToChangeCursor both agree.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Cursor newCursor = Cursor;
            OnMouseMove(e, ref newCursor);
            // set correct cursor AFTER OnMouseMove so subclasses can change this afterwards
            // but beware to not change to a wrong cursor (e.g. image cursor)
            
            if (ChartBase.ShouldChangeCursor(this, slaveManager.AllSlavesManager.View) && SureToChangeCursor(e.Location))
                Cursor = newCursor;

            // Read through GetLastMouseLocation by code outside this control.
            lastMouseLocation = e.Location; // Needed for marker interaction outside Graph control!

            slaveManager.AdditionalLegend?.OnMouseMove();
        }

        /// <summary>
        /// Lets a derived chart veto the cursor change at a given position; this base version
        /// always allows it.
        /// </summary>
        protected virtual bool SureToChangeCursor(Point mousePosition)
        {
            return true;
        }

        /// <summary>
        /// Returns the two corners of the zoom box, each clamped into frontPlaneBounds; with
        /// exactly Shift held, the box keeps the drag's X span but covers the whole plane height.
        /// </summary>
        void GetZoomPoints(out Point pTo, MouseEventArgs e, out Point pFrom, bool bToScreenCoordinates)
        {
            // Exact comparison: Shift combined with Control or Alt falls back to the free
            // rectangle.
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
                pTo = this.PointToScreen(pTo);
                pFrom = this.PointToScreen(pFrom);
            }
            // Clamping example: with the plane from X=20 to Right=220, a pointer at X=250 gives
            // 220 and one at X=5 gives 20.
            pTo.X = Math.Max(frontPlaneBounds.X, Math.Min(frontPlaneBounds.Right, pTo.X));
            pFrom.X = Math.Max(frontPlaneBounds.X, Math.Min(frontPlaneBounds.Right, pFrom.X));
            pTo.Y = Math.Max(frontPlaneBounds.Y, Math.Min(frontPlaneBounds.Bottom, pTo.Y));
            pFrom.Y = Math.Max(frontPlaneBounds.Y, Math.Min(frontPlaneBounds.Bottom, pFrom.Y));
        }

        /// <summary>
        /// Ends the operation chosen at press: finishes a marker drag, applies a rubber-band zoom
        /// or treats a click as a label rotation; a right release builds and shows the context
        /// menu.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (slaveManager.View.IsDraggingDragLine()) return;
            
            if (e.Button == MouseButtons.Left)
            {
                if (leftMouseMode == MouseOperation.DragInteractiveMarker)
                {
                    if (slaveManager.MarkerManager != null)
                    {
                        // The timer is stopped first so no pending tick moves the marker after
                        // this final move at the release position.
                        markersUpdateTimer.Stop();
                        // Holding Control passes the force flag to the marker move, here and in
                        // the timer ticks.
                        bool moveTimeMarkerForce = ((ModifierKeys & Keys.Control) == Keys.Control);
                        slaveManager.MarkerManager.MoveInteractiveMarker (e, draggedInteractiveMarker, moveTimeMarkerForce);
                    }
                }
                else if (leftMouseMode == MouseOperation.Zooming)
                {
                    // test if he clicked on the label, if so, rotate label
                    if (pMouseDown == e.Location && slaveManager.MarkerManager != null && slaveManager.MarkerManager.MouseOverInteractiveMarkerLabel(e.Location))
                        slaveManager.View.AdvanceInteractiveLabelState();

                    if (zoomRubberBand != null)
                    {
                        zoomRubberBand.Dispose();
                        zoomRubberBand = null;
                        AxisBase baseAxis = slaveManager.AbManager.BaseAxis;
                        List<AxisValue> valAxes = slaveManager.AcManager.ValueAxes;
                        Point pTo;
                        // Overwrites pMouseDown with the clamped start point, which the axis zoom
                        // calls below use.
                        GetZoomPoints(out pTo, e, out pMouseDown, false); //named pMouseDown but pMouseSomething actually; ByRef therefore !!!
                        slaveManager.UnPause(1, false); 
                        Point topLeft = frontPlaneBounds.Location;
                        // do the real zooming only on mouse up, not on mouse move
                        using (Graphics gfx = CreateGraphics())
                        {
                            // Offsets are relative to the plane's left edge; an offset of exactly
                            // 0 is passed as -1.
                            int fromX = pMouseDown.X - topLeft.X; if (fromX == 0) fromX = -1;
                            int toX = pTo.X - topLeft.X; if (toX == 0) toX = -1;
                            baseAxis.Zoom(fromX, toX, true);
                            // The base axis is recalculated before the value axes zoom and before
                            // layout, so both use the new horizontal range.
                            slaveManager.AbManager.CalcAxes(gfx);
                            // A Shift release zooms only the base axis, which matches the
                            // full-height band drawn with Shift.
                            if (Control.ModifierKeys != Keys.Shift)
                            {
                                foreach(var a in valAxes)
                                    a.Zoom(pMouseDown.Y - topLeft.Y, pTo.Y - topLeft.Y, true);
                            }
                            HashSet<IGraphManager> toDrag = new HashSet<IGraphManager>();
                            slaveManager.LayoutManager.DoLayout(gfx, toDrag);
                            if (slaveManager.MarkerManager != null)
                            {
                                // update time markers by using the other part of the chart
                                slaveManager.UpdateScaleDependentThings();
                            }

                            slaveManager.CalcPaintData();
                            slaveManager.Invalidate();
                        }
                        slaveManager.OnRectZoom();
                    }

                    // Runs for every zoom-mode release, including clicks that never showed a band.
                    slaveManager.View.Invalidate(false);
                    leftMouseMode = MouseOperation.None;
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                // One menu instance is reused; its items are cleared and rebuilt on every right
                // release so enabled and checked states are current.
                if (menu == null)
                    menu = new ContextMenuStrip();

                menu.Items.Clear();
                // The legend adds its own entries first, depending on the release point.
                slaveManager.Legend.AddProperties(menu, e);

                {
                    ToolStripMenuItem item = new ToolStripMenuItem(Resources.ZoomUndoPopup, ResourceSettings.ToolbarImages.Images[1], new System.EventHandler(this.slaveManager.ZoomUndo));
                    // Undo and clear are offered only while the chart is zoomed.
                    item.Enabled = slaveManager.IsZoomed();
                    item.ShortcutKeyDisplayString = "F3";
                    menu.Items.Add(item);
                }
                {
                    ToolStripMenuItem item = new ToolStripMenuItem(Resources.ZoomClearPopup, ResourceSettings.ToolbarImages.Images[2], new System.EventHandler(this.slaveManager.ZoomClear));
                    item.Enabled = slaveManager.IsZoomed();
                    item.ShortcutKeyDisplayString = "F4";
                    menu.Items.Add(item);
                }
                {
                    ToolStripMenuItem item = new ToolStripMenuItem(Resources.AutoScaleAllYAxes, ResourceSettings.ToolbarImages.Images[10], new System.EventHandler(slaveManager.AutoScale));
                    item.ShortcutKeyDisplayString = "F5";
                    menu.Items.Add(item);
                }
                {
                    ToolStripMenuItem item = new ToolStripMenuItem(Resources.RestoreManualXYScale, ResourceSettings.ToolbarImages.Images[0], new System.EventHandler(slaveManager.ManualScale));
                    item.Enabled = slaveManager.CanDoManualScale(true, true, false);
                    menu.Items.Add(item);
                }

                menu.Items.Add(new ToolStripSeparator());
                {
                    ToolStripMenuItem item = new ToolStripMenuItem(Resources.ShowMainWindow, null, (o, r) => { slaveManager.View.BtnShowHideMainWindowClick(); });
                    item.Checked = !slaveManager.View.Manager.LayoutManager.MainWindowInvisible;
                    menu.Items.Add(item);
                }
                {
                    ToolStripMenuItem item = new ToolStripMenuItem(Resources.ShowToolbar, null, ShowToolbarClick);
                    item.Checked = slaveManager.View.ShowToolbar;
                    // The toolbar can only be toggled while the main window is visible.
                    item.Enabled = !slaveManager.View.Manager.LayoutManager.MainWindowInvisible;
                    menu.Items.Add(item);
                }

                menu.Items.Add(new ToolStripSeparator());

                {
                    ToolStripMenuItem item = new ToolStripMenuItem(Resources.ShowLegend, null, ShowLegendClick);
                    item.Checked = ((GraphSlaveGeneralSettings)slaveManager.GeneralSettings).showLegend;
                    menu.Items.Add(item);
                }
                menu.Items.Add(new ToolStripSeparator());

                // visualize table
                if (slaveManager.HasTableManagers)
                {
                    ToolStripMenuItem item = new ToolStripMenuItem(Resources.VisualizeTable, null, VisualizeTableClick);
                    item.Checked = slaveManager.TableVisible;
                    menu.Items.Add(item);

                    if (slaveManager.TableVisible)
                    {
                        item = new ToolStripMenuItem(Resources.VisualizeGraph, null, VisualizeGraphClick);
                        item.Checked = slaveManager.GraphVisible;
                        menu.Items.Add(item);
                    }
                    menu.Items.Add(new ToolStripSeparator());
                }

                {
                    ToolStripMenuItem item = new ToolStripMenuItem(Resources.FixedSlaveHeight, null, slaveManager.FixedSlaveHeightClick);
                    // Checked when the manager reports a forced height above zero.
                    item.Checked = slaveManager.ForcedHeight > 0;
                    menu.Items.Add(item);
                }
                {
                    ToolStripMenuItem item = new ToolStripMenuItem(Resources.SpaceSlavesEqually, null, slaveManager.SpaceSlavesEquallyClick);
                    menu.Items.Add(item);
                }

                menu.Items.Add(new ToolStripSeparator());

                // Derived charts may replace the Signals submenu that the base version adds here.
                AddOtherToContextMenuStrip();

                {
                    ToolStripMenuItem item = new ToolStripMenuItem(Resources.Properties + "...", Icons.Gui.Standard.Images.Settings(16), new System.EventHandler(slaveManager.OnShowProperties));
                    // The properties item targets the curve the legend reports under the pointer,
                    // or the whole slave if the index is out of range, such as -1.
                    int curveIndex = slaveManager.Legend.RightMouseUp(e);
                    if (curveIndex >= 0 && curveIndex < slaveManager.AcManager.Curves.Count)
                    {
                        item.Tag = slaveManager.AcManager.Curves[curveIndex];
                    }
                    else
                    {
                        item.Tag = slaveManager;
                    }
                    // Properties cannot be opened while the view is locked.
                    item.Enabled = ! slaveManager.View.IsLocked();
                    menu.Items.Add(item);
                }

                menu.Show(PointToScreen(e.Location));
            }

            leftMouseMode = MouseOperation.None;
        }

        /// <summary>
        /// Makes this chart the manager's wheel handler while the pointer is over it.
        /// </summary>
        protected override void OnMouseEnter(EventArgs args)
        {
            slaveManager.MouseWheelHandler = this;
            slaveManager.OnMouseEnterChart();
            base.OnMouseEnter(args);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Clears the wheel handler only if no other chart has taken it since this one entered.
            if (slaveManager.MouseWheelHandler == this)
                slaveManager.MouseWheelHandler = null;

            // Leaving the chart stops timer-driven marker movement; a still-running drag resumes
            // on the next left-button move.
            markersUpdateTimer.Stop();

            slaveManager.AllSlavesManager.View.Manager.AdditionalLegend?.OnMouseMove();

            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Timer callback and first-move entry: moves the dragged marker to the current cursor
        /// position, times that move, re-derives the interval and restarts the timer.
        /// </summary>
        void markersUpdateTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first prevents a new tick while a slow marker move is still running.
            markersUpdateTimer.Stop();
            if (leftMouseMode == MouseOperation.DragInteractiveMarker
                && draggedInteractiveMarker != null)
            {
                // The live cursor position is used instead of an event position, since calls come
                // from the timer or with null arguments.
                Point mousePosition = this.PointToClient(Cursor.Position);
                System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();

                watch.Start();
                {
                    bool moveTimeMarkerForce = ((ModifierKeys & Keys.Control) == Keys.Control);
                    slaveManager.MarkerManager.MoveInteractiveMarker(mousePosition, draggedInteractiveMarker, moveTimeMarkerForce);
                }
                // This duration feeds the next interval, e.g. 100 ms here gives a 150 ms interval.
                int timespent = (int)(watch.Elapsed.TotalMilliseconds);

                UpdateMarkerUpdateTimerInterval(timespent);
                nbTicksForMarkerMovement = DateTime.Now.Ticks;
            }
            // Restarts even when no marker drag is active; OnMouseUp and OnMouseLeave are what
            // stop the timer.
            markersUpdateTimer.Start();
        }

        /// <summary>
        /// Adds a Signals submenu with one checkable, colored entry per curve described by the
        /// view; checked entries are curves this slave already shows.
        /// </summary>
        protected virtual void AddOtherToContextMenuStrip()
        {
            // Relies on OnMouseUp having created menu before calling this.
            System.Diagnostics.Debug.Assert(menu != null);

            List<CurveMetadata> md = slaveManager.View.GetCurvesMetadata();
            ToolStripMenuItem[] subList = new ToolStripMenuItem[md.Count];
            for (int i = 0; i < md.Count; i++)
            {
                CurveMetadata curMdT = md[i];
                subList[i] = new ToolStripMenuItem(curMdT.SignalText,
                    null, new EventHandler(CurveItemClicked));
                subList[i].Tag = curMdT;
                // The text color comes from the shared color pool by the curve's color index,
                // matching the curve color.
                subList[i].ForeColor = slaveManager.ResourceSettings.colorPool[curMdT.ColorIndex];
                if (slaveManager.AcManager.HasCurveWithCurveId(curMdT.CurveId))
                    subList[i].Checked = true;
                else
                    subList[i].Checked = false;
            }
            curvesToolstrip = new ToolStripMenuItem(Resources.Signals, null, subList);
            curvesToolstrip.Enabled = true;
            menu.Items.Add(curvesToolstrip);
            // While the pointer is in the submenu, auto-close is switched off so several signals
            // can be toggled without the menu closing.
            curvesToolstrip.DropDown.MouseEnter += DropDown_MouseEnter;
            curvesToolstrip.DropDown.MouseLeave += DropDown_MouseLeave;

            menu.Items.Add(new ToolStripSeparator());
        }

        /// <summary>
        /// Restores auto-close for the submenu and the whole menu once the pointer leaves the
        /// submenu.
        /// </summary>
        private void DropDown_MouseLeave(object sender, EventArgs e)
        {
            curvesToolstrip.DropDown.AutoClose = true;
            menu.AutoClose = true;
        }

        private void DropDown_MouseEnter(object sender, EventArgs e)
        {
            curvesToolstrip.DropDown.AutoClose = false;
            menu.AutoClose = false;
        }

        /// <summary>
        /// Flips the check mark at once and keeps both menus open, then adds or removes the curve
        /// in the slave.
        /// </summary>
        private void CurveItemClicked(object sender, EventArgs e)
        {
            ToolStripMenuItem parentItem = (sender as ToolStripMenuItem);
            if (parentItem.Tag is CurveMetadata)
            {
                curvesToolstrip.DropDown.AutoClose = false;
                menu.AutoClose = false;
                parentItem.Checked = !parentItem.Checked;
                parentItem.Invalidate();
                AddOrRemoveCurve(sender, e);
            }
        }

        /// <summary>
        /// Toggles a curve by the CurveId in the item's tag: an existing curve is removed and
        /// AfterCurveRemovedOrAdded is called, otherwise AddCurve adds it.
        /// </summary>
        void AddOrRemoveCurve(object sender, EventArgs args)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item == null)
                return;
            CurveMetadata md = item.Tag as CurveMetadata;
            if (md != null)
            {
                if (slaveManager.AcManager.HasCurveWithCurveId(md.CurveId))
                {
                    slaveManager.AcManager.Remove(slaveManager.AcManager.GetCurveWithId(md.CurveId));
                    slaveManager.AfterCurveRemovedOrAdded();
                }
                else
                {
                    slaveManager.AddCurve(md.CurveId);
                }

            }
        }

        /// <summary>
        /// Toggles the toolbar through the view owned by the all-slaves manager.
        /// </summary>
        void ShowToolbarClick(object sender, EventArgs e)
        {
            slaveManager.AllSlavesManager.View.SwitchToolbarVisibility();
        }

        /// <summary>
        /// Flips the showLegend setting, lets the legend collect the needed follow-up work into a
        /// SettingsActions, and has the manager perform it.
        /// </summary>
        private void ShowLegendClick(object sender, EventArgs e)
        {
            ((GraphSlaveGeneralSettings)slaveManager.GeneralSettings).showLegend = !((GraphSlaveGeneralSettings)slaveManager.GeneralSettings).showLegend;
            SettingsActions actions = new SettingsActions(false, false);
            slaveManager.Legend.ApplySettings(actions);
            slaveManager.PerformActions(actions);
        }

        /// <summary>
        /// Toggles the slave's table view from the menu.
        /// </summary>
        public void VisualizeTableClick(object sender, System.EventArgs e)
        {
            slaveManager.ShowSlaveTable(!slaveManager.TableVisible);
        }

        /// <summary>
        /// Toggles the graph view while the table is shown.
        /// </summary>
        public void VisualizeGraphClick(object sender, System.EventArgs e)
        {
            slaveManager.ShowSlaveGraph(!slaveManager.GraphVisible);
        }

        /// <summary>
        /// slaveManager is assigned only after the base constructor, so it and its owners are
        /// checked before asking the view to select a graph.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (slaveManager != null && slaveManager.AllSlavesManager != null && slaveManager.AllSlavesManager.View != null)
            {
                slaveManager.AllSlavesManager.View.TryToSelectOneGraph();
            }
        }

        /// <summary>
        /// The wheel acts only with Control held: a positive delta calls the manager's up handler,
        /// a negative one its down handler, and a zero delta does nothing.
        /// </summary>
        public void HandleMouseWheel(int delta)
        {
            if (ModifierKeys.HasFlag(Keys.Control))
            {
                if (delta > 0)
                    slaveManager.MouseWheelUpWithControl();
                else if (delta < 0)
                    slaveManager.MouseWheelDownWithControl();
            }
        }



        /// <summary>
        /// Remember whether Shift and Control are already down, so key auto-repeat does not redo
        /// the work below.
        /// </summary>
        bool shiftWasDown = false;
        bool controlWasDown = false;
        /// <summary>
        /// On the first Shift press of a zoom drag, a left-button move at the cursor is replayed so
        /// the band switches to the full-height shape; the first Control press repaints.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // shift down while zooming -> fake a mouse move to update the zoom area
            bool shiftDownProcessed = e.KeyCode == Keys.ShiftKey;
            if (!shiftWasDown && shiftDownProcessed && leftMouseMode == MouseOperation.Zooming)
            {
                Point mousePosition = this.PointToClient(Cursor.Position);
                MouseEventArgs emov = new MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 0,
                    mousePosition.X, mousePosition.Y, 0);
                OnMouseMove(emov);
            }

            if (shiftDownProcessed)
            {
                shiftWasDown = true;
            }

            bool controlDownProcessed = e.KeyCode == Keys.ControlKey;
            if (!controlWasDown && controlDownProcessed)
            {
                Invalidate();
                controlWasDown = true;
            }
        }

        /// <summary>
        /// Releasing Shift during a zoom replays a move so the band returns to the free rectangle;
        /// releasing Control clears its flag and repaints.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            // shift up while zooming ->fake a mouse move to update
            if (e.KeyCode == Keys.ShiftKey)
            {
                if (leftMouseMode == MouseOperation.Zooming)
                {
                    Point mousePosition = this.PointToClient(Cursor.Position);
                    MouseEventArgs emov = new MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 0,
                        mousePosition.X, mousePosition.Y, 0);
                    OnMouseMove(emov);
                }
            }

            bool shiftUpProcessed = e.KeyCode == Keys.ShiftKey;
            if (shiftUpProcessed)
            {
                shiftWasDown = false;
            }

            bool controlDownProcessed = e.KeyCode == Keys.ControlKey;
            if (controlDownProcessed)
            {
                controlWasDown = false;
                Invalidate();
            }
        }

        /// <summary>
        /// Last position seen by OnMouseMove, in client coordinates.
        /// </summary>
        protected Point lastMouseLocation = new Point();

        /// <summary>
        /// Returns the position stored by the last mouse move on this chart, even when the pointer
        /// has since left it.
        /// </summary>
        public Point GetLastMouseLocation()
        {
            return lastMouseLocation;
        }
    }
}
