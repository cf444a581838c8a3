/*
 * Keeps one spectrum or cycle curve of the FFT view up to date: it binds the data, advance and
 * InSpectra channels named in its settings, reads new samples or server results up to a given
 * time, and turns each resulting spectrum into a CurveData plane. Planes computed locally come
 * back from FFTCalculator through OnNewResult, and server planes are built in
 * OnNewInspectraResult; both go into newData. AddNewData, AddNewestData or ReplaceNewestData then
 * move them into paintData and sortedPaintData, or into pauseData while the manager is paused, and
 * the painter draws sortedPaintData. ApplySettings compares old and new settings and reports the
 * work needed through SettingsActions flags, and UpdateFreq recomputes DeltaBase and MaxFreq from
 * the settings and server information. Static helpers load settings from XML and map FFT curve
 * settings to and from InSpectra spectrum calculation properties.
 */
using qualelia.Client.Data;
using qualelia.View.FFT.Properties;
using qualelia.Logging;
using cytaRio.Shared;
using cytaRio.Shared.Inspectra;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Xml;
using System.Runtime.InteropServices;
using qualelia.FFT.Managed;
using ViewMode = qualelia.View.FFT.FFTView.ViewMode;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Implements ICalcClient so an FFTCalculator can deliver its results through OnNewResult, and
    /// IDisposable so the calculator and the channel references it holds are released.
    /// </summary>
    public class Curve : ICalcClient, IDisposable, ICurve
    {
        private readonly Manager        manager;
        /// <summary>
        /// Channel infos for the data, advance and InSpectra ids. Each holds a provider reference:
        /// UpdateChannelInfo and SetChannelInfo release the old one when the id changes, and
        /// RemoveChannelReferences releases whatever remains on Dispose.
        /// </summary>
        private IChannelInfo2           iData;
        private IChannelInfo2           iAdvance;
        private IChannelInfo2           iInspectra;
        /// <summary>
        /// Retriever over the advance channel's history. It is created by ApplySettings only in
        /// Angle input mode with a valid advance channel and is null otherwise.
        /// GetSynchronizedAdvanceId averages it over a plane's time range.
        /// </summary>
        private IDataRetriever          advanceHistoryBuffer;
        /// <summary>
        /// Calculation information fetched for InspectraId by InitInformationFromServer, or null
        /// without an InSpectra id. Its runtime type (spectrum or cycle, teach or not, with band
        /// metadata or not) decides many of the properties below.
        /// </summary>
        private CalculationInformation  informationFromServer;
        /// <summary>
        /// Fill factor returned by the last AddTimeData, AddSpeedData or AddLengthData call. Every
        /// channel change resets it to 0.
        /// </summary>
        private float                   fctFill;

        /// <summary>
        /// Draws sortedPaintData. It is recreated whenever the curve style or the contour layout
        /// mode changes.
        /// </summary>
        public Painter                  painter;
        /// <summary>
        /// Exists only for FFT curves without an InSpectra id. Server-backed curves receive ready
        /// spectra as results, so the InspectraId setter disposes this calculator when an id is
        /// set.
        /// </summary>
        private FFTCalculator           calculator;
        /// <summary>
        /// Planes that have arrived but are not yet shown, oldest first. Every new plane must have
        /// a later CenterTime than the last queued or painted plane, and the list never grows
        /// beyond PlaneCountSetting.
        /// </summary>
        private readonly LinkedList<CurveData>
                                        newData;
        /// <summary>
        /// Shown planes in arrival order, oldest first. The order here decides which plane is
        /// dropped when the plane limit is reached.
        /// </summary>
        private readonly LinkedList<CurveData>
                                        paintData;
        /// <summary>
        /// The same planes as paintData, ordered by the layout's CurveDataComparer. Every add to or
        /// removal from paintData is mirrored here, so the painter and record lookups see exactly
        /// the shown planes.
        /// </summary>
        private SortedSet<CurveData>    sortedPaintData;
        /// <summary>
        /// Planes collected while the manager is paused. UnPause moves them into paintData.
        /// </summary>
        private readonly LinkedList<CurveData>
                                        pauseData;
        /// <summary>
        /// Sample positions where the next data, advance and InSpectra reads begin. A value of -1
        /// means no position is known yet, so the read starts at the beginning of whatever data is
        /// available.
        /// </summary>
        private long lastTimeRefData = -1;
        private long lastTimeRefAdvance = -1;
        private long lastTimeRefInspectra = -1;

        /// <summary>
        /// Last channel timebases seen while reading. Their starting value of -1 makes the first
        /// read always push the channel's actual timebase into the settings.
        /// </summary>
        private long lastTimeBaseData = -1;
        private long lastTimeBaseAdvance = -1;


        /// <summary>
        /// Highest x value of the spectrum as computed by UpdateFreq and exposed as MaxFreq.
        /// </summary>
        private double maxBase;
        /// <summary>
        /// While true, the InspectraId setter does not create a calculator. It is true during
        /// construction and after Dispose.
        /// </summary>
        private bool bDoNotCreateCalculator;
        
        /// <summary>
        /// Every x value is measured from 0, so bin index i lies at i * DeltaBase.
        /// </summary>
        public double      MinBase { get { return 0.0; } }

        /// <summary>
        /// With createChannels false (as the XML loaders use it) no channel references are taken
        /// and UpdateFreq is not run, so DataId and the other ids take effect only after a later
        /// ApplySettings or id assignment.
        /// </summary>
        public Curve(Manager manager, CurveSettings settings, bool createChannels)
        {
            // Set first so that assigning InspectraId below does not create a calculator; the
            // constructor creates one itself further down.
            bDoNotCreateCalculator = true;
            this.manager = manager;
            Settings = settings;
            newData = new LinkedList<CurveData>();
            paintData = new LinkedList<CurveData>();
            // The comparer is built from a copy of the layout settings. A SortedSet keeps the
            // comparer it was created with, so OnSortingSettingsChanged has to rebuild the set.
            sortedPaintData = new SortedSet<CurveData>(
                new CurveDataComparer
                    (manager.LayoutManager.CreateSettings()));
            pauseData = new LinkedList<CurveData>();
            // In contour layout the painter is always a contour painter, whatever style the curve
            // settings hold.
            bool contourMode = manager.LayoutManager.LayoutMode == LayoutMode.Contour;
            painter = Painter.Create(manager, this,
                contourMode ? qualelia.View.FFT.CurveStyle.Contour : CurveStyle);


            // Assigning the ids binds the channels and copies their timebases into the settings;
            // UpdateFreq then derives DeltaBase and MaxFreq from them.
            if (createChannels)
            {
                DataId = settings.DataId;
                InspectraId = settings.InspectraId;
                AdvanceId = FFTSettings != null ? FFTSettings.AdvanceId : "";
                UpdateFreq();
            }
            // Reset here because the id setters above may have left a value from the channel
            // updates.
            fctFill = 0;

            // Cycle curves have no FFT settings and never get a calculator. FFT curves bound to
            // InSpectra get their spectra from the server instead.
            bDoNotCreateCalculator = FFTSettings == null;
            if (!bDoNotCreateCalculator && !IsInspectraCurve)
            {
                calculator = new FFTCalculator(this, FFTSettings.CalcSettings, manager.View.OfflineHost);
            }
        }

      
        /// <summary>
        /// Releases the calculator and all channel references. The curve is not meant to receive
        /// data afterwards.
        /// </summary>
        public void Dispose()
        {
            // Must come before clearing InspectraId, or the setter would build a new calculator
            // for an empty id.
            bDoNotCreateCalculator = true;
            DataId = "";
            AdvanceId = "";
            InspectraId = "";
            informationFromServer = null;
            if (calculator != null)
                calculator.Dispose();

            // Clearing the ids above has already gone through UpdateChannelInfo; this releases any
            // channel infos still held and nulls the fields.
            RemoveChannelReferences();
        }

        /// <summary>
        /// Collects the ids of the channel infos still held and releases them in one
        /// RemoveReferences call. No provider call is made when none is held.
        /// </summary>
        private void RemoveChannelReferences()
        {
            var ids = new List<string>(3);
            if (iData != null)
                ids.Add(iData.Id);
            if (iAdvance != null)
                ids.Add(iAdvance.Id);
            if (iInspectra != null)
                ids.Add(iInspectra.Id);

            if (ids.Count > 0)
                manager.View.Provider.RemoveReferences(ids.ToArray());
            iData = null;
            iAdvance = null;
            iInspectra = null;
        }

        public string Info
        {
            get { return informationFromServer == null ? String.Empty : informationFromServer.Info; }
        }

        public SpectrumCalculationInformation SpectrumCalculationInfo
        {
            get { return informationFromServer as SpectrumCalculationInformation; }
        }

        public CycleCalculationInformation CycleCalculationInfo
        {
            get { return informationFromServer as CycleCalculationInformation; }
        }
        
        public ITeachCalculationInformation TeachCalculationInformation
        {
            get { return informationFromServer as ITeachCalculationInformation; }
        }

        /// <summary>
        /// Takes the band count from the spectrum information, otherwise from the cycle
        /// information, and returns 0 when neither is present.
        /// </summary>
        public int MaximumBandNumber
        {
            get
            {
                SpectrumCalculationInformation scInfo = SpectrumCalculationInfo;
                return scInfo == null ? CycleCalculationInfo?.MaximumBandNumber ?? 0 : scInfo.MaximumBandNumber;
            }
        }

        /// <summary>
        /// Absolute is the default when no server information is loaded.
        /// </summary>
        public InspectraEventMode EventMode
        {
            get { return informationFromServer == null ? InspectraEventMode.Absolute : informationFromServer.EventMode; }
        }

        /// <summary>
        /// Falls back to Default unless the server information is teach information.
        /// </summary>
        public InspectraTeachReferenceForLimits TeachReferenceForLimits
        {
            get
            {
                return TeachCalculationInformation == null ? 
                    InspectraTeachReferenceForLimits.Default : 
                    TeachCalculationInformation.ReferenceForLimits;
            }
        }

        public IBandMetadata BandMetadata
        {
            get { return informationFromServer as IBandMetadata; }
        }

        public ProfileBaseType LastProfileType { get; private set; }

        /// <summary>
        /// Cycle curves have no FFT settings and report Time.
        /// </summary>
        public FFTInputMode InputMode
        {
            get { return FFTSettings == null ? FFTInputMode.Time : FFTSettings.CalcSettings.InputMode; }
        }

        /// <summary>
        /// Sets the curve id from a stored string. An unparsable or empty string gives Guid.Empty,
        /// which is replaced by a fresh Guid, so the id is never empty after loading.
        /// </summary>
        private void OverruleId(string id)
        {
            Guid g;
            Guid.TryParse(id, out g);
            Settings.CurveId = g;

            if (g == Guid.Empty)
            {
                Settings.CurveId = Guid.NewGuid();
            }
        }

        public Guid GetCurveId()
        {
            return Settings.CurveId;
        }

        /// <summary>
        /// Updates the max freq and delta base values of the curve, and returns true if anything changed.
        /// </summary>
        public bool UpdateFreq()
        {
            // The old values are kept so the return value can report whether either one changed.
            double oldMaxFreq = maxBase;
            double oldDeltaBase = DeltaBase;

            // Note1: FFTSpectrum is based on FFT spectrum calculation (though not FFT spectrum)
            // this includes CEP spectrum calculation, to distinguish CEP, we added check for this.
            // different between FFT and CEP is:
            // X-axis value, RPM or sec and
            // X-axis max points.
            if (FFTSettings != null && !manager.BandSpectrum)
            {
                // An inactive FFT curve keeps its previous DeltaBase and maxBase.
                if (IsActive())
                {
                    if (FFTSettings.CalcSettings.InputMode == FFTInputMode.Time)
                    {
                        SpectrumCalculationInformation scInfo = informationFromServer as SpectrumCalculationInformation;

                        //CEP bands has different spectra: direct spectrum output from inspectra
                        if (scInfo != null && scInfo.CalculationProperties.IsCep)
                        {
                            // CEP example: an input timebase of 10000 gives DeltaBase 0.001. With
                            // 401 lines, maxBase is 0.001 * 400 = 0.4.
                            DeltaBase = scInfo.FFTInputTimebase / 1e7;
                            maxBase = DeltaBase * (scInfo.CalculationProperties.NumberOfLines - 1);
                        }
                        //FFTSpectrum
                        else
                        {
                            double totalSensorTime;
                            // The server's input timebase is preferred when positive. Otherwise
                            // the data channel's own timebase is used, which needs iData to be
                            // set.
                            if (scInfo != null && scInfo.FFTInputTimebase > 0)
                                totalSensorTime = 1e7 / ((SpectrumCalculationInformation)informationFromServer).FFTInputTimebase;
                            else
                                totalSensorTime = 1e7 / iData.Channel.Timebase;
                            // Example: a timebase of 10000 gives totalSensorTime 1e7 / 10000 =
                            // 1000. With ResData 4096, DeltaBase is 1000 / 4096 ≈ 0.244.
                            DeltaBase = totalSensorTime / FFTSettings.CalcSettings.ResData;
                            // With UseAllBins the axis ends at half of totalSensorTime (1000 gives
                            // 500); otherwise it ends at totalSensorTime / 2.56 (1000 gives
                            // 390.625).
                            maxBase = totalSensorTime / (FFTSettings.UseAllBins ? 2 : 2.56);

                            //freq units: cpm/rpm
                            if (scInfo != null && scInfo.CalculationProperties.FrequencyUnitInCPM)
                            {
                                // With the frequency unit in CPM both values are scaled by 60, so
                                // 390.625 becomes 23437.5.
                                DeltaBase *= 60;
                                maxBase *= 60;
                            }
                        }
                    }
                    else
                    {
                        // FFTSpectrum:
                        // by definition the cep spectrum always outputs data directly using the timebase
                        // by definition cep timebase of spectrum starts at zero and goes up
                        SpectrumCalculationInformation scInfo = informationFromServer as SpectrumCalculationInformation;
                        if (scInfo != null && scInfo.CalculationProperties.IsCep)
                        {
                            // CEP output in angle or length mode is indexed by line, so bins are
                            // one unit apart. For example, 400 lines give maxBase 399.
                            DeltaBase = 1;
                            maxBase = scInfo.CalculationProperties.NumberOfLines - 1;
                        }
                        else
                        {
                            // Example: ResLength 0.01 gives an axis length of 100. With ResData
                            // 1024, DeltaBase is 100 / 1024 ≈ 0.098 and maxBase is 100 / 2.56 =
                            // 39.0625, or 50 with UseAllBins.
                            double totalAxisLength = 1 / FFTSettings.CalcSettings.ResLength;
                            DeltaBase = totalAxisLength / FFTSettings.CalcSettings.ResData;
                            maxBase = totalAxisLength / (FFTSettings.UseAllBins ? 2 : 2.56);
                        }
                    }
                }
            }
            else if (!manager.BandSpectrum)
            {
                // Note2: CycleSpectrum
                // Cycle spectrum info will be initalized before this point (in manager.cs) 
                // Cycle spectrum's non-active is not allowed
                maxBase = CycleSettings.Properties.RealNrSamplesPerCycle;
                // Cycle curves use one unit per sample, and the axis ends at the number of samples
                // per cycle.
                DeltaBase = 1;
            }
            else
            {
                // This is true if we are a band spectrum
                int nbOfBands = (informationFromServer as IBandMetadata)?.BandMetadata.Count ?? 0;
                // Band spectra place one band per unit. For example, 8 bands give maxBase 7, while
                // zero or one band still gives 1, so the axis never has zero length.
                maxBase = Math.Max(1, nbOfBands - 1);
                DeltaBase = 1;
            }

            // Reports a change in either value, so callers know when the axis has to be rescaled.
            return maxBase != oldMaxFreq || DeltaBase != oldDeltaBase;
        }

        /// <summary>
        /// Returns a copy, so callers can edit it and pass it back through ApplySettings.
        /// </summary>
        public CurveSettings CreateSettings()
        {
            return Settings.Clone();
        }

        /// <summary>
        /// Replaces the settings with a copy of newSettings, rebinds channels, recomputes the axis,
        /// and records in actions which clearing, recalculating or layout steps the caller must do.
        /// Flags are only ever set here, never cleared. The old settings are compared field by
        /// field to decide which steps are needed.
        /// </summary>
        public void ApplySettings(CurveSettings newSettings, SettingsActions actions, bool bUpdateBandZones)
        {
            // The offline host needs every sample, so DoNotSkipSamples is forced on the incoming
            // settings before the copy is made.
            FFTCurveSettings newfcSettings = newSettings as FFTCurveSettings;
            if (newfcSettings != null)
                newfcSettings.CalcSettings.DoNotSkipSamples = manager.View.OfflineHost;
            bool notContourMode = manager.LayoutManager.LayoutMode != LayoutMode.Contour;
            CurveSettings oldCS = Settings;
            FFTCurveSettings oldFCS = oldCS as FFTCurveSettings;
            // A clone is stored, so later changes to newSettings by the caller do not affect this
            // curve.
            Settings = newSettings.Clone();

            //apply new calc settings
            if (FFTSettings != null && !oldFCS.CalcSettings.Equals(FFTSettings.CalcSettings))
            {
                // Any change in the calculation settings makes existing data useless, so
                // everything is cleared and the chart repainted.
                actions.clearAllData = true;
                actions.invalidateChart = true;
            }

            // Rebinding the channels also copies their timebases into the new settings. UpdateFreq
            // must run after this, because it reads the channel timebase and the input mode.
            DataId = Settings.DataId;
            AdvanceId = FFTSettings != null ? FFTSettings.AdvanceId : String.Empty;
            InspectraId = Settings.InspectraId;
            UpdateFreq();


            //apply new averaging setting
            if (FFTSettings != null)
            {
                // The calculator's averaging count is derived from the user settings. With
                // averaging enabled it is at least 2 (an AverageCount of 1 becomes 2); with
                // averaging disabled it is 1.
                FFTSettings.CalcSettings.AveragingCount = FFTSettings.EnableAveraging ? Math.Max(2, FFTSettings.AverageCount) : 1;
            }

            // These checks decide whether existing planes are invalid. If any one is true, every
            // buffer is cleared and the read positions are reset below.
            bool changeTriggersRedraw = oldCS.DataId != Settings.DataId;
            changeTriggersRedraw |= oldCS.InspectraId != Settings.InspectraId;
            // for banddetail the bandcurvefunctions triggers a redraw
            changeTriggersRedraw |= oldCS.BandCurveFunction != Settings.BandCurveFunction;
            changeTriggersRedraw |= !oldCS.BandFunctionDifferenceConfig.EqualsNotOverride(Settings.BandFunctionDifferenceConfig);

            // Changes to the timebase, sensor or spectrum type, or the input mode alter how bins
            // are scaled or placed, so existing planes no longer match.
            if (FFTSettings != null)
            {
                changeTriggersRedraw |= oldFCS.CalcSettings.InputMode != FFTSettings.CalcSettings.InputMode;
                // When advanceId is of no use no need to trigger a redraw.
                changeTriggersRedraw |= (FFTSettings.CalcSettings.InputMode != FFTInputMode.Time && 
                               oldFCS.AdvanceId != FFTSettings.AdvanceId);
                changeTriggersRedraw |= oldFCS.SensorType != FFTSettings.SensorType;
                changeTriggersRedraw |= oldFCS.SpectrumType != FFTSettings.SpectrumType;   // For spectrum integralpolygon
                // changing something between time and phasor mode influences things also
                changeTriggersRedraw |= oldFCS.CalcSettings.TbData != FFTSettings.CalcSettings.TbData;
                changeTriggersRedraw |= oldFCS.CalcSettings.TbAdvance != FFTSettings.CalcSettings.TbAdvance;

                // Compares the old and new advance scaling factors. For example, switching the
                // advance unit to one resolved as HertzInCpm changes the factor from 1 to 1/60.
                changeTriggersRedraw |= GetAdvanceScalingFactorToUse(oldFCS.CalcSettings.InputMode,
                                                                     oldFCS.AdvanceUnit,
                                                                     oldFCS.AdvanceId,
                                                                     manager.View.ViewHost3) !=
                                        GetAdvanceScalingFactorToUse(FFTSettings.CalcSettings.InputMode,
                                                                     FFTSettings.AdvanceUnit,
                                                                     FFTSettings.AdvanceId,
                                                                     manager.View.ViewHost3);
            }
            // The calculator is told whether its buffered data must be dropped.
            if (calculator != null && FFTSettings != null)
            {
                calculator.ApplySettings(FFTSettings.CalcSettings, changeTriggersRedraw);
            }
            // After a redraw-triggering change every plane and every read position is reset, so
            // the next AdvanceTime starts at the beginning of the available data.
            if (changeTriggersRedraw)
            {
                actions.calcPaintData = true;
                actions.invalidateChart = true;
                actions.clearAllData = true;
                actions.clearAllDataOffline = true;

                //triggered redraw
                ClearPaintData();
                ResetAdvanceParameters();
            }

            // The painter is rebuilt when the style changes. In contour layout it is also rebuilt
            // whenever the stored style is not Contour, so the contour painter is recreated on
            // each ApplySettings in that case.
            if (oldCS.CurveStyle != Settings.CurveStyle ||
                (!notContourMode && oldCS.CurveStyle != qualelia.View.FFT.CurveStyle.Contour))
            {
                painter = Painter.Create(manager, this,
                    !notContourMode ? qualelia.View.FFT.CurveStyle.Contour : newSettings.CurveStyle);
                actions.invalidateChart = true;
                actions.calcPaintData = true;
            }

            if (oldCS.FillStyle != Settings.FillStyle)
            {
                actions.calcPaintData = true;
                actions.invalidateChart = true;
            }

            // Only the first curve on a value axis gives that axis its colour.
            if (oldCS.ColorIndex != Settings.ColorIndex)
            {
                AxisValue axis = manager.AcManager.GetValueAxis(this);
                if (manager.AcManager.IsFirst(this, axis))
                {
                    axis.ColorIndex = Settings.ColorIndex;
                    actions.invalidateAxes = true;
                }

                actions.calcPaintData = true;
                actions.invalidateChart = true;
            }

            // Hiding a curve or changing line visibility affects the whole layout, not only this
            // curve's drawing.
            if (oldCS.Hidden != Settings.Hidden)
            {
                actions.FullLayout = true;
            }
            if (oldCS.ImproveVisibilityOfCurvesIfNoFill != Settings.ImproveVisibilityOfCurvesIfNoFill)
            {
                actions.FullLayout = true;
            }

            // The advance history is needed only in Angle mode with a bound advance channel. It is
            // created again when the mode or advance id changed or none exists yet, and dropped in
            // every other case.
            if (FFTSettings != null &&
                !String.IsNullOrEmpty(AdvanceId) &&
                iAdvance != null &&
                FFTSettings.CalcSettings.InputMode == FFTInputMode.Angle)
            {
                if (oldFCS.CalcSettings.InputMode != FFTSettings.CalcSettings.InputMode ||
                    oldFCS.AdvanceId != FFTSettings.AdvanceId ||
                    advanceHistoryBuffer == null)
                {
                    advanceHistoryBuffer = manager.View.CreateDataRetriever(iAdvance);
                }
            }
            else
            {
                advanceHistoryBuffer = null;
            }

            // A new InSpectra id brings new server information and bands, so zones and band
            // metadata are synchronized with the server.
            if (IsInspectraCurve && oldCS.InspectraId != Settings.InspectraId)
            {
                InitInformationFromServer();
                if (bUpdateBandZones)
                    manager.ZoneManager.UpdateBandZones(false);
                CurveSettings.SyncBandsWithServer(Settings, manager.View);
            }

            // A changed advance channel can change what the order button offers.
            if (FFTSettings != null && oldFCS.AdvanceId != FFTSettings.AdvanceId)
            {
                manager.View.UpdateOrderButton();
            }
        }

        /// <summary>
        /// False when the curve cannot be calculated in the current view. The input mode must match
        /// the manager's main input mode, locally computed FFTs need a supported resolution and
        /// order setting, and cycle curves must be InSpectra curves.
        /// </summary>
        public bool SettingsOK
        {
            get
            {
                if (FFTSettings != null)
                {
                    FFTInputMode mydomain = FFTSettings.CalcSettings.InputMode;

                    // should not differ with main domain
                    if (mydomain != manager.MainInputMode)
                        return false;

                    // check settings on line/rpm mode
                    if (!IsInspectraCurve)
                    {
                        // 1 << 17 is 131072. ResData up to 131072 is accepted; 262144 is rejected.
                        if (FFTSettings.CalcSettings.ResData > 1 << 17)
                            return false;
                        // Angle input mode is accepted only with the order type Off.
                        if (mydomain == FFTInputMode.Angle && FFTSettings.CalcSettings.OrderType != FFTOrderType.Off)
                            return false;
                    }
                }
                else if (CycleSettings != null)
                {
                    // Cycle curves have no local calculator, so without an InSpectra id they
                    // cannot produce data.
                    if (!IsInspectraCurve)
                        return false;
                }
               
                return true;
            }
        }

        /// <summary>
        /// A SortedSet cannot change its comparer, so a new set is built with a comparer over a
        /// copy of the new layout settings, and all current planes are inserted again.
        /// </summary>
        public void OnSortingSettingsChanged(LayoutSettings ls)
        {
            SortedSet<CurveData> newSortedData = new SortedSet<CurveData>(
                new CurveDataComparer(
                    ls.Clone()));
            foreach (CurveData cData in sortedPaintData)
            {
                newSortedData.Add(cData);
            }
            sortedPaintData = newSortedData;
        }

        /// <summary>
        /// Builds the value-axis unit label. A decibel scale gives the decibel text, followed by "
        /// %" when amplitudes are scaled in percent. A percentage scaling alone gives "%".
        /// Otherwise the curve's value unit is used.
        /// </summary>
        public string GetSpectrumUnit()
        {
            string unit;
            AxisValue axis = manager.AcManager.GetValueAxis(this);
            if (axis.Scale.Type == ScaleType.DecibelAmpl)
            {
                unit = Resources.Decibel;
                if (IsPercentageAmplitudeScaling)
                    unit += " %";
            }
            else if (IsPercentageAmplitudeScaling)
            {
                unit = "%";
            }
            else
            {
                GetValueUnit(out unit);
            }
            return unit;
        }

        /// <summary>
        /// True for both the 100 % and the 200 % amplitude scaling of the curve's value axis.
        /// </summary>
        public bool IsPercentageAmplitudeScaling
        {
            get
            {
                var axis = manager.AcManager.GetValueAxis(this);
                return axis.AmplitudeScalingToUse == InspectraAmplitudeScaling.Percentage100 ||
                       axis.AmplitudeScalingToUse == InspectraAmplitudeScaling.Percentage200;
            }
        }

        public InspectraAnalogSignalFunction BandCurveFunction
        {
            get { return Settings.BandCurveFunction; }
        }

        public cytaRio.Shared.Inspectra.CurveData.DifferenceConfig BandFunctionDifferenceConfig
        {
            get { return Settings.BandFunctionDifferenceConfig; }
        }


        public CurveSettings Settings { get; private set; }

        /// <summary>
        /// Null for cycle curves. Many members below use this to tell FFT curves from cycle curves.
        /// </summary>
        public FFTCurveSettings FFTSettings
        {
            get
            {
                return Settings as FFTCurveSettings;
            }
        }

        /// <summary>
        /// Null for FFT curves.
        /// </summary>
        public CycleCurveSettings CycleSettings
        {
            get
            {
                return Settings as CycleCurveSettings;
            }
        }

        /// <summary>
        /// Never returns null; a fresh empty list is returned when no settings or metadata exist.
        /// </summary>
        public List<ViewBandMetadata> ViewBandMetadata
        {
            get
            {
                return Settings?.BandMetadata ?? new List<ViewBandMetadata>();
            }
        }
        
        /// <summary>
        /// The number of planes currently shown. RecordToSortedPaintDataIndex uses it to map record
        /// numbers.
        /// </summary>
        public int NbVisualPlanes
        {
            get { return paintData.Count; }
        }

        public int ColorIndex
        {
            get { return Settings.ColorIndex; }
            set { Settings.ColorIndex = value; }
        }

        public CurveStyle CurveStyle
        {
            get { return Settings.CurveStyle; }
        }

        /// <summary>
        /// Line-style curves are never filled, whatever fill style is stored.
        /// </summary>
        public FillStyle FillStyle
        {
            get { return Settings.CurveStyle == qualelia.View.FFT.CurveStyle.Lines ? FillStyle.None : Settings.FillStyle; }
        }

        public double MaxFreq
        {
            get { return maxBase; }
        }

        public double DeltaBase { get; private set; }

        public double GetDeltaBase()
        {
            return DeltaBase;
        }

        public float FillFactor
        {
            get { return fctFill; }
        }

        /// <summary>
        /// A curve is InSpectra-backed exactly when it has a non-empty InSpectra id. This decides
        /// between reading server results and local calculation.
        /// </summary>
        public bool IsInspectraCurve
        {
            get { return !String.IsNullOrEmpty(InspectraId); }
        }

        public bool  Hidden
        {
            get { return Settings.Hidden; }
        }
        
        /// <summary>
        /// The description depends on whether the manager shows a band spectrum.
        /// </summary>
        public string GetDescription()
        {
            IChannelIdParser parser = manager.View.ChannelParser;
            return Settings.GetDescription(parser, manager.BandSpectrum);
        }

        public string      GetSignalText()
        {
            return CurveSettings.GetSignalText(manager.View.ChannelParser, Settings);
        }

        public string      GetSignalName()
        {
            return (iData != null && iData.Channel != null) ? iData.Channel.Name ?? "" : String.Empty;
        }
        /// <summary>
        /// Gets the signal comment 1.
        /// </summary>
        public string GetSignalComment1()
        {
            return (iData != null && iData.Channel != null) ? iData.Channel.Comment1 ?? "" : string.Empty;
        }
        /// <summary>
        /// Gets the signal comment 2.
        /// </summary>
        public string GetSignalComment2()
        {
            return (iData != null && iData.Channel != null) ? iData.Channel.Comment2 : string.Empty;
        }


        public string GetInSpectraModuleName()
        {
            if (informationFromServer == null)
                return string.Empty;
            string moduleName = informationFromServer.ModuleName;
            if (String.IsNullOrEmpty(moduleName))
                moduleName = String.Empty; //is already empty
            return moduleName; //empty or filled module name
        }

        /// <summary>
        /// Teach properties are taken from the cycle information first and then from the spectrum
        /// information. When neither has them, the event numbers come from the generic table
        /// instead.
        /// </summary>
        public List<int> GetEventNumbersForShowingLimitCurves(InspectraAnalogSignalFunction bandFunction)
        {
            ITeachProperties teachCalcProp = CycleCalculationInfo?.CalculationProperties as ITeachProperties ??
                SpectrumCalculationInfo?.CalculationProperties as ITeachProperties;

            if (teachCalcProp != null)
                return GetEventNumbersForShowingLimitCurvesInternal(bandFunction, teachCalcProp);

            // Without teach properties the generic maximum and minimum event numbers for the event
            // mode are returned.
            return GetEventNumbersForShowingLimitCurvesInternal(bandFunction);
        }

        /// <summary>
        /// Returns two event numbers, maximum first and then minimum, for the monitoring mode that
        /// matches bandFunction and the current event mode.
        /// </summary>
        private List<int> GetEventNumbersForShowingLimitCurvesInternal(InspectraAnalogSignalFunction bandFunction)
        {
            var eventNumbers = new List<int>();

            bool cycle = CycleSettings != null;

            // The band function is mapped to the monitoring mode that the event number table is
            // keyed by.
            InspectraTeachMonitoringMode monitoringMode = AnalogFunctionToMonitoringMode.GetMonitoredAnalogFunction(bandFunction);
            int eventNrMax = EventNumbers.GetEventNumber(EventMode, monitoringMode, false, cycle);
            int eventNrMin = EventNumbers.GetEventNumber(EventMode, monitoringMode, true, cycle);
            
            eventNumbers.Add(eventNrMax);
            eventNumbers.Add(eventNrMin);

            return eventNumbers;
        }

        /// <summary>
        /// Returns the maximum and minimum limit event numbers from the teach table. The list is
        /// empty when the monitoring mode does not show limit curves.
        /// </summary>
        private List<int> GetEventNumbersForShowingLimitCurvesInternal(InspectraAnalogSignalFunction bandFunction,
            ITeachProperties teachPr)
        {
            var eventNumbers = new List<int>();
            bool limitCurves = false;

            // In a band spectrum, limit curves are shown only for the band function that the teach
            // monitoring mode monitors, given the last profile type.
            if(manager.BandSpectrum)
            {
                if(MonitoringModeToAnalogFunction.GetMonitoredAnalogFunction(teachPr.MonitoringMode, LastProfileType) == 
                    bandFunction)
                {
                    limitCurves = true;
                }
            }
            else if(teachPr.MonitoringMode == InspectraTeachMonitoringMode.MaxOfMinAndMaxLimits ||
                teachPr.MonitoringMode == InspectraTeachMonitoringMode.MaxLimit || 
                teachPr.MonitoringMode == InspectraTeachMonitoringMode.MinLimit || 
                teachPr.MonitoringMode == InspectraTeachMonitoringMode.RmsDeviationFromBandReference)
            {
                limitCurves = true;
            }
            
            bool cycle = CycleSettings != null;

            if(limitCurves)
            {
                // Absolute event mode uses the plain max and min limits; relative mode uses the
                // RMS deviation max and min limits.
                if(EventMode == InspectraEventMode.Absolute)
                {
                    int maxLimitNr = TeachEventNumbers.GetInstance(cycle).
                        GetEventNumber(InspectraEventMode.Absolute,
                        teachPr.MonitoringMode,
                        BandEventType.Max);
                    int minLimitNr = TeachEventNumbers.GetInstance(cycle).
                        GetEventNumber(InspectraEventMode.Absolute,
                        teachPr.MonitoringMode,
                        BandEventType.Min);
                    eventNumbers.AddRange(new int[] { maxLimitNr, minLimitNr });
                }
                else
                {
                    int rmsRelMaxLimitNr = TeachEventNumbers.GetInstance(cycle).
                        GetEventNumber(InspectraEventMode.Relative,
                        teachPr.MonitoringMode,
                        BandEventType.RMSDevMax);
                    int rmsRelMinLimitNr = TeachEventNumbers.GetInstance(cycle).
                        GetEventNumber(InspectraEventMode.Relative,
                        teachPr.MonitoringMode,
                        BandEventType.RMSDevMin);
                    eventNumbers.AddRange(new int[] { rmsRelMaxLimitNr, rmsRelMinLimitNr });
                }
            }

            // The list is empty when no limit curves apply, and callers then draw none.
            return eventNumbers;
        }

        public bool IsTeach
        {
            get
            {
                return IsTeachCurve(Settings, informationFromServer);
            }
        }

        /// <summary>
        /// A curve is a teach curve only when the settings and the server information are of
        /// matching kinds (FFT with spectrum, cycle with cycle) and the calculation properties are
        /// the teach variant. A mismatched pair gives false.
        /// </summary>
        public static bool IsTeachCurve(CurveSettings cs, CalculationInformation ci)
        {
            if(cs is FFTCurveSettings)
            {
                if(ci is SpectrumCalculationInformation)
                {
                    if(((SpectrumCalculationInformation)ci).CalculationProperties is 
                        InspectraSpectrumTeachCalculationProperties)
                    {
                        return true;
                    }
                }
            }
            if(cs is CycleCurveSettings)
            {
                if(ci is CycleCalculationInformation)
                {
                    if(((CycleCalculationInformation)ci).CalculationProperties is 
                        InspectraCycleTeachCalculationProperties)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns -1 when the host offers no module number provider.
        /// </summary>
        public static int GetModuleNumber(string inspectraId, qualelia.Client.View.IViewHost3 viewHost3)
        {
            IModuleNumberProvider prov = viewHost3.GetService(typeof(IModuleNumberProvider)) as IModuleNumberProvider;
            if (prov == null)
                return -1;

            return prov.GetModuleNumber(inspectraId);
        }

        /// <summary>
        /// Returns an empty string when the host offers no module id provider.
        /// </summary>
        public static string GetModuleId(int moduleNumber, qualelia.Client.View.IViewHost3 viewHost3)
        {
            IModuleIdProvider prov = viewHost3.GetService(typeof(IModuleIdProvider)) as IModuleIdProvider;
            if (prov == null)
                return String.Empty;

            return prov.GetInspectraModuleId(moduleNumber);
        }

        /// <summary>
        /// Curves without FFT settings report 1.0 for both values.
        /// </summary>
        public void GetInfoForTimeSlave(out double delta, out double max)
        {
            if (FFTSettings != null)
                GetInfoForTimeSlave(FFTSettings.CalcSettings, out delta, out max); //new FFT layout
            else //old layouts
            {
                delta = 1.0;
                max = 1.0;
            }
        }

        /// <summary>
        /// Gives the step and extent of the time signal that feeds the FFT.
        /// </summary>
        public static void GetInfoForTimeSlave(CalcSettings calcSettings, out double delta, out double max)
        {
            // Example: TbData 10000 gives delta 0.001. With ResData 1024, max is 1023 * 0.001 =
            // 1.023.
            if (calcSettings.InputMode == FFTInputMode.Time)
            {
                long tbData = calcSettings.TbData;
                delta = tbData/1e7;
                max = (calcSettings.ResData - 1)*delta;                
            }
            else //angle or length
            {
                delta = 1.0;
                // In angle or length mode samples are counted by index, so ResData 1024 gives max
                // 1023.
                max = calcSettings.ResData - 1;
            }
        }

        /// <summary>
        /// Returns an empty string when no advance channel or no channel object is bound, and
        /// replaces a null unit with an empty string.
        /// </summary>
        public string GetAdvanceSignalUnit()
        {
            IChannelInfo ch = AdvanceChannel;
            if (ch == null)
                return string.Empty;
            if (ch.Channel == null)
                return string.Empty;
            return ch.Channel.Unit ?? "";
        }

        /// <summary>
        /// Returns the unit resulting from the given parameters.
        /// </summary>
        public static string GetUnit(string id, qualelia.Client.View.IViewHost3 host3)
        {
            // Looks up the channel through the host's channel properties service. A missing host,
            // service or channel gives an empty string.
            if (host3 != null)
            {
                IChannelPropertiesProvider prov = (IChannelPropertiesProvider)host3.GetService(typeof(IChannelPropertiesProvider));
                if (prov != null)
                {
                    IChannel chan = prov.GetChannel(id);
                    if (chan != null)
                    {
                        return chan.Unit ?? "";
                    }
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Setting it rebinds iData through UpdateChannelInfo and copies the channel's timebase
        /// into the settings when a channel is available.
        /// </summary>
        public string DataId
        {
            get { return Settings.DataId; }
            set
            {
                string oldsid = Settings.DataId;
                Settings.DataId = value;
                // The id is stored before the channel lookup, so the settings hold the new id even
                // if no channel info is returned.
                UpdateChannelInfo(ref iData, value);

                // on update, we need to reset our advance parameters which are updated by the clients data reception thread so that if we are too fast
                // the reset by the clients thread messes up our accounting
                if (oldsid != value)
                    lastTimeRefData = -1;

                // Keeps TbData in line with the bound channel, which UpdateFreq and the redraw
                // checks in ApplySettings compare.
                if (iData != null && iData.Channel != null)
                    Settings.TbData = iData.Channel.Timebase;
            }
        }

        /// <summary>
        /// Has no effect on cycle curves, which have no advance channel.
        /// </summary>
        public string AdvanceId
        {
            get { return FFTSettings?.AdvanceId ?? String.Empty; }
            set
            {
                if (FFTSettings != null)
                {
                    string oldsid = FFTSettings.AdvanceId;
                    FFTSettings.AdvanceId = value;
                    // In Time mode no advance channel is bound, though the id is still stored,
                    // because the advance signal is used only in angle or length mode.
                    UpdateChannelInfo(ref iAdvance, FFTSettings.CalcSettings.InputMode == FFTInputMode.Time ?
                                                    String.Empty : value);
                    // on update, we need to reset our advance parameters which are updated by the clients data reception thread so that if we are too fast
                    // the reset by the clients thread messes up our accounting
                    if (oldsid != value)
                        lastTimeRefAdvance = -1;
                    
                    if (iAdvance != null && iAdvance.Channel != null)
                        FFTSettings.CalcSettings.TbAdvance = iAdvance.Channel.Timebase;
                }
            }
        }

        /// <summary>
        /// Switching between an empty and a non-empty id also switches between a local calculator
        /// and server results. A null value is ignored completely.
        /// </summary>
        public string InspectraId
        {
            get { return Settings.InspectraId; }
            set
            {
                if (value == null)
                    return;
                // An empty id always counts as a change, so the server information is reset to
                // null even when the id was already empty.
                bool diff = Settings.InspectraId != value || String.IsNullOrEmpty(value);
                Settings.InspectraId = value;
                if (diff)
                {
                    InitInformationFromServer();
                }
                // A bound InSpectra curve gets its spectra from the server, so the local
                // calculator is disposed.
                if(!String.IsNullOrEmpty(value))
                {
                    if (calculator != null)
                    {
                        calculator.Dispose();
                        calculator = null;
                    }
                }
                else if(FFTSettings != null && calculator == null && !bDoNotCreateCalculator)
                {
                    // Clearing the id on an FFT curve restores local calculation, unless
                    // construction or Dispose has blocked calculator creation.
                    calculator = new FFTCalculator(this, 
                        FFTSettings.CalcSettings,
                        manager.View.OfflineHost);
                }
                // The offline host feeds results through AdvanceTimeOffline, so no InSpectra
                // channel is bound there.
                if(!manager.View.OfflineHost)
                    UpdateChannelInfo(ref iInspectra, value);
            }
        }

        /// <summary>
        /// Returns -1 when the curve is not bound to InSpectra or no server information is loaded.
        /// </summary>
        public int GetInspectraModuleNumber()
        {
            if (!IsInspectraCurve)
                return -1;

            if (informationFromServer == null)
                return -1;

            return informationFromServer.ModuleId;
        }


        /// <summary>
        /// Moves info to the channel named by id. When info already has that id nothing happens.
        /// Otherwise the old reference is released and a new one requested from the provider; if
        /// the provider returns none, info stays null.
        /// </summary>
        private void UpdateChannelInfo(ref IChannelInfo2 info, string id)
        {
            qualelia.View.Utility.DelayProvider prov = manager.View.Provider;
            if (info != null)
            {
                // Leaving early here keeps the existing reference and the fill factor unchanged.
                if (info.Id == id)
                    return;
                prov.RemoveReferences(new[] { info.Id });
                info = null;
            }

            IChannelInfo2[] infos;
            prov.AddReferencesEx(new[] { id }, out infos); // blocks here in certain cases when server doesn't repond. now delayboth blocks less
            if (infos != null && infos.Length > 0)
                info = infos[0];

            // The fill factor belongs to the previous channel, so it is reset.
            fctFill = 0;
        }

        /// <summary>
        /// Takes a channel info directly and adopts it without adding a provider reference. It also
        /// stores its id and timebase in the settings; null clears the id.
        /// </summary>
        public IChannelInfo2 DataChannel
        {
            get { return iData; }
            set
            {
                // The id is written first, so the settings and the channel field name the same
                // channel.
                Settings.DataId = (value == null) ? "" : value.Id;
                SetChannelInfo(ref iData, value);
                if (iData != null && iData.Channel != null)
                    Settings.TbData = iData.Channel.Timebase;
            }
        }

        /// <summary>
        /// Ignored for cycle curves. For FFT curves the advance id, channel and advance timebase
        /// are set together.
        /// </summary>
        public IChannelInfo2 AdvanceChannel
        {
            get { return iAdvance; }
            set
            {
                if (FFTSettings != null)
                {
                    FFTSettings.AdvanceId = (value == null) ? "" : value.Id;
                    SetChannelInfo(ref iAdvance, value);
                    if (iAdvance != null && iAdvance.Channel != null)
                        FFTSettings.CalcSettings.TbAdvance = iAdvance.Channel.Timebase;
                }
            }
        }

        /// <summary>
        /// Does not reload server information, unlike the InspectraId setter.
        /// </summary>
        public IChannelInfo2 InspectraChannel
        {
            get { return iInspectra; }
            set {
                Settings.InspectraId = value == null ? "" : value.Id;
                SetChannelInfo(ref iInspectra, value); }
        }


        /// <summary>
        /// With null, the old channel is released through UpdateChannelInfo with an empty id.
        /// Otherwise the old reference is released only when it is a different object, and iNew is
        /// adopted as given, without adding a reference for it.
        /// </summary>
        private void SetChannelInfo(ref IChannelInfo2 iOld, IChannelInfo2 iNew)
        {
            if (iNew == null)
                UpdateChannelInfo(ref iOld, "");
            else
            {
                if (iOld != null)
                {
                    // Assigning the same object again keeps its single reference instead of
                    // releasing it.
                    if (iOld != iNew)
                        manager.View.Provider.RemoveReferences(new[] { iOld.Id });
                }
                iOld = iNew;
            }
            fctFill = 0;
        }

        /// <summary>
        /// A curve is active when its settings are usable and the data channel is valid. Outside
        /// Time mode the advance channel must also be valid, and online InSpectra curves also need
        /// a valid InSpectra channel.
        /// </summary>
        public bool IsActive()
        {
            // SettingsOK is evaluated first, so a curve whose input mode differs from the main
            // mode stays inactive even with valid channels.
            bool active = SettingsOK && iData != null && iData.Valid;
            if (FFTSettings != null)
            {
                if (FFTSettings.CalcSettings.InputMode != FFTInputMode.Time)
                    active &= iAdvance != null && iAdvance.Valid;
            }
            if (!manager.View.OfflineHost && IsInspectraCurve)
                active &= iInspectra != null && iInspectra.Valid;
            return active;
        }

        /// <summary>
        /// Resets the current channel values. Will be called at the moment the channel has enough samples.
        /// </summary>
        internal void ResetAdvanceParameters()
        {
            // Sets all three read positions back to "unknown", so the next reads start at the
            // beginning of the available data.
            lastTimeRefData = -1;
            lastTimeRefAdvance = -1;
            lastTimeRefInspectra = -1;
        }

        /// <summary>
        /// function that will basically advance the inpu/data buffers to a new point in time
        /// and add the data/phasor to the calculator where necessary
        /// </summary>
        /// <param name="timeRef"></param>
        public void AdvanceTime(long timeRef)
        {
            // Inactive curves do not read, so their read positions stay where they were.
            if (!IsActive())
                return;

            // Locally computed curves read raw samples; InSpectra curves read finished results
            // from the server channel.
            if (!IsInspectraCurve)
                AdvanceTimeNoInspectra(timeRef);
            else
                AdvanceTimeInspectra(timeRef);
        }

        /// <summary>
        /// Reads new data and advance samples up to the advance time of each channel's own provider
        /// and feeds them to the calculator. Returns true only when a slice was handed to the
        /// calculator. A timebase change first updates the settings through ApplySettings.
        /// </summary>
        public bool AdvanceTimeNoInspectra(qualelia.Client.View.AdvanceInfo[] advanceInfos)
        {
            // When only one read position is known, the other starts there too, so both channels
            // read the same span. When both are -1, both stay -1.
            if (lastTimeRefData < 0)
                lastTimeRefData = lastTimeRefAdvance;
            if (lastTimeRefAdvance < 0)
                lastTimeRefAdvance = lastTimeRefData;

            bool fftResult = false;
            Stopwatch sw = new Stopwatch();
            try
            {
                IChannelDataIterator it;
                SignalSlice data = null;
                SignalSlice adv = null;
                long currentIndex = -20;
                // The data channel is read only when it is valid and has data.
                if (iData != null && iData.Valid && iData.Data!=null)
                {
                    if (iData.Channel != null)
                    {
                        long currentTimebase = iData.Channel.Timebase;
                        // The first read, or a changed channel timebase, is pushed into a copy of
                        // the settings. Because TbData changes, ApplySettings clears the planes
                        // and resets the read positions, so the read below starts over from the
                        // available data.
                        if (currentTimebase != lastTimeBaseData)
                        {
                            FFTCurveSettings newSettings = FFTSettings.Clone() as FFTCurveSettings;
                            newSettings.CalcSettings.TbData = (int)currentTimebase;
                            ApplySettings(newSettings, new SettingsActions(true), false);
                            manager.View.ManagerUpdated(new ManagerUpdatedObject(true));
                            manager.View.OnChannelsUpdated();
                            // Remembering the timebase makes this update run once per change, not
                            // on every read.
                            lastTimeBaseData = currentTimebase;
                        }
                    }


                    // Each channel uses the advance time of the provider it belongs to.
                    long timeRef = advanceInfos[iData.ProviderId].AdvanceTime;
                    // A negative time returns false without reading anything.
                    if (timeRef < 0)
                    {
                        garroVik.Log(Level.Warning, "Warning: AdvanceTimeNoInspectra: iData timeRef lower or equal to zero: " + timeRef);
                        return fftResult;
                    }
                    // Nothing new arrived since the last read.
                    if (timeRef == lastTimeRefData)
                        return false;

                    // The range runs from the last read position to timeRef and is cut to what the
                    // channel holds. A start of -1 therefore begins at the oldest available
                    // sample.
                    qualelia.Client.Data.TimeRange timeRange = new qualelia.Client.Data.TimeRange(lastTimeRefData, timeRef);
                    timeRange.Intersect(iData.Data.AvailableTimeRange);
                    if (!timeRange.IsEmpty)
                    {
                        timeRange.Intersect(iData.Data.AvailableTimeRange);

                        sw.Start();
                        // Read may narrow timeRange further; the sample count below uses the
                        // narrowed end.
                        it = iData.Data.Read(ref timeRange);
                        sw.Stop();
                        if (it != null && !it.IsEob() && !timeRange.IsEmpty)
                        {
                            // Counts samples from the iterator's first x to the range end,
                            // treating End as exclusive. Example: End 1000, CurrentX 0 and
                            // timebase 100 give (999 - 0) / 100 + 1 = 10 samples at 0, 100, ...,
                            // 900.
                            long nbSamplesLong = (timeRange.End - 1 - it.CurrentX) / iData.Data.Timebase + 1;

                            // This assert exception is thrown to trigger sentry and then catched again. 
                            if (nbSamplesLong >= int.MaxValue)
                                throw new Exception("This exception is thrown as a warning because the nbSamplesLong variable is much too high. nbSamplesLong = " + nbSamplesLong + " timeRangeAdvance.End = " + timeRange.End + " it.CurrentX = " + it.CurrentX);
                            // A count of 0 or less leaves data null, so nothing is fed to the
                            // calculator this round.
                            if (nbSamplesLong > 0)
                            {
                                int nbSamples = (int)nbSamplesLong;
                                // The slice is given its start x and the expected sample count.
                                data = new SignalSlice(it.CurrentX, nbSamples);
                                currentIndex = 0;
                                bool containsNANorINF = false;
                                sw.Restart();
                                while (!it.IsEob())
                                {
                                    if (it.CurrentX < 0)
                                    {
                                        garroVik.DebugFormat("Something is wrong here: negative Current X in iterator");
                                    }
                                    sw.Stop();
                                    data.Add(it.CurrentFloat);
                                    sw.Start();
                                    // NaN or infinite samples are still added; they are only
                                    // reported once through the debug log after the loop.
                                    if (qualelia.View.Utility.SingleEx.IsNaNOrInfinity(it.CurrentFloat))
                                        containsNANorINF = true;
                                    it.Next();
                                    currentIndex++;
                                }
                                sw.Stop();
                                if (containsNANorINF)
                                    garroVik.DebugFormat("NaN or Inf value encountered in Curve.AdvanceTimeNoInspectra");
                                // The iterator's x once it reports end of buffer becomes the start
                                // of the next data read.
                                lastTimeRefData = it.CurrentX;
                            }
                        }
                    }
                }

                // The advance channel is read only outside Time mode, and only when it is valid
                // and has data.
                if (FFTSettings.CalcSettings.InputMode != FFTInputMode.Time
                    && iAdvance != null && iAdvance.Valid && iAdvance.Data != null)
                {
                    if (iAdvance.Channel != null)
                    {
                        long currentTimebase = iAdvance.Channel.Timebase;
                        // A changed advance timebase is applied like the data timebase above, and
                        // it also resets the read positions.
                        if (currentTimebase != lastTimeBaseAdvance)
                        {
                            FFTCurveSettings newSettings = FFTSettings.Clone() as FFTCurveSettings;
                            newSettings.CalcSettings.TbAdvance = (int)currentTimebase;
                            ApplySettings(newSettings, new SettingsActions(true), false);
                            manager.View.ManagerUpdated(new ManagerUpdatedObject(true));
                            manager.View.OnChannelsUpdated();
                            lastTimeBaseAdvance = currentTimebase;
                        }
                    }

                    // A negative advance time returns fftResult, which is still false at this
                    // point, so the data just read is not fed.
                    long timeRef = advanceInfos[iAdvance.ProviderId].AdvanceTime;
                    if (timeRef < 0)
                    {
                        garroVik.Log(Level.Warning, "Warning: AdvanceTimeNoInspectra: timeRef lower or equal to zero: " + timeRef);
                        return fftResult;
                    }

                    // Unlike the data read, a time equal to the last advance position is not
                    // rejected early; the range is simply empty then.
                    qualelia.Client.Data.TimeRange timeRange = new qualelia.Client.Data.TimeRange(lastTimeRefAdvance, timeRef);

                    timeRange.Intersect(iAdvance.Data.AvailableTimeRange);

                    if (!timeRange.IsEmpty)
                    {
                        it = iAdvance.Data.Read(ref timeRange);
                        if (it != null && !it.IsEob() && !timeRange.IsEmpty)
                        {
                            // Same count as for the data channel, based on the advance channel's
                            // own timebase.
                            long nbSamplesLong = (timeRange.End - 1 - it.CurrentX) / iAdvance.Data.Timebase + 1;

                            if (nbSamplesLong >= int.MaxValue)
                                throw new Exception("This exception is thrown as a warning because the nbSamplesLong variable is much too high. timeRangeAdvance.End = " + timeRange.End + " it.CurrentX = " + it.CurrentX);
                            // Unlike the data read, a count of 0 still creates an empty slice.
                            if (nbSamplesLong >= 0)
                            {
                                int nbSamples = (int)nbSamplesLong;
                                // The advance slice starts at the iterator's first x.
                                adv = new SignalSlice(it.CurrentX, nbSamples);

                                // as the custom channels sometimes are buffered via a cachebuffer we want that too

                                IDataBuffer ts = adv as IDataBuffer;

                                // Advance samples are multiplied by the unit factor, for example
                                // 1/60 for CPM, so 1200 becomes 20. Any IDataBuffer view of the
                                // slice receives the raw, unscaled samples with their x positions.
                                float factor = (float)GetAdvanceScalingFactorToUse();
                                if (factor != 1)
                                {
                                    while (!it.IsEob())
                                    {
                                        adv.Add(it.CurrentFloat*factor);
                                        if (ts != null)
                                            ts.Add(it.CurrentX, it.CurrentFloat);
                                        it.Next();
                                    }
                                }
                                else
                                {
                                    while (!it.IsEob())
                                    {
                                        adv.Add(it.CurrentFloat);
                                        if (ts != null)
                                            ts.Add(it.CurrentX, it.CurrentFloat);
                                        it.Next();
                                    }
                                }

                                // The iterator's x at end of buffer becomes the start of the next
                                // advance read.
                                lastTimeRefAdvance = it.CurrentX;
                            }
                        }
                    }
                }

                // Time mode needs only the data slice. Angle and length modes need both slices
                // from this same call.
                if (FFTSettings.CalcSettings.InputMode == FFTInputMode.Time)
                {
                    if (data!= null)
                    {
                        // Waits until the calculator accepts input before handing it a slice.
                        WaitForCalculatorToBeReady();
                        fctFill = calculator.AddTimeData(data);
                        fftResult = true;
                    }
                }
                else if (data!=null && adv!=null)    // add angle domain data
                {
                    WaitForCalculatorToBeReady();
                    // Angle mode sends data and speed, and Length mode sends data and length, to
                    // the calculator's matching method.
                    if (FFTSettings.CalcSettings.InputMode == FFTInputMode.Angle)
                    {
                        fctFill = calculator.AddSpeedData(data, adv);
                        fftResult = true;
                    }
                    else if (FFTSettings.CalcSettings.InputMode == FFTInputMode.Length)
                    {
                        fctFill = calculator.AddLengthData(data, adv);
                        fftResult = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // All failures are logged here, including the thrown sample-count check, and the
                // method then returns false.
                garroVik.Log(ex);
                garroVik.DebugFormat(String.Format("This should not happen. More info about this error: caught exception in AdvanceTimeNoInspectra. " +
                    "LastTimeRef = {0} TimeRef PDA = {1} TimeRef HD = {2}",
                    lastTimeRefData, advanceInfos[0].AdvanceTime, advanceInfos[1].AdvanceTime));
            }
            return fftResult;
        }

        /// <summary>
        /// Same procedure as the overload above, but both channels read up to one common timeRef.
        /// It does not check the channel timebases and does not stop early when timeRef equals the
        /// last data position.
        /// </summary>
        public bool AdvanceTimeNoInspectra(long timeRef)
        {
            // A missing read position is copied from the other channel, so both reads start at the
            // same point.
            if (lastTimeRefData < 0)
                lastTimeRefData = lastTimeRefAdvance;
            if (lastTimeRefAdvance < 0)
                lastTimeRefAdvance = lastTimeRefData;

            bool fftResult = false;
            Stopwatch sw = new Stopwatch();
            try
            {
                // The time is checked once for both channels before any read.
                if (timeRef < 0)
                {
                    garroVik.Log(Level.Warning, "Warning: AdvanceTimeNoInspectra: timeRef lower or equal to zero: " + timeRef);
                    return fftResult;
                }
                IChannelDataIterator it;
                SignalSlice data = null;
                SignalSlice adv = null;
                long currentIndex = -20;
                if (iData != null && iData.Valid && iData.Data != null)
                {
                    // Starts at the last data position; -1 means the read begins at the oldest
                    // available sample.
                    qualelia.Client.Data.TimeRange timeRange = new qualelia.Client.Data.TimeRange(lastTimeRefData, timeRef);

                    timeRange.Intersect(iData.Data.AvailableTimeRange);

                    if (!timeRange.IsEmpty)
                    {
                        timeRange.Intersect(iData.Data.AvailableTimeRange);

                        it = iData.Data.Read(ref timeRange);
                        if (it != null && !it.IsEob() && !timeRange.IsEmpty)
                        {
                            // Example: End 1000, CurrentX 0 and timebase 100 give 10 samples at 0,
                            // 100, ..., 900.
                            long nbSamplesLong = (timeRange.End - 1 - it.CurrentX) / iData.Data.Timebase + 1;

                            // This assert exception is thrown to trigger sentry and then catched again. 
                            if (nbSamplesLong >= int.MaxValue)
                                throw new Exception("This exception is thrown as a warning because the nbSamplesLong variable is much too high. nbSamplesLong = " + nbSamplesLong + " timeRangeAdvance.End = " + timeRange.End + " it.CurrentX = " + it.CurrentX);
                            if (nbSamplesLong > 0)
                            {
                                int nbSamples = (int)nbSamplesLong;
                                data = new SignalSlice(it.CurrentX, nbSamples);
                                currentIndex = 0;
                                bool containsNANorINF = false;
                                sw.Restart();
                                while (!it.IsEob())
                                {
                                    if (it.CurrentX < 0)
                                    {
                                        garroVik.DebugFormat("Something is wrong here: negative Current X in iterator");
                                    }
                                    sw.Stop();
                                    data.Add(it.CurrentFloat);
                                    sw.Start();
                                    if (qualelia.View.Utility.SingleEx.IsNaNOrInfinity(it.CurrentFloat))
                                        containsNANorINF = true;
                                    it.Next();
                                    currentIndex++;
                                }
                                sw.Stop();
                                if (containsNANorINF)
                                    garroVik.DebugFormat("NaN or Inf value encountered in Curve.AdvanceTimeNoInspectra");
                                // The next data read continues at the iterator's end position.
                                lastTimeRefData = it.CurrentX;
                            }
                        }
                    }
                }

                // Advance samples are read only outside Time mode and only from a valid advance
                // channel with data.
                if (FFTSettings.CalcSettings.InputMode != FFTInputMode.Time
                    && iAdvance != null && iAdvance.Valid && iAdvance.Data != null)
                {
                    qualelia.Client.Data.TimeRange timeRange = new qualelia.Client.Data.TimeRange(lastTimeRefAdvance, timeRef);

                    timeRange.Intersect(iAdvance.Data.AvailableTimeRange);

                    if (!timeRange.IsEmpty)
                    {
                        it = iAdvance.Data.Read(ref timeRange);
                        if (it != null && !it.IsEob() && !timeRange.IsEmpty)
                        {
                            // Counted the same way as the data samples, using the advance
                            // channel's timebase.
                            long nbSamplesLong = (timeRange.End - 1 - it.CurrentX) / iAdvance.Data.Timebase + 1;

                            if (nbSamplesLong >= int.MaxValue)
                                throw new Exception("This exception is thrown as a warning because the nbSamplesLong variable is much too high. timeRangeAdvance.End = " + timeRange.End + " it.CurrentX = " + it.CurrentX);
                            if (nbSamplesLong >= 0)
                            {
                                int nbSamples = (int)nbSamplesLong;
                                adv = new SignalSlice(it.CurrentX, nbSamples);

                                // as the custom channels sometimes are buffered via a cachebuffer we want that too

                                IDataBuffer ts = adv as IDataBuffer;

                                // Scaled by the advance unit factor, for example 1/60 for CPM; any
                                // IDataBuffer view keeps the raw values.
                                float factor = (float)GetAdvanceScalingFactorToUse();
                                if (factor != 1)
                                {
                                    while (!it.IsEob())
                                    {
                                        adv.Add(it.CurrentFloat * factor);
                                        if (ts != null)
                                            ts.Add(it.CurrentX, it.CurrentFloat);
                                        it.Next();
                                    }
                                }
                                else
                                {
                                    while (!it.IsEob())
                                    {
                                        adv.Add(it.CurrentFloat);
                                        if (ts != null)
                                            ts.Add(it.CurrentX, it.CurrentFloat);
                                        it.Next();
                                    }
                                }

                                // The next advance read continues at the iterator's end position.
                                lastTimeRefAdvance = it.CurrentX;
                            }
                        }
                    }
                }

                // Time mode feeds data alone. Angle and length modes feed only when both slices
                // were read in this call.
                if (FFTSettings.CalcSettings.InputMode == FFTInputMode.Time)
                {
                    if (data != null)
                    {
                        WaitForCalculatorToBeReady();
                        fctFill = calculator.AddTimeData(data);
                        fftResult = true;
                    }
                }
                else if (data != null && adv != null)    // add angle domain data
                {
                    // Returns only when the calculator reports that it is ready for input.
                    WaitForCalculatorToBeReady();
                    if (FFTSettings.CalcSettings.InputMode == FFTInputMode.Angle)
                    {
                        fctFill = calculator.AddSpeedData(data, adv);
                        fftResult = true;
                    }
                    else if (FFTSettings.CalcSettings.InputMode == FFTInputMode.Length)
                    {
                        fctFill = calculator.AddLengthData(data, adv);
                        fftResult = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with the read position and the requested time, and the
                // method returns false.
                garroVik.Log(ex);
                garroVik.DebugFormat("This should not happen. More info about this error: Catched exception in AdvanceTimeNoInspectra. " +
                    "LastTimeRef = " + lastTimeRefData + " TimeRef = " + timeRef);
            }
            return fftResult;
        }

        /// <summary>
        /// Spins on the calling thread until the calculator reports ReadyForInput, and returns at
        /// once if it already does. The calculator must exist.
        /// </summary>
        public void WaitForCalculatorToBeReady()
        {
            // The empty loop body keeps polling ReadyForInput until it becomes true.
            do
            {
            } while (calculator.ReadyForInput == false);
        }


        /// <summary>
        /// Reads the InSpectra/InCycle results between the last processed time and the given time
        /// and forwards each of them to the curve. The last processed time is only updated when
        /// results could be read.
        /// </summary>
        public void AdvanceTimeInspectra(long timeRef)
        {
            // Reads finished results from the InSpectra channel. An empty range, a missing channel
            // or channel data, or a range that does not overlap the available data all return
            // without moving the read position.
            try
            {
                // With lastTimeRefInspectra at -1 the range starts before every result.
                TimeRange timeRange = new TimeRange(lastTimeRefInspectra, timeRef);
                if (timeRange.IsEmpty)
                    return;
                // Checked only after the range test, so an empty range returns first.
                if (iInspectra == null)
                    return;
                // The cast assumes the InSpectra channel info also implements
                // IInspectraChannelInfo.
                IInspectraChannelData idata = (iInspectra as IInspectraChannelInfo).GetInspectraData();
                if (idata == null)
                    return;

                qualelia.Client.Data.TimeRange reqTR = new qualelia.Client.Data.TimeRange(timeRange.Begin, timeRange.End);
                // Returns when the requested range lies wholly after or wholly before the
                // available data, for example a request starting at 500 when data ends at 400.
                if (reqTR.Begin > idata.AvailableTimeRange.End || idata.AvailableTimeRange.Begin > reqTR.End)
                {
                    return;
                }

                // use base's func. which returns a client's iterator
                IInspectraChannelDataIterator it = idata.Read(ref reqTR) as IInspectraChannelDataIterator;
                if (it == null)
                    return;
                // Every result in the range is handed to OnNewInspectraResult in read order;
                // results of other types reach it as null.
                for (; !it.IsEob(); it.Next())
                {
                    OnNewInspectraResult(it.CurrentResultValue as InspectraResult);
                }

                // The next read starts at timeRef, not at the last result's x.
                lastTimeRefInspectra = timeRef;
            }
            catch (Exception ex)
            {
                garroVik.Log(ex,
                              "The InSpectra/InCycle result could not be handled correctly in the FFT/Cycle view");
            }
        }

        /// <summary>
        /// Feeds one result from the offline host. Any other host, or a null result, returns
        /// without effect.
        /// </summary>
        public void AdvanceTimeOffline(InspectraResult result)
        {
            // Online curves read results through AdvanceTimeInspectra instead.
            if (!manager.View.OfflineHost)
                return;
            if (result == null)
                return;
			// A result that is neither a normal spectrum nor a cycle result empties all planes and
			// repaints, so the view shows nothing for it.
			if((result as InspectraNormalSpectrumResult) == null &&
                (result as InspectraCycleResult) == null)
            {
                ClearPaintData();
                manager.Invalidate();
            }
            else
            {
                OnNewInspectraResult(result);
            }

            // The position follows the result, including results that only cleared the planes.
            lastTimeRefInspectra = result.X;
        }

        #region ICalcClient implementation

        /// <summary>
        /// The view is given as the invoker for the calculator's callbacks.
        /// </summary>
        public ISynchronizeInvoke Invoker
        {
            get { return manager.View; }
        }

        /// <summary>
        /// Each read returns a new delegate wrapping OnNewResult.
        /// </summary>
        public ResultAvailableHandler
                        ResultAvailable
        {
            get { return new ResultAvailableHandler(OnNewResult);}
        }

        /// <summary>
        /// Each read returns a new delegate wrapping OnWaitingForInput, which does nothing.
        /// </summary>
        public EventHandler
                        WaitingForInput
        {
            get {
                return new EventHandler(OnWaitingForInput);
            }
        }

        /// <summary>
        /// Present only to satisfy ICalcClient; waiting for input needs no action here.
        /// </summary>
        private void OnWaitingForInput(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Queues a plane for display. It drops the plane when sorting by signal finds no value for
        /// the sorting signal (Double.MinValue), or when the plane is not newer than the newest
        /// queued or, with an empty queue, newest painted plane.
        /// </summary>
        private void AddToNewData(CurveData cData)
        {
            // With signal-based sorting, a plane without a value for the sorting signal could not
            // be ordered, so it is skipped.
            if(manager.LayoutManager.Settings.SortingBasedOnSignal)
            {
                if (cData.GetAveragedValue(manager.LayoutManager.Settings.SortingSignalId) == Double.MinValue)
                    return;
            }
            // smallest timestamp plane gets replaced when new planes arrive
            if (newData.Count > 0)
            {
                // A plane with an equal or earlier CenterTime than the last queued one is dropped,
                // so newData stays strictly increasing in time.
                if (cData.CenterTime <= newData.Last().CenterTime)
                    return;
            }
            else if (paintData.Count > 0)
            {
                // With an empty queue the newest painted plane is the reference, so planes already
                // shown are not queued again.
                if (cData.CenterTime <= paintData.Last().CenterTime)
                    return;
            }

            // Drops the oldest queued planes so that, with the new one, the queue holds at most
            // PlaneCountSetting planes. For example, with a limit of 5 and 5 queued, one is
            // removed first.
            while (newData.Count >= manager.LayoutManager.PlaneCountSetting)
                newData.RemoveFirst();

            newData.AddLast(cData);
        }

        /// <summary>
        /// While paused, a plane with the same start time as the last paused plane replaces it.
        /// Otherwise the oldest paused planes are dropped to stay within PlaneCountSetting.
        /// </summary>
        private void AddToPauseData(CurveData cData)
        {
            // newest timestamp plane always gets replaced
            if (pauseData.Last?.Value != null && cData.TimeRange.Begin == pauseData.Last?.Value.TimeRange.Begin)
            {
                pauseData.RemoveLast();
                pauseData.AddLast(cData);
                return;
            }

            // Trims from the front so the newest planes are kept.
            while (pauseData.Count >= manager.LayoutManager.PlaneCountSetting)
                pauseData.RemoveFirst();
            pauseData.AddLast(cData);
        }

        /// <summary>
        /// Adds a plane to both paint lists. A plane with the same start time as the newest one
        /// replaces it in both lists; otherwise the oldest planes are dropped until the limit
        /// allows one more.
        /// </summary>
        private void AddToPaintData(CurveData cData)
        {
            // newest timestamp plane always gets replaced
            if (cData.TimeRange.Begin == paintData.Last?.Value?.TimeRange.Begin)
            {
                // The replaced plane is removed from the sorted set as well, so both lists hold
                // the same planes.
                CurveData toBeRemoved = paintData.Last.Value;
                paintData.RemoveLast();
                sortedPaintData.Remove(toBeRemoved);
                paintData.AddLast(cData);
                sortedPaintData.Add(cData);
                return;
            }

            // Trims by arrival order, oldest first, and mirrors every removal in the sorted set.
            while (paintData.Count >= manager.LayoutManager.PlaneCountSetting)
            {
                CurveData toBeRemoved = paintData.First.Value;
                paintData.RemoveFirst();
                sortedPaintData.Remove(toBeRemoved);
            }
            paintData.AddLast(cData);
            sortedPaintData.Add(cData);
        }

        /// <summary>
        /// Appends the advance channel's average over the plane's time range, rounded to 7
        /// decimals, and the flag that GetAverage returns. Nothing is added when no advance history
        /// buffer exists.
        /// </summary>
        public void GetSynchronizedAdvanceId(TimeRange timeRange, List<string> idList, List<bool> validList, List<double> valueList)
        {
            if (advanceHistoryBuffer != null)
            {
                bool containsNanOrInf;
                // Rounding to 7 decimals hides tiny floating-point differences in the average, for
                // example 1499.99999999 becomes 1500.
                double averageVal = Math.Round(advanceHistoryBuffer.GetAverage(timeRange.Begin, timeRange.End, out containsNanOrInf), 7);
                if(FFTSettings != null)
                    idList.Add(FFTSettings.AdvanceId);
                // validList receives the flag exactly as GetAverage reports it.
                validList.Add(containsNanOrInf);
                valueList.Add(averageVal);
            }
        }

        /// <summary>
        /// Turns a local FFT result into a plane and queues it.
        /// </summary>
        private void OnNewResult(FFTResult result)
        {
            // Offline, once every plane slot is filled, further results are ignored.
            if(manager.View.OfflineHost && manager.AcManager.AllPlanesAvailable())
                return;

            // A curve whose axis is not yet computed (DeltaBase 0) cannot place bins, so the
            // result is dropped.
            if (DeltaBase <= 0.0)
                return;

            if (result != null)
            {
                if (result.ResSkipped > 0)
                    garroVik.DebugFormat("FFT Result with skipped results has arrived, # skipped results = " + result.ResSkipped);

                // The plane's time range spans the samples the calculator used.
                TimeRange timeRange = new TimeRange(result.LowTimeStamp, result.HighTimeStamp);

                AxisValue axis = manager.AcManager.GetValueAxis(this);
                // Amplitude scaling multiplies the result data in place, for example by 100 for a
                // percentage scaling.
                if (axis != null && axis.AmplitudeScalingToUse != InspectraAmplitudeScaling.None)
                {
                    double factor = axis.GetAmplitudeScalingFactor(timeRange, null);
                    for (int i = 0; i < result.Data.Length; i++)
                        result.Data[i] *= factor;
                }
                List<string> idList = new List<string>();
                List<bool> validList = new List<bool>();
                List<double> valueList = new List<double>();
                // Synchronized signal values are collected only when the result's timestamps are
                // valid; otherwise the lists stay empty.
                if (result.TimeStampsValid)
                {

                    manager.MarkerManager.GetSynchronizedSignals(timeRange, idList, validList, valueList);
                    manager.LayoutManager.GetSynchronizedSignals(timeRange, idList, validList, valueList);

                    manager.AbManager.GetSynchronizedSignals(timeRange, idList, validList, valueList);
                    manager.ZoneManager.GetSynchronizedSignals(timeRange, idList, validList, valueList);
                    GetSynchronizedAdvanceId(timeRange, idList, validList, valueList);
                }
                // Band retrieval uses every curve of the manager. Band information is null here,
                // because a locally computed result has none.
                InspectraBandValueRetriever bandRetriever = new InspectraBandValueRetriever(manager.AcManager.Curves, GetCurveId(), null);
                //remark: only zones from the last curve are actually used to do the checking
                ZoneData[] zones_Y = manager.ZoneManager.GetCurrentZones_Y(timeRange);
                ZoneData[] zones_X = manager.ZoneManager.GetCurrentZones_X(GetCurveId(), timeRange, bandRetriever);
                // Band, combination and marker information are null here, so the plane carries
                // only the spectrum itself.
                CurveData cData = new CurveData(result, /*bandValues*/null /*SO it computes on itself*/, null,
                                                        null, null, DeltaBase, MinBase, zones_X, zones_Y, idList, valueList, validList);

                // The plane is queued and shown only when one of the AddNewData variants runs.
                AddToNewData(cData);
            }
        }

        /// <summary>
        /// Builds a plane from a server result. It is ignored when the curve is inactive, when
        /// server information is missing, or when the result lacks any of the array, features,
        /// enable-calculation or start interfaces.
        /// </summary>
        private void OnNewInspectraResult(InspectraResult calculationResult)
        {
            if (!IsActive())
                return;
            if (informationFromServer == null)
                return;

            // Each of the four interface checks returns early, so a partial result never produces
            // a plane.
            IResultWithArray iDataArray = calculationResult as IResultWithArray;
            if(iDataArray == null)
                return;

            IResultWithFeatures iFeatures = calculationResult as IResultWithFeatures;
            if(iFeatures == null)
                return;

            IResultEnableCalculations iEnableCalcs = calculationResult as IResultEnableCalculations;
            if(iEnableCalcs == null)
                return;

            IResultWithStart iStart = calculationResult as IResultWithStart;
            if(iStart == null)
                return;

            // Passed to every information builder below, so all of them treat missing values the
            // same way.
            bool noResultAndNotHoldingValues = iEnableCalcs.NoResultAndNotHoldingValues;

            qualelia.Client.View.IViewHost3 viewHost3 = manager.View.ViewHost3;

            double[] resultArray = iDataArray.ResultArray;
            // The plane spans from the result's start x to its x.
            TimeRange timeRange = new TimeRange(iStart.XStart, calculationResult.X);

            List<BandResult> bandResult = iFeatures.FeatureResults.BandResults;

            double scalingFactor = 1.0; // The amplitude Scaling Factor - we will multiply by it when needed

            // The scaling factor is worked out once and applied to the spectrum, the bands and the
            // markers.
            AxisValue axis = manager.AcManager.GetValueAxis(this);
            if(axis != null && axis.AmplitudeScalingToUse != InspectraAmplitudeScaling.None)
            {
                scalingFactor = axis.GetAmplitudeScalingFactor(timeRange, bandResult);
            }

            // Only spectra are rebuilt here; a band spectrum uses the band results rather than the
            // array.
            if (!manager.BandSpectrum)
            {
                if(resultArray == null)
                {
                    // A missing spectrum is replaced by zeros. For example, ResData 1024 gives
                    // Math.Round(1024 / 2.56) = 400 bins.
                    resultArray = new double[ (int)Math.Round(FFTSettings.CalcSettings.ResData/2.56) ];
                }

                // A scaled copy is made, so the array held by the server result is not changed.
                if(scalingFactor != 1.0)
                {
                    double[] resultArrayCopy = new double[resultArray.Length];
                    for(int i = 0; i < resultArray.Length; i++)
                        resultArrayCopy[i] = resultArray[i] * scalingFactor;
                    resultArray = resultArrayCopy;
                }
            }

            // No data at all? Cancell
            if(resultArray.Length == 0)
                return;

            // Input data is optional. Without it, placeholder time information is built further
            // down.
            CInputWithTimeParameters[] inputWithTimePar =
                (calculationResult as IResultWithInput)?.InputData;
            List<MarkerResult>      markerResult          = iFeatures.FeatureResults.MarkerResults;
            List<CombinationResult> combinationResult     = iFeatures.FeatureResults.CombinationResults;
            InspectraNormalSpectrumResult normalSpectrumResult = calculationResult as InspectraNormalSpectrumResult;

            // Scaling of markers            
            Dictionary<int, Dictionary<int, MarkerResult>> linkedMarkers = normalSpectrumResult?.LinkedMarkers;
            // Scaling runs only for a non-negative factor other than 1. Bands and markers are
            // cloned before being changed, so the objects in the original result lists keep their
            // values.
            if(scalingFactor >= 0.0 && scalingFactor != 1.0)
            {
                // Scaling of bands:
                if(bandResult != null)
                {
                    InspectraAnalogSignalFunction bandFunction;
                    // The band value that gets scaled is the one shown: in a band spectrum the
                    // selected band function, otherwise the cycle or spectrum amplitude.
                    if(manager.BandSpectrum)
                        bandFunction = BandCurveFunction;
                    else
                        bandFunction = (Settings is CycleCurveSettings) ?
                            InspectraAnalogSignalFunction.CycleAmplitude :
                            InspectraAnalogSignalFunction.SpectrumAmplitude;

                    // A copied list, so the result's own list is not changed.
                    bandResult = new List<BandResult>(bandResult);
                    for(int i = 0; i < bandResult.Count; i++)
                    {
                        BandResult bandRes = bandResult[i];
                        // Example: a band amplitude of 2.0 with factor 50 becomes 100.0, and each
                        // event limit is scaled the same way.
                        bandRes = bandRes.Clone();
                        bandResult[i] = bandRes;
                        double resultFunctionValue = bandRes.GetValue(bandFunction);
                        bandRes.SetValue(bandFunction, resultFunctionValue * scalingFactor);
                        for(int j = 0; j < bandRes.EventResults.Count; j++)
                        {
                            EventResult eventRes = bandRes.EventResults[j].Clone();
                            eventRes.Limit = eventRes.Limit*scalingFactor;

                            //re-add changed event bandRes
                            bandRes.EventResults[j] = eventRes;
                        }
                    }
                }


                // Marker values are scaled on clones kept in a copied list.
                if(markerResult != null)
                {
                    markerResult = new List<MarkerResult>(markerResult);
                    for(int i = 0; i < markerResult.Count; i++)
                    {
                        MarkerResult markerRes = markerResult[i];
                        markerRes = markerRes.Clone();
                        markerRes.Value = markerRes.Value*scalingFactor;
                        markerResult[i] = markerRes;
                    }
                }

                // The outer dictionary is copied. The scaled clones are written into the inner
                // dictionaries, and the entries are enumerated over a copy while the loop writes
                // them back.
                if(linkedMarkers != null)
                {
                    linkedMarkers = new Dictionary<int, Dictionary<int, MarkerResult>>(linkedMarkers);
                    foreach(KeyValuePair<int, Dictionary<int, MarkerResult>> pair in linkedMarkers)
                    {
                        Dictionary<int, MarkerResult> innerDict = pair.Value;
                        foreach(KeyValuePair<int, MarkerResult> innerPair in new Dictionary<int, MarkerResult>(innerDict))
                        {
                            MarkerResult markerRes = innerPair.Value;
                            markerRes = markerRes.Clone();
                            markerRes.Value = markerRes.Value* scalingFactor;
                            innerDict[innerPair.Key] = markerRes;
                        }
                    }
                }
            }

            // ================================================
            // Create information class from inspectra. result 
            // ================================================

            // === Time Information
            TimeInformation[] timeInfo;
            // With input data from the server, its statistics become the plane's time information.
            if (inputWithTimePar != null && inputWithTimePar.Length > 0)
                timeInfo = GetTimeInformations(inputWithTimePar);
            else //Time info comes from inspectra, but we can't have it, so we make some up
            {
                // Without input data, one zero-filled entry of ResData samples is made per
                // average, with every statistic marked inactive. Cycle curves get a single
                // one-sample entry.
                int averages = FFTSettings == null || FFTSettings.CalcSettings.AveragingCount <= 0 ? 1 : FFTSettings.CalcSettings.AveragingCount;
                int length = FFTSettings == null ? 1 : FFTSettings.CalcSettings.ResData;
                timeInfo = new TimeInformation[averages];
                for (int i = 0; i < timeInfo.Length; i++)
                {
                    timeInfo[i] = new TimeInformation();
                    timeInfo[i].inputForFFT = new double[length];
                    for (int j = 0; j < timeInfo[i].inputForFFT.Length; j++)
                        timeInfo[i].inputForFFT[j] = 0.0;
                    timeInfo[i].crestActive = false;
                    timeInfo[i].averageActive = false;
                    timeInfo[i].minActive = false;
                    timeInfo[i].maxActive = false;
                    timeInfo[i].rmsActive = false;
                }
            }

            // === Band Information
            List<BandInformation> bandInfo = null;
            // Band, combination and marker information are built only when the result carries
            // those lists. Otherwise they stay null and the plane shows none.
            if (bandResult != null)
                bandInfo = GetBandInformation(bandResult, noResultAndNotHoldingValues); //to fill band name other than number, band information must be allocated

            // === Combination Information
            List<CombinationInformation> combInfo = null;
            if (combinationResult != null)
                combInfo = GetCombinationInformation(combinationResult, noResultAndNotHoldingValues);

            // === Marker Information
            List<MarkerInformation> markerInfo = null;
            if(markerResult != null)
                markerInfo = GetMarkerInformation(markerResult, noResultAndNotHoldingValues);

            // === Linked Markers Information
            Dictionary<string, Dictionary<int, MarkerInformation>> linkedMarkerInfo;
            // Linked markers are regrouped by module id string instead of module number, and
            // markers for which Create returns null are skipped.
            if(linkedMarkers != null)
            {
                linkedMarkerInfo = new Dictionary<string, Dictionary<int, MarkerInformation>>();
                foreach(KeyValuePair<int, Dictionary<int, MarkerResult>> currentModuleMarkers in linkedMarkers)
                {
                    Dictionary<int, MarkerInformation> innerDict = new Dictionary<int, MarkerInformation>();
                    foreach(KeyValuePair<int, MarkerResult> currentModuleMarker in currentModuleMarkers.Value)
                    {
                        // The name comes from this curve's marker names, even for markers of a
                        // linked module.
                        MarkerInformation markerInformation = MarkerInformation.Create(currentModuleMarker.Value, GetMarkerName(currentModuleMarker.Value.MarkerNumber), noResultAndNotHoldingValues);
                        if (markerInformation != null)
                        {
                            innerDict.Add(currentModuleMarker.Key, markerInformation);
                        }
                    }
                    {
                        // Module numbers are turned into ids through the host; an empty id is
                        // returned when no provider exists.
                        string inspectraModuleId = GetModuleId(currentModuleMarkers.Key, viewHost3);
                        linkedMarkerInfo.Add(inspectraModuleId, innerDict);
                    }
                }
            }
            else
                linkedMarkerInfo = null;
            
            List<string> idList = new List<string>();
            List<bool> validList = new List<bool>();
            List<double> valueList = new List<double>();
            FFTResult result;
            // With a bound data channel the result carries its time range and the synchronized
            // signal values; otherwise a plain result without timestamps is created.
            if (iData!=null && iData.Channel!=null)
            {
                result = new FFTResult(resultArray, timeInfo, timeRange.Begin, timeRange.End);
                manager.MarkerManager.GetSynchronizedSignals(timeRange, idList, validList, valueList);
                manager.AbManager.GetSynchronizedSignals(timeRange, idList, validList, valueList);
                manager.ZoneManager.GetSynchronizedSignals(timeRange, idList, validList, valueList);
                manager.LayoutManager.GetSynchronizedSignals(timeRange, idList, validList, valueList);
                //the values used in the PDA request are not correct if averaging is used.
                UpdateSpeed(normalSpectrumResult, idList, validList, valueList);
            }
            else
                result = new FFTResult(resultArray, timeInfo);

            // Without a usable DeltaBase the plane cannot be placed on the axis, so it is not
            // queued.
            if(DeltaBase > 0.0)
            {
                InspectraBandValueRetriever bandRetriever = new InspectraBandValueRetriever(manager.AcManager.Curves, GetCurveId(), bandInfo);

                // ALWAYS EVEN WHEN BAND : PLOT Y-ZONE
                ZoneData[] zones_Y = manager.ZoneManager.GetCurrentZones_Y(timeRange);
                //remark: only zones from the last curve are actually used to do the checking
                ZoneData[] zones_X = manager.ZoneManager.GetCurrentZones_X(GetCurveId(), timeRange, bandRetriever);

                CurveData cData = new CurveData(result, bandInfo, combInfo, markerInfo, linkedMarkerInfo, DeltaBase, MinBase, zones_X, zones_Y, idList, valueList, validList);
                AddToNewData(cData);
            }
        }

        /// <summary>
        /// Adjusts the synchronized values with the speed reported by the server result. It applies
        /// only when spectrum information and a normal spectrum result are present.
        /// </summary>
        private void UpdateSpeed(InspectraNormalSpectrumResult normalSpectrumResult, List<string> idList, List<bool> validList, List<double> valueList)
        {
            // i know this is ugly, but it was done this way to not cause unexpected breakdowns. 

            if(SpectrumCalculationInfo != null && normalSpectrumResult != null)
            {
                var timeRange = new TimeRange(normalSpectrumResult.XStart, normalSpectrumResult.X);
                var orderChannel = SpectrumCalculationInfo.OrderChannel;
                // With an order channel and a numeric speed, the server speed is used. Otherwise
                // the advance history average over the result's range is appended instead.
                if (!String.IsNullOrEmpty(orderChannel) && !Double.IsNaN(normalSpectrumResult.SpeedValue))
                {
                    // With a speed signal, every entry for the order channel is overwritten with
                    // the server speed, or one entry is appended when none exists.
                    if(SpectrumCalculationInfo.CalculationProperties.SpeedType == InspectraSpeedType.SpeedSignal)
                    {
                        bool rewrote = false;
                        // All matching entries are rewritten, not only the first one.
                        for (int i = 0; i < idList.Count; i++)
                        {
                            string id = idList[i];
                            if(id == orderChannel)
                            {
                                valueList[i] = normalSpectrumResult.SpeedValue;
                                validList[i] = !qualelia.View.Utility.DoubleEx.IsNaNOrInfinity(normalSpectrumResult.SpeedValue);
                                rewrote = true;
                            }
                        }
                        // Appended only when no synchronized signal already named the order
                        // channel.
                        if(!rewrote)
                        {
                            idList.Add(orderChannel);
                            valueList.Add(normalSpectrumResult.SpeedValue);
                            validList.Add(!qualelia.View.Utility.DoubleEx.IsNaNOrInfinity(normalSpectrumResult.SpeedValue));
                        }
                    }
                    // The server speed is always added under the id "inspectraSpeed", whatever the
                    // speed type.
                    idList.Add("inspectraSpeed");
                    valueList.Add(normalSpectrumResult.SpeedValue);
                    validList.Add(!qualelia.View.Utility.DoubleEx.IsNaNOrInfinity(normalSpectrumResult.SpeedValue));
                }
                else
                {
                    // Falls back to the advance channel average when no order channel is set or
                    // the speed is NaN.
                    GetSynchronizedAdvanceId(timeRange, idList, validList, valueList);
                }
            }
        }

        /// <summary>
        /// Copies one server input record into one TimeInformation, keeping their order.
        /// </summary>
        private static TimeInformation[] GetTimeInformations(
            CInputWithTimeParameters[] inputWithTimePar)
        {
            var timeInfo = new TimeInformation[inputWithTimePar.Length];
            int i = 0;
            foreach (CInputWithTimeParameters input in inputWithTimePar)
            {
                TimeInformation info = new TimeInformation();
                info.min = input.InputSignalMinimum;
                info.max = input.InputSignalMaximum;
                info.average = input.InputSignalAverage;
                info.rms = input.InputSignalRMS;
                info.crest = input.InputSignalCrest;
                info.inputForFFT = input.Input;
                info.minActive = input.InputSignalMinimumActive;
                info.maxActive = input.InputSignalMaximumActive;
                info.averageActive = input.InputSignalAverageActive;
                info.rmsActive = input.InputSignalRMSActive;
                info.crestActive = input.InputSignalCrestActive;


                timeInfo[i] = info;

                ++i;
            }
            return timeInfo;
        }

        /// <summary>
        /// Creates one marker information per result, named from the spectrum information. Entries
        /// for which Create returns null are kept in the list.
        /// </summary>
        private List<MarkerInformation> GetMarkerInformation(List<MarkerResult> listWithMarkerResults, bool bNoResultNoHolding)
        {
            List<MarkerInformation> listWithMarkerInformaion = new List<MarkerInformation>();
            foreach (MarkerResult currentMarkerResult in listWithMarkerResults)
            {
                listWithMarkerInformaion.Add
                (
                    MarkerInformation.Create(currentMarkerResult, GetMarkerName(currentMarkerResult.MarkerNumber), bNoResultNoHolding)
                );
            }
            return listWithMarkerInformaion;
        }

        /// <summary>
        /// Unlike markers, bands for which Create returns null are left out, so the list can be
        /// shorter than the results.
        /// </summary>
        private List<BandInformation> GetBandInformation(List<BandResult> listWithBandResults, bool bNoResultNoHolding)
        {
            List<BandInformation> listWithBandInformation = new List<BandInformation>();
            foreach (BandResult currentBandResult in listWithBandResults)
            {
                BandInformation bandInformation =
                    BandInformation.Create(currentBandResult, GetBandName(currentBandResult.BandNumber), bNoResultNoHolding);

                // Combinations are filtered the same way as bands.
                if(bandInformation != null)
                    listWithBandInformation.Add(bandInformation);
            }
            return listWithBandInformation;
        }

        private List<CombinationInformation> GetCombinationInformation(List<CombinationResult> listWithCombResults, bool bNoResultNoHolding)
        {
            List<CombinationInformation> listWithCombInformation = new List<CombinationInformation>();
            foreach (CombinationResult currentCombResult in listWithCombResults)
            {
                CombinationInformation combInformation = 
                    CombinationInformation.Create(currentCombResult, GetCombinationName(currentCombResult.CombinationNumber), bNoResultNoHolding);

                if(combInformation != null)
                    listWithCombInformation.Add(combInformation);
            }
            return listWithCombInformation;
        }



        #endregion

        //
        // Method of interpreting data and forwarding to the painter/calculator.
        //

        /// <summary> Returns true if the curve contains any new plane</summary>
        public bool HasNewData()
        {
            return newData.Count > 0;
        }

        /// <summary> Adds all planes from newData to paintData, remaining only as many as specified. </summary>
        public void AddNewData(bool calc, bool showInspectraXZones)
        {
            if (!HasNewData()) return;

            // While paused, planes go to the pause buffer and the painter is left untouched.
            if (manager.Paused)
                foreach (var cData in newData) AddToPauseData(cData);
            else
            {
                foreach (var cData in newData) AddToPaintData(cData);
                // The painter is recalculated only when calc is true; otherwise a later
                // CalcPaintData call draws the planes.
                if (calc) painter.ReplaceWithReuse(sortedPaintData, showInspectraXZones);
            }

            // The queue is always emptied, whichever buffer received the planes.
            newData.Clear();
        }

        /// <summary>  Adds the most recent plane from newData to paintData.</summary>
        public void AddNewestData(bool calc, bool showInspectraXZones)
        {
            // Only the newest queued plane is kept; older queued planes are discarded.
            if (!HasNewData()) return;

            if (manager.Paused)
                AddToPauseData(newData.Last());
            else
            {
                // Goes through AddToPaintData, so a plane with the newest start time replaces it
                // instead of being appended.
                AddToPaintData(newData.Last());
                if (calc) painter.ReplaceWithReuse(sortedPaintData, showInspectraXZones);
            }

            newData.Clear();
        }

        /// <summary>
        /// Replaces the newest shown (or paused) plane with the newest queued plane, whatever their
        /// start times. Older queued planes are discarded.
        /// </summary>
        public void ReplaceNewestData(bool calc, bool showInspectraXZones)
        {
            if (!HasNewData()) return;

            // While paused, only the pause buffer changes.
            if (manager.Paused)
            {
                if(pauseData.Count > 0)
                    pauseData.RemoveLast();
                pauseData.AddLast(newData.Last());
            }
            else
            {
                // With no planes shown, the plane is simply appended.
                CurveData cData = newData.Last();
                if(paintData.Count > 0)
                {
                    CurveData toBeRemoved = paintData.Last();
                    paintData.RemoveLast();
                    sortedPaintData.Remove(toBeRemoved);
                }
                paintData.AddLast(cData);
                sortedPaintData.Add(cData);

                if(calc)
                    painter.ReplaceWithReuse(sortedPaintData, showInspectraXZones);
            }

            newData.Clear();
        }

        /// <summary>
        /// Moves paused planes into the paint buffers. With keepLast, the newest paused plane goes
        /// back through AddToNewData, where its timestamp filter applies, so it can be shown by the
        /// next AddNewData. The painter is not recalculated here.
        /// </summary>
        public void UnPause(bool keepLast)
        {
            if (pauseData.Count <= 0) return;

            // Queued first and removed from the pause buffer, so the loop below does not paint it
            // as well.
            if (keepLast)
            {
                AddToNewData(pauseData.Last());
                pauseData.RemoveLast();
            }

            // Added in pause order through AddToPaintData, so the plane limit and same-start
            // replacement still apply.
            foreach (CurveData cData in pauseData)
            {
                AddToPaintData(cData);
            }

            // The pause buffer is always empty afterwards.
            pauseData.Clear();
        }

        /// <summary> Calculates the extremes of the signal inside the visible x-range. </summary>
        public bool GetVisibleExtremes(out double vMin, out double vMax)
        {
            // Despite its name, this flag becomes true once any value has been compared, and it is
            // what the method returns.
            bool empty = false;
            vMax = Double.NegativeInfinity;
            vMin = Double.PositiveInfinity;
            // At most PlaneCount painted planes, newest first, are examined; queued planes are
            // always included in full.
            int maxPlanes = manager.LayoutManager.PlaneCount;

            var ac = manager.AbManager;
            var vis = ac.BaseAxis.CurrentScale;
            // The queued planes come first and the painted planes are filled in newest first, so
            // the queued planes count against PlaneCount before the painted ones.
            var datalist = new List<CurveData>(Math.Max(maxPlanes, newData.Count));
            datalist.AddRange(newData);
            // Walks paintData from its newest plane backwards until enough planes are collected.
            for (LinkedListNode<CurveData> i = paintData.Last; i != null && datalist.Count < maxPlanes; i = i.Previous)
                datalist.Add(i.Value);

            foreach (var cData in datalist)
            {
                var mm = cData.GetData(manager.BandSpectrum, BandCurveFunction, BandFunctionDifferenceConfig, EventMode, TeachReferenceForLimits);
                if (mm == null || mm.Length <= 0) continue;
                // Example: a visible range of 10 to 20 with a bin width of 4 gives bins floor(2.5)
                // = 2 to ceil(5) = 5, so the edge bins are included.
                int indexMin = (int)Math.Floor((vis.Min - MinBase) / cData.GetDeltaBase());
                int indexMax = (int)Math.Ceiling((vis.Max - MinBase) / cData.GetDeltaBase());
                // Both indices are clamped into the array, so a range outside the spectrum still
                // reads the first or last bin.
                indexMin = Math.Max(0, Math.Min(mm.Length - 1, indexMin));
                indexMax = Math.Max(0, Math.Min(mm.Length - 1, indexMax));
                if (mm.Length != 0)
                    for (int i = indexMin; i <= indexMax; i++)
                    {
                        vMin = Math.Min(vMin, mm[i]);
                        vMax = Math.Max(vMax, mm[i]);
                        // Becomes true as soon as one bin has been compared.
                        empty = true;
                    }
            }
            return empty;
        }

        /// <summary> Determines the curve's vertical value at a given frequency. </summary>
        public double VisibleValueAt(double freq, ScaleType scaleType)
        {
            // The front plane is the last one in sort order; NaN is returned when no plane is
            // shown.
            if (sortedPaintData.Count > 0)
            {
                // Uses the front plane's data for the lookup.
                return VisibleValueAt(sortedPaintData.Last(), freq, scaleType);
            }
            else
                return Double.NaN;
        }

        /// <summary>
        /// Looks up the plane for a record number; a record that maps outside the shown planes
        /// gives NaN.
        /// </summary>
        public double VisibleValueAt(double freq, int record, ScaleType scaleType)
        {
            // Record numbers are mapped to sorted indices relative to the plane count setting.
            int indexInSortedPaintData = RecordToSortedPaintDataIndex(record);
            if (indexInSortedPaintData >= 0 && indexInSortedPaintData < sortedPaintData.Count)
            {
                CurveData cData = sortedPaintData.ElementAt(indexInSortedPaintData);
                return VisibleValueAt(cData, freq, scaleType);
            }
            else
                return Double.NaN;
        }

        /// <summary> Determines the curve's vertical value at a given frequency. </summary>
        private double VisibleValueAt(CurveData data, double freq, ScaleType scaleType)
        {
            // NaN marks a frequency outside the data or an empty plane.
            double result = double.NaN;
            double[] mm = data.GetData(manager.BandSpectrum, BandCurveFunction, BandFunctionDifferenceConfig, EventMode, TeachReferenceForLimits);
            if (mm == null || mm.Length <= 0)
                return result;
            // Truncation finds the bin at or below freq. Example: bin width 2 and freq 5 give binA
            // 2.
            int binA = (int)((freq - MinBase) / data.GetDeltaBase());

            if (binA >= 0 && binA < mm.Length)
            {
                // The last bin has no right neighbour, so its value is returned without
                // interpolation.
                if (binA == mm.Length - 1)
                    result = mm[mm.Length - 1];
                else
                {
                    double dif;
                    // Linear interpolation between binA and binA + 1. Example: bin width 2 and
                    // freq 5 give dif (5 - 4) / 2 = 0.5, so the result lies halfway between bins 2
                    // and 3.
                    if (scaleType != ScaleType.Logarithmic)
                    {
                        dif = (freq - MinBase - (binA * data.GetDeltaBase())) / (data.GetDeltaBase());
                        result = mm[binA] + (dif * (mm[binA + 1] - mm[binA]));
                    }
                    else
                    {
                        // On a logarithmic scale the fraction is measured in log10 of frequency.
                        // Example: between bins at 10 and 100, freq 31.6 gives a fraction of about
                        // 0.5.
                        double logBinA = Math.Log10(MinBase + (binA * data.GetDeltaBase()));
                        double logFreq = Math.Log10(freq);
                        double logBinB = Math.Log10(MinBase + ((binA + 1) * data.GetDeltaBase()));

                        double logDifA = logFreq - logBinA;
                        double logDifB = logBinB - logBinA;
                        dif = logDifA / logDifB;
                        result = mm[binA] + (dif * (mm[binA + 1] - mm[binA]));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Fills the observer with the curve id and colour, and with the newest painted plane's bin
        /// width, values and y-zone bounds and colours.
        /// </summary>
        public void FillObserverData(ObserverData oData)
        {
            oData.spectrumId = this.DataId;
            oData.color = manager.Res.colorPool[this.Settings.ColorIndex];
            //previously, the signals are coloured according to highest signal
            //now, we only take the data of the newest plane. however, the first plane may be missing, in which case
            //the second plane is taken (if there is one)
            var c = paintData?.Last?.Value;
            // Without a painted plane only the id and colour are filled.
            if (c == null) return;

            oData.delta = c.GetDeltaBase();
            oData.binValues = c.GetData(manager.BandSpectrum, BandCurveFunction, BandFunctionDifferenceConfig,
                EventMode, TeachReferenceForLimits);
            //fill zones
            var count = c.ZoneManagerOnlyYZones.Length;
            oData.zonesMin = new List<double>(count);
            oData.zonesMax = new List<double>(count);
            oData.zonesColor = new List<Color>(count);
            foreach (ZoneData data in c.ZoneManagerOnlyYZones)
            {
                oData.zonesMin.Add(data.min);
                oData.zonesMax.Add(data.max);
                oData.zonesColor.Add(data.color);
            }
        }

        /// <summary>
        /// Empties the painter and all four plane buffers. The read positions are not reset here;
        /// ApplySettings does that separately.
        /// </summary>
        public void ClearPaintData()
        {
            painter.Clear();

            newData.Clear();
            paintData.Clear();
            sortedPaintData.Clear();
            pauseData.Clear();
        }

        /// <summary>
        /// Does nothing while the painter is inactive. bReuse selects ReplaceWithReuse, the call
        /// AddNewData uses, instead of Replace.
        /// </summary>
        public void CalcPaintData(bool showInspectraXZones, bool bReuse)
        {
            if (!painter.Active)
                return;

            // Reuse is the path taken after new planes arrive; the full Replace rebuilds from the
            // sorted planes.
            if (bReuse)
            {
                painter.ReplaceWithReuse(sortedPaintData, showInspectraXZones);
                return;
            }

            painter.Replace(sortedPaintData, showInspectraXZones);
        }

        /// <summary>
        /// Only a GraphPainter draws here; any other painter type draws nothing through this call.
        /// </summary>
        public void Paint(Graphics gfx, int zIndex, bool bThicker, bool bXORColor, bool suppressBrush)
        {
            if (!painter.Active)
                return;

            // The same GraphPainter test is used by the device-context overload below.
            var p = painter as GraphPainter;
            if (p != null)
                p.Paint(gfx, zIndex, bThicker, bXORColor, suppressBrush);
        }

        /// <summary>
        /// Same as the Graphics overload, but draws to a native device context handle.
        /// </summary>
        public void Paint(IntPtr hdc, int zIndex, bool bThicker, bool bXORColor, bool suppressBrush)
        {
            if (!painter.Active)
                return;

            var p = painter as GraphPainter;
            if (p != null)
                p.Paint(hdc, zIndex, bThicker, bXORColor, suppressBrush);
        }

        //
        // Load/save routines.
        //

        public static Curve LoadFromXml(Manager manager, XmlNode node)
        {
            // Settings are loaded first because the constructor needs them.
            var curveSettings = LoadCurveSettingsFromXml(manager, node);

            // createChannels is false, so the loaded curve binds no channels until its settings
            // are applied again.
            Curve c = new Curve(manager, curveSettings, false);
            // A missing LastProfileType element loads as 0.
            c.LastProfileType = (ProfileBaseType)qualelia.View.Utility.XmlHelper.LoadElementInt(node, "LastProfileType", 0);
            string id = qualelia.View.Utility.XmlHelper.LoadElementString(node, "id", "");
            // A missing or invalid stored id results in a fresh Guid.
            c.OverruleId(id);
            return c;
        }

        /// <summary>
        /// Loads an older layout format. The input mode is taken from the bOldOrder and bOldLength
        /// flags instead of the file, except when settings come from the server.
        /// </summary>
        public static Curve LoadOldFromXml(Manager manager, XmlNode node, bool bOldOrder, bool bOldLength)
        {
            var curveSettings = LoadOldCurveSettingsFromXml(manager, node, bOldOrder, bOldLength);

            // createChannels is false, as in LoadFromXml. LastProfileType is not read, since older
            // layouts do not store it.
            Curve c = new Curve(manager, curveSettings, false);
            string id = qualelia.View.Utility.XmlHelper.LoadElementString(node, "id", "");
            c.OverruleId(id);
            return c;
        }

        /// <summary>
        /// When the XML refers to an InSpectra profile the server copy is preferred if the server
        /// has it. The view mode decides between FFT and cycle settings, and plain XML is used as a
        /// fallback.
        /// </summary>
        public static CurveSettings LoadCurveSettingsFromXml(Manager manager, XmlNode node)
        {
            CurveSettings curveSettings = null;
            // For an InSpectra curve whose profile the server no longer has, the settings come
            // from the XML alone.
            if(CurveSettings.XMLContainsInspectra(node))
            {
                // The availability check is made once and serves both view modes.
                bool isInspectraAvailableAtServer = CurveSettings.InspectraIsAvailableAtServer(node, manager.View);
                if(manager.View.Mode == ViewMode.FFT)
                {
                    if(isInspectraAvailableAtServer)
                    {
                        curveSettings = FFTCurveSettings.LoadFromServer(manager.View.ViewHost3, manager.ZoneManager.GetColorOfBand, node);
                    }
                    else
                    {
                        curveSettings = FFTCurveSettings.LoadFromXml(manager.View.ViewHost3, node, true);
                    }
                }
                else
                {
                    if(isInspectraAvailableAtServer)
                    {
                        curveSettings = CycleCurveSettings.LoadFromServer(manager.View.ViewHost3, manager.ZoneManager.GetColorOfBand, node);
                    }
                    else
                    {
                        curveSettings = CycleCurveSettings.LoadFromXml(manager.View.ViewHost3, node, true);
                    }
                }
            }
            // Covers layouts without InSpectra and server loads that returned null.
            if(curveSettings == null)
            {
                if(manager.View.Mode == ViewMode.FFT)
                {
                    curveSettings = FFTCurveSettings.LoadFromXml(manager.View.ViewHost3, node, true);
                }
                else
                {
                    curveSettings = CycleCurveSettings.LoadFromXml(manager.View.ViewHost3, node, true);
                }
            }
            return curveSettings;
        }

        /// <summary>
        /// Always returns FFT settings, since older layouts have only FFT curves.
        /// </summary>
        public static FFTCurveSettings  LoadOldCurveSettingsFromXml(Manager manager, XmlNode node, bool bOldOrder, bool bOldLength)
        {
            FFTCurveSettings curveSettings = null;
            if(CurveSettings.XMLContainsInspectra(node))
            {
                if(CurveSettings.InspectraIsAvailableAtServer(node, manager.View))
                {
                    curveSettings = FFTCurveSettings.LoadFromServer(manager.View.ViewHost3, manager.ZoneManager.GetColorOfBand, node);
                }
                else
                {
                    curveSettings = FFTCurveSettings.LoadFromXml(manager.View.ViewHost3, node, true);
                    // Maps the old flags: no order gives Time, order with length gives Length, and
                    // order without length gives Angle.
                    curveSettings.CalcSettings.InputMode = !bOldOrder ? FFTInputMode.Time :
                        bOldLength ? FFTInputMode.Length : FFTInputMode.Angle;
                }
            }
            if(curveSettings == null)
            {
                curveSettings = FFTCurveSettings.LoadFromXml(manager.View.ViewHost3, node, true);
                curveSettings.CalcSettings.InputMode = !bOldOrder ? FFTInputMode.Time :
                    bOldLength ? FFTInputMode.Length : FFTInputMode.Angle;
            }
            return curveSettings;
        }

        /// <summary>
        /// Saves the settings, then LastProfileType as an integer, which LoadFromXml reads back.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            Settings.SaveToXml(xmlOut, manager.View.ViewHost3);
            qualelia.View.Utility.XmlHelper.AddElement(xmlOut, "LastProfileType", (int)LastProfileType);
        }

        /// <summary>
        /// Returns null when the record number maps outside the shown planes.
        /// </summary>
        public CurveData GetCurveData(int recordNumber)
        {
            int indexInSortedPaintData = RecordToSortedPaintDataIndex(recordNumber);
            if (indexInSortedPaintData >= 0 && indexInSortedPaintData < sortedPaintData.Count)
            {
                return sortedPaintData.ElementAt(indexInSortedPaintData);
            }
            else
                return null;
        }

        /// <summary>
        /// The front plane is the last one in sort order.
        /// </summary>
        public CurveData GetFrontCurveData()
        {
            return sortedPaintData.Count > 0 ? sortedPaintData.Last() : null;
        }

        /// <summary>
        /// The rear plane is the first one in sort order.
        /// </summary>
        public CurveData GetRearCurveData()
        {
            return sortedPaintData.Count > 0 ? sortedPaintData.First() : null;
        }

        public bool HasPaintData(int recordNumber)
        {
            int indexInSortedPaintData = RecordToSortedPaintDataIndex(recordNumber);
            return (indexInSortedPaintData >= 0 && indexInSortedPaintData < sortedPaintData.Count);
        }

        /// <summary>
        /// Record numbers count plane slots up to PlaneCountSetting, and the shown planes fill the
        /// highest slots. Example: a setting of 10 with 4 shown planes maps record 6 to index 0 and
        /// record 9 to index 3, while record 5 gives -1.
        /// </summary>
        public int RecordToSortedPaintDataIndex(int recordNumber)
        {
            // The offset is the number of empty slots before the first shown plane.
            return recordNumber - (manager.LayoutManager.PlaneCountSetting - NbVisualPlanes);
        }

        public CurveStyle GetCurveStyle()
        {
            return CurveStyle;
        }

        public CurveStyle GetRealCurveStyle()
        {
            return CurveStyle;
        }

        public int GetColorIndex()
        {
            return ColorIndex;
        }

        /// <summary>
        /// Hidden settings always hide the curve. In contour layout only the manager's
        /// synchronization curve is visible.
        /// </summary>
        public bool IsHidden()
        {
            if (Settings.Hidden)
                return true;
            // Contour layout shows only one curve, the synchronization curve.
            var contourMode = (manager.LayoutManager.LayoutMode == LayoutMode.Contour);
            if (contourMode && !(manager.AcManager.GetSynchronizationCurve() == this))
                return true;
            return false;
        }

        public FillStyle GetFillStyle()
        {
            return FillStyle;
        }

        public FillStyle GetRealFillStyle()
        {
            return FillStyle;
        }

        public double GetMaxBase()
        {
            return MaxFreq;
        }

        public bool GetImproveVisibilityOfCurvesIfNoFill()
        {
            return Settings.ImproveVisibilityOfCurvesIfNoFill;
        }

        /// <summary>
        /// Returns the unit of the value of the spectrum.
        /// (in fft mode, this is the sensor unit, possibly instead spectrum unit (EU, dB etc))
        /// for file channels it will always return the sensor as FFTSettings will be null
        /// </summary>
        public bool GetValueUnit(out string unit)
        {
            // FFT curves report the spectrum unit. Curves without FFT settings report the sensor
            // unit.
            if (FFTSettings != null)
                return GetSpectrumUnit(out unit);
            else
                return GetInputUnit(out unit);
        }

        /// <summary>
        /// Returns false and an empty unit only when the sensor unit is the input signal's unit and
        /// neither cycle information nor a valid data channel supplies it.
        /// </summary>
        public bool GetInputUnit(out string unit)
        {
            //the user has specified a unit in the gui
            unit = String.Empty;
            // A unit typed as text by the user takes precedence over every other source.
            if (Settings.SensorUnit.IsStringValue)
            {
                unit = Settings.SensorUnit.StringValue;
                return true;
            }
            //the sensor unit is the input signal's own unit (EU)
            if (Settings.SensorUnit.EnumValue == InspectraUnit.UnitOfInputSignal)
            {
                // Cycle information from the server is preferred over the data channel's unit.
                if (CycleCalculationInfo != null)
                {
                    unit = CycleCalculationInfo.InputUnit;
                    return true;
                }
                if (iData != null && iData.Valid)
                {
                    unit = iData.Channel.Unit ?? "";
                    return true;
                }
            }
            //Not EU as sensor unit, but a specific unit has been specified
            else
            {
                // Any other enum value is turned straight into its text.
                unit = EnumUtilityShared.GetStringByEnum(Settings.SensorUnit.EnumValue);
                return true;
            }

            // Reached only when the input signal's unit was requested but could not be found.
            return false;
        }

        /// <summary>
        /// Return the FFTSpectrum unit. FFTSpectrum unit is generated based on some conditions specified
        /// below. In the PDA side, String type will be set as the default, if GUI set a new FFTSpectrum 
        /// unit (mode: ip.spectrum.setting) there should be an apporiate remark in the channel description. 
        /// This function follows ibaanalyzer's old code.
        /// This is really intricate.
        /// Resetting factors (1,10,100 etc...) &amp; pressing a spectrum button etc... influences this.
        /// </summary>
        public bool GetSpectrumUnit(out string unit)
        {
            // Cycle curves have no spectrum unit and return false.
            if (FFTSettings == null)
            {
                unit = String.Empty;
                return false;
            }

            // Magnitude spectrum type with different spectrum components.
            // This reuses code between analyzer and view to avoid author bugs.
            bool power = FFTSettings.CalcSettings.Component == FFTComponent.Spectrum || FFTSettings.CalcSettings.Component == FFTComponent.PowerSpectrum;
            // PowerSpectrum sets both flags, since it counts as power and as cross; Spectrum
            // counts as power only and CPSD as cross only.
            bool cross = FFTSettings.CalcSettings.Component == FFTComponent.CPSD || FFTSettings.CalcSettings.Component == FFTComponent.PowerSpectrum;
            InspectraUnit sensorUnit = default(InspectraUnit);
            // Without a sensor unit there is no spectrum unit either, and the method returns false
            // below.
            if (GetInputUnit(out unit))
            {
                // When the sensor unit is a known unit and a unit adjusted for the factor and the
                // differentiation or integration count exists, the spectrum unit is converted from
                // it.
                if(SpectrumCalculationProperties.TryParseUnit(unit, false, out sensorUnit))
                {
                    // The out parameter overwrites sensorUnit with the adjusted unit.
                    if(SpectrumCalculationProperties.GetUnitWithFactorBetweenUnitEqualTo(sensorUnit,
                        FFTSettings.Factor,
                        FFTSettings.NbDifferentiateOrIntegrate,
                        out sensorUnit))
                    {
                        sensorUnit = SpectrumCalculationProperties.Convert(sensorUnit, power, cross);
                        unit = EnumUtilityShared.GetStringByEnum(sensorUnit);
                        return true;
                    }
                }

                // A unit that cannot be parsed or adjusted is converted as a string from the same
                // factor, count and flags.
                unit = SpectrumCalculationProperties.SensorUnitToSpectrumUnit(unit, 
                    FFTSettings.NbDifferentiateOrIntegrate,
                    power,
                    cross,
                    FFTSettings.Factor);

                return true;
            }

            // No input unit was found.
            unit = String.Empty;
            return false;
        }

        /// <summary>
        /// Returns an empty name when the server information has no band metadata.
        /// </summary>
        public string GetBandName(int bandNumber)
        {
            return BandMetadata == null ? 
                String.Empty : 
                BandMetadata.GetNameOfBand(bandNumber);
        }

        /// <summary>
        /// Combination and marker names are looked up only in spectrum information, so cycle curves
        /// get empty names.
        /// </summary>
        public string GetCombinationName(int combinationNumber)
        {
            return SpectrumCalculationInfo == null ? 
                String.Empty : 
                SpectrumCalculationInfo.GetNameOfCombination(combinationNumber);
        }

        public string GetMarkerName(int markerNumber)
        {
            return SpectrumCalculationInfo == null ? 
                String.Empty : 
                SpectrumCalculationInfo.GetNameOfMarker(markerNumber);
        }


        /// <summary>
        /// Loads the server information for the current InSpectra id and updates LastProfileType.
        /// An empty id clears the information.
        /// </summary>
        public void InitInformationFromServer()
        {
            // The profile type is not updated on this path and keeps its last value.
            if (String.IsNullOrEmpty(InspectraId))
            {
                informationFromServer = null;
                return;
            }

            // Without a host the previous information is kept, though LastProfileType is still
            // recomputed from it.
            if (manager.View.ViewHost3 != null)
            {
                IInspectraInfoProvider prov = manager.View.ViewHost3.GetService(typeof(IInspectraInfoProvider)) as IInspectraInfoProvider;
                
                // FFT curves accept only spectrum information and cycle curves only cycle
                // information; a result of the other kind is stored as null.
                if (FFTSettings != null)
                    informationFromServer = prov.GetInspectraInfo(InspectraId) as SpectrumCalculationInformation;
                else
                    informationFromServer = prov.GetInspectraInfo(InspectraId) as CycleCalculationInformation;
            }
            // Runs after the information is replaced, because IsTeach reads it.
            UpdateLastProfileType();
        }

        /// <summary>
        /// Maps the curve kind and the teach state to one of four profile types.
        /// </summary>
        private void UpdateLastProfileType()
        {
            if(FFTSettings != null)
                LastProfileType = IsTeach ? ProfileBaseType.TeachFft : ProfileBaseType.MonitoringFft;
            else
                LastProfileType = IsTeach ? ProfileBaseType.TeachCycle : ProfileBaseType.MonitoringCycle;
        }

        /// <summary>
        /// A server restart invalidates the read positions, so the next reads start at the
        /// beginning of the available data.
        /// </summary>
        public void OnServerStartedRunning(qualelia.Client.View.IViewHost3 host)
        {
            InitLastTimes();
        }

        /// <summary>
        /// Has the same effect as ResetAdvanceParameters.
        /// </summary>
        public void InitLastTimes()
        {
            lastTimeRefAdvance = -1;
            lastTimeRefData = -1;
            lastTimeRefInspectra = -1;
        }

        /// <summary>
        /// Does nothing for curves without a local calculator.
        /// </summary>
        public void ClearCalculatorBuffers()
        {
            if (calculator != null)
                calculator.ClearBuffers();
        }

        /// <summary>
        /// Returns 1/60 when the advance unit, resolved from the advance channel's own unit if
        /// needed, is HertzInCpm, and 1 for every other unit. Example: an advance value of 1200 is
        /// multiplied by 1/60 to give 20.
        /// </summary>
        public static double GetAdvanceScalingFactorToUse(FFTInputMode inputMode,
                                                          InspectraUnit advanceUnit,
                                                          string advanceId,
                                                          qualelia.Client.View.IViewHost3 host)
        {
            // Left at its default when parsing fails, in which case advanceUnit keeps its given
            // value.
            InspectraUnit inspectraUnit = default(InspectraUnit);
            // advance signal unit is EU
            if (advanceUnit == InspectraUnit.OrderSignalUnit)
            {
                // Get the unit of the advance chanel from the UI instance.
                string advanceUnitString = GetUnit(advanceId, host);

                // Parsing the channel's unit depends on whether the curve is in angle or length
                // mode.
                InspectraInputMode mode = FFTCurveSettings.ConvertToInspectraInputMode(inputMode);
                // Convert the unit to an inspectraUnit.
                if (SpectrumCalculationProperties.ParseAdvanceSignalUnit(advanceUnitString, mode, out inspectraUnit))
                    advanceUnit = inspectraUnit;
            }
            // HertzInCpm is the only unit that gets a factor other than 1.
            if (advanceUnit == InspectraUnit.HertzInCpm)
                return 1.0 / 60.0;
            return 1.0;
        }

        /// <summary>
        /// Cycle curves have no advance signal and always get 1.
        /// </summary>
        public double GetAdvanceScalingFactorToUse()
        {
            if (FFTSettings == null)
                return 1.0;
            return GetAdvanceScalingFactorToUse(FFTSettings.CalcSettings.InputMode,
                                                FFTSettings.AdvanceUnit,
                                                FFTSettings.AdvanceId,
                                                manager.View.ViewHost3);
        }

        /// <summary>
        /// Counts queued and painted planes together against the plane count setting.
        /// </summary>
        public bool AllPlanesAvailable()
        {
            return paintData.Count + newData.Count >= manager.LayoutManager.PlaneCountSetting;
        }

        public int GetNumberOfUsedPlanes()
        {
            return paintData.Count + newData.Count;
        }

        public int GetNumberOfPaintedPlanes()
        {
            return paintData.Count;
        }

        /// <summary>
        /// Trims the buffers down to newNumberOfPlanes, removing the newest queued planes first and
        /// then the newest painted planes. Example: 5 painted and 3 queued with a new limit of 4
        /// removes all 3 queued and 1 painted plane.
        /// </summary>
        public void LimitDataBaseOnNewNumberOfPlanes(int newNumberOfPlanes)
        {
            if(paintData == null || newData == null)
            {
                return;
            }

            // Nothing is removed when the total already fits.
            int numberOfPlanesToRemove = paintData.Count + newData.Count - newNumberOfPlanes;
            if(numberOfPlanesToRemove <= 0)
            {
                return;
            }

            // Queued planes go first, so the planes already shown are kept as long as possible.
            int numberOfPlanesNewDataToRemove = Math.Min(newData.Count, numberOfPlanesToRemove);
            for(int i = 0; i < numberOfPlanesNewDataToRemove; i++)
            {
                newData.RemoveLast();
            }
            numberOfPlanesToRemove -= numberOfPlanesNewDataToRemove;

            // Painted planes are removed from the newest end, and each removal is mirrored in the
            // sorted set.
            int numberOfPlanesPaintDataToRemove = Math.Min(paintData.Count, numberOfPlanesToRemove);
            for(int i = 0; i < numberOfPlanesPaintDataToRemove; i++)
            {
                CurveData toBeRemoved = paintData.Last();
                paintData.RemoveLast();
                sortedPaintData.Remove(toBeRemoved);
            }
        }

        /// <summary>
        /// Method computes continuous time value.
        /// parameter record number use as floating point number as continuous variable
        /// time will be linearly interpolated between record number and record number + 1 
        /// </summary>
        public long GetTime(double continuousRecordNr)
        {
            // NaN and record numbers without a plane both give Int64.MinValue.
            if (Double.IsNaN(continuousRecordNr))
                return Int64.MinValue;

            // The floor and ceiling records are looked up; for a whole number both name the same
            // plane.
            CurveData thisCurvedata = this.GetCurveData((int)continuousRecordNr);
            CurveData nextCurvedata = this.GetCurveData((int)(Math.Ceiling(continuousRecordNr)));
            if (thisCurvedata == null || nextCurvedata == null)
                return Int64.MinValue;

            // Example: record 2.25 weights plane 2 by 0.75 and plane 3 by 0.25.
            double nextTimeweight = continuousRecordNr - (int)continuousRecordNr;
            double thisTimeweight = 1 - nextTimeweight;
            // Each CenterTime is divided by 10000 with integer division before weighting, and the
            // weighted sum is truncated and multiplied by 10000 again, so the result is always a
            // multiple of 10000.
            return (long)(thisTimeweight * (double)(thisCurvedata.CenterTime / 10000L) + nextTimeweight * (double)(nextCurvedata.CenterTime / 10000L)) * 10000L;
        }

        /// <summary>
        /// Changes one band's visibility. Unknown bands and unchanged values cause no notification.
        /// </summary>
        public void VisualizeBand(bool visible, int bandNumber)
        {
            ViewBandMetadata bandMd = Settings.BandMetadata.Find(x => x.BandNumber == bandNumber);
            if (bandMd == null)
                return;
            // Returning here avoids a needless update of the spectrum manager.
            if (bandMd.ShowBand == visible)
                return;
            bandMd.ShowBand = visible;
            manager.View.AllSlavesManager.SpectrumManager.BandsUpdated();
        }

        /// <summary>
        /// Applies the visibility to every listed band that exists, with a single notification when
        /// at least one band changed.
        /// </summary>
        public void VisualizeBands(bool visible, List<int> bandNumbers)
        {
            bool changed = false;
            for (int i = 0; i < Settings.BandMetadata.Count; i++)
            {
                int bandNumber = Settings.BandMetadata[i].BandNumber;
                if (bandNumbers.Contains(bandNumber))
                {
                    if (Settings.BandMetadata[i].ShowBand != visible)
                    {
                        Settings.BandMetadata[i].ShowBand = visible;
                        changed = true;
                    }
                }
            }
            // One notification covers every band changed in this call.
            if (changed)
                manager.View.AllSlavesManager.SpectrumManager.BandsUpdated();
        }

        /// <summary>
        /// Changes one band's collapsed state, with a notification only on a real change.
        /// </summary>
        public void CollapseBand(bool collapse, int bandNumber)
        {
            ViewBandMetadata bandMd = Settings.BandMetadata.Find(x => x.BandNumber == bandNumber);
            if (bandMd == null)
                return;
            if (bandMd.ShowCollapsed == collapse)
                return;
            bandMd.ShowCollapsed = collapse;
            manager.View.AllSlavesManager.SpectrumManager.BandsUpdated();
        }

        public ViewBandMetadata GetBandMetadata(int bandNumber)
        {
            return Settings.BandMetadata.Find(x => x.BandNumber == bandNumber);
        }

        public List<ViewBandMetadata> GetBandMetadata()
        {
            return Settings.BandMetadata;
        }

        /// <summary>
        /// Replaces or adds the metadata for a band. An equal entry as judged by EqualsSpecial is
        /// left as it is with no notification; a replaced entry moves to the end of the list.
        /// </summary>
        public void UpdateSpectrumBandMetadata(ViewBandMetadata spectrumBandMetadata)
        {
            ViewBandMetadata old = Settings.BandMetadata.Find(x => x.BandNumber == spectrumBandMetadata.BandNumber);
            if (old != null)
            {
                // Leaving early avoids notifying the spectrum manager when nothing visible
                // changes.
                if (old.EqualsSpecial(spectrumBandMetadata))
                    return;
                Settings.BandMetadata.Remove(old);
            }
            // Added at the end, so a replaced band changes its position in the list.
            Settings.BandMetadata.Add(spectrumBandMetadata);
            manager.View.AllSlavesManager.SpectrumManager.BandsUpdated();
        }

        /// <summary>
        /// Builds InSpectra spectrum calculation properties from FFT curve settings.
        /// ApplySpectrumCalculationProperties does the reverse mapping.
        /// </summary>
        public static InspectraSpectrumCalculationPropertiesBase GetSpectrumCalculationProperties(FFTCurveSettings cs)
        {
            // UseAllBins is passed to the constructor rather than set afterwards.
            InspectraSpectrumCalculationPropertiesBase result = new InspectraSpectrumCalculationPropertiesBase(cs.UseAllBins);
            result.NumberOfSamples = cs.CalcSettings.ResData;
            result.SensorType = cs.SensorType;
            result.SensorUnit = cs.SensorUnit;
            result.SpectrumType = cs.SpectrumType;
            // An automatic spectrum unit is sent as an empty string unit.
            if (cs.SpectrumUnit == InspectraUnit.Automatic)
                result.SpectrumUnit = new EnumOrString<InspectraUnit>(String.Empty);
            else
                result.SpectrumUnit = new EnumOrString<InspectraUnit>(cs.SpectrumUnit);
            result.MultiplicationFactor = cs.Factor;
            result.NumberOfAverages = cs.AverageCount;
            // Disabled averaging is sent as Off, whatever averaging type is stored.
            result.AveragingType = cs.EnableAveraging ? FFTCurveSettings.ConvertFromAveragingType(
                cs.CalcSettings.AveragingType, cs.AverageCount) : InspectraAveragingType.Off;
            result.Normalized = cs.CalcSettings.ValueMode == FFTValueMode.Normalized;
            // Any component other than Spectrum, CPSD or PowerSpectrum is sent as a spectrum with
            // estimator.
            switch (cs.CalcSettings.Component)
            {
                case FFTComponent.Spectrum:
                    result.SpectrumMethod = InspectraSpectrumMethod.Spectrum;
                    break;
                case FFTComponent.CPSD:
                    result.SpectrumMethod = InspectraSpectrumMethod.CrossPowerSpectrumDensity;
                    break;
                case FFTComponent.PowerSpectrum:
                    result.SpectrumMethod = InspectraSpectrumMethod.PowerSpectrumWithEstimator;
                    break;
                default:
                    result.SpectrumMethod = InspectraSpectrumMethod.SpectrumWithEstimator;
                    break;
            }
            result.SuppressDC = cs.CalcSettings.SurpressDc;
            // The overlap is stored as a fraction and sent as a percentage, so 0.5 becomes 50.
            result.OverlapPercentage = cs.CalcSettings.Overlap*100.0;
            result.WindowType = FFTCurveSettings.ConvertFromFFTWindowType(cs.CalcSettings.Window);
            result.SpeedType = GetSpeedType(cs.CalcSettings.OrderType);
            result.SpeedSignalUnit = cs.SpeedSignalUnit;
            result.LengthSignalUnit = cs.LengthSignalUnit;
            result.OrderCalculationProperties.OrderMode = cs.OrderMode;
            result.OrderCalculationProperties.StartLength = cs.CalcSettings.StartLength;
            result.OrderCalculationProperties.OrderPulsesPerRevolution = cs.OrderPulsesPerRevolution;
            result.OrderCalculationProperties.OrderResolution = cs.CalcSettings.ResLength;
            // Order calculation is enabled for every input mode other than Time.
            result.OrderCalculationProperties.OrderEnable = cs.CalcSettings.InputMode != FFTInputMode.Time;
            result.EvaluationAveragingType = cs.EvaluationAveragingType;
            result.ExpressionTimebase = cs.ExpressionTimebase;
            result.AverageSignals = cs.AverageSignals;
            result.RMSMethod = cs.RMSMethod;
            result.RemoveLinearTrend = cs.RemoveLinearTrend;
            result.FrequencyUnitInCPM = cs.FrequencyUnitInCPM;
            return result;
        }

        /// <summary>
        /// Writes InSpectra calculation properties into FFT curve settings, undoing
        /// GetSpectrumCalculationProperties where the mappings allow.
        /// </summary>
        public static void ApplySpectrumCalculationProperties(SpectrumCalculationProperties prop, FFTCurveSettings cs)
        {
            cs.UseAllBins = prop.UseAllBins;
            cs.CalcSettings.ResData = prop.NumberOfSamples;
            cs.SensorType = prop.SensorType;
            cs.SensorUnit = prop.SensorUnit.Clone();
            cs.SpectrumType = prop.SpectrumType;
            // A unit given as text cannot be stored in the settings and becomes Automatic.
            cs.SpectrumUnit = prop.SpectrumUnit.IsEnumValue ? prop.SpectrumUnit.EnumValue :
                InspectraUnit.Automatic;
            cs.Factor = prop.MultiplicationFactor;

            cs.AverageCount = prop.NumberOfAverages;
            cs.EnableAveraging = prop.AveragingType != InspectraAveragingType.Off;
            cs.CalcSettings.AveragingType = FFTCurveSettings.ConvertToAveragingType(
                        prop.AveragingType);

            cs.CalcSettings.ValueMode = prop.Normalized ? FFTValueMode.Normalized : FFTValueMode.Absolute;
            // Every method other than Spectrum, CPSD or PowerSpectrumWithEstimator becomes
            // MagSpectrum.
            switch (prop.SpectrumMethod)
            {
                case InspectraSpectrumMethod.Spectrum:
                    cs.CalcSettings.Component = FFTComponent.Spectrum;
                    break;
                case InspectraSpectrumMethod.CrossPowerSpectrumDensity:
                    cs.CalcSettings.Component = FFTComponent.CPSD;
                    break;
                case InspectraSpectrumMethod.PowerSpectrumWithEstimator:
                    cs.CalcSettings.Component = FFTComponent.PowerSpectrum;
                    break;
                default:
                    cs.CalcSettings.Component = FFTComponent.MagSpectrum;
                    break;
            }

            cs.CalcSettings.SurpressDc = prop.SuppressDC;
            // The percentage is stored as a fraction, so 50 becomes 0.5.
            cs.CalcSettings.Overlap = prop.OverlapPercentage/100.0;

            cs.NbDifferentiateOrIntegrate = prop.GetNumberOfTimesToIntegrateOrDifferentiate();

            // fft
            cs.CalcSettings.Window = FFTCurveSettings.ConvertToFFTWindowType(prop.WindowType);

            // Mapped back through GetSpeedOrderType. Off, RPM and SpeedChannel round-trip; any
            // other order type comes back as RPM.
            cs.CalcSettings.OrderType = GetSpeedOrderType(prop.SpeedType);
            // The advance unit is the speed unit in speed-channel order mode and the length unit
            // otherwise.
            cs.AdvanceUnit = prop.OrderCalculationProperties.OrderMode == InspectraOrderMode.SpeedChannel ?
                                prop.SpeedSignalUnit : prop.LengthSignalUnit;
            cs.LengthSignalUnit = prop.LengthSignalUnit;
            cs.SpeedSignalUnit = prop.SpeedSignalUnit;
            cs.CalcSettings.StartLength = prop.OrderCalculationProperties.StartLength;
            cs.OrderPulsesPerRevolution = prop.OrderCalculationProperties.OrderPulsesPerRevolution;

            cs.CalcSettings.ResLength = prop.OrderCalculationProperties.OrderResolution;
            // Disabled order calculation gives Time. Enabled, a speed channel order mode gives
            // Angle and any other mode gives Length.
            cs.CalcSettings.InputMode = prop.OrderCalculationProperties.OrderEnable
                                              ? (prop.OrderCalculationProperties.OrderMode ==
                                                 InspectraOrderMode.SpeedChannel)
                                                    ? FFTInputMode.Angle
                                                    : FFTInputMode.Length
                                              : FFTInputMode.Time;

            cs.EvaluationAveragingType = prop.EvaluationAveragingType;
            cs.ExpressionTimebase = prop.ExpressionTimebase;
            cs.AverageSignals = prop.AverageSignals;
            cs.RMSMethod = prop.RMSMethod;
            cs.RemoveLinearTrend = prop.RemoveLinearTrend;
            cs.FrequencyUnitInCPM = prop.FrequencyUnitInCPM;
        }

        /// <summary>
        /// Off maps to SpeedSignal and SpeedChannel to ConstantSpeed; every other order type maps
        /// to SpeedEstimator.
        /// </summary>
        private static InspectraSpeedType GetSpeedType(FFTOrderType orderType)
        {
            if (orderType == FFTOrderType.Off)
                return InspectraSpeedType.SpeedSignal;
            else if (orderType == FFTOrderType.SpeedChannel)
                return InspectraSpeedType.ConstantSpeed;
            else
                return InspectraSpeedType.SpeedEstimator;
        }

        /// <summary>
        /// SpeedSignal maps to Off and SpeedEstimator to RPM; every other speed type maps to
        /// SpeedChannel.
        /// </summary>
        private static FFTOrderType GetSpeedOrderType(InspectraSpeedType speedType)
        {
            if (speedType == InspectraSpeedType.SpeedSignal)
                return FFTOrderType.Off;
            if (speedType == InspectraSpeedType.SpeedEstimator)
                return FFTOrderType.RPM;
            return FFTOrderType.SpeedChannel;
        }


        public void OnLayoutModeChanged()
        {
            var contourMode = (manager.LayoutManager.LayoutMode == LayoutMode.Contour);
            var painterIsContour = (painter.CurveStyle == qualelia.View.FFT.CurveStyle.Contour);

            // The painter is rebuilt only when the layout mode and the painter's style disagree,
            // so switching contour mode on or off swaps between a contour painter and one for the
            // curve's own style.
            if (contourMode != painterIsContour)
                painter = Painter.Create(manager, this,
                    contourMode ?
                        CurveStyle.Contour : CurveStyle);
        }
    }
}
