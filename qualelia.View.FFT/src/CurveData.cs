/*
 * Wraps one FFT result together with its band, combination and marker results, X and Y zones and
 * per-channel averaged values, and answers the lookups callers make on them. Lookups that find
 * nothing return double.MinValue. The constructor drops any channel entry that is invalid, NaN or
 * at either double extreme, so stored data never produces that sentinel. Band-curve arrays and
 * zone segments are computed on demand and cached: two slots for band curves, keyed by signal
 * function and DifferenceConfig, and one segment list, keyed by colour scheme, value scale and
 * zone count. InspectraBandValueRetriever reads band limits from a given list or from another
 * curve's front CurveData, and CurveMetadata is a plain record of descriptive fields.
 */
using qualelia.FFT.Managed;
using cytaRio.Shared.Inspectra;
using cytaRio.Shared.Inspectra.CurveData;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security.Policy;

namespace qualelia.View.FFT
{
    public class CurveMetadata
    {
        public int Index;
        public Guid CurveId;
        public string Description;
        public string SignalText;
        public int ColorIndex;
        public int NumberOfSamples;
        public int TimeBaseData;
        public string SpectrumUnit;
        public string InputUnit;
        public string SignalName;
        public string Comment1;
        public string Comment2;
        public string InSpectraModuleName;
    }

    /// <summary>
    /// Looks up band limits: for its own curve from the band list given at construction, for
    /// another curve from that curve's front data.
    /// </summary>
    public class InspectraBandValueRetriever
    {
        private readonly List<Curve> allCurves;
        private readonly List<BandInformation> bandInformations;
        public InspectraBandValueRetriever(List<Curve> allCurves, Guid curveId, List<BandInformation> bandInformations)
        {
            this.allCurves = allCurves;
            CurveId = curveId;
            this.bandInformations = bandInformations;
        }

        public Guid CurveId { get; }

        /// <summary>
        /// Returns the band's Lower limit when minTrueMaxFalse is true and Upper otherwise. An
        /// unknown curve, front data that is not CurveData, a null band list or a missing band
        /// number all give ok false and double.MinValue.
        /// </summary>
        public double GetBandValue(Guid curveId, int bandNumber, bool minTrueMaxFalse, out bool ok)
        {
            // For another curve the lookup answers from that curve's front data band list.
            List<BandInformation> bands = bandInformations;
            if (CurveId != curveId)
            {
                Curve curve = allCurves.Find(x => x.GetCurveId() == curveId);
                bands = (curve?.GetFrontCurveData() as CurveData)?.BandInformations;
            }
            if (bands != null)
            {
                // The first band whose result carries the requested number wins.
                var bi = bands.Find(x => x.Result.BandNumber == bandNumber);
                if (bi != null)
                {
                    ok = true;
                    return minTrueMaxFalse ? bi.Result.Lower : bi.Result.Upper;
                }
            }
            ok = false;
            return double.MinValue;
        }
    }

    /// <summary>
    /// Implements the curve data interfaces over a single FFTResult; apart from the caches and the
    /// channel lists, everything is fixed at construction.
    /// </summary>
    public class CurveData : ICurveDataMain, ICurveData
    {
        readonly qualelia.FFT.Managed.FFTResult result;
        readonly double deltaBase;
        readonly double minBase;
        readonly ZoneData[] xZones;
        readonly ZoneData[] yZones;
        /// <summary>
        /// Cache for GetZoneSegments. The three fields after it are the key it was built for, and a
        /// null colour scheme means it holds the segments of the fixed Y zones.
        /// </summary>
        private List<ZoneDataSegment> cachedZoneDataSegments;
        private ColorScheme cachedZoneDataSegments_colorScheme;
        private ScaleDouble cachedZoneDataSegments_valueScale;
        private int cachedZoneDataSegments_nrZones;
        readonly List<MarkerInformation> markerInformations;
        readonly Dictionary<string, Dictionary<int, MarkerInformation>> linkedMarkerInformations;

