using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Diagnostics;
using System.Security.Permissions;

using qualelia.Utility;
using qualelia.Logging;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Graph Painter for bar curves.
    /// Calculates the correct pixels and ColorRectSets
    /// </summary>
    internal class BarPainter : GraphPainter
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="manager">the internally used interface to View</param>
        /// <param name="curve">The ICurve interface</param>
        public BarPainter(IGraphManager manager, ICurve curve) : base(manager, curve) { }

        #endregion

        #region Properties

        /// <summary>
        /// Returns <c>CurveStyle.Bars</c>
        /// </summary>
        public override CurveStyle CurveStyle
        {
            get
            {
                // Selects this painter for bar-style curves.
                return CurveStyle.Bars;
            }
        }

        #endregion
        #region methods
        /// <summary>
        /// Calculates the pixels. Creates ColorRectSets
        /// </summary>
        /// <param name="curveData">The Interface for Curve data</param>
        /// <param name="showInspectraXZones">Show inspectra axis markers as xzones</param>
        protected override GraphPixels CreatePixels(ICurveData curveData, bool showInspectraXZones)
        {
            //slightly adapted from LinePainter.CalcPixels

            UpdateZoneLists(curveData, showInspectraXZones);


            // deltaFreq must be non-zero, because it divides the index bounds below.
            double deltaFreq = curveData.GetDeltaBase();
            AxisBase baseAxis = manager.GetBaseAxis();
            AxisValue valueAxis = manager.GetValueAxis(curve);

            //don't calc all values but only the visible ones..
            int iMin = (int)Math.Max(0, (baseAxis.CurrentScale.Min - MinBaseValue + deltaFreq/2.0) / deltaFreq);
            // Bars are centred on bins and extend half a bin each way. The +/- delta/2 shifts
            // include bins whose bar edge reaches into the view. Example: min 10, base 0, delta 4
            // gives iMin = (10+2)/4 = 3, and bin 3 spans 10..14.
            int iMax = (int)Math.Min(GetDataLength(curveData) - 1, Math.Ceiling((baseAxis.CurrentScale.Max - MinBaseValue - deltaFreq/2.0) / deltaFreq));

            ColorRectSet colRectSet;

            // iMin > iMax when the view lies fully outside the data. An empty set is built in that
            // case.
            if (iMin <= iMax)
            {
                //before, we do the computationally intensive steps on min int values, we calculate their min screen positions
                //using the FloatToInteger result beforehand is less accurate than rounding after summing, but is actually faster.
                //for bins less than about 2 pixels wide, the error is at most 2 pixels, which is neglectable. 
                //For larger pixels, the results are equally accurate.
                //(For bins in between,max rounding errors would occur for ~x.5 pixels. Only very few bins are in that case (< 0.5% for widths between 2 and 3 pixels.
                int[] binMinPixels = CalcBarMinPixels(iMin, iMax, deltaFreq, baseAxis);

                //now we manually loop through, we cancel adding some entries if the xposition of the current entry is equal
                //do we need this double determination -> performance? 
                //You have to do something of those two steps:
                //because if you don't do step 1 before and add all bars that are in the visible area to the list
                //you filled up the list and // maybe ran out of memory, i think this corrupts the other automatic
                //memory management of .net ? 
                //or you test one y value per x value and suppress the others (like in step 1)
                //which is much better than creating a big list with all values and drawing them all
                //but interesting effect for air pressure was that it was much faster to suppress former values
                //i don't know why, something with the view order of the graphics in ms or # macro colum compiling
                //yes, don't know why, too

                List<BarBin> visibleBars = CalcVisibleBars(binMinPixels, iMin, iMax, GetData(curveData), deltaFreq, baseAxis, valueAxis);
                colRectSet = new ColorRectSet(visibleBars.Count/4, manager.GetBaseAlign());

                // Only when neither kind of zone exists are bars drawn in a single colour.
                if (visibleZoneDataSegmentsY.Count == 0 && visibleZonesX.Count == 0)
                {
                    // Bars fill down to the value axis's PixelMin.
                    ApplyNoZones(visibleBars, colRectSet, valueAxis.Control.PixelMin);
                }
                else
                {
                    //apply zones
                    if (visibleZoneDataSegmentsY.Count > 0)
                        ApplyZonesY(visibleBars, colRectSet);
                    // ApplyZonesX runs even with no x zones. It then paints every bar in the main
                    // colour up to the lowest y zone.
                    ApplyZonesX(visibleBars, colRectSet, valueAxis);
                }
            }
            else
            {
                // The set still goes through FinishAdd below, so painting sees a consistent empty
                // set.
                colRectSet = new ColorRectSet(0, manager.GetBaseAlign());
            }
            //fill the list completly. generate sets of similar colors.
            colRectSet.FinishAdd(curve.GetRealFillStyle() == FillStyle.Trans, manager.GetPrinting());

            // Only RectSet is filled. PolySet stays null for bar curves.
            return new GraphPixels(curveData, null, colRectSet);
        }
        /// <summary>
        /// This functions finds out for which pixel boundaries the values have to be computed.
        /// only a easy step before the more complex step 2.
        /// </summary>    
        /// <param name="iMin">xMin Value for Curve</param>
        /// <param name="iMax">xMax Value for Curve</param>
        /// <param name="delta">DeltaF Value</param>
        /// <param name="bAxis">Time axis values</param>
        /// <returns>list with all pixel-ranges for which a data bin must be calculated</returns>
		private int[] CalcBarMinPixels(int iMin, int iMax, double delta, AxisBase bAxis)
		{
            // One left edge per bin from iMin to iMax. CalcVisibleBars also reads edge j+1 as the
            // right edge of a merged bar.
            double[] binMinX = new double[iMax - iMin + 1];
            
            //the minimum value in of the range represented by the bin.
            //MinBaseValue is the first time stamp in the dataset.
            //iMin is the smallest index to be drawn.
            double valueMin = MinBaseValue + iMin * delta - delta / 2.0;

            for (var i = 0; i < binMinX.Length; i++)
            {
                binMinX[i] = valueMin;
                valueMin += delta;
            }

            // Edges are transformed in one batch and truncated to int before merging, which is the
            // trade-off described in CreatePixels.
            return bAxis.CurrentScale.TransformToPixel(binMinX);
        }

        /// <summary>
        /// Calculates the lines that have to be plotted.
        /// </summary>
        /// <param name="binMinPixels">the minimun pixel values for each bin. The bin range is: [pi, p(i+1))</param>
        /// <param name="iMin">start index for iteration.</param>
        /// <param name="iMax">end index for iteration (iEnd = iMax + 1)</param>
        /// <param name="values">Array with values</param>
        /// <param name="deltaFreq">Distance of xaxis points</param>
        /// <param name="bAxis">the X axis (time axis)</param>
        /// <param name="vAxis">the Y axis (value axis)</param>
        /// <returns>the pixel coordinates of the lines that have to be drawn.</returns>
        private List<BarBin> CalcVisibleBars(int[] binMinPixels, int iMin, int iMax, double[] values, double deltaFreq, AxisBase bAxis, AxisValue vAxis)
		{
            // Bins that fall on the same left-edge pixel are merged into one bar carrying their
            // maximum value.
            ScaleDouble vAxisCurScale = vAxis.CurrentScale;

            // Capacity is capped at the pixel width, because at most one bar per distinct pixel is
            // kept.
            List<BarBin> bars = new List<BarBin>(Math.Min(bAxis.Control.PixelRange, binMinPixels.Length));

            if (binMinPixels.Length == 0)
                return bars;

            // jStart is the edge index of the bar being built. Its right edge is taken as the next
            // bin's left edge.
            int jStart = 0;
			int pxX1 = binMinPixels[0];
			// NaN never compares greater, so a NaN first value stays the max unless a later bin
			// starts a new bar.
			double maxVal = values[iMin];
			double maxValX = MinBaseValue + iMin * deltaFreq;

			int i = iMin + 1;
            int j = 1;
            while (i <= iMax)
            {
                double currx = binMinPixels[j];

                //if the value is in the same range as the current line, search for the maximum value
                if (pxX1 == currx)
                {
                    if (values[i] > maxVal)
                    {
                        maxVal = values[i];
                        // xCenter records the centre of the winning bin, and zone lookups use it.
                        maxValX = MinBaseValue + i * deltaFreq;
                    }
                }
                else
                {
                    //add the found maximum to the lines
                    bars.Add(new BarBin(maxValX,
                        pxX1,
                        binMinPixels[jStart + 1],
                        maxVal,
                        vAxisCurScale.TransformToPixel(maxVal)));

                    //the new line range starts at the end of the last line range
                    jStart = j;
                    // Values are only added when a new pixel starts, so the last bar must be
                    // flushed after the loop.
                    pxX1 = binMinPixels[j];

                    //and initialize the new maximum with the current values 
                    maxVal = values[i];
                    // The new bar starts from the current bin's value even if it is lower than the
                    // earlier bins.
                    maxValX = MinBaseValue + i * deltaFreq;
                }

                // i walks the data and j walks binMinPixels, always with j = i - iMin.
                i++;
                j++;
			}

            //avoid NaN results if all values are NaN. (i.e. all pixels are NaN)
            if (double.IsNaN(maxVal) == false)
            {
                //add the last found maximum to the lines
                bars.Add(new BarBin(maxValX,
                    pxX1,
                    bAxis.CurrentScale.TransformToPixel(maxValX + deltaFreq / 2),
                    maxVal,
                    vAxisCurScale.TransformToPixel(maxVal)));
            }

            // The last bar's right edge comes from its max bin's centre plus half a bin, because
            // no next edge exists.
            return bars;
        }

        /// <summary>
        /// Build rectangles from the visible bars. No zones are considered.
        /// </summary>
        private void ApplyNoZones(List<BarBin> visibleBars, ColorRectSet colRectSet, int vAxisMinPx)
        {
            // Each bar becomes one rectangle from its top pixel down to the axis minimum pixel.
            Color mainColor = GetMainColor();
            foreach (var curBar in visibleBars)
            {
                colRectSet.Add(curBar.pxX1, curBar.pxY, curBar.pxX2, vAxisMinPx, mainColor);
            }
        }

        /// <summary>
        /// Build rectangles from the visible bars and the yzones.
        /// </summary>
        private void ApplyZonesY(List<BarBin> visibleBars, ColorRectSet colRectSet)
        {
            // Bars get stacked rectangles, one per y zone at or below the value, and each zone
            // uses its own colour.
            for (int i = 0; i < visibleBars.Count; i++)
            {
                var currBar = visibleBars[i];

                //Get zonedata segment containing current bar.
                int iZoneData = -1;
                // Assumes at least one segment exists. The caller only calls this when the segment
                // list is non-empty.
                var segZone = GetZoneDataSegment(currBar.xCenter);
                
                //Get yZone containing current bar
                for (int j = segZone.ZoneDataArray.Length - 1; j >= 0; j--)
                {
                    // Zones are scanned from the top down. This takes the highest zone whose min
                    // is at or below the value, which assumes ascending min order.
                    if (currBar.y >= segZone.ZoneDataArray[j].min)
                    {
                        iZoneData = j;
                        break;
                    }
                }

				// Values below the lowest zone's min get no rectangle here. ApplyZonesX paints
				// them afterwards.
				if (iZoneData >= 0)
				{
					var zData = segZone.ZoneDataArray[iZoneData];
					// The top zone runs from the bar's top pixel to that zone's pxMin.
					colRectSet.Add(currBar.pxX1, currBar.pxY, currBar.pxX2, zData.pxMin, zData.color);

					for (int j = iZoneData - 1; j >= 0; j--)
					{
						zData = segZone.ZoneDataArray[j];
						// Lower zones are painted full height, from pxMax to pxMin.
						colRectSet.Add(currBar.pxX1, zData.pxMax, currBar.pxX2, zData.pxMin, zData.color);
					}
				}
            }
        }

        /// <summary>
        /// Build rectangles from the visible bars and the xzones. This is more complicated than the 
        /// two other Apply*Zones, so it is described in more detail.
        /// </summary>

        private void ApplyZonesX(List<BarBin> visibleBars, ColorRectSet colRectSet, AxisValue vAxis)
        {
            // Walks bars and sorted x zones together. Bars before, between and after x zones get
            // the main colour, and bars inside a zone get its colour. Painting is capped at the
            // lowest y zone so it does not cover ApplyZonesY's rectangles.
            Color mainColor = GetMainColor();
            int vAxisMinSrcPx = vAxis.Control.PixelMin;
			int i = 0;
			int j = 0;
			ZoneDataSegment zoneDataSegment = null;
			double ySegmentMin = 0.0;
            int vAxisPxSegmentMin = 0;
			
			// fill the X zones
            while (i < visibleBars.Count && j < visibleZonesX.Count)
            {
                //fill area before the X-Zone with main color (except for values larger than the last YZone)
                while (i < visibleBars.Count && visibleBars[i].xCenter < visibleZonesX[j].min)
                {
                    // Bar centres rise, so a new segment is looked up only once a bar passes the
                    // cached segment's MaxXDimension.
                    if ((zoneDataSegment == null) || (visibleBars[i].xCenter > zoneDataSegment.MaxXDimension))
                        zoneDataSegment = GetZoneDataSegment(visibleBars[i].xCenter);
                    // With no y zones, the cap is double.MaxValue, so the bar's own top is used.
                    if (zoneDataSegment.ZoneDataArray.Length > 0)
                        ySegmentMin = zoneDataSegment.ZoneDataArray[0].min;
                    else
                        ySegmentMin = double.MaxValue;

                    vAxisPxSegmentMin = vAxis.CurrentScale.TransformToPixel(ySegmentMin);

                    var thisBar = visibleBars[i++];

                    // Values above the lowest y zone's min are drawn only up to that zone's bottom
                    // pixel.
                    colRectSet.Add(thisBar.pxX1, ((thisBar.y > ySegmentMin) ?
                        vAxisPxSegmentMin : thisBar.pxY), thisBar.pxX2, vAxisMinSrcPx, mainColor);
                }

                Color zoneColor = visibleZonesX[j].color;

                // Zones that overlap can leave later zones with no bars, because i has already
                // passed them.
                while (i < visibleBars.Count && visibleBars[i].xCenter < visibleZonesX[j].max)
                {
					if ((zoneDataSegment == null) || (visibleBars[i].xCenter > zoneDataSegment.MaxXDimension))
						zoneDataSegment = GetZoneDataSegment(visibleBars[i].xCenter);
					if (zoneDataSegment.ZoneDataArray.Length > 0)
						ySegmentMin = zoneDataSegment.ZoneDataArray[0].min;
					else
						ySegmentMin = double.MaxValue;
					vAxisPxSegmentMin = vAxis.CurrentScale.TransformToPixel(ySegmentMin);
					
                    var thisBar = visibleBars[i++];

                    colRectSet.Add(thisBar.pxX1, ((thisBar.y > ySegmentMin) ?
                        vAxisPxSegmentMin : thisBar.pxY), thisBar.pxX2, vAxisMinSrcPx, zoneColor);
                }

                // Bars left over after the last zone fall to the trailing loop.
                j++;
            }
			
            //fill area outside X-Zones with main color (now only for values larger than the last YZone)
            while (i < visibleBars.Count)
            {
				if ((zoneDataSegment == null) || (visibleBars[i].xCenter > zoneDataSegment.MaxXDimension))
					zoneDataSegment = GetZoneDataSegment(visibleBars[i].xCenter);
				if (zoneDataSegment.ZoneDataArray.Length > 0)
					ySegmentMin = zoneDataSegment.ZoneDataArray[0].min;
				else
					ySegmentMin = double.MaxValue;
				vAxisPxSegmentMin = vAxis.CurrentScale.TransformToPixel(ySegmentMin);
				var thisBar = visibleBars[i++];
                colRectSet.Add(thisBar.pxX1, ((thisBar.y > ySegmentMin) ?
                    vAxisPxSegmentMin : thisBar.pxY), thisBar.pxX2, vAxisMinSrcPx, mainColor);
            }
        }
        #endregion
		#region Paint
		/// <summary>
		/// drawFrame outlines each rectangle. The fill depends on the fill style unless the brush
		/// is suppressed.
		/// </summary>
		private void PaintPlus(Graphics gfx, ColorRectSet colRectSet, bool drawFrame, bool bThicker, bool bXORColor, bool overrideBrushWithChartColor, bool suppressBrush, int originalzIndex)
		{
			for (int i=0; i < colRectSet.Count; i++)
			{
				Color c = colRectSet.GetColor(i);
				c = DoFading(c, originalzIndex);
				if (bXORColor)
					c = Color.FromArgb(255, c.R ^ 255, c.G ^ 255, c.B ^ 255);
				Rectangle[] rects = colRectSet.GetRectangles(i);

				//correct brush color if hlsb faded and color which is used is actually not where the cursor is
				var pencolor = c; //HLSB correct brush and pen color, if curve does not have a brush but highlightstyle brush
				// When overriding, the fill uses the faded background colour, which makes unfilled
				// bars hide the planes behind them. The outline keeps the curve colour.
				if (overrideBrushWithChartColor && !suppressBrush)
				{
					c = manager.GetResourceSettings().backColor;
					c = DoFading(c, originalzIndex);
				}
				//end HLSB

				if (((curve.GetRealFillStyle() != FillStyle.None) || overrideBrushWithChartColor) && !suppressBrush)
				{
					Brush brush = manager.ResourceManager.ManagedBrush(c, curve.GetRealFillStyle() == FillStyle.Trans);
					gfx.FillRectangles(brush, rects);
				}
				c = pencolor;

				if (drawFrame)
				{
					Pen pen;
					if (!bThicker)
						pen = manager.ResourceManager.ManagedPen(c);
					else
						pen = manager.ResourceManager.ManagedSpecialPen(c, 3, false);
					gfx.DrawRectangles(pen, rects);
				}
			}
		}

		private unsafe void PaintGdi(IntPtr hdc, ColorRectSet colRectSet, bool nullBrush, bool bThicker, bool bXORColor, bool chartColorBrushOverrule, bool suppressBrush, int originalzIndex)
		{
			if (colRectSet.Count > 0)
			{
				// Stock object 5 is used as the brush whenever no fill is wanted.
				IntPtr nullBrushHandle = Gdi32.GetStockObject(5);

				Color c = colRectSet.GetColor(0);
				c = DoFading(c, originalzIndex);
				if (bXORColor)
					c = Color.FromArgb(255, c.R ^ 255, c.G ^ 255, c.B ^ 255);

				RECT[] rects = colRectSet.GetRects(0);

				IntPtr penHandle;
				if (!bThicker)
					penHandle = Gdi32.SelectObject(hdc, manager.ResourceManager.NativePen(c));
				else
					penHandle = Gdi32.SelectObject(hdc, manager.ResourceManager.NativeThickPen(c));

				if (chartColorBrushOverrule && !suppressBrush)
				{
					c = manager.GetResourceSettings().backColor;
					c = DoFading(c, originalzIndex);
				}

				// The original brush is saved here and restored after all groups.
				IntPtr brushHandle = Gdi32.SelectObject(hdc, (nullBrush && !chartColorBrushOverrule || suppressBrush) ? nullBrushHandle : manager.ResourceManager.NativeBrush(c));
				if (rects.Length > 0)
					fixed (RECT* p = &rects[0])
					{
						FastGDI.Rectangles(hdc, (IntPtr)p, rects.Length);
					}
				for (int i = 1; i < colRectSet.Count; i++)
				{
					// Colour groups after the first are faded, like group 0 and like
					// PaintPlus.
					c = colRectSet.GetColor(i);
					c = DoFading(c, originalzIndex);
					if (bXORColor)
						c = Color.FromArgb(255, c.R ^ 255, c.G ^ 255, c.B ^ 255);
					rects = colRectSet.GetRects(i);

					if (!bThicker)
						Gdi32.SelectObject(hdc, manager.ResourceManager.NativePen(c));
					else
						Gdi32.SelectObject(hdc, manager.ResourceManager.NativeThickPen(c));

					if (chartColorBrushOverrule && !suppressBrush)
					{
						c = manager.GetResourceSettings().backColor;
						c = DoFading(c, originalzIndex);
					}

					Gdi32.SelectObject(hdc, (nullBrush && !chartColorBrushOverrule || suppressBrush) ? nullBrushHandle : manager.ResourceManager.NativeBrush(c));
					if (rects.Length > 0)
						fixed (RECT* p = &rects[0])
						{
							FastGDI.Rectangles(hdc, (IntPtr)p, rects.Length);
						}
				}

				// Restores the DC's original objects before returning, in reverse order of
				// selection.
				Gdi32.SelectObject(hdc, brushHandle);
				Gdi32.SelectObject(hdc, penHandle);
				Gdi32.DeleteObject(nullBrushHandle);
			}
		}

		public override void Paint(Graphics gfx, int zIndex, bool bThicker, bool bXORColor, bool suppressBrush)
		{
			int originalzIndex = zIndex;
			// Maps the caller's plane index to this curve's list. Example: 10 planes, 4 entries,
			// zIndex 7 gives 1. Planes with no entry are skipped.
			zIndex = zIndex + sortedPixels.Count - manager.GetFullPlaneCount();
			if ((!curve.IsHidden()) && zIndex >= 0 && zIndex < sortedPixels.Count)
			{
				ColorRectSet colRectSet = sortedPixels[zIndex].RectSet;

				try
				{
					// The override applies only with more than one plane, when the setting is on
					// and the curve has no fill.
					var overrideWithChartColor = (!suppressBrush && (manager.GetFullPlaneCount() != 1
						&& curve.GetImproveVisibilityOfCurvesIfNoFill() && curve.GetRealFillStyle() == FillStyle.None));
					// On screen, only transparent fills go through GDI+ without frames. Other fill
					// styles are left to the hdc overload.
					if (manager.GetPrinting())
						PaintPlus(gfx, colRectSet, true, bThicker, bXORColor, overrideWithChartColor, suppressBrush, originalzIndex);
					else if (curve.GetRealFillStyle() == FillStyle.Trans)
						PaintPlus(gfx, colRectSet, false, bThicker, bXORColor, overrideWithChartColor, suppressBrush, originalzIndex);
				}
				catch (OverflowException ex)
				{
					// An OverflowException is logged and the curve is skipped for this paint
					// rather than rethrown.
					garroVik.Log(Level.Debug, "FFTView: BarPainter.Paint -> OverflowException");
					garroVik.Log(Level.Debug, "ColorRectSet:");
					garroVik.Log(Level.Debug, colRectSet.ToString());
					garroVik.Log(Level.Debug, ex.StackTrace);
				}
			}
		}

		public override void Paint(IntPtr hdc, int zIndex, bool bThicker, bool bXORColor, bool suppressBrush)
		{
			int originalzIndex = zIndex;
			zIndex = zIndex + sortedPixels.Count - manager.GetFullPlaneCount();
			if ((!curve.IsHidden()) && zIndex >= 0 && zIndex < sortedPixels.Count)
			{
				ColorRectSet colRectSet = sortedPixels[zIndex].RectSet;

				// While printing, all drawing goes through the Graphics overload.
				if (manager.GetPrinting())
					return;

				var overrideWithChartColor = (!suppressBrush && manager.GetFullPlaneCount() != 1
						&& curve.GetImproveVisibilityOfCurvesIfNoFill() && curve.GetRealFillStyle() == FillStyle.None);
				// Only Opaque fill gets a real brush. Trans and None pass nullBrush.
				PaintGdi(hdc, colRectSet, curve.GetRealFillStyle() != FillStyle.Opaque, bThicker, bXORColor, overrideWithChartColor, suppressBrush, originalzIndex);
			}
		}
		#endregion
	}

    /// <summary>
    /// Graph Painter for line curves.
    /// Calculates the correct pixels and ColorRectSets
    /// </summary>
    internal class LinePainter : GraphPainter
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="manager">the internally used interface to View</param>
        /// <param name="curve">The ICurve interface</param>
        public LinePainter(IGraphManager manager, ICurve curve) : base(manager, curve) { }

        #endregion

        #region Properties

        /// <summary>
        /// Returns <c>CurveStyle.Lines</c>
        /// </summary>
        public override CurveStyle CurveStyle
        {
            get
            {
                // Selects this painter for line-style curves.
                return CurveStyle.Lines;
            }
        }

        #endregion
        #region methods

        /// <summary>
        /// Calculates the pixels. Creates ColorRectSets
        /// </summary>
        /// <param name="curveData">The Interface for Curve data</param>
        /// <param name="showInspectraXZones">Show inspectra axis markers as xzones</param>
        protected override GraphPixels CreatePixels(ICurveData curveData, bool showInspectraXZones)
        {
            UpdateZoneLists(curveData, showInspectraXZones);

			double deltaFreq=curveData.GetDeltaBase();

            AxisBase baseAxis = manager.GetBaseAxis();
            AxisValue valueAxis = manager.GetValueAxis(curve);

			//don't calc all values but only the visible ones..
			int iMin = (int)Math.Max(0, (baseAxis.CurrentScale.Min - MinBaseValue) / deltaFreq);
			// Lines sit on bin positions, so unlike bars no half-bin shift is applied. Both bounds
			// truncate.
			int iMax = (int)Math.Min(GetDataLength(curveData) - 1, (baseAxis.CurrentScale.Max - MinBaseValue) / deltaFreq);

            ColorRectSet colRectSet;

            // iMin > iMax when the view lies fully outside the data.
            if (iMin <= iMax)
            {
                //before, we do the computationally intensive steps on min int values, we calculate their min screen positions
                //using the FloatToInteger result beforehand is less accurate than rounding after summing, but is actually faster.
                //for bins less than about 2 pixels wide, the error is at most 2 pixels, which is neglectable. 
                //For larger pixels, the results are equally accurate.
                //(For bins in between,max rounding errors would occur for ~x.5 pixels. Only very few bins are in that case (< 0.5% for widths between 2 and 3 pixels.)
                int[] binMinPixels = CalcLinePixels(iMin, iMax, deltaFreq, baseAxis);
                
                //now we manually loop through, we cancel adding some entries if the xposition of the current entry is equal
                //do we need this double determination -> performance? 
                //You have to do something of those two steps:
                //because if you don't do step 1 before and add all bars that are in the visible area to the list
                //you filled up the list and // maybe ran out of memory, i think this corrupts the other automatic
                //memory management of .net ? 
                //or you test one y value per x value and suppress the others (like in step 1)
                //which is much better than creating a big list with all values and drawing them all
                //but interesting effect for air pressure was that it was much faster to suppress former values
                //i don't know why, something with the view order of the graphics in ms or # macro colum compiling
                //yes, don't know why, too
                List<PointBin> visibleLines = CalcVisibleLines(binMinPixels, iMin, iMax, GetData(curveData), deltaFreq, baseAxis, valueAxis);

                colRectSet = new ColorRectSet(visibleLines.Count / 4, manager.GetBaseAlign());

                if (visibleZoneDataSegmentsY.Count == 0 && visibleZonesX.Count == 0)
                {
                    // Each line is a zero-width rectangle, so it is drawn as a vertical stroke.
                    ApplyNoZones(visibleLines, colRectSet, valueAxis.Control.PixelMin);
                }
                else
                {
                    if (visibleZoneDataSegmentsY.Count > 0)
                        ApplyZonesY(visibleLines, colRectSet);
                    ApplyZonesX(visibleLines, colRectSet, valueAxis);
                }
            }
            else
            {
                colRectSet = new ColorRectSet(0, manager.GetBaseAlign());
            }
            //fill the list completly. generate sets of similar colors.
            colRectSet.FinishAdd(manager.GetPrinting(), manager.GetPrinting());

            return new GraphPixels(curveData, null, colRectSet);
        }
        /// <summary>
        /// Calculates the lines that have to be plotted.
        /// </summary>		
        /// <param name="binPixels">the minimun pixel values for each bin. The bin range is: [pi, p(i+1))</param>
        /// <param name="iMin">start index for iteration.</param>
        /// <param name="iMax">end index for iteration (iEnd = iMax + 1)</param>
        /// <param name="values">Array with values</param>
        /// <param name="deltaFreq">Distance of xaxis points</param>
        /// <param name="bAxis">the X axis (time axis)</param>
        /// <param name="vAxis">the Y axis (value axis)</param>
        /// <returns>the pixel coordinates of the lines that have to be drawn.</returns>
        private List<PointBin> CalcVisibleLines(int[] binPixels, int iMin, int iMax, double[] values, double deltaFreq, AxisBase bAxis, AxisValue vAxis)
		{
            // Despite the names, minVal holds the largest value among bins that share a pixel.
            ScaleDouble vAxisCurScale = vAxis.CurrentScale;

            // Capacity is capped at the pixel width, because one line is kept per distinct pixel.
            List<PointBin> lines = new List<PointBin>(Math.Min(bAxis.Control.PixelRange, binPixels.Length));

            if (binPixels.Length == 0)
                return lines;

            int binPx = binPixels[0];
			double minVal = values[iMin];
			double minValX = MinBaseValue + iMin * deltaFreq;

			int i = iMin + 1;
            int j = 1;
            while (i <= iMax)
            {
                double currx = binPixels[j];

                //if the value is in the same range as the current line, search for the maximum value
                if (binPx == currx)
                {
                    if (values[i] > minVal)
                    {
                        minVal = values[i];
                        minValX = MinBaseValue + i * deltaFreq;
                    }
                }
                else
                {
                    //add the found maximum to the lines
                    lines.Add(new PointBin(minValX, minVal, binPx, vAxisCurScale.TransformToPixel(minVal)));

                    //the new line range starts at the end of the last line range
                    binPx = binPixels[j];

                    //and initialize the new maximum with the current values 
                    minValX = MinBaseValue + i * deltaFreq;
                    minVal = values[i];
                }

                i++;
                j++;
			}

            //avoid NaN results if all values are NaN. (i.e. all pixels are NaN)
            if (double.IsNaN(minVal) == false)
            {
                //add the last found maximum to the lines
                lines.Add(new PointBin(minValX, minVal, binPx, vAxisCurScale.TransformToPixel(minVal)));
            }

            return lines;
        }
        /// <summary>
        /// This functions finds out for which pixel boundaries the values have to be computed.
        /// </summary>    	
		/// <param name="iMin">xMin Value for Curve</param>
		/// <param name="iMax">xMax Value for Curve</param>
		/// <param name="deltaFreq">DeltaF Value</param>
        /// <param name="bAxis">Time axis values</param>
        /// <returns>list with all pixel-ranges for which a data bin must be calculated</returns>
		private int[] CalcLinePixels(int iMin, int iMax, double deltaFreq, AxisBase bAxis)
		{
            double[] binX = new double[iMax - iMin + 1];

            //the minimum value in of the range represented by the bin.
            //MinBaseValue is the first time stamp in the dataset.
            //iMin is the smallest index to be drawn.
            double valueMin = MinBaseValue + iMin * deltaFreq;

            for(var i=0;i<binX.Length;i++)
            {
                binX[i] = valueMin;
                valueMin += deltaFreq;
            }

			return bAxis.CurrentScale.TransformToPixel(binX);
		}

        /// <summary>
        /// Build polylines from the visible lines. No zones are considered.
        /// </summary>
        private void ApplyNoZones(List<PointBin> visibleLines, ColorRectSet colRectSet, int vAxisMinPx)
        {
            Color mainColor = GetMainColor();
            foreach (var curLine in visibleLines)
            {
                // A vertical line at pxX from the value down to the axis minimum pixel.
                colRectSet.Add(curLine.pxX, curLine.pxY, curLine.pxX, vAxisMinPx, mainColor);
            }            
        }

        /// <summary>
        /// Build polylines from the visible lines and the yzones.
        /// </summary>
        private void ApplyZonesY(List<PointBin> visibleLines, ColorRectSet colRectSet)
        {
            foreach (var curLine in visibleLines)
            {
                //Get index in segment containing current bar.
                int iZoneData = -1;
                // Lines use the bin position x for the segment lookup.
                var segZone = GetZoneDataSegment(curLine.x);
                
                //Get yZone containing current bar
                for (int j = segZone.ZoneDataArray.Length - 1; j >= 0; j--)
                {
                    if (curLine.y >= segZone.ZoneDataArray[j].min)
                    {
                        iZoneData = j;
                        break;
                    }
                }

                if (iZoneData >= 0)
                {
                    // Same stacking as for bars, but at zero width.
                    colRectSet.Add(curLine.pxX, curLine.pxY, curLine.pxX, segZone.ZoneDataArray[iZoneData].pxMin, segZone.ZoneDataArray[iZoneData].color);

                    for (int k = iZoneData - 1; k >= 0; k--)
                    {
                        colRectSet.Add(curLine.pxX, segZone.ZoneDataArray[k].pxMax, curLine.pxX, segZone.ZoneDataArray[k].pxMin, segZone.ZoneDataArray[k].color);
                    }
                }
            }
        }
        /// <summary>
        /// Build rectangles from the visible bars and the xzones. This is more complicated than the 
        /// two other Apply*Zones, so it is described in more detail.
        /// </summary>
		private void ApplyZonesX(List<PointBin> visibleLines, ColorRectSet colRectSet, AxisValue vAxis)
        {
            // Same walk as in BarPainter.ApplyZonesX, but using x and pxX.
            Color mainColor = GetMainColor();
            int vAxisMinSrcPx = vAxis.Control.PixelMin;

			double ySegmentMin = 0.0;
			int vAxisPxSegmentMin = 0;
			int i = 0;
            int j = 0;
			ZoneDataSegment zoneDataSegment = null;
			
            // fill the X zones
            while (i < visibleLines.Count && j < visibleZonesX.Count)
            {
                //fill area before the X-Zone with main color (except for values larger than the last YZone)
                while (i < visibleLines.Count && visibleLines[i].x < visibleZonesX[j].min)
                {
                    if ((zoneDataSegment == null) || (visibleLines[i].x > zoneDataSegment.MaxXDimension))
                        zoneDataSegment = GetZoneDataSegment(visibleLines[i].x);
                    if (zoneDataSegment.ZoneDataArray.Length > 0)
                        ySegmentMin = zoneDataSegment.ZoneDataArray[0].min;
                    else
                        ySegmentMin = double.MaxValue;
                    vAxisPxSegmentMin = vAxis.CurrentScale.TransformToPixel(ySegmentMin);
                    var thisBin = visibleLines[i++];
                    colRectSet.Add(thisBin.pxX, ((thisBin.y > ySegmentMin) ?
                        vAxisPxSegmentMin : thisBin.pxY), thisBin.pxX, vAxisMinSrcPx, mainColor);
                }

                Color zoneColor = visibleZonesX[j].color;

                while (i < visibleLines.Count && visibleLines[i].x < visibleZonesX[j].max)
                {
					if ((zoneDataSegment == null) || (visibleLines[i].x > zoneDataSegment.MaxXDimension))
						zoneDataSegment = GetZoneDataSegment(visibleLines[i].x);
					if (zoneDataSegment.ZoneDataArray.Length > 0)
						ySegmentMin = zoneDataSegment.ZoneDataArray[0].min;
					else
						ySegmentMin = double.MaxValue;
					vAxisPxSegmentMin = vAxis.CurrentScale.TransformToPixel(ySegmentMin);
					var thisBin = visibleLines[i++];
                    colRectSet.Add(thisBin.pxX, ((thisBin.y > ySegmentMin) ?
                        vAxisPxSegmentMin : thisBin.pxY), thisBin.pxX, vAxisMinSrcPx, zoneColor);
                }

                j++;
            }
			
            //fill area outside X-Zones with main color (now only for values larger than the last YZone)
            while (i < visibleLines.Count)
            {
				if ((zoneDataSegment == null) || (visibleLines[i].x > zoneDataSegment.MaxXDimension))
					zoneDataSegment = GetZoneDataSegment(visibleLines[i].x);
				if (zoneDataSegment.ZoneDataArray.Length > 0)
					ySegmentMin = zoneDataSegment.ZoneDataArray[0].min;
				else
					ySegmentMin = double.MaxValue;
				vAxisPxSegmentMin = vAxis.CurrentScale.TransformToPixel(ySegmentMin);
                var thisBin = visibleLines[i++]; 
                colRectSet.Add(thisBin.pxX, ((thisBin.y > ySegmentMin) ?
                    vAxisPxSegmentMin : thisBin.pxY), thisBin.pxX, vAxisMinSrcPx, mainColor);
            }
        }
        #endregion

		#region Paint
		private void PaintPlus(Graphics gfx, ColorRectSet colRectSet, bool bThicker, bool bXORColor, bool suppressBrush, int originalzIndex)
		{
			for (int i=0; i < colRectSet.Count; i++)
			{
				Color c = colRectSet.GetColor(i);
				c = DoFading(c, originalzIndex);
				if (bXORColor)
					c = Color.FromArgb(255, c.R ^ 255, c.G ^ 255, c.B ^ 255);
				Rectangle[] rects = colRectSet.GetRectangles(i);
				// bThicker and suppressBrush have no effect here. Lines always use the normal pen
				// and get no fill.
				Pen pen=manager.ResourceManager.ManagedPen(c);
				gfx.DrawRectangles(pen, rects);
			}
		}

		private unsafe void PaintGdi(IntPtr hdc, ColorRectSet colRectSet, bool bThicker, bool bXORColor, bool suppressBrush, int originalzIndex)
		{
			if (colRectSet.Count > 0)
			{
				IntPtr nullBrushHandle = Gdi32.GetStockObject(5);

				Color c = colRectSet.GetColor(0);
				c = DoFading(c, originalzIndex);
				if (bXORColor)
					c = Color.FromArgb(255, c.R ^ 255, c.G ^ 255, c.B ^ 255);

				RECT[] rects = colRectSet.GetRects(0);
				IntPtr penHandle;
				if (!bThicker)
					penHandle = Gdi32.SelectObject(hdc, manager.ResourceManager.NativePen(c));
				else
					penHandle = Gdi32.SelectObject(hdc, manager.ResourceManager.NativeThickPen(c));

				// Lines are never filled, so the null brush stays selected for every group.
				IntPtr brushHandle = Gdi32.SelectObject(hdc, nullBrushHandle);
				if (rects.Length > 0)
					fixed (RECT* p = &rects[0])
					{
						FastGDI.Rectangles(hdc, (IntPtr)p, rects.Length);
					}

				for (int i=1; i < colRectSet.Count; i++)
				{
					c = colRectSet.GetColor(i);
					// Unlike BarPainter, later groups are faded but not XOR-inverted.
					c = DoFading(c, originalzIndex);
					rects = colRectSet.GetRects(i);
					Gdi32.SelectObject(hdc, manager.ResourceManager.NativePen(c));
					if (rects.Length > 0)
						fixed (RECT* p = &rects[0])
						{
							FastGDI.Rectangles(hdc, (IntPtr)p, rects.Length);
						} 
				}

				Gdi32.SelectObject(hdc, brushHandle);
				Gdi32.SelectObject(hdc, penHandle);
				Gdi32.DeleteObject(nullBrushHandle);
			}
		}

		public override void Paint(Graphics gfx, int zIndex, bool bThicker, bool bXORColor, bool suppressBrush)
		{
			int originalzIndex = zIndex;
			int planecount = manager.GetFullPlaneCount();
			zIndex = zIndex + sortedPixels.Count - planecount;
			if ((!curve.IsHidden()) && zIndex >= 0 && zIndex < sortedPixels.Count)
			{
				ColorRectSet colRectSet = sortedPixels[zIndex].RectSet;

				// Lines are drawn with GDI+ only when printing.
				if (manager.GetPrinting())
					PaintPlus(gfx, colRectSet, bThicker, bXORColor, suppressBrush, originalzIndex);
			}
		}

		public override void Paint(IntPtr hdc, int zIndex, bool bThicker, bool bXORColor, bool suppressBrush)
		{
			int originalzIndex = zIndex;
			zIndex = zIndex + sortedPixels.Count - manager.GetFullPlaneCount();
			if ((!curve.IsHidden()) && zIndex >= 0 && zIndex < sortedPixels.Count)
			{
				ColorRectSet colRectSet = sortedPixels[zIndex].RectSet;

				// On screen, lines are drawn only through GDI.
				if (!manager.GetPrinting())
					PaintGdi(hdc, colRectSet, bThicker, bXORColor, suppressBrush, originalzIndex);
			}
		}
		#endregion
	}
}
