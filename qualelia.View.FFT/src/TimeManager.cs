/*
 * Drives the time slave graph: it builds a chart with axes, legend, markers and a time-value
 * table, then keeps them in step with the FFT results the main view exposes.
 * SourcePaintDataUpdated is the central path: for each requested curve it fetches the selected
 * record's FFT result and feeds the curve and a table row from the latest time information. It
 * then rescales a dynamic value axis and invalidates. ManagerUpdated first brings the curve set,
 * curve styles and base-axis unit in line with the view, then forces that same update for all
 * curves. While Paused, requested ids are parked and replayed by UpdateSourcePaintDataAfterPause.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DevExpress.XtraGrid.Views.Grid;
using qualelia.Client.View;
using qualelia.Utility;
using qualelia.View.FFT.Dialogs;
using qualelia.View.FFT.Properties;
using qualelia.View.FFT.Tables;
using qualelia.View.Utility;
using qualelia.Icons.Gui;
using cytaRio.Shared.Inspectra;

namespace qualelia.View.FFT
{
    public class TimeManager : SlaveGraphManager, IDisposable
    {
        /// <summary>
        /// Each paused update replaces this list rather than adding to it, so only the ids of the
        /// last call made during the pause are replayed.
        /// </summary>
        private readonly List<Guid> listWithGuidsToUpdateAfterPause = new List<Guid> ();

        /// <summary>
        /// RetrieveBaseExtremes, handed to the AbManager here, reads acManager, which is assigned a
        /// few steps later; the explicit UpdateBaseExtremes call comes only after acManager, the
        /// chart and the legend are in place.
        /// </summary>
        public TimeManager (FFTView view, AllSlavesManager allSlavesManager, bool plrHost)
            : base (view, allSlavesManager, plrHost)
        {
            abManager = new AbManager (this, RetrieveBaseExtremes, true);
            generalSettings = ConstructGeneralSettings ();
            chart = new TimeSlaveChart (this);
            chart.Visible = true;
            GetControls ().Add (chart);
            acManager = new TimeSlaveAcManager (this);
            // The first value axis starts in linear dynamic-automatic scaling, the mode
            // SourcePaintDataUpdated checks before autoscaling.
            AxisValue firstValueAxis = this.acManager.GetFirstValueAxis ();
            AxisValueSettings axisValueSettings = firstValueAxis.CreateSettings ();
            axisValueSettings.scalingMode = ScalingMode.DynAuto;
            axisValueSettings.scaleType = ScaleType.Linear;
            firstValueAxis.ApplySettingsOnConstruction (axisValueSettings);
            olwManager = new OverlayWindowManager (chart);
            olwManager.Visible = true;
            legend = new TimeSlaveLegend (this);
            additionalLegend = new AdditionalLegend (chart, this, legend, true);
            abManager.UpdateBaseExtremes (false);
            this.markerManager = new TimeSlaveMarkerManager (this);
            this.markerManager.UseOverlay = true;
            abManager.scaleType = ScaleType.Linear;

            this.InitTables ();
            // In Cycle mode the manager is fully built but starts with both graph and table
            // hidden.
            if (view.Mode == FFTView.ViewMode.Cycle)
            {
                this.GraphVisible = false;
                this.TableVisible = false;
            }
        }

        /// <summary>
        /// The table manager goes into tableManagers, where the TimeTableManager property looks it
        /// up by type, and its control joins this manager's controls.
        /// </summary>
        private void InitTables ()
        {
            TimeTableManager td = new TimeTableManager (this.GetPrintControl (), this);
            this.tableManagers.Add (td);
            this.controlWithTables = td.TableControl;
            GetControls ().Add (this.controlWithTables);
        }

        public TimeTableManager TimeTableManager
        {
            get
            {
                // Returns the first table manager of this type, or null before InitTables has
                // added one.
                return this.tableManagers.Find (x => x is TimeTableManager) as TimeTableManager;
            }
        }

        public override void Dispose ()
        {
            // Markers are disposed before the base class tears down the rest.
            this.markerManager.Dispose ();
            base.Dispose ();
        }

        protected override SlaveGeneralSettings ConstructGeneralSettings ()
        {
            return new GraphSlaveGeneralSettings (view.Mode, this.GetType());
        }

        protected override void LoadXmlSettingsHelp (XmlNode slaveNode, SlaveManagerSettingsBase settingsBase, Type managerType)
        {
            base.LoadXmlSettingsHelp (slaveNode, settingsBase, managerType);
            
            SlaveGraphManagerSettings gs = settingsBase as SlaveGraphManagerSettings;
            if (gs != null)
            {
                // The table list is reset to exactly one entry, the one ApplySettings later reads
                // at index 0.
                gs.tableSettingsList.Clear ();
                gs.markerSettings = SlaveMarkerSettings.LoadFromXml (slaveNode);
                gs.tableSettingsList.Add (TimeTableManager.LoadFromXml (this.view.Mode, slaveNode));
            }            
        }

        public override void SaveToXmlHelp (XmlWriter xmlOut)
        {
            // Writes markers and then the table after the base settings; LoadXmlSettingsHelp reads
            // both back from the same slave node.
            base.SaveToXmlHelp (xmlOut);
            this.markerManager.SaveToXml (xmlOut);
            this.TimeTableManager.SaveToXml (xmlOut);
        }

        protected override void ApplySettings (SlaveManagerSettingsBase newSettingsBase, SettingsActions actions)
        {
            base.ApplySettings (newSettingsBase, actions);            
            SlaveGraphManagerSettings gs = newSettingsBase as SlaveGraphManagerSettings;
            if (gs != null)
            {
                markerManager.ApplySettings (gs.markerSettings.Clone (), actions);
                // Index 0 relies on the single table entry that LoadXmlSettingsHelp puts in the
                // list.
                this.TimeTableManager.ApplySettings (gs.tableSettingsList[0]);
            }
        }

        /// <summary>
        /// Unlike ApplySettings, this applies only general, base-axis and value-axis settings and
        /// leaves markers and table alone. The casts throw InvalidCastException if acManager or
        /// acSettings are of another type.
        /// </summary>
        public override void ApplyPropertiesSettings (SlaveManagerSettingsBase settingsBase, SettingsActions actions)
        {
            SlaveGraphManagerSettings gs = settingsBase as SlaveGraphManagerSettings;
            if (gs != null)
            {
                ApplyGeneral (gs.generalSettings, actions);
                abManager.ApplyTimeSlavePropertiesSettings (gs.abSettings, actions);
                ((TimeSlaveAcManager)this.acManager).ApplyTimeSlaveSettings ((TimeSlaveAcSettings)gs.acSettings, actions);
            }
        }

        protected override void CreateSettingsHelp (SlaveManagerSettingsBase settingsBase)
        {
            base.CreateSettingsHelp (settingsBase);
            
            SlaveGraphManagerSettings gs = settingsBase as SlaveGraphManagerSettings;
            if (gs != null)
            {
                // Only marker settings are added here; table settings are not filled in by this
                // method.
                gs.markerSettings = this.markerManager.CreateSettings ();
            }
        }

        public override void SourcePaintDataUpdated (List<Guid> ids, bool doNotInvalidate = false, bool calcPaintData = true, bool bResetDynamicScaleSliders = true)
        {
            // Inactive or collapsed managers drop the update entirely, and nothing is stored for
            // later.
            if (!this.Active || this.collapsed)
                return;
            // While paused, the ids are parked and the method returns before touching curves or
            // the table.
            if (this.Paused)
            {
                this.listWithGuidsToUpdateAfterPause.Clear ();
                listWithGuidsToUpdateAfterPause.AddRange (ids);
                return;
            }
            
            int selRecord = allSlavesManager.View.GetSelectedRecord ();
            List<Guid> curveIds = allSlavesManager.View.GetCurveIds ();

            List<TimeValuesForTable> listTempTimevalues = new List<TimeValuesForTable> ();
            
            List<CurveMetadata> curveMetadatas = allSlavesManager.View.GetCurvesMetadata(); 

            List<Guid> noTimeInformationPresent = new List<Guid>();
            
            double tableHeight = this.TimeTableManager.GetRequiredTableHeight();

            // Walks the view's curve order, handling only ids that are in the request and also
            // have a TimeSlaveCurve in this manager.
            for (int i = 0; i < curveIds.Count; ++i)
            {
                Guid id = curveIds[i];
                if (!ids.Contains (id))
                    continue;
                
                TimeSlaveCurve curve = acManager.GetCurveWithId(id) as TimeSlaveCurve;
                
                if (curve == null)
                    continue;
                
                // In contour layout only the synchronization curve keeps its data; every other
                // curve is treated like one with no FFT result.
                bool forced = view.Manager.LayoutManager.LayoutMode == LayoutMode.Contour &&
                              id != view.Manager.AcManager.SynchronizationCurveId;
                ResultInformation fft = allSlavesManager.View.GetFFTInformation(selRecord, id, curve.BandCurveFunction);
                // A curve with a result gets fresh data; a curve without one, or a forced one, is
                // cleared and its table row emptied.
                if (fft != null && !forced)
                {
                    double delta;
                    double max;

                    allSlavesManager.View.GetInfoForTimeSlave(id, out delta, out max);
                    curve.UpdateData(delta, fft);
                    
                    // Only the last TimeInformations entry feeds the table; with three entries,
                    // index 2 is used.
                    if (fft.TimeInformations != null && fft.TimeInformations.Count > 0)
                    {
                        var ti = fft.TimeInformations[fft.TimeInformations.Count - 1];

                        var tempTVft = new TimeValuesForTable();
                        tempTVft.CurveGuid = id;
                        tempTVft.Max = ti.max;
                        tempTVft.Min = ti.min;
                        tempTVft.RMS = ti.rms;
                        tempTVft.Crest = ti.crest;
                        tempTVft.Average = ti.average;
                        tempTVft.MinActive = ti.minActive;
                        tempTVft.MaxActive = ti.maxActive;
                        tempTVft.CrestActive = ti.crestActive;
                        tempTVft.AverageActive = ti.averageActive;
                        tempTVft.RMSActive = ti.rmsActive;
                        //Here we assume that everything fits so we will be using a valid iterator
                        tempTVft.Description = curveMetadatas.Find(metadata => metadata.CurveId.Equals(id)).SignalText;
                        listTempTimevalues.Add(tempTVft);
                    }
                    else
                    {
                        // A curve with a result but no time information keeps its curve data, but
                        // is dropped from the id list passed to the table below.
                        noTimeInformationPresent.Add(id);
                    }
                }
                else
                {
                    curve.ClearPaintData ();
                    
                    this.TimeTableManager.ClearTable(id);          
                }
            }
            
            // Stays null unless dynamic scaling changes the axis, in which case a set is created
            // and handed to DoLayout.
            HashSet<IGraphManager> graphsToInvalidate = null;
            
            //Update table after our time values are set
            List<Guid> allCurveIds = this.acManager.GetAllCurveIds();

            // The table receives the new rows plus every curve id of this manager except those
            // without time information.
            allCurveIds.RemoveAll(element => noTimeInformationPresent.Contains(element));
            
            TimeTableManager.UpdateDataSource(listTempTimevalues, allCurveIds);
            
            AxisValue axis = this.acManager.GetFirstValueAxis ();
            AxisValueSettings settings = axis != null ? axis.CreateSettings () : null;
            bool scalingChanged = false;
            if (axis != null)
            {
                // Autoscaling runs only in the two dynamic modes. The scaling history is reset
                // first unless the caller asks to keep it, and the current tick count is passed
                // in.
                if (settings.scalingMode == ScalingMode.DynAuto || settings.scalingMode == ScalingMode.DynAutoInc)
                {
                    if (bResetDynamicScaleSliders)
                    {
                        axis.ResetAutoScalingHistory();
                    }
                    if (axis.DynAutoScale (DateTime.Now.Ticks))
                    {
                        scalingChanged = true;
                    }
                }
            }

            // Layout is redone only when autoscaling reported a change.
            if (scalingChanged)
            {
                graphsToInvalidate = new HashSet<IGraphManager> ();
                this.layoutManager.DoLayout (graphsToInvalidate);
            }

            this.UpdateScaleDependentThings ();

            if (calcPaintData)
                this.CalcPaintData();

            // Other graphs are invalidated with the set from DoLayout, or with null when no layout
            // ran.
            if (!doNotInvalidate)
            {
                this.Invalidate ();
                this.AllSlavesManager.View.Invalidate (graphsToInvalidate);
            }
        }

        /// <summary>
        /// Requests every curve id of the view, so all curves are refreshed; the defaults
        /// recalculate paint data and reset the dynamic scale history.
        /// </summary>
        public override void ForcePaintDataUpdateInSlave(bool doNotInvalidate = false)
        {
            List<Guid> curveIds = this.allSlavesManager.View.GetCurveIds();
            this.SourcePaintDataUpdated(curveIds, doNotInvalidate);
        }

        /// <summary>
        /// Builds the shared slave curve settings, then forces a plain curve style with no fill, so
        /// curves created through this helper draw as lines.
        /// </summary>
        private static SlaveCurveSettings GetSlaveCurveSettings(FFTCurveSettings curveSettings, double deltaBase, double maxBase, bool portHiddenParameter)
        {
            var tempValue = SlaveCurveSettings.GetSlaveCurveSettings(curveSettings, deltaBase, maxBase, true);
            tempValue.CurveStyle = CurveStyle.Curve;
            tempValue.FillStyle = FillStyle.None;
            return tempValue;
        }

        /// <summary>
        /// Steps run in order: resources, then the curve set and axes, base extremes and general
        /// settings. After that, paint data is reset, the layout redone and a full paint data
        /// update forced.
        /// </summary>
        public override void ManagerUpdated (ManagerUpdatedObject updatedObject, bool doNotInvalidate = false)
        {
            if (updatedObject.ResourceSettings)
            {
                SettingsActions actions = new SettingsActions (false, false);
                this.ApplyResources (this.view.GetResourceSettings ().Clone (), actions);
            }

            if (updatedObject.AcManager)
            {
                // Iterates a copy, since curves are removed from acManager.Curves inside the loop.
                foreach (var curve in new List<SlaveCurve>(acManager.Curves))
                {
                    if (!view.HasCurveWithId(curve.GetCurveId()))
                        acManager.Remove (curve);
                }
                foreach (var curve in acManager.Curves)
                {
                    FFTCurveSettings fftSettings = this.view.GetCurveSettings(curve.GetCurveId()) as FFTCurveSettings;
                    if (fftSettings == null)
                        continue;

                    double deltaBase, maxBase;
                    allSlavesManager.View.GetInfoForTimeSlave(curve.GetCurveId(), out deltaBase, out maxBase);
                    SlaveCurveSettings settings = GetSlaveCurveSettings(fftSettings, deltaBase, maxBase, true);

                    if (settings != null)
                    {
                        // A curve hidden here stays hidden even if the view's settings show it; a
                        // curve shown here follows the view's Hidden flag.
                        if (curve.Hidden && !fftSettings.Hidden)
                        {
                            // only OR for the hidden setting
                            settings.Hidden = true;
                        }

                        curve.ApplySettings(settings, new SettingsActions(false, false));
                    }
                }

                // The base axis value unit and displayed unit follow the view's time unit, and are
                // reapplied only when they differ.
                string extremesUnit = allSlavesManager.View.GetTimeUnitForSlave ();
                AxisBaseSettings settingsBase = abManager.BaseAxis.CreateSettings();

                if (extremesUnit != settingsBase.ValueUnit)
                {
                    settingsBase.ValueUnit = extremesUnit;
                    settingsBase.DisplayedUnit = extremesUnit;
                    abManager.BaseAxis.ApplySettings(settingsBase, this.abManager.ShowUnits);
                }
                
                // With no curves left, the value axis takes the color index of the view's first
                // curve, or 0 when that index is negative.
                if (acManager.Curves.Count == 0)
                {
                    int index = this.view.GetAxisColorIndexOfFirstCurve ();
                    AxisValue axis = acManager.GetFirstValueAxis ();
                    if (axis != null)
                    {
                        if (index >= 0)
                            axis.ColorIndex = index;
                        else
                            axis.ColorIndex = 0;
                    }
                }

                acManager.AddAxisIfThereIsNone ();
                acManager.OrderAllCurvesAndAxes ();
                acManager.UpdateColorOfVerticalAxis ();
            }

            if (updatedObject.AbManager)
                abManager.UpdateBaseExtremes (false);

            UpdateGeneralSettingBasedOnMainWindow ();

            acManager.ResetPaintData ();

            HashSet < IGraphManager > graphsToInvalidate = new HashSet<IGraphManager> ();
            DoLayout (graphsToInvalidate);

            // The forced update may invalidate on its own. The invalidation below still runs with
            // the layout's graph set, which covers the cases where that update returns early
            // because the manager is inactive, collapsed or paused.
            ForcePaintDataUpdateInSlave (doNotInvalidate);
            if (!doNotInvalidate)
            {
                Invalidate ();
                this.allSlavesManager.View.Invalidate (graphsToInvalidate);
            }
        }

        public override void BaseAxesUpdated (bool bMainWindowBaseExtremesChanged)
        {

        }

        public override string GetDisplayName (bool bLocalizedName)
        {
            if (bLocalizedName)
                return Resources.Time;
            return "Time";
        }

        public override string GetName ()
        {
            return "TimeManager";
        }

        /// <summary>
        /// Only Standard mode offers properties; otherwise null is returned and nothing is
        /// subscribed. Each node's control is created by its delegate from PropSettingsForForm, the
        /// settings snapshot taken here. nodeToSelect is set according to which object asked for
        /// the properties.
        /// </summary>
        public override SlaveManagerSettingsBase GetProperties (GenericViewProperties prop, IViewPreferencesNode parent, object propertyCaller, ManagerSettings managerSettings, ref IViewPreferencesNode nodeToSelect)
        {
            if (this.view.Mode != FFTView.ViewMode.Standard)
                return null;
            
            bool local = IsLocalPropertyCaller (propertyCaller);

            this.PropSettingsForForm = CreateSettings ();

            IViewPreferencesNode timeNode = prop.AddNode (Resources.TimeSlave, null, parent, delegate
            {
                return new ControlTimeSlave (ControlDialogInfo.Get (this), (this.PropSettingsForForm.generalSettings as GraphSlaveGeneralSettings));
            }, !local);


            // The manager itself or one of its curves opens on the top time node.
            if (propertyCaller == this || acManager.Curves.Contains(propertyCaller))
            {
                nodeToSelect = timeNode;
            }

            IViewPreferencesNode baseNode = prop.AddNode (Resources.BaseAxes, Icons.Gui.All.Images.AxisX (16), timeNode,
                 delegate
                 {
                     return new ControlAxesBaseSlaveLimited (ControlDialogInfo.Get (this), (this.PropSettingsForForm as SlaveGraphManagerSettings), this);
                 });

            // A base or factor axis owned by this manager opens on the base-axes node.
            if ((propertyCaller is AxisBase && ((AxisBase)propertyCaller).Manager == this) || (propertyCaller is AxisFactor && ((AxisFactor)propertyCaller).Manager == this))
            {
                nodeToSelect = baseNode;
            }

            var valueAxes = this.AcManager.ValueAxes;
            IViewPreferencesNode valueNode = prop.AddNode(Resources.AxisValue, Icons.Gui.All.Images.AxisY(16), timeNode,
                 delegate
                     {
                         return new ControlAxisValueSlave(ControlDialogInfo.Get (this),
                                                          (this.PropSettingsForForm as SlaveGraphManagerSettings),
                                                          managerSettings, true);
                     });

            // The first value axis opens on the value-axis node.
            if (propertyCaller == valueAxes[0])
            {
                nodeToSelect = valueNode;
            }

            IViewPreferencesNode markerNode = prop.AddNode (Resources.TimeParameters,
                 Resources.tp, timeNode, delegate
                 {
                     return new ControlTimeParametersSlave (ControlDialogInfo.Get (this), (this.PropSettingsForForm as SlaveGraphManagerSettings), this);
                 });

            // The table manager opens on the time-parameters node;
            // AddOnShowPropertiesFromTableToContextMenu tags its menu item with this same object.
            if (propertyCaller == this.TimeTableManager)
            {
                nodeToSelect = markerNode;
            }

            // Subscribed once per call; StopGettingProperties removes it under the same mode
            // check, which keeps subscription and removal paired.
            prop.Save += OnApplyProperties;
            return this.PropSettingsForForm;
        }

        public override void StopGettingProperties (GenericViewProperties prop)
        {
            if (this.view.Mode != FFTView.ViewMode.Standard)
                return;
            prop.Save -= OnApplyProperties;
            // The resource settings held by the form settings are disposed once the properties
            // session ends.
            var resources = (this.PropSettingsForForm as SlaveGraphManagerSettings)?.resourceSettings;
            if (resources != null)
                ((IDisposable)resources).Dispose ();
        }

        public override void AddOnShowPropertiesFromTableToContextMenu (ContextMenuStrip menu, Guid curveGuid)
        {
            if (menu == null)
                return;

            var menuItem = new ToolStripMenuItem (Resources.Properties, null, OnShowProperties);
            menuItem.Tag = this.TimeTableManager;
            menuItem.Enabled = !this.View.IsLocked ();
            menu.Items.Add (menuItem);
        }

        /// <summary>
        /// min is always 0, and max is the largest limit the view reports among this manager's
        /// curves, or among all view curves when it has none. Limits 2.5 and 4 give 0 to 4; if
        /// every limit is zero or negative, max stays 0.
        /// </summary>
        private void RetrieveBaseExtremes (out double min, out double max, ScaleType baseScaleType)
        {
            min = 0; max = 0;
            double delta;
            double limit;
            if (acManager.Curves.Count == 0)
            {
                List<Guid> curveIds = this.allSlavesManager.View.GetCurveIds();

                foreach (var curveId in curveIds)
                {
                    this.allSlavesManager.View.GetInfoForTimeSlave(curveId, out delta, out limit);

                    if (limit > max)
                        max = limit;
                }
            }
            else
            {
                foreach (var curve in acManager.Curves)
                {
                    this.allSlavesManager.View.GetInfoForTimeSlave(curve.GetCurveId(), out delta, out limit);

                    if (limit > max)
                        max = limit;
                }
            }
        }

        public override void UpdateSourcePaintDataAfterPause ()
        {
            // Replays the parked ids only if some were stored during the pause.
            if (listWithGuidsToUpdateAfterPause.Count > 0)
                SourcePaintDataUpdated (listWithGuidsToUpdateAfterPause);
        }

        public override void UpdateFactorAxesAfterPause ()
        {

        }

        public override void AddCurve (Guid id)
        {
            // Returns without adding anything when the view has no FFT settings for the id.
            var curveSettings = this.View.GetCurveSettings (id) as FFTCurveSettings;
            if (curveSettings == null)
                return;

            double deltaBase, maxBase;
            allSlavesManager.View.GetInfoForTimeSlave (id, out deltaBase, out maxBase);
            var settings = GetSlaveCurveSettings (curveSettings, deltaBase, maxBase, false);
            
            TimeSlaveCurve curve = new TimeSlaveCurve (this, settings);

            this.AcManager.AddCurve (curve);
            // The first curve added resets the markers and refreshes everything that depends on
            // the scale.
            if (this.AcManager.Curves.Count == 1)
            {
                this.markerManager.Reset ();
                this.UpdateScaleDependentThings ();
            }
            AfterCurveRemovedOrAdded ();
        }

        public override void OnDragDropFromLegendHelp (Guid curveId)
        {
            double deltaBase, maxBase;
            allSlavesManager.View.GetInfoForTimeSlave (curveId, out deltaBase, out maxBase);
            // Unlike AddCurve, this uses the shared helper directly, so the curve keeps the style
            // and fill from its settings instead of the plain-curve override.
            var settings = SlaveCurveSettings.GetSlaveCurveSettings (this.View.GetCurveSettings(curveId) as FFTCurveSettings, deltaBase, maxBase, false);
            TimeSlaveCurve curve = new TimeSlaveCurve (this, settings);
            this.AcManager.AddCurve (curve);
            AfterCurveRemovedOrAdded ();
        }

        public override void OnDragOverFromLegend (DragEventArgs e)
        {

        }

        public override void OnDragLeaveFromLegend ()
        {

        }

        public override double GetInteractiveMarkerMultiplier()
        {
            return this.markerManager.GetInteractiveMarkerTickValue (0);
        }

        public override void CenterInteractiveMarker ()
        {
            // Both markers are moved to the middle of the current tick scale; a scale of 2 to 10
            // puts them at 6.
            double posTarget = (this.abManager.TickAxis.CurrentScale.Min + this.abManager.TickAxis.CurrentScale.Max) / 2;
            this.markerManager.MoveInteractiveMarker (0, posTarget, false);
            this.markerManager.MoveInteractiveMarker (1, posTarget, false);
        }

        /// <summary>
        /// Showing selects this graph; hiding lets the view make sure something is still visualized
        /// and try to select another graph.
        /// </summary>
        public override void ShowSlaveTable (bool show)
        {
            if (show)
            {
                this.allSlavesManager.ShowTimeSlaveTable (false, false, true);
                this.allSlavesManager.View.SetSelectedGraph(this);
            }
            else
            {
                this.allSlavesManager.HideTimeSlaveTable();
                this.allSlavesManager.View.BeSureAtLeastSomethingIsVisualized ();
                this.allSlavesManager.View.TryToSelectOneGraph();
            }
        }

        public override void ShowSlaveGraph (bool show)
        {
            this.ResetValueScaleIfDynamicScale ();
            if (show)
            {
                this.ResetValueScaleIfDynamicScale();
                this.allSlavesManager.ShowTimeSlaveGraph (false, false, true);
                this.allSlavesManager.View.SetSelectedGraph (this);
            }
            else
            {
                this.allSlavesManager.HideTimeSlaveGraph ();
                this.allSlavesManager.View.BeSureAtLeastSomethingIsVisualized ();
                this.allSlavesManager.View.TryToSelectOneGraph ();
            }
        }

        public override string GetSlaveDescription ()
        {
            return Resources.TimeSlave;
        }

        public override string GetAdditionalLegendText(List<PlaceholderInstance> placeholderInstances, string placeholderText)
        {
            // With markers disabled, the additional legend text is empty.
            if (!this.markerManager.Enabled)
                return string.Empty;

            // The text shows the distance between the two markers and its reciprocal; markers at
            // 0.25 and 0.75 with unit sec give 0.5 sec and 2 Hz. Hz is appended only when the unit
            // is exactly sec. Equal markers give a zero distance, whose reciprocal in double
            // arithmetic is positive infinity.
            double val = this.markerManager.GetInteractiveMarkerTickValue(0);
            double val2 = this.markerManager.GetInteractiveMarkerTickValue(1);
            double dif = Math.Abs(val - val2);
            string unit = this.abManager.TickAxisUnit;
            string label1 = SpectrumSlaveChart.FormatDouble(dif, false) + (string.IsNullOrEmpty(unit) ? string.Empty : " " + unit);
            double inverse = 1 / dif;
            string hz = unit == "sec" ? " Hz" : string.Empty;
            string label2 = SpectrumSlaveChart.FormatDouble(inverse, false) + hz;

            return label1 + "\n" + label2;
        }

    }

}