        /// <summary>
        /// Parallel lists: the same index gives a channel's id, averaged value and valid flag.
        /// </summary>
        readonly List<String> channelIdList;
        readonly List<double> valuesList;
        readonly List<bool> validList;

        /// <summary>
        /// Two cache slots for GetData band curves. A slot matches when both its function and the
        /// DifferenceConfig clone in dc1 or dc2 match.
        /// </summary>
        private double[] cachedBandCurveData1;
        private double[] cachedBandCurveData2;
        private InspectraAnalogSignalFunction cachedBandCurveFunction1 = InspectraAnalogSignalFunction.Unknown;
        private InspectraAnalogSignalFunction cachedBandCurveFunction2 = InspectraAnalogSignalFunction.Unknown;

        private DifferenceConfig dc1;
        private DifferenceConfig dc2;

        public CurveData(qualelia.FFT.Managed.FFTResult result, List<BandInformation> bandInformations, List<CombinationInformation> combinationInformations,
            List<MarkerInformation> markerInformations, Dictionary<string, Dictionary<int, MarkerInformation>> linkedMarkerInformations,
            double deltaBase, double minBase, ZoneData[] currentZonesX, ZoneData[] currentZonesY,
            List<String> channelIdList, List<double> valueList, List<bool> validList)
        {
            this.result = result;
            this.deltaBase = deltaBase;
            this.minBase = minBase;
            xZones = currentZonesX;
            yZones = currentZonesY;
            // Segments are built from the Y zones right away, so GetZoneSegments has a list before
            // any colour settings are seen.
            InitZoneDataSegments();
            BandInformations = bandInformations;
            CombinationInformations = combinationInformations;
            this.markerInformations = markerInformations;
            this.linkedMarkerInformations = linkedMarkerInformations;
            this.channelIdList = channelIdList;
            this.valuesList = valueList;
            this.validList = validList;

            // Walking backwards lets entries be removed without skipping the one that moves into
            // the freed index. The lists are the caller's own objects, so the caller sees them
            // shrink too. Example: values [1.5, NaN, 2.0] with valid flags [true, true, false]
            // leave only the first entry.
            for (int i = channelIdList.Count - 1; i >= 0; i--)
            {
                if (!validList[i] || valuesList[i] == double.MinValue || valuesList[i] == double.MaxValue || double.IsNaN(valuesList[i]))
                {
                    channelIdList.RemoveAt(i);
                    valuesList.RemoveAt(i);
                    validList.RemoveAt(i);
                }
            }
        }

        /// <summary> Both speed and sideband offset need to be calculcated after the FFT, if a bit of data is unfinished. This function changes all speed and sideband offset results to an empty state. Meaning that it doesn't exist </summary> 
        public void ResetSpeedAndSidebandOffset()
        {
            channelIdList.Clear();
            valuesList.Clear();
            validList.Clear();
        }

        public qualelia.FFT.Managed.TimeInformation[] TimeInformations => result.TimeInformations;

        public TimeRange TimeRange => new TimeRange(result.LowTimeStamp, result.HighTimeStamp);
        /// <summary>
        /// Integer average of the two timestamps, truncated: 10 and 15 give 12.
        /// </summary>
        public long CenterTime => (result.LowTimeStamp + result.HighTimeStamp) / 2;

        public double GetAveragedValue(string channelId)
        {
            int index = channelIdList.IndexOf(channelId);
            if (index >= 0)
                return valuesList[index];

            // double.MinValue marks an absent channel; after construction, no stored value equals
            // it.
            return double.MinValue;
        }

        public double GetAveragedLinkedMarkerValue(string inspectraModuleId, int markerNumber)
        {
            // Two-level lookup by module id, then marker number. A null dictionary or a missing
            // key at either level gives double.MinValue.
            if ((linkedMarkerInformations != null) &&
                linkedMarkerInformations.TryGetValue(inspectraModuleId, out var moduleInfo) &&
                moduleInfo.TryGetValue(markerNumber, out MarkerInformation marker))
            {
                return marker.Result.Freq;
            }
            return double.MinValue;
        }

