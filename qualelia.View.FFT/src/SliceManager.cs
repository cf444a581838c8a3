/*
 * Shows, for each FFT curve of the main view, the slice of values at one chosen marker and
 * harmonic across planes, on a base axis that runs from plane 1 to the view's plane count. The
 * constructor builds the base-axis manager, general settings, chart, curve/axis manager, overlay,
 * legend and marker manager in a fixed order. The main view pushes changes in through
 * ManagerUpdated, SourcePaintDataUpdated and FrequencyMarkerMoved; each pulls slice data per curve
 * from the view into its SliceSlaveCurve, rescales the value axis, relayouts, recomputes paint
 * data and invalidates. Requests that arrive while paused are stored and replayed by
 * UpdateSourcePaintDataAfterPause. Settings arrive from XML through LoadXmlSettingsHelp and
 * ApplySettings, and from the properties dialog through ApplyPropertiesSettings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.View;
using qualelia.Logging;
using qualelia.Utility;
using qualelia.View.FFT.Dialogs;
using qualelia.View.FFT.Properties;
using qualelia.View.Utility;
using Icons.Gui.All;

namespace qualelia.View.FFT
{
    /// <summary>
    /// The general settings are always created by ConstructGeneralSettings as
    /// SliceSlaveGeneralSettings, and the casts throughout this class rely on that type.
    /// </summary>
    public class SliceManager : SlaveGraphManager
    {
        /// <summary>
        /// Curve ids from the last SourcePaintDataUpdated call made while paused. Each paused call
        /// clears the list before adding, so only the most recent request is kept for replay.
        /// </summary>
        readonly List<Guid> listWithGuidsToUpdateAfterPause = new List<Guid>();

        public SliceManager(FFTView view, AllSlavesManager allSlavesManager, bool plrHost)
            : base(view, allSlavesManager, plrHost)
        {
            // The base-axis manager gets RetrieveBaseExtremes as its extremes callback, so its
            // range always comes from the view's plane count.
            abManager = new AbManager(this, RetrieveBaseExtremes, true);
            SetUnitInAbManager();

            // General settings are built from the view's current mode before the chart and the
            // sub-managers are created.
            generalSettings = ConstructGeneralSettings();

            chart = new SliceSlaveChart(this);
            chart.Visible = true;
            GetControls().Add(chart);

            acManager = new SliceSlaveAcManager(this);

            // The first value axis starts in dynamic automatic, linear scaling;
            // SourcePaintDataUpdated rescales it on each data update only while it stays in a
            // dynamic mode.
            AxisValue avertical = acManager.GetFirstValueAxis();
            AxisValueSettings avSettings = avertical.CreateSettings();
            avSettings.scalingMode = ScalingMode.DynAuto;
            avSettings.scaleType = ScaleType.Linear;
            avertical.ApplySettingsOnConstruction(avSettings);

            olwManager = new OverlayWindowManager(chart);
            olwManager.Visible = true;

            legend = new SliceSlaveLegend(this);

            // this methods will in time ask for the curves and paint data
            // thus the translation/scale/extreme ICurveInfo's must be created in advance
            abManager.UpdateBaseExtremes(false);

            // The marker manager is created after the base extremes exist and draws its markers on
            // the overlay window rather than directly on the chart.
            markerManager = new SliceSlaveMarkerManager(this);
            markerManager.UseOverlay = true;

            abManager.scaleType = ScaleType.Linear;
        }

        /// <summary>
        /// Sets both the value and displayed unit of the base axis to the plane-number resource
        /// string, because the base values here are plane indices rather than frequencies or times.
        /// </summary>
        void SetUnitInAbManager()
        {
            AxisBaseSettings abSettingsWithNewUnit = abManager.BaseAxis.CreateSettings();
            abSettingsWithNewUnit.ValueUnit = Resources.PlaneNumber;
            abSettingsWithNewUnit.DisplayedUnit = Resources.PlaneNumber;
            abManager.BaseAxis.ApplySettings(abSettingsWithNewUnit, abManager.showUnits);
        }

        public override void Dispose()
        {
            // The marker manager is disposed here because the base Dispose is called only after
            // it.
            markerManager.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Both properties cast the general settings, so they throw InvalidCastException if the
        /// settings ever have another type.
        /// </summary>
        public Guid SliceMarkerId => ((SliceSlaveGeneralSettings)generalSettings).MarkerId;
        public SliceMode SliceMode => ((SliceSlaveGeneralSettings)generalSettings).SliceMode;

        /// <summary>
        /// An empty marker id counts as the interactive marker, as it does in FrequencyMarkerMoved.
        /// </summary>
        public bool SliceMarkerIsInteractive
        {
            get
            {
                Guid markerId = ((SliceSlaveGeneralSettings)generalSettings).MarkerId;
                if (markerId == Guid.Empty || markerId == allSlavesManager.View.GetInteractiveMarkerId())
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// After the base loading, graph settings get slice-specific general settings and marker
        /// settings read from the same node; settings of any other type keep only what the base
        /// loaded.
        /// </summary>
        protected override void LoadXmlSettingsHelp(XmlNode slaveNode, SlaveManagerSettingsBase settingsBase, Type managerType)
        {
            base.LoadXmlSettingsHelp(slaveNode, settingsBase, managerType);
            SlaveGraphManagerSettings settings = settingsBase as SlaveGraphManagerSettings;
            if (settings != null)
            {
                settings.generalSettings = ConstructGeneralSettings(slaveNode);
                settings.markerSettings = SliceSlaveMarkerSettings.LoadFromXml(slaveNode);
            }

        }

        public override void SaveToXmlHelp(XmlWriter xmlOut)
        {
            base.SaveToXmlHelp(xmlOut);
            // Marker settings are written after the base output so that LoadXmlSettingsHelp can
            // read them back from this node.
            markerManager.SaveToXml(xmlOut);
        }

        /// <summary>
        /// Builds one manager per child element named by GetStaticName and applies its loaded
        /// settings. Any exception is only logged, and the managers completed so far are returned,
        /// so a failing element is dropped together with every element after it.
        /// </summary>
        public static List<SliceManager> LoadAllSliceManagersFromXml(XmlNode node, AllSlavesManager allSlavesManager)
        {
            List<SliceManager> result = new List<SliceManager>();
            try
            {
                string path = "child::" + GetStaticName();
                XmlNodeList nodeList = node.SelectNodes(path);
                foreach (XmlNode child in nodeList)
                {
                    SlaveGraphManagerSettings slaveSettings = new SlaveGraphManagerSettings();
                    SliceManager m = new SliceManager(
                        allSlavesManager.View, allSlavesManager, allSlavesManager.PlrHost);
                    m.LoadXmlSettingsHelp(child, slaveSettings, typeof(SliceManager));
                    m.ApplySettings(slaveSettings);
                    result.Add(m);
                }
            }
            catch (Exception ex)
            {
                garroVik.DebugFormat("Error in load xml settings: " + ex.Message + " Stack trace = " + ex.StackTrace);
            }
            return result;
        }

        protected override SlaveGeneralSettings ConstructGeneralSettings()
        {
            // The view's current mode and the runtime type of this manager seed the new slice
            // settings.
            return new SliceSlaveGeneralSettings(view.Mode, GetType());
        }

        protected override void ApplySettings(SlaveManagerSettingsBase newSettingsBase, SettingsActions actions)
        {
            base.ApplySettings(newSettingsBase, actions);
            SlaveGraphManagerSettings newSettings = newSettingsBase as SlaveGraphManagerSettings;
            if (newSettings != null)
            {
                // A clone is handed to the marker manager so it never shares a settings object
                // with the caller.
                markerManager.ApplySettings(newSettings.markerSettings.Clone(), actions);
            }
        }

        protected override void CreateSettingsHelp(SlaveManagerSettingsBase settingsBase)
        {
            base.CreateSettingsHelp(settingsBase);
            SlaveGraphManagerSettings graphSettings = settingsBase as SlaveGraphManagerSettings;
            if (graphSettings != null)
            {
                // Marker settings are added so the result of CreateSettings carries them;
                // GetProperties and CheckSliceMarkers both depend on this.
                graphSettings.markerSettings = markerManager.CreateSettings();
            }
        }

        public override void ApplyPropertiesSettings(SlaveManagerSettingsBase newSettingsBase, SettingsActions actions)
        {
            SlaveGraphManagerSettings newSettings = newSettingsBase as SlaveGraphManagerSettings;
            if (newSettings != null)
            {
                // Base-axis, curve and marker sub-settings are always applied; the general
                // settings below are replaced only when something that changes the slice has
                // changed.
                abManager.ApplySliceOrScatterSlavePropertiesSettings(newSettings.abSettings, actions);

                ((SliceSlaveAcManager)acManager).ApplySliceSlaveSettings(
                                 newSettings.acSettings as SliceSlaveAcSettings, actions);

                ((SliceSlaveMarkerManager)markerManager).ApplySliceSlaveSettings(
                                 newSettings.markerSettings as SliceSlaveMarkerSettings, actions);

                SliceSlaveGeneralSettings oldGeneralSettings = (SliceSlaveGeneralSettings)generalSettings;
                SliceSlaveGeneralSettings newGeneralSettings = (SliceSlaveGeneralSettings)newSettings.generalSettings;
                // Only marker id, harmonic, slice mode and the collapse/expand icon flag are
                // compared; a change to any other general field alone is not applied.
                if (oldGeneralSettings.MarkerId != newGeneralSettings.MarkerId ||
                    oldGeneralSettings.MarkerHarmonic != newGeneralSettings.MarkerHarmonic ||
                    oldGeneralSettings.SliceMode != newGeneralSettings.SliceMode ||
                    oldGeneralSettings.ShowCollapseExpandIcon != newGeneralSettings.ShowCollapseExpandIcon)
                {
                    generalSettings = newSettings.generalSettings.Clone();
                    actions.calcPaintData = true;
                    actions.InvalidateAll = true;
                    // The collapse/expand icon is drawn by the shared all-slaves control, so that
                    // control is repainted as well.
                    if (oldGeneralSettings.ShowCollapseExpandIcon != newGeneralSettings.ShowCollapseExpandIcon)
                    {
                        allSlavesManager.AllSlavesControl.Invalidate();
                    }
                    legend.Update();
                    if (acManager.ValueAxes.Count > 0)
                    {
                        // Auto-scaling history is reset because the old range belongs to a
                        // different slice.
                        acManager.ValueAxes[0].ResetAutoScalingHistory();
                    }
                    // Slice data is re-requested for all curves of the view without invalidating
                    // here, since the actions already ask for a full invalidation.
                    SourcePaintDataUpdated(allSlavesManager.View.GetCurveIds(), true, true, true);
                }
            }
        }

        public override void SourcePaintDataUpdated(List<Guid> ids, bool doNotInvalidate = false, bool calcPaintData = true, bool bResetDynamicScaleSliders = true)
        {
            // Hidden or collapsed graphs skip updates completely; nothing is queued for them,
            // unlike the paused case.
            if (!GraphVisible)
            {
                return;
            }
            if (collapsed)
            {
                return;
            }
            if (Paused)
            {
                listWithGuidsToUpdateAfterPause.Clear();
                listWithGuidsToUpdateAfterPause.AddRange(ids);
                return;
            }

            int selectedRecord = allSlavesManager.View.GetSelectedRecord();
            List<Guid> c_ids = allSlavesManager.View.GetCurveIds();
            List<CurveMetadata> curvesMetadata = allSlavesManager.View.GetCurvesMetadata();

            List<Guid> noTimeInformationPresent = new List<Guid>();
            // The view's curve order is walked, and only ids that were requested and have a
            // SliceSlaveCurve in this manager are refreshed.
            for (int i = 0; i < c_ids.Count; ++i)
            {
                Guid id = c_ids[i];
                if (ids.Contains(id) == true)
                {
                    SliceSlaveCurve ppc = acManager.GetCurveWithId(id) as SliceSlaveCurve;
                    if (ppc != null)
                    {
                        SliceSlaveGeneralSettings sourceSlaveSettings = (SliceSlaveGeneralSettings)generalSettings;
                        List<MarkerValue> sliceData;
                        allSlavesManager.View.GetSliceData(id, sourceSlaveSettings.MarkerId,
                            sourceSlaveSettings.MarkerHarmonic, out sliceData);
                        // A slice with fewer than two points is emptied, so a curve with a single
                        // value shows nothing instead of a lone point; two or more points pass
                        // unchanged.
                        if (sliceData.Count < 2)
                        {
                            sliceData.Clear();
                        }

                        //if main chart is in contour plot mode, a slice of the synchronization curve is shown in every plane
                        if (view.Manager.LayoutManager.LayoutMode == LayoutMode.Contour && id != view.Manager.AcManager.SynchronizationCurveId)
                            sliceData.Clear();

                        ppc.UpdateData(sliceData);
                    }
                }
            }

            HashSet<IGraphManager> set = null;
            acManager.GetAllCurveIds().RemoveAll(element => noTimeInformationPresent.Contains(element));
            AxisValue av = acManager.GetFirstValueAxis();
            AxisValueSettings avSettings = av.CreateSettings();

            bool bValueAxesUpdated = false;

            if (av != null)
            {
                // Only the dynamic auto modes rescale here. When bResetDynamicScaleSliders is set,
                // history is cleared first, so the new scale is taken from the current data alone.
                if (avSettings.scalingMode == ScalingMode.DynAuto || avSettings.scalingMode == ScalingMode.DynAutoInc)
                {
                    if (bResetDynamicScaleSliders)
                    {
                        av.ResetAutoScalingHistory();
                    }
                    if (av.DynAutoScale(DateTime.Now.Ticks))
                    {
                        bValueAxesUpdated = true;
                    }
                }
            }

            // Layout runs only when the value axis changed its scale; the set collects the
            // managers it affected so the view can repaint them.
            if (bValueAxesUpdated)
            {
                set = new HashSet<IGraphManager>();
                layoutManager.DoLayout(set);
            }

            // Scale-dependent items and the legend are refreshed before the paint data is computed
            // from the new scale.
            UpdateScaleDependentThings();
            legend.Update();
            if (calcPaintData)
            {
                Axis axis = null;
                CalcPaintData(axis, false);
            }

            if (!doNotInvalidate)
            {
                // The set is null when no layout ran, and it is handed to the view's Invalidate as
                // is.
                Invalidate();
                AllSlavesManager.View.Invalidate(set);
            }
        }

        public override void ForcePaintDataUpdateInSlave(bool doNotInvalidate = false)
        {
            // Re-requests every curve of the view with paint-data calculation and a slider reset,
            // used after structural changes such as in ManagerUpdated.
            List<Guid> ids = allSlavesManager.View.GetCurveIds();
            SourcePaintDataUpdated(ids, doNotInvalidate, true, true);
        }

        private static SlaveCurveSettings GetSlaveCurveSettings(CurveStyle oldCurveStyle, FillStyle oldFillStyle, FFTCurveSettings curveSettings, double deltaBase, double maxBase, bool portHiddenParameter)
        {
            // Curve settings are derived from the FFT settings and the view's delta and maximum,
            // then the given style and fill are put back so local choices survive; the helper's
            // last argument is always true from here.
            SlaveCurveSettings theSettings = SlaveCurveSettings.GetSlaveCurveSettings(
                curveSettings, deltaBase, maxBase, true);
            theSettings.CurveStyle = oldCurveStyle;
            theSettings.FillStyle = oldFillStyle;
            return theSettings;
        }

        /// <summary>
        /// Handles the update flags in a fixed order (resources, curves, base axis, markers), then
        /// refreshes general settings, clears paint data, relayouts and forces a full data update
        /// before the final invalidation.
        /// </summary>
        public override void ManagerUpdated(ManagerUpdatedObject updatedObject, bool doNotInvalidate = false)
        {
            if (updatedObject.ResourceSettings)
            {
                SettingsActions actionsResource = new SettingsActions(false, false);
                ApplyResources(view.GetResourceSettings().Clone(), actionsResource);
            }

            if (updatedObject.AcManager)
            {
                // remove the curves that were removed in main window
                List<SlaveCurve> removals = new List<SlaveCurve>(acManager.Curves);
                // The loop walks a copy of the curve list so that acManager.Remove does not change
                // the list being enumerated.
                foreach (SlaveCurve curve in removals)
                {
                    if (!view.HasCurveWithId(curve.GetCurveId()))
                    {
                        acManager.Remove(curve);
                    }
                }
                
                foreach (SlaveCurve curve in acManager.Curves)
                {
                    FFTCurveSettings curveSettings = view.GetCurveSettings(curve.GetCurveId()) as FFTCurveSettings;
                    if (curveSettings != null)
                    {
                        double bestDelta;
                        double bestMax;
                        allSlavesManager.View.GetInfoForTimeSlave(curve.GetCurveId(), out bestDelta, out bestMax);

                        SlaveCurveSettings theSettings = GetSlaveCurveSettings(curve.CurveStyle, curve.FillStyle,
                            curveSettings, bestDelta, bestMax, true);
                        // A curve hidden here while visible in the main window stays hidden; a
                        // curve hidden in the main window is hidden through its settings anyway.
                        if (theSettings != null && curve.Hidden && !curveSettings.Hidden)
                        {
                            theSettings.Hidden = true;
                        }

                        if (theSettings != null)
                        {
                            curve.ApplySettings(theSettings, new SettingsActions(false, false));
                        }
                    }
                }

                // Without curves the value axis takes the color index of the view's first curve,
                // or 0 when the view returns a negative index.
                if (acManager.Curves.Count == 0)
                {
                    int suggestedUnit = view.GetAxisColorIndexOfFirstCurve();
                    AxisValue vAxis = acManager.GetFirstValueAxis();
                    if (vAxis != null)
                    {
                        if (suggestedUnit >= 0)
                        {
                            vAxis.ColorIndex = suggestedUnit;
                        }
                        else
                        {
                            vAxis.ColorIndex = 0;
                        }
                    }
                }
                acManager.AddAxisIfThereIsNone();
                acManager.OrderAllCurvesAndAxes();
                acManager.UpdateColorOfVerticalAxis();
            }

            if (updatedObject.AbManager)
            {
                AxisBaseSettings axSettings = abManager.CreateSettingsWithAxesSettings().axisSettingsList[0];
                axSettings.DisplayedUnit = Resources.PlaneNumber;
                axSettings.ValueUnit = Resources.PlaneNumber;
                // The base extremes are re-read, which calls RetrieveBaseExtremes and so picks up
                // a changed plane count.
                abManager.UpdateBaseExtremes(false);
            }
                
            if (updatedObject.MarkerManager)
            {
                // when the selected record changes: important for offline
                SliceSlaveMarkerManager manager = markerManager as SliceSlaveMarkerManager;
                // The selected record is passed on only when the marker manager is linked with the
                // main window.
                if (manager != null && manager.LinkMarkerWithMainWindow)
                {
                    int dataRecord = allSlavesManager.View.GetSelectedRecord();
                    manager.ChangeSelectedRecord(dataRecord);
                }
            }
            UpdateGeneralSettingBasedOnMainWindow();
            acManager.ResetPaintData();

            HashSet<IGraphManager> set = new HashSet<IGraphManager>();
            DoLayout(set);

            // Symmary: update the contents of the 1D graph
            ForcePaintDataUpdateInSlave(doNotInvalidate);

            // it is important that the DoLayout and invalidation occur after the marker manager is updated!
            // otherwise things slip from where they should be 
            if (!doNotInvalidate)
            {
                Invalidate();
                allSlavesManager.View.Invalidate(set);
            }
        }

        public override void BaseAxesUpdated(bool bMainWindowBaseExtremesChanged)
        {
        }

        /// <summary>
        /// Builds "Slice " (or its localized text) followed by the marker name, or by "Interactive"
        /// when the slice marker is the interactive one. For example, a non-localized name with a
        /// marker named M1 gives "Slice M1"; an unknown marker id leaves only the prefix and its
        /// trailing space.
        /// </summary>
        public override string GetDisplayName(bool bLocalizedName)
        {
            string descr;
            if (bLocalizedName)
            {
                descr = Resources.MarkerSpectrum;
            }
            else
            {
                descr = "Slice";
            }
            descr += ' ';

            MarkerSettings settings = allSlavesManager.View.GetMarkerSettings();
            MarkerDefinition mdef = settings.AllMarkerDefinitions.Find(x => x.Id == SliceMarkerId);
            if (mdef != null)
            {
                if (settings.InteractiveMarkerDefinition.Id != mdef.Id)
                {
                    descr = descr + mdef.Name;
                }
                else if (bLocalizedName == true)
                {
                    descr = descr + Resources.Interactive;
                }
                else
                {
                    descr = descr + "Interactive";
                }
            }
            return descr;
        }

        public override string GetName()
        {
            return GetStaticName();
        }

        public static string GetStaticName()
        {
            // This constant is the XML element name that LoadAllSliceManagersFromXml searches for,
            // so changing it breaks loading of saved layouts.
            return "SliceManager";
        }

        /// <summary>
        /// Adds a general node with base-axis and value-axis child nodes, picks the node to
        /// preselect from the object that asked for properties, and subscribes OnApplyProperties to
        /// Save; StopGettingProperties must follow to unsubscribe.
        /// </summary>
        public override SlaveManagerSettingsBase GetProperties(
            GenericViewProperties prop,
            IViewPreferencesNode parent,
            Object propertyCaller,
            ManagerSettings managerSettings,
            ref IViewPreferencesNode nodeToSelect)

        {
            bool bIntern = IsLocalPropertyCaller(propertyCaller);

            PropSettingsForForm = CreateSettings();
            // The local copy is captured by the delegates, which create the dialog controls only
            // when their node is opened.
            var this2 = this;

            IViewPreferencesNode generalNode = prop.AddNode(
                Resources.SliceSlave,
                null,
                null,
                delegate { return new ControlSliceSlave(ControlDialogInfo.Get(this2, false), PropSettingsForForm as SlaveGraphManagerSettings, managerSettings); },
                !bIntern);

            if (propertyCaller == this)
            {
                nodeToSelect = generalNode;
            }
            
            IViewPreferencesNode axesBNode = prop.AddNode(
                Resources.BaseAxes,
                Images.AxisX(16),
                generalNode,
                delegate { return new ControlAxesBaseSlaveLimited(ControlDialogInfo.Get(this2, false), PropSettingsForForm as SlaveGraphManagerSettings, this2); });

            AxisBase axisBase;
            AxisFactor axisFactor;
            // A base or factor axis owned by this manager preselects the base-axis node.
            if ((axisBase = propertyCaller as AxisBase) != null && axisBase.Manager == this ||
                (axisFactor = propertyCaller as AxisFactor) != null && axisFactor.Manager == this)
            {
                nodeToSelect = axesBNode;
            }
            
            List<SlaveCurve> curves = AcManager.Curves;
            List<AxisValue> axes = AcManager.ValueAxes;
            IViewPreferencesNode returnNode = prop.AddNode(
                Resources.AxisValue,
                Images.AxisY(16),
                generalNode,
                delegate { return new ControlAxisValueSlave(ControlDialogInfo.Get(this2, false), PropSettingsForForm as SlaveGraphManagerSettings, managerSettings, false); });

            if (propertyCaller == axes[0])
            {
                nodeToSelect = returnNode;
            }

            // Curves are matched to their settings by index, so this runs only when both lists
            // have the same length; any matching curve preselects the value-axis node.
            if (returnNode != null && curves.Count == ((SlaveGraphManagerSettings)PropSettingsForForm).acSettings.slaveCurveSettingsList.Count)
            {
                for (int i = 0; i < ((SlaveGraphManagerSettings)PropSettingsForForm).acSettings.slaveCurveSettingsList.Count; ++i)
                {
                    SlaveCurveSettings curveSetting = ((SlaveGraphManagerSettings)PropSettingsForForm).acSettings.slaveCurveSettingsList[i];
                    int iPos = view.GetCurveIds().IndexOf(curveSetting.CurveId);

                    if (propertyCaller == curves[i])
                    {
                        nodeToSelect = returnNode;
                    }
                }
            }

            prop.Save += OnApplyProperties;

            return PropSettingsForForm;
        }

        public override void StopGettingProperties(GenericViewProperties prop)
        {
            // Unsubscribes the handler added in GetProperties and disposes the resource settings
            // of the dialog's settings copy.
            prop.Save -= OnApplyProperties;
            ((SlaveGraphManagerSettings)PropSettingsForForm).resourceSettings.Dispose();
        }

        public override void AddOnShowPropertiesFromTableToContextMenu(ContextMenuStrip menu, Guid curveGuid)
        {
        }

        /// <summary>
        /// The base range is fixed from 1 to the view's plane count whatever the scale type; with 8
        /// planes it is 1 to 8.
        /// </summary>
        void RetrieveBaseExtremes(out double min, out double max, ScaleType baseScaleType)
        {
            min = 1;
            max = allSlavesManager.View.GetPlaneCountSetting();
        }

        public override void UpdateSourcePaintDataAfterPause()
        {
            // Replays the last request stored while paused, with invalidation and paint-data
            // calculation on.
            if (listWithGuidsToUpdateAfterPause.Count > 0)
            {
                SourcePaintDataUpdated(listWithGuidsToUpdateAfterPause, false, true, true);
            }
        }

        public override void UpdateFactorAxesAfterPause()
        {
        }

        public override void AddCurve(Guid id)
        {

            FFTCurveSettings fset = View.GetCurveSettings(id) as FFTCurveSettings;

            // Ids whose settings are not FFTCurveSettings are ignored.
            if (fset == null)
            {
                return;
            }
            double bestDelta;
            double bestMax;
            allSlavesManager.View.GetInfoForTimeSlave(id, out bestDelta, out bestMax);
            // New curves start as a plain curve without fill.
            SlaveCurveSettings theSettings = GetSlaveCurveSettings(
                CurveStyle.Curve, FillStyle.None, fset, bestDelta, bestMax, false);

            SliceSlaveCurve curve = new SliceSlaveCurve(this, theSettings);
            AcManager.AddCurve(curve);

            // Only for the first curve are markers reset and the scale rebuilt, since before it
            // there was no data to scale to.
            if (AcManager.Curves.Count == 1)
            {
                // when there was no curve earlier, the current scale must be redone
                // this happens here, if the first curve is added
                markerManager.Reset();
                UpdateScaleDependentThings();
            }
            AfterCurveRemovedOrAdded();
        }

        public override void OnDragDropFromLegendHelp(Guid curveId)
        {
            // Unlike AddCurve, style and fill come straight from the shared helper, and no marker
            // reset or scale update happens for a first curve.
            FFTCurveSettings fset = View.GetCurveSettings(curveId) as FFTCurveSettings;

            double bestDelta;
            double bestMax;
            allSlavesManager.View.GetInfoForTimeSlave(fset.CurveId, out bestDelta, out bestMax);
            SlaveCurveSettings theSettings = SlaveCurveSettings.GetSlaveCurveSettings(fset,
                bestDelta, bestMax, false);
            SliceSlaveCurve curve = new SliceSlaveCurve(this, theSettings);
            AcManager.AddCurve(curve);

            AfterCurveRemovedOrAdded();
        }

        public override void OnDragOverFromLegend(DragEventArgs e)
        {
        }

        public override void OnDragLeaveFromLegend()
        {
        }

        public void SelectedRecordChanged()
        {
            // While paused, record changes are dropped, not queued.
            if (!Paused)
            {
                ManagerUpdatedObject updatedObj = new ManagerUpdatedObject(false);
                updatedObj.MarkerManager = true;
                ManagerUpdated(updatedObj, false);
            }
        }

        public override double GetInteractiveMarkerMultiplier()
        {
            // Returns the tick value of the interactive marker at index 0.
            return markerManager.GetInteractiveMarkerTickValue(0);
        }

        public override void CenterInteractiveMarker()
        {
            // The marker moves to the middle of the current tick scale; a scale from 1 to 9 puts
            // it at plane 5.
            double valuePlane = (abManager.TickAxis.CurrentScale.Min +
                                 abManager.TickAxis.CurrentScale.Max) / 2;

            markerManager.MoveInteractiveMarker(0, valuePlane, false);
        }

        public void FrequencyMarkerMoved(bool dynamicConfiguredMarkersOnly = false)
        {
            if (!(this.GeneralSettings is SliceSlaveGeneralSettings sliceGeneralSettings))
                return;

            MarkerSettings colorSettings = View.GetMarkerSettings();
            bool isInteractiveMarker =
                (sliceGeneralSettings.MarkerId == Guid.Empty
                || sliceGeneralSettings.MarkerId == colorSettings.InteractiveMarkerDefinition.Id);
            bool isTrackingMarker = (sliceGeneralSettings.MarkerId == colorSettings.TrackingMarkerDefinition.Id);

            // two cases can occur:
            // 1) dynamicConfiguredMarkersOnly is false: then we need to recalculate the paint data
            // only if the markerID is equal to interactive marker or tracking marker.

            // 2) dynamicConfiguredMarkersOnly is true: then we need to recalculate the paint data
            // only if the markedID is not static
            bool recalculatePaintData = false;
            // Example: with dynamicConfiguredMarkersOnly true and a named marker whose frequency
            // is static, no recalculation happens; with a non-static frequency it does.
            if (dynamicConfiguredMarkersOnly && !isInteractiveMarker && !isTrackingMarker)
            {
                var markerDef = colorSettings.GetMarkerDefinitionWithId(sliceGeneralSettings.MarkerId);
                if (markerDef != null)
                {
                    recalculatePaintData = !markerDef.Freq.IsStatic();
                }
            }
            else if (!dynamicConfiguredMarkersOnly && (isInteractiveMarker || isTrackingMarker))
            {
                recalculatePaintData = true;
            }

            if (recalculatePaintData)
            {
                this.SourcePaintDataUpdated(this.View.GetCurveIds());
            }
        }

        public void CheckSliceMarkers()
        {
            // Repairs the slice settings when the marker or harmonic they reference no longer
            // exists.
            if (!(GeneralSettings is SliceSlaveGeneralSettings settings))
                return;

            MarkerSettings markerSettings = View.GetMarkerSettings();
            Guid currentMarkerId = settings.MarkerId;

            bool defIdNotPresent = false;
            bool harmonicNotApplicable = false;

            // Looks the id up among the current marker definitions; an empty id can match none, so
            // it is then replaced by the interactive marker's id.
            MarkerDefinition mdef = markerSettings.AllCurrentMarkerDefinitions.Find(x => x.Id == currentMarkerId);
            if (mdef == null)
            {
                defIdNotPresent = true;
            }
            else if (settings.MarkerHarmonic > 1 || settings.MarkerHarmonic < -1)
            {
                harmonicNotApplicable = !mdef.GetHarmonics().Contains(settings.MarkerHarmonic);
            }

            if (defIdNotPresent || harmonicNotApplicable)
            {
                // Corrections are applied through the normal properties path, so the paint data is
                // recalculated as for a dialog change.
                SlaveGraphManagerSettings newSettings = CreateSettings() as SlaveGraphManagerSettings;
                if (defIdNotPresent)
                {
                    ((SliceSlaveGeneralSettings)newSettings.generalSettings).MarkerId = markerSettings.InteractiveMarkerDefinition.Id;
                }
                if (harmonicNotApplicable)
                {
                    ((SliceSlaveGeneralSettings)newSettings.generalSettings).MarkerHarmonic = 1;
                }
                SettingsActions actions = new SettingsActions(false, false);
                ApplyPropertiesSettings(newSettings, actions);
                PerformActions(actions);
            }
        }

        public override void ShowSlaveTable(bool show)
        {
        }

        public override void ShowSlaveGraph(bool show)
        {
        }

        public override string GetSlaveDescription()
        {
            return Resources.SliceSlave;
        }

        public string GetMarkerDescription()
        {
            MarkerSettings settings = allSlavesManager.View.GetMarkerSettings();
            string markerDescription;
            SlaveGeneralSettings generalSettingsLocal = GeneralSettings;
            // Returns an empty string if the general settings are not slice settings.
            if (!(generalSettingsLocal is SliceSlaveGeneralSettings sliceGenSettings))
                return string.Empty;

            var mdef = settings.AllMarkerDefinitions.Find(x => x.Id == sliceGenSettings.MarkerId);
            // An id not found among the marker definitions is shown as the interactive marker.
            markerDescription = (mdef == null) ? Resources.InteractiveMarker : mdef.Name;

            if (sliceGenSettings.MarkerHarmonic > 1 || sliceGenSettings.MarkerHarmonic < -1)
            {
                // With an empty marker name only the harmonic part is returned, for example " (x
                // 3)".
                if (string.IsNullOrEmpty(markerDescription))
                { 
                    markerDescription = " (" + GetHarmonicDescription(sliceGenSettings.MarkerHarmonic) + ')';
                }
                else
                {
                    markerDescription = markerDescription + " (" + GetHarmonicDescription(sliceGenSettings.MarkerHarmonic) + ')';
                }
            }

            return markerDescription;
        }


        /// <summary>
        /// Harmonics -1, 0 and 1 mean the fundamental, values above 1 are multiples and values
        /// below -1 are fractions; 4 gives "x 4" and -3 gives "x 1/3".
        /// </summary>
        public static string GetHarmonicDescription(int harmonic)
        {
            if (harmonic >= -1 && harmonic <= 1)
            {
                return Resources.Fundamental;
            }
            else if (harmonic > 1)
            {
                return "x " + harmonic.ToString();
            }
            else
            {
                return "x 1/" + ((-harmonic).ToString());
            }
        }
    }
}
