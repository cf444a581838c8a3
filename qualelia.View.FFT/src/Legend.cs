/*
 * Draws a legend of the chart's curves in an overlay window and lets the user reorder, hide,
 * remove or drag curves from it. Update rebuilds the LegendEntry list from the value axes and
 * curves held by manager.AcManager and measures each text to size the overlay. UpdateLocation then
 * places the overlay in a chart corner and splits it into node, visibility, buffer and text
 * columns, with one row per entry. Paint draws these columns row by row, and a 200 ms timer
 * repaints only the fill-factor column. Mouse handlers turn a pixel y into a row with (y - column
 * top) / rowHeight; a left press runs a drag that keeps iStart and iPrev as the source and hovered
 * rows until LeftMouseUp swaps the curves and rebuilds the entries.
 */
using System.Drawing;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using SystemIcons = System.Drawing.SystemIcons;
using System.Collections.Generic;
using qualelia.Utility;
using qualelia.View.Utility;
using System;
using System.Windows.Forms;
using qualelia.Client.View;
using GraphicsPath = System.Drawing.Drawing2D.GraphicsPath;
using LinearGradientBrush = System.Drawing.Drawing2D.LinearGradientBrush;
using Matrix = System.Drawing.Drawing2D.Matrix;

using Icons;
using cytaRio.Shared;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Payload of a legend drag; LeftMouseDown puts it into the DataObject next to a
    /// ChannelDragObject, so a drop target can read either one.
    /// </summary>
    public class LegendDragObject
    {
        public Guid CurveId;
        public FFTView View;
        public bool ComingFromSlave;
        /// <summary>
        /// Filled with the curve's InspectraId for inspectra curves and with its DataId for all
        /// other curves.
        /// </summary>
        public string Id;
    }

    /// <summary>
    /// Paint state for one legend row, rebuilt from the curves on every Update.
    /// </summary>
    public class LegendEntry
    {
        /// <summary>
        /// Both color fields are indexes into manager.Res.colorPool: the axis color draws the node
        /// connector, and the curve color draws the fill bar and the text.
        /// </summary>
        public int iColorAxis;
        public int iColorCurve;
        /// <summary>
        /// Set while a drag hovers this row, to show whether the drop lands above (Top) or below
        /// (Bottom) it.
        /// </summary>
        public LegendArrow arrow;
        public LegendNode node;
        /// <summary>
        /// Fill fraction of the curve, copied from Curve.FillFactor and scaled to the bar height in
        /// PaintBuffer.
        /// </summary>
        public float buffer;
        public string text;
        public bool active;
        public bool hidden;
        public bool inspectra;
        public ProfileBaseType inspectraProfileType;
        public Guid CurveGuid;
    }

    public class Legend : ILegend
    {
        /// <summary>
        /// One warning image shared by all legends; PaintText draws it on rows of inactive curves.
        /// </summary>
        static readonly Image imgErr = Icons.Gui.Standard.Images.Warning(16);

        /// <summary>
        /// Pixel width of each icon column and the icon size; it is also the minimum row height.
        /// </summary>
        private const int size = 16;

        private readonly Manager manager;

        private readonly List<LegendEntry> entries;

        private readonly OverlayWindow olwLegend;

        private readonly System.Windows.Forms.Timer bufferTimer;

        private readonly StringFormat textFormat;

        /// <summary>
        /// Height of every row, set in Update to the tallest measured text and never below size.
        /// </summary>
        private int rowHeight;

        /// <summary>
        /// The four column rectangles span the full legend height, and a row r is drawn at column.Y
        /// + r * rowHeight.
        /// </summary>
        private Rectangle rNodes;

        private Rectangle rBuffers;

        private Rectangle rVisibilityIcons;

        private Rectangle rText;

        private bool swappingDisabled;

        private bool dragging;

        private const int InnerOuterDistance = 4;
        private const int LegendOffset = 6;

        private readonly Image inspectraTeachImage = Icons.Gui.All.Images.InspectraTeach(16);
        private readonly Image inspectraExpertImage = Icons.Gui.All.Images.InspectraExpert(16);
        private readonly Image cycleExpertImage = Icons.Gui.All.Images.CycleView(16);
        private readonly Bitmap cycleTeachImage = qualelia.View.Utility.Properties.Resources.cycle_teach_wave_16;

        public Legend(Manager manager)
        {
            this.manager = manager;
            entries = new List<LegendEntry>();

            //create overlay window
            olwLegend = manager.OlwManager.CreateOverlayWindow(Rectangle.Empty, Paint, 3);
            olwLegend.Visible = false;
            olwLegend.Bounds = Rectangle.Empty;

            bufferTimer = new System.Windows.Forms.Timer();
            bufferTimer.Interval = 200;
            bufferTimer.Enabled = false;
            bufferTimer.Tick += bufferTimer_Tick;

            textFormat = new StringFormat();
            textFormat.Alignment = StringAlignment.Near;

            swappingDisabled = false;

            // -1 means no drag is in progress, so ShouldPaintThick returns false for every curve.
            iStart = -1;
        }

        /// <summary>
        /// The timer is stopped, unsubscribed and disposed only here; the overlay window is not
        /// touched.
        /// </summary>
        public void CustomDispose()
        {
            bufferTimer.Stop();
            bufferTimer.Tick -= bufferTimer_Tick;
            bufferTimer.Dispose();
        }

        public void ApplySettings(SettingsActions actions)
        {
            // Visibility and bounds are recorded before Update so the chart is repainted only when
            // the legend appears, disappears, moves or resizes.
            bool oldVisible = Visible;
            Rectangle oldBounds = Bounds;
            Update();

            if (oldVisible != Visible || oldBounds != Bounds)
            {
                actions.calcPaintData = true;
                actions.invalidateChart = true;
            }

            // clear paint data of inactive curves
            foreach (LegendEntry entry in entries)
            {
                if (!entry.active)
                {
                    Curve c = manager.AcManager.GetCurveWithCurveId(entry.CurveGuid);
                    if (c != null)
                    {
                        c.ClearPaintData();
                        actions.calcPaintData = true;
                        actions.invalidateChart = true;
                    }
                }
            }
        }

        public bool Visible
        {
            get { return olwLegend.Visible; }
        }

        public bool Dragging
        {
            get { return dragging; }
        }

        public Rectangle Bounds
        {
            get { return olwLegend.Bounds; }
        }

        /// <summary>
        /// Mirrors the inflate in UpdateLocation: in contour mode the overlay is 4 px larger on
        /// each side than the area holding the columns.
        /// </summary>
        public Rectangle InnerBounds
        {
            get
            {
                var innerBounds = Bounds;
                if (PaintRectangle)
                    innerBounds.Inflate(-InnerOuterDistance, -InnerOuterDistance);
                return innerBounds;
            }
        }

        public bool PaintRectangle
        {
            get { return manager.LayoutManager.LayoutMode == LayoutMode.Contour; }
        }

        /// <summary>
        /// Mouse positions arrive in chart coordinates, the same as the column rectangles, which
        /// are laid out inside the contour frame already; so y needs no shift for the frame.
        /// </summary>
        public int ConvertYPixelToInnerBounds(int y)
        {
            return y;
        }

        private bool stallVisualUpdates;

        /// <summary>
        /// While stalled, every invalidation request is dropped; releasing the stall issues one
        /// full invalidate to make up for them.
        /// </summary>
        public void StallVisualUpdates(bool stall)
        {
            stallVisualUpdates = stall;
            if (!stallVisualUpdates)
                InvalidateOlwLegend();
        }

        public void InvalidateOlwLegend()
        {
            if (!stallVisualUpdates)
                olwLegend.Invalidate();
        }

        public void InvalidateOlwLegend(Rectangle r)
        {
            if (!stallVisualUpdates)
                olwLegend.Invalidate(r);
        }

        public void UpdateLocation()
        {
            UpdateLocation(this.olwLegend.Bounds.Size);
        }

        /// <summary>
        /// Places the legend at 6 px from a chart corner and lays out the columns from left to
        /// right: nodes, optional visibility icons, buffers, text. For a 174 px wide legend with
        /// icons shown at X = 100, nodes start at 100, icons at 116, buffers at 132 and text at 148
        /// with a width of 126.
        /// </summary>
        private void UpdateLocation(Size s)
        {
            Size cs = manager.Chart.Size;

            Rectangle rBounds = new Rectangle(new Point(LegendOffset, LegendOffset), s);

            //if right
            if (!manager.LayoutManager.HorFlipped)
                rBounds.X = cs.Width - rBounds.Width - LegendOffset;

            //if bottom
            if ((manager.LayoutManager.Contour
                    ? !manager.AtManager.Axis.Layout.Flipped
                    : manager.LayoutManager.VerFlipped))
                rBounds.Y = cs.Height - rBounds.Height - LegendOffset;

            var outerBounds = rBounds;
            if (PaintRectangle)
                outerBounds.Inflate(InnerOuterDistance, InnerOuterDistance);

            // Only a real change of bounds moves the overlay and refreshes the additional legend.
            if (this.olwLegend.Bounds != outerBounds)
            {
                this.olwLegend.Bounds = outerBounds;
                manager.AdditionalLegend?.Update();
            }

            rNodes = new Rectangle(rBounds.X, rBounds.Y, size, rBounds.Height);

            int width;
            if (manager.General.showSignalVisibilityIcons)
            {
                rVisibilityIcons = new Rectangle(rBounds.X + size, rBounds.Y, size, rBounds.Height);
                width = size;
            }
            else
            {
                rVisibilityIcons = Rectangle.Empty;
                width = 0;
            }

            rBuffers = new Rectangle(rBounds.X + size + width, rBounds.Y, size, rBounds.Height);

            rText = new Rectangle(rBounds.X + 2 * size + width, rBounds.Y,
                                  rBounds.Width - 2 * size - width, rBounds.Height);
        }

        /// <summary>
        /// Rebuilds every entry from scratch, in value-axis order and then in curve order within
        /// each axis, and sizes the overlay to fit them.
        /// </summary>
        public void Update(Graphics gfx)
        {
            entries.Clear();
            Size maxSize = new Size(0, size);
            foreach (AxisValue a in manager.AcManager.ValueAxes)
            {
                List<Curve> cs = manager.AcManager.GetCurves(a);
                for (int i = 0; i < cs.Count; i++)
                {
                    LegendEntry le = new LegendEntry();

                    le.CurveGuid = cs[i].GetCurveId();
                    le.inspectraProfileType = cs[i].LastProfileType;
                    // The node shape draws a bracket that groups the curves of one axis: the first
                    // and last rows close it, and the rows between continue the vertical line.
                    if (cs.Count == 1)
                        le.node = LegendNode.Single;
                    else if (i == 0)
                        le.node = LegendNode.First;
                    else if (i == cs.Count - 1)
                        le.node = LegendNode.Last;
                    else
                        le.node = LegendNode.Center;
                    string spectrumUnit = cs[i].GetSpectrumUnit();
                    le.text = cs[i].GetDescription() + (!string.IsNullOrEmpty(spectrumUnit) ? " (" + spectrumUnit + ")" : "");
                    le.iColorCurve = cs[i].ColorIndex;
                    le.buffer = cs[i].FillFactor;
                    le.iColorAxis = a.ColorIndex;
                    le.active = cs[i].IsActive();
                    le.inspectra = cs[i].IsInspectraCurve;
                    if (manager.LayoutManager.Contour)
                    {
                        //if contour check if this curve is the synchronization one using is id otherwise hide it
                        if (manager.AcManager.SynchronizationCurveId == cs[i].GetCurveId())
                            le.hidden = false;
                        else
                            le.hidden = true;
                    }
                    else
                        le.hidden = cs[i].Hidden;
                    entries.Add(le);

                    //check max width
                    Size lSize = TextUtility.MeasureText(gfx, le.text, manager.Res.scaledFontLegend.ActualFont);
                    // Measured text gets extra room of at least 4 px or 10 %, whichever is larger:
                    // 30 px becomes max(34, 33) = 34, and 100 px becomes max(104, 110) = 110.
                    int w = (int) Math.Ceiling(Math.Max(lSize.Width + 4, lSize.Width * 1.1));
                    lSize = new Size(w, lSize.Height);
                    maxSize.Height = Math.Max(maxSize.Height, lSize.Height);
                    maxSize.Width = Math.Max(maxSize.Width, lSize.Width);
                }
            }
            rowHeight = maxSize.Height;

            // The timer runs only while the legend is shown, and the legend is shown only when the
            // setting is on and at least one curve exists.
            olwLegend.Visible = bufferTimer.Enabled = manager.General.showLegend && entries.Count > 0;
            if (olwLegend.Visible)
            {
                int signalVisibilityIconsWidth = manager.General.showSignalVisibilityIcons ? size : 0;
                // Three icon widths are reserved besides the visibility column, but the column
                // layout uses only two, so the text column gets maxSize.Width plus 16 px.
                UpdateLocation(new Size((3 * size) + signalVisibilityIconsWidth + maxSize.Width,
                                        maxSize.Height * entries.Count));

                InvalidateOlwLegend();
            }
        }

        public void Update()
        {
            Update(null);
        }

        /// <summary>
        /// Copies the current fill factors into the entries, pairing curves and entries by
        /// position, and repaints only the buffer column; this is skipped while the view is being
        /// dragged.
        /// </summary>
        private void bufferTimer_Tick(object sender, EventArgs e)
        {
            if (olwLegend.Visible && !manager.View.Dragging)
            {
                List<Curve> cs = manager.AcManager.Curves;
                for (int i = 0; i < cs.Count && i < entries.Count; i++)
                    entries[i].buffer = cs[i].FillFactor;

                InvalidateOlwLegend(rBuffers);
            }
        }

        /// <summary>
        /// Draws the connector in the axis color. Single and Center both take the last branch, so
        /// they draw a full-height vertical line with a stub to the right.
        /// </summary>
        private void PaintNode(Graphics gfx, Rectangle r, LegendEntry e)
        {
            Pen p = manager.ResourceManager.ManagedPen(manager.Res.colorPool[e.iColorAxis]);

            if (e.node == LegendNode.None)
            {
                gfx.DrawLine(p, r.X + 2, r.Y + r.Height / 2, r.Right - 2, r.Y + r.Height / 2);
            }
            else if (e.node == LegendNode.First)
            {
                gfx.DrawLine(p, r.X + 2, r.Y + r.Height / 2, r.Right - 2, r.Y + r.Height / 2);
                gfx.DrawLine(p, r.X + r.Width / 2, r.Y + r.Height / 2, r.X + r.Width / 2, r.Bottom);
            }
            else if (e.node == LegendNode.Last)
            {
                gfx.DrawLine(p, r.X + r.Width / 2, r.Y, r.X + r.Width / 2, r.Y + r.Height / 2);
                gfx.DrawLine(p, r.X + r.Width / 2, r.Y + r.Height / 2, r.Right - 2, r.Y + r.Height / 2);
            }
            else
            {
                gfx.DrawLine(p, r.X + r.Width / 2, r.Y, r.X + r.Width / 2, r.Bottom);
                gfx.DrawLine(p, r.X + r.Width / 2, r.Y + r.Height / 2, r.Right - 2, r.Y + r.Height / 2);
            }
            // The drop arrow sits in the right half of the node cell, offset 2 px from the center
            // line and pointing up for Top or down for Bottom, by a quarter of the row height.
            if (e.arrow != LegendArrow.None)
            {
                int x1 = r.X + r.Width / 2 + 2,
                    x2 = x1 + r.Width / 4,
                    x3 = r.Right,
                    y1 = r.Top + r.Height / 2 + (e.arrow == LegendArrow.Top ? -2 : 2),
                    y2 = y1 + (e.arrow == LegendArrow.Top ? -r.Height / 4 : r.Height / 4);

                gfx.DrawLine(p, x1, y1, x2, y1);
                gfx.DrawLine(p, x1, y1, x1, y2);
                gfx.DrawLine(p, x1, y1, x2, y2);
                gfx.DrawLine(p, x2, y2, x3, y2);
            }
        }

        private void PaintBuffer(Graphics gfx, Rectangle r, LegendEntry e)
        {
            r.Inflate(-2, -2);
            Pen p = manager.ResourceManager.ManagedPen(manager.Res.foreColor);
            Brush b = manager.ResourceManager.ManagedBrush(manager.Res.colorPool[e.iColorCurve]);
            // A 20 px row is shrunk to 16 px, so a buffer of 0.5 fills 8 px upward from the
            // bottom; the outline has no top edge.
            int h = (int) (e.buffer * r.Height);

            gfx.FillRectangle(b, r.X + 1, r.Bottom - h, r.Width - 1, h);
            gfx.DrawLine(p, r.X, r.Y, r.X, r.Bottom);
            gfx.DrawLine(p, r.X, r.Bottom, r.Right, r.Bottom);
            gfx.DrawLine(p, r.Right, r.Y, r.Right, r.Bottom);
        }

        /// <summary>
        /// Shows an icon for the curve's profile type in place of the fill bar; any other profile
        /// type leaves the cell empty.
        /// </summary>
        private void PaintInspectraImage(Graphics gfx, Rectangle r, LegendEntry e)
        {
            r.Inflate(-2, -2);
            r.Width += 1;
            r.Height += 1;

            if (e.inspectraProfileType == ProfileBaseType.Inspectra)
                gfx.DrawImage(inspectraTeachImage, r);
            else if (e.inspectraProfileType == ProfileBaseType.InspectraExpert
                     || e.inspectraProfileType == ProfileBaseType.InspectraExpertOffline)
                gfx.DrawImage(inspectraExpertImage, r);
            else if (e.inspectraProfileType == ProfileBaseType.CycleDataExpert)
                gfx.DrawImage(cycleExpertImage, r);
            else if (e.inspectraProfileType == ProfileBaseType.CycleDataTeach)
                gfx.DrawImage(cycleTeachImage, r);
        }

        static private void PaintVisiblityIcon(Graphics gfx, Rectangle r, LegendEntry e)
        {
            gfx.DrawImage(e.hidden
                    ? Icons.Gui.Standard.Images.Invisible(size)
                    : Icons.Gui.Standard.Images.Visible(size),
                r);
        }

        private void PaintText(Graphics gfx, Rectangle r, LegendEntry e)
        {
            Color c = manager.Res.colorPool[e.iColorCurve];
            Brush b = manager.ResourceManager.ManagedBrush(c);
            Font f = manager.Res.scaledFontLegend.ActualFont;

            var isSyncCurve = manager.AcManager.SynchronizationCurveId == e.CurveGuid;
            // The underlined font is created only for the synchronization curve and disposed right
            // after drawing, so the shared legend font is never disposed.
            Font f2 = isSyncCurve ? new Font(f, FontStyle.Underline) : f;
            gfx.DrawString(e.text, f2, b, r, textFormat);
            if (isSyncCurve)
                f2.Dispose();

            if (!e.active)
            {
                // The warning icon is right-aligned in the text cell and centered vertically, and
                // it is shrunk to rowHeight when the rows are shorter than the image.
                var errSize = Math.Min(imgErr.Height, rowHeight);
                var side = errSize;
                var x = r.Right - side;
                var y = r.Y + (rowHeight - side) / 2;
                var rErr = new Rectangle(x, y, side, errSize);
                gfx.DrawImage(imgErr, rErr);
            }
        }

        private void PaintBackgroundRectangle(Graphics gfx, Rectangle r)
        {
            gfx.FillRectangle(manager.GetResourceManager().ManagedBrush(Color.Lavender), r);
            gfx.DrawRectangle(Pens.Black, r.X, r.Y, r.Width - 1, r.Height - 1);
        }

        /// <summary>
        /// Draws the columns in order: frame, nodes, visibility icons, buffers or profile icons,
        /// then text. Each column is drawn only if its rectangle meets innerBounds, so an empty
        /// icon rectangle at the origin is skipped when the bounds lie at positive coordinates.
        /// </summary>
        public void DoPaint(Graphics gfx, Rectangle innerBounds, Rectangle outerBounds)
        {
            if (entries.Count > 0)
            {
                // paint rectangle
                if (PaintRectangle)
                    PaintBackgroundRectangle(gfx, outerBounds);

                //paint nodes
                if (innerBounds.IntersectsWith(rNodes))
                {
                    for (int i = 0; i < entries.Count; i++)
                        PaintNode(gfx, new Rectangle(rNodes.X, rNodes.Y + i * rowHeight, rNodes.Width, rowHeight),
                            entries[i]);
                }

                //paint visibility icons
                if (innerBounds.IntersectsWith(rVisibilityIcons))
                {
                    for (int i = 0; i < entries.Count; i++)
                        PaintVisiblityIcon(gfx,
                            new Rectangle(rVisibilityIcons.X, rVisibilityIcons.Y + i * rowHeight, rVisibilityIcons.Width,
                                rowHeight), entries[i]);
                }


                //paint buffers
                if (innerBounds.IntersectsWith(rBuffers))
                {
                    for (int i = 0; i < entries.Count; ++i)
                    {
                        if (!entries[i].inspectra)
                            PaintBuffer(gfx, new Rectangle(rBuffers.X, rBuffers.Y + i * rowHeight, rBuffers.Width, rowHeight),
                                entries[i]);
                        else
                            PaintInspectraImage(gfx,
                                new Rectangle(rBuffers.X, rBuffers.Y + i * rowHeight, rBuffers.Width, rowHeight), entries[i]);
                    }
                }

                //paint texts
                if (innerBounds.IntersectsWith(rText))
                {
                    for (int i = 0; i < entries.Count; i++)
                        PaintText(gfx,
                            new Rectangle(rText.X, rText.Y + i * rowHeight, (int) Math.Ceiling(rText.Width * 1.0),
                                rowHeight), entries[i]);
                }
            }
        }

        private void Paint(object sender, PaintEventArgs e)
        {
            DoPaint(e.Graphics, InnerBounds, Bounds);
        }

        /// <summary>
        /// True only for the curve of the row where the current drag started; iStart is -1 at all
        /// other times.
        /// </summary>
        public bool ShouldPaintThick(Guid curveGuid)
        {
            return iStart >= 0 && iStart < entries.Count && curveGuid == entries[iStart].CurveGuid;
        }

        /// <summary>
        /// if the slider has been moved on the legend, the signal can be dragged to another position or trash
        /// </summary>
        public bool CanMoveLegendItem(System.Windows.Forms.MouseEventArgs e)
        {
            return olwLegend.Visible && rText.Contains(e.Location);
        }
        /// <summary>
        /// if the slider has been moved on the legend, the signal visibility can changed
        /// </summary>
        public bool CanChangeVisiblity(System.Windows.Forms.MouseEventArgs e)
        {
            if (manager.LayoutManager.Contour) //in contour mode all curves in a panel should change visibility together with the synchro curve
                return false;

            return rVisibilityIcons.Contains(e.Location);
        }
        public void ChangeVisiblity(MouseEventArgs e)
        {
            // The row comes from the y offset within the icon column, and a y outside the rows
            // returns without any change.
            int i = (ConvertYPixelToInnerBounds(e.Y) - rVisibilityIcons.Y) / rowHeight;
            if (i < 0 || i >= entries.Count)
                return;

            var curveGuid = entries[i].CurveGuid;
            Curve curve = manager.AcManager.GetCurveWithCurveId(curveGuid);
            if (curve == null)
                return;

            manager.AcManager.HideOrVisualizeCurve(curve);
        }

        /// <summary>
        /// Returns a copy in which every pixel whose ARGB exactly equals cFrom is set to cTo; the
        /// input bitmap is left unchanged.
        /// </summary>
        static private System.Drawing.Bitmap SetImageColor(System.Drawing.Bitmap bmp, System.Drawing.Color cFrom,
            Color cTo)
        {
            System.Drawing.Bitmap p = new System.Drawing.Bitmap(bmp);
            int from = cFrom.ToArgb();
            for (int x = 0; x < p.Width; ++x)
            {
                for (int y = 0; y < p.Height; ++y)
                {
                    if (p.GetPixel(x, y).ToArgb() == from)
                        p.SetPixel(x, y, cTo);
                }
            }
            return p;
        }

        /// <summary>
        /// iStart is the row where the drag began, and iPrev is the row under the pointer at the
        /// last LeftMouseDrag, or -1 when the pointer was outside the text column.
        /// </summary>
        private int iStart, iPrev;
        private DragImage dragImage;

        public bool WantsToHandleMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            return olwLegend.Visible && rText.Contains(e.Location);
        }

        /// <summary>
        /// Runs the whole drag synchronously: it pauses the manager, builds a drag image, blocks in
        /// DoDragDrop until the drop, then swaps through LeftMouseUp and removes the curve if the
        /// drop was a Move. The pause state from before the press is restored afterwards.
        /// </summary>
        public void LeftMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            //disable invalidating chart
            dragging = true;
            wasPaused = manager.Paused;
            manager.Pause();
            manager.View.RaiseBeginDrag();

            iStart = iPrev = (ConvertYPixelToInnerBounds(e.Y) - rText.Y)/rowHeight;
            // A click above the first row or below the last ends the drag and restores the pause
            // state without dragging.
            if (iStart < 0 || iStart >= entries.Count)
            {
                manager.View.RaiseEndDrag();
                if (!wasPaused)
                    manager.UnPause(false);
                dragging = false;
                iStart = iPrev = -1;
                return;
            }
            manager.Chart.Invalidate();
            manager.Chart.Update();
            //create image and cursor to drag
            Bitmap b = new Bitmap(Math.Min(255, rText.Width), rowHeight);
            // Recolors the black pixels of the channel icon to the foreground color so the icon
            // matches the legend theme.
            Bitmap channelBitmap = SetImageColor(qualelia.View.Utility.Properties.Resources.signal_analog_16, Color.Black,
                manager.Res.foreColor);
            Point p = new Point(0, b.Height/2);
            using (Graphics gfx = Graphics.FromImage(b))
            {
                gfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
                gfx.FillRectangle(Brushes.Magenta, new Rectangle(Point.Empty, b.Size));
                gfx.DrawImageUnscaled(channelBitmap, new Point(0, (rowHeight - size) / 2));
                gfx.DrawString(entries[iStart].text, manager.Res.scaledFontLegend.ActualFont,
                    manager.ResourceManager.ManagedBrush(manager.Res.foreColor), 20, 0);
            }
            Curve c = manager.AcManager.Curves[iStart];

            Curve deleteCurve = null;

            using (dragImage = new DragImage(b, Color.Magenta, p))
            {
                LegendDragObject dragData = new LegendDragObject();
                dragData.CurveId = c.GetCurveId();
                dragData.View = manager.View;
                dragData.ComingFromSlave = false;
                dragData.Id = c.IsInspectraCurve ? c.InspectraId : c.DataId;

                DataObject dataObject = new DataObject();
                dataObject.SetData(new ChannelDragObject(c.DataId));
                dataObject.SetData(dragData);
                EnableSwapping();
                DragDropEffects result = manager.Chart.DoDragDrop(dataObject,
                    DragDropEffects.Copy | DragDropEffects.Move);
                // A Move means the curve left this view, so it is removed, but only after the drag
                // has fully ended.
                if (result == DragDropEffects.Move)
                {
                    deleteCurve = c;
                }
                if (result != DragDropEffects.Scroll) // set after drag move occured in chart control
                {
                    DisableSwapping();
                }
            }
            manager.View.RaiseEndDrag();
            // Still inside the drag, LeftMouseUp performs the swap if swapping remained enabled
            // and rebuilds the entries, and the DisableSwapping that follows clears any arrows
            // left on the rows.
            LeftMouseUp();
            DisableSwapping();

            if (!wasPaused)
                manager.UnPause(false);
            if (deleteCurve != null)
                manager.AcManager.Remove(deleteCurve);
            dragging = false;
        }

        /// <summary>
        /// Tracks the hovered row and half while dragging. With rowHeight 20 and rText.Y 10, y = 47
        /// gives row (37)/20 = 1, and an offset of 37 - 20 = 17 falls in the lower half, so the
        /// arrow is Bottom.
        /// </summary>
        public void LeftMouseDrag(Point p)
        {
            if (swappingDisabled)
                return;

            // determine position of item for drag and drop    
            LegendArrow arrow;
            int i = rText.Contains(p) ? (ConvertYPixelToInnerBounds(p.Y) - rText.Y)/rowHeight : -1;

            if (i == -1)
                arrow = LegendArrow.None;
            else if ((ConvertYPixelToInnerBounds(p.Y) - rText.Y - i*rowHeight) < (rowHeight/2))
                arrow = LegendArrow.Top;
            else
                arrow = LegendArrow.Bottom;
            //if we point at a new item then update
            if (i != iPrev)
            {
                if (iPrev != -1 && iPrev < entries.Count)
                    entries[iPrev].arrow = LegendArrow.None;
                if (i != -1 && i < entries.Count)
                    entries[i].arrow = arrow;

                InvalidateOlwLegend(rNodes);
            }
            else if (i != -1 && i < entries.Count)
            {
                if (entries[i].arrow != arrow)
                {
                    entries[i].arrow = arrow;
                    InvalidateOlwLegend(rNodes);
                }
            }
            iPrev = i;
        }

        /// <summary>
        /// The row carrying an arrow is the drop target; this returns its axis and the insert index
        /// in that axis. A curve at index 2 with a Bottom arrow gives index 3.
        /// </summary>
        public AxisValue GetAxisValueWhileSwapping(out int index)
        {
            if (SwappingEnabled)
            {
                foreach (LegendEntry entry in entries)
                {
                    if (entry.arrow != LegendArrow.None) // hence the mouse is here
                    {
                        Curve curve = manager.AcManager.GetCurveWithCurveId(entry.CurveGuid);
                        if (curve != null)
                        {
                            AxisValue axis = manager.AcManager.GetValueAxis(curve);
                            if (axis != null)
                            {
                                // this curve is currently in another axis and we need
                                // its index in this axis
                                index = manager.AcManager.GetCurves(axis).IndexOf(curve);
                                if (entry.arrow == LegendArrow.Bottom)
                                    index = index + 1;
                                return axis;
                            }
                        }
                    }
                }
            }
            index = -1;
            return null;
        }

        /// <summary>
        /// Clears all arrows and repaints only on the first call; later calls do nothing until
        /// EnableSwapping resets the flag.
        /// </summary>
        public void DisableSwapping()
        {
            if (!swappingDisabled)
            {
                swappingDisabled = true;
                foreach (LegendEntry e in entries)
                    e.arrow = LegendArrow.None;

                InvalidateOlwLegend();
            }
        }

        public void EnableSwapping()
        {
            swappingDisabled = false;
        }

        public bool SwappingEnabled // only used externally by check if we can really do it
        {
            get { return !swappingDisabled; }
        }

        bool wasPaused;

        /// <summary>
        /// Swaps the dragged curve with the hovered one, placing it before the hovered curve when
        /// the arrow was Top. When the pointer left the text column, iPrev is -1 and the target
        /// passed to Swap is null.
        /// </summary>
        public void LeftMouseUp()
        {
            if (iStart < 0 || iStart >= manager.AcManager.Curves.Count)
                return;

            if (!swappingDisabled)
            {
                Curve p = null;
                bool top = false;

                if (iPrev != -1)
                {
                    p = manager.AcManager.Curves[iPrev];
                    top = (entries[iPrev].arrow == LegendArrow.Top);
                    entries[iPrev].arrow = LegendArrow.None;
                }

                manager.AcManager.Swap(manager.AcManager.Curves[iStart], p, top);
            }
            // Update rebuilds the entries, which also discards any arrow state that was left over.
            Update();
            iStart = -1;

            if (!wasPaused)
                manager.UnPause(false);

            manager.View.UpdatePausePlayButtons();
        }


        /// <summary>
        /// Returns the row under a right click in the text column, or -1 anywhere else.
        /// </summary>
        public int RightMouseUp(MouseEventArgs e)
        {
            return rText.Contains(e.Location) ? (ConvertYPixelToInnerBounds(e.Y) - rText.Y)/rowHeight : -1;
        }

        int iCurve;

        /// <summary>
        /// Stores the clicked row in iCurve, which the menu handlers then use. The row comes from
        /// the bounds inside the frame, so clicks in any column count.
        /// </summary>
        public void AddProperties(ContextMenuStrip menu, MouseEventArgs e)
        {
            if (olwLegend.Visible)
            {
                if (InnerBounds.Contains(e.Location))
                {
                    iCurve = (ConvertYPixelToInnerBounds(e.Y) - rText.Y)/rowHeight;
                    Curve c = manager.AcManager.Curves[iCurve];
                    bool multipleCurves = manager.AcManager.Curves.Count > 1;

                    int c0 = menu.Items.Count;

                    // Remove is offered unless the host is offline and holds a single curve, and
                    // it is disabled when the view does not allow changing signals.
                    if (!manager.View.OfflineHost || multipleCurves)
                    {
                        ToolStripMenuItem t = new ToolStripMenuItem(Properties.Resources.RemoveSignal,
                            Icons.Gui.Standard.Images.Delete(size), OnRemoveCurve);
                        t.Enabled = manager.View.AllowChangeSignals;
                        menu.Items.Add(t);
                    }

                    // Hide, visualize-only and change-main apply only when more than one curve
                    // exists, and change-main is omitted for the current synchronization curve.
                    if (multipleCurves)
                    {
                        String t = c.Hidden ? Properties.Resources.VisualizeSignal : Properties.Resources.HideSignal;
                        Image img = c.Hidden
                            ? Icons.Gui.Standard.Images.Visible(size)
                            : Icons.Gui.Standard.Images.Invisible(size);
                        ToolStripMenuItem item1 = new ToolStripMenuItem(t, img, OnHideOrVisualizeCurve)
                            { Enabled = !manager.View.Locked };
                        menu.Items.Add(item1);

                        ToolStripMenuItem item2 = new ToolStripMenuItem(Properties.Resources.VisualizeOnly,
                            Icons.Gui.Standard.Images.Visible(size),
                            OnVisualizeOnly) {Enabled = !manager.View.Locked};
                        menu.Items.Add(item2);

                        if (c != manager.AcManager.GetSynchronizationCurve())
                        {
                            ToolStripMenuItem item = new ToolStripMenuItem(
                                manager.View.Mode == FFTView.ViewMode.Spectrum
                                    ? Properties.Resources.ChangeMainSpectrum
                                    : Properties.Resources.ChangeMainCurve, null,
                                OnSetMainCurve) {Enabled = !manager.View.Locked};
                            menu.Items.Add(item);
                        }
                    }
                    // A separator is added only when this method added at least one item.
                    if (c0 != menu.Items.Count)
                        menu.Items.Add(new ToolStripSeparator());
                }
            }
        }

        private void OnRemoveCurve(Object sender, EventArgs e)
        {
            manager.AcManager.Remove(manager.AcManager.Curves[iCurve]);
        }

        private void OnHideOrVisualizeCurve(Object sender, EventArgs e)
        {
            Curve c = manager.AcManager.Curves[iCurve];
            manager.AcManager.HideOrVisualizeCurve(c);
        }

        private void OnVisualizeOnly(Object sender, EventArgs e)
        {
            Curve c = manager.AcManager.Curves[iCurve];
            manager.AcManager.VisualizeOnly(c);
        }

        /// <summary>
        /// The main curve is changed through a full settings round trip, so the change goes through
        /// ApplySettings like any other settings change.
        /// </summary>
        private void OnSetMainCurve(Object sender, EventArgs e)
        {
            Curve c = manager.AcManager.Curves[iCurve];

            ManagerSettings s = manager.CreateSettings();
            s.acSettings.SynchronizationCurveId = c.GetCurveId();
            manager.ApplySettings(s);
        }
    }
}
