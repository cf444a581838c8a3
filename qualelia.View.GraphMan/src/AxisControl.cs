/*
 * A Windows Forms control that draws one graph axis and lets the user change its scale by
 * dragging, by holding the mouse on the zoom area, or with the mouse wheel. During a drag or timed
 * zoom it paints a cloned layout and a working scale held in interactiveLayout and
 * interactiveScale, leaving the axis's own layout alone; a left mouse-up writes the working scale
 * back to axis.Zoomed. OnMouseDown creates that interactive state, which later moves, timer ticks
 * and painting rely on. The manager's MouseWheelHandler points at this control while the mouse is
 * over it.
 */
using qualelia.Utility;
using qualelia.View.GraphMan.Common;
using qualelia.View.Utility;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.GraphMan
{
	internal class AxisControl : CustomPrintControlChild, IMouseWheelHandler
	{
		readonly Axis axis;
		/// <summary>
		/// Scale being edited during a drag or timed zoom; it is written back to axis.Zoomed on
		/// left mouse-up only when it differs.
		/// </summary>
		Scale interactiveScale;
		AxisLayout interactiveLayout;
		/// <summary>
		/// Last mouse position in client coordinates; Drag gets it together with the new position,
		/// so each move applies only the step since the previous event.
		/// </summary>
		Point reference;
		bool dragging;
		Timer zoomTimer;

		public AxisControl(Axis axis)
			: base(axis.Manager)
		{
			this.axis = axis;
			dragging = false;
			interactiveScale = null;
			interactiveLayout = null;
			zoomTimer = new Timer();
			// While the button is held over the zoom area, a zoom step runs every 50 ms;
			// OnMouseDown starts the timer and OnMouseUp stops it.
			zoomTimer.Interval = 50;
			zoomTimer.Enabled = false;
			zoomTimer.Tick += new EventHandler(zoomTimer_Tick);
			// Opaque skips background erasing, so each paint must cover the whole client area.
			SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			reference = PointToClient(Cursor.Position);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Clears the wheel handler only if it still points here, so a handler set by
				// another control is kept.
				if (axis != null && axis.Manager != null && axis.Manager.MouseWheelHandler == this)
					axis.Manager.MouseWheelHandler = null;

                if (zoomTimer != null)
                {
                    zoomTimer.Tick -= new EventHandler(zoomTimer_Tick);
                    zoomTimer.Dispose();
                    zoomTimer = null;
                }
			}

			base.Dispose(disposing);
		}

		void RefreshScale()
		{
			// Lays out the interactive copy again for the changed scale and repaints; axis.layout
			// is untouched until mouse-up.
			Graphics graphics = CreateGraphics();
			interactiveLayout.OnLayout(graphics, interactiveScale);
			graphics.Dispose();
			Invalidate();
		}

		protected virtual Rectangle RectZoom
		{
			get { return axis.layout.RectZoom; }
		}

		protected virtual Rectangle RectAutoScale
		{
			get
			{
				// The auto-scale button is an 8x8 square inside the zoom area, 14 pixels along the
				// axis and 5 across; a vertical zoom area at (0,0) gives (5,14,8,8).
				Rectangle zoom = RectZoom;
				if (axis.layout.IsVertical)
				{
					return new Rectangle(zoom.X + 5, zoom.Y + 14, 8, 8);
				}

				return new Rectangle(zoom.X + 14, zoom.Y + 5, 8, 8);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			PaintAxis(e.Graphics, ClientRectangle);
		}

		public void PaintAxis(Graphics g, Rectangle rect)
		{
			// Paints the pending scale while the user is still dragging or zooming.
			if (dragging || zoomTimer.Enabled)
            {
				interactiveLayout.OnPaint(g, rect);
			}
			else
			{
				axis.layout.OnPaint(g, rect);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{			
			//zwijgen voor de 'Y' as als deze uitgeschakeld is.
			YAxis yaxis = axis as YAxis;
			if( yaxis != null && axis.Manager.Config.DisableYAxes )
				return;

			if (axis.Manager.AllowInteraction && axis.AllowScaleChanges)
			{
				if (!dragging && !zoomTimer.Enabled)
				{
					ZoomDirection zoomDir = ZoomDirection.None;
					// In realtime the X axis, and any Y axis with no analog channels, is only
					// panned, so the zoom cursor and zoom highlight are not shown.
					if ((axis is XAxis && axis.Manager.Realtime) || 
						(yaxis	!= null && 0 == yaxis.NrAnalog)) // dig kanaal assen niet schalen grootte in realtime, we gaan toch niet zoomen
					{
						if (Cursor != Cursors.Arrow)
							Cursor = Cursors.Arrow;
					}
					else
					{
						if (Cursor != GdiResources.cursors[(int)HandIndex.zoom])
							Cursor = GdiResources.cursors[(int)HandIndex.zoom];
						if (RectZoom.Contains(e.X, e.Y))
							zoomDir = ZoomDirection.Show;
					}
					
					// Repaints only when SetZoomDirection returns true.
					if (axis.layout.SetZoomDirection(zoomDir))
						Invalidate();
				}

				if (dragging)
				{
					if (interactiveLayout.Drag(interactiveScale, reference, new Point(e.X, e.Y)))
						RefreshScale();
				}
				// Updated on every move, even without a drag, so the next drag step is measured
				// from the latest position.
				reference.X = e.X;
				reference.Y = e.Y;
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if (axis.Manager.MouseWheelHandler == this)
				axis.Manager.MouseWheelHandler = null;

			ZoomDirection zoomDir = ZoomDirection.None;
			if (axis.layout.SetZoomDirection(zoomDir))
				Invalidate();

			base.OnMouseLeave(e);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			axis.Manager.MouseWheelHandler = this;

			base.OnMouseEnter(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Releasing any button ends both the drag and the timed zoom.
			zoomTimer.Enabled = false;
			dragging = false;
			if (e.Button == MouseButtons.Left)
			{
				if (Capture)
				{
					Capture = false;
					// If the scale is unchanged, interactiveScale and interactiveLayout keep their
					// values until the next mouse-down replaces them.
					if (!axis.Zoomed.Equals(interactiveScale))
					{
						axis.Zoomed = interactiveScale;
						interactiveScale = null;
						interactiveLayout = null;
					}
				}
			}
			else if (e.Button == MouseButtons.Right)
			{
				axis.Manager.OnShowPopup(axis, PointToScreen(new Point(e.X, e.Y)));
			}
			base.OnMouseUp(e);

		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			//zwijgen voor de 'Y' as als deze uitgeschakeld is.
			YAxis yaxis = axis as YAxis;
			if (yaxis != null && axis.Manager.Config.DisableYAxes)
				return;

			//select the current graph of the Y-axs that is selected
			if (axis.Manager.AllowInteraction)
			{
				// Any button on a Y axis selects that axis's graph, even when scale changes are
				// not allowed.
				if (yaxis != null)
				{
					Graph graph = yaxis.Graph;
					if (graph != null)
						yaxis.Manager.SelectGraph(graph);
				}
			}

			if (e.Button == MouseButtons.Left && axis.Manager.AllowInteraction && axis.AllowScaleChanges)
			{
				Capture = true;

				// Starts from the current zoomed scale and a cloned layout laid out for it, so
				// painting during the interaction uses the copy.
				interactiveScale = axis.Zoomed;

				interactiveLayout = axis.layout.Clone();
				Graphics graphics = CreateGraphics();
				interactiveLayout.OnLayout(graphics, interactiveScale);
				graphics.Dispose();


				if ((axis is XAxis && axis.Manager.Realtime) || 
					(yaxis != null && 0 == yaxis.NrAnalog)) //In realtime is het niet toegestaan de assen te schalen
				{
					dragging = true;
				}
				else
				{
					Rectangle rectZoom = RectZoom;
					if (rectZoom.Contains(e.X, e.Y))
					{
						if (RectAutoScale.Contains(e.X, e.Y))
						{
							// Auto-scale applies to the axis at once; interactiveScale is reread
							// so mouse-up compares against the new scale and does not undo it.
							axis.AutoScale();
							interactiveScale = axis.Zoomed;
						}
						else
						{
							// Vertical: the lower half zooms Down and the upper half Up;
							// horizontal: the right half zooms Up and the left half Down. With a
							// zoom area at Y 0..40, a click at Y=30 (>20) chooses Down.
							if (interactiveLayout.IsVertical)
							{
								if (e.Y > rectZoom.Y + rectZoom.Height/2)
									interactiveLayout.SetZoomDirection(ZoomDirection.Down);
								else
									interactiveLayout.SetZoomDirection(ZoomDirection.Up);
							}
							else
							{
								if (e.X > rectZoom.X + rectZoom.Width/2)
									interactiveLayout.SetZoomDirection(ZoomDirection.Up);
								else
									interactiveLayout.SetZoomDirection(ZoomDirection.Down);
							}

							zoomTimer.Enabled = true;
						}
					}
					else
					{
						dragging = true;
					}
				}

				reference.X = e.X;
				reference.Y = e.Y;

				if (dragging)
				{
					if (interactiveLayout.IsVertical)
						Cursor = GdiResources.cursors[(int)HandIndex.diagV];
					else
						Cursor = GdiResources.cursors[(int)HandIndex.diagH];
				}
			}
		}

		void zoomTimer_Tick(object sender, EventArgs e)
		{
			double ratio;

			// Uses screen coordinates and only the vertical offset, for horizontal axes too, so
			// the step keeps growing while the captured mouse moves past the control. Up: a mouse
			// 300 px above the top gives -3, never above -1; Down: 200 px below the bottom gives
			// 2, never below 1.
			Point mouse = Control.MousePosition;
			Rectangle rectZoom = RectangleToScreen(RectZoom);
			if (interactiveLayout.ZoomDirection == ZoomDirection.Up)
			{
				double amount = (mouse.Y - rectZoom.Top)*0.01;
				ratio = Math.Min(-1, amount);
			}
			else
			{
				double amount = (mouse.Y - rectZoom.Bottom)*0.01;
				ratio = Math.Max(1, amount);
			}

			interactiveScale.Zoom(ratio, axis.GetZoomPosition());
			RefreshScale();
		}

		#region IMouseWheelHandler Members

		public void HandleMouseWheel(MouseEventArgs e)
		{
			//zwijgen voor de 'Y' as als deze uitgeschakeld is.
			YAxis yaxis = axis as YAxis;
			if (yaxis != null && axis.Manager.Config.DisableYAxes)
				return;

			if (axis.AllowScaleChanges)
			{
				// Integer division: one 120-unit notch gives 1; a delta below 120 gives 0.
				axis.Zoom(e.Delta / 120);
			}
		}
		#endregion
	}
}
