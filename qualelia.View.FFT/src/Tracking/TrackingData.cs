/*
 * Keeps a frequency track across the z planes of the synchronization curve. AddTrackingPoint pins
 * a point, snapped to a nearby spectral peak, and the planes between pinned points are filled by
 * following peaks outward from their neighbours. FixedPoints holds only pinned points, while
 * AllPoints holds pinned and filled points; both stay sorted by ZIndex so BinarySearch works on
 * them. GetFreq reads the track back with interpolation, and the two marker methods turn it into
 * maps keyed by time. Each change fires the view's fundamental tracking marker event.
 */
using System;
using System.Collections.Generic;

namespace qualelia.View.FFT.Tracking
{
    /// <summary>
    /// Ordering compares ZIndex only, so a probe point with any frequency finds the point on its
    /// plane in BinarySearch.
    /// </summary>
    internal class TrackingPoint : IComparable<TrackingPoint>
    {
        public int ZIndex;
        public double Freq;

        public TrackingPoint(int z, double freq)
        {
            ZIndex = z;
            Freq = freq;
        }
        public int CompareTo(TrackingPoint other)
        {
            return ZIndex.CompareTo(other.ZIndex);
        }
    }

    public class TrackingData
    {
        /// <summary>
        /// Pinned points sorted by ZIndex, at most one per plane.
        /// </summary>
        private readonly List<TrackingPoint> FixedPoints = new List<TrackingPoint>();
        /// <summary>
        /// Pinned and filled points sorted by ZIndex. Every pinned instance is also stored here, so
        /// AddTrackingPoint can find a pinned point through this list.
        /// </summary>
        private readonly List<TrackingPoint> AllPoints = new List<TrackingPoint>();
        public TrackingData()
        {
        }

        public bool IsFixedPoint(int zIndex)
        {
            return FixedPoints.BinarySearch(new TrackingPoint(zIndex, 0.0)) >= 0;
        }

        public bool AnyPoints => AllPoints.Count > 0;

        /// <summary>
        /// Refills every gap: before the first pinned point, between each neighbouring pair, and
        /// after the last. This is needed because the peak search window depends on TrackingWidth.
        /// With no pinned points nothing is recomputed, but the event still fires.
        /// </summary>
        public void OnTrackingWidthUpdated(Manager m)
        {
            if (FixedPoints.Count > 0)
            {
                RecalculateIntermediatePoints(m, null, FixedPoints[0]);
                for( int i = 0; i < FixedPoints.Count - 1; ++i)
                {
                    RecalculateIntermediatePoints(m, FixedPoints[i], FixedPoints[i + 1]);
                }

                RecalculateIntermediatePoints(m, FixedPoints[FixedPoints.Count - 1], null);
            }
            m.View.FireFundamentalTrackingMarkerChanged();
        }

        public void AddTrackingPoint(Manager m, double x, int zIndex)
        {
            x = ApplyPeakMagnet(m, x, zIndex);
            // Any point already on this plane, pinned or filled, is replaced. Remove on
            // FixedPoints does nothing when the old point was only a filled one.
            TrackingPoint prevPt = AllPoints.Find(a => a.ZIndex == zIndex);
            if (prevPt != null)
            {
                AllPoints.Remove(prevPt);
                FixedPoints.Remove(prevPt);
            }
            TrackingPoint tp = new TrackingPoint(zIndex, x);
            FixedPoints.Add(tp);
            FixedPoints.Sort();
            AllPoints.Add(tp);
            AllPoints.Sort();

            // Only the gaps touching the new point are refilled. Below, the gap reaches the
            // previous pinned point, or plane 0 when the new point is first and above 0. Above, it
            // reaches the next pinned point, or the last plane when the new point is last and
            // below PlaneCountSetting - 1.
            int i = FixedPoints.IndexOf(tp);
            if( i > 0 )
                RecalculateIntermediatePoints(m, FixedPoints[i -1], FixedPoints[i]);
            else if( i == 0 && tp.ZIndex > 0)
            {
                RecalculateIntermediatePoints(m, null, FixedPoints[i]);
            }
            if (i + 1 < FixedPoints.Count)
                RecalculateIntermediatePoints(m, FixedPoints[i], FixedPoints[i + 1]);
            else if( i == FixedPoints.Count - 1 && tp.ZIndex < m.LayoutManager.PlaneCountSetting - 1)
            {
                RecalculateIntermediatePoints(m, FixedPoints[i], null);
            }
            m.View.FireFundamentalTrackingMarkerChanged();
        }