        public double GetAveragedNonLinkedMarkerValue(int markerNumber)
        {
            if (markerInformations != null)
            {
                // The first marker with the requested number supplies its frequency.
                var mi = markerInformations.Find(x => x.Result.MarkerNumber == markerNumber);
                if (mi != null)
                {
                    return mi.Result.Freq;
                }
            }
            return double.MinValue;
        }

        public bool GetHasValidValue(string channelId)
        {
            int index = channelIdList.IndexOf(channelId);
            // The constructor removed every entry whose flag was false, so this is true exactly
            // when the channel is present.
            return (index >= 0 && validList[index]);
        }

        public List<BandInformation> BandInformations { get; }
        /// <summary>
        /// Filtered lazily on each enumeration; null when BandInformations is null.
        /// </summary>
        public IEnumerable<BandInformation> FinishedBandInformations => BandInformations?.Where(x => x.Result.Finished);
        public List<CombinationInformation> CombinationInformations { get; }
        public double GetFirstBaseValue()
        {
            return minBase;
        }

        public double GetDeltaBase()
        {
            return deltaBase;
        }

        public ZoneData[] ZonesX => xZones;
        public ZoneData[] ZoneManagerOnlyYZones => yZones;

        public List<ZoneDataSegment> GetZoneSegments()
        {
            // Returns the cached list itself, whereas the overload below returns a new list on
            // each call.
            return cachedZoneDataSegments;
        }

        private void InitZoneDataSegments()
        {
            // Clearing the key marks the cache as holding the fixed Y-zone segments.
            cachedZoneDataSegments_colorScheme = null;
            cachedZoneDataSegments_valueScale = null;
            cachedZoneDataSegments_nrZones = 0;
            this.cachedZoneDataSegments = ZoneDataSegment.GetSortedZoneDataSegments(yZones);
        }

        public List<ZoneDataSegment> GetZoneSegments(ColorManager colorManager, ScaleDouble valueScale)
        {
            if (!colorManager.Settings.EnableAutomaticColorBands)
            {
                // A non-null cached scheme means the cache last held automatic bands, so it is
                // rebuilt from the Y zones.
                if (cachedZoneDataSegments_colorScheme != null)
                {
                    InitZoneDataSegments();
                }
                return new List<ZoneDataSegment>(cachedZoneDataSegments);
            }
            else //if we need to calculate the 'automatic color bands'
            {
                // Without a scheme or a scale no automatic bands can be built, so whatever the
                // cache holds is returned.
                if (colorManager.Settings.CurrentColorScheme == null || valueScale == null)
                    return new List<ZoneDataSegment>(cachedZoneDataSegments);

                int nrZones = colorManager.Settings.NrAutomaticColorBands;
                // The cache is reused when scheme, scale and zone count all match the key,
                // compared with EqualsNotOverride.
                if (colorManager.Settings.CurrentColorScheme.EqualsNotOverride(cachedZoneDataSegments_colorScheme) &&
                    valueScale.EqualsNotOverride(cachedZoneDataSegments_valueScale) &&
                    nrZones == cachedZoneDataSegments_nrZones)
                {
                    return new List<ZoneDataSegment>(cachedZoneDataSegments);
                }

                double min = valueScale.Min;
                double max = valueScale.Max;
                // Zones are equal slices of the scale. Example: min 0, max 100 and 4 zones give
                // slices 25 wide, from [0, 25] up to [75, 100]. The floor at double.Epsilon keeps
                // the width positive when min equals max.
                double nrPerZone = Math.Max(double.Epsilon, (max - min) / nrZones);
                // Refreshed before the loop so every GetColor call below uses the current range.
                colorManager.UpdateColorRange();
                List<ZoneData> newZones = new List<ZoneData>();

                for (int count = 0; count < nrZones; count++)
                {
                    //we map the minimal value to color 0, and the maximal value to color 1
                    int color = colorManager.GetColor(((double)count) / nrZones);

                    // The colour fraction is count / nrZones, so with 4 zones the slices get 0,
                    // 0.25, 0.5 and 0.75.
                    ZoneData zd = new ZoneData(Color.FromArgb(color),
                        min + count * nrPerZone, min + (count + 1) * nrPerZone, false);
                    newZones.Add(zd);
                }
                // The key stores references to the scheme and scale objects, not copies.
                cachedZoneDataSegments_colorScheme = colorManager.Settings.CurrentColorScheme;
                cachedZoneDataSegments_valueScale = valueScale;
                cachedZoneDataSegments_nrZones = nrZones;
                cachedZoneDataSegments = ZoneDataSegment.GetSortedZoneDataSegments(newZones.ToArray());
                return new List<ZoneDataSegment>(cachedZoneDataSegments);
            }
        }

