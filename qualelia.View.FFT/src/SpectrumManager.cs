/*
 * Drives the spectrum slave graph of an FFT view: the constructor builds the chart, overlay, axis,
 * legend, marker and table managers, and they are refreshed whenever the main view reports new
 * paint data or changed settings. SourcePaintDataUpdated gets FFT information for the selected
 * record for each shown curve, feeds it into the SpectrumSlaveCurve objects and turns band and
 * combination results into rows for the two table managers, then rescales the value axis and
 * repaints. ManagerUpdated brings resources, curves, the base axis and markers in line with the
 * main view and ends by forcing that same paint-data refresh. Holding Z zooms both axes onto the
 * band focused in the band table and pauses refreshes until release restores the saved base-axis
 * settings and zoom stack. Holding space shows and emphasizes the focused band, or every band of a
 * focused curve, and on release hides only the bands it turned on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using DevExpress.Data;
using qualelia.Client.View;
using qualelia.Utility;
using qualelia.View.FFT.Tables;
using qualelia.View.Utility;
using cytaRio.Shared.Inspectra;
using System.Xml;
using FFTMode = qualelia.View.FFT.FFTView.ViewMode;

namespace qualelia.View.FFT
{
    /// <summary>
    /// The Z-key and space-key features keep separate saved fields and separate reset methods
    /// (ClearZVariables, ClearSpaceVariables), so one can be held while the other is active;
    /// OnMouseLeftView releases both.
    /// </summary>
    public class SpectrumManager : SlaveGraphManager, IDisposable, IPaintMetadataRetriever
    {
        /// <summary>
        /// Re-entrancy guard for SourcePaintDataUpdated, set inside the try and reset in finally.
        /// It matters because the refresh calls FrequencyMarkersMoved, which runs ManagerUpdated,
        /// which calls ForcePaintDataUpdateInSlave and so SourcePaintDataUpdated again; that nested
        /// call returns at once instead of recursing.
        /// </summary>
        private bool inSourcePaintDataUpdated;
        /// <summary>
        /// ShowBand state of the focused band before LetterZDown forced it visible; LetterZUp hides
        /// the focused band again only when this is false.
        /// </summary>
        private bool bandWasEnabled;
        /// <summary>
        /// Base-axis manual-scale flag and default minimum and maximum captured by the first Z
        /// press (not by selection changes) and restored by LetterZUp; ClearZVariables sets the
        /// bounds back to -1.
        /// </summary>
        private bool manualScaleWasTrue;
        private double manualMin;
        private double manualMax;
        /// <summary>
        /// Base-axis zoom stack captured before the Z zoom and set back on release; null when
        /// nothing was captured.
        /// </summary>
        private List<ScaleDouble> zoomStack;
        /// <summary>
        /// Metadata and curve of the band currently zoomed with Z. IsZLetterBand compares table
        /// rows with these, and a selection change while Z is held uses them to give the previous
        /// band back its visibility.
        /// </summary>
        private ViewBandMetadata spectrumBandMetadataOld;
        private Guid curveGuidOld;
        /// <summary>
        /// Curve whose bands the held space key emphasizes; Guid.Empty when none, which also makes
        /// a selection-change SpaceDown return early.
        /// </summary>
        private Guid curveGuidOldSPACE;
        /// <summary>
        /// True when SpaceDown had to make at least one band visible, so SpaceUp knows it has
        /// ShowBand flags to switch back off.
        /// </summary>
        private bool bandsVisibilityChangedSPACE;
        /// <summary>
        /// Curve ids of the last SourcePaintDataUpdated that came in while paused. Each paused call
        /// replaces the content instead of appending, and UpdateSourcePaintDataAfterPause replays
        /// it.
        /// </summary>
        private List<Guid> listWithGuidsToUpdateAfterPause = new List<Guid>();

        /// <summary>
        /// Each manager is built after the objects it is handed: the chart before the overlay
        /// manager that wraps it, both before the stack manager, and the axis/curve manager before
        /// its first value axis is configured.
        /// </summary>
        public SpectrumManager(FFTView view, AllSlavesManager allSlavesManager, bool plrHost)
            : base(view, allSlavesManager, plrHost)
        {
            // The base axis manager receives the view's base-extremes getter as a delegate, not a
            // value.
            abManager = new AbManager(this, allSlavesManager.View.GetBaseExtremesOfSelectedPlane, true);

            generalSettings = ConstructGeneralSettings();

            chart = new SpectrumSlaveChart(this);
            chart.Visible = true;
            // The chart goes into this manager's own control collection, while the tables are
            // hosted in a separate container by InitTables.
            GetControls().Add(chart);

            olwManager = new OverlayWindowManager(chart);
            olwManager.Visible = true;

            stackManager = new StackManager(olwManager, this, this, chart, SpectrumSlaveChart.TrianglePixelHeight);

            acManager = new SpectrumSlaveAcManager(this);

            // A new spectrum graph starts with a linear value axis in dynamic auto-scaling;
            // SourcePaintDataUpdated rescales on data only in the DynAuto, DynAutoInc and
            // ManualFull modes.
            var axis = acManager.GetFirstValueAxis();
            AxisValueSettings axisValueSettings = axis.CreateSettings();
            axisValueSettings.scalingMode = ScalingMode.DynAuto;
            axisValueSettings.scaleType = ScaleType.Linear;
            axis.ApplySettingsOnConstruction(axisValueSettings);

            legend = new SpectrumSlaveLegend(this);

            additionalLegend = new AdditionalLegend(chart, this, legend);

            // Base extremes are fetched once here so the base axis has a range before any data
            // arrives.
            abManager.UpdateBaseExtremes(false);

            markerManager = new SpectrumSlaveMarkerManager(this);
            markerManager.UseOverlay = true;

            // Tables come last because their managers take this instance and the print control.
            InitTables();
        }

        /// <summary>
        /// Reads the main view manager's flag on each access; the slave keeps no copy of its own.
        /// </summary>
        public override bool BandSpectrum
        {
            get { return view.Manager.BandSpectrum; }
        }

        /// <summary>
        /// The band table is registered and added to the container first and the combination table
        /// second. The tableManagers lookups, the XML order and the child index 1 toggled by
        /// CollapseCombinationTable all follow this order.
        /// </summary>
        private void InitTables()
        {
            SpectrumBandTableManager bandTableManager = new SpectrumBandTableManager(GetPrintControl(), this);
            tableManagers.Add(bandTableManager);
            SpectrumCombinationTableManager combinationTableManager = new SpectrumCombinationTableManager(GetPrintControl(), this);
            tableManagers.Add(combinationTableManager);

            // The split container is parented to the all-slaves control rather than to this
            // manager's controls, and becomes controlWithTables.
            CustomPrintControlSplitContainer container = new CustomPrintControlSplitContainer(AllSlavesManager.AllSlavesControl);
            AllSlavesManager.AllSlavesControl.Controls.Add(container);
            container.Controls.Add(bandTableManager.TableControl);
            container.Controls.Add(combinationTableManager.TableControl);

            controlWithTables = container;
        }

        /// <summary>
        /// Hides the second child of the table container, the combination table when added as in
        /// InitTables; with fewer than two children nothing happens.
        /// </summary>
        internal void CollapseCombinationTable()
        {
            if (controlWithTables.Controls.Count > 1)
            {
                controlWithTables.Controls[1].Visible = false;
            }
        }

        /// <summary>
        /// Shows the second child again under the same child-count check as
        /// CollapseCombinationTable.
        /// </summary>
        internal void DecollapseCombinationTable()
        {
            if (controlWithTables.Controls.Count > 1)
            {
                controlWithTables.Controls[1].Visible = true;
            }
        }

        /// <summary>
        /// Base teardown runs first; then the base axis manager is disposed against the view's
        /// provider and the marker manager is disposed.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            abManager.Dispose(view.Provider);
            markerManager.Dispose();
        }

        /// <summary>
        /// Found by type in tableManagers; null when no such manager is registered, which the Z and
        /// space handlers check before use.
        /// </summary>
        public SpectrumBandTableManager BandTableManager
        {
            get { return tableManagers.Find(x => x is SpectrumBandTableManager) as SpectrumBandTableManager; }
        }
        public SpectrumCombinationTableManager CombinationTableManager
        {
            get { return tableManagers.Find(x => x is SpectrumCombinationTableManager) as SpectrumCombinationTableManager; }
        }

        private readonly List<int> bandNumbersSPACE = new List<int>();
        private readonly List<int> bandNumbersVisChangedSPACE = new List<int>();

        /// <summary>
        /// Returns false for unknown curve ids or curves that are not SpectrumSlaveCurve, otherwise
        /// the curve's own flag; the next method does the same for the spectrum flag.
        /// </summary>
        public bool ShouldApplyBandColorToMainWindow(Guid curveGuid)
        {
            SpectrumSlaveCurve ssc = acManager.GetCurveWithId(curveGuid) as SpectrumSlaveCurve; // cannot be anything else than FFT curve
            if (ssc == null) return false;
            return ssc.ApplyBandColorToMainWindow;
        }

        public bool ShouldApplyBandColorToSpectrumSlave(Guid curveGuid)
        {
            SpectrumSlaveCurve ssc = acManager.GetCurveWithId(curveGuid) as SpectrumSlaveCurve;  // cannot be anything else than FFT curve
            if (ssc == null) return false;
            return ssc.ApplyBandColorToSpectrum;
        }

        /// <summary>
        /// Writes base settings, then each table manager in registration order, then the additional
        /// legend; LoadXmlSettingsHelp reads the table settings back band first, combination
        /// second.
        /// </summary>
        public override void SaveToXmlHelp(XmlWriter xmlOut)
        {
            base.SaveToXmlHelp(xmlOut);

            foreach (var tm in tableManagers)
                tm.SaveToXml(xmlOut);

            additionalLegend.SaveToXml(xmlOut);
        }

        /// <summary>
        /// If Paused is false once this reason is removed, markers are re-read from the main view,
        /// and that chain also forces a full paint-data refresh.
        /// </summary>
        public override void UnPause(int reasonForPause, bool doReqCalc)
        {
            base.UnPause(reasonForPause, doReqCalc);

            if (!Paused)
                FrequencyMarkersMoved(true);
        }

        /// <summary>
        /// Refreshes every curve the main view has, not a subset.
        /// </summary>
        public override void ForcePaintDataUpdateInSlave(bool doNotInvalidate = false)
        {
            var ids = allSlavesManager.View.GetCurveIds();
            SourcePaintDataUpdated(ids, doNotInvalidate);
        }

        /// <summary>
        /// Rebuilds paint data and table rows for the curves in ids that this graph shows. Curves
        /// not in ids are left as they are. Curves in ids with no FFT information, or in contour
        /// layout when they are not the synchronization curve, have their paint data and table rows
        /// cleared. Axes, markers, legend and invalidation follow once all curves are processed.
        /// </summary>
        public override void SourcePaintDataUpdated(List<Guid> ids, bool doNotInvalidate = false, bool calcPaintData = true, bool bResetDynamicScaleSliders = true)
        {
            // A nested call during a refresh is dropped, not queued.
            if (inSourcePaintDataUpdated)
                return;
            // Inactive or collapsed graphs skip the refresh entirely; unlike the paused case, the
            // ids are not remembered for later.
            if (!Active || collapsed)
                return;
            inSourcePaintDataUpdated = true;
            try
            {

                // While paused, for example while Z holds a band zoom, only the latest ids are
                // stored for UpdateSourcePaintDataAfterPause; the finally block still resets the
                // guard after this return.
                if (Paused)
                {
                    listWithGuidsToUpdateAfterPause.Clear();
                    listWithGuidsToUpdateAfterPause.AddRange(ids);
                    return;
                }

                // Selected record, curve order and metadata are read once, so every curve in the
                // loop uses the same snapshot.
                int selectedRecord = allSlavesManager.View.GetSelectedRecord();
                var curveIds = allSlavesManager.View.GetCurveIds();
                var curvesMetadata = allSlavesManager.View.GetCurvesMetadata();

                var bandTableData = new List<SpectrumBandValuesForTableExtended>();
                var combinationTableData = new List<SpectrumCombinationValuesForTable>();

                // Curves that produced no band or combination information in this call are
                // collected, to be removed from the curve lists handed to the table managers.
                var noBandInformationPresent = new List<Guid>();
                var noCombinationInformationPresent = new List<Guid>();

                // Start update function
                for (int cnt = 0; cnt < curveIds.Count; cnt++)
                {
                    // Looping over the view's curve order and filtering by ids makes the rows come
                    // out in view order, whatever order ids has.
                    Guid curveId = curveIds[cnt];
                    if (!ids.Contains(curveId)) continue;

                    var spectrumSlaveCurve = acManager.GetCurveWithId(curveId) as SpectrumSlaveCurve;
                    if (spectrumSlaveCurve == null)
                        continue;

                    // In contour layout only the synchronization curve is drawn here; every other
                    // curve takes the clearing branch below even when FFT information exists.
                    bool isContour = view.Manager.LayoutManager.LayoutMode == LayoutMode.Contour &&
                        curveId != view.Manager.AcManager.SynchronizationCurveId;

                    // Information is requested with this curve's band function; a null result also
                    // takes the clearing branch.
                    var info = allSlavesManager.View.GetFFTInformation(selectedRecord, curveId, spectrumSlaveCurve.BandCurveFunction);
                    if (info != null && !isContour)
                    {
                        spectrumSlaveCurve.CreateSettings();

                        // Zones for both axes are passed together with the information, so the
                        // curve updates its paint data in one call.
                        ZoneData[] zonesX = allSlavesManager.View.GetCurrentZones_X(curveId);
                        ZoneData[] zonesY = allSlavesManager.View.GetCurrentZones_Y(curveId);
                        spectrumSlaveCurve.UpdateData(info, zonesX, zonesY);

                        // A curve counts as having band or combination information only when it
                        // has data values and the matching list is non-null; an empty non-null
                        // list still counts, it just adds no rows.
                        bool foundBandInformation = false;
                        bool foundCombinationInformation = false;
                        if (info.DataValues != null && info.DataValues.Length > 0)
                        {
                            if (info.BandInformations != null)
                            {
                                foundBandInformation = true;
                                foreach (BandInformation bandInformation in info.BandInformations)
                                {
                                    // One table row per band result of this curve.
                                    var bandTablement = new SpectrumBandValuesForTableExtended(acManager as SpectrumSlaveAcManager);
                                    bandTablement.CurveGuid = curveId;
                                    bandTablement.BandNumber = bandInformation.Result.BandNumber;
                                    bandTablement.Description = curvesMetadata.Find(metadata => metadata.CurveId.Equals(curveId)).SignalText;
                                    bandTablement.UpperFreq = bandInformation.Result.Upper;
                                    bandTablement.LowerFreq = bandInformation.Result.Lower;
                                    // Active flags are forced off when the band has no result and
                                    // holds no values; the raw RMS, peak and peak-frequency
                                    // numbers are still copied into the row.
                                    bandTablement.RMSActive = !bandInformation.NoResultAndNotHoldingValues && bandInformation.Result.RMSActive;
                                    bandTablement.PeakActive = !bandInformation.NoResultAndNotHoldingValues && bandInformation.Result.PeakActive;
                                    bandTablement.PeakFreqActive = !bandInformation.NoResultAndNotHoldingValues && bandInformation.Result.PeakPositionActive;
                                    bandTablement.RMSValue = bandInformation.Result.RMS;
                                    bandTablement.PeakValue = bandInformation.Result.Peak;
                                    bandTablement.PeakFreqValue = bandInformation.Result.PeakPosition;
                                    bandTablement.Valid = true;
                                    bandTablement.BandName = bandInformation.BandName;
                                    // Event columns are filled only for bands with a result; rows
                                    // without one get null lists in the else branch.
                                    if (!bandInformation.NoResultAndNotHoldingValues)
                                    {
                                        bandTablement.EventsDeadbands = new List<double>(4);
                                        bandTablement.EventsLimits = new List<double>(4);
                                        bandTablement.EventsTimes = new List<double>(4);
                                        bandTablement.StatusBandEvents = new List<BandEventStatus>();
                                        // Four slots for bands, so each list has exactly four
                                        // entries and index i belongs to event i; a missing event
                                        // result gives zeros and Passive in its slot.
                                        for (int i = 0; i < 4; i++)
                                        {
                                            var evRes = bandInformation.Result.GetEventResult(i);
                                            if (evRes == null)
                                            {
                                                bandTablement.EventsDeadbands.Add(0);
                                                bandTablement.EventsLimits.Add(0);
                                                bandTablement.EventsTimes.Add(0);
                                                bandTablement.StatusBandEvents.Add(BandEventStatus.Passive);
                                            }
                                            else
                                            {
                                                bandTablement.EventsDeadbands.Add(evRes.DeadBand);
                                                bandTablement.EventsLimits.Add(evRes.Limit);
                                                bandTablement.EventsTimes.Add(evRes.Time);
                                                // A true event value marks the limit as breached,
                                                // false as within limits.
                                                if (evRes.Value)
                                                    bandTablement.StatusBandEvents.Add(BandEventStatus.BreachedLimit);
                                                else
                                                    bandTablement.StatusBandEvents.Add(BandEventStatus.WithinLimits);
                                                // One event with invalid metadata is enough to mark
                                                // the whole row; the flag is only cleared here,
                                                // never set.
                                                if (!evRes.ValidMetadata)
                                                {
                                                    bandTablement.ValidEventMetadata = false;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Rows with no result carry null event lists and invalid
                                        // event metadata.
                                        bandTablement.EventsDeadbands = null;
                                        bandTablement.EventsLimits = null;
                                        bandTablement.EventsTimes = null;
                                        bandTablement.StatusBandEvents = null;
                                        bandTablement.ValidEventMetadata = false;
                                    }
                                    bandTableData.Add(bandTablement);
                                }
                            }
                            if (info.CombinationInformations != null)
                            {
                                foundCombinationInformation = true;
                                foreach (CombinationInformation combInformation in info.CombinationInformations)
                                {
                                    // Combination rows mirror band rows but hold a single value
                                    // and a combination number instead of RMS and peak columns.
                                    var combTablement = new SpectrumCombinationValuesForTable();
                                    combTablement.CurveGuid = curveId;
                                    combTablement.CombinationNumber = combInformation.Result.CombinationNumber;
                                    combTablement.Description = curvesMetadata.Find(metadata => metadata.CurveId.Equals(curveId)).SignalText;
                                    combTablement.Value = combInformation.Result.Value;
                                    combTablement.Valid = true;
                                    combTablement.CombinationName = combInformation.CombinationName;
                                    if (!combInformation.NoResultAndNotHoldingValues)
                                    {
                                        combTablement.EventsDeadbands = new List<double>(4);
                                        combTablement.EventsLimits = new List<double>(4);
                                        combTablement.EventsTimes = new List<double>(4);
                                        combTablement.StatusBandEvents = new List<BandEventStatus>();
                                        // Only two event slots for combinations, against four for
                                        // bands, though the lists reserve capacity for four.
                                        for (int i = 0; i < 2; i++)
                                        {
                                            var evRes = combInformation.Result.GetEventResult(i);
                                            if (evRes == null)
                                            {
                                                combTablement.EventsDeadbands.Add(0);
                                                combTablement.EventsLimits.Add(0);
                                                combTablement.EventsTimes.Add(0);
                                                combTablement.StatusBandEvents.Add(BandEventStatus.Passive);
                                            }
                                            else
                                            {
                                                combTablement.EventsDeadbands.Add(evRes.DeadBand);
                                                combTablement.EventsLimits.Add(evRes.Limit);
                                                combTablement.EventsTimes.Add(evRes.Time);
                                                if (evRes.Value)
                                                    combTablement.StatusBandEvents.Add(BandEventStatus.BreachedLimit);
                                                else
                                                    combTablement.StatusBandEvents.Add(BandEventStatus.WithinLimits);
                                                if (!evRes.ValidMetadata)
                                                {
                                                    combTablement.ValidEventMetadata = false;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        combTablement.EventsDeadbands = null;
                                        combTablement.EventsLimits = null;
                                        combTablement.EventsTimes = null;
                                        combTablement.StatusBandEvents = null;
                                        combTablement.ValidEventMetadata = false;
                                    }
                                    combinationTableData.Add(combTablement);
                                }
                            }
                        }
                        // A curve is excluded only when it was processed in this call and lacked
                        // information; curves outside ids are never excluded, so they stay in the
                        // lists given to the tables.
                        if (!foundBandInformation)
                            noBandInformationPresent.Add(curveId);
                        if (!foundCombinationInformation)
                            noCombinationInformationPresent.Add(curveId);
                    }
                    else
                    {
                        spectrumSlaveCurve.ClearPaintData();
                        foreach (var tm in tableManagers)
                        {
                            tm.ClearTable(curveId);
                        }
                    }
                }

                // Starts from every curve of this graph and drops those without band information;
                // for example with curves A, B and C where only B lacked bands, the band table
                // receives the rows plus the ids A and C.
                var allBandCurveId = acManager.GetAllCurveIds();
                allBandCurveId.RemoveAll(delegate(Guid element)
                {
                    return noBandInformationPresent.Contains(element);
                });
                BandTableManager.UpdateDataSource(bandTableData, allBandCurveId);
                var allCombinationCurveId = acManager.GetAllCurveIds();
                allCombinationCurveId.RemoveAll(delegate(Guid element)
                {
                    return noCombinationInformationPresent.Contains(element);
                });
                CombinationTableManager.UpdateDataSource(combinationTableData, allCombinationCurveId);

                // Set the new scale for the value axis
                AxisValue axisValue = acManager.GetFirstValueAxis();

                #region Axes upload stuff
                // Collects graph managers whose axes need repainting after a layout; DoLayout
                // fills it and the view's Invalidate uses it at the end.
                var axesToSetDirty = new HashSet<IGraphManager>();
                AxisValueSettings axSettings = axisValue.CreateSettings();
                if (axisValue != null)
                {
                    // Dynamic modes rescale from the new data and manual full scale re-applies its
                    // fixed range; in both cases a relayout happens only when the scaling call
                    // returns true, and other modes leave the axis untouched.
                    if (axSettings.scalingMode == ScalingMode.DynAuto || axSettings.scalingMode == ScalingMode.DynAutoInc)
                    {
                        // The parameter defaults to true, so a plain refresh discards the
                        // accumulated auto-scaling history before rescaling.
                        if (bResetDynamicScaleSliders)
                        {
                            axisValue.ResetAutoScalingHistory();
                        }
                        // DynAutoScale receives the current time in ticks.
                        if (axisValue.DynAutoScale(DateTime.Now.Ticks))
                        {
                            DoLayout(axesToSetDirty);
                        }
                    }
                    else if (axSettings.scalingMode == ScalingMode.ManualFull)
                    {
                        if (axisValue.ManualScale(false))
                        {
                            DoLayout(axesToSetDirty);
                        }
                    }
                }
                #endregion

                // Callers can skip recalculating paint data, but axes, markers, scale-dependent
                // layers and the additional legend are refreshed anyway.
                if (calcPaintData)
                {
                    CalcPaintData();
                }

                BaseAxesUpdated(true);

                // The marker refresh runs ManagerUpdated, whose own call to
                // ForcePaintDataUpdateInSlave is dropped by the re-entrancy guard.
                FrequencyMarkersMoved(true);

                UpdateScaleDependentThings();

                additionalLegend.Update();

                // With doNotInvalidate neither the chart nor the collected axes are invalidated,
                // so repainting is left to the caller.
                if (!doNotInvalidate)
                {
                    Invalidate();

                    // update all them axes - dirty things
                    AllSlavesManager.View.Invalidate(axesToSetDirty);
                }

                // If the cursor should change after this update, the chart replays its mouse-move
                // handling after the next paint.
                SpectrumSlaveChart specSlaveChart = chart as SpectrumSlaveChart;
                if (specSlaveChart != null)
                {
                    if (ChartBase.ShouldChangeCursor(chart, allSlavesManager.View))
                    {
                        specSlaveChart.CallOnMouseMoveAfterPaint = true;
                    }
                }

            }
            finally
            {
                inSourcePaintDataUpdated = false;
            }
        }

        /// <summary>
        /// Syncs only the parts flagged in updatedObject with the main view, then always runs the
        /// general-settings update, a layout and a full paint-data refresh; invalidating everything
        /// happens only when doNotInvalidate is false.
        /// </summary>
        public override void ManagerUpdated(ManagerUpdatedObject updatedObject, bool doNotInvalidate = false)
        {
            // One SettingsActions instance is shared by resource and marker application and then
            // reused for the final PerformActions.
            var SettingsActions = new SettingsActions(false, false);
            if (updatedObject.ResourceSettings)
            {
                // The slave applies a clone of the view's resource settings.
                ResourceSettings resSettings = view.GetResourceSettings().Clone();
                ApplyResources(resSettings, SettingsActions);
            }

            if (updatedObject.AcManager)
            {
                //Curves
                foreach (SlaveCurve slaveCurve in new List<SlaveCurve>(acManager.Curves))
                {
                    Guid curveId = slaveCurve.GetCurveId();

                    if (!view.HasCurveWithId(curveId))
                    {
                        acManager.Remove(slaveCurve);
                    }
                }

                // The remaining curves then take their settings from the view.
                UpdateSpectrumSlaveCurveSettings();

                // With no curves left, the first value axis takes the color index of the view's
                // first curve, or 0 when the view reports a negative index.
                if (acManager.Curves.Count == 0)
                {
                    int ic = view.GetAxisColorIndexOfFirstCurve();
                    acManager.GetFirstValueAxis().ColorIndex = (ic >= 0) ? ic : 0;
                }

                // A value axis is guaranteed to exist before ordering and axis coloring.
                acManager.AddAxisIfThereIsNone();
                acManager.OrderAllCurvesAndAxes();
                acManager.UpdateColorOfVerticalAxis();
            }


            if (updatedObject.AbManager)
            {
                // The view's base-axis settings are applied except for scale range and scale type,
                // which are kept from the local base axis; the displayed unit is recomputed for
                // that local scale type.
                AbSettings settings = view.GetAbSettings();

                AbSettings localSettings = abManager.CreateSettingsWithAxesSettings();
                settings.manualMax = localSettings.manualMax;
                settings.manualMin = localSettings.manualMin;
                settings.manualScale = localSettings.manualScale;
                settings.scaleType = localSettings.scaleType;
                settings.axisSettingsList[0].DisplayedUnit = view.GetCorrectScaledBaseUnit(localSettings.scaleType);

                abManager.ApplySettings(settings, new SettingsActions(false, false), null);
            }

            if (updatedObject.MarkerManager)
            {
                var markerSettings = view.GetMarkerSettings();

                // Markers are evaluated at the selected record; one is passed on only when its
                // tick is non-negative and neither tick nor sideband offset is NaN.
                int selectedRecord = allSlavesManager.View.GetSelectedRecord();

                var ids = new List<Guid>();
                var ticks = new List<double>();
                var offsets = new List<double>();
                var colors = new List<Color>();
                var names = new List<string>();
                var collapsed = new List<bool>();
                var moduleNumbers = new List<int>();

                foreach (MarkerDefinition md in markerSettings.AllCurrentEnabledMarkerDefinitions)
                {
                    double tick = allSlavesManager.View.GetMarkerTickValue(md.Id, selectedRecord);
                    double offset = allSlavesManager.View.GetSidebandOffset(md.Id, selectedRecord);
                    // Negative sideband offsets are clamped to 0 and NaN is left for the filter
                    // below; for example -3 becomes 0 and the marker stays, while NaN drops it.
                    if (!double.IsNaN(offset) && offset < 0)
                    {
                        offset = 0;
                    }
                    // Markers bound to a curve this graph does not show are skipped; unbound
                    // markers with Guid.Empty are kept.
                    if (md.CurveGuid != Guid.Empty && acManager.GetCurveWithId(md.CurveGuid) == null)
                        continue;
                    if (tick >= 0 && !double.IsNaN(tick) && !double.IsNaN(offset))
                    {
                        ids.Add(md.Id);
                        ticks.Add(tick);
                        offsets.Add(offset);
                        colors.Add(md.Color);
                        names.Add(md.Name);
                        collapsed.Add(md.Collapsed);
                        // Module number is looked up from the module id when there is one,
                        // int.MaxValue for a non-linked marker of this kind, and -1 otherwise.
                        var inspectraModuleId = md.InspectraModuleId;
                        var inspectraModuleNumber = -1;
                        if (!string.IsNullOrEmpty(inspectraModuleId))
                        {
                            inspectraModuleNumber = View.GetInspectraModuleNumber(inspectraModuleId);
                        }
                        else if (md.IsNonLinkedInspectraMarker())
                        {
                            inspectraModuleNumber = int.MaxValue;
                        }
                        moduleNumbers.Add(inspectraModuleNumber);
                    }
                }

                // The seven lists stay aligned index by index because each accepted marker is
                // added to all of them together.
                SlaveMarkerSettings slaveMarkerSettings = SlaveMarkerSettings.RetrieveSpectrumSlaveMarkerSettings(
                 markerSettings, ids, ticks, offsets, colors, names, collapsed, moduleNumbers);
                markerManager.ApplySettings(slaveMarkerSettings, SettingsActions);
            }

            UpdateGeneralSettingBasedOnMainWindow();

            var SettingsActionsThing = new HashSet<IGraphManager>();

            var sw2 = new Stopwatch();
            sw2.Start();
            DoLayout(SettingsActionsThing);
            sw2.Stop();

            // doNotInvalidate is passed on, so the refresh skips its own invalidation when the
            // caller asked for none.
            ForcePaintDataUpdateInSlave(doNotInvalidate);

            // layout is switched off because DoLayout already ran; the shared actions then
            // invalidate everything, followed by the axes collected during layout.
            if (!doNotInvalidate)
            {
                SettingsActions.layout = false;
                SettingsActions.InvalidateAll = true;
                PerformActions(SettingsActions);
                AllSlavesManager.View.Invalidate(SettingsActionsThing);
            }


        }

        /// <summary>
        /// Rebuilds each slave curve's settings from the view's curve settings, maximum base and
        /// base delta, picking the FFT or cycle factory by view mode and passing the curve's
        /// current settings as the starting point.
        /// </summary>
        protected void UpdateSpectrumSlaveCurveSettings()
        {
            foreach (SlaveCurve slaveCurve in acManager.Curves)
            {
                // Get mainCurve settings from View
                CurveSettings curveSettings = view.GetCurveSettings(slaveCurve.GetCurveId());

                double maxBase = View.GetCurveMaxBase(slaveCurve.GetCurveId());
                double deltaBase = View.GetCurveDeltaBase(slaveCurve.GetCurveId());

                // Get current settings
                ValueSlaveCurveSettings oldValSettings = acManager.GetCurveWithId(slaveCurve.GetCurveId()).CreateSettings() as ValueSlaveCurveSettings;
                ValueSlaveCurveSettings newValSettings;

                // The view's curve settings are cast to the type matching the mode, with the
                // previous slave settings as the second argument and true as the last.
                if (view.Mode == FFTMode.FFT)
                {
                    newValSettings = FFTSlaveCurveSettings.GetFFTSlaveCurveSettings(curveSettings as FFTCurveSettings,
                                                                                    oldValSettings as FFTSlaveCurveSettings,
                                                                                    allSlavesManager.View,
                                                                                    this,
                                                                                    deltaBase,
                                                                                    maxBase,
                                                                                    true);
                }
                else
                {
                    newValSettings = CycleSlaveCurveSettings.GetCycleSlaveCurveSettings(curveSettings as CycleCurveSettings,
                                                                                        oldValSettings as CycleSlaveCurveSettings,
                                                                                        allSlavesManager.View,
                                                                                        this  ,
                                                                                        deltaBase,
                                                                                        maxBase,
                                                                                        true);
                }

                // A curve hidden in the slave stays hidden even when the main view shows it; for
                // example slave hidden and view visible gives Hidden true.
                if (newValSettings != null && slaveCurve.Hidden && !curveSettings.Hidden) // Hide curve and invalidate if the visibility has changed
                {
                    newValSettings.Hidden = true;
                }

                // Fill and curve style are kept from the slave curve, not taken from the main
                // view.
                newValSettings.FillStyle = slaveCurve.FillStyle;
                newValSettings.CurveStyle = slaveCurve.CurveStyle;

                var SettingsActions = new SettingsActions(false, false);
                if (newValSettings != null)
                    slaveCurve.ApplySettings(newValSettings, SettingsActions);
            }
        }

        /// <summary>
        /// Does nothing unless the graph or a table is visible. Chart, axes and paint data are
        /// refreshed only when the graph is visible, while every table control is invalidated with
        /// its children either way.
        /// </summary>
        public void BandsUpdated()
        {
            if (GraphVisible || TableVisible)
            {
                var SettingsActions = new SettingsActions(false, false);

                SettingsActions.invalidateChart = GraphVisible;
                SettingsActions.invalidateAxes = GraphVisible;
                // calcPaintData also makes this class's PerformActions update the band stack layer
                // first.
                SettingsActions.calcPaintData = GraphVisible;

                PerformActions(SettingsActions);

                foreach (var tm in tableManagers)
                {
                    tm.TableControl.Invalidate(true);
                }
            }
        }

        /// <summary>
        /// After a pause the factor axes are recomputed with the main window's base extremes
        /// fetched again.
        /// </summary>
        public override void UpdateFactorAxesAfterPause()
        {
            BaseAxesUpdated(true);
        }

        /// <summary>
        /// Ignored while paused; UpdateFactorAxesAfterPause repeats it later. The Graphics from the
        /// view is handed to UpdateFactorAxes and disposed when the block ends; the two out flags
        /// are not used here.
        /// </summary>
        public override void BaseAxesUpdated(bool bMainWindowBaseExtremesChanged)
        {
            if (Paused)
                return;

            using (Graphics g = view.CreateGraphics())
            {
                if (bMainWindowBaseExtremesChanged)
                {
                    abManager.UpdateBaseExtremes(false);
                }
                bool baseExtremesChanged, zoomCacheCleared;

                this.abManager.UpdateFactorAxes(g, out baseExtremesChanged, out zoomCacheCleared);
            }
        }

        /// <summary>
        /// Replays the last ids stored while paused; with none stored no refresh happens. The list
        /// is not cleared here, so a later replay without a new paused call sends the same ids.
        /// </summary>
        public override void UpdateSourcePaintDataAfterPause()
        {
            if (listWithGuidsToUpdateAfterPause.Count > 0)
                SourcePaintDataUpdated(listWithGuidsToUpdateAfterPause, false);
        }

        /// <summary>
        /// This graph adds no extra value bands.
        /// </summary>
        protected List<VerticalZoneSettings> GetAdditionalValueBands()
        {
            return null;
        }

        /// <summary>
        /// Localized resource text, or the fixed invariant name when no localization is wanted.
        /// </summary>
        public override string GetDisplayName(bool bLocalizedName)
        {
            return bLocalizedName ? Properties.Resources.Spectrum : "Spectrum";
        }

        /// <summary>
        /// Fixed identifier, independent of view mode and language.
        /// </summary>
        public override string GetName()
        {
            return "SpectrumManager";
        }

        /// <summary>
        /// Builds the properties tree for this graph: a root node titled by view mode, a base-axes
        /// child and a value-axis child, all editing the same settings snapshot in
        /// PropSettingsForForm. nodeToSelect is set to the node that matches the object that opened
        /// the dialog. Subscribes OnApplyProperties to Save; StopGettingProperties removes it and
        /// disposes the snapshot's resources.
        /// </summary>
        public override SlaveManagerSettingsBase GetProperties(GenericViewProperties prop, IViewPreferencesNode parent, object propertyCaller, ManagerSettings managerSettings, ref IViewPreferencesNode nodeToSelect)
        {
            var isLocalPropertyCaller = IsLocalPropertyCaller(propertyCaller);

            // A fresh snapshot is taken on each call; the node controls are created later by the
            // lambdas, which read it through the field.
            PropSettingsForForm = CreateSettings();
            var tableSettings = ((SlaveGraphManagerSettings)PropSettingsForForm).BandTableSettings;
            var genSettings = ((SlaveGraphManagerSettings)PropSettingsForForm).generalSettings as GraphSlaveGeneralSettings;

            #region SS node
            var specN = prop.AddNode(
                (view.Mode == FFTMode.FFT) ?
                Properties.Resources.SpectrumSlave :
                Properties.Resources.CurveSlave,
                null, null,
            () => new Dialogs.ControlSpectrumSlave(Dialogs.ControlDialogInfo.Get(this),
                                                ((SlaveGraphManagerSettings)PropSettingsForForm).acSettings,
                                                ((SlaveGraphManagerSettings)PropSettingsForForm).alSettings,
                                                genSettings,
                                                tableSettings), !isLocalPropertyCaller);
            // Opened from this manager itself: select the root node.
            if (propertyCaller == this)
                nodeToSelect = specN;
            #endregion SS node

            #region XSA node
            var xaaN = prop.AddNode(
                Properties.Resources.BaseAxes, Icons.Gui.All.Images.AxisX(16), specN,
            () => new Dialogs.ControlAxesBaseSlave(Dialogs.ControlDialogInfo.Get(this),
                    PropSettingsForForm as SlaveGraphManagerSettings,
                    this));

            // Opened from a base or factor axis owned by this manager: select the base-axes node.
            if ((propertyCaller is AxisBase && ((AxisBase)propertyCaller).Manager == this) ||
                (propertyCaller is AxisFactor && ((AxisFactor)propertyCaller).Manager == this))
                nodeToSelect = xaaN;
            #endregion XSA node


            #region YSA nodes
            //AxisValue metadata
            var curves = AcManager.Curves;
            var valueAxes = AcManager.ValueAxes;
            var curveVisualizationIndices = new List<int>();
            int indexToSelect = -1;
            // Records each curve setting's 1-based position in the view's curve list, 0 when the
            // view lacks the curve because IndexOf gives -1; the second view curve gives 2.
            // Settings index i is matched against AcManager.Curves[i], so both lists must share
            // order and length.
            for (int axieIndex = 0; axieIndex < ((SlaveGraphManagerSettings)PropSettingsForForm).acSettings.slaveCurveSettingsList.Count; ++axieIndex)
            {
                var curveSetting = ((SlaveGraphManagerSettings)PropSettingsForForm).acSettings.slaveCurveSettingsList[axieIndex];
                int index = view.GetCurveIds().IndexOf(curveSetting.CurveId) + 1;
                curveVisualizationIndices.Add(index);

                if (propertyCaller == curves[axieIndex])
                {
                    indexToSelect = axieIndex;
                }
            }
            var axieN = prop.AddNode(
                Properties.Resources.AxisValue, Icons.Gui.All.Images.AxisY(16), specN,
            () => new Dialogs.ControlAxisValueSlave(Dialogs.ControlDialogInfo.Get(this),
                                                    PropSettingsForForm as SlaveGraphManagerSettings,
                                                    managerSettings,
                                                    true,
                                                    true,
                                                    curveVisualizationIndices,
                                                    indexToSelect));
            // Opened from the first value axis or from one of the curves: select the value-axis
            // node.
            if (propertyCaller == valueAxes[0] || indexToSelect >= 0)
                nodeToSelect = axieN;

            #endregion YSA nodes

            // Each call subscribes once more, so every GetProperties has to be paired with
            // StopGettingProperties.
            prop.Save += OnApplyProperties;

            return PropSettingsForForm;
        }


        /// <summary>
        /// Removes the save handler and disposes the resource settings of the snapshot created in
        /// GetProperties.
        /// </summary>
        public override void StopGettingProperties(GenericViewProperties prop)
        {
            prop.Save -= OnApplyProperties;
            ((SlaveGraphManagerSettings)PropSettingsForForm).resourceSettings.Dispose();
        }

        /// <summary>
        /// Adds a Properties item whose Tag carries the band table manager and the curve id for
        /// OnShowProperties; disabled while the view is locked, and a null menu is ignored.
        /// </summary>
        public override void AddOnShowPropertiesFromTableToContextMenu(ContextMenuStrip menu, Guid curveGuid)
        {
            if (menu == null)
                return;

            ToolStripMenuItem oProperties = new ToolStripMenuItem(qualelia.View.FFT.Properties.Resources.Properties);
            oProperties.Click += OnShowProperties;
            oProperties.Tag = new object[] { this.BandTableManager, curveGuid };
            oProperties.Enabled = !View.IsLocked();
            menu.Items.Add(oProperties);
        }

        /// <summary>
        /// General settings depend on the view mode and the concrete manager type.
        /// </summary>
        protected override SlaveGeneralSettings ConstructGeneralSettings()
        {
            return new GraphSlaveGeneralSettings(view.Mode, GetType());
        }

        /// <summary>
        /// Besides base settings, reads zone, marker, additional-legend and both table settings;
        /// the table list is cleared and refilled band first, combination second, matching the
        /// order SaveToXmlHelp writes.
        /// </summary>
        protected override void LoadXmlSettingsHelp(XmlNode slaveNode, SlaveManagerSettingsBase s, Type managerType)
        {
            base.LoadXmlSettingsHelp(slaveNode, s, managerType);
            if (s is SlaveGraphManagerSettings)
            {
                var settings = s as SlaveGraphManagerSettings;
                settings.zoneSettings = ZoneManagerSettings.LoadFromXml(slaveNode);
                settings.markerSettings = SlaveMarkerSettings.LoadFromXml(slaveNode);
                settings.alSettings = AdditionalLegend.LoadFromXml(slaveNode);
                settings.tableSettingsList.Clear();
                settings.tableSettingsList.Add(SpectrumBandTableManager.LoadFromXml(view.Mode, slaveNode));
                settings.tableSettingsList.Add(SpectrumCombinationTableManager.LoadFromXml(view.Mode, slaveNode));
            }
        }

        /// <summary>
        /// Markers receive a clone of the incoming marker settings; each table's settings are
        /// applied only when both its manager and its settings exist.
        /// </summary>
        protected override void ApplySettings(SlaveManagerSettingsBase newSettings, SettingsActions actions)
        {
            base.ApplySettings(newSettings, actions);
            if (newSettings is SlaveGraphManagerSettings)
            {
                var settings = newSettings as SlaveGraphManagerSettings;
                markerManager.ApplySettings(settings.markerSettings.Clone(), actions);

                if (BandTableManager != null && settings.BandTableSettings != null)
                    this.BandTableManager.ApplySettings(settings.BandTableSettings);
                if (CombinationTableManager != null && settings.CombinationTableSettings != null)
                    this.CombinationTableManager.ApplySettings(settings.CombinationTableSettings);

                additionalLegend.ApplySettings(settings.alSettings, actions);
            }
        }

        /// <summary>
        /// Path used by the properties dialog: unlike ApplySettings it does not call the base
        /// version or apply markers, and it routes base-axis and value-axis settings through
        /// spectrum-specific methods.
        /// </summary>
        public override void ApplyPropertiesSettings(SlaveManagerSettingsBase newSettings, SettingsActions actions)
        {
            if (newSettings is SlaveGraphManagerSettings)
            {
                var settings = newSettings as SlaveGraphManagerSettings;
                ApplyGeneral(settings.generalSettings, actions);

                this.abManager.ApplySpectrumSlavePropertiesSettings(settings.abSettings, actions);
                (this.AcManager as SpectrumSlaveAcManager).ApplySpectrumSlaveSettingsAxes(settings.acSettings as SpectrumSlaveAcSettings, actions);

                if (BandTableManager != null && settings.BandTableSettings != null)
                    this.BandTableManager.ApplySettings(settings.BandTableSettings);
                if (CombinationTableManager != null && settings.CombinationTableSettings != null)
                    this.CombinationTableManager.ApplySettings(settings.CombinationTableSettings);

                additionalLegend.ApplySettings(settings.alSettings, actions);
            }
        }

        /// <summary>
        /// Adds marker and additional-legend settings to what the base creates.
        /// </summary>
        protected override void CreateSettingsHelp(SlaveManagerSettingsBase s)
        {
            base.CreateSettingsHelp(s);
            if (s is SlaveGraphManagerSettings)
            {
                var settings = s as SlaveGraphManagerSettings;
                settings.markerSettings = markerManager.CreateSettings();

                settings.alSettings = additionalLegend.CreateSettings();
            }
        }

        /// <summary>
        /// When paint data is to be recalculated, the band stack layer is brought up to date before
        /// the base performs the actions.
        /// </summary>
        public override void PerformActions(SettingsActions actions)
        {
            if (actions.calcPaintData)
            {
                (this.AcManager as SpectrumSlaveAcManager).BandStackLayer.Update(false);
            }
            base.PerformActions(actions);
        }

        /// <summary>
        /// Builds settings for a new slave curve from the view's curve settings through the factory
        /// overload without previous slave settings, adds the curve, then runs the shared post-add
        /// handling.
        /// </summary>
        public override void AddCurve(Guid id)
        {
            // Get mainCurve settings from View
            CurveSettings curveSettings = View.GetCurveSettings(id);

            double maxBase = View.GetCurveMaxBase(id);
            double deltaBase = View.GetCurveDeltaBase(id);
            ValueSlaveCurveSettings valSettings;

            if (View.Mode == FFTMode.FFT)
            {
                valSettings = FFTSlaveCurveSettings.GetFFTSlaveCurveSettings(curveSettings as FFTCurveSettings,
                                                                            view,
                                                                            this,
                                                                            deltaBase,
                                                                            maxBase,
                                                                            false);
            }
            else
            {
                valSettings = CycleSlaveCurveSettings.GetCycleSlaveCurveSettings(curveSettings as CycleCurveSettings,
                                                                                view,
                                                                                this,
                                                                                deltaBase,
                                                                                maxBase,
                                                                                false);
            }

            SpectrumSlaveCurve slaveCurve = new SpectrumSlaveCurve(this, valSettings);
            AcManager.AddCurve(slaveCurve);

            AfterCurveRemovedOrAdded();
        }

        /// <summary>
        /// Takes the multiplier from the main manager, so slave and main window move the
        /// interactive marker alike.
        /// </summary>
        public override double GetInteractiveMarkerMultiplier()
        {
            return allSlavesManager.View.GetMainManagerInteractiveMarkerMultiplier();
        }

        /// <summary>
        /// Moves the interactive marker to the middle of the tick axis's current scale, for example
        /// 250 for a 0 to 500 scale; the view is told first, then the other slaves.
        /// </summary>
        public override void CenterInteractiveMarker()
        {
            var newMarkerTickValue = (abManager.TickAxis.CurrentScale.Min + abManager.TickAxis.CurrentScale.Max) / 2;
            view.InteractiveMarkerMoved(newMarkerTickValue);
            allSlavesManager.FrequencyMarkerMoved();
        }

        /// <summary>
        /// Guard because ManagerUpdated reaches ForcePaintDataUpdateInSlave, whose refresh calls
        /// FrequencyMarkersMoved again.
        /// </summary>
        private bool frequencyMarkersMovedRecursion;
        /// <summary>
        /// Re-reads markers from the main view through a marker-only ManagerUpdated; skipped while
        /// paused, and UnPause calls it again once no pause is left. The parameter is not read.
        /// </summary>
        public void FrequencyMarkersMoved(bool goingOutOfScaleIsAllowed)
        {
            if (frequencyMarkersMovedRecursion)
                return;

            if (!Paused)
            {
                frequencyMarkersMovedRecursion = true;
                this.ManagerUpdated(new ManagerUpdatedObject(false) { MarkerManager = true }, false);
                frequencyMarkersMovedRecursion = false;
            }
        }

        /// <summary>
        /// On connect the curve set is synced with the view before the legend is updated.
        /// </summary>
        public void OnServerConnectedEvent(object sender, EventArgs e)
        {
            this.ManagerUpdated(new ManagerUpdatedObject(false) { AcManager = true }, false);
            legend.Update();
        }

        /// <summary>
        /// On disconnect only the legend is updated; curves are left as they are.
        /// </summary>
        public void OnServerDisconnectedEvent(object sender, EventArgs e)
        {
            legend.Update();
        }

        /// <summary>
        /// Same curve construction as AddCurve, run when a curve is dropped here from the legend.
        /// </summary>
        public override void OnDragDropFromLegendHelp(Guid curveId)
        {
            // Get mainCurve settings from View
            CurveSettings curveSettings = View.GetCurveSettings(curveId);

            double maxBase = View.GetCurveMaxBase(curveId);
            double deltaBase = View.GetCurveDeltaBase(curveId);
            ValueSlaveCurveSettings valSettings;

            if (view.Mode == FFTMode.FFT)
            {
                valSettings = FFTSlaveCurveSettings.GetFFTSlaveCurveSettings(curveSettings as FFTCurveSettings,
                                                                            View,
                                                                            this,
                                                                            deltaBase,
                                                                            maxBase,
                                                                            false);
            }
            else
            {
                valSettings = CycleSlaveCurveSettings.GetCycleSlaveCurveSettings(curveSettings as CycleCurveSettings,
                                                                                View,
                                                                                this,
                                                                                deltaBase,
                                                                                maxBase,
                                                                                false);
            }

            SpectrumSlaveCurve slaveCurve = new SpectrumSlaveCurve(this, valSettings);
            AcManager.AddCurve(slaveCurve);

            AfterCurveRemovedOrAdded();
        }

        /// <summary>
        /// No hover handling for legend drags in this graph.
        /// </summary>
        public override void OnDragOverFromLegend(DragEventArgs e)
        {
        }

        /// <summary>
        /// No leave handling for legend drags in this graph.
        /// </summary>
        public override void OnDragLeaveFromLegend()
        {
        }

        /// <summary>
        /// Highest event value when events count for dynamic autoscale, otherwise double.MinValue,
        /// which no maximum comparison can be raised by; the lower bound below mirrors this with
        /// double.MaxValue.
        /// </summary>
        public override double GetForcedUpperVisibleYValue()
        {
            SpectrumSlaveAcManager ssac = AcManager as SpectrumSlaveAcManager;
            if (ssac == null) return double.MinValue;
            if (ssac.ShowEventsOnDynamicAutoscale)
                return (this.chart as SpectrumSlaveChart).GetMaximumEventValue();
            return double.MinValue;
        }

        public override double GetForcedLowerVisibleYValue()
        {
            SpectrumSlaveAcManager ssac = AcManager as SpectrumSlaveAcManager;
            if (ssac == null) return double.MaxValue;
            if (ssac.ShowEventsOnDynamicAutoscale)
                return (this.chart as SpectrumSlaveChart).GetMinimumEventValue();
            return double.MaxValue;
        }

        /// <summary>
        /// Showing selects this graph; hiding lets the view keep something visible and pick another
        /// graph to select.
        /// </summary>
        public override void ShowSlaveTable(bool show)
        {
            if (show)
            {
                allSlavesManager.ShowSpectrumSlaveTable(false, false);
                allSlavesManager.View.SetSelectedGraph(this);
            }
            else
            {
                allSlavesManager.HideSpectrumSlaveTable();
                allSlavesManager.View.BeSureAtLeastSomethingIsVisualized();
                allSlavesManager.View.TryToSelectOneGraph();
            }
        }

        /// <summary>
        /// A graph being shown first resets its value scale if that scale is dynamic.
        /// </summary>
        public override void ShowSlaveGraph(bool show)
        {
            if (show)
            {
                ResetValueScaleIfDynamicScale();

                allSlavesManager.ShowSpectrumSlaveGraph(false, false);
                allSlavesManager.View.SetSelectedGraph(this);
            }
            else
            {
                allSlavesManager.HideSpectrumSlaveGraph();
                allSlavesManager.View.BeSureAtLeastSomethingIsVisualized();
                allSlavesManager.View.TryToSelectOneGraph();
            }
        }

        /// <summary>
        /// Acts only when the cursor is over the chart: a highlighted marker is disabled if the
        /// chart finds one, otherwise the highlighted band is deleted.
        /// </summary>
        public override void DeleteDown()
        {
            var spectrumSlaveChart = chart as SpectrumSlaveChart;

            Point curPos = chart.PointToClient(System.Windows.Forms.Cursor.Position);
            bool isOverGraph = chart.ClientRectangle.Contains(curPos);

            if (isOverGraph && !spectrumSlaveChart.DisableFirstHighlightedMarker())
                spectrumSlaveChart.DeleteFirstHighlightedBand();
        }

        /// <summary>
        /// Resets all Z-key state, including -1 bounds and a null zoom stack, so the next press
        /// captures fresh values.
        /// </summary>
        private void ClearZVariables()
        {
            ZIsDown = false;
            bandWasEnabled = false;
            manualScaleWasTrue = false;
            manualMin = -1;
            manualMax = -1;
            zoomStack = null;
            spectrumBandMetadataOld = null;
            curveGuidOld = Guid.Empty;
        }
        public bool ZIsDown
        {
            get;
            private set;
        }

        /// <summary>
        /// True for the table row of the band currently zoomed with Z; a null row, or no band
        /// zoomed, gives false.
        /// </summary>
        public bool IsZLetterBand(SpectrumBandValuesForTableExtended bandValues)
        {
            if (bandValues == null)
                return false;

            return bandValues.CurveGuid == curveGuidOld
                && spectrumBandMetadataOld != null
                && bandValues.BandNumber == spectrumBandMetadataOld.BandNumber;
        }

        /// <summary>
        /// Undoes LetterZDown: restores the saved base-axis manual flag and bounds and the saved
        /// zoom stack, undoes value-axis zooms, switches band highlighting off, hides the band now
        /// focused in the table if Z had to show it, and lifts the pause. Returns at once when Z is
        /// not down.
        /// </summary>
        public override void LetterZUp()
        {
            if (!ZIsDown)
                return;

            ZIsDown = false;

            AbSettings abSett = abManager.CreateSettingsWithAxesSettings();
            abSett.manualScale = manualScaleWasTrue;
            // These are the values saved at the first press; after ClearZVariables they would be
            // -1, and the early return on ZIsDown keeps a second release from applying them.
            abSett.manualMin.SetStatic(manualMin);
            abSett.manualMax.SetStatic(manualMax);

            var SettingsActions = new SettingsActions(false, false);
            this.abManager.ApplySettings(abSett, SettingsActions, null);

            AxisBase bax = this.AbManager.BaseAxis;
            if (zoomStack != null)
            {
                // It is possible that the axis is on step changing, if we would undo the zoom stack now it would
                // automatically disables the stepping, therefore as much as BandTableManager does not handle multiple
                // selections, we need to zoom undo them with force
                bax.SetZoomStack(zoomStack);
            }


            // Forced zoom undo on every value axis, matching the forced zooms in LetterZDown.
            foreach (AxisValue ax in this.AcManager.ValueAxes)
            {
                ax.ZoomUndo(true);
            }

            if (BandTableManager != null)
                BandTableManager.EnableBandHighlighting(false);

            Guid curveGuid = Guid.Empty;
            int selectedBandIndex;
            // The focused band is looked up again at release time.
            ViewBandMetadata spectrumBandMetadata = BandTableManager != null ?
                BandTableManager.GetFocusedSpectrumBandMetadata(out selectedBandIndex, out curveGuid) : null;

            if (spectrumBandMetadata != null && !bandWasEnabled)
                EnableOrDisableBand(spectrumBandMetadata, curveGuid, false);

            OnRectZoom();

            // Lifts the BAND pause set by LetterZDown; if no other reason remains, UnPause
            // refreshes markers and with them the paint data.
            UnPause((int)PauseReason.BAND, true);

            var specSlave = chart as SpectrumSlaveChart;
            if (specSlave != null)
            {
                specSlave.CallOnMouseMoveAfterPaint = true;
            }
            ClearZVariables();

            // Just to make sure...
            ZIsDown = false;
        }

        public override void LetterZDown()
        {
            LetterZDown(false);
        }

        /// <summary>
        /// Zooms the base axis to the focused band with half a band width of margin on each side,
        /// zooms the value axes to the band's data, and pauses updates. Requires the cursor in the
        /// view, a visible table, a focused band whose curve shows bands and has paint data, and a
        /// band with positive upper, lower below upper and positive delta; any failed check returns
        /// before zooming. With selectionChanged the zoom moves to the new focus without
        /// overwriting what the first press saved.
        /// </summary>
        public void LetterZDown(bool selectionChanged)
        {
            if (ZIsDown && !selectionChanged)
                return;

            if (!allSlavesManager.View.ContainsMouseCursor())
                return;

            if (!TableVisible)
                return;

            if (BandTableManager == null)
                return;

            // On a new selection the previously zoomed band gets back the visibility it had before
            // the press.
            if (selectionChanged && spectrumBandMetadataOld != null && curveGuidOld != Guid.Empty)
            {
                EnableOrDisableBand(spectrumBandMetadataOld, curveGuidOld, bandWasEnabled);
            }
            spectrumBandMetadataOld = null;
            curveGuidOld = Guid.Empty;

            // Value zooms of a previous press are undone before new ones are computed; this
            // happens even if a check below then returns.
            foreach (AxisValue ax in this.AcManager.ValueAxes)
            {
                ax.ZoomUndo(true);
            }

            int selectedBand;
            Guid guid;
            ViewBandMetadata spectrumBandMetadata = BandTableManager.GetFocusedSpectrumBandMetadata(out selectedBand, out guid);
            if (spectrumBandMetadata == null)
                return;

            if (selectedBand < 0 || guid == Guid.Empty)
                return;

            SpectrumSlaveCurve ssc = acManager.GetCurveWithId(guid) as SpectrumSlaveCurve;  // cannot be anything else than FFT curve
            if (ssc == null) return;
            if (!ssc.ShowBands)
                return;

            SpectrumSlaveCurveData ssCurveData = ssc.PaintData as SpectrumSlaveCurveData;
            if (ssCurveData == null)
                return;
            var binfos = ssCurveData.GetBandsInformations();
            if (binfos == null)
                return;

            var bint = binfos.Find(x => x.Result.BandNumber == selectedBand);
            if (bint == null)
                return;

            // A band with no positive upper frequency, lower not below upper, or no positive delta
            // is not zoomed.
            if (bint.Result.Upper <= 0)
                return;

            if (bint.Result.Lower >= bint.Result.Upper)
                return;

            if (bint.Result.Delta <= 0)
                return;

            // bandWasEnabled records whether the band was already shown; if not, it is made
            // visible for the zoom.
            bandWasEnabled = spectrumBandMetadata.ShowBand;
            if (!bandWasEnabled)
                EnableOrDisableBand(spectrumBandMetadata, guid, true);

            spectrumBandMetadataOld = spectrumBandMetadata;
            curveGuidOld = guid;

            // Do some stuff to obtain the zoomed boundaries
            var range = bint.Result.Upper - bint.Result.Lower;
            var min = System.Math.Max(0, bint.Result.Lower - (range * 0.5));
            var max = System.Math.Min(ssc.GetRealMaxBase(), (bint.Result.Upper + (range * 0.5)));

            using (Graphics g = CreateGraphics())
            {
                AxisBase bax = this.AbManager.BaseAxis;
                // Only the first press saves the zoom stack and manual settings; selection changes
                // keep them so release returns to the state before Z.
                if (!selectionChanged)
                    zoomStack = bax.GetZoomStack();
                AbSettings abSett = this.AbManager.CreateSettingsWithAxesSettings();
                if (!selectionChanged)
                {
                    manualScaleWasTrue = abSett.manualScale;
                    manualMin = abSett.manualMin.DefaultValue;
                    manualMax = abSett.manualMax.DefaultValue;
                }
                // The base axis is switched to manual scale on the band range and zoomed to it as
                // well.
                abSett.manualScale = true;
                abSett.manualMin.SetStatic(min);
                abSett.manualMax.SetStatic(max);


                var SettingsActions = new SettingsActions(false, false);

                this.abManager.ApplySettings(abSett, SettingsActions, null);
                bax.ZoomByValues(min, max, true);


                // Axes are recalculated after both base-axis changes and before the value axes are
                // zoomed.
                this.AbManager.CalcAxes(g);

                // The upper data bound is the band's peak, or the curve maximum inside the band,
                // raised to the RMS and every event limit.
                double maxData = GetBandMax(bint, guid);

                foreach (AxisValue av in this.AcManager.ValueAxes)
                {

                    double vmaxData;
                    double vminData;
                    // Logarithmic and dB amplitude axes get a factor of ten of margin on each
                    // side; for example max 2 and min 0.01 give 0.001 to 20.
                    if (av.CurrentScaleType == ScaleType.DecibelAmpl ||
                        av.CurrentScaleType == ScaleType.Logarithmic)
                    {
                        var minData = GetBandMin(bint, guid);
                        vmaxData = 10 * maxData;
                        vminData = minData / 10;

                        av.ZoomByValues(vminData, vmaxData, true);
                    }
                    else
                    {
                        // Linear axes span from -25% to 125% of the maximum but at least the fixed
                        // bounds below; max 2 gives -0.5 to 2.5, and max 0 gives just the fixed
                        // bounds.
                        vmaxData = 1.25 * maxData;
                        vminData = -maxData * 0.25;

                        av.ZoomByValues(
                            System.Math.Min(vminData, -1.0 / 6e6 /*10db lower*/),
                            System.Math.Max(vmaxData, 1.0 / 1.2e6),
                            true);
                    }
                }


                HashSet<IGraphManager> axesToSetDirty = new HashSet<IGraphManager>();

                LayoutManager.DoLayout(g, axesToSetDirty);

                UpdateScaleDependentThings();
                CalcPaintData(null);
                Invalidate();
            }
            OnRectZoom();
            // The BAND pause makes data refreshes store their ids instead of overriding the zoom,
            // and BaseAxesUpdated returns early until LetterZUp lifts it.
            Pause((int)PauseReason.BAND);

            var specSlave = chart as SpectrumSlaveChart;
            if (specSlave != null)
            {
                specSlave.CallOnMouseMoveAfterPaint = true;
            }
            ZIsDown = true;

            // Refreshed after ZIsDown is set and the band fields are stored, so data the table
            // reads through IsZLetterBand reflects the new band.
            BandTableManager.RefreshVariableData();
        }

        /// <summary>
        /// Resets all space-key state except SpaceIsDown, which SpaceUp clears itself.
        /// </summary>
        private void ClearSpaceVariables()
        {
            curveGuidOldSPACE = Guid.Empty;
            bandNumbersSPACE.Clear();
            bandNumbersVisChangedSPACE.Clear();
            bandsVisibilityChangedSPACE = false;
        }
        public bool SpaceIsDown
        {
            get;
            private set;
        }

        /// <summary>
        /// True for rows of the emphasized curve whose band number is in the held set.
        /// </summary>
        public bool IsSpaceBand(SpectrumBandValuesForTableExtended bandValues)
        {
            return bandValues.CurveGuid == curveGuidOldSPACE
                && bandNumbersSPACE.Contains(bandValues.BandNumber);
        }

        public override void SpaceDown()
        {
            SpaceDown(false);
        }

        /// <summary>
        /// Two sources. If the cursor is over a band tooltip in the chart, that band is emphasized
        /// and focused in the table without changing visibility. Otherwise the band or curve group
        /// focused in the table is made visible where needed and emphasized, and the bands turned
        /// on are remembered for SpaceUp.
        /// </summary>
        public void SpaceDown(bool selectionChanged)
        {
            if (SpaceIsDown && !selectionChanged)
                return;

            if (!allSlavesManager.View.ContainsMouseCursor())
                return;

            if (BandTableManager == null)
                return;

            bandsVisibilityChangedSPACE = false;
            var pos = chart.PointToClient(Cursor.Position);
            SpectrumSlaveChart specChart = chart as SpectrumSlaveChart;
            var tooltip = specChart.TooltipChartBandMetadata;
            var tooltipGuid = specChart.TooltipChartBandMetadataCurveGuid;
            if (tooltip != null && chart.ClientRectangle.Contains(pos))
            {
                int bn = tooltip.bandMetadata.BandNumber;
                specChart.VisualizeBandBetter(tooltipGuid, bn);
                BandTableManager.SetFocusedSpectrumBandMetadata(tooltipGuid, bn);
            }
            else
            {
                if (!TableVisible)
                    return;

                // A selection change with no earlier table-driven press does nothing.
                if (selectionChanged && curveGuidOldSPACE == Guid.Empty)
                    return;

                // On a new selection, bands the previous press turned on are hidden again through
                // the view.
                if (selectionChanged)
                    EnableOrDisableBand(bandNumbersVisChangedSPACE, curveGuidOldSPACE, false);

                int bandNumber;
                Guid guid;
                // A negative band number with a curve id means the whole curve is focused as a
                // group; with no id nothing is focused.
                BandTableManager.GetFocusedSpectrumBandMetadataSupportingGroupFocus(out bandNumber, out guid);
                if (bandNumber < 0 && guid == Guid.Empty)
                    return;

                bandNumbersSPACE.Clear();
                bandNumbersVisChangedSPACE.Clear();

                curveGuidOldSPACE = Guid.Empty;

                SpectrumSlaveCurve ssc = acManager.GetCurveWithId(guid) as SpectrumSlaveCurve;  // cannot be anything else than FFT curve
                if (ssc != null)
                {
                    curveGuidOldSPACE = guid;
                    bandsVisibilityChangedSPACE = false;
                    // Single band: it is held, and recorded as changed and shown only when the
                    // curve does not already show it.
                    if (bandNumber >= 0)
                    {
                        bandNumbersSPACE.Add(bandNumber);
                        if (!ssc.BandIsVisible(bandNumber))
                        {
                            bandNumbersVisChangedSPACE.Add(bandNumber);
                            ssc.VisualizeBand(true, bandNumber);
                            bandsVisibilityChangedSPACE = true;
                        }
                    }
                    else
                    {
                        // Group focus: every band of the curve is held; hidden ones are switched
                        // on through their metadata and recorded, then BandsUpdated repaints once
                        // for all of them.
                        foreach (var sbmd in View.GetSpectrumBandMetadata(guid))
                        {
                            bandNumbersSPACE.Add(sbmd.BandNumber);
                            if (!sbmd.ShowBand)
                            {
                                bandNumbersVisChangedSPACE.Add(sbmd.BandNumber);
                                sbmd.ShowBand = true;
                                bandsVisibilityChangedSPACE = true;
                            }
                        }
                        BandsUpdated();
                    }
                }
                if (bandNumber < 0)
                    specChart.VisualizeBandsBetter(guid);
                else
                    specChart.VisualizeBandBetter(guid, bandNumber);
            }


            // The table is refreshed so rows read through IsSpaceBand reflect the held bands.
            BandTableManager.RefreshVariableData();

            if (specChart != null)
            {
                specChart.CallOnMouseMoveAfterPaint = true;
            }
            SpaceIsDown = true;
        }

        /// <summary>
        /// Hides only the bands SpaceDown recorded as turned on, for the curve stored at the press,
        /// then clears the state; with bands 1 to 3 of which only 2 was hidden before the press,
        /// only 2 is hidden again.
        /// </summary>
        public override void SpaceUp()
        {
            if (BandTableManager == null)
                return;

            if (!SpaceIsDown)
                return;

            SpectrumSlaveChart specChart = chart as SpectrumSlaveChart;
            specChart.ResetVisualizingBandsBetter();
            if (bandsVisibilityChangedSPACE && bandNumbersVisChangedSPACE.Count > 0)
            {
                SpectrumSlaveCurve ssc = acManager.GetCurveWithId(curveGuidOldSPACE) as SpectrumSlaveCurve;
                if (ssc != null)
                {
                    Guid guid = ssc.GetCurveId();
                    foreach (var sbmd in View.GetSpectrumBandMetadata(guid))
                    {
                        if (bandNumbersVisChangedSPACE.Contains(sbmd.BandNumber))
                            sbmd.ShowBand = false;
                    }
                    BandsUpdated();
                }
            }

            // The chart is repainted even when no visibility changed, to drop the emphasis.
            chart.Invalidate();




            bandsVisibilityChangedSPACE = false;
            BandTableManager.RefreshVariableData();

            if (specChart != null)
            {
                specChart.CallOnMouseMoveAfterPaint = true;
            }

            ClearSpaceVariables();
            SpaceIsDown = false;
        }

        /// <summary>
        /// These three forward to the spectrum chart, for callers such as the table managers that
        /// hold this manager but not the chart.
        /// </summary>
        public void VisualizeBandsBetter(Guid curveGuid)
        {
            (chart as SpectrumSlaveChart).VisualizeBandsBetter(curveGuid);
        }

        public void VisualizeBandBetter(Guid curveGuid, int bandNumber)
        {
            (chart as SpectrumSlaveChart).VisualizeBandBetter(curveGuid, bandNumber);
        }

        public void ResetVisualizingBandsBetter()
        {
            (chart as SpectrumSlaveChart).ResetVisualizingBandsBetter();
        }

        /// <summary>
        /// Starts from the peak when it is active, otherwise from the curve's maximum FFT value
        /// inside the band, returned unchanged when none is found; then raised to the RMS when
        /// active and to every event limit. Peak 3, RMS 2 and limits 4 and 1 give 4; an unknown
        /// curve gives double.MinValue.
        /// </summary>
        public double GetBandMax(BandInformation bandInformation, Guid curveGuid)
        {
            double max = double.MinValue;
            if (bandInformation.Result.PeakActive)
            {
                max = bandInformation.Result.Peak;
            }
            else
            {
                SpectrumSlaveCurve ssc = acManager.GetCurveWithId(curveGuid) as SpectrumSlaveCurve;
                if (ssc == null)
                    return max;
                bool found;
                max = ssc.GetMaxFFTValue(bandInformation.Result.Lower, bandInformation.Result.Upper, out found);
                if (!found)
                    return max;
            }

            if (bandInformation.Result.RMSActive)
                max = System.Math.Max(max, bandInformation.Result.RMS);

            if (bandInformation.Result.EventResults == null)
                return max;

            foreach (EventResult evRes in bandInformation.Result.EventResults)
                max = System.Math.Max(max, evRes.Limit);

            return max;
        }

        /// <summary>
        /// Starts from the curve's minimum FFT value in the band whether or not the peak is active,
        /// then lowered to the RMS and every event limit; curve minimum 0.5, RMS 0.8 and limit 0.2
        /// give 0.2, an unknown curve gives double.MaxValue.
        /// </summary>
        public double GetBandMin(BandInformation bandInformation, Guid curveGuid)
        {
            double min = double.MaxValue;
            SpectrumSlaveCurve ssc = acManager.GetCurveWithId(curveGuid) as SpectrumSlaveCurve;
            if (ssc == null)
                return min;
            bool found;
            min = ssc.GetMinFFTValue(bandInformation.Result.Lower, bandInformation.Result.Upper, out found);
            if (!found)
                return min;

            if (bandInformation.Result.RMSActive)
                min = System.Math.Min(min, bandInformation.Result.RMS);

            if (bandInformation.Result.EventResults == null)
                return min;

            foreach (EventResult evRes in bandInformation.Result.EventResults)
                min = System.Math.Min(min, evRes.Limit);

            return min;
        }

        /// <summary>
        /// Changes the flag on the given metadata object, then hands it to the view for that curve.
        /// </summary>
        private void EnableOrDisableBand(ViewBandMetadata spectrumBandMetadata, Guid curveGuid, bool enableBand)
        {
            spectrumBandMetadata.ShowBand = enableBand;
            View.UpdateSpectrumBandMetadata(curveGuid, spectrumBandMetadata);
        }

        /// <summary>
        /// Shows or hides several bands of one curve through the view in one call.
        /// </summary>
        private void EnableOrDisableBand(List<int> bandNumbers, Guid curveGuid, bool enableBand)
        {
            View.VisualizeBands(curveGuid, enableBand, bandNumbers);
        }

        public void MarkerHighlightingChanged()
        {
            markerManager.MarkerHighlightingChanged();
        }

        /// <summary>
        /// Leaving the view releases both held keys, so no band zoom or emphasis stays once the
        /// cursor is gone.
        /// </summary>
        public override void OnMouseLeftView()
        {
            LetterZUp();
            SpaceUp();
        }

        /// <summary>
        /// The band stack layer is updated before the base performs its scale-dependent work.
        /// </summary>
        public override void UpdateScaleDependentThings()
        {
            (acManager as SpectrumSlaveAcManager).BandStackLayer.Update(false);
            base.UpdateScaleDependentThings();
        }

        /// <summary>
        /// Root-node title and description both follow the view mode.
        /// </summary>
        public override string GetSlaveDescription()
        {
            return (view.Mode == FFTMode.FFT) ?
                Properties.Resources.SpectrumSlave :
                Properties.Resources.CurveSlave;
        }

        /// <summary>
        /// Returns empty text when there are no placeholder instances; otherwise the chart resolves
        /// the placeholder for this manager.
        /// </summary>
        public override string GetAdditionalLegendText(List<PlaceholderInstance> placeholderInstances, string placeholderText)
        {
            if (placeholderInstances == null)
                return string.Empty;
            return ((chart as SpectrumSlaveChart).GetSomeLabelHelp(placeholderText, this, placeholderInstances));
        }
    }
}
