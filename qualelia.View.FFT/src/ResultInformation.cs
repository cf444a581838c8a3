/*
 * Wrappers that pair band, marker and combination results with a display name and a flag, each
 * sortable through IComparable. ResultInformation gathers one spectrum's data values and spacing
 * with these lists, its time information and its band and difference settings.
 */
using System;
using System.Collections.Generic;

namespace qualelia.View.FFT
{
    public class BandInformation : IComparable
    {
        public string BandName;
        public cytaRio.Shared.Inspectra.BandResult Result;
        public bool NoResultAndNotHoldingValues;
        /// <summary>
        /// Orders by lower band edge, and ties by band number. Null sorts before any instance, and
        /// any other type throws.
        /// </summary>
        public int CompareTo(object o)
        {
            if (o == null) return 1;
            if (o is BandInformation bi)
            {
                int retVal = Result.Lower.CompareTo(bi.Result.Lower);
                if (retVal != 0)
                    return retVal;
                else
                    return Result.BandNumber.CompareTo(bi.Result.BandNumber);
            }
            else throw new System.ArgumentException("Object not BandInformation");
        }

        /// <summary>
        /// Usable as a Comparison delegate for List.Sort; if either side is null the two are
        /// treated as equal.
        /// </summary>
        public static int CompareByCenter(BandInformation x, BandInformation y)
        {
            if (x == null || y == null)
            {
                return 0;
            }

            return cytaRio.Shared.Inspectra.BandResult.CompareByCenter(x.Result, y.Result);
        }

        public static BandInformation Create(cytaRio.Shared.Inspectra.BandResult br, string bandName, bool bNoResultAndNotHoldingValues)
        {
            return new BandInformation()
            {
                Result = br,
                BandName = bandName,
                NoResultAndNotHoldingValues = bNoResultAndNotHoldingValues
            };
        }
    }

    public class MarkerInformation : IComparable
    {
        public string MarkerName;
        public cytaRio.Shared.Inspectra.MarkerResult Result;
        public bool NoResultAndNotHoldingValues;
        /// <summary>
        /// Orders by marker frequency. Null sorts first, and any other type throws.
        /// </summary>
        public int CompareTo(object o)
        {
            if (o == null) return 1;
            if (o is MarkerInformation mi)
                return Result.Freq.CompareTo(mi.Result.Freq);
            else throw new System.ArgumentException("Object not MarkerInformation");
        }

        public static MarkerInformation Create(cytaRio.Shared.Inspectra.MarkerResult mr, string markerName, bool bNoResultAndNotHoldingValues)
        {
            return new MarkerInformation()
            {
                Result = mr,
                MarkerName = markerName,
                NoResultAndNotHoldingValues = bNoResultAndNotHoldingValues
            };
        }
    }

    public class CombinationInformation : IComparable
    {
        public string CombinationName;
        public cytaRio.Shared.Inspectra.CombinationResult Result;
        public bool NoResultAndNotHoldingValues;

        /// <summary>
        /// Orders by combination number; null or any other type returns 1 rather than throwing.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is CombinationInformation combi)
                return Result.CombinationNumber.CompareTo(combi.Result.CombinationNumber);
            return 1;
        }

        public static CombinationInformation Create(cytaRio.Shared.Inspectra.CombinationResult cr, string combinationName, bool bNoResultAndNotHoldingValues)
        {
            return new CombinationInformation()
            {
                Result = cr,
                CombinationName = combinationName,
                NoResultAndNotHoldingValues = bNoResultAndNotHoldingValues
            };
        }
    }

    /// <summary>
    /// Holds the spectrum values with their spacing together with the band, combination, marker and
    /// time results that belong to them.
    /// </summary>
    public class ResultInformation
    {
        public double[] DataValues { get; set; }
        public double DataDelta { get; set; }
        public List<BandInformation> BandInformations;
        public List<CombinationInformation> CombinationInformations;
        public List<MarkerInformation> MarkerInformations;
        public List<qualelia.FFT.Managed.TimeInformation> TimeInformations;
        public cytaRio.Shared.Inspectra.InspectraAnalogSignalFunction BandFunction;
        public cytaRio.Shared.Inspectra.CurveData.DifferenceConfig DifferenceConfig;
    }

    public class SliceInformation
    {
    }
}
