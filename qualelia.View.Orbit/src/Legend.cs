/*
 * Builds and draws a chart legend in an overlay window, and defines the settings classes the chart
 * view uses. Legend.Update lists one row per item under each value axis, measures the text, and
 * sizes and places the overlay. It stores the row height and the node, icon and text column
 * rectangles that painting and all mouse handlers rely on, so Update must run before those
 * handlers give meaningful rows. A drag runs LeftMouseDown, then LeftMouseDrag, then LeftMouseUp,
 * sharing iStart, iPrev and per-entry arrows. GeneralSettings and ManagerSettings load and save
 * the view's options through the registry profiler and XML.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using qualelia.Utility;
using Standard = Icons.Gui.Standard;
using qualelia.View.Orbit.Properties;
using qualelia.View.Utility;

namespace qualelia.View.Orbit
{
    using XmlHelper = qualelia.View.Utility.XmlHelper;
    class Legend : ILegend
    {
        /// <summary>
        /// Pixel edge used for the node and icon column widths, the warning and menu images, and
        /// the minimum row height.
        /// </summary>
        const int size = 16;
        readonly Manager manager;
        /// <summary>
        /// Rebuilt from scratch on every Update; a row index from a mouse position indexes this
        /// list.
        /// </summary>
        readonly List<LegendEntry> entries;
        readonly OverlayWindow olwLegend;
        static readonly Image imgErr = Standard.Images.Warning(size);
        readonly StringFormat textFormat;
        /// <summary>
        /// Tallest measured entry text; Update starts the measurement at size, so once Update has
        /// run this is at least 16.
        /// </summary>
        int rowHeight;
        /// <summary>
        /// Column rectangles in chart coordinates, laid out left to right as nodes, icon, text by
        /// UpdateLocation.
        /// </summary>
        Rectangle rNodes;
        Rectangle rText;
        Rectangle rIcon;
        /// <summary>
        /// Row where the drag started; iPrev is the row last hovered during the drag, or -1 when
        /// the pointer is outside the text column.
        /// </summary>
        int iStart;
        int iPrev;
        DragImage dragImage;
        /// <summary>
        /// Row under the pointer when the context menu was built; OnRemoveCurve reads it later.
        /// </summary>
        int iRemove;

        public Legend(Manager manager)
        {
            this.manager = manager;
            entries = new List<LegendEntry>();
            // The overlay starts with empty bounds and hidden; Update gives it a size and makes it
            // visible only when there is something to show.
            olwLegend = manager.OlwManager.CreateOverlayWindow(Rectangle.Empty, Paint);
            olwLegend.Visible = false;
            textFormat = new StringFormat();
            textFormat.Trimming = StringTrimming.None;
            textFormat.Alignment = StringAlignment.Near;
            textFormat.LineAlignment = StringAlignment.Center;
        }

        public void Dispose()
        {
            if (olwLegend != null)
            {
                olwLegend.Close();
            }
        }

        #region ILegend Members

        public void ApplySettings(SettingsActions actions)
        {
            // Snapshots visibility and bounds so the chart is only recalculated and repainted when
            // Update actually changed the legend.
            bool b = Visible;
            Rectangle r = Bounds;
            Update();
            if (b != Visible || r != Bounds)
            {
                actions.calcPaintData = true;
                actions.invalidateChart = true;
            }
        }

        public bool Visible
        {
            get { return olwLegend.Visible; }
        }

        public Rectangle Bounds
        {
            get { return olwLegend.Bounds; }
        }

        public void UpdateLocation()
        {
            UpdateLocation(olwLegend.Bounds.Size);
        }

        void UpdateLocation(Size s)
        {
            // Margin in pixels between the legend and the chart edge. Example: chart 400x300,
            // legend 150x54, TopRight gives location (246, 4).
            int d = 4;

            Size sChart = manager.Chart.Size;
            Rectangle r = new Rectangle();
            r.Size = s;
            switch (manager.LayoutManager.LegendPosition)
            {
                case ContentAlignment.TopLeft:
                    r.Location = new Point(d, d);
                    break;
                case ContentAlignment.TopCenter:
                    r.Location = new Point((sChart.Width - r.Width) / 2, d);
                    break;
                case ContentAlignment.TopRight:
                    r.Location = new Point(sChart.Width - r.Width - d, d);
                    break;
                case ContentAlignment.MiddleLeft:
                    r.Location = new Point(d, (sChart.Height - r.Height) / 2);
                    break;
                case ContentAlignment.MiddleCenter:
                    r.Location = new Point((sChart.Width - r.Width) / 2, (sChart.Height - r.Height) / 2);
                    break;
                case ContentAlignment.MiddleRight:
                    r.Location = new Point(sChart.Width - r.Width - d, (sChart.Height - r.Height) / 2);
                    break;
                case ContentAlignment.BottomLeft:
                    r.Location = new Point(d, sChart.Height - r.Height - d);
                    break;
                case ContentAlignment.BottomCenter:
                    r.Location = new Point((sChart.Width - r.Width) / 2, sChart.Height - r.Height - d);
                    break;
                case ContentAlignment.BottomRight:
                    r.Location = new Point(sChart.Width - r.Width - d, sChart.Height - r.Height - d);
                    break;
            }
            olwLegend.Bounds = r;
            // The additional legend is refreshed after this one moves, with its position
            // presumably depending on this legend's bounds.
            manager.AdditionalLegend?.Update();

            // Continuing the example: rNodes starts at x 246, rIcon at 262, rText at 278 with
            // width 118, and all three share the legend's full height.
            rNodes = new Rectangle(r.X, r.Y, size, r.Height);
            rIcon = new Rectangle(r.X + size, r.Y, size, r.Height);
            rText = new Rectangle(r.X + size * 2, r.Y, r.Width - size * 2, r.Height);
        }

        /// <summary>
        /// A null gfx makes TextUtility fall back to TextRenderer measurement, which is how the
        /// parameterless Update works.
        /// </summary>
        public void Update(Graphics gfx)
        {
            entries.Clear();
            Size sText = new Size(0, size);
            foreach (AxisValue axisValue in manager.AcManager.ValueAxes)
            {
                var items = new List<IItem>(manager.AcManager.GetItems(axisValue));
                for (int i = 0; i < items.Count; i++)
                {
                    LegendEntry entry = new LegendEntry();
                    // Tree shape per axis: one item gives Single; three items give First, Center,
                    // Last, so the node lines join into a bracket.
                    if (items.Count == 1)
                    {
                        entry.node = LegendNode.Single;
                    }
                    else if (i == 0)
                    {
                        entry.node = LegendNode.First;
                    }
                    else if (i == items.Count - 1)
                    {
                        entry.node = LegendNode.Last;
                    }
                    else
                    {
                        entry.node = LegendNode.Center;
                    }
                    ItemCurve item = items[i] as ItemCurve;
                    if (item != null)
                    {
                        // Curve items show their configured legend name and an icon; other items
                        // show their plain name and no icon.
                        entry.text = item.Settings.LegendName;
                    }
                    else
                    {
                        entry.text = items[i].Name;
                    }
                    entry.iColorCurve = items[i].ColorIndex;
                    entry.iColorAxis = axisValue.ColorIndex;
                    entry.active = items[i].IsActive();
                    // Index into the full item list, not the per-axis list, so drag and remove can
                    // find the item again after the legend is rebuilt.
                    entry.itemIndex = manager.AcManager.Items.IndexOf(items[i]);
                    entry.showIcon = item != null;
                    entries.Add(entry);
                    Size sTemp = TextUtility.MeasureText(gfx, entry.text, manager.Res.scaledFontLegend.ActualFont);
                    sText.Height = Math.Max(sText.Height, sTemp.Height);
                    sText.Width = Math.Max(sText.Width, sTemp.Width);
                }
            }
            rowHeight = sText.Height;
            olwLegend.Visible = manager.General.showLegend && entries.Count > 0;
            if (olwLegend.Visible)
            {
                // Width is two 16-pixel columns for node and icon, the text, and two more columns
                // of slack that the text rectangle keeps for the warning image. Example: 3 entries
                // with widest text 80x18 give 144x54.
                UpdateLocation(new Size(4 * size + sText.Width, sText.Height * entries.Count));
                olwLegend.Invalidate();
            }
        }

        public void Update()
        {
            Update(null);
        }

        void PaintNode(Graphics gfx, Rectangle r, LegendEntry e)
        {
            Pen p;
            // A negative axis color index falls back to the foreground color.
            if (e.iColorAxis >= 0)
            {
                p = manager.ResManager.ManagedPen(manager.Res.colorPool[e.iColorAxis]);
            }
            else
            {
                p = manager.ResManager.ManagedPen(manager.Res.foreColor);
            }
            if (e.node == LegendNode.Single)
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
            // Drop marker shown while dragging. Example for a 16x18 cell at x 0: x1 10, x2 14, x3
            // 16; for Top, y1 7 and y2 3. It draws a short horizontal stub, a vertical stub, a
            // diagonal between them, and a line out to the right edge.
            if (e.arrow != LegendArrow.None)
            {
                int x1 = r.X + r.Width / 2 + 2;
                int x2 = x1 + r.Width / 4;
                int x3 = r.Right;
                int y1 = r.Top + r.Height / 2 + (e.arrow == LegendArrow.Top ? -2 : 2);
                int y2 = y1 + (e.arrow == LegendArrow.Top ? -r.Height / 4 : r.Height / 4);
                gfx.DrawLine(p, x1, y1, x2, y1);
                gfx.DrawLine(p, x1, y1, x1, y2);
                gfx.DrawLine(p, x1, y1, x2, y2);
                gfx.DrawLine(p, x2, y2, x3, y2);
            }
        }

        void PaintIcon(Graphics gfx, Rectangle r, LegendEntry e)
        {
            // Shrinks the cell by 2 pixels per side and then adds 1 back, so a 16x18 cell draws
            // the bitmap at 13x15.
            r.Inflate(-2, -2);
            r.Width += 1; r.Height += 1;
            // itemIndex is checked against the curve list because it was computed from the item
            // list.
            if (e.itemIndex >= 0 && e.itemIndex < manager.AcManager.Curves.Count)
            {
                gfx.DrawImage(manager.AcManager.Curves[e.itemIndex].Bitmap, r);
            }
        }

        void PaintText(Graphics gfx, Rectangle r, LegendEntry e)
        {
            Brush b = manager.ResManager.ManagedBrush(manager.Res.colorPool[e.iColorCurve], false);
            gfx.DrawString(e.text, manager.Res.scaledFontLegend.ActualFont, b, r, textFormat);
            if (!e.active)
            {
                // Inactive items get the warning image at the right end of the text rectangle,
                // vertically centered in the row.
                gfx.DrawImage(imgErr, r.Right - imgErr.Width, r.Y + (rowHeight - imgErr.Height) / 2, size, size);
            }
        }

        public void DoPaint(Graphics gfx, Rectangle clip)
        {
            if (entries.Count > 0)
            {
                // Each column is only redrawn when the clip touches it, so LeftMouseDrag's
                // invalidation of rNodes repaints just the node lines.
                if (clip.IntersectsWith(rNodes))
                {
                    for (int i = 0; i < entries.Count; i++)
                    {
                        PaintNode(gfx, new Rectangle(rNodes.X, rNodes.Y + i * rowHeight, rNodes.Width, rowHeight), entries[i]);
                    }
                }
                if (clip.IntersectsWith(rIcon))
                {
                    for (int i = 0; i < entries.Count; i++)
                    {
                        if (entries[i].showIcon)
                        {
                            PaintIcon(gfx, new Rectangle(rIcon.X, rIcon.Y + i * rowHeight, rIcon.Width, rowHeight), entries[i]);
                        }
                    }
                }
                if (clip.IntersectsWith(rText))
                {
                    for (int i = 0; i < entries.Count; i++)
                    {
                        PaintText(gfx, new Rectangle(rText.X, rText.Y + i * rowHeight, rText.Width, rowHeight), entries[i]);
                    }
                }
            }
        }

        void Paint(object sender, PaintEventArgs e)
        {
            DoPaint(e.Graphics, e.ClipRectangle);
        }

        public bool MouseMove(MouseEventArgs e)
        {
            // Reports true while the pointer is over the visible text column.
            return olwLegend.Visible && rText.Contains(e.Location);
        }

        /// <summary>
        /// Returns a copy in which every pixel whose ARGB exactly equals cFrom becomes cTo; the
        /// source bitmap is left as is.
        /// </summary>
        static Bitmap SetImageColor(Bitmap bmp, Color cFrom, Color cTo)
        {
            Bitmap bmp2 = new Bitmap(bmp);
            int colorFrom = cFrom.ToArgb();
            for (int x = 0; x < bmp2.Width; x++)
            {
                for (int y = 0; y < bmp2.Height; y++)
                {
                    if (bmp2.GetPixel(x, y).ToArgb() == colorFrom) { bmp2.SetPixel(x, y, cTo); }
                }
            }
            return bmp2;
        }

        public bool LeftMouseDown(MouseEventArgs e)
        {
            if (olwLegend.Visible)
            {
                if (rText.Contains(e.Location))
                {
                    // Pausing the manager for the drag is undone in LeftMouseUp.
                    manager.Paused = true;
                    manager.View.RaiseBeginDrag();
                    // Both indices start at the pressed row. Example: rowHeight 18 and a press 40
                    // pixels below the text top gives row 2.
                    iStart = iPrev = (e.Y - rText.Y) / rowHeight;
                    // The drag image is capped at 255 pixels wide and is one row high.
                    Bitmap bmp = new Bitmap(Math.Min(255, rText.Width), rowHeight);
                    Bitmap icon = SetImageColor(qualelia.View.Utility.Properties.Resources.signal_analog_16, Color.Black, manager.Res.foreColor);
                    using (Graphics gfx = Graphics.FromImage(bmp))
                    {
                        gfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
                        // Magenta fills the background and is passed to DragImage as its key
                        // color, so only the icon and text show.
                        gfx.FillRectangle(Brushes.Magenta, new Rectangle(Point.Empty, bmp.Size));
                        // The icon sits at x 5, and the text starts at x 21, just after the
                        // 16-pixel icon.
                        gfx.DrawImageUnscaled(icon, new Point(5, (rowHeight - size) / 2));
                        gfx.DrawString(entries[iStart].text, manager.Res.scaledFontLegend.ActualFont,
                            manager.ResManager.ManagedBrush(manager.Res.foreColor, false), 21f, 0f);
                    }
                    // The image is held at its vertical middle, with the pointer at its left edge.
                    Point offset = new Point(0, bmp.Height / 2);
                    dragImage = new DragImage(bmp, Color.Magenta, offset);
                    return true;
                }
            }
            return false;
        }

        public void LeftMouseDrag(MouseEventArgs e)
        {
            // Rows come from the offset below the text top divided by rowHeight; outside the text
            // column the target is -1.
            int i = rText.Contains(e.Location) ? (e.Y - rText.Y) / rowHeight : -1;
            LegendArrow a;
            if (i == -1)
            {
                a = LegendArrow.None;
            }
            else
            {
                // The upper half of a row gives a Top marker and the lower half a Bottom marker.
                // Example: rowHeight 18, offset 40 gives row 2 at 4 pixels into it, so Top.
                a = (e.Y - rText.Y - i * rowHeight < rowHeight / 2) ? LegendArrow.Top : LegendArrow.Bottom;
            }
            // When the pointer moves to another row, the old row's marker is cleared before the
            // new one is set, so at most one marker shows.
            if (i != iPrev)
            {
                if (iPrev != -1)
                {
                    entries[iPrev].arrow = LegendArrow.None;
                }
                if (i != -1)
                {
                    entries[i].arrow = a;
                }
                olwLegend.Invalidate(rNodes);
            }
            else if (i != -1)
            {
                if (entries[i].arrow != a)
                {
                    entries[i].arrow = a;
                    olwLegend.Invalidate(rNodes);
                }
            }
            iPrev = i;
        }

        public void LeftMouseUp()
        {
            // item stays null when the drop happens outside the text column (iPrev -1) or the
            // entry's index no longer fits the item list.
            IItem item = null;
            bool atTop = false;
            List<IItem> items = manager.AcManager.Items;
            if (iPrev > -1 && iPrev < entries.Count)
            {
                LegendEntry d = entries[iPrev];
                if (d != null)
                {
                    int i = d.itemIndex;
                    if (i > -1 && i < items.Count)
                    {
                        item = items[i];
                    }
                    // Top means the dragged item goes above the target item, Bottom below it; the
                    // marker is cleared before the rows are rebuilt.
                    atTop = d.arrow == LegendArrow.Top;
                    d.arrow = LegendArrow.None;
                }
            }
            if (iStart > -1 && iStart < entries.Count)
            {
                LegendEntry d = entries[iStart];
                if (d != null)
                {
                    int i = d.itemIndex;
                    if (i > -1 && i < items.Count)
                    {
                        // Swap is called even when the target item is null; the item list itself
                        // is changed here.
                        manager.AcManager.Swap(items[i], item, atTop);
                    }
                }
            }
            // Tear-down runs in order: release the drag image, rebuild the rows for the new item
            // order, end the drag, then resume the manager.
            dragImage.Dispose();
            Update();
            manager.View.RaiseEndDrag();
            manager.Paused = false;
        }

        public int RightMouseUp(MouseEventArgs e)
        {
            // Returns the row under the pointer, or -1 outside the text column.
            return !rText.Contains(e.Location) ? -1 : (e.Y - rText.Y) / rowHeight;
        }

        public void AddProperties(ContextMenuStrip menu, MouseEventArgs e)
        {
            if (olwLegend.Visible)
            {
                if (olwLegend.Bounds.Contains(e.Location))
                {
                    // The row is computed now because the handler runs later, when the pointer has
                    // moved to the menu.
                    iRemove = (e.Y - rText.Y) / rowHeight;
                    ToolStripMenuItem itemRC = new ToolStripMenuItem(Resources.RemoveItem, Standard.Images.Delete(size), OnRemoveCurve);
                    // The remove entry is still added when the view is locked, but disabled.
                    itemRC.Enabled = !manager.View.Locked;
                    menu.Items.Add(itemRC);
                    menu.Items.Add(new ToolStripSeparator());
                }
            }
        }

        void OnRemoveCurve(object sender, EventArgs e)
        {
            // Maps the stored row through its itemIndex to the item in the full list.
            manager.AcManager.Remove(manager.AcManager.Items[entries[iRemove].itemIndex]);
        }

        #endregion ILegend Members
    }


    class TextUtility
    {
        public static Size MeasureText(Graphics gfx, string text, Font font)
        {
            if (gfx == null)
            {
                // Without a Graphics, TextRenderer measuring is used; with one, GDI+ MeasureString
                // is used and its float size rounded.
                return TextRenderer.MeasureText(text, font);
            }
            return Size.Round(gfx.MeasureString(text, font));
        }
    }

    /// <summary>
    /// Bag of flags that settings code sets to tell the caller what to redo, such as layout, paint
    /// data or repaints.
    /// </summary>
    class SettingsActions
    {
        public bool layout;
        public bool calcPaintData;
        public bool invalidateAxes;
        public bool invalidateChart;
        public bool invalidateMarkers;
        public bool fireUpdateTimeChanged;

        public SettingsActions(bool initialValue)
        {
            layout = initialValue;
            calcPaintData = initialValue;
            invalidateAxes = initialValue;
            invalidateChart = initialValue;
            invalidateMarkers = initialValue;
            // fireUpdateTimeChanged always starts false, whatever initialValue is.
            fireUpdateTimeChanged = false;
        }

        /// <summary>
        /// Write-only shortcut that sets the three invalidate flags together.
        /// </summary>
        public bool InvalidateAll
        {
            set
            {
                invalidateAxes = value;
                invalidateChart = value;
                invalidateMarkers = value;
            }
        }

        /// <summary>
        /// Write-only shortcut that sets every flag except fireUpdateTimeChanged.
        /// </summary>
        public bool FullLayout
        {
            set
            {
                layout = value;
                calcPaintData = value;
                invalidateAxes = value;
                invalidateChart = value;
                invalidateMarkers = value;
            }
        }

        /// <summary>
        /// One shared all-false instance; any flag written into it stays set for every later user.
        /// </summary>
        public static readonly SettingsActions Dummy = new SettingsActions(false);
    }

    class GeneralSettings : RegistrySettings
    {
        /// <summary>
        /// Name of the XML element, and the base for the registry section name.
        /// </summary>
        private const string SECTION = "General";
        private string section;

        public const int MinimumTriggerDistanceTicks = 50000;
        
        public bool showAllCircles;
        public bool showLegend;
        public bool showToolbar;
        public bool fullLegend;
        private TimeSpan updateTime;
        public TimeSpan UpdateTime
        {
            get { return updateTime; }
            set { updateTime = value; }
        }

        public bool adaptPlaneCount;

        /// <summary>
        /// The default memory limit comes from 524288 values (1048576 / 2) converted to megabytes.
        /// The next line converts that back into a sample count, so these two statics must stay in
        /// this order.
        /// </summary>
        public static int MaxDataMemoryMegabytesDefault = (int)LayoutManager.ConvertFromNrValuesToMB(1048576 / 2);
        public static int MaxSamplesAllPlanesDefault = LayoutManager.ConvertFromMBToNrValues(MaxDataMemoryMegabytesDefault);
        public int maxDataMemoryMegabytes;
        private readonly bool plrHost;

        public GeneralSettings(OrbitView.ViewMode mode, bool plrHost)
            : base(mode)
        {
            // 50 ms is set before the registry load so it becomes the default when the registry
            // has no UpdateTime.
            UpdateTime = TimeSpan.FromMilliseconds(50);
            this.plrHost = plrHost;
            section = Manager.GetRegistrySection(SECTION, plrHost);
            LoadFromRegistry(plrHost);
            // maxDataMemoryMegabytes is not read from the registry, so a new instance always
            // starts at the default and only XML changes it.
            maxDataMemoryMegabytes = MaxDataMemoryMegabytesDefault;
        }

        public void LoadFromRegistry(bool plrHost)
        {
            var pro = OrbitViewPlugin.GetProfiler(Mode);
            showLegend = pro.ReadProfileBool(section, "showLegend", true);
            showToolbar = pro.ReadProfileBool(section, "showToolbar", true);
            // The key "showGrid" holds showAllCircles in both the registry and XML.
            showAllCircles = pro.ReadProfileBool(section, "showGrid", true);
            // fullLegend defaults to its current value, which is false on first construction.
            fullLegend = pro.ReadProfileBool(section, "FullLegend", fullLegend);
            UpdateTime = TimeSpan.FromMilliseconds(pro.ReadProfileInt(section, "UpdateTime", (int)UpdateTime.TotalMilliseconds));
            adaptPlaneCount = pro.ReadProfileBool(section, "adaptPlaneCount", true);
        }

        /// <summary>
        /// Writes nothing unless bGeneral is true, and never writes the memory limit.
        /// </summary>
        public void SaveToRegistry(bool bGeneral, bool bHarmonicTable)
        {
            var pro = OrbitViewPlugin.GetProfiler(Mode);
            if (bGeneral)
            {
                pro.WriteProfileBool(section, "showLegend", showLegend);
                pro.WriteProfileBool(section, "showToolbar", showToolbar);
                pro.WriteProfileBool(section, "showGrid", showAllCircles);
                pro.WriteProfileBool(section, "FullLegend", fullLegend);
                pro.WriteProfileInt(section, "UpdateTime", (int)UpdateTime.TotalMilliseconds);
                pro.WriteProfileBool(section, "adaptPlaneCount", adaptPlaneCount);
            }
        }

        public static GeneralSettings LoadFromXml(System.Xml.XmlNode node, OrbitView.ViewMode mode, bool bPlr)
        {
            // Starts from a registry-loaded instance, so elements absent from the XML, or a
            // missing General node, keep the registry values.
            GeneralSettings ret = new GeneralSettings(mode, bPlr);
            node = node[SECTION];
            if (node != null)
            {
                ret.showLegend = XmlHelper.LoadElementBool(node, "showLegend", ret.showLegend);
                ret.showToolbar = XmlHelper.LoadElementBool(node, "showToolbar", ret.showToolbar);
                ret.showAllCircles = XmlHelper.LoadElementBool(node, "showGrid", ret.showAllCircles);
                ret.fullLegend = XmlHelper.LoadElementBool(node, "FullLegend", ret.fullLegend);
                ret.UpdateTime = TimeSpan.FromMilliseconds(XmlHelper.LoadElementInt(node, "UpdateTime",
                    (int)ret.UpdateTime.TotalMilliseconds));
                ret.adaptPlaneCount = XmlHelper.LoadElementBool(node, "adaptPlaneCount");
                // maxDataMem falls back to the static default rather than the registry value.
                ret.maxDataMemoryMegabytes = XmlHelper.LoadElementInt(node, "maxDataMem", MaxDataMemoryMegabytesDefault);
            }
            return ret;
        }

        public void SaveToXml(System.Xml.XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement(SECTION);
            XmlHelper.AddElement(xmlOut, "showLegend", showLegend);
            XmlHelper.AddElement(xmlOut, "showToolbar", showToolbar);
            XmlHelper.AddElement(xmlOut, "showGrid", showAllCircles);
            XmlHelper.AddElement(xmlOut, "FullLegend", fullLegend);
            XmlHelper.AddElement(xmlOut, "UpdateTime", this.UpdateTime.TotalMilliseconds);
            XmlHelper.AddElement(xmlOut, "adaptPlaneCount", adaptPlaneCount);
            XmlHelper.AddElement(xmlOut, "maxDataMem", maxDataMemoryMegabytes);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// The constructor reloads from the registry first; the initializer then overwrites every
        /// copied field with this instance's values.
        /// </summary>
        public GeneralSettings Clone()
        {
            return new GeneralSettings(Mode, plrHost)
            {
                section = this.section,
                showLegend = this.showLegend,
                showToolbar = this.showToolbar,
                showAllCircles = this.showAllCircles,
                fullLegend = this.fullLegend,
                UpdateTime = this.UpdateTime,
                adaptPlaneCount = this.adaptPlaneCount,
                maxDataMemoryMegabytes = this.maxDataMemoryMegabytes,
            };
        }
    }

    /// <summary>
    /// Groups the parts of the view's settings so they can be loaded and saved together.
    /// </summary>
    class ManagerSettings
    {
        public PrintSettings printSettings;
        public ResourceSettings resourceSettings;
        public GeneralSettings generalSettings;
        public LayoutSettings layoutSettings;
        public AcSettings acSettings;
        public AbSettings abSettings;
        public MarkerSettings markerSettings;
        public AdditionalLegendSettings additionalLegendSettings;
        public ColorSettings colorSettings;

        /// <summary>
        /// Each part reads its own registry values while it is built; plrHost only reaches the
        /// parts that take it.
        /// </summary>
        public static ManagerSettings LoadFromRegistry(bool plrHost, OrbitView.ViewMode mode)
        {
            var ret = new ManagerSettings();
            ret.printSettings = new PrintSettings(mode);
            ret.resourceSettings = ResourceSettings.LoadFromRegistry(mode, plrHost);
            ret.generalSettings = new GeneralSettings(mode, plrHost);
            ret.layoutSettings = new LayoutSettings(mode, plrHost);
            ret.acSettings = AcSettings.LoadFromRegistry(mode);
            ret.abSettings = AbSettings.LoadFromRegistry(mode);
            ret.markerSettings = new MarkerSettings(mode);
            ret.additionalLegendSettings = new AdditionalLegendSettings(mode, plrHost);
            ret.colorSettings = new ColorSettings(mode);
            return ret;
        }

        public void SaveToRegistry()
        {
            printSettings.SaveToRegistry();
            resourceSettings.SaveToRegistry();
            generalSettings.SaveToRegistry(true, true);
            layoutSettings.SaveToRegistry();
            // Only the first axis entry of the ab and ac lists is saved here, and marker and
            // additional-legend settings are not written by this method.
            abSettings.AxisSettingsList[0].SaveToRegistry();
            acSettings.AxisSettingsList[0].SaveToRegistry();
            colorSettings.SaveToRegistry();
        }
    }
}
