/*
 * Builds the spectrum legend with one row per curve that has view metadata, showing its
 * description and, when present, its spectrum unit in parentheses. Rows follow value-axis order
 * with Single, First, Center or Last nodes, and the legend width is fitted to the widest measured
 * text. The context menu first adds the base remove item. It then adds an item that copies the
 * view's zoom for the clicked curve onto this slave's axes, offered only when the slave runs with
 * a main window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Logging;

namespace qualelia.View.FFT
{
    class SpectrumSlaveLegend : SlaveLegend
    {
        public SpectrumSlaveLegend(SlaveGraphManager slaveManager) : base(slaveManager)
        {
        }

        public override void Update(Graphics gfx)
        {
            entries.Clear();
            Size size = new Size(0, SlaveLegend.size);
            
            // get correct info about curves from View ...
            List<CurveMetadata> metadata = slaveManager.View.GetCurvesMetadata();
            foreach (AxisValue va in slaveManager.AcManager.ValueAxes)
            {
                List<SlaveCurve> curves = slaveManager.AcManager.GetCurves(va);
                for (int i = 0; i < curves.Count; i++)
                {
                    SlaveLegendEntry e = new SlaveLegendEntry();

                    if (curves.Count == 1)
                    {
                        e.node = LegendNode.Single;
                    }
                    else
                    {
                        if (i == 0)
                        {
                            e.node = LegendNode.First;
                        }
                        else if (i == curves.Count - 1)
                        {
                            e.node = LegendNode.Last;
                        }
                        else
                        {
                            e.node = LegendNode.Center;
                        }
                    }
                    // Only the first metadata match is used; curves without metadata are left out
                    // of the legend.
                    List<CurveMetadata> listCmd = metadata.FindAll( cmd=> cmd.CurveId.Equals(curves[i].GetCurveId()));
                    if (listCmd.Count>0)
                    {
                        CurveMetadata cmd;
                        
                       cmd = (CurveMetadata)listCmd[0];
                        e.iColorCurve = cmd.ColorIndex;
                        e.iColorAxis = va.ColorIndex;
                        
                        
                        e.text = cmd.Description + (!string.IsNullOrEmpty(cmd.SpectrumUnit) ? " (" + cmd.SpectrumUnit + ")" : "");
                        entries.Add(e);
                        Size szTmp;
                        try
                        {
                            szTmp = TextUtility.MeasureText(gfx, e.text, slaveManager.ResourceSettings.scaledFontLegend.ActualFont);
                        }
                        catch (Exception)
                        {
                            return; // Exception handling occurs in MeasureText
                        }
                        // Width is the larger of text + 4 and text × 1.1, rounded up; e.g. 100
                        // gives 110 and 30 gives 34.
                        int newW = (int)Math.Ceiling(Math.Max(szTmp.Width + 4, szTmp.Width * 1.1));
                        Size sz = new Size(newW, size.Height);

                        // Row height stays at 16, since sz reuses the current height.
                        size.Height = Math.Max(size.Height, sz.Height);
                        size.Width = Math.Max(size.Width, sz.Width);
                    }
                }
            }
            rowHeight = size.Height;
            olwLegend.Visible = ((GraphSlaveGeneralSettings) slaveManager.GeneralSettings).showLegend && entries.Count > 0;
            if (olwLegend.Visible)
            {
                UpdateLocation(new Size(size.Width, size.Height * entries.Count));
                // invalidate whole overlay window ...
                InvalidateOlwLegend();   
            }
        }

        public override void AddProperties(ContextMenuStrip menu, MouseEventArgs e)
        {
            base.AddProperties(menu, e);
            if (olwLegend.Visible && olwLegend.Bounds.Contains(e.Location))
            {
                iCurve = (e.Y - rText.Y) / rowHeight;
                // The zoom item appears only when a main window exists, and it is disabled while
                // the view is locked.
                if (!slaveManager.AllSlavesManager.UsedWithoutMainWindow)
                {
                    ToolStripMenuItem mi = new ToolStripMenuItem(Properties.Resources.TakeOverZoomLevel, null, OnTakeZoomLevel);
                    mi.Enabled = !slaveManager.View.IsLocked();
                    menu.Items.Add(mi);
                    menu.Items.Add(new ToolStripSeparator());
                }
            }
        }

        private void OnTakeZoomLevel(object sender, EventArgs e)
        {
            AxisZoom axisX = slaveManager.AbManager.BaseAxis;
            AxisValue axisY = slaveManager.AcManager.GetFirstValueAxis();
            double xlo, xhi, ylo, yhi;

            SlaveCurve s = slaveManager.AcManager.Curves[iCurve];

            // Fetches the view's zoom for this curve; if it already matches both axes' scales,
            // nothing is changed or redrawn.
            slaveManager.View.GetZoom(s.GetCurveId(), out xlo, out xhi, out ylo, out yhi);
            if (xlo == axisX.Scale.Min && xhi == axisX.Scale.Max && ylo == axisY.Scale.Min && yhi == axisY.Scale.Max)
                return;

            using (Graphics gfx = slaveManager.View.CreateGraphics())
            {

                // The base axis is zoomed and the axes recalculated before the value axis is
                // zoomed, all with the view's Graphics.
                axisX.ZoomByValues(xlo, xhi, true);
                slaveManager.AbManager.CalcAxes(gfx);
                axisY.ZoomByValues(ylo, yhi, true);

                HashSet<IGraphManager> hash = new HashSet<IGraphManager>();
                // DoLayout receives an empty set that the view invalidates once the slave has been
                // redrawn.
                slaveManager.LayoutManager.DoLayout(hash);

                // Recomputes scale-dependent items and paint data for the new ranges, then
                // repaints this slave.
                slaveManager.UpdateScaleDependentThings();
                slaveManager.CalcPaintData(null, false);
                slaveManager.Invalidate();

                slaveManager.View.Invalidate(hash);
            }
            
        }

    }
}
