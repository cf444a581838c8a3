/*
 * Builds the time legend with one row per curve that has view metadata, showing the signal name,
 * its sample count after a #, and the input unit when set. Rows keep value-axis order with Single,
 * First, Center or Last nodes and are sized to the widest measured text. Unlike the other legends,
 * a hidden time legend is also shrunk to an empty size at the chart's right edge.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace qualelia.View.FFT
{
    class TimeSlaveLegend : SlaveLegend
    {
        public TimeSlaveLegend(SlaveGraphManager slaveManager) : base(slaveManager)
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
                    // Only the first metadata match is used; a curve without metadata gets no row.
                    List<CurveMetadata> listCmd = metadata.FindAll(cmd => cmd.CurveId.Equals(curves[i].GetCurveId()));
                    if (listCmd.Count > 0)
                    {
                        CurveMetadata cmd;

                        cmd = (CurveMetadata)listCmd[0];
                        e.iColorCurve = cmd.ColorIndex;
                        e.iColorAxis = va.ColorIndex;

                        // E.g. a signal with 1024 samples and a unit gives "name (#1024, unit)";
                        // without a unit it gives "name (#1024)".
                        e.text = cmd.SignalText + " (#" + cmd.NumberOfSamples + (!string.IsNullOrEmpty(cmd.InputUnit) ? ", " + cmd.InputUnit : "") + ")";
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
                        // Width is the larger of text + 4 and text × 1.1, rounded up; e.g. 20
                        // gives 24 and 100 gives 110.
                        int newW = (int)Math.Ceiling(Math.Max(szTmp.Width + 4, szTmp.Width * 1.1));
                        Size sz = new Size(newW, size.Height);

                        // Row height stays at 16, because sz reuses the current height.
                        size.Height = Math.Max(size.Height, sz.Height);
                        size.Width = Math.Max(size.Width, sz.Width);
                    }
                }
            }
            rowHeight = size.Height;
            // Visibility requires showLegend and at least one entry; rowHeight is already set, so
            // painting uses the new value.
            olwLegend.Visible = ((GraphSlaveGeneralSettings) slaveManager.GeneralSettings).showLegend && entries.Count > 0;
            // When hidden, the else branch collapses the legend to empty bounds 5 pixels left of
            // the chart's right edge.
            if (olwLegend.Visible)
            {
                UpdateLocation(new Size(size.Width, size.Height * entries.Count));
                // invalidate whole overlay window ...
                InvalidateOlwLegend();
            }
            else
            {
                // if visible = false, the UpdateLocation() called in SlaveGraphManager.CalcPaintData(...) will modify the Location of the panel ...
                UpdateLocation(new Size(0, 0));
            }
        }
    }
}
