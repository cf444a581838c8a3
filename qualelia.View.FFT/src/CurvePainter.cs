/*
 * Turns a curve's evenly spaced samples into filled polygons and rectangles in pixel space, and
 * paints them through GDI+ or native GDI. CreatePixels maps the visible sample range to pixel
 * columns and reduces each column to a few points (CalcVisibleBins), then bounds their coordinates
 * (CheckPixelLimits). It then either builds one main-color polygon or cuts the points into chunks
 * at y-zone and x-zone boundaries, so that each part is colored by its zone. The resulting
 * ColorPolySet and ColorRectSet are wrapped in a GraphPixels, and the Paint overloads pick an
 * entry from sortedPixels by z index and render it. The zone lists that the painting methods read
 * are refreshed by UpdateZoneLists at the start of CreatePixels, so that call has to come first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

using qualelia.View.Utility;
using qualelia.Utility;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Paints a curve as a filled area under its sample values; the manager, curve, zone lists and
    /// sortedPixels used here are inherited from GraphPainter.
    /// </summary>
    class CurvePainter : GraphPainter
    {
        /// <summary>
        /// Hands both arguments to the GraphPainter constructor; no state of its own is set here.
        /// </summary>
        public CurvePainter(IGraphManager manager, ICurve curve)
            : base(manager, curve)
        {
        }

        /// <summary>
        /// Reports this painter's drawing style as CurveStyle.Curve.
        /// </summary>
        public override CurveStyle CurveStyle
        {
            get
            {
                return CurveStyle.Curve;
            }
        }

        /// <summary>
        /// Builds the pixel geometry for one data set and returns it as a GraphPixels. An empty
        /// GraphPixels is returned when the sample spacing is not positive or there are no samples.
        /// </summary>
        protected override GraphPixels CreatePixels(ICurveData curveData, bool showInspectraXZones)
        {
            // Must run first: the visibleZoneDataSegmentsY and visibleZonesX lists read below and
            // by the Apply methods are refreshed here for this data and zone flag.
            UpdateZoneLists(curveData, showInspectraXZones);
            double deltaFreq = curveData.GetDeltaBase();
            // A non-positive spacing would make the index math below divide by zero or run
            // backwards, so nothing is drawn.
            if (deltaFreq <= 0.0)
                return new GraphPixels(curveData); //empty;

            if (GetDataLength(curveData) == 0)
                return new GraphPixels(curveData); //empty

            // The base axis maps sample positions to pixel columns, and the curve's value axis
            // maps sample values to pixel rows.
            AxisBase bAxis = manager.GetBaseAxis();
            AxisValue vAxis = manager.GetValueAxis(curve);
            int iMin = 0, iMax = 0;
            try
            {
                // Converts the visible base-axis range into sample indices. Example with
                // MinBaseValue 0, spacing 1 and a visible range of 10..20: iMin = 10 and iMax =
                // min(length-1, ceil(20.5)) = 21, so one sample past the right edge is included.
                // iMin is floored at 0 and iMax is capped at the last sample.
                iMin = (int)Math.Max(0.0, (bAxis.CurrentScale.Min - MinBaseValue) / deltaFreq);
                iMax = (int)Math.Min(GetDataLength(curveData) - 1, Math.Ceiling((bAxis.CurrentScale.Max - MinBaseValue + 0.5) / deltaFreq));
            }
            catch (Exception ex)
            {
                // On failure both indices keep their initial value of 0.
                Logging.garroVik.DebugFormat(ex.StackTrace);
            }

            ColorPolySet colPolySet;
            ColorRectSet colRectSet;
            // When the scale lies entirely past the data, iMin ends up above the capped iMax, and
            // sets created with 0 give a GraphPixels without shapes.
            if (iMin > iMax || deltaFreq == 0.0) //no data visible
            {
                colPolySet = new ColorPolySet(0, manager.GetBaseAlign());
                colRectSet = new ColorRectSet(0, manager.GetBaseAlign());
            }
            else
            {
                // Computes a pixel column for each visible sample, then the column-reduced points,
                // so later work scales with screen width rather than sample count.
                int[] binPixels = CalcBinPixels(iMin, iMax, deltaFreq, bAxis);
                List<PointBin> bins = CalcVisibleBins(binPixels, iMin, iMax, GetData(curveData), deltaFreq, bAxis, vAxis);
                colPolySet = new ColorPolySet(bins.Count / 8, manager.GetBaseAlign());
                // Without any zones, the whole curve becomes one polygon in the main color and the
                // rectangle set stays empty.
                if (this.visibleZoneDataSegmentsY.Count == 0 && this.visibleZonesX.Count == 0)
                {
                    colRectSet = new ColorRectSet(0, manager.GetBaseAlign()); //will be empty
                    ApplyNoZones(bins, colPolySet, vAxis.Control.PixelMin);
                }
                else
                {
                    // With zones, the points are cut into chunks at segment and zone boundaries. Y
                    // zones are painted only when at least one segment has a zone. ApplyZonesX
                    // then handles every chunk: those below all y zones become x-zone polygons,
                    // and the others get x-zone rectangles beneath the lowest y zone.
                    colRectSet = new ColorRectSet(bins.Count / 32, manager.GetBaseAlign());
                    List<CurveZoneChunk> curveChunks = CalcCurveChunks(bins);
                    if (GetMinimumOfSmallestZone() != double.MaxValue)
                        ApplyZonesY(curveChunks, colPolySet, colRectSet);
                    ApplyZonesX(curveChunks, colPolySet, colRectSet, vAxis);
                }
            }
            // The polygon set is finished with true for a transparent fill, for printing, or when
            // the zoom is close enough for sample dots. The rectangle set gets the transparency
            // and printing flags as separate arguments.
            colPolySet.FinishAdd(
                curve.GetRealFillStyle() == FillStyle.Trans ||
                manager.GetPrinting() ||
                this.DrawingSamplesRequired());
            colRectSet.FinishAdd(
                curve.GetRealFillStyle() == FillStyle.Trans,
                manager.GetPrinting());

            // Pairs both sets with the data they were built from.
            return new GraphPixels(curveData, colPolySet, colRectSet);
        }

        /// <summary>
        /// Returns the base-axis pixel of every sample index from iMin to iMax inclusive; element k
        /// belongs to sample iMin + k. Base values are built by repeatedly adding deltaFreq to
        /// MinBaseValue + iMin*deltaFreq. Example: MinBaseValue 0, iMin 4, iMax 6 and spacing 0.5
        /// give 2.0, 2.5 and 3.0 before transformation. The unclamped transform is used, so far-off
        /// samples can yield pixels well outside the control; CheckPixelLimits bounds them later.
        /// </summary>
        int[] CalcBinPixels(int iMin, int iMax, double deltaFreq, AxisBase bAxis)
        {
            int[] binPixels;
            try
            {
                double[] bins = new double[iMax - iMin + 1];
                double value = MinBaseValue + iMin * deltaFreq;
                for (int i = 0; i < bins.Length; i++)
                {
                    bins[i] = value;
                    value += deltaFreq;
                }
                binPixels = bAxis.CurrentScale.TransformToPixelWithoutLimit(bins);
            }
            catch (Exception ex)
            {
                // Logs the failing range and spacing, then rethrows so the caller still sees the
                // original exception.
                Logging.garroVik.DebugFormat("CalcBinPixels: exception " + ex.StackTrace + ex.Message + " iMin = " + iMin.ToString() + " iMax = " + iMax.ToString() + " deltafreq = " + deltaFreq.ToString());
                throw; //will be caught
            }
            return binPixels;
        }


        //calculates the most visible values of each bin
        // each pixel keeps the first, the minimum, the maximum and the last value
        // of the values that fall on it
        List<PointBin> CalcVisibleBins(int[] binPixels,
            int iMin, int iMax, double[] values, double deltaFreq,
            AxisBase bAxis, AxisValue vAxis)
        {

            ScaleDouble vScale = vAxis.CurrentScale;
            // Initial capacity is the sample count when it fits the pixel width, otherwise three
            // points per pixel.
            List<PointBin> bins = new List<PointBin>(binPixels.Length <= bAxis.Control.PixelRange ? binPixels.Length : bAxis.Control.PixelRange * 3);

            if (binPixels.Length == 0)
                return bins;

            //Each bin has a minimum and a maximum value
            // but which of the 2 comes first and which comes last depends on
            // the first and the last point of the bin.

            int lastBinPx = binPixels[0];
            // binValue holds the base value of the sample just before iangle. When a column is
            // flushed, it therefore carries the base value of that column's last sample.
            double binValue = MinBaseValue + iMin * deltaFreq;
            // The first sample opens the first column group as its first, last, minimum and
            // maximum value.
            double lastPoint = values[iMin];
            double firstPoint = lastPoint;
            double minSoFar = lastPoint;
            double maxSoFar = lastPoint;

            // iangle walks sample indices while iBinPixel walks binPixels in step, so
            // binPixels[iBinPixel] is the pixel of values[iangle] throughout (iBinPixel == iangle
            // - iMin).
            int iangle = iMin + 1;

            int iBinPixel = 1;

            while (iangle <= iMax)
            {
                // On the same pixel as the previous sample, the sample only widens the column's
                // range; it becomes lastPoint below.
                if (lastBinPx == binPixels[iBinPixel])
                {
                    if (values[iangle] < minSoFar)
                        minSoFar = values[iangle];
                    if (values[iangle] > maxSoFar)
                        maxSoFar = values[iangle];
                }
                else
                {
                    //bin is finished!

                    if (minSoFar == maxSoFar)
                    {
                        // All samples in the column are equal, so a single point at the column's
                        // pixel suffices.
                        bins.Add(new PointBin(binValue, firstPoint, lastBinPx, vScale.TransformToPixelWithoutLimit(firstPoint)));
                    }
                    else if (firstPoint == minSoFar)
                    {
                        // The column started at its minimum: it emits the minimum and then the
                        // maximum, plus the last value when that differs from the maximum.
                        if (lastPoint == maxSoFar)
                        {
                            bins.Add(new PointBin(binValue, minSoFar, lastBinPx, vScale.TransformToPixelWithoutLimit(minSoFar)));
                            bins.Add(new PointBin(binValue, maxSoFar, lastBinPx, vScale.TransformToPixelWithoutLimit(maxSoFar)));
                        }
                        else
                        {
                            bins.Add(new PointBin(binValue, minSoFar, lastBinPx, vScale.TransformToPixelWithoutLimit(minSoFar)));
                            bins.Add(new PointBin(binValue, maxSoFar, lastBinPx, vScale.TransformToPixelWithoutLimit(maxSoFar)));
                            bins.Add(new PointBin(binValue, lastPoint, lastBinPx, vScale.TransformToPixelWithoutLimit(lastPoint)));
                        }
                    }
                    else if (firstPoint == maxSoFar)
                    {
                        // Mirror case for a column that starts at its maximum: it emits the
                        // maximum, then the minimum, then the last value if that is not the
                        // minimum.
                        if (lastPoint == minSoFar)
                        {
                            bins.Add(new PointBin(binValue, maxSoFar, lastBinPx, vScale.TransformToPixelWithoutLimit(maxSoFar)));
                            bins.Add(new PointBin(binValue, minSoFar, lastBinPx, vScale.TransformToPixelWithoutLimit(minSoFar)));
                        }
                        else
                        {
                            bins.Add(new PointBin(binValue, maxSoFar, lastBinPx, vScale.TransformToPixelWithoutLimit(maxSoFar)));
                            bins.Add(new PointBin(binValue, minSoFar, lastBinPx, vScale.TransformToPixelWithoutLimit(minSoFar)));
                            bins.Add(new PointBin(binValue, lastPoint, lastBinPx, vScale.TransformToPixelWithoutLimit(lastPoint)));
                        }
                    }
                    else if (lastPoint == maxSoFar)
                    {
                        // The last value is the maximum, so the column emits first, minimum,
                        // maximum.
                        bins.Add(new PointBin(binValue, firstPoint, lastBinPx, vScale.TransformToPixelWithoutLimit(firstPoint)));
                        bins.Add(new PointBin(binValue, minSoFar, lastBinPx, vScale.TransformToPixelWithoutLimit(minSoFar)));
                        bins.Add(new PointBin(binValue, maxSoFar, lastBinPx, vScale.TransformToPixelWithoutLimit(maxSoFar)));
                    }
                    else if (lastPoint == minSoFar)
                    {
                        // The last value is the minimum, so the column emits first, maximum,
                        // minimum.
                        bins.Add(new PointBin(binValue, firstPoint, lastBinPx, vScale.TransformToPixelWithoutLimit(firstPoint)));
                        bins.Add(new PointBin(binValue, maxSoFar, lastBinPx, vScale.TransformToPixelWithoutLimit(maxSoFar)));
                        bins.Add(new PointBin(binValue, minSoFar, lastBinPx, vScale.TransformToPixelWithoutLimit(minSoFar)));
                    }
                    else
                    {
                        // General case: the column emits first, maximum, minimum, last. Example:
                        // column values 5, 2, 8, 6 emit 5, 8, 2, 6.
                        bins.Add(new PointBin(binValue, firstPoint, lastBinPx, vScale.TransformToPixelWithoutLimit(firstPoint)));
                        bins.Add(new PointBin(binValue, maxSoFar, lastBinPx, vScale.TransformToPixelWithoutLimit(maxSoFar)));
                        bins.Add(new PointBin(binValue, minSoFar, lastBinPx, vScale.TransformToPixelWithoutLimit(minSoFar)));
                        bins.Add(new PointBin(binValue, lastPoint, lastBinPx, vScale.TransformToPixelWithoutLimit(lastPoint)));
                    }

                    // The sample that moved to a new pixel opens the next column as its first,
                    // minimum and maximum value.
                    double newMin = values[iangle];
                    maxSoFar = newMin;
                    minSoFar = newMin;
                    firstPoint = newMin;
                }

                // Updated on every sample, so at flush time it holds the column's final value.
                lastPoint = values[iangle];
                binValue += deltaFreq;

                lastBinPx = binPixels[iBinPixel];
                iangle++;
                iBinPixel++;
            }

            // Closes the final column with just its last value, at the final base value.
            bins.Add(new PointBin(binValue, lastPoint, lastBinPx, vScale.TransformToPixelWithoutLimit(lastPoint)));

            // Bounds the coordinates before they are handed to the drawing sets.
            CheckPixelLimits(bins);
            return bins;
        }

        /// <summary>
        /// Keeps every point within ±16000 pixels. Each neighbouring pair with a coordinate outside
        /// that range is moved along its connecting segment, first horizontally and then
        /// vertically. The earlier point of the pair is then hard-clamped, and the modified copies
        /// are written back to the list. A point can be touched as the later point of one pair and
        /// the earlier point of the next, so its final value comes from the last pair. Requires at
        /// least one bin.
        /// </summary>
        public static void CheckPixelLimits(List<PointBin> bins)
        {
            //limit the coordinates to not cause overflow problem while drawing
            for (int i = 1; i < bins.Count; i++)
            {
                PointBin curPB = bins[i];
                PointBin prevPB = bins[i - 1];
                bool outOfBoundsHorCurPB = (curPB.pxX > 16000 || curPB.pxX < -16000);
                bool outOfBoundsHorPrevPB = (prevPB.pxX > 16000 || prevPB.pxX < -16000);
                bool outOfBoundsVertCurPB = (curPB.pxY > 16000 || curPB.pxY < -16000);
                bool outOfBoundsVertPrevPB = (prevPB.pxY > 16000 || prevPB.pxY < -16000);

                if (outOfBoundsHorCurPB || outOfBoundsHorPrevPB || outOfBoundsVertCurPB || outOfBoundsVertPrevPB)
                {
                    // Argument order matters for the interpolation: curPB is passed as bin1 and
                    // prevPB as bin2.
                    if (outOfBoundsHorCurPB || outOfBoundsHorPrevPB)
                        LimitByInterpolationX(ref curPB, ref prevPB);
                    if (outOfBoundsVertCurPB || outOfBoundsVertPrevPB)
                        LimitByInterpolationY(ref curPB, ref prevPB);
                    //make sure that we are also in the limits after interpolation
                    prevPB.pxX = Math.Max(Math.Min(prevPB.pxX, 16000), -16000);
                    prevPB.pxY = Math.Max(Math.Min(prevPB.pxY, 16000), -16000);
                    bins[i] = curPB;
                    bins[i - 1] = prevPB;
                }
            }
            // Only the final element is clamped here, because the loop clamps only the earlier
            // point of each pair.
            int lastX = Math.Max(Math.Min(bins[bins.Count - 1].pxX, 16000), -16000);
            int lastY = Math.Max(Math.Min(bins[bins.Count - 1].pxY, 16000), -16000);
            if ((lastX != bins[bins.Count - 1].pxX || (lastY != bins[bins.Count - 1].pxY)))
            {
                PointBin pb = bins[bins.Count - 1];
                pb.pxX = lastX;
                pb.pxY = lastY;
                bins[bins.Count - 1] = pb;
            }
        }

        /// <summary>
        /// Moves a point lying left of -16000 onto x = -16000 along the straight line to its
        /// partner. A bin1 past +16000 is moved to x = 16000 when its partner lies left of -16000.
        /// The points are returned unchanged when the segment is horizontal or vertical in pixels,
        /// leaving the bounding to the caller's clamp. Example: bin1 (-20000, 100) and bin2 (0,
        /// 300) give a gradient of 0.01, and bin1 becomes (-16000, 140).
        /// </summary>
        public static void LimitByInterpolationX(ref PointBin bin1, ref PointBin bin2)
        {
            double deltaY = (bin2.pxY - bin1.pxY);
            double deltaX = (bin2.pxX - bin1.pxX);

            if (deltaY == 0 || deltaX == 0)
                return;

            double gradient = deltaY / deltaX;
            PointBin newPB1 = bin1;
            PointBin newPB2 = bin2;

            if (bin1.pxX < -16000)
            {
                if (bin2.pxX > -16000)
                {
                    newPB1.pxX = -16000;
                    // The y at the boundary is the start y plus the gradient times the x distance
                    // moved.
                    newPB1.pxY = (int)(gradient * (-16000 - bin1.pxX) + bin1.pxY);
                }
            }
            else if (bin1.pxX > 16000 && bin2.pxX < -16000)
            {
                newPB1.pxX = 16000;
                newPB1.pxY = (int)(gradient * (16000 - bin1.pxX) + bin1.pxY);
            }
            if (bin2.pxX < -16000)
            {
                if (bin1.pxX > -16000)
                {
                    newPB2.pxX = -16000;
                    // Computed from bin1, so both new ends lie on the same original line.
                    newPB2.pxY = (int)(gradient * (-16000 - bin1.pxX) + bin1.pxY);
                }
            }
            else if (bin2.pxX > 16000 && bin2.pxX < 16000)
            {
                newPB2.pxX = 16000;
                newPB2.pxY = (int)(gradient * (16000 - bin1.pxX) + bin1.pxY);
            }
            bin1 = newPB1;
            bin2 = newPB2;
        }

        /// <summary>
        /// Vertical counterpart: each point whose pixel y is beyond ±16000 is moved to that y along
        /// the line through both points. Its x is found by dividing the y distance by the gradient,
        /// measured from bin1. The same early return applies when either delta is zero. Example:
        /// bin1 (0, -20000) and bin2 (100, 0) give a gradient of 200, and bin1 becomes (20,
        /// -16000).
        /// </summary>
        public static void LimitByInterpolationY(ref PointBin bin1, ref PointBin bin2)
        {
            double deltaY = (bin2.pxY - bin1.pxY);
            double deltaX = (bin2.pxX - bin1.pxX);

            if (deltaY == 0 || deltaX == 0)
                return;

            double gradient = deltaY / deltaX;
            PointBin newPB1 = bin1;
            PointBin newPB2 = bin2;

            if (bin1.pxY < -16000)
            {
                newPB1.pxY = -16000;
                newPB1.pxX = (int)((-16000 - bin1.pxY) / gradient + bin1.pxX);
            }
            else if (bin1.pxY > 16000)
            {
                newPB1.pxY = 16000;
                newPB1.pxX = (int)((16000 - bin1.pxY) / gradient + bin1.pxX);
            }
            if (bin2.pxY < -16000)
            {
                newPB2.pxY = -16000;
                newPB2.pxX = (int)((-16000 - bin1.pxY) / gradient + bin1.pxX);
            }
            else if (bin2.pxY > 16000)
            {
                newPB2.pxY = 16000;
                newPB2.pxX = (int)((16000 - bin1.pxY) / gradient + bin1.pxX);
            }

            bin1 = newPB1;
            bin2 = newPB2;
        }

        /// <summary>
        /// Builds a single main-color polygon: it starts at the first point's x on the value axis's
        /// minimum pixel, runs across every bin, and ends at the last point's x on that same row.
        /// An empty list adds no polygon.
        /// </summary>
        void ApplyNoZones(List<PointBin> bins, ColorPolySet colPolySet, int vAxisMinPx)
        {
            if (bins.Count == 0)
                return;

            Color curveColor = GetMainColor();

            //start polygon with the 'xmin'/0 dimension at the bottom
            colPolySet.StartPoly(bins[0].pxX, vAxisMinPx, curveColor);
            foreach (PointBin pb in bins)
                colPolySet.Add(pb.pxX, pb.pxY);
            //close polygon with the 'xmin'/0 dimension at the bottom
            colPolySet.ClosePoly(bins[bins.Count - 1].pxX, vAxisMinPx);
        }

        /// <summary>
        /// Finds the first segment in list order whose [MinXDimension, MaxXDimension) contains the
        /// bin's base value. Within it, finds the highest-indexed zone whose min lies strictly
        /// below the bin's value. The zone is -1 when the value is at or below every zone min of
        /// that segment, and both indexes are -1 when no segment contains x. Example: zone mins 0,
        /// 10, 20 give zone 1 for y = 15 and zone 0 for y = 10.
        /// </summary>
        private void CalcZoneAndSegmentIndex(PointBin b, out int zoneIndex, out int segmentIndex)
        {
            for (int i = 0; i < visibleZoneDataSegmentsY.Count; ++i)
            {
                if (visibleZoneDataSegmentsY[i].MinXDimension <= b.x && b.x < visibleZoneDataSegmentsY[i].MaxXDimension)
                {
                    for (int iZone = this.visibleZoneDataSegmentsY[i].ZoneDataArray.Length - 1; iZone >= 0; --iZone)
                    {
                        if (b.y > visibleZoneDataSegmentsY[i].ZoneDataArray[iZone].min)
                        {
                            zoneIndex = iZone;
                            segmentIndex = i;
                            return;
                        }
                    }
                    zoneIndex = -1;
                    segmentIndex = i;
                    return;
                }
            }
            zoneIndex = -1;
            segmentIndex = -1;
        }

        /// <summary>
        /// Same top-down search within one given segment, but using &gt;=, so a value exactly on a
        /// zone's min counts into that zone. With mins 0, 10, 20, y = 10 gives 1 here.
        /// </summary>
        private int GetZoneIndex(double y, int segmentIndex)
        {
            ZoneDataSegment segment = visibleZoneDataSegmentsY[segmentIndex];
            for (int iZone = segment.ZoneDataArray.Length - 1; iZone >= 0; --iZone)
            {
                if (y >= segment.ZoneDataArray[iZone].min)
                    return iZone;
            }
            return -1;
        }

        /// <summary>
        /// Returns the point where the step from binX1 to binX2 reaches value y and pixel row pxY.
        /// The x comes from linear interpolation on values, and the pixel x from integer
        /// interpolation on pixel rows. A zero row difference is replaced by 1 to avoid integer
        /// division by zero. Example: binX1 (x 10, y 0, px 100, 400) and binX2 (x 12, y 10, px 120,
        /// 300) at y 5 and row 350 give x 11 and pixel x 110.
        /// </summary>
        private static PointBin CalcOverlapBin(PointBin binX1, PointBin binX2, double y, int pxY)
        {
            double x = binX1.x + ((y - binX1.y) * (binX2.x - binX1.x) / (binX2.y - binX1.y));

            int pxX = binX1.pxX + ((pxY - binX1.pxY) * (binX2.pxX - binX1.pxX) / ((binX2.pxY == binX1.pxY) ? 1 : binX2.pxY - binX1.pxY));

            return new PointBin(x, y, pxX, pxY);
        }

        /// <summary>
        /// Returns zone iZone of visible segment iSegment; neither index is range-checked here.
        /// </summary>
        public ZoneData GetYZoneData(int iZone, int iSegment)
        {
            return this.visibleZoneDataSegmentsY[iSegment].ZoneDataArray[iZone];
        }

        /// <summary>
        /// Calcs a list of CurveZoneChunks from a list of bins
        /// A chunk is a succession of positions in the same segment
        /// Depending on the zone (in case of only a y-zone) the curve must be calculated
        /// with a seperate color, because it lies beyond the zone
        /// Afterwards the chunks are used to draw the polys/rects.
        /// Note that there should be at least 1 overlapping bin between the chunks
        /// </summary>
        List<CurveZoneChunk> CalcCurveChunks(List<PointBin> bins)
        {
            List<CurveZoneChunk> curveChunks = new List<CurveZoneChunk>();
            if (bins.Count == 0)
                return curveChunks;

            // Example: 1000 bins give max(8, 15) = 15, and fewer than 512 bins give 8. This value
            // goes to chunks for the zone a step ends in, while zones only passed through get 2.
            int iMinLineSize = Math.Max(8, bins.Count / 64);
            PointBin prevBin = bins[0];
            int iZoneIndex, iSegmentIndex;
            // The first bin fixes the zone and segment of the first chunk.
            this.CalcZoneAndSegmentIndex(prevBin, out iZoneIndex, out iSegmentIndex);
            CurveZoneChunk workChunk = new CurveZoneChunk(iZoneIndex, iSegmentIndex, iMinLineSize);
            workChunk.bins.Add(prevBin);
            for (int i = 1; i < bins.Count; i++)
            {
                PointBin curBin = bins[i];
                int curiZone, curiSegment;
                CalcZoneAndSegmentIndex(curBin, out curiZone, out curiSegment);
                // A bin outside every segment is logged and dropped. It joins no chunk and prevBin
                // stays unchanged, so the next bin is joined to the last accepted one.
                if (curiSegment < 0)
                    Logging.garroVik.DebugFormat("Error: Segment index is negative in painter while calculating curve chunks, the painting will be disturbed");
                else if (curiSegment >= 0)
                {
                    // A change of zone or segment splits the step from prevBin to curBin at every
                    // boundary it crosses. Each split point closes one chunk and opens the next,
                    // so neighbouring chunks share that point.
                    if (iZoneIndex != curiZone || iSegmentIndex != curiSegment)
                    {
                        if (iSegmentIndex == curiSegment)
                        {
                            //consecutive lnes are in the same segment
                            // so we can calculate the zone easily by just interpolate the values of the dimension only
                            if (iZoneIndex < curiZone)
                            {
                                // Going up, each boundary is the top of zone iZ, or the bottom of
                                // zone 0 when leaving the area below all zones (iZ = -1). Example:
                                // a step from zone -1 to zone 1 is split at zone 0's min and at
                                // zone 0's max, opening chunks for zones 0 and 1.
                                for (int iZ = iZoneIndex; iZ < curiZone; iZ++)
                                {
                                    double y = (iZ < 0) ? this.GetYZoneData(0, curiSegment).min : this.GetYZoneData(iZ, curiSegment).max;
                                    int pxY = (iZ < 0) ? this.GetYZoneData(0, curiSegment).pxMin : this.GetYZoneData(iZ, curiSegment).pxMax;
                                    PointBin overlapBin = CalcOverlapBin(prevBin, curBin, y, pxY);
                                    workChunk.bins.Add(overlapBin);
                                    curveChunks.Add(workChunk);
                                    // The chunk for the zone the step ends in gets iMinLineSize;
                                    // chunks for zones only passed through get 2.
                                    workChunk = new CurveZoneChunk(iZ + 1, curiSegment, iZ == curiZone - 1 ? iMinLineSize : 2);
                                    workChunk.bins.Add(overlapBin);
                                }
                            }
                            else
                            {
                                // Going down, each boundary is the bottom of zone iZ, the zone
                                // being left.
                                for (int iZ = iZoneIndex; iZ > curiZone; iZ--)
                                {
                                    double y = this.GetYZoneData(iZ, curiSegment).min;
                                    int pxY = this.GetYZoneData(iZ, curiSegment).pxMin;
                                    PointBin overlapBin = CalcOverlapBin(prevBin, curBin, y, pxY);
                                    workChunk.bins.Add(overlapBin);
                                    curveChunks.Add(workChunk);
                                    workChunk = new CurveZoneChunk(iZ - 1, curiSegment, iZ == curiZone + 1 ? iMinLineSize : 2);
                                    workChunk.bins.Add(overlapBin);
                                }
                            }
                        }
                        else
                        {
                            //the consecutive lines are NOT in the same segment
                            // so the zone calculation must be done on the x-xcor and the y-pixels as well
                            PointBin overlapOldSegment = new PointBin();
                            PointBin overlapNewSegment = new PointBin(); ;
                            // The walk below moves from the old segment index up to the new one,
                            // so it throws when prevBin lies right of curBin.
                            if (prevBin.x > curBin.x)
                                throw new Exception("ERROR in CalcCurveChunks: prevBin.x > curBin.x ");
                            
                            // For each segment the step touches, overlapOldSegment and
                            // overlapNewSegment become the step's entry and exit points inside it.
                            // In the first segment these run from prevBin to the segment's
                            // MaxXDimension. In the last they run from MinXDimension to curBin.
                            // Segments passed over use both edges. Values and pixels at the edges
                            // come from GetYOnLine.
                            for (int iS = iSegmentIndex; iS <= curiSegment; iS++)
                            {
                                if (iS == iSegmentIndex)
                                {
                                    overlapOldSegment.x = prevBin.x; overlapOldSegment.y = prevBin.y;
                                    overlapOldSegment.pxX = prevBin.pxX; overlapOldSegment.pxY = prevBin.pxY;
                                    overlapNewSegment.x = visibleZoneDataSegmentsY[iS].MaxXDimension;
                                    GetYOnLine(prevBin, curBin, overlapNewSegment.x, out overlapNewSegment.y, out overlapNewSegment.pxX, out overlapNewSegment.pxY);
                                }
                                else if (iS == curiSegment)
                                {
                                    overlapOldSegment.x = visibleZoneDataSegmentsY[iS].MinXDimension;
                                    GetYOnLine(prevBin, curBin, overlapOldSegment.x, out overlapOldSegment.y, out overlapOldSegment.pxX, out overlapOldSegment.pxY);
                                    overlapNewSegment.x = curBin.x; overlapNewSegment.y = curBin.y;
                                    overlapNewSegment.pxX = curBin.pxX; overlapNewSegment.pxY = curBin.pxY;
                                }
                                else
                                {
                                    overlapOldSegment.x = visibleZoneDataSegmentsY[iS].MinXDimension;
                                    GetYOnLine(prevBin, curBin, overlapOldSegment.x, out overlapOldSegment.y, out overlapOldSegment.pxX, out overlapOldSegment.pxY);
                                    overlapNewSegment.x = visibleZoneDataSegmentsY[iS].MaxXDimension;
                                    GetYOnLine(prevBin, curBin, overlapNewSegment.x, out overlapNewSegment.y, out overlapNewSegment.pxX, out overlapNewSegment.pxY);
                                }
                                // The zones at the entry and exit points decide whether the piece
                                // in this segment needs zone splits.
                                int iOldZone = GetZoneIndex(overlapOldSegment.y, iS);
                                int iNewZone = GetZoneIndex(overlapNewSegment.y, iS);
                                if (iOldZone == iNewZone)
                                {
                                    // Same zone at both ends: in the first segment the current
                                    // chunk continues, and in later segments a new chunk for this
                                    // segment starts at the entry point.
                                    if (iS == iSegmentIndex)
                                    {
                                        workChunk.bins.Add(overlapNewSegment);
                                    }
                                    else if (iS == curiSegment)
                                    {
                                        curveChunks.Add(workChunk);
                                        workChunk = new CurveZoneChunk(iOldZone, iS, iMinLineSize);
                                        workChunk.bins.Add(overlapOldSegment);
                                    }
                                    else
                                    {
                                        curveChunks.Add(workChunk);
                                        workChunk = new CurveZoneChunk(iOldZone, iS, iMinLineSize);
                                        workChunk.bins.Add(overlapOldSegment);
                                        workChunk.bins.Add(overlapNewSegment);
                                    }
                                }
                                else
                                {
                                    double y;
                                    int pxY;
                                    // Zone changes inside a segment are split as in the
                                    // same-segment case, but between the entry and exit points
                                    // instead of prevBin and curBin, and every new chunk gets
                                    // iMinLineSize.
                                    if (iOldZone < iNewZone)
                                        for (int iZ = iOldZone; iZ < iNewZone; iZ++)
                                        {
                                            y = (iZ < 0) ? this.GetYZoneData(0, iS).min : this.GetYZoneData(iZ, iS).max;
                                            pxY = (iZ < 0) ? this.GetYZoneData(0, iS).pxMin : this.GetYZoneData(iZ, iS).pxMax;
                                            PointBin overlapBin = CalcOverlapBin(overlapOldSegment, overlapNewSegment, y, pxY);
                                            workChunk.bins.Add(overlapBin);
                                            curveChunks.Add(workChunk);
                                            workChunk = new CurveZoneChunk(iZ + 1, iS, iMinLineSize);
                                            workChunk.bins.Add(overlapBin);
                                        }
                                    else
                                        for (int iZ = iOldZone; iZ > iNewZone; iZ--)
                                        {
                                            y = this.GetYZoneData(iZ, iS).min;
                                            pxY = this.GetYZoneData(iZ, iS).pxMin;
                                            PointBin overlapBin = CalcOverlapBin(overlapOldSegment, overlapNewSegment, y, pxY);
                                            workChunk.bins.Add(overlapBin);
                                            curveChunks.Add(workChunk);
                                            workChunk = new CurveZoneChunk(iZ - 1, iS, iMinLineSize);
                                            workChunk.bins.Add(overlapBin);
                                        }
                                }
                                // The exit point ends this segment's piece; in the last segment it
                                // sits at curBin's position.
                                workChunk.bins.Add(overlapNewSegment);
                            }
                        }
                        // curBin's zone and segment become the reference for the next step.
                        iZoneIndex = curiZone;
                        iSegmentIndex = curiSegment;
                    }

                    //add point to chunk
                    workChunk.bins.Add(curBin);
                    // Only accepted bins become prevBin.
                    prevBin = curBin;
                }
            }
            // The chunk still open at the end is appended, so a non-empty input yields at least
            // one chunk.
            curveChunks.Add(workChunk);

            return curveChunks;
        }

        /// <summary>
        /// Returns text listing each visible y segment with its index and x range, followed by each
        /// of its zones' min and max on separate lines.
        /// </summary>
        string GetDebugStringOfYSegmentsAndZones()
        {
            // debug code for viweing contents of segments and zones
            string str = "";
            foreach (ZoneDataSegment i_ZoneDataSegment in this.visibleZoneDataSegmentsY)
            {
                str += "Segment with index = " + i_ZoneDataSegment.Index.ToString() + " min= " + i_ZoneDataSegment.MinXDimension.ToString()
                    + " max= " + i_ZoneDataSegment.MaxXDimension.ToString();
                if (i_ZoneDataSegment.ZoneDataArray != null && i_ZoneDataSegment.ZoneDataArray.Length > 0)
                {
                    for (int i = 0; i < i_ZoneDataSegment.ZoneDataArray.Length; i++)
                    {
                        str += "    Zone  with index = " + i.ToString() + " has min = "
                            + i_ZoneDataSegment.ZoneDataArray[i].min.ToString()
                            + " and has max = " + i_ZoneDataSegment.ZoneDataArray[i].max.ToString();
                        str += "\n";
                    }
                }
                str += "\n";
            }
            return str;
        }

        /// <summary>
        /// Given a known XValue this function computes the equivalent yValue
        /// on the line through p1 and p2, together with its pixel position
        /// </summary>
        static void GetYOnLine(PointBin p1, PointBin p2, double xValue, out double y, out int xPixel, out int yPixel)
        {
            // Value on the straight line through p1 and p2 at xValue. Pixels are interpolated back
            // from p2 by the fraction of the distance still left to p2, separately for value and
            // for x. Example: p1 (x 0, y 0, px 100, 400) and p2 (x 10, y 20, px 200, 200) at
            // xValue 5 give y 10, both fractions 0.5, and pixel (150, 300).
            y = ((p2.y - p1.y) / (p2.x - p1.x)) * (xValue - p1.x) + p1.y;
            double yFraction;
            // deal with  Math.DivideByZero issue when points are in the same line. 
            if ((p2.y - p1.y) != 0)
                yFraction = (p2.y - y) / (p2.y - p1.y);
            else
                yFraction = 0;
            double xFraction;
            if ((p2.x - p1.x) != 0)
                xFraction = (p2.x - xValue) / (p2.x - p1.x);
            else
                xFraction = 0;
            // Negative fractions are clamped to 0, which pins that pixel to p2's; fractions above
            // 1 are not clamped.
            if (yFraction < 0)
                yFraction = 0;
            if (xFraction < 0)
                xFraction = 0;
            yPixel = (int)Math.Round(p2.pxY - (p2.pxY - p1.pxY) * yFraction);
            xPixel = (int)Math.Round(p2.pxX - (p2.pxX - p1.pxX) * xFraction);;
        }

        /// <summary>
        /// Fills each chunk that lies in a y zone. A polygon in that zone's color runs from the
        /// zone's lower pixel boundary up to the curve. One rectangle per lower zone spans the
        /// chunk's pixel x range in that zone's color, so the area under the curve is banded by
        /// zone. Example: a chunk in zone 2 adds one zone-2 polygon and rectangles for zones 0 and
        /// 1. Chunks with zone -1 are left to ApplyZonesX.
        /// </summary>
        void ApplyZonesY(List<CurveZoneChunk> curveChunks, ColorPolySet colPolySet, ColorRectSet colRectSet)
        {
            foreach (CurveZoneChunk cChunk in curveChunks)
            {
                if (cChunk.iZoneY >= 0 && cChunk.bins.Count > 0)
                {
                    //bin of the start and bin of the end
                    PointBin b1 = cChunk.bins[0];
                    PointBin b2 = cChunk.bins[cChunk.bins.Count - 1];
                    int vMin = visibleZoneDataSegmentsY[cChunk.iSegment].ZoneDataArray[cChunk.iZoneY].pxMin;

                    //start polygon with the pixel leftmost on the bottm
                    colPolySet.StartPoly(b1.pxX, vMin, this.visibleZoneDataSegmentsY[cChunk.iSegment].ZoneDataArray[cChunk.iZoneY].color);
                    foreach (PointBin pb in cChunk.bins)
                        colPolySet.Add(pb.pxX, pb.pxY);
                    //close polygon with the pixel rightmost on the bottm
                    colPolySet.ClosePoly(b2.pxX, vMin);

                    //draw the rects of the zone
                    for (int i = 0; i < cChunk.iZoneY; i++)
                    {
                        ZoneData zoneData = visibleZoneDataSegmentsY[cChunk.iSegment].ZoneDataArray[i];
                        colRectSet.Add(b1.pxX, zoneData.pxMin, b2.pxX, zoneData.pxMax, zoneData.color);
                    }
                }
            }
        }

        /// <summary>
        /// Splits one chunk's bins into consecutive polygons by x zones, all closed down to pixel
        /// row vMin. Runs up to a zone's min use the main color, runs within [min, max] use that
        /// zone's color, and the remainder uses the main color. Bins and zones are walked together
        /// in list order. Example: zone [10, 20] and bins at x 5, 8, 12, 18, 25 give polygons 5–8
        /// (main), 8–18 (zone) and 18–25 (main).
        /// </summary>
        void ApplyPolyX(List<PointBin> bins, ColorPolySet colPolySet, int vMin)
        {
            if (bins.Count == 0)
                return;
            Color curveColor = GetMainColor();

            int i_b = 0;
            // Stops once the bins or the zones run out; any bins left over are handled after the
            // loop.
            for (int i_z = 0; (i_b < bins.Count) && (i_z < visibleZonesX.Count); i_z++)
            {
                if ((i_b < bins.Count) && (bins[i_b].x < visibleZonesX[i_z].min))
                {
                    colPolySet.StartPoly(bins[i_b].pxX, vMin, curveColor);
                    while ((i_b < bins.Count) && (bins[i_b].x <= visibleZonesX[i_z].min))
                    {
                        PointBin pb = bins[i_b++];
                        colPolySet.Add(pb.pxX, pb.pxY);
                    }
                    colPolySet.ClosePoly(bins[i_b - 1].pxX, vMin);
                    // Stepping back reuses a run's last bin as the next run's first, so the fills
                    // meet without a gap; at the end of the list there is nothing left to join.
                    if (i_b < bins.Count)
                        i_b--;
                }
                if ((i_b < bins.Count) && (bins[i_b].x < visibleZonesX[i_z].max))
                {
                    colPolySet.StartPoly(bins[i_b].pxX, vMin, visibleZonesX[i_z].color);
                    while ((i_b < bins.Count) && (bins[i_b].x <= visibleZonesX[i_z].max))
                    {
                        PointBin pb = bins[i_b++];
                        colPolySet.Add(pb.pxX, pb.pxY);
                    }
                    colPolySet.ClosePoly(bins[i_b - 1].pxX, vMin);
                    if (i_b < bins.Count)
                        i_b--;
                }
            }
            // finish with the rest of the list, if any
            if (i_b < bins.Count)
            {
                colPolySet.StartPoly(bins[i_b].pxX, vMin, curveColor);
                while (i_b < bins.Count)
                {
                    PointBin pb = bins[i_b++];
                    colPolySet.Add(pb.pxX, pb.pxY);
                }
                colPolySet.ClosePoly(bins[i_b - 1].pxX, vMin);
            }
        }
        /// <summary>
        /// Same walk as ApplyPolyX, but each run becomes a rectangle from its first to its last
        /// bin's pixel x, between rows pxMin and pxMax, in the main or x-zone color. An empty bin
        /// list adds nothing.
        /// </summary>
        void ApplyRectX(List<PointBin> bins, ColorRectSet colRectSet, int pxMin, int pxMax)
        {
            Color curveColor = GetMainColor();

            int i_b = 0;
            for (int i_z = 0; (i_b < bins.Count) && (i_z < visibleZonesX.Count); i_z++)
            {
                int pxStart;
                if ((i_b < bins.Count) && (bins[i_b].x < visibleZonesX[i_z].min))
                {
                    pxStart = bins[i_b].pxX;
                    for (; (i_b < bins.Count) && (bins[i_b].x <= visibleZonesX[i_z].min); i_b++)
                        ;
                    colRectSet.Add(pxStart, pxMin, bins[i_b - 1].pxX, pxMax, curveColor);
                    if (i_b < bins.Count)
                        i_b--;
                }
                if ((i_b < bins.Count) && (bins[i_b].x < visibleZonesX[i_z].max))
                {
                    pxStart = bins[i_b].pxX;
                    for (; (i_b < bins.Count) && (bins[i_b].x <= visibleZonesX[i_z].max); i_b++)
                        ;
                    colRectSet.Add(pxStart, pxMin, bins[i_b - 1].pxX, pxMax, visibleZonesX[i_z].color);
                    if (i_b < bins.Count)
                        i_b--;
                }
            }

            // finish with the rest of the list, if any
            if (i_b < bins.Count)
                colRectSet.Add(bins[i_b].pxX, pxMin, bins[bins.Count - 1].pxX, pxMax, curveColor);
        }

        /// <summary>
        /// Chunks below every y zone are cut into x-zone polygons down to the value axis minimum.
        /// For chunks inside a y zone, the strip from the axis minimum to the pixel of zone 0's min
        /// in the chunk's segment is filled with x-zone rectangles; ApplyZonesY does not cover that
        /// strip. A segment without zones transforms double.MaxValue instead.
        /// </summary>
        void ApplyZonesX(List<CurveZoneChunk> curveChunks, ColorPolySet colPolySet, ColorRectSet colRectSet, AxisValue vAxis)
        {
            int vMin = vAxis.Control.PixelMin;
            foreach (CurveZoneChunk cChunk in curveChunks)
            {
                // We measure the size of the y-zero-rectangle As we want to cut filling at that level!
                int yZeroCut = vAxis.CurrentScale.TransformToPixel(
                    this.visibleZoneDataSegmentsY[cChunk.iSegment].ZoneDataArray.Length > 0 ?
                    this.visibleZoneDataSegmentsY[cChunk.iSegment].ZoneDataArray[0].min : double.MaxValue);

                if (cChunk.iZoneY == -1)
                    ApplyPolyX(cChunk.bins, colPolySet, vMin);
                else
                    ApplyRectX(cChunk.bins, colRectSet, vMin, yZeroCut);
            }
        }

        /// <summary>
        /// Returns the smallest zone-0 min across visible segments, or double.MaxValue when no
        /// segment has a zone; CreatePixels uses that value to skip ApplyZonesY. Example: zone-0
        /// mins of 5 and 3 give 3.
        /// </summary>
        double GetMinimumOfSmallestZone()
        {
            double minSmallest = double.MaxValue;
            foreach (ZoneDataSegment i_ZoneDataSegment in this.visibleZoneDataSegmentsY)
            {
                if (i_ZoneDataSegment.ZoneDataArray.Length > 0 && i_ZoneDataSegment.ZoneDataArray[0].min < minSmallest)
                    minSmallest = i_ZoneDataSegment.ZoneDataArray[0].min;
            }
            return minSmallest;
        }



        /// <summary>
        /// Renders one pixel entry through GDI+. Rectangles are filled first, so the polygons drawn
        /// afterwards lie on top. Colors are faded by the original z index, and bXORColor inverts
        /// each RGB channel at full opacity, e.g. (10, 200, 255) becomes (245, 55, 0). Under the
        /// chart-color overrule, fills use the chart color. When drawLine is set, outlines use a
        /// 3-wide special pen if bThicker.
        /// </summary>
        void PaintPlus(Graphics gfx,
            ColorPolySet colPolySet, ColorRectSet colRectSet,
            bool drawLine, bool bThicker, bool bXORColor, bool chartColorBrushOverrule,
            bool suppressBrush, int originalzIndex)
        {
            try
            {
                // Rectangles are filled when the curve has a fill style, or when the overrule
                // applies and the brush is not suppressed.
                if (curve.GetRealFillStyle() != FillStyle.None || (chartColorBrushOverrule && !suppressBrush))
                    for (int i = 0; i < colRectSet.Count; i++)
                    {
                        Color c = colRectSet.GetColor(i);
                        c = DoFading(c, originalzIndex);
                        if (bXORColor)
                            c = Color.FromArgb(255,
                                c.R ^ 255, c.G ^ 255, c.B ^ 255
                                );
                        Rectangle[] rects = colRectSet.GetRectangles(i);
                        Brush br;
                        if (chartColorBrushOverrule)
                            br = manager.ResourceManager.ManagedBrush(manager.GetResourceSettings().chartColor, false);
                        else
                            br =
                        manager.ResourceManager.ManagedBrush(c, curve.GetRealFillStyle() == FillStyle.Trans);
                        if (rects.Length > 0) gfx.FillRectangles(br, rects);
                    }

                for (int i = 0; i < colPolySet.Count; i++)
                {
                    Color c = colPolySet.GetColor(i);
                    c = DoFading(c, originalzIndex);
                    if (bXORColor)
                        c = Color.FromArgb(255,
                            c.R ^ 255, c.G ^ 255, c.B ^ 255
                            );
                    Point[][] polygons = colPolySet.GetPolygons(i);

                    if ((curve.GetRealFillStyle() != FillStyle.None || chartColorBrushOverrule) && !suppressBrush)
                    {
                        Brush br;
                        if (chartColorBrushOverrule)
                            br = manager.ResourceManager.ManagedBrush(manager.GetResourceSettings().chartColor, false);
                        else
                            br = manager.ResourceManager.ManagedBrush(c, curve.GetRealFillStyle() == FillStyle.Trans);
                        foreach (Point[] p in polygons) gfx.FillPolygon(br, p);
                    }


                    if (drawLine)
                    {
                        Pen p;
                        if (!bThicker)
                            p = manager.ResourceManager.ManagedPen(c);
                        else
                            p = manager.ResourceManager.ManagedSpecialPen(c, 3, false);
                        for (int j = 0; j < polygons.Length; j++)
                        {
                            // Leaves out each polygon's first and last point, the baseline corners
                            // it was opened and closed with, so only the curve trace is stroked;
                            // at least two points must remain to draw.
                            Point[] lineOnly = new Point[polygons[j].Length - 2];
                            Array.Copy(polygons[j], 1, lineOnly, 0, lineOnly.Length);
                            if (lineOnly.Length > 1) gfx.DrawLines(p, lineOnly);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// True when the visible base range spans at most 20 sample steps; e.g. range 100..110 with
        /// spacing 0.5 is exactly 20 steps and qualifies. False when the curve has zero spacing.
        /// CreatePixels and DrawSamples both read it.
        /// </summary>
        bool DrawingSamplesRequired()
        {
            double deltaFreq = curve.GetDeltaBase();
            if (deltaFreq == 0.0) return false; //there are no data
            ScaleDouble scale = manager.GetBaseAxis().CurrentScale;
            return ((scale.Max - scale.Min) / deltaFreq <= 20.0);
        }

        /// <summary>
        /// Draws polygons natively into hdc with the currently selected pen and brush. With
        /// nullBrush, only outlines are drawn through FastGDI.Polyline; each array is pinned with
        /// fixed so its address stays put during the native call, and empty arrays are skipped.
        /// Otherwise each polygon is drawn in full by Gdi32.Polygon.
        /// </summary>
        unsafe void DrawPolys(IntPtr hdc, POINT[][] polys, bool nullBrush)
        {
            //nPoints is 1 longer because the points are depicted
            // but also connected by a "SrcDst PatXor" at the end of the line
            if (nullBrush)
            {
                for (int i = 0; i < polys.Length; i++)
                    if (polys[i].Length > 0)
                        fixed (POINT* p = polys[i])
                        {
                            FastGDI.Polyline(hdc, (IntPtr)p, 1, polys[i].Length - 2);
                        }
            }
            else
            {
                for (int i = 0; i < polys.Length; i++)
                    Gdi32.Polygon(hdc, polys[i], polys[i].Length);
            }
        }


/// <summary>
/// Native GDI counterpart of PaintPlus; nothing is drawn, rectangles included, when there are no
/// polygon groups. Rectangles come first, using pen and brush of their color or the chart color
/// under the overrule, and only when a fill is allowed and the brush is not suppressed. Each
/// polygon group then selects its own pen (thick when bThicker) and its own brush. The brush is the
/// null stock brush when unfilled or suppressed, otherwise the group's color or, under the
/// overrule, the chart color.
/// </summary>
unsafe void PaintGdi(IntPtr hdc,
    ColorPolySet colPolySet, ColorRectSet colRectSet,
    bool nullBrush, bool bThicker, bool bXORColor, bool chartColorBrushOverrule,
    bool suppressBrush, int originalzIndex)
{
    if (colPolySet.Count > 0)
    {
        if ((!nullBrush || chartColorBrushOverrule) && !suppressBrush)
        {
            for (int i = 0; i < colRectSet.Count; i++)
            {
                Color c = colRectSet.GetColor(i);
                c = DoFading(c, originalzIndex);
                if (chartColorBrushOverrule)
                    if (bXORColor)
                    {
                        c = manager.GetResourceSettings().chartColor;
                        c = Color.FromArgb(255, c.R ^ 255, c.G ^ 255, c.B ^ 255);
                    }
                    else
                        c = manager.GetResourceSettings().chartColor;
                else
                    if (bXORColor)
                        c = Color.FromArgb(255,
                            c.R ^ 255, c.G ^ 255, c.B ^ 255
                            );
                RECT[] rects = colRectSet.GetRects(i);
                Gdi32.SelectObject(hdc, manager.ResourceManager.NativePen(c));
                Gdi32.SelectObject(hdc, manager.ResourceManager.NativeBrush(c));
                if (rects.Length > 0)
                    fixed (RECT* prect = rects)
                    {
                        FastGDI.Rectangles(hdc, (IntPtr)prect, rects.Length);
                    }
            }
        }
        // This handle is selected whenever polygons are to be outlined without a fill.
        var nullBrushHandl = Gdi32.GetStockObject(5);
        Color c0 = colPolySet.GetColor(0);
        c0 = DoFading(c0, originalzIndex);
        if (bXORColor)
            c0 = Color.FromArgb(255,
                c0.R ^ 255, c0.G ^ 255, c0.B ^ 255
                );
        // The first group is handled separately so that the pen and brush returned by its
        // SelectObject calls, the ones selected before painting, can be restored at the end.
        POINT[][] polygons = colPolySet.GetPolys(0);

        IntPtr pensave;
        if (!bThicker)
            pensave = Gdi32.SelectObject(hdc, manager.ResourceManager.NativePen(c0));
        else
            pensave = Gdi32.SelectObject(hdc, manager.ResourceManager.NativeThickPen(c0));

        IntPtr brushsave;
        if (!chartColorBrushOverrule)
            brushsave = Gdi32.SelectObject(hdc, (nullBrush || suppressBrush) ? nullBrushHandl : manager.ResourceManager.NativeBrush(c0));
        else
            brushsave = Gdi32.SelectObject(hdc, suppressBrush ? nullBrushHandl : manager.ResourceManager.NativeBrush(manager.GetResourceSettings().chartColor));
        PaintGdiHelpDrawPolys(chartColorBrushOverrule, hdc, ref polygons, nullBrush, bThicker, bXORColor, c0, suppressBrush);
        for (int i = 1; i < colPolySet.Count; i++)
        {
            Color c = colPolySet.GetColor(i);
            c = DoFading(c, originalzIndex);
            if (bXORColor)
                c = Color.FromArgb(255,
                    c.R ^ 255, c.G ^ 255, c.B ^ 255
                    );
            polygons = colPolySet.GetPolys(i);

            if (!bThicker)
                Gdi32.SelectObject(hdc, manager.ResourceManager.NativePen(c));
            else
                Gdi32.SelectObject(hdc, manager.ResourceManager.NativeThickPen(c));
            if (!chartColorBrushOverrule)
                Gdi32.SelectObject(hdc, (nullBrush || suppressBrush) ? nullBrushHandl : manager.ResourceManager.NativeBrush(c));
            else
                Gdi32.SelectObject(hdc, suppressBrush ? nullBrushHandl : manager.ResourceManager.NativeBrush(manager.GetResourceSettings().chartColor));
            PaintGdiHelpDrawPolys(chartColorBrushOverrule, hdc, ref polygons, nullBrush, bThicker, bXORColor, c, suppressBrush);
        }
        // Puts back the pen and brush that hdc held before this call.
        Gdi32.SelectObject(hdc, brushsave);
        Gdi32.SelectObject(hdc, pensave);
        Gdi32.DeleteObject(nullBrushHandl);
    }
}


/// <summary>
/// Draws one group's polygons; without the overrule it simply defers to DrawPolys.
/// </summary>
unsafe void PaintGdiHelpDrawPolys(bool chartColorBrushOverrule, IntPtr hdc, ref POINT[][] polys,
    bool nullBrush, bool bThicker, bool bXORColor, Color c, bool suppressBrush)
{
    //when the chart color brush overrules, the curve is filled with the chart color
    // and only its outline is drawn in the curve color
    if (!chartColorBrushOverrule)
    {
        DrawPolys(hdc, polys, nullBrush);
        return;
    }
    // The polygons are first drawn in full with a chart-colored pen over the brush PaintGdi
    // selected, so their edges blend into the background. The pen is then switched to c for the
    // polyline, which has to come second so the fill does not cover it.
    Color backgroundColor = manager.GetResourceSettings().chartColor;

    if (!bThicker)
        Gdi32.SelectObject(hdc, manager.ResourceManager.NativePen(backgroundColor));
    else
        Gdi32.SelectObject(hdc, manager.ResourceManager.NativeThickPen(backgroundColor));

    for (int i = 0; i < polys.Length; i++)
        Gdi32.Polygon(hdc, polys[i], polys[i].Length);

    if (!bThicker)
        Gdi32.SelectObject(hdc, manager.ResourceManager.NativePen(c));
    else
        Gdi32.SelectObject(hdc, manager.ResourceManager.NativeThickPen(c));

    for (int i = 0; i < polys.Length; i++)
        if (polys[i].Length > 0)
            fixed (POINT* p = polys[i])
            {
                FastGDI.Polyline(hdc, (IntPtr)p, 1, polys[i].Length - 2);
            }
}



        /// <summary>
        /// GDI+ entry point. The z index is shifted so that the last GetFullPlaneCount entries of
        /// sortedPixels map to indexes 0 up to that count minus one; e.g. 5 entries and 3 planes
        /// map zIndex 0 to entry 2. The unshifted value drives fading. Fill is painted here only
        /// when printing, which also draws outlines, or for transparent fill. Sample dots are added
        /// only when there is a single plane. An OverflowException while drawing is logged with
        /// dumps of both sets instead of being propagated.
        /// </summary>
        public override void Paint(Graphics gfx, int zIndex, bool bThicker, bool bXORColor, bool suppressBrush)
        {
            int originalzIndex = zIndex;
            int realCurvesCount = manager.GetFullPlaneCount();
            zIndex = zIndex + sortedPixels.Count - realCurvesCount;

            // Hidden curves and shifted indexes outside sortedPixels draw nothing.
            if (!curve.IsHidden() && zIndex >= 0 && zIndex < sortedPixels.Count)
            {
                ColorPolySet colPolySet = sortedPixels[zIndex].PolySet;
                ColorRectSet colRectSet = sortedPixels[zIndex].RectSet;
                try
                {
                    // automaticly drop a white curvebrush when drawing a nofill curve while there are other curves
                    // this makes curves easier to distinguish.
                    // note that the backgroundcolor of the chart has to be white, or else curves cannot be distinguisheds here
                    bool chartColorBrushOverrule = !suppressBrush && (manager.GetFullPlaneCount() != 1 &&
                        curve.GetImproveVisibilityOfCurvesIfNoFill() && curve.GetRealFillStyle() == FillStyle.None);
                    if (manager.GetPrinting())
                        PaintPlus(gfx, colPolySet, colRectSet, true, bThicker, bXORColor, chartColorBrushOverrule, suppressBrush, originalzIndex);
                    else if (curve.GetRealFillStyle() == FillStyle.Trans)
                        PaintPlus(gfx, colPolySet, colRectSet, false, bThicker, bXORColor, chartColorBrushOverrule, suppressBrush, originalzIndex);

                    if (realCurvesCount == 1)
                        this.DrawSamples(gfx, colPolySet);
                }
                catch (OverflowException e)
                {
                    Logging.garroVik.Log(Logging.Level.Debug, "FFTView: CurvePainter.Paint -> OverflowException");
                    Logging.garroVik.Log(Logging.Level.Debug, "ColorRectSet:");
                    Logging.garroVik.Log(Logging.Level.Debug, colRectSet.ToString());
                    Logging.garroVik.Log(Logging.Level.Debug, "ColPolySet:");
                    Logging.garroVik.Log(Logging.Level.Debug, colPolySet.ToString());
                    Logging.garroVik.Log(Logging.Level.Debug, e.StackTrace);
                }
            }
        }

        /// <summary>
        /// Native entry point with the same z-index mapping. It draws only when not printing, and
        /// treats any fill style other than Opaque as a null brush.
        /// </summary>
        public override void Paint(IntPtr hdc, int zIndex, bool bThicker, bool bXORColor, bool suppressBrush)
        {
            int originalzIndex = zIndex;

            int realCurvesCount = manager.GetFullPlaneCount();
            zIndex = zIndex + sortedPixels.Count - realCurvesCount;

            if (!curve.IsHidden() && zIndex >= 0 && zIndex < sortedPixels.Count)
            {
                ColorPolySet colPolySet = sortedPixels[zIndex].PolySet;
                ColorRectSet colRectSet = sortedPixels[zIndex].RectSet;
                if (!manager.GetPrinting())
                {
                    // automaticly drop a white curvebrush when drawing a nofill curve while there are other curves
                    // this makes curves easier to distinguish.
                    // note that the backgroundcolor of the chart has to be white, or else curves cannot be distinguisheds here
                    bool chartColorBrushOverrule = !suppressBrush && (manager.GetFullPlaneCount() != 1 && curve.GetImproveVisibilityOfCurvesIfNoFill() && curve.GetRealFillStyle() == FillStyle.None);
                    PaintGdi(hdc, colPolySet, colRectSet, !(curve.GetRealFillStyle() == FillStyle.Opaque),
                        bThicker, bXORColor, chartColorBrushOverrule, suppressBrush, originalzIndex);
                }
            }
        }

        /// <summary>
        /// Marks samples with dots in the curve's main color when zoomed in far enough: every
        /// polygon point except the first and last of each polygon. Smoothing is switched to
        /// HighSpeed for the dots, and the caller's mode is restored afterwards.
        /// </summary>
        public void DrawSamples(Graphics gfx, ColorPolySet colPolySet)
        {
            if (!this.DrawingSamplesRequired())
                return;
            Color color = GetMainColor();
            Brush sampleBrush = manager.ResourceManager.ManagedBrush(color, false);
            ScaleDouble hScale = manager.GetBaseAxis().CurrentScale;
            SmoothingMode saveMode = gfx.SmoothingMode;
            gfx.SmoothingMode = SmoothingMode.HighSpeed;
            for (int i = 0; i < colPolySet.Count; i++)
            {
                Point[][] polygons = colPolySet.GetPolygons(i);
                for (int j = 0; j < polygons.Length; j++)
                    for (int k = 1; k < polygons[j].Length - 1; k++)
                        this.DrawSample(gfx, sampleBrush, hScale, polygons[j][k]);
            }
            gfx.SmoothingMode = saveMode;
        }

        /// <summary>
        /// Fills a 5-pixel circle centered on p. A failure is logged and swallowed so the remaining
        /// dots are still drawn.
        /// </summary>
        public void DrawSample(Graphics g, Brush sampleBrush, ScaleDouble scale, Point p)
        {
            try
            {
                g.FillEllipse(sampleBrush, p.X - 2.5F, p.Y - 2.5F, 5F, 5F);
            }
            catch (Exception E)
            {
                Logging.garroVik.Log(Logging.Level.Exception, E.Message);
            }
        }
    }
}
