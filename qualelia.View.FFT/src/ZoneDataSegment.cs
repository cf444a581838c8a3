/*
 * Holds resolved zone borders for drawing. ZoneData is one zone's color and value range together
 * with pixel positions, and ZoneDataSegment groups the zones that apply over one X range.
 * GetSortedZoneDataSegments either wraps a zone array in one segment covering all X, or sorts
 * existing segments by MinXDimension and pads them out to the full double range.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace qualelia.View.FFT
{
    public struct ZoneData : IComparable<ZoneData>
    {
        public Color color;
        public double min;
        public double max;
        public bool Inspectra;
        public int pxMin;
        public int pxMax;
        /// <summary>
        /// Pixel positions start at 0 and are not derived here.
        /// </summary>
        public ZoneData(Color color, double min, double maximum, bool inSpectra = false)
        {
            this.min = min;
            this.max = maximum;
            this.color = color;
            this.Inspectra = inSpectra;
            pxMin = pxMax = 0;
        }

        //Sorting occurs on min
        public int CompareTo(ZoneData other)
        {
            return this.min.CompareTo(other.min);
        }

        public int CompareTo(object obj)
        {
            if (obj is ZoneData)
            {
                ZoneData zD = (ZoneData)obj;
                return CompareTo(zD);
            }
            // Any other object, null included, compares as smaller, so this zone sorts after it.
            return 1;
        }
    }
    public class ZoneDataSegment : IComparable<ZoneDataSegment>
    {
        //must be sorted on color!!!
        public ZoneData[] ZoneDataArray;
        public double MinXDimension;
        public double MaxXDimension;

        //For MERGING purpose:
        public int Index; //This is the index of the curvedata objects in the fftresult, 
                            //Required to determine drawing order when zones intersect
        public static void GetSortedZoneDataSegments(List<ZoneDataSegment> list)
        {
            // An empty list is left empty, with no padding segments added.
            if (list.Count == 0)
            {
                return;
            }
            list.Sort();
            // Adds empty segments at either end so the list covers double.MinValue to
            // double.MaxValue. Example: [10,20] and [30,40] become [MinValue,10], [10,20],
            // [30,40], [40,MaxValue]; the gap between 20 and 30 is not filled.
            if (list[0].MinXDimension != double.MinValue)
            {
                ZoneDataSegment zds = new ZoneDataSegment();
                zds.MinXDimension = double.MinValue;
                zds.MaxXDimension = list[0].MinXDimension;
                zds.ZoneDataArray = new ZoneData[] { };
                list.Insert(0, zds);
            }
            if (list[list.Count - 1].MaxXDimension != double.MaxValue)
            {
                ZoneDataSegment zds = new ZoneDataSegment();
                zds.MinXDimension = list[list.Count - 1].MaxXDimension;
                zds.MaxXDimension = double.MaxValue;
                zds.ZoneDataArray = new ZoneData[] { };
                list.Add(zds);
            }
            // Sorts again after the additions, so the list stays ordered by MinXDimension.
            list.Sort();
        }
        public static List<ZoneDataSegment> GetSortedZoneDataSegments(ZoneData[] zonesY)
        {
            List<ZoneDataSegment> retval = new List<ZoneDataSegment>();
            ZoneDataSegment zds = new ZoneDataSegment();
            zds.MinXDimension = double.MinValue;
            zds.MaxXDimension = double.MaxValue;
            // The array is copied element by element, and ZoneData is a struct, so each entry is a
            // copy and later changes to zonesY don't reach the segment.
            zds.ZoneDataArray = new ZoneData[zonesY.Length];
            for (int j = 0; j < zonesY.Length; j++)
            {
                zds.ZoneDataArray[j] = zonesY[j];
            }
            retval.Add(zds);
            return retval;
        }

        public int CompareTo(object obj)
        {
            ZoneDataSegment zds = obj as ZoneDataSegment;
            if (zds != null)
            {
                return CompareTo(zds);
            }
            return 1;
        }
        public int CompareTo(ZoneDataSegment other)
        {
            // Segments are ordered by start only, so two segments with the same start compare
            // equal.
            return this.MinXDimension.CompareTo(other.MinXDimension);
        }
    }
}
