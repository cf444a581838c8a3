/*
 * Builds the slice legend with one row per curve that has view metadata. Each row shows the signal
 * name, whether the slice shows a spectrum or a marker, and the marker and harmonic it follows.
 * The marker is looked up by the id in the slice settings, falling back to the interactive marker;
 * if that marker is inactive, the marker part of every row is flagged for red drawing through
 * errorIndex. Rows are sized by measured text, and the legend is shown only when showLegend is set
 * and at least one entry exists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using qualelia.Logging;

namespace qualelia.View.FFT
{
    internal class SliceSlaveLegend : SlaveLegend
    {
        public SliceSlaveLegend(SlaveGraphManager slaveManager) : base(slaveManager)
        {
        }
     
        #region ILegend Members

        public override void Update(Graphics gfx)
        {
            entries.Clear();
            Size size = new Size(0, SlaveLegend.size);

            // get correct info about curves from View ...
            List<CurveMetadata> metadata = slaveManager.View.GetCurvesMetadata();

            SlaveGeneralSettings gen = slaveManager.GeneralSettings;
            SliceSlaveGeneralSettings sliceGenSettings = gen as SliceSlaveGeneralSettings;
            // Without slice settings or a marker definition, Update returns with entries cleared
            // and leaves rowHeight, visibility and bounds as they were.
            if (sliceGenSettings == null)
                return;
            MarkerSettings markerSettings = slaveManager.View.GetMarkerSettings();

            MarkerDefinition mDef = markerSettings.AllMarkerDefinitions.Find(x => x.Id == sliceGenSettings.MarkerId);
            if (mDef == null)
                mDef = markerSettings.InteractiveMarkerDefinition;           
            //here markerdef can be null
            if (mDef == null)
               return;
            // allGood is false when the chosen marker is inactive.
            bool allGood = mDef == markerSettings.InteractiveMarkerDefinition ? markerSettings.InteractiveMarkerDefinition.Active : mDef.Active;

            string nameMarker = string.IsNullOrEmpty(mDef.Name)? Properties.Resources.InteractiveMarker: mDef.Name;
            string nameHarmonic = SliceManager.GetHarmonicDescription(sliceGenSettings.MarkerHarmonic);


            foreach (var va in slaveManager.AcManager.ValueAxes)
            {
                List<SlaveCurve> curves = slaveManager.AcManager.GetCurves(va);
                for (int i = 0; i < curves.Count; i++)
                {
                    SlaveLegendEntry e = new SlaveLegendEntry();

                    // The node marks the row's position within its value-axis group: alone, first,
                    // last or in between.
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
                        
                        CurveMetadata cmd = (CurveMetadata)listCmd[0];
                        e.iColorCurve = cmd.ColorIndex;
                        e.iColorAxis = va.ColorIndex;
                      
                        string typeSlice = (sliceGenSettings.SliceMode == SliceMode.Spectrum) ? Properties.Resources.Spectrum : Properties.Resources.Marker;
                        // errorIndex points at the opening parenthesis, since the text is the
                        // signal, ": ", the type, then " ("; e.g. a 3-character signal and a
                        // 6-character type give index 12, so the marker and harmonic part turns
                        // red.
                        if (!allGood)
                            e.errorIndex = cmd.SignalText.Length + 3+ typeSlice.Length;

                        e.text = cmd.SignalText + ": " + typeSlice + " (" + nameMarker + ": " + nameHarmonic + ")";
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
                        // Width is the larger of text + 4 and text × 1.1, rounded up, plus 1; e.g.
                        // 100 gives 111 and 30 gives 35.
                        int newW = (int)Math.Ceiling(Math.Max(szTmp.Width + 4, szTmp.Width * 1.1))+1;
                        Size sz = new Size(newW, size.Height);

                        // sz reuses the current height, so the row height stays at the icon size
                        // of 16.
                        size.Height = Math.Max(size.Height, sz.Height);
                        size.Width = Math.Max(size.Width, sz.Width);
                    }
                }
            }
            rowHeight = size.Height;
            olwLegend.Visible = ((GraphSlaveGeneralSettings)slaveManager.GeneralSettings).showLegend && entries.Count>0;
            if (olwLegend.Visible)
            {
                UpdateLocation(new Size(size.Width, size.Height * entries.Count));
                // invalidate whole overlay window ...
                InvalidateOlwLegend();
            }
        }
        #endregion
    }
}
