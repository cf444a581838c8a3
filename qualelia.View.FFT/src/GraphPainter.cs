using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

using System.Drawing.Drawing2D;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Base class for normal Graph Painters ( Line / Bar).
    /// Calculates the correct pixels and ColorPolySets / ColorRectSets
    /// </summary>
    public abstract class GraphPainter : Painter
    {
        #region Members
        /// <summary>
        /// holds the sorted pixels.
        /// </summary>
        protected List<GraphPixels> sortedPixels;
        /// <summary>
        /// Starting value for the baseaxis.
        /// </summary>
        protected double MinBaseValue;

        /// <summary>
        /// List with all xzones difined in ICurveData.
        /// It is filled and sorted when CalcPixels is called.
        /// </summary>
        protected List<ZoneData> visibleZonesX;

        /// <summary>
        /// List with all yzones difined in ICurveData.
        /// It is filled and sorted when CalcPixels is called.
        /// </summary>
        protected List<ZoneDataSegment> visibleZoneDataSegmentsY;

        #endregion

        #region Methods

        /// <summary>
        /// Calculates the pixels. (A simple and slow draw pixels algorithm)
        /// </summary>
        /// <param name="curveData">The Interface for Curve data</param>
        /// <param name="showInspectraXZones">Show inspectra axis markers as xzones</param>
        protected abstract GraphPixels CreatePixels(ICurveData curveData, bool showInspectraXZones);

        /// <summary>
        /// Method to paint the curve with GDI+ on a graphics object.
        /// This is used for print view.
        /// </summary>
        /// <param name="gfx">Printing graphics</param>
        /// <param name="zIndex">Z-Index of curve</param>
        /// <param name="bThicker">draw thicker curve around current curve?</param>
        /// <param name="bXORColor">are colors xored in window in bool mode?</param>
        public abstract void Paint(Graphics gfx, int zIndex, bool bThicker, bool bXORColor, bool suppressBrush);

        /// <summary>
        /// Method to paint the curve with GDI on window.
        /// This is used for normal FFTView windows.
        /// </summary>
        /// <param name="hdc">GDi Handle to the device context</param>
        /// <param name="zIndex">Z-Index of curve</param>
        /// <param name="bThicker">draw thicker curve around current curve?</param>
        /// <param name="bXORColor">are colors xored in window in bool mode?</param>
        public abstract void Paint(IntPtr hdc, int zIndex, bool bThicker, bool bXORColor, bool suppressBrush);

        #endregion
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="manager">the internally used interface to View</param>
        /// <param name="curve">The ICurve interface</param>
        protected GraphPainter(IGraphManager manager, ICurve curve)
            : base(manager, curve)
        {
            // Created once here and only cleared or refilled later, so subclasses can read these
            // lists without null checks.
            visibleZonesX = new List<ZoneData>();
            visibleZoneDataSegmentsY = new List<ZoneDataSegment>();
            sortedPixels = new List<GraphPixels>();
        }

        /// <summary>
        /// Always rebuilds every entry. Entries come in the order of the set, and the Paint
        /// overloads index into that order by z-index.
        /// </summary>
        public override void Replace(IEnumerable<ICurveData> set, bool showInspectraXZones)
        {
			// Clear only empties sortedPixels. The zone lists are reset per curve inside
			// UpdateZoneLists.
			Clear();
            //create pixels && add to sortedPixels

			foreach (ICurveData cd in set)
			{
				GraphPixels graphPixels = CreatePixels(cd, showInspectraXZones);
				sortedPixels.Add(graphPixels);
			}
        }

        /// <summary>
        /// Replaces the pixels, reusing the already calculated pixels of curve data that is still contained in the set.
        /// </summary>
        public override void ReplaceWithReuse(IEnumerable<ICurveData> set, bool showInspectraXZones)
        {
            // Keyed by the ICurveData reference. Entries whose curve data is not in the new set
            // are dropped and never painted again.
            Dictionary<ICurveData, GraphPixels> oldPixels = new Dictionary<ICurveData, GraphPixels>();
            foreach (GraphPixels graphPixels in sortedPixels)
            {
                // If two entries share the same curve data, the later one wins. Each copy in the
                // new set then gets that same GraphPixels.
                oldPixels[graphPixels.CurveData] = graphPixels;
            }

            // Must come after the dictionary is built, because the old entries are still needed
            // for lookup.
            sortedPixels.Clear();

            foreach (ICurveData cd in set)
            {
                GraphPixels graphPixels;
                // Reused pixels keep the axis scale they were computed with, so this path only
                // fits when the axes have not changed since.
                if (!oldPixels.TryGetValue(cd, out graphPixels))
                    graphPixels = CreatePixels(cd, showInspectraXZones);
                sortedPixels.Add(graphPixels);
            }
        }
        
        /// <summary>
        /// Clears all pixels and zones.
        /// </summary>
		public override void Clear()
		{
            sortedPixels.Clear();
		}
       
        /// <summary>
        /// Executed with the correct data from ICurveData.
        /// Calls several methods in this class.
        /// </summary>
        /// <param name="curveData">The Interface for Curve data</param>
        /// <param name="showInspectraXZones">Show inspectra axis markers as xzones</param>
        protected void UpdateZoneLists(ICurveData curveData, bool showInspectraXZones)
        {
			// Bin i lies at MinBaseValue + i * delta. Every index and pixel calculation in the
			// subclasses depends on this being set first.
			MinBaseValue = curveData.GetFirstBaseValue();
            visibleZonesX.Clear();
            visibleZoneDataSegmentsY.Clear();

            AxisValue valueAxis = manager.GetValueAxis(curve);
			AxisBase baseAxis = manager.GetBaseAxis();

			// This replaces the list instance that was cleared above. The later loops work on
			// whatever list the curve data returns.
			visibleZoneDataSegmentsY = curveData.GetZoneSegments(manager.ColorManager, valueAxis.ScaleForPaintingColorsInWaterfall);

            if (visibleZoneDataSegmentsY.Count > 0)
            {
                for (int i = 0; i < visibleZoneDataSegmentsY.Count; i++)
                {
                    // The index is each segment's position in the returned order.
                    // GetZoneDataSegment assumes that order rises by MaxXDimension.
                    visibleZoneDataSegmentsY[i].Index = i;
                }
            }
			
            foreach (var zoneDataSegment in visibleZoneDataSegmentsY)
			{
				if (zoneDataSegment.ZoneDataArray != null)
				{
					for (int i=0; i < zoneDataSegment.ZoneDataArray.Length; i++)
					{
						// Pixel bounds are stored in the zone entries themselves. They follow the
						// current value scale, so each CreatePixels call must recompute them.
						zoneDataSegment.ZoneDataArray[i].pxMax = valueAxis.CurrentScale.TransformToPixel(zoneDataSegment.ZoneDataArray[i].max);
						zoneDataSegment.ZoneDataArray[i].pxMin = valueAxis.CurrentScale.TransformToPixel(zoneDataSegment.ZoneDataArray[i].min);
					}
				}
			}

            foreach (ZoneData xZoneData in curveData.GetZonesX(showInspectraXZones))
            {
                ZoneData xZoneDataNew = xZoneData;

                // Keeps only zones that overlap the visible base range. A zone that merely touches
                // an edge, with max equal to the scale min, is dropped.
                if ((xZoneDataNew.min < baseAxis.CurrentScale.Max)
                    && (xZoneDataNew.max > baseAxis.CurrentScale.Min))
                {
                    //correct Data
                    xZoneDataNew.pxMin = baseAxis.CurrentScale.TransformToPixel(xZoneDataNew.min);
                    xZoneDataNew.pxMax = baseAxis.CurrentScale.TransformToPixel(xZoneDataNew.max);
                    //add
                    visibleZonesX.Add(xZoneDataNew);
                }
            }
            // Sorted by min so the two-pointer walk in ApplyZonesX can step through bins and zones
            // together in one pass.
            visibleZonesX.Sort(CompareXZonesForPainter);

            // ApplyZonesX needs a segment for every bin. This catch-all segment covers every x and
            // has no y zones, so each bin uses its own value.
            if ((visibleZonesX.Count > 0) && (visibleZoneDataSegmentsY.Count == 0))
			{
				ZoneDataSegment zdata = new ZoneDataSegment();
				zdata.MinXDimension = double.MinValue;
				zdata.MaxXDimension = double.MaxValue;
				zdata.ZoneDataArray = new ZoneData[0];
				visibleZoneDataSegmentsY.Add(zdata);
			}
        }

        /// <summary>
        /// Orders by min only. Zones with equal min have no defined order, because List.Sort is not
        /// stable.
        /// </summary>
        private int CompareXZonesForPainter(ZoneData xZoneData1, ZoneData xZoneData2)
        {
            if (xZoneData1.min < xZoneData2.min)
                return -1;
            if (xZoneData1.min > xZoneData2.min)
                return 1;
            return 0;
        }
        
        /// <summary>
        /// Get ZoneDataSegment for a point.
        /// </summary>
        /// <param name="center">location of point</param>
        /// <returns>ZoneDataSegment.</returns>
        protected ZoneDataSegment GetZoneDataSegment(double center)
		{
			//bisection search
			//bad cases..
            if (visibleZoneDataSegmentsY == null || visibleZoneDataSegmentsY.Count == 0)
				return null;
            // Finds the first segment whose MaxXDimension is >= center. If center is beyond all
            // segments, the last segment is returned rather than null.
            int lower = 0;
            int upper = visibleZoneDataSegmentsY.Count - 1;
            // Caps the loop at 100 halvings. That is far more than a real segment count needs.
            int iter = 100;//safety

            while (lower != upper && iter > 0)
			{
				iter--;

                int mid = (lower + upper) / 2;

                if (visibleZoneDataSegmentsY[mid].MaxXDimension < center)
                    lower = mid + 1;
				else
					upper = mid;
			}
            
            return visibleZoneDataSegmentsY[lower];
        }

        /// <summary>
        /// Returns the color of this curve.
        /// </summary>
        /// <returns>Color</returns>
        protected Color GetMainColor()
        {
            // The colour index must lie inside colorPool, or this throws.
            return manager.GetResourceSettings().colorPool[curve.GetColorIndex()];
        }

        /// <summary>
        /// Checks if a color should be faded (by method DoFading with the class ColorFading)
        /// </summary>
        /// <param name="c">Color of curve</param>
        /// <param name="originalzIndex">z-index of curve</param>
        /// <returns>Original color or faded one</returns>
        protected Color DoFading(Color c, int originalzIndex)
        {
            if (manager.ColorManager.Settings.FadeOutColorsForPlanesInTheBack)
            {
                // A fraction of 1.0 gives no lightening. Otherwise the lighten amount is 1 -
                // fraction/2, for example 0.5 becomes 0.75.
                double fraction = manager.GetPlaneOffsetFraction(originalzIndex);
                double change;
                if (fraction == 1.0)
                    change = 0;
                else
                    change = 1.0 - (fraction / 2.0);
                return ColorFading.Lighten(c, (float)change);
            }
            else
                return c;
        }        
        #endregion
    }

    /// <summary>
    /// This class is used to store the factors for painting. When the axis has changed then CalcPixels
    /// is called with updates this Set. This class is internaly only used by Painter classes.
    /// </summary>
    public class GraphPixels
    {
        #region Members
        /// <summary>
        /// CurveData, the data of the corresponding curve the class was created with.
        /// </summary>
        public ICurveData CurveData;
		/// <summary>
		/// Pixels for the line curve.
		/// </summary>
		public ColorPolySet PolySet;
		/// <summary>
		/// Pixels for the bar curve.
		/// </summary>
		public ColorRectSet RectSet;


        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new <c>PixelSet</c> with the specified CurveData and specified ColorPolySet and ColorRectSet.
        /// </summary>
        /// <param name="cd">curve data</param>
        /// <param name="polySet">Color PolySet for rendering</param>
        /// <param name="rectSet">Color RectSet for rendering</param>
        public GraphPixels(ICurveData cd, ColorPolySet polySet, ColorRectSet rectSet)
		{
            // PolySet or rectSet may be null. The painters here pass null for PolySet and use only
            // RectSet.
            this.CurveData = cd;
			PolySet=polySet;
			RectSet=rectSet;			
		}

		/// <summary>
		/// Creates a new <c>PixelSet</c> with the specified CurveData
		/// </summary>
		/// <param name="cd">curve data</param>
		public GraphPixels(ICurveData cd)
		{
			this.CurveData = cd;
            // An empty set that is already finished, so painting code can iterate it without
            // special cases.
            PolySet = new ColorPolySet(0, Orientation.Horizontal);
            PolySet.FinishAdd(false);
            RectSet = new ColorRectSet(0, Orientation.Horizontal);
            RectSet.FinishAdd(false, false);
		}
        #endregion
    }
}