        public ZoneData[] GetZonesX(bool includeInspectraZones)
        {
            // With includeInspectraZones false, a new array holds only the zones whose Inspectra
            // flag is false.
            if (includeInspectraZones)
                return xZones;
            else
            {
                List<ZoneData> result = new List<ZoneData>();
                for (int i = 0; i < xZones.Length; i++)
                {
                    if (!xZones[i].Inspectra)
                        result.Add(xZones[i]);
                }
                return result.ToArray();
            }
        }

        public double[] GetData(bool bBandCurve, InspectraAnalogSignalFunction bandCurveFunction,
            DifferenceConfig dc, InspectraEventMode eventMode, InspectraTeachReferenceForLimits referenceForLimits)
        {
            if (!bBandCurve)
            {
                // Non-band curves return the FFT result's data array itself.
                return result.Data;
            }
            else
            {
                if (bandCurveFunction == InspectraAnalogSignalFunction.Unknown)
                {
                    // An Unknown function yields zeros, one per finished band, and is not cached.
                    return new double[GetDataLength(true)];
                }

                // The function test comes first, so dc1 is compared only once slot 1 has been
                // filled; the same holds for slot 2 below.
                if ((cachedBandCurveFunction1 == bandCurveFunction) && dc.EqualsNotOverride(dc1))
                {
                    return cachedBandCurveData1;
                }

                if ((cachedBandCurveFunction2 == bandCurveFunction) && dc.EqualsNotOverride(dc2))
                {
                    return cachedBandCurveData2;
                }

                var fbis = FinishedBandInformations;
                // With no finished bands, an empty array is returned and nothing is cached.
                if (fbis == null || fbis.Count() == 0)
                    return Array.Empty<double>();

                var bandResults = fbis.Select(x => x.Result).ToList();

                double[] resultList;
                // Only the difference-curve path uses eventMode and referenceForLimits.
                if (dc.Enable)
                {
                    resultList = CurveDataConverter.ConvertWithDifferenceCurve(bandResults, bandCurveFunction, dc, eventMode, referenceForLimits);
                }
                else
                {
                    resultList = CurveDataConverter.ConvertWithoutDifferenceCurve(bandResults, bandCurveFunction);
                }

                // The first computed curve fills slot 1, which then stays; every later miss
                // overwrites slot 2. dc is cloned so later changes the caller makes to it do not
                // alter the key.
                if (cachedBandCurveFunction1 == InspectraAnalogSignalFunction.Unknown) // if first time or cachedBandCurveData1 has no data
                {
                    cachedBandCurveFunction1 = bandCurveFunction;
                    cachedBandCurveData1 = resultList;
                    this.dc1 = dc.Clone();
                }
                else
                {
                    cachedBandCurveFunction2 = bandCurveFunction;
                    cachedBandCurveData2 = resultList;
                    this.dc2 = dc.Clone();
                }
                return resultList;
            }
        }

        public int GetDataLength(bool bBandCurve)
        {
            if (!bBandCurve)
            {
                return result.Data.Length;
            }
            else
            {
                var fbis = FinishedBandInformations;
                if (fbis == null)
                    return 0;
                // The band-curve length is the number of finished bands, or 0 when there is no
                // band list.
                return fbis.Count();
            }
        }
    }
}
