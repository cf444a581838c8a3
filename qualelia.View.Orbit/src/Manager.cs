/*
 * Coordinates an orbit or circle chart view: it builds the chart, legends, overlay windows and the
 * axis, item, marker and color managers around one OrbitView, and holds the shared general,
 * resource and print settings. Settings changes travel as a ManagerSettings snapshot:
 * CreateSettings gathers the current state, callers edit that copy, and ApplySettings hands each
 * part to its manager while filling a SettingsActions record that PerformActions then turns into
 * layout, recalculation and repaint. A 75 ms timer polls the curves for new data and decides how
 * much layout and invalidation each tick needs. Drag and drop of channel ids and image files,
 * keyboard stepping of markers, printing and scale resets all end in the same sequence of layout,
 * CalcPaintData and Invalidate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.Logging;
using qualelia.Utility;
using qualelia.View.Utility;

namespace qualelia.View.Orbit
{
    using XmlHelper = qualelia.View.Utility.XmlHelper;
    using PdaChannelType = cytaRio.QuadaRo.Data.PdaChannelType;
    /// <summary>
    /// This class managed the Orbit view.
    /// </summary>
    internal class Manager : IDisposable
    {
        /// <summary>
        /// Polling timer that runs tAdvance_Tick on the UI thread every 75 ms. It is started in the
        /// constructor and stopped, unhooked and disposed in Dispose.
        /// </summary>
        private readonly System.Windows.Forms.Timer tAdvance;

        /// <summary>
        /// Current settings owned by this manager. ApplySettings, ApplyResources and ApplyGeneral
        /// replace them with clones, so a snapshot passed in by a caller is not kept by reference.
        /// </summary>
        private GeneralSettings generalSettings;
        private ResourceSettings resSettings;
        private PrintSettings printSettings;
        /// <summary>
        /// While true, tAdvance_Tick does nothing, so new data stays pending in the curves until
        /// UnPause or ProcessAllNewData handles it.
        /// </summary>
        private bool paused;

        /// <summary>
        /// Delay for a deferred drop. The tick handler drops onto no particular axis only if
        /// bDropCurve is still set, and DropCurve stops this timer on entry, so a deferred drop
        /// fires at most once.
        /// </summary>
        public System.Windows.Forms.Timer dropCurveTimer;
        public bool bDropCurve;
        /// <summary>
        /// Repeating step driver for moving the interactive marker with the arrow keys. Its Mode
        /// field records which key and Shift combination currently drives it, using the values 5 to
        /// 8 set in ProcessKeyDown.
        /// </summary>
        private readonly AdvancedRatchetStep keyStep;

        /// <summary>
        /// Screen bounds. printBounds is used in place of these while View.Printing is true; see
        /// the Bounds property.
        /// </summary>
        private Rectangle bounds;
        private Rectangle printBounds;

        // this is a list of objects that can be dragged or dropped.
        // usually this will only contain one string.
        private List<string> dragStrings;

        /// <summary>
        /// Screen resource settings saved while UsePrintResources is on. It is null at all other
        /// times, and that null is what makes switching print resources off a no-op.
        /// </summary>
        private ResourceSettings resBackup;

        // value used for drag and drop of image file
        public string droppedImagePath = string.Empty;

        
        // =========================================================================
        // constructor + destructor

        public Manager(OrbitView view, bool plrHost)
        {
            // Settings are loaded before any child object is built. Resource settings come from
            // the registry for this mode and host, and the view's back colour and update time are
            // seeded from them.
            View = view;
            printSettings = new PrintSettings(view.Mode);
            generalSettings = new GeneralSettings(view.Mode, plrHost);
            resSettings = ResourceSettings.LoadFromRegistry(view.Mode, plrHost);
            view.BackColor = resSettings.backColor;
            view.UpdateTime = generalSettings.UpdateTime;

            // The chart is created hidden and added to the view's controls. The overlay window
            // manager wraps it, and the remaining managers receive this manager as their owner.
            Chart = new Chart(this);

            Chart.Visible = false;
            view.Controls.Add(Chart);
            OlwManager = new OverlayWindowManager(Chart);
            OlwManager.Visible = true;
            Legend = new Legend(this);
            AdditionalLegend = new AdditionalLegend(Chart, this, Legend, plrHost);
            LayoutManager = new LayoutManager(this);
            ResManager = new ResourceManager();
            AcManager = new AcManager(this);
            AbManager = new AbManager(this);
            MarkerManager = new MarkerManager(this);
            ColorManager = new ColorManager(this);

            // Data polling runs at 75 ms from construction on. Each tick first checks for new data
            // before doing any work.
            tAdvance = new System.Windows.Forms.Timer();
            tAdvance.Tick += tAdvance_Tick;
            tAdvance.Interval = 75;
            tAdvance.Start();

            dropCurveTimer = new System.Windows.Forms.Timer();
            dropCurveTimer.Interval = 100; /* it should not be too short because the 
                                                click event can be delayed by chart move etc. */
            dropCurveTimer.Tick += OnDropCurveTimerTick;

            // Arrow key marker stepping is configured with MaxStep 4. The handler and step size
            // are chosen per key in ProcessKeyDown.
            keyStep = new AdvancedRatchetStep { MaxStep = 4 };
        }

        /// <summary>
        /// retrieves the registry section for orbit or plr receiver
        /// </summary>
        /// <param name="originalSection">The original section.</param>
        /// <param name="plrHost">if set to <c>true</c> [plr host].</param>
        /// <returns></returns>
        public static string GetRegistrySection(string originalSection, bool plrHost)
        {
            string newSection;
            // For a PLR host, "_plr" is put in front of the section name; for example "Orbit"
            // becomes "_plrOrbit". Otherwise the name is returned unchanged.
            if (plrHost)
            {
                newSection = "_plr";
                newSection += originalSection;
            }
            else
                newSection = originalSection;
            return newSection;
        }

        /// <summary>
        /// Gets the update time in ticks.
        /// </summary>
        /// <value>
        /// The update time in ticks.
        /// </value>
        public long UpdateTimeTicks
        {
            // Read from the current general settings on each call, so it follows any later
            // ApplyGeneral.
            get { return generalSettings.UpdateTime.Ticks; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [advance with clock].
        /// </summary>
        /// <value>
        /// <c>true</c> if [advance with clock]; otherwise, <c>false</c>.
        /// </value>
        public bool AdvanceWithTimer
        {
            // Fixed to true: the view always advances with the timer.
            get { return true; }
        }

        public bool HasItems()
        {
            // True as soon as AcManager holds any item, whatever its kind.
            return AcManager.Items.Count > 0;
        }
        
        private void OnDropCurveTimerTick(object sender, EventArgs e)
        {
            // The flag is cleared after the attempt, whatever DropCurve did, so a later tick
            // cannot repeat the drop.
            if (bDropCurve)
                DropCurve(null);
            bDropCurve = false;
        }

        // -------------------------------------------------------------------------

        public void Dispose()
        {
            // The whole teardown is bracketed by BeginRemoveReferences and EndRemoveReferences on
            // the provider. The managers and resources are disposed first, then both timers are
            // stopped, unhooked and disposed, and the chart is disposed last unless it is already
            // disposed.
            View.Provider.BeginRemoveReferences();

            AcManager.Dispose();
            Legend.Dispose();
            MarkerManager.Dispose();
            OlwManager.Dispose();
            resSettings.Dispose();
            ResManager.Dispose();

            tAdvance.Stop();
            dropCurveTimer.Tick -= OnDropCurveTimerTick;
            dropCurveTimer.Dispose();
            tAdvance.Tick -= tAdvance_Tick;
            tAdvance.Dispose();

            if (!Chart.IsDisposed)
                Chart.Dispose();
            View.Provider.EndRemoveReferences();
        }

        // =========================================================================
        // save + load

        //  version 0: 
        //      original format when using/supporting the orbit plugin for qualelia.AnalyzerLite
        //  version 1: 
        //      first version using the IniSection methods
        //  version 2: 
        //      second version using some IniSection methods and some for
        //      detecting version 0
        public void SaveToXml(IViewHost3 viewHost, XmlWriter xmlOut)
        {
            // The version element is written first, so a reader can choose the format before it
            // parses the sections that follow in this fixed order.
            XmlHelper.AddElement(xmlOut, "version", 2);

            printSettings.SaveToXml(xmlOut);
            resSettings.SaveToXml(xmlOut);
            generalSettings.SaveToXml(xmlOut);
            LayoutManager.SaveToXml(xmlOut);
            AcManager.SaveToXml(viewHost, xmlOut);
            AbManager.SaveToXml(xmlOut);
            MarkerManager.SaveToXml(xmlOut);
            AdditionalLegend.SaveToXml(xmlOut);
            ColorManager.SaveToXml(xmlOut);

            return;
        }

        public bool LoadingFromXML { get; set; }

        public void LoadFromXml(IViewHost3 viewHost, XmlNode node)
        {
            // A full snapshot is created first, and LoadNewXmlSettings then replaces every one of
            // its parts from the XML. ApplySettings therefore receives a complete set.
            var s = CreateSettings();
            LoadNewXmlSettings(viewHost, node, s, View.Mode, View.PlrHost);
            ApplySettings(s);
        
            if (AcManager.Items.Count > 0)
            {
                // The view is activated and laid out only when the load produced items. The
                // toolbar is refreshed in every case.
                if (ViewMustBeActive())
                    View.Active = true;

                LayoutManager.DoLayout();
            }

            View.UpdateToolbar();
        }

        /// <summary>
        /// Loads the settings for the manager.
        /// </summary>
        /// <param name="viewHost">viewHost (for channelIdparser, ...).</param>
        /// <param name="node">The node to load from.</param>
        /// <param name="s">The settings to use.</param>
        /// <param name="mode">The mode of the settings.</param>
        /// <param name="plrHost">if set to <c>true</c> [PLR host] (other syntax for sections in Registry!).</param>
        private void LoadNewXmlSettings(IViewHost3 viewHost, XmlNode node, ManagerSettings s, OrbitView.ViewMode mode, bool plrHost)
        {
            // Loading has to be in the following order with some necessary
            // dependencies between them:
            // 1. printSettings
            // 2. resourceSettings
            // 3. generalSettings
            // 4. acSettings - needed for baseSettings (for analysis and number of xValues)
            // 5. abSettings
            // 6. markerSettings
            // 7. colorSettings - after acSettings
            // 8. layoutSettings (maybe needed for patch 'General SR value')
            // Other remarks:
            // - abSettings needed for markerSettings

            s.printSettings = PrintSettings.LoadFromXml(node, mode);
            // Unlike the other sections, resource loading also receives the current resource
            // settings.
            s.resourceSettings = ResourceSettings.LoadFromXml(node, mode, resSettings);            
            s.generalSettings = GeneralSettings.LoadFromXml(node, mode, plrHost);
            s.layoutSettings = LayoutSettings.LoadFromXml(node, mode, plrHost);
            s.abSettings = AbManager.LoadFromXml(node);  
            s.acSettings = AcManager.LoadFromXml(viewHost,node);
            s.markerSettings = MarkerManager.LoadFromXml(mode, node);
            s.additionalLegendSettings = qualelia.View.Orbit.AdditionalLegend.LoadFromXml(mode, node, plrHost);
            s.colorSettings = ColorSettings.LoadFromXml(mode, node);

            // The layout section carries compatibility flags. When they are set, every loaded base
            // axis or value axis is marked Flipped here, before ApplySettings sees the lists.
            if (s.layoutSettings.compatFlipBases)
            {
                foreach (AxisBaseSettings bs in s.abSettings.AxisSettingsList)
                    bs.Flipped = true;
            }

            if (s.layoutSettings.compatFlipValues)
            {
                foreach (AxisValueSettings vs in s.acSettings.AxisSettingsList)
                    vs.Flipped = true;
            }
        }

        // -------------------------------------------------------------------------

        public ManagerSettings CreateSettings()
        {
            // The three settings objects held here are cloned. The other parts come from each
            // manager's own CreateSettings, so a caller can edit the result and hand it to
            // ApplySettings.
            var s = new ManagerSettings();

            s.printSettings = printSettings.Clone();
            s.resourceSettings = resSettings.Clone();
            s.generalSettings = generalSettings.Clone();
            s.layoutSettings = LayoutManager.CreateSettings();
            s.acSettings = AcManager.CreateSettings();
            s.abSettings = AbManager.CreateSettings();
            s.markerSettings = MarkerManager.CreateSettings();
            s.additionalLegendSettings = AdditionalLegend.CreateSettings();
            s.colorSettings = ColorManager.CreateSettings();

            return s;
        }

        public void ApplySettings(ManagerSettings newSettings)
        {
            // Each apply step records what it needs (layout, paint data, invalidation, events) in
            // this object instead of acting at once.
            var actions = new SettingsActions(false);

            // All changes happen between BeginRemoveReferences and EndRemoveReferences.
            // PerformActions runs only after EndRemoveReferences, so layout and repaint are done
            // once, on the final state.
            View.Provider.BeginRemoveReferences();
            {
                // Print, resource, general and layout settings are cloned, so the caller's
                // snapshot stays unchanged for those parts. The axis, item, marker, legend and
                // color parts are passed on as they are.
                printSettings = newSettings.printSettings.Clone();

                ApplyResources(newSettings.resourceSettings.Clone(), actions);
                ApplyGeneral(newSettings.generalSettings.Clone(), actions); 
               
                LayoutManager.ApplySettings(newSettings.layoutSettings.Clone(), false, actions);
                
                // Sorts the caller's item list in place by ascending DrawPosition; for example
                // positions 3, 1, 2 become 1, 2, 3 before AcManager applies them.
                newSettings.acSettings.ItemSettingsList.Sort(
                    (s1, s2) => s1.DrawPosition.CompareTo(s2.DrawPosition));
                // Initial ticks are computed from both the base and value settings before the base
                // axes are applied, so AbManager.ApplySettings sees the updated ticks.
                AbManager.UpdateInitialTicks(newSettings.abSettings, newSettings.acSettings, View.Host);               
                AbManager.ApplySettings(newSettings.abSettings, actions); 
                AcManager.ApplySettings(newSettings.acSettings, actions); 
                
                MarkerManager.ApplySettings(newSettings.markerSettings, actions);
                AdditionalLegend.ApplySettings(newSettings.additionalLegendSettings, actions);
                Legend.ApplySettings(actions);
                ColorManager.ApplySettings(newSettings.colorSettings, actions);

                View.UpdateToolbar();// update CutOff values dialog
            }

            // In circle mode the layout is told the largest number of values among the items,
            // after all items have been applied.
            if (View.Mode == OrbitView.ViewMode.Circle)
                LayoutManager.TakeMaxNumberOfValuesIntoAccount_Cycle(AcManager.GetMaxNumberOfValues_Cycle());

            View.Provider.EndRemoveReferences();
            PerformActions(actions);
        }
        private void ApplyResources(ResourceSettings newSettings, SettingsActions actions)
        {
            // The previous settings are kept only for comparison with the new ones.
            ResourceSettings oldSettings = resSettings;
            resSettings = newSettings;

            // A colour change clears the cached drawing resources, requests new paint data and a
            // full repaint, and sets the new back colour on the view.
            if (!oldSettings.ColorsEqual(resSettings))
            {
                ResManager.Clear();
                actions.calcPaintData = true;
                actions.InvalidateAll = true;
                View.BackColor = resSettings.backColor;
            }

            // A different axis font changes axis sizes, so a full layout is requested.
            if (!oldSettings.scaledFontAxis.ActualFont
                .Equals(resSettings.scaledFontAxis.ActualFont))
            {
               actions.FullLayout = true;
            }
        }
        public void ApplyGeneral(GeneralSettings newSettings, SettingsActions actions)
        {
            // Only the fields compared below produce actions. Toolbar visibility and the
            // adapt-planes button are refreshed on every call.
            GeneralSettings oldSettings = generalSettings;
            generalSettings = newSettings;

            View.ShowToolbar = newSettings.showToolbar;

            if (View.UpdateTime != newSettings.UpdateTime)
            {
                View.UpdateTime = newSettings.UpdateTime;
                // The update time is always set on the view, but the change event is queued only
                // for an offline host; PerformActions makes the same check.
                if (View.OfflineHost)
                    actions.fireUpdateTimeChanged = true;
            }

            if (oldSettings.showAllCircles != newSettings.showAllCircles)
                actions.invalidateChart = true;

            View.UpdateAdaptPlanesButton();
        }

        public void UpdateHarmonicRatio(double harmonicRatio)
        {
            // A clone of the unchanged general settings is applied, which refreshes toolbar
            // visibility and the adapt-planes button. Because the clone matches, the comparisons
            // in ApplyGeneral normally flag no further action.
            var newSettings = generalSettings.Clone();
            var actions = new SettingsActions(false);
            ApplyGeneral(newSettings, actions);
            PerformActions(actions);
        }

        public void ShowHarmonicTable(bool bShowHarmonicTable)
        {
             // Same sequence as UpdateHarmonicRatio: the current general settings are re-applied
             // and their actions performed.
             var newSettings = General.Clone();
             var actions = new SettingsActions(false);
            ApplyGeneral(newSettings, actions);
            PerformActions(actions);
        }

        public void PerformActions(SettingsActions actions)
        {
            // An offline host recomputes its results first and then forces a full layout. An
            // online host instead recalculates paint data after the layout below, so the data uses
            // the new scales.
            if (actions.calcPaintData && View.OfflineHost)
            {
                View.UpdateResults(actions);
                actions.FullLayout = true;
            }

            // After the first layout, axes that are not in manual scaling are auto-scaled: the
            // main base axis and every value axis. A second layout then places the new ranges.
            if (actions.layout)
            {
                LayoutManager.DoLayout();
                if (AbManager.MainAxis.ScalingMode != ScalingMode.Manual)
                {
                    AbManager.MainAxis.AutoScale();
                    foreach (AxisValue av in AcManager.ValueAxes)
                        av.AutoScale();
                    LayoutManager.DoLayout();
                }
            }

            // Placed after layout so curve paint data is computed against the final axis geometry.
            if (actions.calcPaintData && !View.OfflineHost)
                CalcPaintData(null);

            if (actions.invalidateAxes)
            {
                foreach (AxisBase ab in AbManager.Axes)
                    ab.Control.Invalidate();
                foreach (AxisValue av in AcManager.ValueAxes)
                    av.Control.Invalidate();
            }

            if (actions.invalidateChart)
                Chart.Invalidate();

            if (actions.invalidateMarkers)
                MarkerManager.InvalidateMarkers();

            // The update-time event is raised only for an offline host, matching the condition in
            // ApplyGeneral.
            if (View.OfflineHost && actions.fireUpdateTimeChanged)
                View.OnUpdateTimeChanged(null, EventArgs.Empty);
        }

        public OrbitView View { get; }
        public Chart Chart { get; }
        public GeneralSettings General { get { return generalSettings; } }
        public ResourceSettings Res { get { return resSettings; } }
        public ResourceManager ResManager { get; }
        public LayoutManager LayoutManager { get; }
        public AcManager AcManager { get; } // is of type AcManager!
        public AbManager AbManager { get; }
        public MarkerManager MarkerManager { get; }
        public AdditionalLegend AdditionalLegend { get; }
        public ColorManager ColorManager { get; }

        // zoom
        public bool IsZoomed()
        {
            return (AcManager.IsZoomed());
        }
        public OverlayWindowManager OlwManager { get; }
        public Legend Legend { get; }

        // =========================================================================
        // bounds

        public Rectangle Bounds
        {
            get
            {
                // While printing, the print rectangle is read and written. A screen assignment
                // also triggers a full layout, new paint data and a repaint, but a print
                // assignment only stores the value.
                if (View.Printing)
                    return printBounds;
                else
                    return bounds;
            }
            set
            {
                if (View.Printing)
                    printBounds = value;
                else
                {
                    bounds = value;
                    LayoutManager.DoLayout();
                    CalcPaintData(null);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// The chart uses the same rectangle as the manager, which is therefore the print rectangle
        /// while printing.
        /// </summary>
        public Rectangle BoundsForChart => Bounds;

        public int HorAxisHeight(Graphics g)
        {
            // Measures "]" in the axis font and returns height plus half the width plus one. For
            // example, a 14 by 8 pixel size gives 14 + 4 + 1 = 19, using integer division.
            Size sz = g.MeasureString("]", Res.scaledFontAxis.ActualFont).ToSize();
            return (sz.Height + sz.Width / 2 + 1);
        }

        public void UpdateAxisPositions()
        {
            // Base axis positions are updated before value axis positions.
            AbManager.UpdatePositions();
            AcManager.UpdatePositions();
        }

        /// <summary>
        /// With horizontal base alignment the base axes sit top and bottom and the value axes left
        /// and right. Vertical alignment swaps them; the four properties below follow this mapping.
        /// </summary>
        public List<Axis> TopAxes
        {
            get
            {
                if (LayoutManager.BaseAlign == Orientation.Horizontal)
                    return AbManager.TopLeftAxes;
                else
                    return AcManager.TopLeftAxes;
            }
        }
        public List<Axis> LeftAxes
        {
            get
            {
                if (LayoutManager.BaseAlign == Orientation.Horizontal)
                    return AcManager.TopLeftAxes;
                else
                    return AbManager.TopLeftAxes;
            }
        }
        public List<Axis> RightAxes
        {
            get
            {
                if (LayoutManager.BaseAlign == Orientation.Horizontal)
                    return AcManager.BottomRightAxes;
                else
                    return AbManager.BottomRightAxes;
            }
        }
        public List<Axis> BottomAxes
        {
            get
            {
                if (LayoutManager.BaseAlign == Orientation.Horizontal)
                    return AbManager.BottomRightAxes;
                else
                    return AcManager.BottomRightAxes;
            }
        }
        public void OnActiveChanged(bool bActive)
        {
            // Each axis control is visible only while the view is active and its own settings have
            // ShowAxis set, so deactivating the view hides every axis.
            foreach (AxisValue av in AcManager.ValueAxes)
            {
                av.Control.Visible = bActive && av.CreateSettings().ShowAxis;
            }
            foreach (AxisBase ab in AbManager.Axes)
            {
                ab.Control.Visible = bActive && ab.CreateSettings().ShowAxis;
            }
        }
        
        private void OnCurveChange(bool layReq)
        {
            // Any curve change while zoomed clears the zoom and forces a layout, because the
            // zoomed scales no longer match the curve set.
            if (IsZoomed())
            {
                layReq = true;
                View.ZoomClear(false);
            }

            // With a layout request, everything is laid out, recalculated and repainted. Otherwise
            // only the chart is repainted. The legend and toolbar are refreshed in both cases.
            if (layReq)
            {
                LayoutManager.DoLayout();
                CalcPaintData(null);
                Invalidate();
            }
            else
            {
                Chart.Invalidate();
            }

            Legend.Update();
            View.UpdateToolbar();
        }
        public void OnCurveAdded(bool layReq)
        {
            View.Active = ViewMustBeActive();
            OnCurveChange(layReq);
        }
        public void OnCurveRemoved(bool layReq)
        {
            // Removal only updates the active state and the legend; no layout or repaint is
            // requested here.
            View.Active = ViewMustBeActive();
            Legend.Update(View.CreateGraphics());
        }

        private bool ViewMustBeActive()
        {
            // The view must be active exactly when it holds at least one item.
            return ViewMustBeActive(AcManager.Items);
        }

        public static bool ViewMustBeActive(List<IItemSettings> items)
        {
            // An empty list means inactive. Any item, of any kind, means active.
            return (items.Count > 0);
        }

        public static bool ViewMustBeActive(List<IItem> items)
        {
            return (items.Count > 0);
        }

        public void CalcPaintData(Axis axis)
        {
            List<ItemCurve> curves = new List<ItemCurve>();

            // A null axis, or an axis that is not a value axis, recalculates every curve. A value
            // axis limits the work to the curves drawn against it. Items other than curves are
            // skipped either way.
            AxisValue ax = axis as AxisValue;
            if (ax == null)
            {
                foreach (IItem item in AcManager.Items)
                {
                    if (item is ItemCurve)
                        curves.Add(item as ItemCurve);
                }
            }
            else
            {
                foreach (IItem item in AcManager.GetItems(ax))
                {
                    if (item is ItemCurve)
                        curves.Add(item as ItemCurve);
                }
            }

            foreach (ItemCurve curve in curves)
                curve.CalcPaintData();
        }

        public void Invalidate()
        {
            // Full repaint of all base and value axis controls, the chart and the markers.
            foreach (AxisBase ab in AbManager.Axes)
                ab.Control.Invalidate();

            foreach (AxisValue av in AcManager.ValueAxes)
                av.Control.Invalidate();

            Chart.Invalidate();
            MarkerManager.InvalidateMarkers();
        }
        public void Invalidate(Orientation align)
        {
            // Repaints only the axis group whose alignment matches align, plus the chart. For
            // example, when align equals BaseAlign only the base axes are redrawn. Markers are not
            // invalidated here.
            if (LayoutManager.BaseAlign == align)
            {
                foreach (AxisBase ab in AbManager.Axes)
                    ab.Control.Invalidate();
            }
            else
            {
                foreach (AxisValue av in AcManager.ValueAxes)
                    av.Control.Invalidate();
            }
            Chart.Invalidate();
        }

        public bool Paused
        {
            get { return paused; }
            // Setting false calls UnPause without the extra layout and recalculation.
            set { if (value) Pause(); else UnPause(false); }
        }

        private static void ProcessNewData(List<ItemCurve> newDataCurves, List<bool> newDataCalc)
        {
            // Pairs curves and flags by index and stops at the shorter list; for example, three
            // curves with two flags leave the third curve untouched. In tAdvance_Tick a flag is
            // false exactly for curves whose paint data is recalculated afterwards by
            // CalcPaintData.
            for (int n = 0; n < newDataCurves.Count && n < newDataCalc.Count; n++)
            {
                newDataCurves[n].AddNewData(newDataCalc[n]);
            }
        }

        public void ProcessAllNewData()
        {
            // Takes every curve with pending data and passes true for each, whether or not the
            // manager is paused.
            var newDataCurves = AcManager.Curves.FindAll(c => c.HasNewData());
            var newDataCalc = new List<bool>();
            foreach (var curve in newDataCurves)
                newDataCalc.Add(true);
            ProcessNewData(newDataCurves, newDataCalc);
        }

        public void Pause()
        {
            // Only the flag and the buttons change. The curves keep receiving data, which stays
            // pending until the pause ends.
            paused = true;

            View.SetPlayPauseButtons(paused);
        }

        public void UnPause(bool doReqCalc)
        {
            // Curves and XY pairs are resumed only if the manager was paused. When doReqCalc is
            // set, the value side is laid out and repainted and paint data is recalculated with a
            // graphics context created for that purpose.
            if (paused)
            {
                using (Graphics g = View.CreateGraphics())
                {
                    foreach (ItemCurve curve in AcManager.Curves)
                        curve.UnPause();

                    foreach (IItem item in AcManager.Items)
                    {
                        ItemXYPair xypair = item as ItemXYPair;
                        if (xypair != null)
                            xypair.UnPause();
                    }

                    if (doReqCalc)
                    {
                        LayoutManager.DoLayout(g, LayoutManager.ValueAlign);
                        Invalidate(LayoutManager.ValueAlign);
                        CalcPaintData(null);
                    }
                }
            }

            paused = false;
            View.SetPlayPauseButtons(paused);

            // Runs whether or not the manager was paused, so every curve item is told to resume
            // after the flag is cleared.
            foreach (var item in AcManager.Items)
                if (item is ItemCurve)
                    (item as ItemCurve).UnPause();
        }


        private void tAdvance_Tick(object sender, EventArgs e)
        {
            // Curves with pending data are selected. Every XY pair item is collected without a
            // new-data check, so the body runs on each tick while any XY pair exists.
            var newDataCurves = AcManager.Curves.FindAll(c => c.HasNewData());
            var newXYPairs = new List<ItemXYPair>();
            AcManager.Items.FindAll(x => x as ItemXYPair != null).ForEach(x => newXYPairs.Add(x as ItemXYPair));

            if (newDataCurves.Count > 0 || newXYPairs.Count > 0)
            {
                if (!paused)
                {
                    List<bool> newDataCalc = new List<bool>();
                    List<AxisValue> axes = new List<AxisValue>();

                    bool bBase = false;
                    bool bValues = false;

                    using (Graphics g = View.CreateGraphics())
                    {
                        // Base ticks follow the newest clearance diameter of the first curve with
                        // new data. A tick change marks the base side for layout.
                        ItemCurve curve = newDataCurves.Find(x => x != null);
                        if (curve != null && AbManager.UpdateTicksForOrbit(curve.GetNewestClearanceDiameter()))
                            bBase = true;

                        foreach (AxisValue av in AcManager.ValueAxes)
                        {
                            // Only value axes that carry a curve with new data or any XY pair are
                            // checked. DynAutoScale is combined with its out flag by a
                            // non-short-circuit OR, so either a scale change or an immediate
                            // repaint request sends the axis through layout.
                            if (AcManager.GetItems(av).Find(x => newDataCurves.Contains(x) || newXYPairs.Contains(x)) != null)
                            {
                                if (av.DynAutoScale(out bool bImmediateRepaint) | bImmediateRepaint)
                                {
                                    // bValues stays set once any axis layout changed or asked for
                                    // a repaint. Relaying out the main base axis always marks the
                                    // base side.
                                    bValues = av.Layout.DoLayout(g) || bValues || bImmediateRepaint;
                                    if (AbManager.MainAxis != null)
                                    {
                                        AbManager.MainAxis.Layout.DoLayout(g);
                                        bBase = true;
                                    }
                                    av.Control.Invalidate();
                                    axes.Add(av);
                                }
                            }
                        }

                        // Layout scope follows what changed: both sides give a full layout, only
                        // values lay out the value alignment, and only base lays out the base
                        // alignment.
                        if (bValues && bBase)
                        {
                            LayoutManager.DoLayout(g);
                        }
                        else if (bValues)
                        {
                            LayoutManager.DoLayout(g, LayoutManager.ValueAlign);
                        }
                        else if (bBase)
                        {
                            LayoutManager.DoLayout(g, LayoutManager.BaseAlign);
                        }
                    }

                    // When any layout ran, every curve takes its new data with false and all paint
                    // data is recalculated afterwards.
                    if (bValues || bBase)
                    {
                        foreach (var curve in newDataCurves)
                            newDataCalc.Add(false);
                        ProcessNewData(newDataCurves, newDataCalc);
                        CalcPaintData(null);
                    }
                    else if (axes.Count > 0)
                    {
                        // Reached only when AbManager.MainAxis is null, because otherwise
                        // recording an axis also sets bBase. For example, curve A on a rescaled
                        // axis and curve B on an untouched one get false and true, and only A's
                        // axis is recalculated.
                        foreach (var curve in newDataCurves)
                            newDataCalc.Add(!axes.Contains(AcManager.GetValueAxis(curve)));
                        ProcessNewData(newDataCurves, newDataCalc);
                        foreach (var av in axes)
                            CalcPaintData(av);
                    }
                    else
                    {
                        // No scale change: each curve processes its new data itself with true, and
                        // only the chart is repainted below.
                        foreach (var curve in newDataCurves)
                            newDataCalc.Add(true);
                        ProcessNewData(newDataCurves, newDataCalc);
                    }

                    // Invalidation mirrors the layout scope chosen above. When no axis changed,
                    // only the chart is repainted.
                    if (bValues && bBase)
                    {
                        Invalidate();
                    }
                    else if (bValues)
                    {
                        Invalidate(LayoutManager.ValueAlign);
                    }
                    else if (bBase)
                    {
                        Invalidate(LayoutManager.BaseAlign);
                    }
                    else
                    {
                        Chart.Invalidate();
                    }
                }
            }
        }


        public bool DragAllowed
        {
            get
            {
                // Channel dragging needs at least one accepted id and an unlocked view.
                return dragStrings.Count > 0 && !View.Locked;
            }
        }

        public bool DragImageAllowed
        {
            // Image drops depend only on the lock state.
            get { return !View.Locked; }
        }

        public string[] DragStrings
        {
            get { return dragStrings.ToArray(); }
            // The setter copies the array into a new list, so later changes to the caller's array
            // do not affect the drag state.
            set { dragStrings = new List<string>(value); }
        }

        private void SetDragStrings(IDataObject dataObject)
        {
            // Only analog, digital and inSpectra channels are accepted. Ids from both drag object types are
            // merged; the clipboard is read only when neither has ids.
            dragStrings.Clear();

            ChannelType chanType;

            IChannelIdParser parser = View.ChannelParser;

            ChannelDragObject curveChannel = (ChannelDragObject)dataObject.GetData(typeof(ChannelDragObject));
            InspectraChannelDragObject listChan = (InspectraChannelDragObject)dataObject.GetData(typeof(InspectraChannelDragObject));

            List<string> ids = new List<string>();
            if (curveChannel != null && curveChannel.Ids != null)
            {
                ids.AddRange(curveChannel.Ids);
            }
            if (listChan != null && listChan.Ids != null)
            {
                ids.AddRange(listChan.Ids);
            }

            if (ids.Count > 0)
            {
                foreach (var id in ids)
                {
                    // The type comes from the view's channel parser. Ids of other types are
                    // dropped without notice, and duplicates are kept, so a drag made only of
                    // other types leaves dragStrings empty and DragAllowed false.
                    chanType = parser.GetChannelType(id);
                    if (chanType == ChannelType.Analog || chanType == ChannelType.Digital || chanType == ChannelType.Inspectra)
                    {
                        dragStrings.Add(id);
                    }
                }
            }
            else
            {
                string id = View.GetChannelIdFromClipboard(dataObject);
                if (id != null)
                {
                    chanType = parser.GetChannelType(id);
                    if (chanType == ChannelType.Analog || chanType == ChannelType.Digital || chanType == ChannelType.Inspectra)
                    {
                        dragStrings.Add(id);
                    }
                }
            }
        }

        public void SetDragStrings(DragEventArgs drgevent)
        {
            // Both outputs of the previous drag, the image path and the id list, are reset before
            // the new data is examined.
            droppedImagePath = string.Empty;

            if (dragStrings == null)
                dragStrings = new List<string>();
            else
                dragStrings.Clear();

            bool dragImage = false;
            bool dropImage = false;

            SetDragStrings(drgevent.Data);
            // dragImage is set when accepted channel ids were found.
            if (dragStrings.Count > 0) dragImage = true;

            if (drgevent.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Only the first dropped file is checked, and its extension is matched without
                // case. For example "Photo.JPG" is accepted as "jpg", while "scan.tiff" is
                // rejected because only "tif" is listed.
                FileInfo fi = new FileInfo(((string[])drgevent.Data.GetData(DataFormats.FileDrop))[0]);
                if (new[] { "jpg", "png", "bmp", "tif", "jpeg" }.Contains(fi.Extension.TrimStart('.').ToLowerInvariant()))
                    droppedImagePath = fi.FullName;
            }

            if (!string.IsNullOrEmpty(droppedImagePath)) dropImage = true;


            // The drop is offered with the source's allowed effect if either channel ids may be
            // dragged or an image may be dropped. Otherwise the effect is None.
            if ((DragAllowed && dragImage) || (DragImageAllowed && dropImage))
            {
                drgevent.Effect = drgevent.AllowedEffect;
            }
            else
            {
                drgevent.Effect = DragDropEffects.None;
            }
        }

        public void DropCurve(Axis axis)
        {
            try
            {
                // Stops the deferred-drop timer so a pending tick cannot drop the same ids again.
                dropCurveTimer.Stop();
                if (dragStrings.Count == 0) return;

                List<string> dragStringsCurve = dragStrings.ToList();
                List<string> textChannelsID = new List<string>();
                List<string> curveChannelsID = new List<string>();
                // Walks backward so RemoveAt leaves the lower indices valid. Types are read from
                // the unmodified copy, and ids of any other type remain in dragStrings. Because of
                // the backward walk both lists hold ids in reverse drag order; for example [A1,
                // D1, A2] gives curve ids [A2, A1] and text ids [D1].
                for (int i = dragStringsCurve.Count - 1; i >= 0; i--)
                {
                    ChannelType chanType = PdaChannelType.GetType(dragStringsCurve[i]);
                    if (chanType == ChannelType.Digital)
                    {
                        textChannelsID.Add(dragStrings[i]);
                        dragStrings.RemoveAt(i);
                    }
                    else if (chanType == ChannelType.Analog || chanType == ChannelType.Inspectra)
                    {
                        curveChannelsID.Add(dragStrings[i]);
                        dragStrings.RemoveAt(i);
                    }
                }

                // Only the first analog or inSpectra channel becomes a curve; text items are created only when
                // no curve was dropped.
                if (curveChannelsID.Count > 0 && DropCurve(axis, curveChannelsID[0]))
                    return;

                if (textChannelsID.Count > 0)
                    DropText(textChannelsID);
            }
            finally
            {
                // The toolbar is refreshed on every exit path, including the early return for an
                // empty list.
                View.UpdateToolbar();
            }
        }

        public bool DropCurve(Axis axis, string inspectraString)
        {
            // Returns false without changing anything when no parser exists or the id is empty.
            if (View.ChannelParser == null) return false;
            if (string.IsNullOrEmpty(inspectraString)) return false;

            // get copy of settings
            ManagerSettings newSettings = CreateSettings();

            ClientInfo info;
            // The client info type follows the view mode. AcManager fills it from the id, and an
            // invalid result ends the drop with false.
            if (View.Mode == OrbitView.ViewMode.Orbit)
                info = new OrbitClientInfo();
            else
                info = new CircleClientInfo();

            AcManager.UpdateClientInfo(inspectraString, info);
            if (!info.IsValid)
                return false;

            bool bValueNew;
            int valueAxisIndex;
            // A new main axis is added to its list by the lookup itself.
            AxisValueSettings settingsValue = GetValueAxisSettingsOnDrop(newSettings, out bValueNew, out valueAxisIndex);

            bool bBaseNew;
            int baseAxisIndex;
            // Makes sure the snapshot has a main base axis in the same way.
            AxisBaseSettings settingsBase = GetBaseAxisSettingsOnDrop(newSettings, out bBaseNew, out baseAxisIndex);

            //find curve
            CurveSettings cs;
            // Only the item at index 0 is considered. If it is a curve, its channel and name are
            // replaced, so dropping onto a view that already shows a curve there changes that
            // curve instead of adding a second one; otherwise a new curve is appended.
            if (newSettings.acSettings.ItemSettingsList.Count > 0 && newSettings.acSettings.ItemSettingsList[0] is CurveSettings)
                cs = newSettings.acSettings.ItemSettingsList[0] as CurveSettings;
            else
            {
                cs = new CurveSettings(AcManager.CreateSettings(), this.View.Mode);
                newSettings.acSettings.ItemSettingsList.Add(cs);
            }
            cs.SpecificSettings.Id = inspectraString;
            cs.Name = info.ModuleName;

            // The edited snapshot goes through the normal apply path, so axes, legend, layout and
            // repaint follow from PerformActions.
            ApplySettings(newSettings);
            return true;
        }

        private AxisBaseSettings GetBaseAxisSettingsOnDrop(ManagerSettings managerSettings, out bool bNew, out int baseAxisIndex)
        {
            // The loop bound is the base axis count.
            for (int index = 0; index < managerSettings.abSettings.AxisSettingsList.Count; index++)
            {
                // The first axis flagged MainAxis is returned together with its index; later main
                // axes are ignored.
                var axis = managerSettings.abSettings.AxisSettingsList[index];
                if (axis.MainAxis)
                { 
                    bNew = false;
                    baseAxisIndex = index;
                    return axis;
                }
            }

            // A new base axis is added to the list here; the index returned is the value
            // axis count minus one.
            var settings = new AxisBaseSettings(0, View.Mode, true);
            managerSettings.abSettings.AxisSettingsList.Add(settings);
            baseAxisIndex = managerSettings.acSettings.AxisSettingsList.Count - 1;
            bNew = true;

            return settings;
        }

        private AxisValueSettings GetValueAxisSettingsOnDrop(ManagerSettings managerSettings, out bool bNew, out int valueAxisIndex)
        {
            for (int index = 0; index < managerSettings.acSettings.AxisSettingsList.Count; index++)
            {
                // Same rule as the base lookup: the first value axis flagged MainAxis is returned.
                var axis = managerSettings.acSettings.AxisSettingsList[index];
                if (axis.MainAxis)
                {
                    bNew = false;
                    valueAxisIndex = index;
                    return axis;
                }
            }

            // The new main value axis is titled from the resource text for the current mode, and
            // its index is its position at the end of the list.
            var settings = new AxisValueSettings(View.Mode == OrbitView.ViewMode.Orbit ? Properties.Resources.OrbitAxis : Properties.Resources.CircleAxis, true, View.Mode);
            managerSettings.acSettings.AxisSettingsList.Add(settings);
            valueAxisIndex = managerSettings.acSettings.AxisSettingsList.Count - 1;
            bNew = true;

            return settings;
        }

        public static bool BaseAxisIsUsed(int baseAxisIndex, List<IItemSettings> items)
        {
            // Linear scan comparing each item's XAxis index. An empty list returns false.
            foreach (IItemSettings item in items)
            {
                if (item.XAxis == baseAxisIndex)
                    return true;
            }
            return false;
        }

        public static bool ValueAxisIsUsed(int valueAxisIndex, List<IItemSettings> items)
        {
            // Same scan on YAxis for value axes. An empty list returns false.
            foreach (IItemSettings item in items)
            {
                if (item.YAxis == valueAxisIndex)
                    return true;
            }
            return false;
        }

        public int GetChannelDimension(string id)
        {
            var parser = View.ChannelParser;
            // A view without a parser reports dimension 0 for every id.
            if (parser == null)
                return 0;
            return parser.GetChannelDimension(id);
        }

        public void DropImage(string path)
        {
            // An empty path is ignored and no settings are applied.
            if (string.IsNullOrEmpty(path)) return;

            ManagerSettings newSettings = CreateSettings();

            ItemImageSettings settings = new ItemImageSettings(0);
            // The image gets the next free draw position within the snapshot's items and uses the
            // Enlarge size mode.
            settings.DrawPosition = AcManager.GetNextDrawPosition(settings, newSettings.acSettings.ItemSettingsList);
            settings.PathItemImage = path;
            settings.SizeMode = SizeMode.Enlarge;
            
            newSettings.acSettings.ItemSettingsList.Add(settings);

            ApplySettings(newSettings);

            // The stored path is cleared after the apply, so a later drag starts with no image
            // pending.
            droppedImagePath = string.Empty;
        }

        public void DropText(List<string> textChannels)
        {
            int textCharNr = 0;
            var newSettings = CreateSettings();

            foreach(string textChannel in textChannels)
            {
                // Numbers are counted from the text items AcManager currently holds, not from the
                // growing snapshot, and textCharNr supplies the offset. For example, two existing
                // text items and three dropped channels give 3, 4 and 5.
                int nr = AcManager.CreateSettings().ItemSettingsList.FindAll(p => p as ItemTextSettings != null).Count + 1 + textCharNr;
                ItemTextSettings settings = new ItemTextSettings(nr);
                settings.DynamicValue = textChannel;
                // Each text item is dynamic and shows the value of its channel id.
                settings.IsDynamic = true;
                newSettings.acSettings.ItemSettingsList.Add(settings);
                textCharNr++;
            }

            ApplySettings(newSettings);
        }

        public IMouseWheelHandler MouseWheelHandler { get; set; }

        public void ProcessMouseWheel(int delta)
        {
            // With no handler set, wheel input is ignored.
            MouseWheelHandler?.HandleMouseWheel(delta);
        }

        public void ProcessKeyUpFKeys(KeyEventArgs e)
        {
            // F3 undoes a zoom, F4 clears the zoom and F5 auto-scales all axes, through the same
            // view handlers as the toolbar buttons. Other keys are ignored.
            switch (e.KeyCode)
            {
                case Keys.F3:
                    {
                        View.BtnZoomUndoClick(this, EventArgs.Empty);
                        break;
                    }
                case Keys.F4:
                    {
                        View.BtnZoomClearClick(this, EventArgs.Empty);
                        break;
                    }
                case Keys.F5:
                    {
                        View.BtnAutoScaleAllClick(this, EventArgs.Empty);
                        break;
                    }
            }
        }
        public bool ProcessKeyUp(Keys keys)
        {
            switch (keys)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.L:
                case Keys.R:
                    {
                        // Releasing an arrow key, L or R resets the stepper, which ends repeated
                        // marker movement. The key is reported as handled.
                        keyStep.Reset();
                        return true;
                    }
                default:
                    return false;
            }
        }

        public bool ProcessKeyDown(Keys keys)
        {
            // Shift is read from the live modifier state, not from the key argument.
            bool doCheckAll = (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
            const int normalStep = 3; // pixel(s)
            switch (keys)
            {
                case Keys.Right:
                case Keys.R:
                    {
                        // Right and R are reported as handled even when markers are hidden; they
                        // then have no effect.
                        if (MarkerManager.Settings.MarkerVisible)
                        {
                            if (!doCheckAll)
                            {
                                // without <SHIFT>
                                if (!keyStep.timer.Enabled || (keyStep.Mode != 5 && keyStep.timer.Enabled))
                                {
                                    keyStep.Mode = 5;
                                    keyStep.ResetAndAddHandler(KeyRightWithoutShift, 0);
                                }
                            }
                            else
                            {
                                // with <SHIFT>
                                if (keyStep.Mode == 5 && keyStep.timer.Enabled)
                                {
                                    keyStep.Mode = 6;
                                    keyStep.ChangeStaticStepSize(normalStep, 1);
                                }
                                else if (!keyStep.timer.Enabled || (keyStep.Mode != 6 && keyStep.timer.Enabled))
                                {
                                    keyStep.Mode = 6;
                                    keyStep.ResetAndAddHandler(KeyRightWithShift, normalStep);
                                }
                            }
                        }

                        return true;
                    }
                case Keys.Left:
                case Keys.L:
                    {
                        // Left and L follow the same scheme with mode 7 for plain and mode 8 with
                        // Shift.
                        if (MarkerManager.Settings.MarkerVisible)
                        {
                            if (!doCheckAll)
                            {
                                // without <SHIFT>
                                if (!keyStep.timer.Enabled || (keyStep.Mode != 7 && keyStep.timer.Enabled))
                                {
                                    keyStep.Mode = 7;
                                    keyStep.ResetAndAddHandler(KeyLeftWithoutShift, 0);
                                }
                            }
                            else
                            {
                                // with <SHIFT>
                                if (keyStep.Mode == 7 && keyStep.timer.Enabled)
                                {
                                    keyStep.Mode = 8;
                                    keyStep.ChangeStaticStepSize(normalStep, 1);
                                }
                                else if (!keyStep.timer.Enabled || (keyStep.Mode != 8 && keyStep.timer.Enabled))
                                {
                                    keyStep.Mode = 8;
                                    keyStep.ResetAndAddHandler(KeyLeftWithShift, normalStep);
                                }
                            }
                        }

                        return true;
                    }
                default:
                    return false;
            }
        }

        public void KeyLeftWithoutShift(int stepsize)
        {
            // Holding Control passes 1 as the last argument to the marker move, and 0 otherwise.
            // false selects the left direction.
            bool doOtherSide = (Control.ModifierKeys & Keys.Control) == Keys.Control;
            MarkerManager.MoveInteractiveMarkerUpOrDown(false, stepsize, doOtherSide ? 1 : 0);
        }

        public void KeyLeftWithShift(int stepsize)
        {
            // The Shift variant always passes 0, whether or not Control is held.
            MarkerManager.MoveInteractiveMarkerUpOrDown(false, stepsize, 0);
        }

        public void KeyRightWithoutShift(int stepsize)
        {
            bool doOtherSide = (Control.ModifierKeys & Keys.Control) == Keys.Control;
            // Right counterpart of KeyLeftWithoutShift, passing true as the direction.
            MarkerManager.MoveInteractiveMarkerUpOrDown(true, stepsize, doOtherSide ? 1 : 0);
        }

        public void KeyRightWithShift(int stepsize)
        {
            MarkerManager.MoveInteractiveMarkerUpOrDown(true, stepsize, 0);
        }

        public void StopKeyStepTimers()
        {
            // Same reset as releasing an arrow key.
            keyStep.Reset();
        }

        // =========================================================================
        // printing
        public bool UsePrintResources
        {
            set
            {
                // Enabling clears the cached drawing resources, saves a clone of the screen
                // settings and applies the print settings to the current object in place. The
                // transparency setting follows the result.
                if (value)
                {
                    ResManager.Clear();

                    resBackup = resSettings.Clone();
                    resSettings.ApplyPrintSettings(printSettings);

                    ResManager.AllowTransParant = resSettings.allowTransparant;
                }
                else
                {
                    // Disabling restores only when a backup exists: the print-modified settings
                    // are disposed, the backup becomes current and the backup is cleared.
                    if (resBackup != null)
                    {
                        ResManager.Clear();

                        resSettings.Dispose();
                        resSettings = resBackup;

                        ResManager.AllowTransParant = resSettings.allowTransparant;

                        resBackup = null;
                    }
                }
            }
        }

        public void Print(Graphics gfx, Rectangle rect)
        {
            // do a layout
            if (!IsZoomed())
                LayoutManager.AdaptOrbitBaseScaleToValueScale(); // restores orbit base scale to initial ranges
            LayoutManager.DoLayout(gfx);

            // Nothing is painted when the layout leaves the chart without area.
            if ((Chart.Width > 0) && (Chart.Height > 0))
            {
                // print all axes
                foreach (Axis av in TopAxes)
                    av.Layout.Paint(gfx, av.Control.ClientRectangle);
                foreach (Axis av in LeftAxes)
                    av.Layout.Paint(gfx, av.Control.ClientRectangle);
                foreach (Axis av in RightAxes)
                    av.Layout.Paint(gfx, av.Control.ClientRectangle);
                foreach (Axis av in BottomAxes)
                    av.Layout.Paint(gfx, av.Control.ClientRectangle);

                // update and print the legend
                Legend.Update(gfx);

                // Paint data is recalculated after the print layout, so curves match the print
                // geometry.
                CalcPaintData(null);

                // The chart is painted clipped to its rectangle and translated to its origin. The
                // legend is painted inside the same saved state, and the state is restored
                // afterwards.
                GraphicsState gs = gfx.Save();
                gfx.SetClip(Chart.ClientRectangle);
                gfx.TranslateTransform(Chart.ClientRectangle.X, Chart.ClientRectangle.Y);
                Chart.DoPaint(gfx);
                if (Legend.Visible)
                    Legend.DoPaint(gfx, Legend.Bounds);
                gfx.Restore(gs);
            }
        }
        // =========================================================================
        // automatic/manual scale

        public void ResetScale()
        {
            // Each axis returns to its own scaling mode: manual axes re-apply their manual range
            // and all others auto-scale. Only axes whose scale changed are laid out again,
            // followed by a full layout, new paint data and a repaint.
            using (Graphics g = View.CreateGraphics())
            {
                foreach (AxisBase ab in AbManager.Axes)
                {
                    switch (ab.ScalingMode)
                    {
                        case ScalingMode.Manual:
                            if (ab.ManualScale())
                                ab.Layout.DoLayout(g);
                            break;
                        default:
                            if (ab.AutoScale())
                                ab.Layout.DoLayout(g);
                            break;
                    }
                }

                foreach (AxisValue va in AcManager.ValueAxes)
                {
                    switch (va.ScalingMode)
                    {
                        case ScalingMode.Manual:
                            if (va.ManualScale()) { va.Layout.DoLayout(g); }
                            break;
                        default:
                            if (va.AutoScale()) { va.Layout.DoLayout(g); }
                            break;
                    }
                }

                LayoutManager.DoLayout(g);
                CalcPaintData(null);
                Invalidate();
            }
            return;
        }
        public void ManualScale()
        {
            using (Graphics g = View.CreateGraphics())
            {
                // Each group is rescaled only if at least one of its axes can scale manually; then
                // every axis of that group is asked. A full layout and repaint follow even when
                // neither group qualified.
                if (CanManualScale(CanBaseManualScale: true, CanValueManualScale: false))
                {
                    foreach (AxisBase ab in AbManager.Axes)
                    {
                        if (ab.ManualScale())
                            ab.Layout.DoLayout(g);
                    }
                }
                if (CanManualScale(CanBaseManualScale: false, CanValueManualScale: true))
                {
                    foreach (AxisValue va in AcManager.ValueAxes)
                    {
                        if (va.ManualScale())
                            va.Layout.DoLayout(g);
                    }

                }
                LayoutManager.DoLayout(g);
                CalcPaintData(null);
                Invalidate();
            }
            return;
        }

        private bool CanManualScale(bool CanBaseManualScale, bool CanValueManualScale)
        {
            // Returns true at the first axis of a requested kind that can scale manually. With
            // both flags false it returns false.
            if (CanValueManualScale)
            {
                foreach (AxisValue va in AcManager.ValueAxes)
                {
                    if (va.CanManualScale())
                        return true;
                }
            }
            if (CanBaseManualScale)
            {

                foreach (AxisBase ab in AbManager.Axes)
                {
                    if (ab.CanManualScale())
                        return true;
                }
            }
            return false;
        }


        // =========================================================================
        public double GetMainAxisScaleRatio()
        {
            AxisBase abMain = AbManager.MainAxis;
            AxisValue avMain = AcManager.MainAxis;
            if (abMain == null || avMain == null)
                return 1.0;

            // Ratio of the main base axis pixel range to the main value axis range; for example
            // 400 and 200 give 2.0.
            int rangeB = abMain.Control.PixelRange;
            int rangeV = avMain.Control.PixelRange;

            // if the chart bounds are not yet determined..:
            if (rangeB == 0 || rangeV == 0) return 1.0;

            return (double)rangeB / (double)rangeV;
        }

        // =========================================================================
        // plane split

        public void ChangePlaneCountTo(int newPlaneCount, SettingsActions a)
        {
            // The count is raised to at least 2, so 1 becomes 2, and nothing is applied when it
            // already matches. Actions go into the caller's object, and performing them is left to
            // the caller.
            LayoutSettings ls = LayoutManager.CreateSettings();
            newPlaneCount = Math.Max(2, newPlaneCount);
            if (ls.planeCount == newPlaneCount)
                return;

            ls.planeCount = newPlaneCount;
            LayoutManager.ApplySettings(ls, false, a);
        }

        /// <summary>
        /// Created once from the logo resource and shared as a static default image.
        /// </summary>
        public static Bitmap DefaultImage = new Bitmap(qualelia.View.Utility.Properties.Resources.qualelia_logo_128);
    }
}
