/*
 * Represents a base axis of the orbit view, together with the WinForms control that paints it and
 * turns mouse, wheel and menu input into zoom, pan and auto-scale requests. AxisBase keeps a
 * private copy of its settings and builds its scale and layout from them. ApplySettings replaces
 * that copy and reports whether the layout must be redone. AxisControl hit-tests a strip of zoom
 * buttons, tracks drags for panning, and after each scale change asks the manager to relayout or
 * repaint. Subclasses supply the axis, the context-menu items and the actual zoom, pan and
 * auto-scale work.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using qualelia.View.Utility;

namespace qualelia.View.Orbit
{
    /// <summary>
    /// note that AxisBase is not ScaleZoomManager, because there is AutoScale in AxisBaseMngr
    /// </summary>
    internal class AxisBase : AxisZoom
    {
        /// <summary>
        /// Owner of this axis; it supplies the layout manager, the host used to resolve labels, and
        /// the peer axis managers that AutoScale and IsAlone delegate to.
        /// </summary>
        private readonly Manager manager;
        /// <summary>
        /// Preferred position, read from the settings and replaced by ApplySettings; the layout
        /// manager maps it to the layout's actual base position.
        /// </summary>
        private Position prefPos;
        private readonly ScaleDouble scale;
        private readonly AxisLayout layout;
        private readonly AxisBaseControl control;
        /// <summary>
        /// Private clone of the settings, replaced as a whole by ApplySettings, so later changes to
        /// the caller's object do not reach this axis.
        /// </summary>
        private AxisBaseSettings axisSettings;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="manager">Manager instance that manages this axis</param>
        /// <param name="type">Type of scaling to use for the Axis</param>
        public AxisBase(Manager manager, ScaleType type, AxisBaseSettings s)
        {
            // The manager must be stored before the control is created, because the control's base
            // constructor reads Parent.Manager.View.
            this.manager = manager;
            axisSettings = s.Clone();
            control = new AxisBaseControl(this);
            LayoutManager lm = manager.LayoutManager;
            // The scale starts with both the visible range and the extremes set to the manual min
            // and max from the settings. It is relative whatever type is given, so the axis shows
            // the ticks of its settings (ScaleRelative.CalcTicks).
            scale = ScaleDouble.Create(ScaleType.Relative, s.ManualMin, s.ManualMax, s.ManualMin, s.ManualMax);
            prefPos = s.Position;
            layout = new AxisBaseLayout(this,
                lm.BaseAlign, lm.GetBasePos(prefPos),
                s.Flipped, Notation.Standard, -1)
            {
                Label = s.Label.Resolve(manager.View.Host)
            };
        }

        /// <summary>
        /// Returns a clone, so an editor can change the result freely and hand it back through
        /// ApplySettings.
        /// </summary>
        public AxisBaseSettings CreateSettings()
        {
            return axisSettings.Clone();
        }

        public DoubleTickList GetCurrentTickList()
        {
            return axisSettings.TickList;
        }

        /// <summary>
        /// Only a new resolved label or a new preferred position sets the returned flag; every
        /// other setting is stored silently and takes effect through the properties that read
        /// axisSettings. Example: changing just ManualMin returns false.
        /// </summary>
        public bool ApplySettings(AxisBaseSettings s)
        {
            bool layoutDirty = false;
            string n = s.Label.Resolve(manager.View.Host);
            if (n != layout.Label)
            {
                layoutDirty = true;
                layout.Label = n;
            }
            // The new position is only stored here; the layout picks it up when the caller
            // relayouts on a true result.
            if (prefPos != s.Position)
            {
                layoutDirty = true;
                prefPos = s.Position;
            }
            axisSettings = s.Clone();
            return layoutDirty;
        }

        public override ScaleDouble Scale => scale;

        public override AxisLayout Layout => layout;

        public override AxisControl Control => control;

        public override Position PrefPos => prefPos;

        public override Manager Manager => manager;

        public ScalingMode ScalingMode => axisSettings.ScalingMode;

        public override bool AllowMouseEvents()
        {
            return true;
        }

        /// <summary>
        /// A non-main axis resets its visible range to the scale extremes; a main axis defers to
        /// the value-axis manager's main axis and returns false when none exists.
        /// </summary>
        public override bool AutoScale()
        {
            if (!MainAxis)
            {
                ScaleDouble sc = CurrentScale;
                double oldMin = sc.Min;
                double oldMax = sc.Max;
                sc.SetRange(sc.MinExtreme, sc.MaxExtreme);
                // Reports a change only if SetRange actually moved Min or Max, so callers skip
                // layout and repaint when the range was already at the extremes.
                return oldMin != sc.Min || oldMax != sc.Max;
            }
            return manager.AcManager.MainAxis != null && manager.AcManager.MainAxis.AutoScale();
        }

        public override bool IsAlone()
        {
            return manager.AbManager.IsAlone(this);
        }

        public string Name => axisSettings.name;

        public bool Flipped => axisSettings.Flipped;

        public bool MainAxis => axisSettings.MainAxis;

        /// <summary>
        /// Applies the manual range only when CanManualScale allows it and both manual limits are
        /// finite numbers; NaN or infinity leaves the scale untouched and returns false.
        /// </summary>
        public bool ManualScale()
        {
            if (!CanManualScale())
                return false;
            if (Utility.DoubleEx.IsNaNOrInfinity(axisSettings.ManualMin) ||
                Utility.DoubleEx.IsNaNOrInfinity(axisSettings.ManualMax))
                return false;
            ScaleDouble sc = CurrentScale;
            double oldMin = sc.Min;
            double oldMax = sc.Max;
            sc.SetRange(axisSettings.ManualMin, axisSettings.ManualMax);
            return oldMin != sc.Min || oldMax != sc.Max;
        }

        /// <summary>
        /// True only in manual scaling mode, on a non-main axis, and when the current range differs
        /// from the manual limits; so a second ManualScale call right after a successful one
        /// returns false.
        /// </summary>
        public bool CanManualScale()
        {
            if (axisSettings.ScalingMode == ScalingMode.Manual)
            {
                if (CurrentScale.Min != axisSettings.ManualMin ||
                    CurrentScale.Max != axisSettings.ManualMax)
                    return !MainAxis;
            }
            return false;
        }

        internal void SaveToXml(XmlWriter xmlOut)
        {
            axisSettings.SaveToXml(xmlOut);
        }

        /// <summary>
        /// Static pass-through so callers can read settings from XML before an axis exists.
        /// </summary>
        public static AxisBaseSettings LoadFromXml(XmlNode node, OrbitView.ViewMode mode, int number)
        {
            return AxisBaseSettings.LoadFromXml(node, mode, number);
        }
    }

    [ToolboxItem(false)]
    internal abstract class AxisControl : CustomPrintControlChild, IMouseWheelHandler
    {
        /// <summary>
        /// Shared button images, built once for all axis controls; each list holds four frames cut
        /// from one strip, with normal and pressed states in pairs.
        /// </summary>
        private static readonly ImageList zoom_ar_hor;
        private static readonly ImageList zoom_ar_ver;
        private static readonly ImageList zoom_x2_ver;
        private static readonly ImageList zoom_x2_hor;
        private static readonly ImageList zoom_center;

        /// <summary>
        /// Drives repeated zooming while a zoom-in or zoom-out button is held down.
        /// </summary>
        private readonly Timer zoomTimer;
        private ContextMenuStrip menu;
        private ImageList lZoom;
        private ImageList lX2;
        /// <summary>
        /// True while the pointer is inside rZoom and the buttons are shown.
        /// </summary>
        private bool bZoom;
        /// <summary>
        /// Each of these flags marks the button that was under the pointer at mouse-down; ZoomUp
        /// acts only when the release is over that same button.
        /// </summary>
        private bool bZoomIn;
        private bool bZoomOut;
        private bool bDiv2;
        private bool bMul2;
        private bool bAuto;
        /// <summary>
        /// Hover area for the button strip; OnResize widens it across the control's full thickness
        /// after placing the buttons.
        /// </summary>
        private Rectangle rZoom;
        private Rectangle rAuto;
        private Rectangle rDiv2;
        private Rectangle rMul2;
        private Rectangle rZoomIn;
        private Rectangle rZoomOut;
        /// <summary>
        /// Zooming and panning are exclusive modes entered at mouse-down and left at mouse-up.
        /// </summary>
        private bool zooming;
        private bool panning;
        private bool panLayReq;
        /// <summary>
        /// Graphics created at pan start, reused for every move, disposed at mouse-up.
        /// </summary>
        private Graphics panGfx;
        /// <summary>
        /// Pixel coordinates along the axis direction; pixFrom advances to pixTo after each move,
        /// so Pan always gets the step since the last move.
        /// </summary>
        private int pixFrom;
        private int pixTo;

        static AxisControl()
        {
            // The resources are stored in Tag only until the loop below cuts them into frames.
            zoom_ar_hor = new ImageList(); zoom_ar_hor = new ImageList();
            zoom_ar_ver = new ImageList();
            zoom_x2_hor = new ImageList();
            zoom_x2_ver = new ImageList();
            zoom_center = new ImageList();

            zoom_ar_hor.Tag = Utility.Properties.Resources.zoom_arrows_horizontal_40x13;
            zoom_ar_ver.Tag = Utility.Properties.Resources.zoom_arrows_vertical_52x10;
            zoom_x2_hor.Tag = Utility.Properties.Resources.zoom_x2_horizontal_32x13;
            zoom_x2_ver.Tag = Utility.Properties.Resources.zoom_x2_vertical_52x8;
            zoom_center.Tag = Utility.Properties.Resources.zoom_center_squares_icon_28x7;

            foreach (ImageList il in new[] { zoom_ar_hor, zoom_ar_ver, zoom_x2_ver, zoom_x2_hor, zoom_center })
            {
                il.ColorDepth = ColorDepth.Depth32Bit;
                Image im = (Image)il.Tag;
                il.Tag = null;
                // Frame width is a quarter of the strip width, so every resource strip must hold
                // exactly four equally wide frames.
                il.ImageSize = new Size(im.Width / 4, im.Height);
                il.Images.AddStrip(im);
            }
        }

        protected AxisControl(OrbitView view) : base(view)
        {
            AllowDrop = true;
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer, true);

            zoomTimer = new Timer();
            // At 75 ms per tick a held button repeats about 13 times per second.
            zoomTimer.Interval = 75;
            zoomTimer.Tick += zoomTimer_Tick;
        }

        internal abstract Axis Parent { get; }

        internal abstract void PopulateMenu(ContextMenuStrip menu);

        internal abstract bool AutoScale(Graphics gfx, ref bool fullLayReq);

        internal abstract bool Pan(int pixFrom, int pixTo, Graphics gfx, ref bool fullLayReq);

        internal abstract bool Zoom(double fctZoomCenter, float fctZoom, Graphics gfx, ref bool fullLayReq);

        protected override void Dispose(bool disposing)
        {
            if (menu != null)
            {
                menu.Dispose();
                menu = null;
            }
            base.Dispose(disposing);
        }

        // note that PixelMin and PixelMax also take appropriate
        // axis alignment plus value flipping,
        // so pixels or relative device units are available
        // regardless of current axis alignment and flipping
        // in both cases the directions of increase are:
        // rightward and downward

        public int PixelMin
        {
            get
            {
                // Example: a horizontal, unflipped axis 201 pixels wide gives PixelMin 0 and
                // PixelMax 200; a vertical, unflipped axis 101 pixels high gives PixelMin 100 and
                // PixelMax 0.
                if (Parent.Layout.Align == Orientation.Horizontal)
                    return Parent.Layout.Flipped ? Width - 1 : 0;
                return Parent.Layout.Flipped ? 0 : Height - 1;
            }
        }

        public int PixelMax
        {
            get
            {
                if (Parent.Layout.Align == Orientation.Horizontal)
                    return Parent.Layout.Flipped ? 0 : Width - 1;
                return Parent.Layout.Flipped ? Height - 1 : 0;
            }
        }

        /// <summary>
        /// Returns a pixel that lies offset pixels beyond the minimum end, outside the control.
        /// Example: horizontal, unflipped, offset 3 gives -3; vertical, unflipped, height 101 gives
        /// 103.
        /// </summary>
        public int PixelPastMin(int offset)
        {
            if (Parent.Layout.Align == Orientation.Horizontal)
                return Parent.Layout.Flipped ? Width - 1 + offset : -offset;
            return Parent.Layout.Flipped ? -offset : Height - 1 + offset;
        }

        /// <summary>
        /// Mirror of PixelPastMin for the maximum end; with the same horizontal 201-pixel axis and
        /// offset 3 it gives 203.
        /// </summary>
        public int PixelPastMax(int offset)
        {
            if (Parent.Layout.Align == Orientation.Horizontal)
                return Parent.Layout.Flipped ? -offset : Width - 1 + offset;
            return Parent.Layout.Flipped ? Height - 1 + offset : -offset;
        }

        public int PixelRange => Math.Abs(PixelMax - PixelMin);

        /// <summary>
        /// Thickness across the axis: height for a horizontal axis, width for a vertical one.
        /// </summary>
        public int LocalWidth => Parent.Layout.Align == Orientation.Horizontal ? ClientRectangle.Height : ClientRectangle.Width;

        /// <summary>
        /// Sets that thickness through Height or Width, which fires a resize and so repositions the
        /// zoom buttons.
        /// </summary>
        public int SetLocaLWidth(int value)
        {
            if (Parent.Layout.Align == Orientation.Horizontal)
                Height = value;
            else
                Width = value;
            return value;
        }

        public bool IsPanning() => panning;

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics gfx = e.Graphics;

            Parent.Layout.Paint(gfx, ClientRectangle);
            if (bZoom)
            {
                // The image lists are picked per paint because the alignment can change between
                // paints.
                lZoom = Parent.Layout.Align == Orientation.Horizontal ? zoom_ar_hor : zoom_ar_ver;
                lX2   = Parent.Layout.Align == Orientation.Horizontal ? zoom_x2_hor : zoom_x2_ver;
                // The center image has horizontal frames at 0 and 1 and vertical frames at 2 and
                // 3; every button draws the next frame when it is pressed.
                int auto = Parent.Layout.Align == Orientation.Horizontal ? 0 : 2;
                gfx.DrawImageUnscaled(lX2.Images[bDiv2 ? 1 : 0], rDiv2.Location);
                gfx.DrawImageUnscaled(lZoom.Images[bZoomOut ? 1 : 0], rZoomOut.Location);
                gfx.DrawImageUnscaled(lZoom.Images[bZoomIn ? 3 : 2], rZoomIn.Location);
                gfx.DrawImageUnscaled(lX2.Images[bMul2 ? 3 : 2], rMul2.Location);
                gfx.DrawImageUnscaled(zoom_center.Images[bAuto ? auto + 1 : auto], rAuto.Location);
            }
        }


        protected override void OnResize(EventArgs e)
        {
            int width, height;
            if (Parent.Layout.Align == Orientation.Horizontal)
            {
                // Horizontal strip, left to right: divide, zoom out, auto, zoom in, multiply, with
                // 1-pixel gaps (the +4), right-aligned 2 pixels from the edge and centered
                // vertically.
                width = 2 * zoom_ar_hor.ImageSize.Width + 2 * zoom_x2_hor.ImageSize.Width + zoom_center.ImageSize.Width + 4;
                rZoom = new Rectangle(Width - width - 2, (Height - zoom_ar_hor.ImageSize.Height) / 2, width, zoom_ar_hor.ImageSize.Height);
                rDiv2 = new Rectangle(rZoom.X, rZoom.Y, zoom_x2_hor.ImageSize.Width, zoom_x2_hor.ImageSize.Height);
                rZoomOut = new Rectangle(rDiv2.Right + 1, rZoom.Y, zoom_ar_hor.ImageSize.Width, zoom_ar_hor.ImageSize.Height);
                rAuto = new Rectangle(rZoomOut.Right + 1, rZoom.Y + (rZoom.Height - zoom_center.ImageSize.Height) / 2, zoom_center.ImageSize.Width, zoom_center.ImageSize.Height);
                rZoomIn = new Rectangle(rAuto.Right + 1, rZoom.Y, rZoomOut.Width, rZoomOut.Height);
                rMul2 = new Rectangle(rZoomIn.Right + 1, rZoom.Y, rDiv2.Width, rDiv2.Height);
                // The hover area is stretched to full height only after the buttons are placed,
                // because they were positioned from its original Y.
                rZoom.Y = 0; rZoom.Height = Height;
            }
            else
            {
                // Vertical strip, top to bottom: multiply, zoom in, auto, zoom out, divide, 2
                // pixels below the top and centered horizontally; the hover area then spans the
                // full width.
                height = 2 * zoom_ar_ver.ImageSize.Height + 2 * zoom_x2_ver.ImageSize.Height + zoom_center.ImageSize.Height + 4;
                rZoom = new Rectangle((Width - zoom_ar_ver.ImageSize.Width) / 2, 2, zoom_ar_ver.ImageSize.Width, height);
                rMul2 = new Rectangle(rZoom.X, rZoom.Y, zoom_x2_ver.ImageSize.Width, zoom_x2_ver.ImageSize.Height);
                rZoomIn = new Rectangle(rZoom.X, rMul2.Bottom + 1, zoom_ar_ver.ImageSize.Width, zoom_ar_ver.ImageSize.Height);
                rAuto = new Rectangle(rZoom.X + (rZoom.Width - zoom_center.ImageSize.Width) / 2, rZoomIn.Bottom + 1, zoom_center.ImageSize.Width, zoom_center.ImageSize.Height);
                rZoomOut = new Rectangle(rZoom.X, rAuto.Bottom + 1, rZoomIn.Width, rZoomIn.Height);
                rDiv2 = new Rectangle(rZoom.X, rZoomOut.Bottom + 1, rMul2.Width, rMul2.Height);
                rZoom.X = 0; rZoom.Width = Width;
            }
            base.OnResize(e);
        }

        /// <summary>
        /// Records which button the press hit and starts the repeat timer only for the two
        /// continuous zoom buttons; returns false when the press missed every button, so the caller
        /// may begin a pan.
        /// </summary>
        private bool ZoomDown(Point location)
        {
            bZoomOut = rZoomOut.Contains(location);
            bZoomIn = rZoomIn.Contains(location);
            bDiv2 = rDiv2.Contains(location);
            bMul2 = rMul2.Contains(location);
            bAuto = rAuto.Contains(location);
            if (bZoomIn || bZoomOut)
                zoomTimer.Start();
            return bZoomOut || bZoomIn || bDiv2 || bMul2 || bAuto;
        }

        private void ZoomUp(Point location)
        {
            zooming = false;
            if (bZoomIn || bZoomOut)
                zoomTimer.Stop();
            // Even with mouse events disallowed, the pressed flags are still cleared and the strip
            // repainted below.
            if (Parent.AllowMouseEvents())
            {
                if (bAuto && rAuto.Contains(location))
                {
                    DoAutoScale();
                }
                else if (bMul2 && rMul2.Contains(location))
                {
                    // One-step zoom about the axis middle (0.5); factor 0.5 goes the same way as
                    // the repeat zoom-in factor 0.9, and 2 goes the way of zoom-out.
                    DoCenterZoom(0.5, 0.5f);
                }
                else if (bDiv2 && rDiv2.Contains(location))
                {
                    DoCenterZoom(0.5, 2F);
                }
            }
            bZoomOut = bZoomIn = bDiv2 = bMul2 = bAuto = false;
            Invalidate();
        }

        private void zoomTimer_Tick(object sender, EventArgs e)
        {
            if (Parent.AllowMouseEvents())
            {
                // Each tick scales by 0.9 or by 1/0.9 (about 1.111); ten zoom-in ticks give
                // 0.9^10, about 0.35.
                const float zoomFactor = 0.9F;
                if (bZoomIn)
                    DoCenterZoom(0.5, zoomFactor);
                else if (bZoomOut)
                    DoCenterZoom(0.5, 1 / zoomFactor);
            }
        }

        /// <summary>
        /// Uses screen graphics because this can run outside a paint. After any change it forces
        /// the full relayout path, whatever the subclass reported in layReq.
        /// </summary>
        public void DoAutoScale()
        {
            bool layReq = false;
            using (Graphics gfx = Graphics.FromHwnd(IntPtr.Zero))
            {
                if (AutoScale(gfx, ref layReq))
                    OnScaleChange(gfx, true);
            }
        }

        private void DoCenterZoom(double fctZoomCenter, float fctZoom)
        {
            bool layReq = false;
            using (Graphics gfx = Graphics.FromHwnd(IntPtr.Zero))
            {
                if (Zoom(fctZoomCenter, fctZoom, gfx, ref layReq))
                    OnScaleChange(gfx, layReq);
            }
        }

        /// <summary>
        /// Lays out in the orientation opposite to this axis during a drag. It only sets panLayReq,
        /// so the full relayout and repaint happen once at mouse-up.
        /// </summary>
        private void OnPanLayReq(Graphics gfx)
        {
            // Orientation.Horizontal is 0 and Vertical is 1, so 1 minus the value gives the
            // opposite orientation.
            Orientation fv = (Orientation)(1 - (int)Parent.Layout.Align);
            Parent.Manager.LayoutManager.DoLayout(gfx, fv);
            panLayReq = true;
        }

        /// <summary>
        /// With layReq the layout is redone and all paint data recomputed (null instead of this
        /// axis) and invalidated; without it only this axis's paint data is recomputed and just the
        /// chart repainted.
        /// </summary>
        private void OnScaleChange(Graphics gfx, bool layReq)
        {
            if (layReq)
            {
                Orientation flipVert = (Orientation)(1 - (int)Parent.Layout.Align);
                Parent.Manager.LayoutManager.DoLayout(gfx, flipVert);
                Parent.Manager.CalcPaintData(null);
                Parent.Manager.Invalidate(flipVert);
            }
            else
            {
                Parent.Manager.CalcPaintData(Parent);
                Parent.Manager.Chart.Invalidate();
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            Parent.Manager.ProcessKeyUpFKeys(e);
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            Parent.Manager.SetDragStrings(drgevent);
            base.OnDragEnter(drgevent);
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            // Registers this control so that wheel events reach HandleMouseWheel only while the
            // pointer is over it.
            Parent.Manager.MouseWheelHandler = this;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            Parent.Manager.MouseWheelHandler = null;
            // Leaving also hides the zoom buttons, since no move event will arrive to clear bZoom.
            if (bZoom)
            {
                bZoom = false;
                Invalidate();
            }
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Taking focus lets OnKeyUp receive the function keys after a click.
            if (!Focused) Focus();
            if (Parent.Manager.View.AllowInteraction && e.Button == MouseButtons.Left)
            {
                if (bZoom && ZoomDown(e.Location))
                {
                    zooming = true;
                    Invalidate();
                }
                else if ((panning = Parent.AllowMouseEvents()))
                {
                    panGfx = CreateGraphics();
                    if (Parent.Layout.Align == Orientation.Horizontal)
                    {
                        Cursor = QualeliaCursors.DragAxisHorz;
                        pixFrom = e.X;
                    }
                    else
                    {
                        Cursor = QualeliaCursors.DragAxisVert;
                        pixFrom = e.Y;
                    }
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (panning)
            {
                bool layReq = false;
                // Only the coordinate along the axis matters: X for horizontal, Y for vertical.
                pixTo = Parent.Layout.Align == Orientation.Horizontal ? e.X : e.Y;
                Pan(pixFrom, pixTo, panGfx, ref layReq);
                if (layReq)
                    OnPanLayReq(panGfx);
                pixFrom = pixTo;
            }
            else if (!zooming)
            {
                // Hover is tracked only outside a zoom press, so the button strip stays visible
                // while a button is held.
                bool newZoom = Parent.AllowMouseEvents() && rZoom.Contains(e.Location);
                if (bZoom != newZoom)
                {
                    bZoom = newZoom;
                    Invalidate();
                }
                if (Parent.AllowMouseEvents())
                {
                    // The cursor is assigned only when it differs, which avoids resetting it on
                    // every move.
                    if (Cursor != QualeliaCursors.Axis)
                        Cursor = QualeliaCursors.Axis;
                }
                else
                {
                    if (Cursor != Cursors.Arrow)
                        Cursor = Cursors.Arrow;
                }
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (zooming) ZoomUp(e.Location);
                else if (panning)
                {
                    // A single layout or repaint is done for the whole drag, using the flag set by
                    // OnPanLayReq.
                    OnScaleChange(panGfx, panLayReq);
                    panGfx.Dispose();
                    Cursor = Cursors.Arrow;
                    panLayReq = false;
                    panning = false;
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                // One menu is kept and rebuilt each time: subclass items, a separator, then the
                // properties item.
                if (menu == null) menu = new ContextMenuStrip();
                menu.Items.Clear();
                PopulateMenu(menu);
                menu.Items.Add(new ToolStripSeparator());
                ToolStripMenuItem item = new ToolStripMenuItem(Properties.Resources.Properties + "...",
                    Icons.Gui.Standard.Images.Settings(16), Parent.Manager.View.OnShowProperties);
                item.Enabled = !Parent.Manager.View.Locked;
                // Tag carries the axis, so the shared properties handler knows which axis to edit.
                item.Tag = Parent;
                menu.Items.Add(item);
                menu.Show(PointToScreen(e.Location));
            }
            else if (e.Button == MouseButtons.Middle)
            {
                if (Parent.AllowMouseEvents())
                    DoAutoScale();
            }
            base.OnMouseUp(e);
        }

        public void HandleMouseWheel(int delta)
        {
            if (Parent.AllowMouseEvents())
            {
                Point p = PointToClient(Cursor.Position);
                int pixAx = PixelMin;
                int pixPos = Parent.Layout.Align == Orientation.Horizontal ? p.X : p.Y;
                // The zoom center is the cursor's distance from the minimum end as a fraction of
                // the range. Example: horizontal, unflipped, 201 wide, cursor at x 50 gives 50/200
                // = 0.25; vertical, unflipped, 101 high, cursor at y 20 gives (100-20)/100 = 0.8.
                double fctZoomCenter = (double)(Math.Max(pixAx, pixPos) - Math.Min(pixAx, pixPos)) / PixelRange;
                // Wheel-down (negative delta) uses the same 0.9 step as the zoom-in button;
                // wheel-up uses 1/0.9.
                float fctZoom = (delta < 0) ? 0.9F : 1 / 0.9F;
                DoCenterZoom(fctZoomCenter, fctZoom);
            }
        }
    }
}