        /// <summary>
        /// Fills the planes strictly between two bounds, where a null bound means index -1 or
        /// PlaneCountSetting. The two fronts move toward each other one plane per step. Each side
        /// proposes the peak next to its front, and the side whose frequency moves less wins; ties
        /// go to the lower side, and a missing side always loses. Example: bounds at planes 2 and 6
        /// give n = 3, so planes 3, 4 and 5 are filled.
        /// </summary>
        private void RecalculateIntermediatePoints( Manager m, TrackingPoint fixedPointLower, TrackingPoint fixedPointUpper)
        {
            if( fixedPointLower == null && fixedPointUpper == null)
            {
                return;
            }
            int zIndexLower = fixedPointLower != null ? fixedPointLower.ZIndex : -1;
            int zIndexUpper = fixedPointUpper != null ? fixedPointUpper.ZIndex : m.LayoutManager.PlaneCountSetting;

            int n = zIndexUpper - zIndexLower - 1;
            if (n <= 0)
                return;

            // Pinned points never lie strictly inside the gap, so only old filled points are
            // dropped here.
            AllPoints.RemoveAll(x => x.ZIndex > zIndexLower && x.ZIndex < zIndexUpper);

            TrackingPoint prevPt = fixedPointLower;
            TrackingPoint nextPt = fixedPointUpper;

            for (int i = 0; i < n; ++i)
            {
                double prevFreq = Double.NaN;
                double prevDiff = Double.NaN;
                if (prevPt != null)
                {
                    prevFreq = SearchPeak(m, prevPt.Freq, prevPt.ZIndex + 1);
                    prevDiff = Math.Abs( prevFreq - prevPt.Freq );
                }
                
                double nextFreq = Double.NaN;
                double nextDiff = Double.NaN;
                if (nextPt != null)
                {
                    nextFreq = SearchPeak(m, nextPt.Freq, nextPt.ZIndex - 1);
                    nextDiff = Math.Abs( nextFreq - nextPt.Freq );
                }
                
                if( nextPt == null || ( ( prevPt != null ) && ( prevDiff <= nextDiff ) ) )
                {
                    prevPt = new TrackingPoint(prevPt.ZIndex + 1, prevFreq);
                    AllPoints.Add(prevPt);
                }
                else
                {
                    nextPt = new TrackingPoint(nextPt.ZIndex - 1, nextFreq);
                    AllPoints.Add(nextPt);
                }
            }
            // Points were appended in growth order, so the list is re-sorted for the binary
            // searches.
            AllPoints.Sort();
        }

        /// <summary>
        /// Maps x to bin round((x - MinBase) / deltaBase) and returns the frequency of the largest
        /// value within TrackingWidth / 2 bins on either side, clipped to the data. Example:
        /// MinBase 0, deltaBase 2 and x 100.6 give bin 50, and TrackingWidth 5 scans bins 48 to 52.
        /// Only strictly larger values replace the start bin. x is returned unchanged when there is
        /// no data or the bin is out of range.
        /// </summary>
        private static double SearchPeak( Manager m, double x, int zIndex)
        {
            var curve = m.AcManager.GetSynchronizationCurve();
            var curveData = curve?.GetCurveData(zIndex);
            if( curveData == null )
            {
                return x;
            }

            double deltaBase = curve.GetDeltaBase();
            double minBase = curve.MinBase;
            var data = curveData.GetData( m.BandSpectrum,
                 curve.BandCurveFunction,
                 curve.BandFunctionDifferenceConfig,
                 curve.EventMode,
                 curve.TeachReferenceForLimits);
            if (data == null || data.Length == 0)
                return x;
            int xI = (int) Math.Round((x - minBase) / deltaBase);
            if (xI < 0 || xI >= data.Length)
                return x;

            double maxValue = data[xI];
            int maxIndex = xI;
            for (int i = xI - m.MarkerManager.TrackingWidth/2; i <= xI + m.MarkerManager.TrackingWidth/2; ++i)
            {
                if (i < 0)
                    continue;

                if (i >= data.Length)
                    break;

                var v = data[i];
                if (v > maxValue)
                {
                    maxValue = v;
                    maxIndex = i;
                }
            }
            return minBase + maxIndex * deltaBase;

        }

