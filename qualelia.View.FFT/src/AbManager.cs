/*
 * Manages the axes of one graph manager: a base axis, a list of factor axes whose ranges are
 * derived from the base range by dividing by a factor and adding an offset, and a tick axis, which
 * is either one of these. Settings enter through ApplySettings or one of the slave variants. These
 * rebuild the factor axes, pick the tick axis, recompute the base extremes and then run CalcAxes
 * and a layout request. Zoom, pan and autoscale act only on the base axis and are passed on to the
 * factor axes through CalcAxes. A paired manager can mirror zoom operations through
 * OtherZoomSynchronizationSide. The axis lists are cached and rebuilt lazily when the axesChanged
 * flag is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

using System.Windows.Forms;

using qualelia.Client.View;
using qualelia.FFT.Managed;
using qualelia.Utility;
using qualelia.View.FFT.Properties;
using qualelia.View.Utility;
using DoubleTick=qualelia.View.FFT.DoubleTick;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Plays two roles: it receives zoom operations and sync toggles from a paired manager, and it
    /// serves as the min/max info source handed to its own AxisMinMaxBase in the constructor.
    /// </summary>
    public class AbManager : IOtherZoomSynchronizationSide, IAxisMinMaxInfo
    {
        #region Constructor

        /// <summary>
        /// The initial header state comes from a fresh AbSettings for the current view mode, not
        /// from any saved settings; ApplySettings is what later loads real values.
        /// </summary>
        public AbManager(IGraphManager manager, RetrieveBaseExtremes retrieveBaseExtermesIfNoManualScale =null, bool asSlave = false)
        {
            this.manager = manager;
            var settings = new AbSettings(manager.GetView().Mode);

            // These fields must be assigned before the base axis is built, because AxisBase
            // receives the scaleType field.
            this.manualScale = settings.manualScale;
            this.showUnits = settings.showUnits;
            this.scaleType = settings.scaleType;
            this.SyncScale = settings.SyncScale;

            var ba_settings = new AxisBaseSettings(manager.GetView().Mode, AxisBaseType.Main);
            // A slave manager places its base axis bottom-right with automatic notation instead of
            // the defaults for the main axis.
            if(asSlave)
            {
                ba_settings.Position = Position.BottomRight;
                ba_settings.Notation = Notation.Auto;
            }
            BaseAxis = new AxisBase(manager, AxisBaseType.Main, scaleType, ba_settings);
            ManualMinMax = new AxisMinMaxBase(this, manager);

            BaseAxis.Control.VisibleChanged += Control_VisibleChanged;
            // The control starts hidden and is added to the manager's control collection.
            // ApplySettings later makes it visible only when the manager is active and visible and
            // the settings mark the axis as visible.
            BaseAxis.Control.Visible = false;
            manager.GetControls().Add(BaseAxis.Control);

            this.FactorAxes = new List<AxisFactor>();

            // With no factor axes yet and the base axis as tick axis, the first rebuild of the
            // lists yields only the base axis.
            this.TickAxis = BaseAxis;
            this.tickList = new DoubleTickList();

            // Starting dirty makes the first read of Axes, TopLeftAxes or BottomRightAxes build
            // the lists.
            this.axesChanged = true;
            this.axes = new List<Axis>();
            this.topLeftAxes = new List<Axis>();
            this.bottomRightAxes = new List<Axis>();
            
            // Without a delegate, UpdateBaseExtremes derives the non-manual range from the curves
            // through GetMinAndMax.
            if(retrieveBaseExtermesIfNoManualScale == null)
            {
                this.retrieveBaseExtermesIfNoManualScale = GetMinAndMax;
            }
            else
            {
                this.retrieveBaseExtermesIfNoManualScale = retrieveBaseExtermesIfNoManualScale;
            }

            bSlave = asSlave;
        }

        private void Control_VisibleChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Iterates Axes, so the lists are rebuilt first if dirty. A control still held in the
        /// manager's collection is left undisposed, while factor axes always get their own Dispose
        /// with the provider.
        /// </summary>
        public void Dispose(DelayProvider provider)
        {
            foreach (Axis axis in this.Axes)
            {
                if (!manager.GetControls().Contains(axis.Control))
                {
                    axis.Control.Dispose();
                }
                AxisFactor factor = axis as AxisFactor;
                if (factor != null)
                    factor.Dispose(provider);
            }
            // The null check matters because ManualMinMax is a public field and can be replaced
            // from outside.
            if (this.ManualMinMax != null)
                this.ManualMinMax.Dispose();
        }

        #endregion //Constructor

        #region Public Variables

        /// <summary>
        /// gets the factor axes
        /// </summary>
        public List<AxisFactor> FactorAxes { get; }
        /// <summary>
        /// gets the Base Axis
        /// </summary>
        public AxisBase BaseAxis { get; }
        /// <summary>
        /// gets a bool if to display the axis units
        /// </summary>
        public bool ShowUnits
        {
            get { return showUnits; }
        }
        public bool IsManualScale
        {
            get { return manualScale; }
        }
        /// <summary>
        /// returns the unit of the value axis currently used
        /// </summary>
        public string TickAxisUnit
        {
            // Returns the value unit of whatever axis currently supplies the ticks, and an empty
            // string when the tick axis is neither an AxisBase nor an AxisFactor.
            get
            {
                AxisBase base_ = this.TickAxis as AxisBase;
                if (base_ != null)
                    return base_.ValueUnit;
                else
                {
                    AxisFactor factor = this.TickAxis as AxisFactor;
                    if (factor != null)
                        return factor.ValueUnit;
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// scaletype from the base axis
        /// </summary>
        public ScaleType ScaleType
        {
            get { return scaleType; }
        }
        /// <summary>
        /// gets the inverted status from the base axis
        /// </summary>
        public bool ScaleTypeInverted
        {
            get { return IsInvertedScaleType(this.scaleType); }
        }
        /// <summary>
        /// Returns true only for LinearInverted and LogarithmicInverted; the unit helpers and the
        /// tick mapping rely on this to switch to reciprocal units.
        /// </summary>
        public static bool IsInvertedScaleType(ScaleType scaleType)
        {
            return scaleType == ScaleType.LinearInverted ||
                   scaleType == ScaleType.LogarithmicInverted;
        }

        #endregion //Public Variables

        #region Axis Lists

        /// <summary>
        /// Rebuilds the three cached lists in a fixed order: factor axes in reverse list order
        /// (skipping the tick axis), then the base axis unless it is the tick axis, then the tick
        /// axis last. Example: with factor axes F0 and F1 and F0 as tick axis, axes becomes [F1,
        /// Base, F0]. The side of each axis comes from the manager's mapping of its layout
        /// position.
        /// </summary>
        private void UpdateAxisLists()
        {
            axes.Clear();
            topLeftAxes.Clear();
            bottomRightAxes.Clear();
            for (int i = FactorAxes.Count - 1; i >= 0; i--)
            {
                if (FactorAxes[i] != TickAxis)
                {
                    axes.Add(FactorAxes[i]);
                    if (manager.GetBasePos(FactorAxes[i].Layout.Position) == Position.TopLeft)
                        topLeftAxes.Add(FactorAxes[i]);
                    else
                        bottomRightAxes.Add(FactorAxes[i]);
                }
            }
            if (BaseAxis != TickAxis)
            {
                axes.Add(BaseAxis);
                if (manager.GetBasePos(BaseAxis.Layout.Position) == Position.TopLeft)
                    topLeftAxes.Add(BaseAxis);
                else
                    bottomRightAxes.Add(BaseAxis);
            }
            // The tick axis is always appended last, so it ends up at the end of both the full
            // list and its side's list.
            axes.Add(TickAxis);
            if (manager.GetBasePos(TickAxis.Layout.Position) == Position.TopLeft)
                topLeftAxes.Add(TickAxis);
            else
                bottomRightAxes.Add(TickAxis);
        }

        public List<Axis> Axes
        {
            get
            {
                // This is the lazy rebuild. Code that changes FactorAxes, TickAxis or positions
                // must set axesChanged, or callers see stale lists.
                if (axesChanged)
                {
                    UpdateAxisLists();
                    axesChanged = false;
                }
                return axes;
            }
        }

        public List<Axis> TopLeftAxes
        {
            get
            {
                if (axesChanged)
                {
                    UpdateAxisLists();
                    axesChanged = false;
                }
                return topLeftAxes;
            }
        }

        public List<Axis> BottomRightAxes
        {
            get
            {
                if (axesChanged)
                {
                    UpdateAxisLists();
                    axesChanged = false;
                }
                return bottomRightAxes;
            }
        }

        /// <summary>
        /// Counts the visible axes on the side given by the axis's own layout position and returns
        /// true when exactly one is visible there.
        /// </summary>
        public bool IsAlone(Axis axis)
        {
            if (axesChanged)
            {
                UpdateAxisLists();
                axesChanged = false;
            }
            if (axis.Layout.Position == Position.TopLeft)
                return TopLeftAxes.FindAll(a => a.Control.Visible).Count == 1;
            return BottomRightAxes.FindAll(a => a.Control.Visible).Count == 1;
        }

        #endregion //Axis Lists

        #region Zoom Synchronization

        /// <summary>
        /// passes the zoomInformation to the opposite side
        /// </summary>
        /// <param name="zoomInformation"> the zoom information to process/pass</param>
        public void HandleZoomInformation(ZoomInformation zoomInformation)
        {
            // Only forwards the operation to the partner; no zoom is performed here. With no
            // partner, nothing happens.
            if (OtherZoomSynchronizationSide != null)
                OtherZoomSynchronizationSide.PassZoomOperation(zoomInformation);
        }

        /// <summary>
        /// activates and deactivates zoom syncronization and runs a full refresh if changed
        /// </summary>
        /// <param name="activeTrue"> if true activates zoom synch, if false deactivates zoom synch </param>
        public void ActivateZoomSynchronization(bool activeTrue)
        {
            // Takes a full snapshot of the current state so that ApplySettings can reapply it with
            // only SyncScale changed. Nothing happens when the requested state equals the current
            // one.
            AbSettings abSettings = this.CreateSettingsWithAxesSettings();

            // activate or deactivate Synchronization
            bool previousSyncScale = abSettings.SyncScale;
            abSettings.SyncScale = (activeTrue);
            if(abSettings.SyncScale != previousSyncScale)
            {
                // zoom operation
                BaseAxis.ZoomClear(true);

                UpdateBaseExtremes(true);
                //set settings
                ApplySettings(abSettings, new SettingsActions(false, false));
                
                // Toolbar buttons are refreshed only for the selected manager.
                if (manager.IsSelected())
                {
                    manager.UpdateZoomButtons();
                    manager.UpdateBtnManualScale();
                }

                // full refresh
                using (Graphics gfx = manager.CreateGraphics())
                {
                    CalcAxes(gfx);
                    HashSet<IGraphManager> helper = new HashSet<IGraphManager>();
                    manager.DoLayout(helper);
                    manager.UpdateScaleDependentThings();
                    manager.CalcPaintData(null, false);

                    manager.Invalidate();
                    manager.Invalidate(helper);
                }
            }
        }

        /// <summary>
        /// processes a zoom operation intended for this AxisManager using the specified ZoomInformation.
        /// </summary>
        /// <param name="zoomInformation"> the Zoom information to use</param>
        public void PassZoomOperation(ZoomInformation zoomInformation)
        {
            // Operations from the partner are ignored while sync is off on this side.
            if (!SyncScale)
                return;

            //Zoom Operation
            ZoomInformationNormalZoom specificZoomInformation = zoomInformation as ZoomInformationNormalZoom;
            if (specificZoomInformation != null)
            {
                // Every branch passes false to the base axis, whereas this manager's own Zoom, Pan
                // and AutoScale pass true.
                BaseAxis.ZoomByValues(specificZoomInformation.Min, specificZoomInformation.Max, false);
            }
            else if (zoomInformation is ZoomInformationZoomOutOnce)
            {
                BaseAxis.ZoomUndo(false);
            }
            else if (zoomInformation is ZoomInformationZoomOutFull)
            {
                BaseAxis.ZoomClear(false);
            }
            else if (zoomInformation is ZoomInformationAutoScale)
            {
                BaseAxis.AutoScale(false);
            }

            // The refresh runs even when the operation matches none of the known types.
            using (Graphics gfx = manager.CreateGraphics())
            {
                CalcAxes(gfx);
                HashSet<IGraphManager> helper = new HashSet<IGraphManager>();
                manager.DoLayout(helper);
                manager.UpdateScaleDependentThings();
                manager.CalcPaintData(null, false);

                manager.Invalidate();
                manager.Invalidate(helper);
            }
            if (manager.IsSelected())
            {
                manager.UpdateZoomButtons();
                manager.UpdateBtnManualScale();
            }
        }

        #endregion //Zoom Synchronization

        #region Settings

        /// <summary>
        /// creates a settings object without the AxesSettings
        /// </summary>
        /// <returns> the Settings object created</returns>
        public AbSettings CreateSettingsWithoutAxesSettings()
        {
            // The snapshot holds only header values and the manual limits; axisSettingsList stays
            // as the AbSettings constructor produces it.
            return new AbSettings(manager.GetView().Mode)
            {
                manualScale = this.manualScale,
                manualMin = this.ManualMinMax.ManualMin.Clone(),
                manualMax = this.ManualMinMax.ManualMax.Clone(),
                scaleType = this.scaleType,
                showUnits = this.showUnits,
                SyncScale = this.SyncScale
            };
        }

        /// <summary>
        /// creates a settings object with the AxesSettings
        /// </summary>
        /// <returns> the Settings object created</returns>
        public AbSettings CreateSettingsWithAxesSettings()
        {
            // The list layout is fixed: index 0 holds the base axis and index i holds FactorAxes[i
            // - 1]. ApplySettings, UpdateUnitsInAbSettings and the XML loader all rely on this
            // mapping.
            AbSettings abSettings = this.CreateSettingsWithoutAxesSettings();
            List<AxisBaseSettings> axisSettingsList = new List<AxisBaseSettings>(FactorAxes.Count + 1);
            axisSettingsList.Add(this.BaseAxis.CreateSettings());
            foreach (AxisFactor factor in this.FactorAxes)
            {
                axisSettingsList.Add(factor.CreateSettings());
            }
            abSettings.axisSettingsList = axisSettingsList;
            return abSettings;
        }

        public void ApplySettings(AbSettings settings, SettingsActions actions, ManagerUpdatedObject updatedObject = null)
        {
            //correct all/ any unitName, they may be corrupted, if they depend on other channels
            if (manager is Manager)
                this.UpdateUnitsInAbSettings(settings, manager.GetView().GetMainAdvanceSignalUnit());

            // The snapshot is taken before the header fields are overwritten; it is needed below
            // to detect changes of showUnits and SyncScale.
            AbSettings oldSettings = this.CreateSettingsWithoutAxesSettings();
            //header settings
            scaleType = settings.scaleType;
            showUnits = settings.showUnits;
            // SyncScale is stored before the partner is notified further down, and this is what
            // ends the mutual ActivateZoomSynchronization calls between the two sides.
            SyncScale = settings.SyncScale;
            manualScale = settings.manualScale;
            ManualMinMax.Update(settings.manualMin, settings.manualMax);
            // changed collects every reason for a relayout; any true result leads to the
            // recalculation block at the end.
            bool changed = oldSettings.showUnits != settings.showUnits;

            //base axis settings
            changed |= BaseAxis.ApplySettings(settings.axisSettingsList[0], settings.showUnits);
            //visibility
            bool newVisibility = manager.IsActive() && manager.IsVisible() && settings.axisSettingsList[0].Visible;
            changed |= BaseAxis.Control.Visible != newVisibility;
            // A different number of factor entries marks a change even before the loop below adds
            // or removes axes.
            changed |= (settings.axisSettingsList.Count != (FactorAxes.Count + 1));
            BaseAxis.Control.Visible = newVisibility;

            //factor axes
            for (int i = 1; i < settings.axisSettingsList.Count; i++)
            {
                AxisFactor factorAxis;
                if (i - 1 < FactorAxes.Count)
                {
                    factorAxis = FactorAxes[i - 1];
                    changed |= factorAxis.ApplySettings(settings.axisSettingsList[i], actions, settings.showUnits);
                }
                else
                {
                    factorAxis = new AxisFactor(manager, settings.scaleType, settings.axisSettingsList[i]);
                    manager.GetControls().Add(factorAxis.Control);
                    FactorAxes.Add(factorAxis);
                    changed = true;
                }

                //actually set factor, offset
                double factor = GetFactor(factorAxis);
                if (factorAxis.Factor != factor)
                {
                    factorAxis.Factor = factor;
                    changed = true;
                }
                double offset = GetOffset(factorAxis);
                if (factorAxis.Offset != offset)
                {
                    factorAxis.Offset = offset;
                    changed = true;
                }
            }

            //too long factor axes
            for (int i = settings.axisSettingsList.Count - 1; i < FactorAxes.Count;)
            {
                manager.GetControls().Remove(FactorAxes[i].Control);
                FactorAxes.RemoveAt(i);
                changed = true;
            }

            //Actually change zoom sync
            if (oldSettings.SyncScale != settings.SyncScale)
            {
                if (OtherZoomSynchronizationSide != null)
                {
                    // deactivate or activate zoom button
                    OtherZoomSynchronizationSide.ActivateZoomSynchronization(settings.SyncScale);

                    {
                        // zoom operation                    
                        BaseAxis.ZoomClear(true);

                        UpdateBaseExtremes(true);

                        // full refresh
                        using (Graphics gfx = manager.CreateGraphics())
                        {
                            CalcAxes(gfx);
                            HashSet<IGraphManager> helper = new HashSet<IGraphManager>();
                            manager.DoLayout(helper);
                            manager.UpdateScaleDependentThings();
                            manager.CalcPaintData(null, false);

                            manager.Invalidate();
                            manager.Invalidate(helper);
                        }
                    }

                    // add or remove zoom handling
                    if (manager is Manager)
                    {
                        if (settings.SyncScale)
                            BaseAxis.ZoomInformationHandler = HandleZoomInformation;
                        else
                            BaseAxis.ZoomInformationHandler = null;
                    }
                }
                // it has to be done in all cases
                changed = true;
            }

            //now the tick generator
            Axis oldTickAxis = this.TickAxis;
            if (settings.axisSettingsList[0].TickGenerator) //base axis
                this.TickAxis = BaseAxis;
            else
                this.TickAxis = FactorAxes[settings.axisSettingsList.FindIndex(s => s.TickGenerator) - 1];

            if(oldTickAxis != this.TickAxis)
            {
                // Markers are tied to the tick axis and are reset when the tick axis changes.
                manager.ResetMarkerManager();
                changed = true;
            }

            //now the extremes
            if (UpdateBaseExtremes())
            {
                manager.ZoomClear(false);
                changed = true;
            }

            //full layoutrequest and repaint
            if (changed)
            {
                // CalcAxes must run before UpdatePositions and the rebuild flag, because the
                // layouts depend on the new factor ranges and ticks.
                using (Graphics gfx = manager.CreateGraphics())
                    CalcAxes(gfx);
                UpdatePositions();
                axesChanged = true;
                // The caller sees the relayout need through the actions object; updatedObject,
                // when given, records that this manager changed.
                actions.FullLayout = true;

                if (updatedObject != null)
                    updatedObject.AbManager = true;

                if (manager.IsActive()) VisualizeAxes();

                FFTView fftView = manager.GetView();

                // The toolbar text and multiplier are refreshed only for Manager and
                // SpectrumManager instances attached to a view.
                if ((manager is Manager || manager is SpectrumManager) && fftView != null)
                    fftView.UpdateTextboxAndMultiplierInToolbar();
            }  // end if (changed)
        }

        /// <summary>
        /// Does nothing unless the manager is a Manager and the settings hold at least the base
        /// axis entry. The displayed unit follows the scale type and is blanked when units are
        /// hidden; the value unit is always the unscaled one.
        /// </summary>
        private void UpdateUnitsInAbSettings(AbSettings settings, string advanceSignalUnit)
        {
            var curveManager = manager as Manager;
            if (curveManager != null && settings.axisSettingsList.Count > 0)
            {
                var ac_settings = curveManager.AcManager.CreateSettings();
                var viewMode = manager.GetView().Mode;
                var isBandSpectrum = manager.BandSpectrum;

                var correctBaseUnit = GetCorrectScaledBaseUnit(viewMode, isBandSpectrum, ac_settings, advanceSignalUnit, settings.scaleType);
                var correctUnscaledBaseUnit = GetCorrectUnscaledBaseUnit(viewMode, isBandSpectrum, ac_settings, advanceSignalUnit);

                settings.axisSettingsList[0].DisplayedUnit = settings.showUnits ? correctBaseUnit : string.Empty;
                settings.axisSettingsList[0].ValueUnit = correctUnscaledBaseUnit;
            }
        }

        /// <summary>
        /// Corrects UnitName & UnscaledUnitName in given settings
        /// </summary>
        /// <param name="mode"> the current view mode to use (requires for the other methods to access it)</param>
        /// <param name="settings">the AbSettings which contain AxisBaseSettings. Both contain units</param>
        /// <param name="acSettings"> the AcSettings, contain main curve settings </param>
        /// <param name="advanceSignalUnit"> the advance signal</param>
        public static void UpdateUnitsInAbSettings(FFTView.ViewMode mode, bool bBandSpectrum, AbSettings settings, AcSettings acSettings, string advanceSignalUnit)
        {
            if (settings.axisSettingsList.Count > 0)
            {
                var correctBaseUnit = GetCorrectScaledBaseUnit(mode, bBandSpectrum, acSettings, advanceSignalUnit, settings.scaleType);
                var correctUnscaledBaseUnit = GetCorrectUnscaledBaseUnit(mode, bBandSpectrum, acSettings, advanceSignalUnit);

                settings.axisSettingsList[0].DisplayedUnit = settings.showUnits ? correctBaseUnit : string.Empty;
                settings.axisSettingsList[0].ValueUnit = correctUnscaledBaseUnit;
            }
        }



        /// <summary>
        /// returns the unscaled unit of the base axis according to the ac settings
        /// </summary>
        /// <param name="viewMode"> the current view mode to use</param>
        /// <param name="acSettings"> tha AcSettings, contain main curve settings, from wich the unit is determined </param>
        public static string GetCorrectUnscaledBaseUnit(FFTView.ViewMode viewMode, bool bBandSpectrum, AcSettings acSettings, string advanceSignalUnit)
        {
            
            // Only one-shot mode without band spectrum and with an FFT main curve gives a
            // non-empty unit. For time input: phase components give seconds, the CPM flag gives
            // CPM, and otherwise Hz is used.
            if (viewMode == FFTView.ViewMode.OneShot && !bBandSpectrum)
            {
               if (acSettings.MainCurveSettings is FFTCurveSettings fftCurveSettings)
                {
                    if (acSettings.MainInputMode == FFTInputMode.Time)
                    {
                        if (fftCurveSettings.CalcSettings.Component == FFTComponent.Phase ||
                            fftCurveSettings.CalcSettings.Component == FFTComponent.PhaseShift)
                            return Resources.SecondsAbbreviation;

                        if (fftCurveSettings.FrequencyUnitInCPM)
                            return Resources.CPM;

                        return Resources.Hz;
                    }
                    // MeasuredLength
                    // AdvanceSignal
                    if(fftCurveSettings.CalcSettings.Component == FFTComponent.Phase ||
                       fftCurveSettings.CalcSettings.Component == FFTComponent.PhaseShift)
                        return string.Empty;
                    return GetAdvanceBaseUnit(acSettings, advanceSignalUnit, false);
                }
            
            }
            return string.Empty;

        }
        /// <summary>
        /// A non-inverted scale uses the unscaled unit unchanged. An inverted scale shows the
        /// reciprocal: phase gives Hz, CPM gets the 1\ prefix, and plain frequency becomes seconds.
        /// </summary>
        public static string GetCorrectScaledBaseUnit(FFTView.ViewMode mode, bool bBandSpectrum, AcSettings acSettings, string advanceSignalUnit, ScaleType baseScaleType)
        {
            if (IsInvertedScaleType(baseScaleType))
            {
                // Inverted scales in band spectrum or non-one-shot modes have no unit.
                if (bBandSpectrum || mode != FFTView.ViewMode.OneShot)
                    return string.Empty;

                if (acSettings.MainCurveSettings is FFTCurveSettings fftCurveSettings)
                {
                    if (acSettings.MainInputMode == FFTInputMode.Time)
                    {
                        // Inverted Scale
                        if (fftCurveSettings.CalcSettings.Component == FFTComponent.Phase ||
                            fftCurveSettings.CalcSettings.Component == FFTComponent.PhaseShift)
                            return Resources.Hz;
                        if (fftCurveSettings.FrequencyUnitInCPM)
                            return @"1\" + Resources.CPM;
                        return Resources.SecondsAbbreviation;
                    }
                    // MeasuredLength
                    // AdvanceSignal
                    // Inverted Scale
                    if (fftCurveSettings.CalcSettings.Component == FFTComponent.Phase ||
                        fftCurveSettings.CalcSettings.Component == FFTComponent.PhaseShift)
                        return string.Empty;
                    // For non-time input on an inverted scale, the length unit is used instead of
                    // the length-frequency unit.
                    return GetAdvanceBaseUnit(acSettings, advanceSignalUnit, true);
                }
                return string.Empty;
            }
            else
            {
                return GetCorrectUnscaledBaseUnit(mode, bBandSpectrum, acSettings, advanceSignalUnit);
            }
        }
        /// <summary>
        /// The non-inverted case asks the curve settings for the length-frequency unit and falls
        /// back to the Order resource when that is empty. The inverted case takes the length unit
        /// with no fallback. A main curve that is not an FFT curve yields an empty string.
        /// </summary>
        public static string GetAdvanceBaseUnit(AcSettings acSettings, string advanceSignalUnit, bool bBaseScaleInverted)
        {
            string sUnit = string.Empty;
            if (acSettings.MainCurveSettings is FFTCurveSettings fftCurveSettings)
            {
                if(!bBaseScaleInverted)
                    sUnit = fftCurveSettings.GetLengthFrequencyUnit(acSettings.MainInputMode, advanceSignalUnit);
                else
                    sUnit = fftCurveSettings.GetLengthUnit(acSettings.MainInputMode, advanceSignalUnit);

                sUnit = string.IsNullOrEmpty(sUnit) && !bBaseScaleInverted ? Resources.Order : sUnit;
            }
            return sUnit;
        }

        /// <summary>
        /// reapplies the settings if the unit of the base axis changes according to the ac settings
        /// </summary>
        /// <param name="acSettings"> tha AcSettings, contain main curve settings, from wich the unit is determined </param>
        /// <returns> true if the settings were reapplied</returns>
        public bool UpdateUnitOfBaseAxisOnCurveChange(AcSettings acSettings, ManagerUpdatedObject updObject, string advanceSignalUnit)
        {
            // Compares freshly computed units against the base axis's current ones and reapplies
            // only on a difference. ApplySettings rewrites the units itself only for a Manager,
            // and it takes the ac settings from its AcManager rather than from this argument.
            AbSettings abSettings = this.CreateSettingsWithAxesSettings();
            if (abSettings.axisSettingsList.Count > 0)
            {
                var viewMode = manager.GetView().Mode;
                bool bBandSpectrum = manager.BandSpectrum;

                var correctBaseUnit = GetCorrectScaledBaseUnit(viewMode, bBandSpectrum, acSettings, advanceSignalUnit, scaleType);
                var previousBaseUnit = abSettings.axisSettingsList[0].DisplayedUnit;
                var correctUnscaledBaseUnit = GetCorrectUnscaledBaseUnit(viewMode, bBandSpectrum, acSettings, advanceSignalUnit);
                var previousUnscaledBaseUnit = abSettings.axisSettingsList[0].ValueUnit;

                if (correctBaseUnit != previousBaseUnit || correctUnscaledBaseUnit != previousUnscaledBaseUnit)
                {
                    SettingsActions actions = new SettingsActions(false, false);
                    this.ApplySettings(abSettings, actions, updObject);
                    return true;
                }
            }
            return false;
        }

  


        /// <summary>
        /// SettingApplication for the Spectrum Slave Mode
        /// </summary>
        /// <param name="settings"> the abSettings to use for application</param>
        /// <param name="actions">  the ability to set global Full Refresh</param>
        public void ApplySpectrumSlavePropertiesSettings(AbSettings settings, SettingsActions actions)
        {
            bool change = false;

            //scaletype
            change = this.BaseAxis.ApplyScaleType(settings.scaleType) || change;

            //Actually change zoom sync
            if (this.SyncScale != settings.SyncScale)
            {
                if (OtherZoomSynchronizationSide != null)
                {
                    // deactivate or activate zoom button
                    OtherZoomSynchronizationSide.ActivateZoomSynchronization(settings.SyncScale);

                    {
                        // zoom operation
                        BaseAxis.ZoomClear(true);

                        UpdateBaseExtremes(true);

                        // full refresh
                        using (Graphics gfx = manager.CreateGraphics())
                        {
                            CalcAxes(gfx);
                            HashSet<IGraphManager> helper = new HashSet<IGraphManager>();
                            manager.DoLayout(helper);
                            manager.UpdateScaleDependentThings();
                            manager.CalcPaintData(null, false);

                            manager.Invalidate();
                            manager.Invalidate(helper);
                        }
                    }
                }
                // it has to be done in all cases
                change = true;
            }
            //header settings            
            this.SyncScale = settings.SyncScale;
            this.manualScale = settings.manualScale;
            ManualMinMax.Update(settings.manualMin, settings.manualMax);

            // Compares the old and new scale types before the field is overwritten. Linear to
            // LogarithmicInverted flips the direction; Linear to Logarithmic does not.
            bool direction = IsInvertedScaleType(scaleType) != IsInvertedScaleType(settings.scaleType);
            this.scaleType = settings.scaleType;
            if(direction)    
            {                      
                // Unit correction writes into the passed settings. Only the two unit fields are
                // then copied onto the base axis's current settings, so its other properties stay
                // as they are.
                UpdateUnitsInAbSettings(manager.GetView().Mode, manager.BandSpectrum, settings, manager.GetView().GetAcSettings(), manager.GetView().GetMainAdvanceSignalUnit());
                // Spectrum Properties is here not concerned with Baseaxis unit (e.g. dB) 
                // but the baseaxis range has to be changed (e.g. 0...-90 dB instead of -20...0 dB)
                // the current implementation handles only normal and inverted

                // for settings axis coorect new order of signalunits
                AxisBaseSettings as_Settings = this.BaseAxis.CreateSettings();
                as_Settings.DisplayedUnit = settings.axisSettingsList[0].DisplayedUnit;
                as_Settings.ValueUnit = settings.axisSettingsList[0].ValueUnit;
                this.BaseAxis.ApplySettings(as_Settings, settings.showUnits);

                // now the factor axis e.g. e/v
                for (int idx = 0; idx < this.FactorAxes.Count; idx++)
                {
                    AxisBaseSettings s = this.FactorAxes[idx].CreateSettings();
                    if (s != null)
                        this.FactorAxes[idx].ApplySettings(s, actions, settings.showUnits);
                }

                change = true;
            }

            //now the extremes
            if (UpdateBaseExtremes())
            {
                manager.ZoomClear(false);
                change = true;
            }

            //full layoutrequest and repaint
            if (change)
            {

                using (Graphics gfx = manager.CreateGraphics())
                    CalcAxes(gfx);
                UpdatePositions();
                axesChanged = true;
                actions.FullLayout = true;
            }
        }
        /// <summary>
        /// Slice and scatter slaves take over only unit display and manual limits. Scale type and
        /// sync stay local.
        /// </summary>
        public void ApplySliceOrScatterSlavePropertiesSettings(AbSettings settings, SettingsActions actions)
        {
            bool change = false;

            if (settings.showUnits != showUnits)
            {
                showUnits = settings.showUnits;
                BaseAxis.ApplyShowUnit(settings.showUnits);
                change = true;
            }

            this.manualScale = settings.manualScale;
            ManualMinMax.Update(settings.manualMin, settings.manualMax);

            //now the extremes
            if (UpdateBaseExtremes())
            {
                manager.ZoomClear(false);
                change = true;
            }

            //full layoutrequest and repaint
            if (change)
            {
                using (Graphics gfx = manager.CreateGraphics())
                    CalcAxes(gfx);
                UpdatePositions();
                axesChanged = true;
                actions.FullLayout = true;
            }
        }
        public void ApplyTimeSlavePropertiesSettings(AbSettings settings, SettingsActions actions)
        {
            bool change = false;

            // The base axis receives the show-units flag even when it is unchanged; only a real
            // change requests a relayout.
            BaseAxis.ApplyShowUnit(settings.showUnits);
            if (showUnits != settings.showUnits)
            {
                change = true;
            }
            showUnits = settings.showUnits;
            manualScale = settings.manualScale;
            ManualMinMax.Update(settings.manualMin, settings.manualMax);

            //now the extremes
            if (UpdateBaseExtremes())
            {
                manager.ZoomClear(false);
                change = true;
            }

            //full layoutrequest and repaint
            if (change)
            {
                using (Graphics gfx = manager.CreateGraphics())
                    CalcAxes(gfx);
                UpdatePositions();
                axesChanged = true;
                actions.FullLayout = true;
            }
        }

        #endregion //Settings

        #region FactorAxes

        public bool IgnoreFactorUpdate
        {
            set { ignoreUpdate = value; }
        }

        /// <summary>
        /// ChangedFactorAxes stores the new factor and offset and sets the new range only for axes
        /// that differ. If the tick axis is among them, the ticks change in base coordinates too,
        /// so the base axis is relaid out and every factor axis, not just the changed ones, is
        /// redone.
        /// </summary>
        public void UpdateFactorAxes(Graphics gfx, out bool valueLayout, out bool updateMarkers)
        {
            valueLayout = false;
            updateMarkers = false;
            List<AxisFactor> changedAxes = ChangedFactorAxes();

            // Die Tick-Achse ist die, die an der Achse angezeigt wird und an der man Koordinaten ablesen kann.
            // Normalerweise ist das die Basisachse, aber sie kann auch eine Offset/Faktor-Achse sein.
            // An einer factor Achse muss man die Werte anhand des Faktors 'umrechnen'.
            AxisFactor axFactor = TickAxis as AxisFactor;
            if (axFactor != null && changedAxes.Contains(axFactor))
            {
                //only labels and ticks changed
                UpdateTickList();
                // The non-short-circuit | makes DoLayout run even when valueLayout is already
                // true.
                valueLayout = BaseAxis.Layout.DoLayout(gfx) | valueLayout;
                BaseAxis.Control.Invalidate();
                changedAxes = FactorAxes;
                updateMarkers = true;
            }

            foreach (AxisFactor axis in changedAxes)
            {
                valueLayout = axis.Layout.DoLayout(gfx) | valueLayout;
                axis.Control.Invalidate();
            }
        }

        #endregion //FactorAxes

        #region Positions

        /// <summary>
        /// Updates the extremes of the base axis to the specified MaxFactor
        /// </summary>
        /// <returns> indicates whether the extremes Changed or not</returns>
        public bool UpdateBaseExtremes(bool forced =false)
        {
            double min, max;

            ScaleDouble currentScale = BaseAxis.Scale;
            if (!manualScale)
            {
                retrieveBaseExtermesIfNoManualScale(out min, out max, scaleType);
            }
            else
            {
                GetMinAndMax(out min, out max, scaleType);
            }

            // Comparison is exact. forced skips it so callers can reset a zoomed range that
            // already has the right extremes.
            if (!double.IsInfinity(min) && !double.IsInfinity(max) &&
                (forced || currentScale.MinExtreme != min || currentScale.MaxExtreme != max))
            {
                // Setting both the extreme range and the current range discards any zoom on the
                // base axis.
                currentScale.SetExtremeRange(min, max);
                currentScale.SetRange(min, max);

                return true;
            }
            return false;
        }

        /// <summary>
        /// updates min and max to the scale values that has to be used in the base axis
        /// </summary>
        /// <param name="min"> contains the minimum value of the scale</param>
        /// <param name="max"> contains the maximum value of the scale</param>
        /// <param name="scaleType"> the scale type to create the according scale</param>
        public void GetMinAndMax(out double min, out double max, ScaleType scaleType)
        {
            // Uses the front record of the synchronization curve instead of the selected record.
            this.GetMinAndMax(out min, out max, scaleType, false);
        }

        /// <summary>
        /// updates min and max to the scale values that has to be used in the base axis
        /// </summary>
        /// <param name="min"> contains the minimum value of the scale</param>
        /// <param name="max"> contains the maximum value of the scale</param>
        /// <param name="scaleType"> the scale type to create the according scale</param>
        /// <param name="bSelectedRecord"> true means selected record has to be used, false leads via
        /// acManager.GetFrontRecordNumber() to the used record</param>
        public void GetMinAndMax(out double min, out double max, ScaleType scaleType, bool bSelectedRecord)
        {
            max = double.NegativeInfinity;
            min = double.PositiveInfinity;
            // Only visible curves whose curve model exists in the AcManager and is active are
            // counted.
            var curves = manager.GetCurves(null).FindAll(c => c.IsHidden() == false);
            var acMan = manager.GetView().Manager.AcManager;

            // in one shot evaluation, hidden curves are not deactivated.
            // but they are ignored if they get the length unit
            // therefore remove here, all not active curves.

            curves.RemoveAll(x =>
            {
                var curveId = x.GetCurveId();
                var curveModel = acMan.GetCurveWithCurveId(curveId);

                if(curveModel == null)
                    return true;

                if (!curveModel.IsActive()) return true;
                return false;
            });
            
            // max is the largest base among those curves and stays negative infinity when none
            // remain.
            foreach (ICurve curve in curves)
            {
                if (max < curve.GetMaxBase())
                    max = curve.GetMaxBase();
            }

            // Only a linear scale starts at 0. Any other scale type starts at the smallest base
            // delta, so the axis does not begin at zero.
            if (scaleType == ScaleType.Linear)
                min = 0;
            else
            {
                //other scales: take smallest base delta
                foreach (ICurve curve in curves)
                {
                    if (min > curve.GetDeltaBase())
                        min = curve.GetDeltaBase();
                }
            }

            //check min/max
            if (manualScale)
            {
                // double.MinValue marks "no value"; it is replaced by the stored manual limits
                // below.
                double minVal = double.MinValue, maxVal = double.MinValue;

                // get data from manager
                CurveData curveData = null;
                // Only managers other than Manager read averaged manual limits from the
                // synchronization curve data.
                if (!(manager is Manager))
                    if (bSelectedRecord)
                        curveData = acMan.GetSynchronizationCurve()?.GetCurveData(acMan.SelectedRecord);
                    else
                        curveData = acMan.GetSynchronizationCurve()?.GetFrontCurveData();

                if (curveData != null)
                {
                    minVal = curveData.GetAveragedValue(AxisMinMaxBase.ManualMinId);
                    maxVal = curveData.GetAveragedValue(AxisMinMaxBase.ManualMaxId);
                }

                // set data if manager has no data or is invalid
                if (minVal == double.MinValue || minVal < ManualMinMax.LastManualMin)
                    minVal = ManualMinMax.LastManualMin;
                if (maxVal == double.MinValue || maxVal > ManualMinMax.LastManualMax)
                    maxVal = ManualMinMax.LastManualMax;

                // check if manager data is still o.k.
                if (minVal >= maxVal)
                {
                    manualScale = false;
                    return;
                }

                // The result is the intersection of the curve range and the manual range, at least
                // 1e-6 wide. Example: curves 0 to 500 with manual 100 to 300 gives 100 to 300.
                // Manual 600 to 800 gives a min just below 500 and a max of 500, because the max
                // is raised to min + 1e-6.
                if (minVal > min)
                    min = Math.Min(minVal, max - 1e-6);
                if (maxVal < max)
                    max = maxVal;
                max = Math.Max(min + 1e-6, max);
            }
        }
        /// <summary>
        /// Maps each axis's preferred position through the manager and keeps axesChanged set when
        /// it was already set or when any axis moved.
        /// </summary>
        public void UpdatePositions()
        {
            bool refresh = axesChanged;

            Position pos = BaseAxis.Layout.Position;
            BaseAxis.Layout.Position = manager.GetBasePos(BaseAxis.PrefPos);
            if (pos != BaseAxis.Layout.Position)
                refresh = true;

            foreach (Axis axis in FactorAxes)
            {
                pos = axis.Layout.Position;
                axis.Layout.Position = manager.GetBasePos(axis.PrefPos);
                if (pos != axis.Layout.Position)
                    refresh = true;
            }
            axesChanged = refresh;
        }
        /// <summary>
        /// The base axis is only hidden and never removed. A factor axis leaves both the list and
        /// the manager's controls. If the removed axis supplied the ticks, a visible base axis
        /// takes over, otherwise the first factor axis, otherwise the base axis anyway.
        /// </summary>
        private void InternalRemove(Axis axis)
        {
            if (axis == BaseAxis)
            {
                BaseAxis.Control.Visible = false;
            }
            else
            {
                int index = FactorAxes.IndexOf(axis as AxisFactor);
                if (index >= 0)
                {
                    axesChanged = true;
                    FactorAxes.RemoveAt(index);
                    manager.GetControls().Remove(axis.Control); // shortcut to avoid iterating the list
                }
            }

            if (TickAxis == axis)
            {
                if (BaseAxis.Control.Visible)
                    TickAxis = BaseAxis;
                else if (FactorAxes.Count > 0)
                    TickAxis = FactorAxes[0];
                else
                    TickAxis = BaseAxis;
            }

            // The layout runs without CalcAxes, so factor ranges and the tick list are not
            // recomputed here.
            HashSet<IGraphManager> helper = new HashSet<IGraphManager>();
            manager.DoLayout(helper);
            manager.UpdateScaleDependentThings();
            manager.CalcPaintData(null, false);

            manager.Invalidate();
            manager.Invalidate(helper);
        }
        public void Remove(Axis axis)
        {
            // Reads the cached list directly, without the lazy rebuild, so it sees the axes as
            // they were last built.
            var visibleAxes = axes.FindAll(a => a.Control.Visible);

            // only delete if axis is part of the index
            if (visibleAxes.Contains(axis))
            {
                InternalRemove(axis);

                //Only the basis-axis was shown, I have to remove the curve!
                if (visibleAxes.Count == 1 && manager is Manager)
                {
                    manager.AcManagerClear(); // bricht über Steuerung am Curvemanager die Verbindung zu den
                    TickAxis = BaseAxis;        // Referenzen der anderen Achsen zum alten Curve
                }
            }
        }
        public bool Visible
        {
            set
            {
                // Each control becomes visible only when the value is true and the axis's own
                // Visible flag is set; false hides all of them.
                BaseAxis.Control.Visible = (BaseAxis.Visible && value);

                foreach (AxisFactor axis in FactorAxes)
                {
                    axis.Control.Visible = (axis.Visible && value);
                }
            }
        }

        #endregion //Positions

        #region Factors

        public void ResetFactorBuffers()
        {
            foreach (AxisFactor axis in FactorAxes)
                axis.ResetBuffers();
        }

        /// <summary>
        /// double.MinValue, NaN and infinities become 1.0; other values are clamped. Example:
        /// curves with max base 2000 and smallest delta 0.5 give bounds 0.0005 to 2,000,000, so
        /// 5,000,000 becomes 2,000,000.
        /// </summary>
        private double ValidateFactor(double factor)
        {
            if (factor == double.MinValue || factor.IsNaNOrInfinity())
                return 1.0;
            return Math.Max(Math.Min(factor, GetMaxFactor()), GetMinFactor());
        }

        #endregion //Factors

        #region Calculations and Checks

        /// <summary>
        /// calculates the positions of the Axes
        /// </summary>
        public bool CalcAxes(Graphics gfx)
        {
            // A factor axis shows the base range divided by its factor plus its offset. Example:
            // base 0 to 3600, factor 10, offset 5 gives 5 to 365.
            double baseMin = BaseAxis.CurrentScale.Min;
            double baseMax = BaseAxis.CurrentScale.Max;

            for (int i = 0; i < FactorAxes.Count; i++)
            {
                // The derived factor and offset are not stored on the axes here. UpdateTickList
                // reads the stored Factor and Offset, which ApplySettings and ChangedFactorAxes
                // keep up to date.
                double factor = GetFactor(FactorAxes[i]);
                double offset = GetOffset(FactorAxes[i]);
                FactorAxes[i].CurrentScale.SetRange(baseMin / factor + offset, baseMax / factor + offset);
            }

            // The tick list is built after the factor ranges are set, because the tick axis may be
            // a factor axis.
            UpdateTickList();
            bool res = BaseAxis.Layout.DoLayout(gfx);
            BaseAxis.Control.Invalidate();

            foreach (AxisFactor axis in FactorAxes)
            {
                // The results are ORed, so the return value is true if any axis layout reports a
                // change.
                res = axis.Layout.DoLayout(gfx) | res;
                axis.Control.Invalidate();
            }

            return res;
        }

        /// <summary>
        /// Returns only the axes whose derived factor or offset differs from the stored one, after
        /// storing the new values and resetting their ranges from the current base range.
        /// </summary>
        private List<AxisFactor> ChangedFactorAxes()
        {
            double baseMin = BaseAxis.CurrentScale.Min;
            double baseMax = BaseAxis.CurrentScale.Max;
            List<AxisFactor> changedAxes = new List<AxisFactor>(FactorAxes.Count);
            for (int i = 0; i < FactorAxes.Count; i++)
            {
                double factor = GetFactor(FactorAxes[i]);
                double offset = GetOffset(FactorAxes[i]);
                if (factor != FactorAxes[i].Factor || offset != FactorAxes[i].Offset)
                {
                    FactorAxes[i].Factor = factor;
                    FactorAxes[i].Offset = offset;
                    changedAxes.Add(FactorAxes[i]);
                    FactorAxes[i].CurrentScale.SetRange(baseMin / factor + offset, baseMax / factor + offset);
                }
            }
            return changedAxes;
        }

        private double GetOffset(AxisFactor axisFactor)
        {
            // Without synchronized curve data the offset is 0.
            CurveData curveData = manager.GetSynchronizedCurveData();
            if (curveData != null)
                return axisFactor.GetCurrentOffsetValue(curveData);
            return 0;
        }

        /// <summary>
        /// determines the factor that should be used for the current curve in the given factor axis
        /// </summary>
        /// <param name="axisFactor"> the axis that uses the returned factor</param>
        /// <returns></returns>
        private double GetFactor(AxisFactor axisFactor)
        {
            double factor; //should be remain positive otherwise weired things will be displayed and told user if the factor is wrong
            AxisBaseType axisType = axisFactor.AxisType;
            CurveData curveData = manager.GetSynchronizedCurveData();

            // Custom axes read their factor from the curve data, or use 1.0 without it, and are
            // the only type passed through ValidateFactor.
            if (axisType == AxisBaseType.Custom)
            {
                if (curveData != null)
                    factor = axisFactor.GetCurrentFactorValue(curveData);
                else
                    factor = 1.0;
                factor = ValidateFactor(factor);
            }
            else if (axisType == AxisBaseType.Percentage)
            {
                // Percentage makes the largest base read as 100. Example: max base 5000 gives
                // factor 50, and 5000 / 50 = 100.
                double max = manager.GetSynchronizationCurveMaxBase();
                if (max > 0)
                    factor = max / 100;
                else
                    factor = 1.0;
            }
            else
            {
                // (x + 1) because the delta between first and last base is one less than the number of total values.
                // the larger the MaxBase the less significant the +1 is
                double max = manager.GetSynchronizationCurveMaxBase();
                // Angular360 divides by 360 and any other remaining type by 720. Example: max base
                // 3599 with Angular360 gives factor 10, so the base range 0 to 3599 shows as 0 to
                // 359.9.
                if (max > 0)
                {
                    factor = (max + 1) / (axisType == AxisBaseType.Angular360 ? 360 : 720);
                }
                else
                    factor = 1.0;
            }
            return factor;
        }

        private double GetMinFactor()
        {
            double result = double.PositiveInfinity;
            foreach (ICurve curve in manager.GetCurves(null))
            {
                result = Math.Min(result, curve.GetDeltaBase());
            }
            // The lower bound is a thousandth of the smallest base delta, but never above 0.001.
            // With no curves it is 0.001.
            return Math.Min(0.001, result / 1000);
        }

        private double GetMaxFactor()
        {
            double result = double.NegativeInfinity;
            foreach (ICurve curve in manager.GetCurves(null))
            {
                result = Math.Max(result, curve.GetMaxBase());
            }
            // The upper bound is a thousand times the largest base, but never below 1000. With no
            // curves it is 1000.
            return Math.Max(1000, result * 1000);
        }

        #endregion //Calculations and Checks

        #region Tick-List

        public DoubleTickList TickList
        {
            // Returns the result of Clone on the internal list instead of the list itself.
            get { return tickList.Clone(); }
        }

        /// <summary>
        /// returns a tick-list corresponding to the current axis scale. make sure to scale the factor axes before you 
        /// call this.
        /// Also, call this whenever the turn-off state changes for a curve
        /// </summary>
        public void UpdateTickList()
        {
            // Ticks are computed in the tick axis's own units. For a factor axis they are then
            // converted back to base coordinates using the stored Factor and Offset.
            tickList = TickAxis.CurrentScale.CalcTicks(TickAxis);
            AxisFactor factorAxis = TickAxis as AxisFactor;
            if (factorAxis != null)
            {
                double factor = factorAxis.Factor;
                double offset = factorAxis.Offset;
                
                // On an inverted scale the multiplier is the reciprocal; for example, factor 10
                // becomes 0.1 before the conversion below.
                if (IsInvertedScaleType(factorAxis.CurrentScaleType) && factor != 0)
                {
                    //1/x doesn't map values 1:1 but inverts their ordering. thus it's not valid for ScaleType.LinearInverted, since tick->value
                    //is done by simply multiplying the tick position by the factor, also the offset must be incorporated accordingly
                    factor = 1 / factor;
                }
                if (factor != 0 && (factor != 1 || offset != 0))
                {
                    foreach (DoubleTick tick in tickList.ticks)
                    {
                        // Converts a tick from factor-axis coordinates back to base coordinates.
                        // Example: tick 365 with offset 5 and factor 10 becomes (365 - 5) * 10 =
                        // 3600. A factor of 0, or 1 with no offset, leaves the ticks as computed.
                        tick.value = (tick.value - offset) * factor;
                    }
                }
            }
        }

        /// <summary>
        /// Changed only by ApplySettings, InternalRemove and Remove; UpdateAxisLists always places
        /// it last.
        /// </summary>
        public Axis TickAxis { get; private set; }


        public bool IsZoomed()
        {
            return BaseAxis.IsZoomed();
        }
        public bool IsPanning()
        {
            // Iterates the cached list without rebuilding it.
            foreach (Axis axis in axes)
            {
                if (axis.Control.IsPanning())
                    return true;
            }
            return false;
        }
        public bool AutoScale(Graphics gfx, ref bool fullLayReq)
        {
            // Zoom, pan and autoscale change only the base axis. Factor axes follow through
            // CalcAxes only when the base axis reports a change, and fullLayReq is ORed so an
            // earlier request is kept.
            bool res = BaseAxis.AutoScale(true);
            if (res)
                fullLayReq = CalcAxes(gfx) | fullLayReq;
            return res;
        }
        public bool CanDoAutoscale()
        {
            return BaseAxis.CanDoAutoscale();
        }
        public bool Pan(int pixFrom, int pixTo, Graphics gfx, ref bool fullLayReq)
        {
            bool res = BaseAxis.PanCurrentScale(pixFrom, pixTo, true);
            if (res)
                fullLayReq = CalcAxes(gfx) | fullLayReq;
            return res;
        }
        public bool Zoom(double fctZoomCenter, float fctZoom, Graphics gfx, ref bool fullLayReq)
        {
            bool res = BaseAxis.ZoomCurrentScale(fctZoomCenter, fctZoom, true);
            if (res)
                fullLayReq = CalcAxes(gfx) | fullLayReq;
            return res;
        }
        public List<ScaleDouble> GetZoomStack()
        {
            return BaseAxis.GetZoomStack();
        }

        #endregion //Tick-List

        #region XML

        public void SaveToXml(XmlWriter xmlOut)
        {
            // Writes the header settings, then the base axis settings, then each factor axis in
            // list order. LoadFromXml assigns settings to axes by this position.
            xmlOut.WriteStartElement("AbManager");
            this.CreateSettingsWithoutAxesSettings().SaveToXml(xmlOut);
            this.BaseAxis.CreateSettings().SaveToXml(xmlOut);
            foreach (AxisFactor factor in this.FactorAxes)
            {
                factor.CreateSettings().SaveToXml(xmlOut);
            }

            xmlOut.WriteEndElement();
        }

        public static AbSettings LoadFromXml(FFTView.ViewMode mode, XmlNode xmlIn, List<OldLabelSettings> labelSettingsList)
        {
            AbSettings settings = new AbSettings(mode);
            // Without an AbManager child, the result is a default AbSettings for the mode.
            xmlIn = xmlIn["AbManager"];
            if (xmlIn != null)
            {
                settings = AbSettings.LoadFromXml(mode, xmlIn);

                XmlNodeList axis_nodes = xmlIn.SelectNodes("child::AxisBase");
                for (int n = 0; n < axis_nodes.Count; n++)
                {
                    // Factor axis node n pairs with labelSettingsList[n - 1], and extra nodes get
                    // null. Example: three axis nodes and one label setting give node 1 that
                    // setting and node 2 null.
                    OldLabelSettings old_label_settings = (n > 0 && n - 1 < labelSettingsList.Count) ? labelSettingsList[n - 1] : null;
                    bool base_axis = (n == 0);
                    settings.axisSettingsList.Add(AxisBaseSettings.LoadFromXml(mode, base_axis, axis_nodes[n], old_label_settings));
                }
            }
            return (settings);
        }

        public static AbSettings LoadFromXml(FFTView.ViewMode mode, XmlNode xmlIn)
        {
            return AbManager.LoadFromXml(mode, xmlIn, new List<OldLabelSettings>());
        }

        #endregion //XML        
    
        #region InSituVis
        
        /// <summary>
        /// Removes only controls present in the given collection; iterating Axes rebuilds the lists
        /// first if dirty.
        /// </summary>
        public void RemoveAllControls(Control.ControlCollection collectionToRemoveFrom)
        {
            foreach(Axis axis in this.Axes)
            {
                Control control = axis.Control;
                if (collectionToRemoveFrom.Contains(control))
                    collectionToRemoveFrom.Remove(control);
            }
        }
        
        /// <summary>
        /// Restores each control from its axis's own Visible flag and skips disposed controls; an
        /// axis of any other type is simply shown.
        /// </summary>
        public void VisualizeAxes()
        {
            foreach(Axis axis in this.Axes)
            {
                if (!axis.Control.IsDisposed)
                {
                    //check if previously visible (for multi-curvemgr)
                    AxisBase baseAxis = axis as AxisBase;
                    if (baseAxis != null)
                    {
                        baseAxis.Control.Visible = baseAxis.Visible;
                    }
                    else
                    {
                        AxisFactor factorAxis = axis as AxisFactor;
                        if (factorAxis != null)
                        {
                            factorAxis.Control.Visible = factorAxis.Visible;
                        }
                        else
                        {
                            axis.Control.Visible = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Skips disposed controls and controls already present, so calling this twice adds
        /// nothing.
        /// </summary>
        public void AddAllControls(Control.ControlCollection collectionToAddTo)
        {
            foreach (Axis axis in Axes)
            {
                Control control = axis.Control;
                if (!control.IsDisposed && !collectionToAddTo.Contains(control))
                    collectionToAddTo.Add(control);
            }
        }

        #endregion //InSituVis

        #region SpecificLabels

        /// <summary>
        /// Returns 1.0 when the base axis supplies the ticks. Otherwise it returns the reciprocal
        /// of the tick axis's current factor for the given curve data, for example 0.25 for a
        /// factor of 4, and 1.0 when that factor is 0.
        /// </summary>
        public double GetLabelTickAxisFactor(CurveData curveData)
        {
            int index = this.FactorAxes.IndexOf(this.TickAxis as AxisFactor);

            if (index < 0)
                return 1.0;
            else if(index < this.FactorAxes.Count)
            {
                AxisFactor tickAxis = this.FactorAxes[index];
                if(tickAxis != null)
                {
                    double scale = tickAxis.GetCurrentFactorValue(curveData);
                    if (scale != 0.0)
                        return (1.0 / scale);
                    return 1.0;
                }
            }
            return 1.0;
        
        }

        /// <summary>
        /// Returns 0.0 when the base axis supplies the ticks; otherwise it returns the tick axis's
        /// current offset for the given curve data.
        /// </summary>
        public double GetLabelTickAxisOffset(CurveData curveData)
        {
            int index = this.FactorAxes.IndexOf(this.TickAxis as AxisFactor);

            if (index < 0)
                return 0.0;
            else if (index < this.FactorAxes.Count)
            {
                AxisFactor tickAxis = this.FactorAxes[index];
                if (tickAxis != null)
                    return tickAxis.GetCurrentOffsetValue(curveData);
            }
            return 1.0;
        }

        #endregion //SpecificLabels       

        #region BrowseData

        /// <summary>
        /// Appends to the three lists in lock-step, one entry per dynamic factor or offset channel,
        /// marked valid when the value is non-negative. With manual scaling on, two more entries
        /// for the manual limits are always marked valid.
        /// </summary>
        public void GetSynchronizedSignals(TimeRange timeRange, List<string> idList, List<bool> validList, List<double> valueList)
        {
            foreach (AxisFactor axis in FactorAxes)
            {
                if (!axis.DynSettings.IsStatic())
                {
                    double factor = axis.GetCurrentFactorValue(timeRange);
                    bool valid = (factor >= 0);
                    idList.Add(axis.DynSettings.ChannelId);
                    validList.Add(valid);
                    valueList.Add(factor);
                }
                if (!axis.DynOffsetSettings.IsStatic())
                {
                    double offset = axis.GetCurrentOffsetValue(timeRange);
                    bool valid = (offset >= 0);
                    idList.Add(axis.DynOffsetSettings.ChannelId);
                    validList.Add(valid);
                    valueList.Add(offset);
                }
            }

            if (manualScale)
            {
                // add dynamic channels of manual scale if needed
                idList.Add(AxisMinMaxBase.ManualMinId);
                validList.Add(true);
                valueList.Add(ManualMinMax.LastManualMin);
                idList.Add(AxisMinMaxBase.ManualMaxId);
                validList.Add(true);
                valueList.Add(ManualMinMax.LastManualMax);
            }
        }

        /// <summary>
        /// Lists the same dynamic factor and offset channel ids without values; ManualMinMax then
        /// adds its own channels.
        /// </summary>
        public void GetChannels(List<string> channels)
        {
            foreach (AxisFactor axis in FactorAxes)
            {
                if (!axis.DynSettings.IsStatic())
                { 
                    channels.Add(axis.DynSettings.ChannelId);
                }                
                if (!axis.DynOffsetSettings.IsStatic())
                {
                    channels.Add(axis.DynOffsetSettings.ChannelId);
                }
            }

            if (ManualMinMax != null)
                ManualMinMax.GetChannels(channels);
        }

        public void AdvanceTime(AdvanceInfo[] advanceInfos)
        {
            // Manual limits advance before the factor axes, so both see the same advance data.
            ManualMinMax.Advance(advanceInfos);
            foreach (AxisFactor axis in FactorAxes)
                axis.AdvanceTime(advanceInfos);
        }

        public void AdvanceTime(long timeRef)
        {
            ManualMinMax.Advance(timeRef);
            foreach (AxisFactor axis in FactorAxes)
                axis.AdvanceTime(timeRef);
        }

        #endregion //BrowseData

        #region Refresh Control

        /// <summary>
        /// Does the same as ResetFactorBuffers: it resets the buffers of every factor axis.
        /// </summary>
        internal void ResetAdvanceParameters()
        {
            foreach (AxisFactor axis in FactorAxes)
                axis.ResetBuffers();
        }

        #endregion //Refresh Control

        #region Private Variables

        private readonly IGraphManager manager;

        /// <summary>
        /// These header fields are public; writing them directly skips the change detection,
        /// extremes update and relayout that ApplySettings performs.
        /// </summary>
        public bool showUnits;
        public ScaleType scaleType;
        public bool SyncScale;
        public bool manualScale;
        public AxisMinMaxBase ManualMinMax;

        /// <summary>
        /// indicates whether the local tick list has to be updated, the layout of one of the axes
        /// changed or theaxes have been added or removed.
        /// </summary>  
        private DoubleTickList tickList;
        /// <summary>
        /// Set by ApplySettings, InternalRemove, UpdatePositions and the constructor; cleared only
        /// where the axis lists are rebuilt.
        /// </summary>
        private bool axesChanged;

        #region Axis Lists

        /// <summary>
        /// Cached views built by UpdateAxisLists. Remove and IsPanning read axes directly without
        /// triggering a rebuild.
        /// </summary>
        readonly List<Axis> axes;
        readonly List<Axis> topLeftAxes;
        readonly List<Axis> bottomRightAxes;

        #endregion //Axis Lists

        #region Zoom Synchronization


        /// <summary>
        /// Supplies the base extremes while manual scale is off; it is either a caller's delegate
        /// or GetMinAndMax.
        /// </summary>
        private readonly RetrieveBaseExtremes retrieveBaseExtermesIfNoManualScale;



        private readonly bool bSlave;

        #endregion //Zoom Synchronization


        /// <summary>
        /// Null means no partner: forwarding, sync toggling and partner notification are all
        /// skipped.
        /// </summary>
        public IOtherZoomSynchronizationSide OtherZoomSynchronizationSide;

        private bool ignoreUpdate;

        #endregion //Private Variables

    }
}
