/*
 * Orders CurveData entries for sorting according to the LayoutSettings given at construction,
 * whose flags are read on every comparison.
 */
using System;
using System.Collections.Generic;

namespace qualelia.View.FFT
{
    /// <summary>
    /// This is the custom comparer that is used during the sorting of a CurveData list.
    /// It compares first on type of sorting (Alpha, based on a signal, ...)
    /// and after that, it uses a hierarchical comparison order of the properties.    
    /// </summary>
    class CurveDataComparer : IComparer<CurveData>
    {
        #region Members

        readonly LayoutSettings layoutSettings;

        #endregion
        #region Constructor
        
        public CurveDataComparer (LayoutSettings ls)
        {
            this.layoutSettings = ls;
        }

        #endregion        

        #region Implemented interface members

        public int Compare (CurveData x, CurveData y)
        {
            // In signal mode, a larger averaged value of the chosen signal sorts later when
            // HighestPlaneInFront is set and earlier otherwise; for averages 3 and 5 with the flag
            // set, Compare returns a negative value. Ties fall back to begin time, then end time,
            // both ascending regardless of the flags.
            if (layoutSettings.SortingBasedOnSignal)
            {
                double xValue = x.GetAveragedValue (layoutSettings.SortingSignalId);
                double yValue = y.GetAveragedValue (layoutSettings.SortingSignalId);

                if (xValue != yValue)
                {
                    if (layoutSettings.HighestPlaneInFront)
                        return xValue.CompareTo (yValue);
                    else
                        return yValue.CompareTo (xValue);
                }
                else
                {
                    if (x.TimeRange.Begin != y.TimeRange.Begin)
                        return x.TimeRange.Begin.CompareTo (y.TimeRange.Begin);
                    else
                        return x.TimeRange.End.CompareTo (y.TimeRange.End);
                }
            }
            else
            {
                // In time mode, entries sort ascending by begin and then by end;
                // OldestPlaneInFront reverses both keys, so the entry with the earliest begin
                // sorts last.
                if (x.TimeRange.Begin != y.TimeRange.Begin)
                {
                    if (layoutSettings.OldestPlaneInFront)
                        return y.TimeRange.Begin.CompareTo (x.TimeRange.Begin);
                    else
                        return x.TimeRange.Begin.CompareTo (y.TimeRange.Begin);
                }
                else
                {
                    if (layoutSettings.OldestPlaneInFront)
                        return y.TimeRange.End.CompareTo (x.TimeRange.End);
                    else
                        return x.TimeRange.End.CompareTo (y.TimeRange.End);
                }
            }
        }

        #endregion
    }
}
