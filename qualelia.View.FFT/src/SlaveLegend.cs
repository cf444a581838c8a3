/*
 * Draws a legend of signal names in an overlay window at the chart's top right, and lets the user
 * drag a row out of it or remove its curve from a context menu. Subclasses fill entries, rowHeight
 * and the location in Update; DoPaint then stacks one row per entry, rowHeight apart, inside
 * rText. Row hits come from integer division of the mouse offset from rText's top by rowHeight,
 * and that row index is used directly as an index into the curve manager's Curves list. During a
 * drag, iStart holds the dragged row so ShouldPaintThick can mark its curve; otherwise it is -1.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Client.View;

namespace qualelia.View.FFT
{
    public abstract class SlaveLegend : ILegend
    {   
        protected SlaveGraphManager slaveManager;
        protected static Image imgErr = Icons.Gui.Standard.Images.Warning(16);
        protected List<SlaveLegendEntry> entries;
        protected qualelia.Utility.OverlayWindow olwLegend;
        protected StringFormat textFormat;
        /// <summary>
        /// Height of one legend row in pixels; set by Update and used as the divisor in every row
        /// hit test.
        /// </summary>
        protected int rowHeight;
        protected Rectangle rNodes;
        protected Rectangle rText;  
        protected bool stallVisualUpdates;
        private bool wasPaused;
        /// <summary>
        /// Row index of the entry being dragged, or -1 when no drag is in progress.
        /// </summary>
        private int iStart;
        protected const int size = 16;

        protected SlaveLegend(SlaveGraphManager slaveManager)
        {
            this.slaveManager = slaveManager;

            entries = new List<SlaveLegendEntry>();
            olwLegend = slaveManager.OlwManager.CreateOverlayWindow(Rectangle.Empty, new PaintEventHandler(Paint), 3);
            // The overlay stays hidden with empty bounds until an Update places it.
            olwLegend.Visible = false;
            olwLegend.Bounds = Rectangle.Empty;

            textFormat = new StringFormat();
            textFormat.Alignment = StringAlignment.Near;

            iStart = -1;
        }

        /// <summary>
        /// Reruns Update without a Graphics and, if the legend's visibility or bounds changed, asks
        /// the caller to recompute paint data and redraw the chart.
        /// </summary>
        public void ApplySettings(SettingsActions actions)
        {
            bool v = this.Visible;
            Rectangle b = this.Bounds;
            this.Update();
            if (v != this.Visible || b != this.Bounds)
            {
                actions.calcPaintData = true;
                actions.invalidateChart = true;
            }
        }

        public bool StallVisualUpdates
        {
            get
            {
                return this.stallVisualUpdates;
            }
        }

        public bool Visible
        {
            get
            {
                return this.olwLegend.Visible;
            }
        }

        public Rectangle Bounds
        {
            get
            {
                return this.olwLegend.Bounds;
            }
        }

        public void ChangeStallVisualUpdates(bool stall)
        {
            this.stallVisualUpdates = stall;
            // Releasing the stall repaints once, so changes held back meanwhile become visible.
            if (!this.stallVisualUpdates)
            {
                this.InvalidateOlwLegend();
            }
        }

        public void InvalidateOlwLegend()
        {
            if (!this.stallVisualUpdates)
            {
                this.olwLegend.Invalidate();
            }
        }

        public void InvalidateOlwLegend(Rectangle r)
        {
            if (!this.stallVisualUpdates)
            {
                this.olwLegend.Invalidate(r);
            }
        }

        public void UpdateLocation()
        {
            this.UpdateLocation(olwLegend.Bounds.Size);
        }

        /// <summary>
        /// Pins the legend 4 pixels below the top and 5 pixels left of the chart's right edge,
        /// clamped to x = 0; e.g. chart width 400 and legend width 120 give X = 275, while a legend
        /// 500 wide gives X = 0.
        /// </summary>
        protected void UpdateLocation(Size s)
        {
            Size p = slaveManager.Chart.Size;
            Rectangle r = new Rectangle(new Point(0, 4), s);
            r.X = Math.Max(0, p.Width - r.Width - 5);
            this.olwLegend.Bounds = r;
            this.rNodes = new Rectangle(r.X, r.Y, size, r.Height);
            this.rText = new Rectangle(r.X, r.Y, r.Width, r.Height);
        }
        
        public void Update()
        {
            this.Update(null);
        }

        public abstract void Update(Graphics gfx);

        private void PaintText(Graphics gfx, Rectangle r, SlaveLegendEntry e)
        {
            // Empty text paints nothing, not even the background.
            if (e.text.Length <= 0)
            {
                return;
            }

            Color color = slaveManager.ResourceSettings.colorPool[e.iColorCurve];
            Brush chartBackBrush = slaveManager.ResourceManager.ManagedBrush(slaveManager.ResourceSettings.chartColor, false);
            // Filling with the chart color first gives each row an opaque background.
            gfx.FillRectangle(chartBackBrush, r);

            Brush textBrush = slaveManager.ResourceManager.ManagedBrush(color, false);
            
            if (e.errorIndex < 0)
            {
                gfx.DrawString(
                    e.text, slaveManager.ResourceSettings.scaledFontLegend.ActualFont, textBrush, r, textFormat);
            }
            else
            {
                // Splits at errorIndex: the prefix keeps the curve color and the rest is drawn in
                // red right after it; e.g. a 20-character text with errorIndex 12 gives a
                // 12-character prefix and an 8-character red tail. An errorIndex of 0, or one at
                // least the text length, leaves only the filled background.
                if (e.errorIndex >= e.text.Length)
                {
                    return;
                }

                string txt2 = e.text.Substring(e.errorIndex);
                int len = e.text.Length - txt2.Length;
                if (len <= 0)
                {
                    return;
                }

                Font f = slaveManager.ResourceSettings.scaledFontLegend.ActualFont;
                string txt1 = e.text.Substring(0, len);
                SizeF szf = gfx.MeasureString(txt1, f, r.Width);
                int w1 = (int)Math.Ceiling(szf.Width);
                Rectangle rr1 = r;
                rr1.Width = w1;
                gfx.DrawString(txt1, f, textBrush, rr1, textFormat);

                szf = gfx.MeasureString(txt2, f, r.Width);
                int w2 = (int)Math.Ceiling(szf.Width);
                Rectangle rr2 = new Rectangle(rr1.Right, rr1.Top, w2, rr1.Height);
                if (rr2.Width > 0)
                {
                    Brush brushErr = slaveManager.ResourceManager.ManagedBrush(System.Drawing.Color.Red, false);
                    gfx.DrawString(txt2, f, brushErr, rr2, textFormat);
                }
            }
        }

        public void DoPaint(Graphics gfx, Rectangle clip)
        {
            // Paints every entry whenever the clip touches the text area, not only the rows inside
            // the clip.
            if (entries.Count > 0 && clip.IntersectsWith(rText))
            {
                for (int i=0; i<entries.Count; i++)
                {
                    PaintText(gfx, new Rectangle(rText.X, rText.Y + i * rowHeight, rText.Width, rowHeight), entries[i]);
                }
            }
        }

        private void Paint(object sender, PaintEventArgs e)
        {
            DoPaint(e.Graphics, e.ClipRectangle);
            return;
        }

        public bool MouseMove(MouseEventArgs e)
        {
            return olwLegend.Visible && rText.Contains(e.Location);
        }

        /// <summary>
        /// Returns a copy in which every pixel whose ARGB value equals cFrom exactly becomes cTo;
        /// the source bitmap is left unchanged.
        /// </summary>
        private static Bitmap SetImageColor(Bitmap bmp, Color cFrom, Color cTo)
        {
            Bitmap bm = new Bitmap(bmp);
            int from = cFrom.ToArgb();
            for (int x = 0; x < bm.Width; ++x)
            {
                for (int y = 0; y < bm.Height; ++y)
                {
                    if (bm.GetPixel(x, y).ToArgb() == from)
                    {
                        bm.SetPixel(x, y, cTo);
                    }
                }
            }
            return bm;
        }

        /// <summary>
        /// True only while a drag is in progress and the dragged row's index names this curve in
        /// the manager's Curves list.
        /// </summary>
        public bool ShouldPaintThick(Guid curveGuid)
        {
            List<SlaveCurve> curves = slaveManager.AcManager.Curves;
            return iStart >= 0 && iStart < curves.Count && curveGuid == curves[iStart].GetCurveId();
        }

        public bool WantsToHandleMouseDown(MouseEventArgs e)
        {
            return olwLegend.Visible && rText.Contains(e.Location);
        }
       

        private Utility.DragImage dragImage;

        public void LeftMouseDown(MouseEventArgs e)
        {
            // Remembers whether the view was already paused, so only a pause started here is
            // undone afterwards.
            wasPaused = slaveManager.View.IsPaused();
            slaveManager.View.Pause();
            slaveManager.View.RaiseBeginDrag();

            // Integer division maps the click to a row; clicks above the first row or below the
            // last return without a drag, after ending the drag and restoring the pause state.
            iStart = (e.Y - rText.Y) / rowHeight;
            if (iStart < 0 || iStart >= entries.Count)
            {
                slaveManager.View.RaiseEndDrag();
                if (!wasPaused)
                    slaveManager.View.UnPause();
                iStart = -1;
                return;
            }

            // Repaints the chart immediately, with iStart now set, before DoDragDrop blocks until
            // the drop ends.
            slaveManager.Chart.Invalidate();
            slaveManager.Chart.Update();

            // warning: try to only use dispose free stuff for Image
            Bitmap image = new Bitmap(Math.Min(255, rText.Width), rowHeight);
            SlaveCurve curveToBeRemoved = null;
            SlaveCurve curveOld = slaveManager.AcManager.Curves[iStart];
            SlaveCurveSettings sSettings = curveOld.CreateSettings();
            
            using (Graphics gfx = Graphics.FromImage(image))
            {
                // Single-bit text rendering keeps glyph edges from being blended with the magenta
                // key color.
                gfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;

                gfx.FillRectangle(Brushes.Magenta, new Rectangle(Point.Empty, image.Size));

                Bitmap bm = SetImageColor(Utility.Properties.Resources.signal_analog_16, System.Drawing.Color.Black, slaveManager.ResourceSettings.foreColor);
                // Icon at x = 5, centered vertically; e.g. a row height of 16 puts it at y = 0,
                // and the text starts at x = 21.
                gfx.DrawImageUnscaled(bm, new Point(5, (rowHeight - size) / 2));

                gfx.DrawString(entries[iStart].text, slaveManager.ResourceSettings.scaledFontLegend.ActualFont,
                    slaveManager.ResourceManager.ManagedBrush(slaveManager.ResourceSettings.foreColor, false), size + 5, 0);   
             
            }

            DataObject data = new DataObject();
            LegendDragObject curveInfo = new LegendDragObject();
            curveInfo.CurveId = curveOld.GetCurveId();
            curveInfo.View = slaveManager.View;
            curveInfo.ComingFromSlave = true;
            // Identifies the signal by InspectraId when one is set, otherwise by DataId.
            curveInfo.Id = string.IsNullOrEmpty(sSettings.InspectraId) ? sSettings.DataId : sSettings.InspectraId;
 

            using (dragImage = new Utility.DragImage(image, Color.Magenta, Point.Empty))
            {
                data.SetData(new ChannelDragObject(curveOld.CreateSettings().DataId));
                data.SetData(curveInfo);
                // The drag offers both copy and move; the call returns only when the drop has
                // finished.
                DragDropEffects effect = slaveManager.Chart.DoDragDrop(data, DragDropEffects.Copy | DragDropEffects.Move);

                // The curve is removed only for a pure move; an effect that includes Copy keeps
                // it.
                if ((effect & DragDropEffects.Move) == DragDropEffects.Move &&
                    (effect & DragDropEffects.Copy) != DragDropEffects.Copy)
                {
                    curveToBeRemoved = curveOld;
                }
            }
            slaveManager.View.RaiseEndDrag();

            if (curveToBeRemoved != null)
                slaveManager.AcManager.Remove(curveToBeRemoved);

            // Unpauses only if the view was running before the drag began.
            if (!wasPaused)
                slaveManager.View.UnPause();


            iStart = -1;
        }

        public void LeftMouseDrag(MouseEventArgs e)
        {
            // nothing to do here. drag is handled by LeftMouseDown
        }

        /// <summary>
        /// Returns the clicked row index, or -1 when the point lies outside the text area.
        /// </summary>
        public int RightMouseUp(MouseEventArgs e)
        {
            if (!rText.Contains(e.Location))
            {
                return -1;
            }

            return (e.Y - rText.Y) / rowHeight;
        }

        /// <summary>
        /// Row index captured when the context menu is built, read later by the menu item handlers.
        /// </summary>
        protected int iCurve;

        public virtual void AddProperties(ContextMenuStrip menu, MouseEventArgs e)
        {
            if (olwLegend.Visible && olwLegend.Bounds.Contains(e.Location))
            {
                iCurve = (e.Y - rText.Y) / rowHeight;
                // Item that removes the clicked curve, enabled only when the view allows changing
                // signals.
                ToolStripMenuItem menuItemDel = new ToolStripMenuItem(
                    Properties.Resources.RemoveSignal, Icons.Gui.Standard.Images.Delete(size), OnRemoveCurve);
                menuItemDel.Enabled = slaveManager.View.AllowChangeSignals;
                menu.Items.Add(menuItemDel);
                menu.Items.Add(new ToolStripSeparator());
            }
        }

        private void OnRemoveCurve(object sender, EventArgs e)
        {
            // Reads the id before removal so the removed curve's color bands can still be cleared
            // afterwards.
            Guid curveId = slaveManager.AcManager.Curves[iCurve].GetCurveId();
            slaveManager.AcManager.Remove(slaveManager.AcManager.Curves[iCurve]);
            slaveManager.AfterCurveRemovedOrAdded();
            slaveManager.View.RemoveAllColorBands(curveId);
        }

        public void VisualizeLegend()
        {
            olwLegend.Visible = true;
        }

        public void HideLegend()
        {
            olwLegend.Visible = false;
        }
    }
}
