/*
 * Spectrum curve for FFT or cyclic process mode, whose settings are viewed as
 * ValueSlaveCurveSettings or as the FFT or cycle variant. UpdateData turns band peak limits into
 * extra alert and alarm zones, merges them with the zone manager's y zones into x segments whose
 * zones do not overlap, and passes them to a new SpectrumSlaveCurveData stored in paintData or,
 * while paused, in pausedPaintData. ApplySettings clones the incoming settings, fills the FFT
 * input mode and start length from the view, and requests recalculation when data identity or
 * input mode changes. The band flags read the view's band and event settings; GetMaxFFTValue and
 * GetMinFFTValue scan paint data between base bounds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Xml;
using cytaRio.Shared.Inspectra;
using qualelia.Utility;
using OperatingMode = qualelia.View.FFT.FFTView.ViewMode;
using InputModes = qualelia.FFT.Managed.FFTInputMode;
using DifferenceConfig = cytaRio.Shared.Inspectra.CurveData.DifferenceConfig;

namespace qualelia.View.FFT
{

    public class SpectrumSlaveCurve : SlaveCurve
    {
        public SpectrumSlaveCurve(SlaveGraphManager slaveManager, ValueSlaveCurveSettings settings) : base(slaveManager, settings)
        {
        }

        #region FFT

        public override InspectraAnalogSignalFunction BandCurveFunction => Settings.BandFunction;
        public DifferenceConfig BandFunctionDifferenceConfig => Settings.BandFunctionDifferenceConfig;

        /// <summary>
        /// When the band function is the synchronization channel, the function of the
        /// synchronization curve in AcManager is used instead.
        /// </summary>
        public override InspectraAnalogSignalFunction RealBandCurveFunction => Settings.BandFunction == InspectraAnalogSignalFunction.SynchronizationChannel ? slaveManager.View.Manager.AcManager.GetSynchronizationCurve().BandCurveFunction : Settings.BandFunction;

        /// <summary>
        /// Each of these casts gives null when settings is of another type.
        /// </summary>
        public ValueSlaveCurveSettings Settings => settings as ValueSlaveCurveSettings;
        public FFTSlaveCurveSettings FFTSettings => settings as FFTSlaveCurveSettings;
        public CycleSlaveCurveSettings CycleSettings => settings as CycleSlaveCurveSettings;

        /// <summary>
        /// In band spectrum mode, returns the MaximumBandNumber of the matching AcManager curve, or
        /// 0 when there is none. Otherwise the settings compute the value, with 0 when they are not
        /// ValueSlaveCurveSettings.
        /// </summary>
        public double GetRealMaxBase()
        {
            if (slaveManager.View.Manager.BandSpectrum)
            {
                // closed band spectrum
                return slaveManager.View.Manager.AcManager.GetCurveWithCurveId(settings.CurveId)?.MaximumBandNumber ?? 0;
            }
            
            return (settings as ValueSlaveCurveSettings)?.GetRealMaxBaseWithoutBandSpectrum() ?? 0d;
        }

        public BandsAndEventsSettings BandsAndEventsSettings => slaveManager.View.GetBandsAndEventsSettings();
        public bool LineBandMode => BandsAndEventsSettings.LineBandMode;
        public bool CollapsedBandSupported => BandsAndEventsSettings.EnableCollapsedBands;
        public bool HideBands => BandsAndEventsSettings.HideBands;
        public bool HighlightFeatureOnHover => BandsAndEventsSettings.HighlightFeatureOnHover;
        public bool HighlightBandOnHover => BandsAndEventsSettings.HighlightBandOnHover;
        /// <summary>
        /// Band display and band coloring are switched off while the manager shows a band spectrum,
        /// whatever the settings say.
        /// </summary>
        public bool ShowBands => BandsAndEventsSettings.ShowBands && !slaveManager.View.Manager.BandSpectrum;
        public bool ApplyBandColorToMainWindow => BandsAndEventsSettings.ApplyBandColorToMainWindow && !slaveManager.View.Manager.BandSpectrum;
        public bool ApplyBandColorToSpectrum => BandsAndEventsSettings.ApplyBandColorToSpectrum && !slaveManager.View.Manager.BandSpectrum;


        public void UpdateData(ResultInformation fftInformation, ZoneData[] xZoneData, ZoneData[] yZoneData)
        {
            var dynamicAlertAndAlarmPreparationObjects = GetAdditionalAlertAndAlarmZones(fftInformation);
            // The y zones are copied before sorting, so the caller's array keeps its order.
            var specialZones = new List<ZoneData>(yZoneData);
            specialZones.Sort();
            var yZoneDataSegments = GetZoneDataSegmentsAvoidingOverlap(dynamicAlertAndAlarmPreparationObjects, specialZones);
            ZoneDataSegment.GetSortedZoneDataSegments(yZoneDataSegments);
            var paintDataNew = new SpectrumSlaveCurveData(DeltaBase, MinBase, xZoneData, yZoneDataSegments, fftInformation);
            // While paused, new data goes to pausedPaintData so the shown paintData stays
            // unchanged.
            if (!slaveManager.Paused)
                paintData = paintDataNew;
            else
                pausedPaintData = paintDataNew;
        }

        /// <summary>
        /// Sweeps over sorted borders. Each special zone spans 0 to double.MaxValue, and each
        /// dynamic zone spans its band range. Between consecutive distinct border values it takes
        /// the zones open there, keeps the lowest alert and alarm level, and adds special zones
        /// starting below those levels. Each zone then runs up to the next one. For example, band
        /// 100..200 with alert 5 and alarm 8, plus a special zone with min 3, gives 0..100 and
        /// 200..MaxValue with zone 3..MaxValue, and 100..200 with zones 3..5, 5..8 and 8..MaxValue.
        /// </summary>
        private List<ZoneDataSegment> GetZoneDataSegmentsAvoidingOverlap(List<ZoneDataPreparationObject> dynamicAlertAndAlarmPreparationObjects, List<ZoneData> zoneManagerZones)
        {
            List<ZoneDataSegment> zoneDataSegments = new List<ZoneDataSegment>();

            List<BandBorder> bandBorders = new List<BandBorder>();
            foreach (var specialZone in zoneManagerZones)
            {
                BandBorder leftBorderSpecial = new BandBorder();
                leftBorderSpecial.Value = 0;
                leftBorderSpecial.Lower = true;
                leftBorderSpecial.PreparationObject = null;
                leftBorderSpecial.SpecialZoneData = specialZone;
                BandBorder rightBorderSpecial = new BandBorder();
                // Special zones get borders at 0 and double.MaxValue, so they are open in every
                // segment between.
                rightBorderSpecial.Value = Double.MaxValue;
                rightBorderSpecial.Lower = false;
                rightBorderSpecial.PreparationObject = null;
                rightBorderSpecial.SpecialZoneData = specialZone;
                bandBorders.Add(leftBorderSpecial);
                bandBorders.Add(rightBorderSpecial);
            }
            foreach (var dynamicAlertAndAlarmPreparationObject in dynamicAlertAndAlarmPreparationObjects)
            {
                BandBorder leftBorder = new BandBorder();
                leftBorder.Value = dynamicAlertAndAlarmPreparationObject.LowerValue;
                leftBorder.Lower = true;
                leftBorder.PreparationObject = dynamicAlertAndAlarmPreparationObject;
                BandBorder rightBorder = new BandBorder();
                rightBorder.Value = dynamicAlertAndAlarmPreparationObject.UpperValue;
                rightBorder.Lower = false;
                rightBorder.PreparationObject = dynamicAlertAndAlarmPreparationObject;
                bandBorders.Add(leftBorder);
                bandBorders.Add(rightBorder);
            }

            // Borders are sorted by value; at equal values, starts come before ends
            // (BandBorder.CompareTo).
            bandBorders.Sort();
            List<BandSegment> bandSegments = new List<BandSegment>();
            List<BandBorder> currentDynamicBandZones = new List<BandBorder>();

            // band segments aufbauen
            for (int i = 0; i < bandBorders.Count; i++)
            {
                var bandBorder = bandBorders[i];
                var prevBandBorder = i > 0 ? bandBorders[i - 1] : null;
                if (prevBandBorder != null)
                {
                    double minAlarmLevel = double.MaxValue;
                    double minAlertLevel = double.MaxValue;
                    List<ZoneData> additionalApplyablezones = new List<ZoneData>();
                    // The open list reflects the borders before the current one, which is exactly
                    // the set of zones covering the segment from the previous value to this one.
                    foreach (var entry in currentDynamicBandZones)
                    {
                        var entryPreparationObject = entry.PreparationObject;
                        if (entryPreparationObject != null)
                        {
                            // A level of -1 means not set and is skipped by the >= 0 test;
                            // double.MaxValue here means no level was found.
                            if (entryPreparationObject.AlarmLevel >= 0 && entryPreparationObject.AlarmLevel < minAlarmLevel)
                                minAlarmLevel = entryPreparationObject.AlarmLevel;
                            if (entryPreparationObject.AlertLevel >= 0 && entryPreparationObject.AlertLevel < minAlertLevel)
                                minAlertLevel = entryPreparationObject.AlertLevel;
                        }
                        else
                        {
                            additionalApplyablezones.Add(entry.SpecialZoneData);
                        }
                    }

                    // Equal border values produce no segment, so zero-width segments are never
                    // built.
                    if (prevBandBorder.Value < bandBorder.Value)
                    {
                        BandSegment bandSegment = new BandSegment();
                        bandSegment.LowerValue = prevBandBorder.Value;
                        bandSegment.UpperValue = bandBorder.Value;
                        bandSegment.ZoneMinMaxAndColorList = new List<ZoneMinMaxAndColor>();
                        // -1 marks that no alert or alarm level applies, which lets every special
                        // zone through below.
                        double actAbsoluteMinValue = -1;

                        if (minAlarmLevel != double.MaxValue || minAlertLevel != double.MaxValue)
                        {
                            // An alarm below the alert hides the alert. For example, alarm 4 and
                            // alert 6 keep only alarm 4.
                            if (minAlarmLevel != double.MaxValue && minAlertLevel != double.MaxValue && minAlarmLevel < minAlertLevel)
                                minAlertLevel = double.MaxValue;
                            if (minAlertLevel != double.MaxValue)
                            {
                                var minAlert = new ZoneMinMaxAndColor();
                                bandSegment.ZoneMinMaxAndColorList.Add(minAlert);
                                minAlert.ZoneValue = minAlertLevel;
                                minAlert.Color = SpectrumSlaveChart.AlertColor;
                            }
                            if (minAlarmLevel != double.MaxValue)
                            {
                                ZoneMinMaxAndColor minAlarm = new ZoneMinMaxAndColor();
                                bandSegment.ZoneMinMaxAndColorList.Add(minAlarm);
                                minAlarm.ZoneValue = minAlarmLevel;
                                minAlarm.Color = SpectrumSlaveChart.AlarmColor;
                            }

                            // The lowest remaining level caps the special zones: only those whose
                            // min lies below it are added.
                            actAbsoluteMinValue = Math.Min(minAlarmLevel, minAlertLevel);
                        }

                        foreach (var additionalZone in additionalApplyablezones)
                        {
                            if (actAbsoluteMinValue == -1 || additionalZone.min < actAbsoluteMinValue)
                            {
                                var minAdditional = new ZoneMinMaxAndColor();
                                bandSegment.ZoneMinMaxAndColorList.Add(minAdditional);
                                minAdditional.ZoneValue = additionalZone.min;
                                minAdditional.Color = additionalZone.color;
                            }
                        }

                        // After sorting by start value, each zone ends where the next starts and
                        // the top one ends at double.MaxValue. For example, starts 3, 5 and 8 give
                        // 3..5, 5..8 and 8..MaxValue.
                        if (bandSegment.ZoneMinMaxAndColorList.Count > 0)
                        {
                            bandSegment.ZoneMinMaxAndColorList.Sort();
                            for (int j = 0; j < bandSegment.ZoneMinMaxAndColorList.Count - 1; j++)
                                bandSegment.ZoneMinMaxAndColorList[j].MaxZoneValue = bandSegment.ZoneMinMaxAndColorList[j + 1].ZoneValue;
                            bandSegment.ZoneMinMaxAndColorList[bandSegment.ZoneMinMaxAndColorList.Count - 1].MaxZoneValue = Double.MaxValue;
                        }

                        bandSegments.Add(bandSegment);
                    }
                }
                // A lower border opens its zone. An upper border removes the first open entry that
                // has the same preparation object.
                if (bandBorder.Lower)
                {
                    currentDynamicBandZones.Add(bandBorder);
                }
                else
                {
                    var deleteEntry = currentDynamicBandZones.Find((bb) => bb.PreparationObject == bandBorder.PreparationObject);
                    if (deleteEntry != null)
                        currentDynamicBandZones.Remove(deleteEntry);
                }
            }

            // Every segment got a list above, so each becomes a ZoneDataSegment; an empty list
            // yields an empty ZoneDataArray.
            foreach (var bandSegment in bandSegments)
            {
                if (bandSegment.ZoneMinMaxAndColorList != null)
                {
                    ZoneDataSegment dz = new ZoneDataSegment();
                    dz.MinXDimension = bandSegment.LowerValue;
                    dz.MaxXDimension = bandSegment.UpperValue;
                    List<ZoneData> zoneDataList = new List<ZoneData>();
                    for (int j = 0; j < bandSegment.ZoneMinMaxAndColorList.Count; j++)
                    {
                        double minValue = bandSegment.ZoneMinMaxAndColorList[j].ZoneValue;
                        Color color = bandSegment.ZoneMinMaxAndColorList[j].Color;
                        double maxValue = bandSegment.ZoneMinMaxAndColorList[j].MaxZoneValue;
                        ZoneData zone = new ZoneData(color, minValue, maxValue, false);
                        zoneDataList.Add(zone);
                    }
                    dz.ZoneDataArray = zoneDataList.ToArray();
                    zoneDataSegments.Add(dz);
                }
            }

            return zoneDataSegments;
        }

        /// <summary>
        /// One x interval between two consecutive distinct border values, with the colored zones
        /// that apply there.
        /// </summary>
        private class BandSegment
        {
            public double LowerValue, UpperValue;
            public List<ZoneMinMaxAndColor> ZoneMinMaxAndColorList;
        }

        /// <summary>
        /// Ordered by ZoneValue so that List.Sort stacks the zones bottom-up; MaxZoneValue is
        /// filled in only after sorting.
        /// </summary>
        private class ZoneMinMaxAndColor : IComparable<ZoneMinMaxAndColor>
        {
            public double ZoneValue;
            public double MaxZoneValue;
            public Color Color;

            public int CompareTo(ZoneMinMaxAndColor obj)
            {
                return this.ZoneValue.CompareTo(obj.ZoneValue);
            }
        }

        /// <summary>
        /// One end of a zone on the x axis, where Lower marks a start. Dynamic zones set
        /// PreparationObject and special zones set SpecialZoneData. CompareTo orders by Value, then
        /// puts starts before ends.
        /// </summary>
        private class BandBorder : IComparable<BandBorder>
        {
            public bool Lower;
            public double Value;
            public ZoneDataPreparationObject PreparationObject;
            public ZoneData SpecialZoneData;

            public int CompareTo(BandBorder other)
            {
                int val = Value.CompareTo(other.Value);
                if (val == 0)
                {
                    if (Lower && !other.Lower)
                        return -1;
                    else if (!Lower && other.Lower)
                        return 1;
                    else
                        return 0;
                }
                else
                    return val;
            }
        }
        
        private enum Importance
        {
            Normal = 0,
            Alert = 1,
            Alarm = 2
        }
        
        /// <summary>
        /// A band's x range with its alert and alarm level, where -1 means the level is not set.
        /// </summary>
        public class ZoneDataPreparationObject
        {
            public double LowerValue, UpperValue;
            public double AlertLevel = -1, AlarmLevel = -1;
        }

        /// <summary>
        /// For each band result whose band is shown in this curve's settings, builds a zone over
        /// the band's lower..upper range. Peak limits of level-monitored events become its alert
        /// and alarm levels. This happens only when additional peak alert or alarm zones are
        /// enabled and the band has a result or held values. Bands that end with no level are left
        /// out; an empty list comes back when there are no band informations or no curve settings.
        /// </summary>
        public List<ZoneDataPreparationObject> GetAdditionalAlertAndAlarmZones(ResultInformation fftInformation)
        {
            List<ZoneDataPreparationObject> zoneDataList = new List<ZoneDataPreparationObject>();
            if (fftInformation?.BandInformations == null)   // no BandInformations, no dynamic zones
                return zoneDataList;
            var curveSettings = slaveManager.View.GetCurveSettings(GetCurveId());
            if (curveSettings == null)  // no curve settings for our curve.. no visible bands, no dynamic zones
                return zoneDataList;
            var bandEventsSettings = slaveManager.View.GetBandsAndEventsSettings();
            // Band number maps to metadata; if a number appears twice, the later entry wins.
            Dictionary<int, ViewBandMetadata> bandNumberMetadataMapping = new Dictionary<int, ViewBandMetadata>();
            foreach (var band in curveSettings.BandMetadata)
                bandNumberMetadataMapping[band.BandNumber] = band;
            foreach (var bandInfo in fftInformation.BandInformations)
            {
                if (bandNumberMetadataMapping.TryGetValue(bandInfo.Result.BandNumber, out var bandMetadata) && bandMetadata.ShowBand)    // we only care for visible bands, and bands without Config with visible false don't appear
                {
                    if (bandEventsSettings.ShowAdditionalPeakAlertZones || bandEventsSettings.ShowAdditionalPeakAlarmZones)
                    {
                        if (!bandInfo.NoResultAndNotHoldingValues)
                        {
                            var zone = new ZoneDataPreparationObject();
                            zone.LowerValue = bandInfo.Result.Lower;
                            zone.UpperValue = bandInfo.Result.Upper;
                            foreach (var peak in bandInfo.Result.EventResults)
                            {
                                ViewBandEventMetadata peakMetadata = null;
                                // The last metadata entry whose event number matches wins.
                                foreach (var peakMeta in bandMetadata.BandEventMetadata)
                                    if (peakMeta.EventNumber == peak.EventNumber)
                                        peakMetadata = peakMeta;
                                if (peakMetadata != null)
                                {
                                    var isAlarm = peakMetadata.Type == BandEventType.Alarm;
                                    var isAlert = peakMetadata.Type == BandEventType.Alert;
                                    // An event counts only if its type is shown (alarms via
                                    // ShowAlarmsOrUpper, alerts via ShowAlertsOrLower), it
                                    // monitors the level, and the band's peak is active.
                                    if (
                                        ((isAlarm && bandEventsSettings.ShowAlarmsOrUpper) || (isAlert && bandEventsSettings.ShowAlertsOrLower)) &&
                                        peakMetadata.ToMonitor == InspectraToMonitor.Level && bandInfo.Result.PeakActive)
                                    {
                                        // When several events of one type qualify, the last limit
                                        // overwrites the earlier ones.
                                        if (peakMetadata.Type == BandEventType.Alarm && bandEventsSettings.ShowAdditionalPeakAlarmZones)
                                            zone.AlarmLevel = peak.Limit;
                                        else if (peakMetadata.Type == BandEventType.Alert && bandEventsSettings.ShowAdditionalPeakAlertZones)
                                            zone.AlertLevel = peak.Limit;
                                    }
                                }

                            }
                            if (zone.AlertLevel != -1 || zone.AlarmLevel != -1)
                            {
                                // An alert above the alarm is dropped. For example, alert 9 and
                                // alarm 7 keep only alarm 7, matching the rule used when segments
                                // are built.
                                if (zone.AlertLevel != -1 && zone.AlarmLevel != -1 && zone.AlertLevel > zone.AlarmLevel)
                                    zone.AlertLevel = -1;

                                zoneDataList.Add(zone);
                            }
                        }
                    }
                }
            }
            return zoneDataList;
        }

        public override void ApplySettings(SlaveCurveSettings newSettings, SettingsActions actions)
        {
            var oldSettings = settings;
            // The clone becomes the stored settings, and the FFT fields below are written into it
            // rather than into newSettings.
            settings = newSettings.Clone();
            // A change of DataId, InspectraId or AdvanceId makes the existing data invalid.
            bool clearData = oldSettings.DataId != Settings.DataId || oldSettings.InspectraId != Settings.InspectraId || oldSettings.AdvanceId != Settings.AdvanceId;

            if (settings is FFTSlaveCurveSettings fSettings)
            {
                var newFFTSettings = fSettings;
                // Input mode and start length come from the view, not from the passed settings.
                // They are written into the clone stored in settings, which is compared with the
                // old settings.
                fSettings.CalculationSettings.InputMode = slaveManager.View.GetInputMode();
                fSettings.CalculationSettings.StartLength = slaveManager.View.GetStartLength(settings.CurveId);
                clearData = clearData || (oldSettings is FFTSlaveCurveSettings oldFFTSettings && oldFFTSettings.CalculationSettings.InputMode != newFFTSettings.CalculationSettings.InputMode);
                // Any input mode other than Hann1 also requests recalculation, even when it is
                // unchanged.
                clearData = clearData || (FFTSettings.CalculationSettings.InputMode != InputModes.Hann1);
            }

            // Flags are only ever set to true here, never cleared, so earlier requests in actions
            // survive.
            if (clearData)
            {
                actions.calcPaintData = true;
                actions.invalidateChart = true;
            }

            // The common step receives the passed newSettings and the previous settings, while
            // settings already holds the clone.
            ApplySettingsCommon(newSettings, oldSettings, actions);
        }

        /// <summary>
        /// Copies only the band function. A change requests recalculation and clearing of all data;
        /// an equal value leaves actions untouched.
        /// </summary>
        public void ApplyBandFunctionSettings(ValueSlaveCurveSettings newSettings, SettingsActions actions)
        {
            if (Settings.BandFunction != newSettings.BandFunction)
            {
                Settings.BandFunction = newSettings.BandFunction;
                actions.calcPaintData = true;
                actions.clearAllData = true;
            }
        }

        public bool BandIsVisible(int bandNumber)
        {
            return slaveManager.View.BandIsVisible(GetCurveId(), bandNumber);
        }

        public void VisualizeBand(bool visible, int bandNumber)
        {
            slaveManager.View.VisualizeBand(GetCurveId(), visible, bandNumber);
        }

        /// <summary>
        /// Returns double.MinValue with ok false when there is no paint data, no samples or a
        /// non-positive delta. The bounds become indices through settings.DeltaBase. For example,
        /// delta 0.5 and bounds 1.2..3.1 give ceil(2.4) = 3 to floor(6.2) = 6.
        /// </summary>
        public double GetMaxFFTValue(double lowerBound, double upperBound, out bool ok)
        {
            double max = double.MinValue;
            ok = false;
            if (paintData == null)
                return max;
            if (paintData.GetDataLength() <= 0)
                return max;
            double base_delta = settings.DeltaBase;
            if (base_delta <= 0)
                return max;
            GetLowerAndUpperIndices(lowerBound, upperBound, base_delta, out var indexLow, out var indexUpp);
            var data = paintData.GetData();
            for (int i = indexLow; i <= indexUpp; i++)
            {
                max = Math.Max(max, data[i]);
            }
            // ok stays false when the index range is empty, because max is then never updated.
            if (max != double.MinValue)
                ok = true;
            return max;
        }

        /// <summary>
        /// Mirrors GetMaxFFTValue, returning double.MaxValue with ok false in the same cases.
        /// </summary>
        public double GetMinFFTValue(double lowerBound, double upperBound, out bool ok)
        {
            double min = double.MaxValue;
            ok = false;
            if (paintData == null)
                return min;
            if (paintData.GetDataLength() <= 0)
                return min;
            double base_delta = settings.DeltaBase;
            if (base_delta <= 0)
                return min;
            GetLowerAndUpperIndices(lowerBound, upperBound, base_delta, out var indexLow, out var indexUpp);
            var data = paintData.GetData();
            for (int i = indexLow; i <= indexUpp; i++)
            {
                min = Math.Min(min, data[i]);
            }
            if (min != double.MaxValue)
                ok = true;
            return min;
        }

        /// <summary>
        /// Lower rounds up and upper rounds down, so only samples inside the bounds count. The
        /// upper index is clamped to the data, the lower one to at most the data length. If the
        /// range holds no sample, indexLow ends above
        /// indexUpp and the loop scans nothing.
        /// </summary>
        private void GetLowerAndUpperIndices(double lowerBound, double upperBound, double deltaBase, out int indexLow, out int indexUpp)
        {
            indexLow = (int)Math.Ceiling(lowerBound / deltaBase);
            if (indexLow < 0)
                indexLow = 0;
            if (indexLow > paintData.GetDataLength())
                indexLow = paintData.GetDataLength();
            indexUpp = (int)Math.Floor(upperBound / deltaBase);
            if (indexUpp < 0)
                indexUpp = 0;
            if (indexUpp >= paintData.GetDataLength())
                indexUpp = paintData.GetDataLength() - 1;
        }

        /// <summary>
        /// FFT mode reads FFTSlaveCurveSettings. Any other mode is expected to be the cyclic
        /// process mode, which is asserted in debug builds, and reads CycleSlaveCurveSettings.
        /// </summary>
        public static SpectrumSlaveCurve LoadFromXml(SlaveGraphManager manager, XmlNode node)
        {
            ValueSlaveCurveSettings settings;
            switch (manager.View.Mode)
            {
                case OperatingMode.FFT:
                    settings = FFTSlaveCurveSettings.LoadFromXml(node);
                    break;

                default:
                    Debug.Assert(manager.View.Mode == OperatingMode.CyclicProcess);
                    settings = CycleSlaveCurveSettings.LoadFromXml(node);
                    break;
            }

            var curve = new SpectrumSlaveCurve(manager, settings);
            return curve;
        }
        #endregion //FFT
    }
}
