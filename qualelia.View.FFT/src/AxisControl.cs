/*
 * Draws one axis strip of a graph and turns mouse input on it into scale changes: left-drag pans,
 * a small zoom button bar shown on hover zooms, a middle click auto-scales, the wheel zooms, and a
 * right click opens a context menu. The abstract base handles input, painting and layout.
 * Subclasses name the parent axis and implement AutoScale, Pan and the two Zoom overloads. Each of
 * these reports whether the scale changed and sets the layout flag. The base then calls
 * OnScaleChange to re-lay out and invalidate through the parent's Manager. Five image strips are
 * shared by all instances, loaded once and cut into four frames each.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia.View.Utility;
using qualelia.View.FFT.Properties;
using Icons.Gui.Standard;

namespace qualelia.View.FFT
{
	//---------------------------------------------------------------------------
	#region AxisControl
	[System.ComponentModel.ToolboxItem(false)]
	public abstract class AxisControl: CustomPrintControlChild, IMouseWheelHandler
	{
		#region Private Fields

		//---------------------------------------------------------------------------
		private static ImageList zoom_ar_hor;
		private static ImageList zoom_ar_ver;
		private static ImageList zoom_x2_ver;
		private static ImageList zoom_x2_hor;
		private static ImageList zoom_center;
		/// <summary>
		/// Once set, Init returns at once, so the later call from OnPaint costs only this check.
		/// </summary>
		private static bool bStaticValuesInitialized;

		/// <summary>
		/// Repeats a zoom step every tick while a zoom arrow button is held down; started in
		/// ZoomDown and stopped in ZoomUp.
		/// </summary>
		private readonly Timer zoomTimer;

		/// <summary>
		/// Created on the first right click and reused; its items are rebuilt on every right click.
		/// </summary>
		private ContextMenuStrip menu;

		/// <summary>
		/// True while the pointer is over the bar area and mouse events are allowed; only then does
		/// OnPaint draw the buttons.
		/// </summary>
		private bool bZoom;
		/// <summary>
		/// This flag and the next four record which button was under the pointer at mouse down;
		/// they pick the pressed frame in OnPaint and are all cleared in ZoomUp.
		/// </summary>
		private bool bZoomIn;
		private bool bZoomOut;
		private bool bDiv2;
		private bool bMul2;
		private bool bAuto;		// alle achsen skalieren

		/// <summary>
		/// rZoom is the hover area of the whole bar, widened to the full control thickness at the
		/// end of OnResize; the other five are the single buttons.
		/// </summary>
		private Rectangle rZoom;
		private Rectangle rAuto;
		private Rectangle rDiv2;
		private Rectangle rMul2;
		private Rectangle rZoomIn;
		private Rectangle rZoomOut;
		/// <summary>
		/// True from a mouse down on a button until mouse up; while set, OnMouseMove skips hover
		/// tracking so the bar stays visible.
		/// </summary>
		private bool zooming;

		private bool panning;
		/// <summary>
		/// panLayReq records that some drag step needed the cross-direction layout, so mouse up
		/// commits with the full layout path; panGfx lives from mouse down to mouse up.
		/// </summary>
		private bool panLayReq;
		private Graphics panGfx;
		/// <summary>
		/// Pointer coordinate along the axis at the last pan step; pixTo is the current one.
		/// </summary>
		private int pixFrom;
		private int pixTo;

		#endregion

		internal abstract Axis Parent { get; }

		// While printing, the place the print layout gave the axis (the print paints it there).
		public new Rectangle ClientRectangle => Printing ? Bounds : base.ClientRectangle;

		//---------------------------------------------------------------------------
		internal abstract void PopulateMenu(ContextMenuStrip menu);
		/// <summary>
		/// Each returns true when the scale changed and sets the flag to true when the layout in
		/// the other direction must be redone.
		/// </summary>
		internal abstract bool AutoScale(Graphics gfx, ref bool fullLayReq);
		internal abstract bool Pan(int pixFrom, int pixTo, Graphics gfx, ref bool fullLayReq);
		/// <summary>
		/// fctZoomCenter is the fraction of the axis length, measured from PixelMin, kept fixed;
		/// the buttons pass 0.5, and the wheel passes the pointer's fraction.
		/// </summary>
		internal abstract bool Zoom(double fctZoomCenter, float fctZoom, Graphics gfx, ref bool fullLayReq);
		/// <summary>
		/// Single-argument variant; reached through DoLowerZoom, which the time axis uses for the
		/// wheel.
		/// </summary>
		internal abstract bool Zoom(float fctZoom, Graphics gfx, ref bool fullLayReq);

		#region Private Methods

		//---------------------------------------------------------------------------
		static AxisControl()
		{
			// The static constructor runs once per type, before the first instance, so OnResize
			// can read the image sizes.
			Init();
		}

		//---------------------------------------------------------------------------
		private static void Init()
		{
			try
			{
				if (bStaticValuesInitialized)
					return;

				zoom_ar_hor	= new ImageList();
				zoom_ar_ver	= new ImageList();
				zoom_x2_hor	= new ImageList();
				zoom_x2_ver	= new ImageList();
				zoom_center = new ImageList();
				
				// Each resource image is parked in Tag so that the loop below can treat all five
				// lists alike.
				zoom_ar_hor.Tag	= qualelia.View.Utility.Properties.Resources.zoom_arrows_horizontal_40x13;
				zoom_ar_ver.Tag	= qualelia.View.Utility.Properties.Resources.zoom_arrows_vertical_52x10;
				zoom_x2_hor.Tag	= qualelia.View.Utility.Properties.Resources.zoom_x2_horizontal_32x13;
				zoom_x2_ver.Tag	= qualelia.View.Utility.Properties.Resources.zoom_x2_vertical_52x8;
				zoom_center.Tag = qualelia.View.Utility.Properties.Resources.zoom_center_squares_icon_28x7;

				ImageList[] lists = new ImageList[] { zoom_ar_hor, zoom_ar_ver, zoom_x2_ver, zoom_x2_hor, zoom_center };
				string strWidths = string.Empty;
				foreach (ImageList list in lists)
				{
					list.ColorDepth = ColorDepth.Depth32Bit;
					Image img = (Image) list.Tag;
					list.Tag= null;
					strWidths += img.Width + " ";
					// Each strip holds four frames side by side, so a frame is a quarter of the
					// width; a 40-pixel strip gives 10-pixel frames, and integer division drops
					// any remainder.
					list.ImageSize	= new Size(img.Width / 4, img.Height);
					// AddStrip cuts the image into ImageSize-wide frames, which fill indices 0 to
					// 3.
					list.Images.AddStrip(img);
				}
				bStaticValuesInitialized = true;
			}
			catch (Exception e)
			{
				// Logs the failure with the stack trace and rethrows it, so a failed load is not
				// hidden.
				Logging.garroVik.DebugFormat("Static Init method of axis control threw an exception: " + e);
				Logging.garroVik.DebugFormat(Environment.StackTrace);
				throw;
			}
		}
		
		//---------------------------------------------------------------------------
		protected AxisControl(CustomPrintControlChild printControl) :
			base(printControl)
		{
			// Needed for the drag handlers below, which forward legend drags to the manager.
			this.AllowDrop = true;

			SetStyle(
				ControlStyles.UserPaint			|		// Wichtig (sonst flackert es)
				ControlStyles.ResizeRedraw		|		// Wichtig (sonst bleibt die Zoomleiste stehen nach verkleinern)
				ControlStyles.AllPaintingInWmPaint	|	// Wichtig (sonst flackert es, zusätzlich zum UserPaint)
				ControlStyles.DoubleBuffer,				// Wichtig (sonst flackert es, zusätzliches DoubleBuffering, in der Vergangenheit hat alles ohne funktioniert ... aber man kann nie wissen)
				true);
			
			// 75 ms between steps; each tick applies one zoom step while an arrow button is held.
			zoomTimer = new Timer();
			zoomTimer.Interval = 75;
			zoomTimer.Tick+=new EventHandler(zoomTimer_Tick);
		}
		//---------------------------------------------------------------------------
		protected override void Dispose(bool disposing) 
		{
			// Released whether or not disposing is true; the timer is released only on the
			// disposing path.
			if (menu != null)
			{
				menu.Dispose();
				menu = null;
			}
			if (disposing && zoomTimer != null)
			{
				zoomTimer.Stop();
				zoomTimer.Tick -= new EventHandler(zoomTimer_Tick);
				zoomTimer.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Pixel position of value 0 under the current scale; it may lie outside the control.
		/// </summary>
		public int PixelZero 
		{
			get 
			{
				var s = Parent.CurrentScale;
				return s.TransformToPixel(0);
			}
		}

		/// <summary>
		/// End that shows the smallest value: on a horizontal axis the left pixel, or the right one
		/// when flipped; on a vertical axis the bottom pixel, or the top when flipped. Example:
		/// horizontal, not flipped, Width 200 gives 0, and PixelMax gives 199.
		/// </summary>
		public int PixelMin
		{
			get
			{
				return (Parent.Layout.Align == Orientation.Horizontal) ?
					(Parent.Layout.Flipped ? Width-1 : 0) :
					(Parent.Layout.Flipped ? 0 : Height-1);
			}
		}

		public int PixelMax
		{
			get
			{
				return (Parent.Layout.Align == Orientation.Horizontal) ?
					(Parent.Layout.Flipped ? 0 : Width-1) :
					(Parent.Layout.Flipped ? Height-1 : 0);
			}
		}

		/// <summary>
		/// Goes offset pixels beyond the min end, away from the axis; horizontal, not flipped,
		/// offset 5 gives -5.
		/// </summary>
		public int PixelPastMin(int offset)
		{
			return (Parent.Layout.Align == Orientation.Horizontal) ?
				(Parent.Layout.Flipped ? Width-1 + offset : -offset) :
				(Parent.Layout.Flipped ? -offset : Height-1 + offset);
		}

		/// <summary>
		/// Goes offset pixels beyond the max end; horizontal, not flipped, Width 200, offset 5
		/// gives 204.
		/// </summary>
		public int PixelPastMax(int offset)
		{
			return (Parent.Layout.Align == Orientation.Horizontal) ?
				(Parent.Layout.Flipped ? -offset: Width-1 + offset) :
				(Parent.Layout.Flipped ? Height-1 + offset: -offset);
		}

		/// <summary>
		/// A positive offset moves toward larger values: rightward on a horizontal axis, and upward
		/// on a vertical one, because screen y grows downward.
		/// </summary>
		public int PixelPastZero(int offset)
		{
			return (Parent.Layout.Align == Orientation.Horizontal) ?
				PixelZero + offset : PixelZero - offset;
		}

		/// <summary>
		/// Width-1 or Height-1 whatever the flip; a 1-pixel control gives 0, which HandleMouseWheel
		/// divides by.
		/// </summary>
		public int PixelRange
		{
			get { return Math.Abs(PixelMax - PixelMin); }
		}

		/// <summary>
		/// Thickness across the axis: the height of a horizontal axis or the width of a vertical
		/// one.
		/// </summary>
		public int LocalWidth
		{
			get
			{
				return (Parent.Layout.Align == Orientation.Horizontal)
					? this.ClientRectangle.Height
					: this.ClientRectangle.Width;
			}
		}

		/// <summary>
		/// ACHTUNG! setzt nicht die ClientRectangle, sondern das gesamte Rectangle!
		/// </summary>
		public int SetLocaLWidth(int value)
		{
			// Changes the whole control size in the cross direction and returns the given value
			// unchanged.
			if (Parent.Layout.Align == Orientation.Horizontal)
				this.Height = value;
			else
				this.Width = value;
			return value;
		}

		public bool IsPanning() { return panning; }
		#endregion

		#region Protected Methods

		//---------------------------------------------------------------------------
		protected override void OnPaint(PaintEventArgs e) 
		{
			// Makes sure the image lists exist before the bar is drawn.
			Init();

			Graphics gfx = e.Graphics;

			// Draws the axis itself into ClientRectangle, which is the print bounds while
			// printing.
			Parent.Layout.Paint(gfx, this.ClientRectangle);

			if (bZoom)
			{
				// Frame order in each strip: 0/1 are the normal and pressed frames of the first
				// button, 2/3 those of the second. In the arrow strip these are zoom out and zoom
				// in; in the x2 strip, Div2 and Mul2.
				ImageList horList = (Parent.Layout.Align == Orientation.Horizontal) ? zoom_ar_hor : zoom_ar_ver;
				ImageList verList = (Parent.Layout.Align == Orientation.Horizontal) ? zoom_x2_hor : zoom_x2_ver;
				// The center strip holds its horizontal frames at 0/1 and its vertical frames at
				// 2/3.
				int offset = (Parent.Layout.Align == Orientation.Horizontal)? 0 : 2;

				gfx.DrawImageUnscaled(verList.Images[(bDiv2)		? 1 : 0], rDiv2.Location);
				gfx.DrawImageUnscaled(horList.Images[(bZoomOut)	? 1 : 0], rZoomOut.Location);
				gfx.DrawImageUnscaled(horList.Images[(bZoomIn)	? 3 : 2], rZoomIn.Location);
				gfx.DrawImageUnscaled(verList.Images[(bMul2)		? 3 : 2], rMul2.Location);
				gfx.DrawImageUnscaled(zoom_center.Images[(bAuto)?	offset + 1 : offset], rAuto.Location);
			}
		}

		//---------------------------------------------------------------------------
		protected override void OnResize(EventArgs e) 
		{
			if (Parent.Layout.Align == Orientation.Horizontal)
			{
				// Five buttons with four 1-pixel gaps, so +4; the bar sits 2 px from the right
				// edge, centered vertically, in the order Div2, ZoomOut, Auto, ZoomIn, Mul2.
				int width = 2 * zoom_ar_hor.ImageSize.Width + 2 * zoom_x2_hor.ImageSize.Width + zoom_center.ImageSize.Width + 4;
				rZoom	= new Rectangle(this.Width - width - 2,
										(this.Height - zoom_ar_hor.ImageSize.Height) / 2,
										width,
										zoom_ar_hor.ImageSize.Height);

				rDiv2	= new Rectangle(rZoom.X,
										rZoom.Y,
										zoom_x2_hor.ImageSize.Width,
										zoom_x2_hor.ImageSize.Height);

				rZoomOut= new Rectangle(rDiv2.Right + 1,
										rZoom.Y,
										zoom_ar_hor.ImageSize.Width,
										zoom_ar_hor.ImageSize.Height);

				rAuto	= new Rectangle(rZoomOut.Right + 1,
										rZoom.Y + (rZoom.Height - zoom_center.ImageSize.Height) / 2,
										zoom_center.ImageSize.Width,
										zoom_center.ImageSize.Height);

				rZoomIn	= new Rectangle(rAuto.Right + 1,
										rZoom.Y,
										rZoomOut.Width,
										rZoomOut.Height);

				rMul2	= new Rectangle(rZoomIn.Right + 1,
										rZoom.Y,
										rDiv2.Width,
										rDiv2.Height);

				// Rectangle immer Insgesamt Prüfen ... nicht einzeln
				rZoom.Y = 0;
				// Only after the buttons are placed is the hover area stretched to the full
				// height, so the pointer anywhere in that column shows the bar.
				rZoom.Height = this.Height;
			}
			else
			{
				// Vertical bar, 2 px from the top and centered horizontally, ordered top to bottom
				// Mul2, ZoomIn, Auto, ZoomOut, Div2, so enlarging buttons sit above shrinking
				// ones.
				int height = 2 * zoom_ar_ver.ImageSize.Height + 2 * zoom_x2_ver.ImageSize.Height + zoom_center.ImageSize.Height + 4;
				rZoom	= new Rectangle((this.Width - zoom_ar_ver.ImageSize.Width) / 2,
										 2,
										 zoom_ar_ver.ImageSize.Width,
										 height);

				rMul2	= new Rectangle(rZoom.X,
										rZoom.Y,
										zoom_x2_ver.ImageSize.Width,
										zoom_x2_ver.ImageSize.Height);

				rZoomIn	= new Rectangle(rZoom.X,
										rMul2.Bottom + 1,
										zoom_ar_ver.ImageSize.Width,
										zoom_ar_ver.ImageSize.Height);

				rAuto	= new Rectangle(rZoom.X + (rZoom.Width - zoom_center.ImageSize.Width) / 2,
										rZoomIn.Bottom + 1,
										zoom_center.ImageSize.Width,
										zoom_center.ImageSize.Height);

				rZoomOut= new Rectangle(rZoom.X,
										rAuto.Bottom + 1,
										rZoomIn.Width,
										rZoomIn.Height);

				rDiv2	= new Rectangle(rZoom.X,
										rZoomOut.Bottom + 1,
										rMul2.Width,
										rMul2.Height);

				// Rectangle immer Insgesamt Prüfen ... nicht einzeln
				rZoom.X = 0;
				rZoom.Width = this.Width;
			}
			
			base.OnResize(e);
		}

        //---------------------------------------------------------------------------
        private bool ZoomDown(Point location) 
		{
			// Hit-tests every button at the press point; the flags stay set until ZoomUp.
			bZoomOut= rZoomOut.Contains(location);
			bZoomIn	= rZoomIn.Contains( location);
			bDiv2	= rDiv2.Contains(	location);
			bMul2	= rMul2.Contains(	location);
			bAuto	= rAuto.Contains(	location);
			
			// Only the arrow buttons repeat; the x2 and auto buttons act once, on release.
			if (bZoomIn || bZoomOut) 
				// so lange der Mausbutton unten ist, wird gezoomt
				zoomTimer.Start();

			return bZoomOut || bZoomIn || bDiv2 || bMul2 || bAuto;	//	true: Zoom-Button genutzt, das reicht als Ergebnis
		}
        //---------------------------------------------------------------------------
        private void ZoomUp(Point location) 
		{
			zooming= false;

			if (bZoomIn || bZoomOut)
				zoomTimer.Stop();

			// The action fires only if the pointer is released over the same button it was pressed
			// on, so sliding off cancels. The arrow buttons are left out here because the timer
			// already zoomed.
			if (Parent.AllowMouseEvents())
			{
				if (bAuto && rAuto.Contains(location))
					DoAutoScale();
				else if (bMul2 && rMul2.Contains(location))
					// zoom in per view, hier wird also nicht gescalet
					DoCenterZoom(0.5f, 0.5f);	
				else if (bDiv2 && rDiv2.Contains(location))
					// zoom out per view, hier wird also nicht gescalet
					DoCenterZoom(0.5f, 2);		
			}

			// Clears the pressed state and repaints so the buttons return to their normal frames.
			bZoomOut = bZoomIn= bDiv2= bMul2= bAuto= false;
			Invalidate();
		}

        //---------------------------------------------------------------------------
        private void zoomTimer_Tick(object sender, EventArgs e)
		{
			// der timer wurde im Erstellkonstruktor selbst erzeugt, und nicht direkt im Const. vom Designer
			// entsprechend wird der Timer im Dispose auch wieder entsorgt ... 
			if (!Parent.AllowMouseEvents())
				return;
			// Holding an arrow for one second gives about 13 ticks; for zoom in that compounds to
			// 0.9^13, about 0.25.
			if (bZoomIn)
				// einmal pro mindestintervallzeit mit 0.9 zoomen, hier wird also nicht gescalet
				DoCenterZoom(0.5, 0.9f);	
			else if (bZoomOut)
				// einmal pro mindestintervallzeit mit 1/0.9 zoomen, hier wird also nicht gescalet
				DoCenterZoom(0.5, 1.1111112f);	// 1/0.9 (grrr, dann fahren die aber immer nicht auf die gleichen Werte zurück)
		}

		#endregion

		#region Zooming

		//---------------------------------------------------------------------------
		protected void DoAutoScale()
		{
			bool fullLayReq= false;

			// A screen Graphics (window handle zero) is used for layout measuring, because this
			// runs outside painting; it is disposed right after.
			using (Graphics gfx = Graphics.FromHwnd(IntPtr.Zero))
			{
				// The layout pass runs only when the scale actually changed.
				if (AutoScale(gfx, ref fullLayReq))
					OnScaleChange(gfx, fullLayReq);
			}
		}
		//---------------------------------------------------------------------------
		protected void DoCenterZoom(double fctZoomCenter, float fctZoom)
		{
			bool fullLayReq= false;

			using (Graphics gfx = Graphics.FromHwnd(IntPtr.Zero))
			{
				if (Zoom(fctZoomCenter, fctZoom, gfx, ref fullLayReq))
					OnScaleChange(gfx, fullLayReq);
			}
		}

		//---------------------------------------------------------------------------
		protected void DoLowerZoom(float fctZoom)
		{
			bool fullLayReq= false;

			using (Graphics gfx = Graphics.FromHwnd(IntPtr.Zero))
			{
				if (Zoom(fctZoom, gfx, ref fullLayReq))
					OnScaleChange(gfx, fullLayReq);
			}
		}

		//---------------------------------------------------------------------------
		private void OnPanLayReq(Graphics gfx)
		{
			// Casting 1 - Align swaps Horizontal and Vertical, selecting the axes across this one.
			// The managers whose layout changed are collected and redrawn. panLayReq is set so
			// that mouse up takes the full layout path.
			System.Collections.Generic.HashSet<IGraphManager> layoutMgrs= new System.Collections.Generic.HashSet<IGraphManager>();

			Orientation straightAlign = (Orientation)(1 - (int)Parent.Layout.Align);
			Parent.Manager.DoLayout(gfx, straightAlign, layoutMgrs);

			Parent.Manager.Invalidate(layoutMgrs);

			panLayReq = true;
		}

		//---------------------------------------------------------------------------
		private void OnScaleChange(Graphics gfx, bool layReq)
		{
			// Full path: re-lays out the cross direction, recomputes paint data for all axes
			// (null) and redraws both the cross axes and the affected managers. Light path:
			// recomputes only this axis and redraws the chart.
			if (layReq)
			{
				System.Collections.Generic.HashSet<IGraphManager> layoutMgrs= new System.Collections.Generic.HashSet<IGraphManager>();

				Orientation straightAlign = (Orientation)(1 - (int)Parent.Layout.Align);
				Parent.Manager.DoLayout(gfx, straightAlign, layoutMgrs);
				Parent.Manager.CalcPaintData(null, false);
				Parent.Manager.Invalidate(straightAlign);
				Parent.Manager.Invalidate(layoutMgrs);
			}
			else
			{
				Parent.Manager.CalcPaintData(Parent, false);
				Parent.Manager.InvalidateChart();
			}
			// Runs on both paths, so anything that depends on the scale and the manual-scale
			// button are updated after every change.
			Parent.Manager.UpdateScaleDependentThings();
			Parent.Manager.UpdateBtnManualScale();
		}

		#endregion

		#region Protected Overrides

		//---------------------------------------------------------------------------
		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			// The event also goes to the slaves' shared manager when this graph's manager is a
			// SlaveGraphManager.
			Parent.Manager.OnDragEnterFromLegend(drgevent);
			SlaveGraphManager slmgr = this.Parent.Manager as SlaveGraphManager;
			if (slmgr != null) { slmgr.AllSlavesManager.OnDragOver(drgevent); }
			base.OnDragEnter(drgevent);
		}
		//---------------------------------------------------------------------------
		protected override void OnDragOver(DragEventArgs drgevent)
		{
			Parent.Manager.OnDragOverFromLegend(drgevent);
			SlaveGraphManager slmgr = this.Parent.Manager as SlaveGraphManager;
			if (slmgr != null) { slmgr.AllSlavesManager.OnDragOver(drgevent); }
			base.OnDragOver(drgevent);
		}
		//---------------------------------------------------------------------------
		protected override void OnDragDrop(DragEventArgs drgevent) 
		{
			// Passes the parent axis, cast to AxisValue, as the drop target.
			Parent.Manager.OnDragDropFromLegend(drgevent, (AxisValue)this.Parent);
			SlaveGraphManager slmgr = this.Parent.Manager as SlaveGraphManager;
			if (slmgr != null) { slmgr.AllSlavesManager.OnDragDrop(drgevent); }
			base.OnDragDrop(drgevent);
		}
		//---------------------------------------------------------------------------
		protected override void OnMouseEnter(EventArgs e) 
		{
			// we want to receive wheel events whenever over the graph
			Parent.Manager.SetMouseWheelHandler(this); 
			base.OnMouseEnter(e);
		}
		//---------------------------------------------------------------------------
		protected override void OnMouseLeave(EventArgs e) 
		{
			// if we are the current mousewheel handler, reset it
			if (Parent.Manager.GetMouseWheelHandler() == this) 
				Parent.Manager.SetMouseWheelHandler(null);

			// Hides the bar when the pointer leaves; repaints only if it was shown.
			if (bZoom) 
			{
				bZoom = false;
				Invalidate();
			}
			base.OnMouseLeave(e);
		}
		//---------------------------------------------------------------------------
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Takes focus on any click so this control receives keyboard input.
			if (!this.Focused) 
				Focus();

			Parent.Manager.SetSelected(true);

			if (e.Button == MouseButtons.Left) 
			{
				// A press on a button starts zooming; a left press anywhere else starts a pan, if
				// mouse events are allowed.
				if (bZoom && ZoomDown(e.Location))
				{
					zooming = true;
					Invalidate();
				}
				else
				{
					panning = Parent.AllowMouseEvents();
					if (panning)
					{
						// Kept true for the whole drag and reset to false in OnMouseUp.
						Parent.Manager.SetIgnoreFactorUpdateAb(true);
						// One Graphics is kept for every pan step of the drag and disposed on
						// mouse up.
						panGfx = CreateGraphics();
						if (Parent.Layout.Align == Orientation.Horizontal)
						{
							this.Cursor = QualeliaCursors.DragAxisHorz;
							// The pan tracks the coordinate along the axis: x here, y in the
							// vertical branch.
							pixFrom = e.X;
						}
						else
						{
							this.Cursor = QualeliaCursors.DragAxisVert;
							pixFrom = e.Y;
						}
					}
				}
			}
						
			base.OnMouseDown(e);
		}

		//---------------------------------------------------------------------------
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (panning)
			{
				bool layReq= false;

				// Each move pans only by the distance since the last event: press at x=100, move
				// to 110 gives Pan(100,110), and a move to 115 then gives Pan(110,115).
				pixTo = (Parent.Layout.Align == Orientation.Horizontal)? e.X: e.Y;

				// Pan's result is not needed here; layReq alone decides whether the cross layout
				// runs during the drag.
				Pan(pixFrom, pixTo, panGfx, ref layReq);
				Parent.Manager.UpdateZoomButtons();

				if (layReq)
					OnPanLayReq(panGfx);

				pixFrom = pixTo;
			}
			else if (!zooming)
			{
				bool over = Parent.AllowMouseEvents() && rZoom.Contains(e.Location);
				// Invalidates only when hover state changes, not on every move.
				if (bZoom != over)
				{
					bZoom = over;
					Invalidate();
				}
				// Shows the axis cursor only when the axis accepts mouse input, and resets to the
				// arrow otherwise.
				if (Parent.AllowMouseEvents())
				{
					if (this.Cursor != QualeliaCursors.Axis)
						this.Cursor = QualeliaCursors.Axis;
				}
				else if (this.Cursor != Cursors.Arrow)
					this.Cursor = Cursors.Arrow;
			}

			base.OnMouseMove(e);
		}

		//---------------------------------------------------------------------------
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if (zooming)
					ZoomUp(e.Location);
				else if (panning)
				{
					// Ends the pan and commits it once through OnScaleChange, on the full path if
					// any step needed the cross layout.
					Parent.Manager.SetIgnoreFactorUpdateAb(false);
					OnScaleChange(panGfx, panLayReq);
					panGfx.Dispose();
					this.Cursor = System.Windows.Forms.Cursors.Arrow;
					panLayReq = false;
					panning = false;
				}
			}
			else if (e.Button == MouseButtons.Right)
			{
				if (menu == null)
					menu = new ContextMenuStrip();
				// The menu is rebuilt each time so that the enabled states reflect the current
				// lock and zoom state.
				menu.Items.Clear();
				PopulateMenu(menu);
				// The separator is added only when the subclass added items, so an empty subclass
				// menu shows Properties alone.
				if (menu.Items.Count > 0)
					menu.Items.Add(new ToolStripSeparator());
				ToolStripMenuItem properties = new ToolStripMenuItem(Resources.Properties + "...", Icons.Gui.Standard.Images.Settings(16), this.Parent.Manager.GetEventHandlerOnShowProperties());
				properties.Enabled = !Parent.Manager.IsLocked();
				// Tag carries the axis so the shared properties handler knows which axis to open.
				properties.Tag = this.Parent;
				menu.Items.Add(properties);
				menu.Show(this.PointToScreen(e.Location));
			}
			else if (e.Button == MouseButtons.Middle && Parent.AllowMouseEvents())
				DoAutoScale();

			base.OnMouseUp(e);
		}

		//---------------------------------------------------------------------------
		public virtual void HandleMouseWheel(int delta)
		{
			if (Parent.AllowMouseEvents())
			{
				// in this case, zoom range only (continuous zooming)
				Parent.Manager.GetView().SetSelectedGraph(Parent.Manager);
				// The cursor position is read now and converted to client coordinates, since the
				// wheel event carries no location here.
				Point location = this.PointToClient(Cursor.Position);
				double zoomCenter;
				int pixMin = PixelMin;
				float zoomFactor;
				int locationV;

				locationV = (Parent.Layout.Align == Orientation.Horizontal) ? location.X : location.Y;
				// Distance from PixelMin to the cursor, over PixelRange. Horizontal, not flipped,
				// Width 201, x = 50 gives 50/200 = 0.25. Vertical, not flipped, Height 101, y = 30
				// gives 70/100 = 0.7. A cursor outside the axis gives a value outside 0 to 1.
				zoomCenter = (double)(Math.Abs(Math.Max(pixMin, locationV) - Math.Min(pixMin, locationV))) / (double)PixelRange;
				// Same step factors as the held arrow buttons, chosen by the sign of delta.
				zoomFactor = (delta < 0) ? 0.9f : 1.1111112f; // forward per IntelliMice: zoom in, backward: zoom out
				DoCenterZoom(zoomCenter, zoomFactor);
				Parent.Manager.UpdateZoomButtons();
			}
		}
		#endregion
	}
	#endregion

	//---------------------------------------------------------------------------
	#region AxisValueControl
	public class AxisValueControl: AxisControl
	{
		/// <summary>
		/// Typed parent; the Parent property returns it as an Axis.
		/// </summary>
		private readonly AxisValue parent;

		public AxisValueControl(AxisValue parent) : base(parent.Manager.GetPrintControl())
		{
			this.parent = parent;
			Resize+=new EventHandler(AxisValueControl_Resize);
		}

		private void AxisValueControl_Resize(object sender, EventArgs e)
		{
		}

		internal override Axis Parent { get { return parent; } }
		/// <summary>
		/// Auto scale is always listed. Remove axis is listed only when the manager is a Manager
		/// and either the view is not an offline host or no curves use this axis.
		/// </summary>
		internal override void PopulateMenu(ContextMenuStrip menu)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(Resources.AutoScale, global::qualelia.View.Utility.Properties.Resources.autoscale_16, new EventHandler(OnAutoScale));
			item.Enabled = !Parent.Manager.IsLocked() && Parent.AllowMouseEvents();
			menu.Items.Add(item);
			Manager mgr = parent.Manager as Manager;
			if (mgr != null)
			{
				if (!mgr.View.OfflineHost || mgr.GetCurves(parent).Count == 0)
				{
					item = new ToolStripMenuItem(Resources.RemoveAxis, Images.Delete(16), new EventHandler(OnRemoveAxis));
					// The remove item is enabled only when the manager allows changing signals.
					item.Enabled = this.Parent.Manager.AllowChangeSignals;
					menu.Items.Add(item);
				}
			}
		}
		private void OnAutoScale(object sender, EventArgs e)
		{
			DoAutoScale();
		}
		private void OnRemoveAxis(object sender, EventArgs e)
		{
			// The manager removes the axis; this control takes no other part.
			parent.Manager.RemoveAxisAc(parent);
		}
		internal override bool AutoScale(Graphics gfx, ref bool layReq)
		{
			// The layout pass runs only when the axis auto-scale reports a change; its result
			// becomes the layout flag.
			if (parent.AutoScale(true))
			{
				layReq = parent.Layout.DoLayout(gfx);
				Invalidate();
				return true;
			}
			return false;
		}
		internal override bool Pan(int pixFrom, int pixTo, Graphics gfx, ref bool layReq)
		{
			bool scaleChange = parent.CurrentScale.Pan(pixFrom, pixTo);
			if (scaleChange)
			{
				// ORed in, so a true already in the flag is not lost.
				layReq = parent.Layout.DoLayout(gfx) || layReq;
				Invalidate();
			}
			return scaleChange;
		}
		internal override bool Zoom(double fctZoomCenter, float fctZoom, Graphics gfx, ref bool layReq)
		{
			// Unlike Pan, this overwrites the flag with this layout's result.
			bool scaleChange = this.parent.CurrentScale.Zoom(fctZoomCenter, fctZoom);
			if (scaleChange)
			{
				layReq = parent.Layout.DoLayout(gfx);
				Invalidate();
			}
			return scaleChange;
		}
		internal override bool Zoom(float fctZoom, Graphics gfx, ref bool layReq)
		{
			// Single-factor zoom with no center argument; it lays out and redraws the same way
			// when the scale changes.
			bool scaleChange = this.parent.CurrentScale.Zoom(fctZoom);
			if (scaleChange)
			{
				layReq = parent.Layout.DoLayout(gfx);
				Invalidate();
			}
			return scaleChange;
		}
	}
	#endregion

	//---------------------------------------------------------------------------
	#region AxisColorControl
	public class AxisColorControl: AxisValueControl
	{
		public AxisColorControl(AxisValue parent) : base(parent) { }

		/// <summary>
		/// With no items, OnMouseUp adds no separator, so the menu holds only Properties.
		/// </summary>
		internal override void PopulateMenu(ContextMenuStrip menu) { }	// no AutoScale, no RemoveAxis!
	}
	#endregion

    //---------------------------------------------------------------------------
    #region AxisTimeControl
    public class AxisTimeControl : AxisControl
	{	
		private readonly AxisTime parent;

		public AxisTimeControl(AxisTime parent) : base(parent.Manager.GetPrintControl())
		{
			this.parent = parent;
		}
		internal override Axis Parent { get { return parent; } }
		/// <summary>
		/// Undo and clear are enabled only when the axis, cast to AxisZoom, reports a zoom; every
		/// item is disabled while the manager is locked.
		/// </summary>
		internal override void PopulateMenu(ContextMenuStrip menu)
		{
			ToolStripMenuItem item;
			item = new ToolStripMenuItem(Resources.ZoomUndo, ResourceSettings.ToolbarImages.Images[1], new EventHandler(OnZoomUndo));
			item.Enabled = !Parent.Manager.IsLocked() && ((AxisZoom)Parent).IsZoomed();
			menu.Items.Add(item);

			item = new ToolStripMenuItem(Resources.ZoomClear, ResourceSettings.ToolbarImages.Images[2], new EventHandler(OnZoomClear));
			item.Enabled = !Parent.Manager.IsLocked() && ((AxisZoom)Parent).IsZoomed();
			menu.Items.Add(item);

			item = new ToolStripMenuItem(Resources.RestoreManualZScale, null, new EventHandler(OnManualScale));
			item.Enabled = !Parent.Manager.IsLocked() && parent.Manager.CanDoManualScale(false, false, true);
			menu.Items.Add(item);

			item = new ToolStripMenuItem(Resources.AutoScale, ResourceSettings.ToolbarImages.Images[10], new EventHandler(OnAutoScale));
			item.Enabled = !Parent.Manager.IsLocked();
			menu.Items.Add(item);
		}

		private void OnZoomUndo(object sender, EventArgs e)
		{
			parent.Manager.ZoomUndo(false, false, true);
		}

		private void OnZoomClear(object sender, EventArgs e)
		{
			parent.Manager.ZoomClear(true, true, false, true);
		}

		private void OnManualScale(object sender, EventArgs e)
		{
			// Checked again at click time as well as when the menu was built.
			if (parent.Manager.CanDoManualScale(false, false, true))
				parent.Manager.ManualScale(false, false, true);
		}

		private void OnAutoScale(object sender, EventArgs e)
		{
			DoAutoScale();
		}

		internal override bool AutoScale(Graphics gfx, ref bool layReq)
		{
			// Auto-scaling of the time axis goes through the manager's AtManager, not through the
			// axis itself.
			bool s = ((Manager)parent.Manager).AtManager.AutoScale();
			if (s)
			{
				layReq = parent.Layout.DoLayout(gfx);
				Invalidate();
			}
			return s;
		}

		internal override bool Pan(int pixFrom, int pixTo, Graphics gfx, ref bool layReq)
		{
			bool scaleChange = parent.CurrentScale.Pan(pixFrom, pixTo);
			if (scaleChange)
			{
				// ORed in, so a true already in the flag is not lost.
				layReq = parent.Layout.DoLayout(gfx) || layReq;
				Invalidate();
			}
			return scaleChange;
		}

		internal override bool Zoom(double fctZoomCenter, float fctZoom, Graphics gfx, ref bool layReq)
		{
			bool scaleChange = this.parent.CurrentScale.Zoom(fctZoomCenter, fctZoom);
			if (scaleChange)
			{
				layReq = parent.Layout.DoLayout(gfx);
				Invalidate();
			}
			return scaleChange;
		}

		internal override bool Zoom(float fctZoom, Graphics gfx, ref bool layReq)
		{
			bool scaleChange = this.parent.CurrentScale.Zoom(fctZoom);
			if (scaleChange)
			{
				layReq = parent.Layout.DoLayout(gfx);
				Invalidate();
			}
			return scaleChange;
		}

        /// <summary>
        /// Unlike the base, this ignores the cursor position and does not select the graph; each
        /// notch applies one single-factor step through DoLowerZoom.
        /// </summary>
        public override void HandleMouseWheel(int delta)
        {
			if (Parent.AllowMouseEvents())
			{
				float zoomFactor = (delta < 0) ? 0.9f : 1.1111112f; // forward per IntelliMice: zoom in, backward: zoom out
				DoLowerZoom(zoomFactor);
				Parent.Manager.UpdateZoomButtons();
			}
        }
    }
	#endregion
}
