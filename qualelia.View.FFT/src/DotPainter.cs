/*
 * Turns a curve's samples into small square dots and paints them, either as a plot over evenly
 * spaced base values or as a scatter plot. CreatePixels chooses the visible samples, merges
 * samples that would overlap on screen, and colours each dot by Y zones, X zones or the main
 * colour into a ColorRectSet. The two Paint overloads then take the rectangle set for one plane
 * from sortedPixels and draw it, through Graphics when printing or with a transparent fill, and
 * through raw GDI otherwise. CurveZoneChunk pairs a list of dots with a Y-zone index and a segment
 * index.
 */
using qualelia.Utility;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace qualelia.View.FFT
{
	class DotPainter : GraphPainter
	{
        /// <summary>
        /// Half the side of a dot in pixels, so each dot spans from pxX - 2 to pxX + 2. The same
        /// value is the pixel distance on the base axis within which samples are merged into one
        /// dot.
        /// </summary>
        private const int dotRadius = 2;    //so 2 doesn't need to be calculated all the time
        /// <summary>
        /// Number of value-axis pixels used to work out the merge height in CalcVisibleDots.
        /// </summary>
        private const int dotCohesion = 2;  //should be dotRadius * 2 - 2, so this shouldn't be recalculated all the time either.

        public DotPainter(IGraphManager manager, ICurve curve) :
            base(manager, curve) {;}

        public override CurveStyle CurveStyle => CurveStyle.Dots;

        /// <summary>
        /// When set, CreatePixels uses the scatter path, which only draws for
        /// ScatterSlaveCurveData. Other data then gets no rectangle set.
        /// </summary>
        public bool IsScatterMode { get; set; }  //for scatterplots

        /// <summary>
        /// UpdateZoneLists has to run first, because the zone checks and the Apply methods read the
        /// visibleZoneDataSegmentsY and visibleZonesX lists it fills.
        /// </summary>
        protected override GraphPixels CreatePixels(ICurveData curveData, bool showInspectraXZones)
        {
            UpdateZoneLists(curveData, showInspectraXZones);

            ColorRectSet colRectSet = null;
            var axisX = manager.GetBaseAxis();
            var axisY = manager.GetValueAxis(curve);

            if (!IsScatterMode)
            {
                double delta = curveData.GetDeltaBase(); ;
                // Works out the first and last sample index on screen from the current base scale.
                // Example: scale 10..100, MinBaseValue 0, delta 2 and 30 samples give iMin 5 and
                // iMax min(29, 50) = 29.
                var iMin = (int)Math.Max(0.0, (axisX.CurrentScale.Min - MinBaseValue) / delta);
                var iMax = (int)Math.Min(GetDataLength(curveData) - 1, (axisX.CurrentScale.Max - MinBaseValue) / delta);

                // If the visible range lies wholly before or after the data, iMin passes iMax and
                // an empty set is built, so nothing is drawn.
                if (iMin > iMax)
                    colRectSet = new ColorRectSet(0, manager.GetBaseAlign());
                else
                {
                    int[] pxX = CalcDotPixels(iMin, iMax, delta, axisX);
                    var visibleDots = CalcVisibleDots(pxX, iMin, iMax, GetData(curveData), delta, axisX, axisY);
                    colRectSet = new ColorRectSet(visibleDots.Count / 4, manager.GetBaseAlign());

                    // With no zones at all, every dot gets the main colour. Otherwise ApplyZonesY
                    // colours the dots that fall in a Y zone, and ApplyZonesX colours the rest by
                    // X zone or the main colour.
                    if (visibleZoneDataSegmentsY.Count == 0 && visibleZonesX.Count == 0)
                        ApplyNoZones(visibleDots, colRectSet);
                    else
                    {
                        if (visibleZoneDataSegmentsY.Count > 0)
                            ApplyZonesY(visibleDots, colRectSet);
                        ApplyZonesX(visibleDots, colRectSet);
                    }
                }
            }
            
            else  //scatterplot
            {
                if (curveData is ScatterSlaveCurveData scData)
                {
                    // The curve's own data is placed on the value axis. The marker value at each
                    // index is placed on the base axis, because the arrays are passed in swapped
                    // order to the scatter CalcVisibleDots.
                    var xValues = GetData(scData);
                    var yValues = new double[xValues.Length];

                    for (int i = 0; i < xValues.Length; i++)
                        yValues[i] = scData.GetValueOfTheMarker(i);

                    var visibleDots = CalcVisibleDots(yValues, xValues, axisX, axisY);

                    colRectSet = new ColorRectSet(visibleDots.Count / 4, manager.GetBaseAlign());
                    ApplyNoZones(visibleDots, colRectSet);
                }
            }

            if (colRectSet != null)
            {
                // Must be called once all dots have been added and before the set is painted. It
                // receives whether the fill is transparent and whether output is for printing.
                colRectSet.FinishAdd(curve.GetRealFillStyle() == FillStyle.Trans, manager.GetPrinting());
                return new GraphPixels(curveData, null, colRectSet);
            }
            else
                return new GraphPixels(curveData);
        }


        /// <summary>
        /// Gives the pixel X for each sample from iMin to iMax. Base values are built by repeated
        /// addition, for example MinBaseValue 0, delta 0.5 and iMin 4 give 2.0, 2.5, 3.0 and so on,
        /// and are then converted in one TransformToPixel call.
        /// </summary>
        private int[] CalcDotPixels(int iMin, int iMax, double deltaFreq, AxisBase bAxis)
        {
            double[] binFreqs = new double[iMax - iMin + 1];

            double freq = MinBaseValue + iMin * deltaFreq;  //cumulative addition for speed.
            for (int i = 0; i < binFreqs.Length; i++)
            {
                binFreqs[i] = freq;
                freq += deltaFreq;
            }

            return bAxis.CurrentScale.TransformToPixel(binFreqs);
        }


        /// <summary>
        /// Merges runs of samples into single dots. A run goes on while each new sample stays
        /// within dotRadius pixels in X and within dotHeight value units of the run's first sample.
        /// The run's first sample is what gets emitted, so later samples in a run are never drawn
        /// separately.
        /// </summary>
        private List<PointBin> CalcVisibleDots(int[] binPixels, int iMin, int iMax, double[] values, double deltaFreq, AxisBase bAxis, AxisValue vAxis)
        {
            var scaleValues = vAxis.CurrentScale;
            var visibleDots = new List<PointBin>(Math.Min(bAxis.Control.PixelRange, binPixels.Length));
            if (binPixels.Length == 0) return visibleDots;

            double vMin = scaleValues.Min;
            // Converts dotCohesion pixels into value units. Example: a scale of 0..100 over 200
            // pixels gives 100 * 2 / 200 = 1.0. The Math.Max stops a zero pixel range from
            // dividing by zero.
            double dotHeight = (scaleValues.Max - vMin) * dotCohesion / Math.Max(1, vAxis.Control.PixelRange);  //height in value units of 2 pixels
            int currentXpx = binPixels[0];
            double currentvalue = values[iMin];
            double basevalue = MinBaseValue + iMin * deltaFreq;

            // j indexes binPixels, which starts at iMin, while i indexes the full values array.
            for (int i = iMin + 1, j = 1; i <= iMax; i++, j++)
            {
                // Comparisons with NaN are false, so a NaN sample, or a run that starts on NaN,
                // breaks only on X distance.
                if (binPixels[j] < currentXpx - dotRadius || binPixels[j] > currentXpx + dotRadius   //outside radius of 2
                    || values[i] < currentvalue - dotHeight || values[i] > currentvalue + dotHeight)//or more than 2 pixels away in y-axis
                {
                    visibleDots.Add(new PointBin(basevalue, currentvalue, currentXpx, scaleValues.TransformToPixel(currentvalue)));
                    currentXpx = binPixels[j];
                    basevalue = MinBaseValue + i * deltaFreq;
                    currentvalue = values[i];
                }
            }

            // The last run is emitted here, but only if its value is not NaN.
            if (!double.IsNaN(currentvalue))
                visibleDots.Add(new PointBin(basevalue, currentvalue, currentXpx, scaleValues.TransformToPixel(currentvalue)));

            return visibleDots;
        }


        /// <summary>
        /// Scatter dots are not merged. Each point that lies inside both current scale ranges,
        /// edges included, becomes its own dot. The list capacity is only a size hint.
        /// </summary>
        private static List<PointBin> CalcVisibleDots(double[] xValues, double[] yValues, AxisBase bAxis, AxisValue vAxis)
        {
            int count = Math.Min(bAxis.Control.PixelRange, xValues.Length);
            var scaleValues = vAxis.CurrentScale;
            var scaleX = bAxis.CurrentScale;
            var visibleDots = new List<PointBin>(count);
            double xMin = scaleX.Min, xMax = scaleX.Max, yMin = scaleValues.Min, yMax = scaleValues.Max;


            for (int i = 0; i < xValues.Length; i++)
            {
                if (xValues[i] >= xMin && xValues[i] <= xMax && yValues[i] >= yMin && yValues[i] <= yMax)
                    visibleDots.Add(new PointBin(xValues[i], yValues[i], scaleX.TransformToPixel(xValues[i]), scaleValues.TransformToPixel(yValues[i])));
            }

            return visibleDots;
        }


        private void ApplyNoZones(List<PointBin> visibleDots, ColorRectSet colRectSet)
        {
            Color color = GetMainColor();
            foreach (var bin in visibleDots)
                colRectSet.Add(bin.pxX - dotRadius, bin.pxY - dotRadius, bin.pxX + dotRadius, bin.pxY + dotRadius, color);
        }


        /// <summary>
        /// For each dot, finds the Y zone in its X segment with the highest index whose min is at
        /// or below the dot's y. Dots below every zone min, or in a segment with no zones, are left
        /// out here.
        /// </summary>
        private void ApplyZonesY(List<PointBin> visibleDots, ColorRectSet colRectSet)
        {
            foreach (var bin in visibleDots)
            {
                int i = -1;
                var zoneData = GetZoneDataSegment(bin.x);

                for (int j = zoneData.ZoneDataArray.Length - 1; j >= 0; j--)
                {
                    if (bin.y >= zoneData.ZoneDataArray[j].min)
                    {
                        i = j;
                        break;
                    }
                }

                if (i != -1)
                    colRectSet.Add(bin.pxX - dotRadius, bin.pxY - dotRadius, bin.pxX + dotRadius, bin.pxY + dotRadius, zoneData.ZoneDataArray[i].color);
            }
        }


        /// <summary>
        /// Steps through the dots and visibleZonesX together, which assumes both are in ascending X
        /// order. Dots before a zone get the main colour, dots from its min up to but not including
        /// its max get the zone colour, and dots after the last zone get the main colour.
        /// </summary>
        private void ApplyZonesX(List<PointBin> visibleDots, ColorRectSet colRectSet)
        {
            int iDot = 0, iZone = 0;
            double minY = 0;
            var color = GetMainColor();
            ZoneDataSegment currentSeg = null;

            while (iDot < visibleDots.Count && iZone < visibleZonesX.Count)
            {
                //first apply non-zone part
                while (iDot < visibleDots.Count && visibleDots[iDot].x < visibleZonesX[iZone].min)
                {
                    // The Y segment is looked up again only when a dot's x passes the cached
                    // segment's MaxXDimension, so a sorted list costs one lookup per segment.
                    if (currentSeg == null || visibleDots[iDot].x > currentSeg.MaxXDimension)
                    {
                        currentSeg = GetZoneDataSegment(visibleDots[iDot].x);
                        // Holds the lowest Y-zone min for the segment, or Double.MaxValue if the
                        // segment has none. Dots at or above it belong to a Y zone and are skipped
                        // here, because ApplyZonesY already covers them.
                        minY = currentSeg.ZoneDataArray.Length > 0 ? currentSeg.ZoneDataArray[0].min : Double.MaxValue;
                    }

                    var bin = visibleDots[iDot++];
                    if (bin.y < minY)  //can be because of argand (= > 0)
                        colRectSet.Add(bin.pxX - dotRadius, bin.pxY - dotRadius, bin.pxX + dotRadius, bin.pxY + dotRadius, color);
                }

                var zoneColor = visibleZonesX[iZone].color;
                while (iDot < visibleDots.Count && visibleDots[iDot].x < visibleZonesX[iZone].max)
                {
                    if (currentSeg == null || visibleDots[iDot].x > currentSeg.MaxXDimension)
                    {
                        currentSeg = GetZoneDataSegment(visibleDots[iDot].x);
                        minY = currentSeg.ZoneDataArray.Length > 0 ? currentSeg.ZoneDataArray[0].min : Double.MaxValue;
                    }

                    var bin = visibleDots[iDot++];
                    if (bin.y < minY)
                        colRectSet.Add(bin.pxX - dotRadius, bin.pxY - dotRadius, bin.pxX + dotRadius, bin.pxY + dotRadius, zoneColor);
                }
                // Moving to the next zone without resetting iDot is what makes the walk
                // single-pass.
                iZone++;
            }

            while (iDot < visibleDots.Count)  //rest of the non-zone part
            {
                if (currentSeg == null || visibleDots[iDot].x > currentSeg.MaxXDimension)
                {
                    currentSeg = GetZoneDataSegment(visibleDots[iDot].x);
                    minY = currentSeg.ZoneDataArray.Length > 0 ? currentSeg.ZoneDataArray[0].min : Double.MaxValue;
                }

                var bin = visibleDots[iDot++];
                if (bin.y < minY)
                    colRectSet.Add(bin.pxX - dotRadius, bin.pxY - dotRadius, bin.pxX + dotRadius, bin.pxY + dotRadius, color);
            }
        }


        /// <summary>
        /// Draws each colour group of rectangles through Graphics, after DoFading has adjusted the
        /// colour for the plane. A frame is drawn only if requested, with the thick pen when
        /// bThicker is set. A fill is drawn only when the curve has a non-default fill style and
        /// the brush is not suppressed.
        /// </summary>
        private void PaintPlus(System.Drawing.Graphics gfx, ColorRectSet colRectSet, bool drawFrame, bool bThicker, bool suppressBrush, int originalzIndex)
        {
            for (int i = 0; i < colRectSet.Count; i++)
            {
                Color col = colRectSet.GetColor(i);
                col = DoFading(col, originalzIndex);
                Rectangle[] rects = colRectSet.GetRectangles(i);
                if (drawFrame)
                {
                    Pen pen;
                    if (!bThicker) //in case of alarms
                        pen = manager.ResourceManager.ManagedPen(col);
                    else
                        pen = manager.ResourceManager.ManagedSpecialPen(col, 3, false);
                    gfx.DrawRectangles(pen, rects);
                }
                if (curve.GetRealFillStyle() != default(FillStyle) && !suppressBrush)
                {
                    Brush brush = manager.ResourceManager.ManagedBrush(col, curve.GetRealFillStyle() == FillStyle.Trans);
                    gfx.FillRectangles(brush, rects);
                }
            }
        }


        /// <summary>
        /// Draws through GDI on a device context. The first colour group is handled before the loop
        /// so the pen and brush already selected can be saved and put back at the end. The null
        /// stock brush is selected when the caller asks for no fill or the brush is suppressed, so
        /// the dots are drawn as outlines only.
        /// </summary>
        private unsafe void PaintGdi(IntPtr hdc, ColorRectSet colRectSet, bool nullBrush, bool bThicker, bool suppressBrush, int originalzIndex)
        {
            if (colRectSet.Count > 0)
            {
                IntPtr nullBrushHandle = Utility.Gdi32.GetStockObject(Utility.Gdi32.StockObject.NULL_BRUSH);
                Color col = colRectSet.GetColor(0);
                col = DoFading(col, originalzIndex);
                Utility.RECT[] rects = colRectSet.GetRects(0);

                IntPtr oldPen;
                if (!bThicker)
                    oldPen = Utility.Gdi32.SelectObject(hdc, manager.ResourceManager.NativePen(col)); //in case of alarms
                else
                    oldPen = Utility.Gdi32.SelectObject(hdc, manager.ResourceManager.NativeThickPen(col));

                IntPtr oldBrush = Utility.Gdi32.SelectObject(hdc, (nullBrush || suppressBrush) ? nullBrushHandle : manager.ResourceManager.NativeBrush(col));

                // Rectangles needs a pointer to contiguous RECTs, so the array is pinned with
                // fixed for the length of the call. Empty groups are skipped because &rects[0]
                // would throw.
                if (rects.Length > 0)
                    fixed (Utility.RECT* lprect = &rects[0])
                        FastGDI.Rectangles(hdc, (IntPtr)lprect, rects.Length);

                for (int i = 1; i < colRectSet.Count; i++)
                {
                    col = colRectSet.GetColor(i);
                    col = DoFading(col, originalzIndex);
                    rects = colRectSet.GetRects(i);

                    if (!bThicker)
                        Utility.Gdi32.SelectObject(hdc, manager.ResourceManager.NativePen(col));
                    else
                        Utility.Gdi32.SelectObject(hdc, manager.ResourceManager.NativeThickPen(col));

                    Utility.Gdi32.SelectObject(hdc, (nullBrush || suppressBrush) ? nullBrushHandle : manager.ResourceManager.NativeBrush(col));

                    if (rects.Length > 0)
                        fixed (Utility.RECT* lprect = &rects[0])
                            FastGDI.Rectangles(hdc, (IntPtr)lprect, rects.Length);
                }

                // The saved brush and pen go back into the device context before it is handed
                // back.
                Utility.Gdi32.SelectObject(hdc, oldBrush);
                Utility.Gdi32.SelectObject(hdc, oldPen);
                Utility.Gdi32.DeleteObject(nullBrushHandle);
            }
        }


        /// <summary>
        /// Maps the plane index onto this painter's sortedPixels. Example: 5 planes in total and 2
        /// stored sets give 3 to 0 and 4 to 1, while lower indices come out negative and draw
        /// nothing. This overload draws only when printing (with frames) or with a transparent fill
        /// (without frames), because the HDC overload takes the other case.
        /// </summary>
        public override void Paint(System.Drawing.Graphics gfx, int zIndex, bool bThicker, bool bXORColor, bool suppressBrush)
        {
            int originalzIndex = zIndex;
            zIndex = zIndex + sortedPixels.Count - manager.GetFullPlaneCount();
            if (!curve.IsHidden())
                if (zIndex >= 0 && zIndex < sortedPixels.Count)
                {
                    ColorRectSet colRectSet = sortedPixels[zIndex].RectSet;
                    if (manager.GetPrinting())
                        PaintPlus(gfx, colRectSet, true, bThicker, suppressBrush, originalzIndex);
                    else if (curve.GetRealFillStyle() == FillStyle.Trans)
                        PaintPlus(gfx, colRectSet, false, bThicker, suppressBrush, originalzIndex);
                }
        }


        /// <summary>
        /// Same plane mapping as the Graphics overload, but it draws only when not printing. The
        /// brush is null unless the fill style is Opaque.
        /// </summary>
        public override void Paint(IntPtr hdc, int zIndex, bool bThicker, bool bXORColor, bool suppressBrush)
        {
            int originalzIndex = zIndex;
            zIndex = zIndex + sortedPixels.Count - manager.GetFullPlaneCount();
            if (!curve.IsHidden())
                if (zIndex >= 0 && zIndex < sortedPixels.Count)
                {
                    ColorRectSet colRectSet = sortedPixels[zIndex].RectSet;
                    if (!manager.GetPrinting())
                        PaintGdi(hdc, colRectSet,
                            curve.GetRealFillStyle() != FillStyle.Opaque,
                            bThicker, suppressBrush, originalzIndex);
                }
        }
    }


    #region CurveZoneChunk class
    /// <summary>
    /// Holds a list of dots together with the Y-zone index and segment index they belong to. The
    /// list starts empty, with room for the given capacity.
    /// </summary>
    internal class CurveZoneChunk
    {
        public CurveZoneChunk(int iZoneY, int iSegment, int capacity)
        {
            this.iZoneY = iZoneY;
            this.iSegment = iSegment;
            bins = new List<PointBin>(capacity);
        }

        public int iZoneY;
        public List<PointBin> bins;  //I can just pass on the fragment of visibleBins
        public int iSegment;
    }
    #endregion
}