        /// <summary>
        /// Climbs from the nearest bin, up and down, while values strictly rise. The start bin wins
        /// if neither climb rose; otherwise the higher summit wins, upward on a tie. A side is
        /// chosen only after its climb rose, so the -1 placeholders are never returned.
        /// </summary>
        private static double ApplyPeakMagnet(Manager m, double x, int zIndex)
        {
            Curve curve = m.AcManager.GetSynchronizationCurve();
            CurveData curveData = curve?.GetCurveData(zIndex);
            if (curveData == null)
            {
                return x;
            }

            double deltaBase = curve.GetDeltaBase();
            double minBase = curve.MinBase;

            double[] data = curveData.GetData(m.BandSpectrum,
                 curve.BandCurveFunction,
                 curve.BandFunctionDifferenceConfig,
                 curve.EventMode,
                 curve.TeachReferenceForLimits);
            if (data == null || data.Length == 0)
                return x;
            int xI = (int)Math.Round((x - minBase) / deltaBase);
            if (xI < 0 || xI >= data.Length)
                return x;

            double xFreq = minBase + xI * deltaBase;
            double xValue = data[xI];

            int upsI = xI + 1;
            double upsFreq = -1;
            double upsValue = xValue;
            for(;upsI < data.Length && data[upsI] > upsValue; upsI++)
            {
                upsValue = data[upsI];
                upsFreq = minBase + upsI * deltaBase;
            }

            int downsI = xI - 1;
            double downsFreq = -1;
            double downsValue = xValue;
            for (; downsI >= 0 && data[downsI] > downsValue; downsI--)
            {
                downsValue = data[downsI];
                downsFreq = minBase + downsI * deltaBase;
            }

            if (xValue >= upsValue && xValue >= downsValue)
                return xFreq;
            if (upsValue > xValue && upsValue >= downsValue)
                return upsFreq;
            return downsFreq;

        }

        /// <summary>
        /// Returns NaN when there are no points, the stored frequency on a known plane, and the end
        /// value beyond either end. Otherwise it blends the two neighbours linearly. Example:
        /// points (2, 100) and (6, 140) give z 3 a ratio of 0.25, so the result is 110.
        /// </summary>
        public double GetFreq(int zIndex)
        {
            if (AllPoints.Count == 0)
                return Double.NaN;

            int i = AllPoints.BinarySearch(new TrackingPoint(zIndex, 0.0));
            if(i >= 0)
            {
                return AllPoints[i].Freq;
            }

            i = ~i;
            if (i == AllPoints.Count)
                return AllPoints[AllPoints.Count - 1].Freq; // last one

            if (i == 0)
                return AllPoints[0].Freq; // first one

            TrackingPoint lower = AllPoints[i - 1];
            TrackingPoint upper = AllPoints[i];

            int zDiff = lower.ZIndex;
            int totalDiff = upper.ZIndex - zDiff;
            double zRatio = (double)(zIndex - zDiff) / totalDiff;
            return upper.Freq * zRatio + lower.Freq * (1.0 - zRatio);
        }

        /// <summary>
        /// For each track point, takes the curve's visible value at the point's frequency, scaled
        /// by the marker factor when that marker is active. The result is keyed by the end time of
        /// the plane's curve data. Planes without data are skipped, and a later point overwrites an
        /// earlier one with the same end time.
        /// </summary>
        public Dictionary<long, double> GetFundamentalTrackingMarkerYValues(Manager m)
        {
            var result = new Dictionary<long, double>();
            var curve = m.AcManager.GetSynchronizationCurve();
            if (curve == null)
                return result;

            double factor = 1.0;
            if(m.MarkerManager.TrackingFundamentalMarkerDefinition.Active)
            {
                factor = m.MarkerManager.TrackingFundamentalMarkerDefinition.Factor;
            }
            for (int i = 0; i < AllPoints.Count; ++i)
            {
                int z = AllPoints[i].ZIndex;
                double x = AllPoints[i].Freq * factor;
                double y = curve.VisibleValueAt(x, z, ScaleType.Linear);
                var cdata = curve.GetCurveData(z);
                if (cdata != null)
                {
                    result[cdata.TimeRange.End] = y;
                }
            }
            return result;
        }

        /// <summary>
        /// Same walk as the Y method, but stores the scaled frequency itself.
        /// </summary>
        public Dictionary<long, double> GetFundamentalTrackingMarkerXValues(Manager m)
        {
            var result = new Dictionary<long, double>();
            var curve = m.AcManager.GetSynchronizationCurve();
            if (curve == null)
                return result;

            double factor = 1.0;
            if (m.MarkerManager.TrackingFundamentalMarkerDefinition.Active)
            {
                factor = m.MarkerManager.TrackingFundamentalMarkerDefinition.Factor;
            }
            for (int i = 0; i < AllPoints.Count; ++i)
            {
                int z = AllPoints[i].ZIndex;
                double x = AllPoints[i].Freq * factor;
                var cdata = curve.GetCurveData(z);
                if (cdata != null)
                {
                    result[cdata.TimeRange.End] = x;
                }
            }
            return result;
        }
    }
}
