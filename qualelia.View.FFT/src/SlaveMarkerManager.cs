/*
 * Turns marker settings into drawn frequency markers on a slave chart and lets the user move the
 * interactive ones. ApplySettings builds main markers plus harmonic and sideband sub-markers, then
 * calls Update. Update runs a fixed pipeline in which each step reads what the one before it
 * wrote: tick values, then pixels, then curve values, then label text and rectangles, then layout
 * flips, the value popup, and overlap resolution. The marker lists, the visible subsets and the
 * three parallel value lists are shared by painting, hit testing and the popup. Subclasses hook in
 * through the virtual methods for boundaries, popup text, extra label obstacles and the moved
 * notification.
 */
using qualelia.Utility;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Abstract base that owns the marker state of one slave graph. It answers
    /// GetCollapsableMarkers for the stack layer it registers, and subclasses must supply
    /// OnInteractiveMarkerMoved.
    /// </summary>
    public abstract class SlaveMarkerManager : IGetCollapsableMarkers
    {
        #region fields and constructor

        /// <summary>
        /// Owning graph manager, which supplies axes, curves, layout, chart, resources and the main
        /// view.
        /// </summary>
        protected SlaveGraphManager manager;
        /// <summary>
        /// Live settings whose lists (Ids, freq, Colors, Collapsed, Names, sideband and harmonic
        /// lists) are index-aligned per marker. ApplySettings replaces the whole object, and the
        /// move methods write tick values into it through ChangeTickValue.
        /// </summary>
        protected SlaveMarkerSettings settings;
        /// <summary>
        /// When true, marker changes are shown by invalidating olwMarkers; when false, the methods
        /// here invalidate the whole chart instead.
        /// </summary>
        private bool useOverlay;
        /// <summary>
        /// Overlay for the nearest-value popup. Its bounds are set in UpdateValueLabels and its
        /// visibility is toggled by InvalidatePopup.
        /// </summary>
        protected OverlayWindow olwPopup;
        protected OverlayWindow olwMarkers;
        /// <summary>
        /// One main marker per settings entry whose Id has an enabled definition in the view's
        /// marker settings, in settings order.
        /// </summary>
        protected List<SlaveMarker> currentMarkers;
        /// <summary>
        /// Harmonic sub-markers below and above their parents. Each parent's entries sit next to
        /// each other because CreateSubMarkers appends them in one run, and UpdateFrequencies
        /// relies on that to reset its per-parent counter.
        /// </summary>
        protected List<SlaveMarker> below;
        protected List<SlaveMarker> above;
        /// <summary>
        /// Sideband sub-markers on each side of their parents, grouped per parent in the same way
        /// as the harmonic lists.
        /// </summary>
        protected List<SlaveMarker> sideBelow;
        protected List<SlaveMarker> sideAbove;
        protected List<SlaveMarker> markers;
        protected List<SlaveMarker> markers_small;
        protected List<SlaveMarker> markers_large;
        /// <summary>
        /// valueCurves, valueAlign and valueList are parallel: entry n holds a curve, the
        /// orientation its points were last laid out in, and the values measured on it at the
        /// visible markers.
        /// </summary>
        private List<SlaveCurve> valueCurves;
        private List<Orientation> valueAlign;
        private List<List<MarkerValue>> valueList;
        /// <summary>
        /// Curve and value nearest to the mouse, or null when nothing lies within 20 pixels. They
        /// are read by the popup painter and by the Get...MarkerValue accessors.
        /// </summary>
        protected SlaveCurve curvePopup;
        protected MarkerValue valuePopup;
        /// <summary>
        /// Stack layer for collapsed-marker triangles. It stays null when the graph has no
        /// StackManager, so every use checks for null.
        /// </summary>
        protected MarkerTriangleStackLayer markerStackLayer;
        /// <summary>
        /// When set, dragged positions are rounded to whole numbers and keyboard steps are forced
        /// to index mode.
        /// </summary>
        protected bool onlyIntegersForMarkerPosition;

        // minima/maxima of side bands
        protected List<Point> sideMax1, sideMax2, sideMin1, sideMin2;
        /// <summary>
        /// Main markers whose sideband span overlaps the tick scale. Entry n pairs with entry n of
        /// sideMin1, sideMin2, sideMax1 and sideMax2.
        /// </summary>
        protected List<SlaveMarker> sideMinAndMaxMarkers;

        // markers to paint every render cycle
        protected List<SlaveMarker> visMarkers, visMarkers_small, visMarkers_large;

        /// <summary>
        /// Settings must exist before anything else runs, so InitSettings comes first. Both overlay
        /// windows start with empty bounds and hidden; UpdateBounds and ApplySettings size them and
        /// show them later.
        /// </summary>
        protected SlaveMarkerManager(SlaveGraphManager manager)
        {
            this.manager = manager;

            // Virtual call from the constructor: a subclass override runs before the subclass
            // constructor body, so it must not depend on fields that body sets.
            InitSettings();

            // overlay windows
            olwMarkers = manager.OlwManager.CreateOverlayWindow(Rectangle.Empty, OnPaintMarkers, (int)OverlayPriority.Medium);
            olwMarkers.Visible = false;
            // The popup window is registered with a higher priority value than the markers window.
            olwPopup = manager.OlwManager.CreateOverlayWindow(Rectangle.Empty, OnPaintPopup, (int)OverlayPriority.High);
            olwPopup.Visible = false;
            // The triangle stack layer is created only when the graph has a StackManager.
            if (manager.StackManager != null)
            {
                markerStackLayer = new MarkerTriangleStackLayer(this);
                manager.StackManager.AddLayer(markerStackLayer);
            }

            //initializing data structures
            currentMarkers = new List<SlaveMarker>();
            below = new List<SlaveMarker>();
            above = new List<SlaveMarker>();
            sideBelow = new List<SlaveMarker>();
            sideAbove = new List<SlaveMarker>();

            markers = new List<SlaveMarker>();//markers_small + markers_large
            visMarkers = new List<SlaveMarker>();//markers with a pixel-position within the scale (horizontal, or vertical, if curve has been flipped)
            markers_small = new List<SlaveMarker>();//markers for sidebands
            markers_large = new List<SlaveMarker>();//current markers + markers for harmonics

            //values at marker positions
            valueList = new List<List<MarkerValue>>();//corresponds with valueAlign and valueCurves

            //info about values at markerpositions
            valueAlign = new List<Orientation>();//values could be displayed horizontally or vertically
            valueCurves = new List<SlaveCurve>();

            //minima/maxima of side bands
            sideMax1 = new List<Point>(); sideMax2 = new List<Point>();
            sideMin1 = new List<Point>(); sideMin2 = new List<Point>();
            sideMinAndMaxMarkers = new List<SlaveMarker>();

            // Stays null until UpdateNearestMarkerValue finds a value close to the mouse.
            valuePopup = null; //initialized later            
            onlyIntegersForMarkerPosition = false;
        }

        /// <summary>
        /// Base default settings. A subclass can override this to start from a different settings
        /// type or different values.
        /// </summary>
        protected virtual void InitSettings()
        {
            settings = new SlaveMarkerSettings();
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Returns a copy so that callers can edit it and pass it back to ApplySettings.
        /// ApplySettings detects changes by comparing the live settings with the new ones, so
        /// editing the live object directly would hide those changes.
        /// </summary>
        public SlaveMarkerSettings CreateSettings()
        {
            return settings.Clone();
        }

        #endregion

        #region applying settings

        /// <summary>
        /// Adds info.Number sub-markers per entry. Each one copies the parent's Id, color and
        /// IsInspectra flag and takes the given dash style and weight, with text off. Example:
        /// infos for A with 3 and B with 2 produce A,A,A,B,B, which keeps each parent's entries
        /// next to each other. An empty information list adds nothing.
        /// </summary>
        private static void CreateSubMarkers(List<SlaveMarker> markerListToApplyTo, List<SubMarkerInfo> information, System.Drawing.Drawing2D.DashStyle dashStyle, bool bold)
        {
            foreach (SubMarkerInfo info in information)
            {
                SlaveMarker parentMarker = info.Parent;
                for (int i = 0; i < info.Number; i++)
                {
                    SlaveMarker sub = new SlaveMarker(parentMarker.Id, showText: false, info.Collapsed, info.MarkerType);
                    sub.IsInspectra = parentMarker.IsInspectra;
                    sub.Color = parentMarker.Color;
                    sub.DashStyle = dashStyle;
                    sub.Bold = bold;
                    markerListToApplyTo.Add(sub);
                }
            }
        }

        /// <summary>
        /// Rebuilds every marker list only when a display-relevant setting or any per-marker entry
        /// differs; otherwise it only swaps in the new settings. After a rebuild it runs Update and
        /// flags the chart and the markers for invalidation through actions.
        /// </summary>
        public virtual void ApplySettings(SlaveMarkerSettings newSettings, SettingsActions actions)
        {
            bool applySettingsToVisMarkers = false;

            //checking if settings have changed
            applySettingsToVisMarkers = settings.FirstIsInteractive != newSettings.FirstIsInteractive || applySettingsToVisMarkers;
            applySettingsToVisMarkers = settings.SecondIsInteractive != newSettings.SecondIsInteractive || applySettingsToVisMarkers;
            applySettingsToVisMarkers = settings.Enabled != newSettings.Enabled || applySettingsToVisMarkers;
            applySettingsToVisMarkers = settings.EnableCollapsedMarkers != newSettings.EnableCollapsedMarkers || applySettingsToVisMarkers;
            applySettingsToVisMarkers = settings.EnableFactoredLabeling != newSettings.EnableFactoredLabeling || applySettingsToVisMarkers;

            applySettingsToVisMarkers = settings.ShowSidebandLabels != newSettings.ShowSidebandLabels || applySettingsToVisMarkers;

            applySettingsToVisMarkers = settings.ShowHarmonicLabelsInteractive != newSettings.ShowHarmonicLabelsInteractive || applySettingsToVisMarkers;
            applySettingsToVisMarkers = settings.ShowHarmonicsInteractive != newSettings.ShowHarmonicsInteractive || applySettingsToVisMarkers;
            applySettingsToVisMarkers = settings.ShowSidebandsInteractive != newSettings.ShowSidebandsInteractive || applySettingsToVisMarkers;
            applySettingsToVisMarkers = settings.ShowMarkerLabelInteractive != newSettings.ShowMarkerLabelInteractive || applySettingsToVisMarkers;

            applySettingsToVisMarkers = settings.ShowHarmonicLabelsTracking != newSettings.ShowHarmonicLabelsTracking || applySettingsToVisMarkers;
            applySettingsToVisMarkers = settings.ShowHarmonicsTracking != newSettings.ShowHarmonicsTracking || applySettingsToVisMarkers;
            applySettingsToVisMarkers = settings.ShowHarmonicLabelsFundamentalTracking != newSettings.ShowHarmonicLabelsFundamentalTracking || applySettingsToVisMarkers;
            applySettingsToVisMarkers = settings.ShowHarmonicsFundamentalTracking != newSettings.ShowHarmonicsFundamentalTracking || applySettingsToVisMarkers;
            applySettingsToVisMarkers = settings.ShowMarkerLabelTracking != newSettings.ShowMarkerLabelTracking || applySettingsToVisMarkers;

            applySettingsToVisMarkers = settings.ShowHarmonicLabels != newSettings.ShowHarmonicLabels || applySettingsToVisMarkers;
            applySettingsToVisMarkers = settings.ShowMarkerLabel != newSettings.ShowMarkerLabel || applySettingsToVisMarkers;
            applySettingsToVisMarkers = settings.ShowXValueInMarkerLabel != newSettings.ShowXValueInMarkerLabel || applySettingsToVisMarkers;
            applySettingsToVisMarkers = settings.ShowFactorInMarkerLabel != newSettings.ShowFactorInMarkerLabel || applySettingsToVisMarkers;

            applySettingsToVisMarkers = settings.BoldFundamental != newSettings.BoldFundamental || applySettingsToVisMarkers;
            applySettingsToVisMarkers = settings.BoldHarmonics != newSettings.BoldHarmonics || applySettingsToVisMarkers;
            applySettingsToVisMarkers = settings.BoldSidebands != newSettings.BoldSidebands || applySettingsToVisMarkers;
            applySettingsToVisMarkers = settings.DashStyleFundamental != newSettings.DashStyleFundamental || applySettingsToVisMarkers;
            applySettingsToVisMarkers = settings.DashStyleHarmonics != newSettings.DashStyleHarmonics || applySettingsToVisMarkers;
            applySettingsToVisMarkers = settings.DashStyleSidebands != newSettings.DashStyleSidebands || applySettingsToVisMarkers;

            // The per-marker lists are compared only when the marker counts match. A different
            // count already forces the rebuild, and the loop assumes every list has at least
            // Ids.Count entries.
            if (!applySettingsToVisMarkers)
            {
                //detect changes in markers ...
                if (settings.Ids.Count != newSettings.Ids.Count)
                {
                    applySettingsToVisMarkers = true;
                }
                else
                {
                    for (int i = 0; i < settings.Ids.Count; i++)
                    {
                        if (settings.freq[i] != newSettings.freq[i] || settings.harmonicAbove[i] != newSettings.harmonicAbove[i] || settings.harmonicBelow[i] != newSettings.harmonicBelow[i] ||
                            settings.Ids[i] != newSettings.Ids[i] || settings.MarkerHarmonicsModeList[i] != newSettings.MarkerHarmonicsModeList[i] || settings.sidebandCount[i] != newSettings.sidebandCount[i] || settings.sidebandOffset[i] != newSettings.sidebandOffset[i] ||
                            settings.Colors[i] != newSettings.Colors[i] || settings.Collapsed[i] != newSettings.Collapsed[i])
                        {
                            applySettingsToVisMarkers = true;
                            break;
                        }
                    }
                }
            }

            // Replaced even when nothing changed, so later reads such as Enabled and the overlay
            // sync below see the new values.
            settings = newSettings;

            if (applySettingsToVisMarkers)
            {
                // Every derived list is emptied before rebuilding, so no marker from the previous
                // settings survives.
                markers.Clear();
                markers_small.Clear();
                markers_large.Clear();
                currentMarkers.Clear();
                below.Clear();
                above.Clear();
                sideAbove.Clear();
                sideBelow.Clear();

                List<SubMarkerInfo> belowList = new List<SubMarkerInfo>();
                List<SubMarkerInfo> aboveList = new List<SubMarkerInfo>();
                List<SubMarkerInfo> sideList = new List<SubMarkerInfo>();

                // The view's marker definitions supply the harmonic and sideband counts and the
                // collapsed flag used by FillHarmonicsAndSidemarkers.
                MarkerSettings allMarkersSettings = manager.View.GetMarkerSettings();

                for (int n = 0; n < settings.Ids.Count; n++)
                {
                    // find out what this marker's type should be from the main view marker manager
                    MarkerType markerType = manager.View.Manager.MarkerManager.GetMainMarkerType(settings.Ids[n]);
                    // && binds tighter than ||, so only position 0 (when FirstIsInteractive) or
                    // position 1 (when SecondIsInteractive) becomes the interactive type.
                    if (n == 0 && settings.FirstIsInteractive || n == 1 && settings.SecondIsInteractive)
                    {
                        // this is dependent on the usage: whether it is now the interactive marker
                        markerType = MarkerType.InteractiveMainMarker;
                    }
                    SlaveMarker mainMarker = new SlaveMarker(settings.Ids[n], showText: false, settings.Collapsed[n], markerType);
                    mainMarker.DashStyle = settings.DashStyleFundamental;
                    mainMarker.Bold = settings.BoldFundamental;

                    // Marker types other than interactive and tracking keep harmonics and
                    // sidebands enabled, and only ShowMarkerLabel decides their text.
                    bool correctMarkerForHarmonics = true;
                    bool correctMarkerForSidebands = true;
                    if (markerType == MarkerType.InteractiveMainMarker)
                    {
                        if (settings.ShowMarkerLabelInteractive)
                        {
                            mainMarker.showText = true;
                        }
                        correctMarkerForHarmonics = settings.ShowHarmonicsInteractive;
                        correctMarkerForSidebands = settings.ShowSidebandsInteractive;
                    }
                    else if (markerType == MarkerType.TrackingMainMarker)
                    {
                        if (settings.ShowMarkerLabelTracking)
                        {
                            mainMarker.showText = true;
                        }
                        correctMarkerForHarmonics = settings.ShowHarmonicsTracking;
                        // Tracking markers never get sidebands, whatever the sideband settings
                        // say.
                        correctMarkerForSidebands = false;
                    }
                    else if (markerType == MarkerType.TrackingFundamentalMarker)
                    {
                        if (settings.ShowMarkerLabelTracking)
                        {
                            mainMarker.showText = true;
                        }
                        correctMarkerForHarmonics = settings.ShowHarmonicsFundamentalTracking;
                        correctMarkerForSidebands = false;
                    }
                    else
                    {
                        if (settings.ShowMarkerLabel)
                        {
                            mainMarker.showText = true;
                        }
                    }

                    //frequency
                    mainMarker.tickFreq = settings.freq[n];
                    mainMarker.Mode = settings.MarkerHarmonicsModeList[n];

                    //color
                    mainMarker.Color = settings.Colors[n];

                    // A module number of 0 or above marks the marker; UpdateFreqLabels uses the
                    // same number as a label prefix.
                    mainMarker.IsInspectra = settings.InspectraModuleNumbers[n] >= 0;

                    //number of submarkers
                    if (FillHarmonicsAndSidemarkers(allMarkersSettings, mainMarker, ref belowList, ref aboveList, ref sideList, correctMarkerForHarmonics, correctMarkerForSidebands))
                    {
                        currentMarkers.Add(mainMarker);
                    }
                }

                //creating the submarkers
                CreateSubMarkers(below, belowList, settings.DashStyleHarmonics, settings.BoldHarmonics);
                CreateSubMarkers(above, aboveList, settings.DashStyleHarmonics, settings.BoldHarmonics);

                //set showtext
                List<SlaveMarker> list = new List<SlaveMarker>();
                list.AddRange(below);
                list.AddRange(above);
                foreach (SlaveMarker item in list)
                {
                    if (item.MarkerType == MarkerType.InteractiveMainSubMarker)
                    {
                        item.showText = settings.ShowHarmonicLabelsInteractive;
                    }
                    else if (item.MarkerType == MarkerType.TrackingMainSubMarker)
                    {
                        item.showText = settings.ShowHarmonicLabelsTracking;
                    }
                    else if (item.MarkerType == MarkerType.TrackingFundamentalSubmarker)
                    {
                        item.showText = settings.ShowHarmonicLabelsFundamentalTracking;
                    }
                    else
                    {
                        item.showText = settings.ShowHarmonicLabels;
                    }
                }

                // The same sideList feeds both sides, so a sideband count of 2 yields two markers
                // below and two above the parent.
                CreateSubMarkers(sideBelow, sideList, settings.DashStyleSidebands, settings.BoldSidebands);
                CreateSubMarkers(sideAbove, sideList, settings.DashStyleSidebands, settings.BoldSidebands);
                foreach (SlaveMarker subMarker in sideBelow)
                {
                    subMarker.showText = settings.ShowSidebandLabels;
                }
                foreach (SlaveMarker subMarker in sideAbove)
                {
                    subMarker.showText = settings.ShowSidebandLabels;
                }

                //creating 'all'markers and 'current'/'visible' markers 
                markers_small.AddRange(sideBelow);
                markers_small.AddRange(sideAbove);

                markers_large.AddRange(below);
                markers_large.AddRange(above);
                markers_large.AddRange(currentMarkers);

                markers.AddRange(markers_small);
                markers.AddRange(markers_large);

                //updating
                Update();
                actions.invalidateChart = true;
                actions.invalidateMarkers = true;
            }

            // Keeps the overlay's visibility in step with the possibly changed Enabled flag when
            // overlay painting is used.
            if (useOverlay && olwMarkers.Visible != Enabled)
            {
                olwMarkers.Visible = Enabled;
            }
        }

        /// <summary>
        /// Queues sub-marker requests for one main marker and returns false when no enabled
        /// definition has its Id. Counts and the collapsed flag come from the definition, not from
        /// the harmonic and sideband lists in the settings. Zero counts queue nothing, while the
        /// marker is still kept.
        /// </summary>
        private protected virtual bool FillHarmonicsAndSidemarkers(MarkerSettings ms, SlaveMarker m, ref List<SubMarkerInfo> belowList, ref List<SubMarkerInfo> aboveList, ref List<SubMarkerInfo> sideList, bool includeHarmonics, bool includeSidebands)
        {
            MarkerDefinition definition = ms.AllCurrentEnabledMarkerDefinitions.Find(x => x.Id == m.Id);
            if (definition == null)
            {
                return false;
            }
            if (includeHarmonics)
            {
                if (definition.HarmonicBelow > 0)
                {
                    belowList.Add(new SubMarkerInfo(m, definition.HarmonicBelow, definition.Collapsed));
                }
                if (definition.HarmonicAbove > 0)
                {
                    aboveList.Add(new SubMarkerInfo(m, definition.HarmonicAbove, definition.Collapsed));
                }
            }
            if (includeSidebands && definition.SidebandCount > 0)
            {
                sideList.Add(new SubMarkerInfo(m, definition.SidebandCount, definition.Collapsed));
            }

            return true;
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            settings.SaveToXml(xmlOut);
        }

        /// <summary>
        /// One request for Number sub-markers of a parent. MarkerType maps the interactive and
        /// tracking parent types to their sub-marker types; any other parent type is passed through
        /// unchanged.
        /// </summary>
        protected class SubMarkerInfo
        {
            public SlaveMarker Parent;
            public int Number;
            public bool Collapsed;

            public SubMarkerInfo(SlaveMarker parent, int number, bool collapsed)
            {
                Parent = parent;
                Number = number;
                Collapsed = collapsed;
            }

            public MarkerType MarkerType
            {
                get
                {
                    if (Parent.MarkerType == MarkerType.InteractiveMainMarker)
                    {
                        return MarkerType.InteractiveMainSubMarker;
                    }
                    else if (Parent.MarkerType == MarkerType.TrackingMainMarker)
                    {
                        return MarkerType.TrackingMainSubMarker;
                    }
                    else if (Parent.MarkerType == MarkerType.TrackingFundamentalMarker)
                    {
                        return MarkerType.TrackingFundamentalSubmarker;
                    }
                    return Parent.MarkerType;
                }
            }
        }

        #endregion

        #region handling marker updates

        /// <summary>
        /// Reading returns the settings flag. Setting it builds a new settings copy and applies it,
        /// then refreshes either the overlay or the chart.
        /// </summary>
        public virtual bool Enabled
        {
            get
            {
                return settings.Enabled;
            }
            set
            {
                SlaveMarkerSettings newSettings = CreateSettings();
                if (value)//it got enabled
                {
                    // if the user attempts to enable the markers we set the position(es) of the interactive marker(s) to the initial positions
                    if (settings.FirstIsInteractive || settings.SecondIsInteractive)
                    {
                        newSettings.Enabled = true;
                        if (settings.FirstIsInteractive)
                        {
                            if (newSettings.freq.Count > 0)
                            {
                                newSettings.freq[0] = GetInitialMarkerPositionWhenEnable(0);
                            }
                        }
                        if (settings.SecondIsInteractive)
                        {
                            if (newSettings.freq.Count > 1)
                            {
                                newSettings.freq[1] = GetInitialMarkerPositionWhenEnable(1);
                            }
                        }
                    }
                    else
                    {
                        newSettings.Enabled = false;
                    }
                }
                else //it is disabled
                {
                    newSettings.Enabled = false;
                }

                // The actions flags set by ApplySettings are not read here; this setter does its
                // own invalidation below.
                ApplySettings(newSettings, new SettingsActions(false, false));

                if (useOverlay)
                {
                    // The overlay is invalidated before being shown, so it repaints with the
                    // freshly rebuilt markers.
                    if (value)
                    {
                        olwMarkers.Invalidate();
                    }
                    if (olwMarkers.Visible != value)
                    {
                        olwMarkers.Visible = value;
                    }
                }
                else
                {
                    manager.Chart.Invalidate();
                }
            }
        }

        /// <summary>
        /// Returns the stored tick value of interactive position 0 or 1, pulled into the additional
        /// boundaries; for example -5 becomes 0 under the base boundaries. Returns -1 for other
        /// indices or missing entries. Subclasses may override it.
        /// </summary>
        public virtual double GetInitialMarkerPositionWhenEnable(int interactiveIndex)
        {
            if (interactiveIndex == 0)
            {
                if (settings.freq.Count > 0)
                {
                    return ApplyAdditionalMarkerBoundaries(settings.freq[0]);
                }
            }
            if (interactiveIndex == 1)
            {
                if (settings.freq.Count > 1)
                {
                    return ApplyAdditionalMarkerBoundaries(settings.freq[1]);
                }
            }
            return -1;
        }

        public bool EnableCollapsedMarkers
        {
            get
            {
                return settings.EnableCollapsedMarkers;
            }
        }

        /// <summary>
        /// Only the first marker counts here; a second interactive marker does not make this true.
        /// </summary>
        public bool InteractiveMarkerEnabledAndActive
        {
            get
            {
                return Enabled && settings.FirstIsInteractive && settings.Ids.Count > 0;
            }
        }

        /// <summary>
        /// Returns -1 when the first interactive marker is not active or has no stored tick value.
        /// </summary>
        public double GetTickValueOfInteractiveMarker()
        {
            if (InteractiveMarkerEnabledAndActive)
            {
                if (settings.freq.Count > 0)
                {
                    return settings.freq[0];
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns false with yValue -1 when the curve Id is unknown, and false when the curve has
        /// no visible value (NaN) at the interactive tick value.
        /// </summary>
        public bool GetYValueOfInteractiveMarker(Guid curveGuid, out double yValue)
        {
            yValue = -1;
            SlaveCurve slaveCurve = manager.AcManager.GetCurveWithId(curveGuid);
            if (slaveCurve == null)
            {
                return false;
            }
            double tickValue = GetTickValueOfInteractiveMarker();
            yValue = slaveCurve.VisibleValueAt(tickValue, manager.AbManager.TickAxis.Scale.Type);
            if (double.IsNaN(yValue))
            {
                return false;
            }
            return true;
        }

        public bool UseOverlay
        {
            get
            {
                return useOverlay;
            }
            // The chart is invalidated on every switch so that it repaints the markers after the
            // change. The overlay is shown only when markers are enabled and overlay mode is on.
            set
            {
                if (useOverlay != value)
                {
                    useOverlay = value;
                    manager.Chart.Invalidate();
                    olwMarkers.Visible = settings.Enabled && value;
                }
            }
        }

        public void Reset()
        {
        }

        /// <summary>
        /// The markers overlay covers the front plane. Virtual, so subclasses can size it
        /// differently.
        /// </summary>
        public virtual void UpdateBounds(Graphics gfx)
        {
            olwMarkers.Bounds = manager.LayoutManager.FrontPlaneBounds;
        }

        /// <summary>
        /// The overloads all funnel into Update(gfx, forced); a null Graphics makes that method
        /// create its own from the chart.
        /// </summary>
        public void Update()
        {
            UpdateHelp(false);
        }

        public void Update(bool forced)
        {
            UpdateHelp(forced);
        }

        private void UpdateHelp(bool forced)
        {
            Update(null, forced);
        }

        public void Update(Graphics gfx)
        {
            Update(gfx, false);
        }

        /// <summary>
        /// Recomputes the whole marker pipeline when enabled or forced. When disabled and not
        /// forced, it clears the visible lists so that painting and hit testing find no markers. In
        /// both cases the stack layer is refreshed at the end.
        /// </summary>
        public virtual void Update(Graphics gfx, bool forced)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();

            if (settings.Enabled || forced)
            {
                bool gfxNull = (gfx == null);
                if (gfxNull)
                {
                    gfx = manager.Chart.CreateGraphics();
                }

                // The order is required: pixels need tickFreq and visMarkers, values need pxFreq,
                // labels need text sizes, the layout flip must follow pixel and label placement,
                // and overlap removal works on the flipped label rectangles.
                UpdateFrequencies();
                UpdatePixels();
                UpdateValues(null);
                UpdateFreqLabels(gfx);
                ApplyLayout(true, true, true);
                // Both calls report whether the popup rectangle changed; the popup is repainted
                // only then.
                bool needInvalidatePopup = UpdateValueLabels(gfx);
                needInvalidatePopup |= UpdateSpecialValueLabels(gfx);
                RemoveFreqOverlap();
                manager.AdditionalLegend?.MarkersUpdated();
                if (settings.Enabled || forced)
                {
                    if (needInvalidatePopup)
                    {
                        InvalidatePopup();
                    }
                    if (useOverlay)
                    {
                        olwMarkers.Invalidate();
                    }
                }

                // Only a Graphics created here is disposed; one passed in by the caller belongs to
                // the caller.
                if (gfxNull && gfx != null)
                {
                    gfx.Dispose();
                }
            }
            else
            {
                if (useOverlay)
                {
                    olwMarkers.Invalidate();
                }
                // The visible lists can be null before the first Update, hence the checks.
                if (visMarkers != null)
                {
                    visMarkers.Clear();
                }
                if (visMarkers_large != null)
                {
                    visMarkers_large.Clear();
                }
                if (visMarkers_small != null)
                {
                    visMarkers_small.Clear();
                }
            }

            // Runs in both branches, so the triangle stacks follow the markers being enabled or
            // cleared.
            if (markerStackLayer != null)
            {
                markerStackLayer.Update(true);
            }

        }

        /// <summary>
        /// Linear search over the main markers that returns the first match or null.
        /// UpdateFrequencies dereferences the result without a check, which works because
        /// sub-markers are only created for main markers that were kept.
        /// </summary>
        public SlaveMarker GetCurrentMarkerWithId(Guid id)
        {
            foreach (SlaveMarker m in currentMarkers)
            {
                if (m.Id == id)
                {
                    return m;
                }
            }
            return null;
        }

        /// <summary>
        /// Offset of the first settings entry with this Id, or -1 when the Id is absent.
        /// </summary>
        public double GetSidebandOffsetWithId(Guid id)
        {
            for (int n = 0; n < settings.Ids.Count; n++)
            {
                if (settings.Ids[n] == id)
                {
                    return settings.sidebandOffset[n];
                }
            }
            return -1;
        }

        /// <summary>
        /// Sideband count from the settings entry with this Id, or -1 when the Id is absent, which
        /// the &gt; 0 test in UpdatePixels treats as no sidebands.
        /// </summary>
        public int GetSidebandCount(Guid id)
        {
            for (int n = 0; n < settings.Ids.Count; n++)
            {
                if (settings.Ids[n] == id)
                {
                    return settings.sidebandCount[n];
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns NaN when index 0 or 1 is requested but not flagged interactive, or when the
        /// index lies outside the freq list.
        /// </summary>
        public double GetInteractiveMarkerTickValue(int interactiveIndex)
        {
            if ((interactiveIndex == 0 && !settings.FirstIsInteractive) || (interactiveIndex == 1 && !settings.SecondIsInteractive))
            {
                return double.NaN;
            }
            if (interactiveIndex < 0 || interactiveIndex >= settings.freq.Count)
            {
                return double.NaN;
            }

            return settings.freq[interactiveIndex];
        }

        public virtual void InvalidateMarkersOverlayWindow()
        {
            olwMarkers.Invalidate();
        }

        #endregion

        #region calculation of positions

        /// <summary>
        /// Derives tick values for every sub-marker from its parent, maps all markers onto the base
        /// axis, and rebuilds the visible lists from the current tick scale. The harmonic and
        /// sideband counters restart whenever the parent Id changes from one entry to the next.
        /// </summary>
        private void UpdateFrequencies()
        {
            ScaleDouble tScale = manager.AbManager.TickAxis.CurrentScale;
            ScaleDouble bScale = manager.AbManager.BaseAxis.CurrentScale;

            //calculate harmonic markers frequencies
            int n = 0;
            Guid id_n = Guid.Empty;
            foreach (SlaveMarker below_n in below)
            {
                SlaveMarker m = GetCurrentMarkerWithId(below_n.Id);

                if (m.Id != id_n)
                {
                    n = 0;
                }

                int harmonicIndex;
                // The mode picks which harmonic orders are used. Normal gives index 0,1,2 (orders
                // 2,3,4), Even gives 0,2,4 (orders 2,4,6), Odd gives 1,3,5 (orders 3,5,7).
                switch (m.Mode)
                {
                    case MarkerHarmonicsMode.Even:
                        harmonicIndex = 2 * n;
                        break;
                    case MarkerHarmonicsMode.Odd:
                        harmonicIndex = 2 * n + 1;
                        break;
                    case MarkerHarmonicsMode.Normal:
                    default:
                        harmonicIndex = n;
                        break;
                }

                //calculating tick frequency
                below_n.tickFreq = (m.tickFreq / (harmonicIndex + 2));
                below_n.Mode = m.Mode;
                below_n.Color = m.Color;

                below_n.HarmonicMultiplier = -harmonicIndex - 2;

                n++;
                id_n = m.Id;
            }

            n = 0;
            id_n = Guid.Empty;
            foreach (SlaveMarker above_n in above)
            {
                SlaveMarker m = GetCurrentMarkerWithId(above_n.Id);

                if (m.Id != id_n)
                {
                    n = 0;
                }

                int harmonicIndex;
                switch (m.Mode)
                {
                    case MarkerHarmonicsMode.Even:
                        harmonicIndex = 2 * n;
                        break;
                    case MarkerHarmonicsMode.Odd:
                        harmonicIndex = 2 * n + 1;
                        break;
                    case MarkerHarmonicsMode.Normal:
                    default:
                        harmonicIndex = n;
                        break;
                }

                //calculating tick frequency
                above_n.tickFreq = (m.tickFreq * (harmonicIndex + 2));
                above_n.Mode = m.Mode;
                above_n.Color = m.Color;

                above_n.HarmonicMultiplier = harmonicIndex + 2;

                n++;
                id_n = m.Id;
            }

            //calculate sideband markers frequencies
            n = 0;
            id_n = Guid.Empty;
            double offset = -1;
            foreach (SlaveMarker sideBelow_n in sideBelow)
            {
                SlaveMarker m = GetCurrentMarkerWithId(sideBelow_n.Id);

                if (m.Id != id_n)
                {
                    // The offset is looked up once per parent. Example: parent 100, offset 5,
                    // count 2 gives 95 and 90 below with factors -1 and -2.
                    offset = GetSidebandOffsetWithId(m.Id);
                    n = 0;
                }

                int nr = n + 1;
                sideBelow_n.tickFreq = (m.tickFreq - nr * offset);
                sideBelow_n.Mode = m.Mode;
                sideBelow_n.Color = m.Color;

                sideBelow_n.OffsetFactor = -nr;
                sideBelow_n.SidebandMultiplier = -(n + 1);

                n++;
                id_n = m.Id;
            }

            n = 0;
            id_n = Guid.Empty;
            offset = -1;
            foreach (SlaveMarker sideAbove_n in sideAbove)
            {
                SlaveMarker m = GetCurrentMarkerWithId(sideAbove_n.Id);

                if (m.Id != id_n)
                {
                    offset = GetSidebandOffsetWithId(m.Id);
                    n = 0;
                }

                int nr = n + 1;
                // Mirror of the lower sidebands: with the same example, 105 and 110 with factors 1
                // and 2.
                sideAbove_n.tickFreq = (m.tickFreq + nr * offset);
                sideAbove_n.Mode = m.Mode;
                sideAbove_n.Color = m.Color;

                sideAbove_n.OffsetFactor = nr;
                sideAbove_n.SidebandMultiplier = n + 1;

                n++;
                id_n = m.Id;
            }

            //base frequencies:
            foreach (SlaveMarker m in markers)
            {
                // The base value is found by going from tick value to continuous pixel and back to
                // base scale, so that curve values can be sampled at the marker even when the two
                // axes use different scale types.
                m.baseFreq = bScale.TransformToScaleFromContinuousPixel(tScale.TransformToContinuousPixel(m.tickFreq));
            }

            //get all markers which are currently 'visible'
            visMarkers_small = markers_small.FindAll(delegate (SlaveMarker m)
            {
                return (tScale.Min <= m.tickFreq & m.tickFreq <= tScale.Max);
            }
            );
            visMarkers_large = markers_large.FindAll(delegate (SlaveMarker m)
            {
                return (tScale.Min <= m.tickFreq & m.tickFreq <= tScale.Max);
            }
            );
            visMarkers = new List<SlaveMarker>();
            visMarkers.AddRange(visMarkers_small);
            visMarkers.AddRange(visMarkers_large);//so if a small marker is painted over a large one, it is still invisible
        }

        /// <summary>
        /// Converts visible markers to pixel geometry. Large markers get a line across the value
        /// axis and, when interactive, two grab rectangles at its ends. Small markers get a line
        /// between the offset extremes. It then records the clamped pixel span of each parent's
        /// sidebands.
        /// </summary>
        private void UpdatePixels()
        {
            int px;

            ScaleDouble tScale = manager.AbManager.TickAxis.CurrentScale;
            AxisControl vAxis = manager.AcManager.ValueAxes[0].Control;

            int vMin = vAxis.PixelMin;
            // The sideband lines and span brackets use the positions from PixelPastMin(-10) and
            // PixelPastMax(-10) instead of the axis ends.
            int vMinExtra = vAxis.PixelPastMin(-10);
            int vMax = vAxis.PixelMax;
            int vMaxExtra = vAxis.PixelPastMax(-10);

            foreach (SlaveMarker m in visMarkers_large)
            {
                px = m.pxFreq = tScale.TransformToPixel(m.tickFreq);
                m.CenterPixel = px;
                m.p1 = new Point(px, vMin);
                m.p2 = new Point(px, vMax);
                if (m.IsInteractive)
                {
                    // The grab rectangles are 11 pixels tall and sit around the line: 3 wide from
                    // px-1 normally, 4 wide from px-2 when bold.
                    int minusLeft = m.Bold ? 2 : 1;
                    int width = m.Bold ? 4 : 3;
                    m.r1 = new Rectangle(px - minusLeft, Math.Min(vMin, vMinExtra), width, 11);
                    m.r2 = new Rectangle(px - minusLeft, Math.Min(vMax, vMaxExtra), width, 11);
                }
            }
            foreach (SlaveMarker m in visMarkers_small)
            {
                px = m.pxFreq = tScale.TransformToPixel(m.tickFreq);
                m.p1 = new Point(px, vMinExtra);
                m.p2 = new Point(px, vMaxExtra);
            }

            //pixels for side band minima/maxima:
            sideMinAndMaxMarkers.Clear();
            sideMin1.Clear(); sideMin2.Clear(); sideMax1.Clear(); sideMax2.Clear();
            foreach (SlaveMarker m in currentMarkers) //side bands are calculated from 'current' markers
            {
                if (GetSidebandCount(m.Id) > 0)
                {
                    // FindLast picks the outermost sideband on each side, because the lists are
                    // filled in order of increasing distance from the parent.
                    SlaveMarker minMarker = sideBelow.FindLast(delegate (SlaveMarker y) { return y.Id == m.Id; });
                    SlaveMarker maxMarker = sideAbove.FindLast(delegate (SlaveMarker y) { return y.Id == m.Id; });
                    if (minMarker != null && maxMarker != null)
                    {
                        double sbMin = minMarker.tickFreq;
                        double sbMax = maxMarker.tickFreq;

                        // The span is clamped to the scale. Example: span 90..110 on scale 95..200
                        // becomes 95..110, and its brackets are still drawn because 95 < 200 and
                        // 110 > 95.
                        if (sbMin < tScale.Min)
                        {
                            sbMin = tScale.Min;
                        }
                        if (sbMax > tScale.Max)
                        {
                            sbMax = tScale.Max;
                        }

                        if (sbMin < tScale.Max && sbMax > tScale.Min) //some sideband markers are within the curve
                        {
                            sideMinAndMaxMarkers.Add(m);

                            px = tScale.TransformToPixel(sbMin);
                            // The points at sbMin and sbMax on the same extreme are paired;
                            // PaintMarkers draws sideMin1 to sideMin2 and sideMax1 to sideMax2,
                            // one bracket line at each extreme.
                            sideMin1.Add(new Point(px, vMinExtra));
                            sideMax1.Add(new Point(px, vMaxExtra));

                            px = tScale.TransformToPixel(sbMax);
                            sideMin2.Add(new Point(px, vMinExtra));
                            sideMax2.Add(new Point(px, vMaxExtra));
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Measures curve values at the visible markers for the curves in calcCurves, or for every
        /// curve when it is null. Other curves reuse their previous row. All three parallel lists
        /// are rebuilt in curve order so that they stay aligned.
        /// </summary>
        public void UpdateValues(List<SlaveCurve> calcCurves)
        {
            List<SlaveCurve> curves = manager.AcManager.Curves;
            ScaleType scaleType = manager.AbManager.TickAxis.Scale.Type;

            // if no curves are passed as parameter, all curves are calculated
            if (calcCurves == null)
            {
                calcCurves = curves;
            }

            // cache old lists and create new ones
            List<SlaveCurve> old_curves = valueCurves;
            List<Orientation> old_align = valueAlign;
            List<List<MarkerValue>> old_mvs = valueList;
            valueCurves = new List<SlaveCurve>(curves.Count);
            valueAlign = new List<Orientation>(curves.Count);
            valueList = new List<List<MarkerValue>>(curves.Count);

            // loop curves
            bool markerCollapsingIsEnabled = settings.EnableCollapsedMarkers;
            foreach (SlaveCurve c in curves)
            {
                int offset;
                // The plane offset is 0 when the oldest plane is in front; otherwise it is the
                // configured plane count minus the curve's records with data. It is only passed on
                // to AddMarkerValue.
                if (manager.View.Manager.LayoutManager.OldestPlaneInFront)
                {
                    offset = 0;
                }
                else
                {
                    offset = manager.View.GetPlaneCountSetting() - manager.View.GetNbOfRecordsWithData(c.GetCurveId());
                }

                if (calcCurves.Contains(c))
                {
                    ScaleDouble vScale = manager.AcManager.GetValueAxis(c).CurrentScale;

                    // recalculate the values
                    List<MarkerValue> mvs = new List<MarkerValue>(visMarkers.Count);
                    foreach (SlaveMarker m in visMarkers)
                    {
                        // With collapsing enabled, collapsed markers get no value points.
                        if (!markerCollapsingIsEnabled || !m.Collapsed)
                        {
                            AddMarkerValue(mvs, m, c, vScale, offset, scaleType);
                        }
                    }

                    valueCurves.Add(c);
                    valueList.Add(mvs);
                    // New rows start as Horizontal; ApplyLayout flips them and records the new
                    // alignment when the base axis is vertical.
                    valueAlign.Add(Orientation.Horizontal);
                }
                else
                {
                    // A reused row keeps its recorded alignment, so ApplyLayout does not flip it a
                    // second time. A curve that is neither recalculated nor found in the old lists
                    // gets no row.
                    int index = old_curves.IndexOf(c);
                    if (index >= 0 && index < old_mvs.Count)
                    {
                        valueCurves.Add(c);
                        valueList.Add(old_mvs[index]);
                        valueAlign.Add(old_align[index]);
                    }
                }
            }
        }

        /// <summary>
        /// Samples the curve at the marker's base value and adds a point only when the value is a
        /// number inside the value scale. The point's location is the marker pixel together with
        /// the value's pixel. Subclasses can override this and use the plane offset.
        /// </summary>
        protected virtual void AddMarkerValue(List<MarkerValue> markerValues, SlaveMarker m, SlaveCurve slavecurve, ScaleDouble vScale, int offset, ScaleType scaleType)
        {
            //measuring value
            double py = slavecurve.VisibleValueAt(m.baseFreq, scaleType);

            //if marker has a value for the curve, add it
            if (!double.IsNaN(py) && vScale.Min <= py && py <= vScale.Max)
            {
                markerValues.Add(new MarkerValue(m.tickFreq, py, m.pxFreq, vScale.TransformToPixel(py), m.Color, m, false));
            }
        }

        /// <summary>
        /// Empties all three parallel lists together so that they stay aligned.
        /// </summary>
        public void ClearAllCurveDependentValues()
        {
            valueCurves.Clear();
            valueAlign.Clear();
            valueList.Clear();
        }

        /// <summary>
        /// Builds the text and label rectangle for every visible marker with showText. Text depends
        /// on marker kind, factoring, inverted scales and the factor setting; the rectangle is
        /// placed right or left of the line depending on the room left on the tick axis.
        /// </summary>
        public void UpdateFreqLabels(Graphics gfx)
        {
            Font font = manager.ResourceSettings.scaledFontLabel.ActualFont;

            Axis axis = manager.AbManager.TickAxis;
            List<SlaveMarker> markersWithText = visMarkers.FindAll(delegate (SlaveMarker m) { return m.showText; });
            ScaleType type = axis.CurrentScaleType;
            String precision = MarkerManager.GetPrecisionSpecifier(axis);
            string labelAtStart = manager.AbManager.TickAxis.Layout.Label;
            string labelOrEmptyString = String.IsNullOrEmpty(labelAtStart) ? String.Empty : labelAtStart;
            string tickUnit = manager.AbManager.TickAxisUnit;
            bool scaletypeIsInverted = AbManager.IsInvertedScaleType(manager.AbManager.TickAxis.CurrentScaleType);

            // Returns before any label is touched when there is no first value axis, leaving the
            // previous texts and rectangles in place.
            AxisValue firstValueAxis = manager.AcManager.ValueAxes[0];
            if (firstValueAxis == null)
            {
                return;
            }

            AxisControl vAxis = firstValueAxis.Control;

            bool enableCollapsedMarkers = manager.MarkerManager.EnableCollapsedMarkers;
            bool enableFactoring = settings.EnableFactoredLabeling;
            bool showXValueInMarkerLabel = settings.ShowXValueInMarkerLabel;
            bool showFactorInMarkerLabel = settings.ShowFactorInMarkerLabel;

            bool valueAxisFlipped = firstValueAxis.Layout.Flipped;
            bool baseAxisIsHorizontal = manager.LayoutManager.BaseAlign == Orientation.Horizontal;
            bool onOtherSideOfChart = manager.AbManager.TickAxis.Layout.Position == Position.TopLeft;

            // The top inset is 10 instead of 5 only when collapsing is enabled and the XOR of
            // flipped, horizontal and top-position is false. Example: not flipped, horizontal,
            // tick axis at top gives false ^ true ^ true = false, so 10.
            int offTop = enableCollapsedMarkers && !(valueAxisFlipped ^ baseAxisIsHorizontal ^ onOtherSideOfChart) ? 10 : 5;

            int MaxY = vAxis.PixelPastMax(-offTop);
            int ZeroY = vAxis.PixelPastZero(-offTop);

            foreach (SlaveMarker m in markersWithText)
            {
                // Markers whose Id is no longer in the settings keep their previous text and
                // rectangle.
                int index = settings.Ids.IndexOf(m.Id);
                if (index < 0)
                {
                    continue;
                }

                String name = settings.Names[index];

                if (name == null)
                {
                    continue;//since it has probably been removed via the mainmarkermanager
                }

                // Sideband text is produced only by the spectrum subclass; in other cases the
                // marker keeps whatever text it already had.
                if (m.IsSideBand)
                {
                    // this says more or less "if the sidebands from the graph are set visible"
                    if (settings.ShowSidebandLabels)
                    {
                        SpectrumSlaveMarkerManager spectrumManager = this as SpectrumSlaveMarkerManager;
                        if (spectrumManager != null)
                        {
                            m.text = spectrumManager.GetSidebandTooltip(m, m.SidebandMultiplier);
                        }
                    }
                }
                else
                {
                    // Only main markers with a name get a prefix, and a valid module number is
                    // placed in front of it, for example "3:" followed by the name.
                    String txtPrefix = "";
                    if (currentMarkers.Contains(m) && !String.IsNullOrEmpty(name))
                    {
                        txtPrefix = name;
                        int moduleNumber = settings.InspectraModuleNumbers[index];
                        if (moduleNumber >= 0 && moduleNumber < Int32.MaxValue)
                        {
                            txtPrefix = moduleNumber + ":" + txtPrefix;
                        }
                    }

                    int posTxt = m.HarmonicMultiplier;

                    string valueLeft;
                    // With an inverted scale type and a label, the reciprocal is shown; for
                    // example a tick value of 50 shows as 0.02 followed by the label.
                    if (scaletypeIsInverted && !String.IsNullOrEmpty(labelOrEmptyString))
                    {
                        valueLeft = (1.0 / m.tickFreq).ToString(precision) + " " + labelOrEmptyString;
                    }
                    else
                    {
                        valueLeft = m.tickFreq.ToString(precision) + " " + tickUnit;
                    }

                    // A multiplier of 0 takes the main-marker branch; harmonics carry ±2 or more
                    // from UpdateFrequencies.
                    if (posTxt == 0)
                    {
                        bool forceAddText = manager.View.Manager.MarkerManager.IsInteractiveMarkerId(m.Id) || showXValueInMarkerLabel;
                        if (forceAddText)
                        {
                            m.text = (string.IsNullOrEmpty(txtPrefix) ? string.Empty : (txtPrefix + ": ")) + valueLeft;
                        }
                        else
                        {
                            m.text = txtPrefix;
                        }
                    }
                    else if (!enableFactoring)
                    {
                        bool forceAddText = manager.View.Manager.MarkerManager.IsInteractiveMarkerId(m.Id) || showXValueInMarkerLabel;
                        if (forceAddText)
                        {
                            m.text = valueLeft;
                        }
                        else
                        {
                            m.text = string.Empty;
                        }
                    }
                    else
                    {
                        // Factored labels show the harmonic order: multiplier -3 gives "1/3" and 3
                        // gives "3", followed by ": " and the value when the value is forced.
                        bool forceAddText = manager.View.Manager.MarkerManager.IsInteractiveMarkerId(m.Id) || showXValueInMarkerLabel;
                        if (forceAddText)
                        {
                            if (posTxt < 0)
                            {
                                m.text = 1 + "/" + (-posTxt).ToString() + ": " + valueLeft;
                            }
                            else
                            {
                                m.text = posTxt + ": " + valueLeft;
                            }
                        }
                        else
                        {
                            if (posTxt < 0)
                            {
                                m.text = 1 + "/" + (-posTxt).ToString();
                            }
                            else
                            {
                                m.text = posTxt.ToString();
                            }
                        }
                    }

                    if (showFactorInMarkerLabel && !manager.View.Manager.MarkerManager.IsInteractiveMarkerId(m.Id))
                    {
                        // exception: interactive marker does not show factor
                        Marker referencedMarker = manager.View.Manager.MarkerManager.GetCurrentMarkerWithId(m.Id);
                        if (referencedMarker != null)
                        {
                            // The factor of the referenced main marker is scaled by the harmonic
                            // order. Example: factor 1.5 with multiplier -3 gives 0.5, appended as
                            // " (0.5 X)" at the axis precision.
                            double factor = referencedMarker.Factor;
                            if (m.HarmonicMultiplier > 0)
                            {
                                factor *= m.HarmonicMultiplier;
                            }
                            else if (m.HarmonicMultiplier < 0)
                            {
                                factor /= -m.HarmonicMultiplier;
                            }
                            m.text = m.text + " (" + factor.ToString(precision) + " X)";
                        }
                    }
                }

                int px;
                Size s = TextUtility.MeasureText(gfx, m.text, font);
                // Labels go right of the line when they fit inside the tick axis pixel range.
                // Example: pxFreq 480, width 40, range 500 gives 525, which does not fit, so the
                // label starts at 480-40-5 = 435.
                if (m.pxFreq + s.Width + 5 < axis.Control.PixelRange)
                {
                    //place on right side of freq line
                    m.gapLeft = true;
                    px = m.pxFreq;
                }
                else
                {
                    //place on left side of freq line
                    m.gapLeft = false;
                    px = m.pxFreq - s.Width - 5;
                }

                // Collapsed labels sit at the zero position, the others at the max position, but
                // only when collapsing is enabled.
                bool collapsed = m.Collapsed && enableCollapsedMarkers;
                m.rText = new Rectangle(px, collapsed ? ZeroY : MaxY, s.Width + 5, s.Height);
            }
        }

        /// <summary>
        /// Adapts the positions computed for a horizontal base axis to a vertical one by swapping X
        /// and Y. Marker points are not tracked and are flipped on every call with markers=true, so
        /// that part must run once after each UpdatePixels; value rows record their alignment and
        /// are flipped only when it differs.
        /// </summary>
        public void ApplyLayout(bool markers, bool values, bool freqLabels)
        {
            Orientation align = manager.LayoutManager.BaseAlign;
            bool unflip = false;

            //do not use an adjust variable that depends on reading markers (adjust = markers[0].rText.Location.Y);
            //the rText rectangle is positioned over the tick axis

            if (markers)
            {
                //change label, relative to frequency line, flip
                if (align == Orientation.Vertical)
                {
                    foreach (SlaveMarker m in visMarkers)
                    {
                        m.FlipAlign();
                    }

                    // The bracket points are swapped in step with sideMinAndMaxMarkers, which
                    // UpdatePixels filled in parallel.
                    for (int n = 0; n < sideMinAndMaxMarkers.Count; n++)
                    {
                        sideMin1[n] = new Point(sideMin1[n].Y, sideMin1[n].X);
                        sideMin2[n] = new Point(sideMin2[n].Y, sideMin2[n].X);
                        sideMax1[n] = new Point(sideMax1[n].Y, sideMax1[n].X);
                        sideMax2[n] = new Point(sideMax2[n].Y, sideMax2[n].X);
                    }
                }
            }

            if (values)
            {
                //flip values
                int n = 0;
                foreach (List<MarkerValue> mvs in valueList)
                {
                    // n is incremented inside the test, so n - 1 is the index of the row just
                    // tested.
                    if (valueAlign[n++] != align)
                    {
                        valueAlign[n - 1] = align;
                        foreach (MarkerValue v in mvs)
                        {
                            v.Location = new Point(v.Location.Y, v.Location.X);
                        }
                    }
                }
            }

            if (freqLabels)
            {
                //change label, relative to frequency line
                List<SlaveMarker> markers_WithText = visMarkers.FindAll(delegate (SlaveMarker m) { return m.showText; });
                // unflip is false here, so labels are raised by their own height only for a
                // vertical base axis, before the rectangle is swapped below.
                if ((align == Orientation.Horizontal & unflip) || (align == Orientation.Vertical & !unflip))
                {
                    foreach (SlaveMarker m in markers_WithText)
                    {
                        m.rText.Y -= m.rText.Height;
                    }
                }

                //flip (if applicable)
                if (align == Orientation.Vertical)
                {
                    foreach (SlaveMarker m in markers_WithText)
                    {
                        m.rText = new Rectangle(m.rText.Y, m.rText.X, m.rText.Height, m.rText.Width);
                    }
                }
            }

        }

        /// <summary>
        /// Virtual so subclasses can do more on mouse move; the base only refreshes the value
        /// popups.
        /// </summary>
        public virtual void HandleMouseMove()
        {
            UpdateAllValueLabels();
        }

        /// <summary>
        /// Order matters: the special labels may use the valuePopup that UpdateValueLabels just
        /// set.
        /// </summary>
        public void UpdateAllValueLabels()
        {
            UpdateValueLabels();
            UpdateSpecialValueLabels();
        }

        /// <summary>
        /// The popup is invalidated only when its rectangle changed.
        /// </summary>
        public void UpdateValueLabels()
        {
            if (UpdateValueLabels(null))
            {
                InvalidatePopup();
            }
        }

        public void UpdateSpecialValueLabels()
        {
            if (UpdateSpecialValueLabels(null))
            {
                InvalidatePopup();
            }
        }

        /// <summary>
        /// Finds the value nearest to the mouse, writes its popup text, places the text beside the
        /// point, and sizes the popup overlay. Returns true when the popup rectangle differs from
        /// before, including when the popup appears or disappears.
        /// </summary>
        protected virtual bool UpdateValueLabels(Graphics gfx)
        {
            Rectangle oldRec = valuePopup == null ? Rectangle.Empty : valuePopup.rText;

            valuePopup = null;
            curvePopup = null;

            Size offset = manager.LayoutManager.FrontPlaneOffset;

            // calculate global Rectangle
            Rectangle clippingRect = manager.LayoutManager.FrontPlaneBounds;

            UpdateNearestMarkerValue();

            bool scaleTypeInverted = manager.AbManager.ScaleTypeInverted;

            if (valuePopup != null)
            {
                int xPrecision, yPrecision;
                AxisValue vAxis = manager.AcManager.GetValueAxis(curvePopup);
                GetPrecisions(out xPrecision, out yPrecision, curvePopup);
                double x = valuePopup.x;
                // On inverted scales x is shown as its reciprocal, so a value of 0.02 displays as
                // 50.
                if (scaleTypeInverted)
                {
                    x = 1.0 / x;
                }
                String popupText = " x = " + x.ToString("f" + xPrecision);
                if (vAxis.CurrentScaleType != ScaleType.DecibelAmpl)
                {
                    popupText += "\n y = " + valuePopup.y.ToString("f" + yPrecision);
                }
                else
                {
                    // For decibel amplitude scales y is shown as 20·log10(y); for example 0.1
                    // shows as -20.
                    popupText += "\n y = " + (20 * Math.Log10(valuePopup.y)).ToString("f" + yPrecision);
                }

                //additional text
                valuePopup.text = AddAdditionalTextToValuePopup(popupText, valuePopup, yPrecision);

                Point popupPoint = valuePopup.Location;

                Size rTextSize = TextUtility.MeasureText(gfx, valuePopup.text, manager.ResourceSettings.scaledFontLabel.ActualFont);

                // The text goes 10 pixels to the right when it fits in the clipping width,
                // otherwise it goes left. It goes 7 pixels above the point when there is room,
                // otherwise below. Example: point (100,5), text 60x30, width 400 gives X 110 and,
                // since 5-30-7 < 0, Y 12.
                popupPoint.X += (popupPoint.X + rTextSize.Width + 10 < clippingRect.Width) ? 10 : (-rTextSize.Width - 10);
                popupPoint.Y += (popupPoint.Y - rTextSize.Height - 7 > 0) ? (-rTextSize.Height - 7) : 7;

                valuePopup.rText = new Rectangle(popupPoint, rTextSize);

                Rectangle tomove = new Rectangle(popupPoint + offset, rTextSize);
                Rectangle atleastvisible = new Rectangle(valuePopup.Location + offset, Size.Empty);
                // The overlay covers both the text and the point itself, moved into chart
                // coordinates by the front-plane offset and grown by 1 pixel on every side.
                olwPopup.Bounds = Rectangle.Inflate(Rectangle.Union(tomove, atleastvisible), 1, 1);
            }

            return oldRec != (valuePopup == null ? Rectangle.Empty : valuePopup.rText);
        }

        /// <summary>
        /// Gets the nearest databased (from the curve) marker value and its curve.
        /// </summary>
        public void UpdateNearestMarkerValue()
        {
            // Both fields are cleared first, so they stay null when the mouse is outside the chart
            // or no value is near.
            valuePopup = null;
            curvePopup = null;
            Point pMouse = manager.Chart.GetLastMouseLocation();
            GetNearestMarkerValue(pMouse, out valuePopup, out curvePopup);
        }

        /// <summary>
        /// Gets the nearest databased (from the curve) marker value, and its curve.
        /// </summary>
        /// <param name="pMouse">The Point to calculate the nearest MarkerValue for (no PerspectiveLayout done on this point)</param>
        /// <param name="markerValue">The resulting MarkerValue</param>
        /// <param name="curve">The resulting SlaveCurve</param>
        public void GetNearestMarkerValue(Point pMouse, out MarkerValue markerValue, out SlaveCurve curve)
        {
            markerValue = null;
            curve = null;

            Rectangle rChart = manager.Chart.Bounds;
            Size topLeft = manager.LayoutManager.FrontPlaneOffset;

            // Nothing is searched while markers are disabled or the mouse is outside the chart
            // bounds. The mouse point is moved into front-plane coordinates, the same space as the
            // value locations.
            if (settings.Enabled && rChart.Contains(pMouse))
            {
                pMouse -= topLeft;

                int min_dist = int.MaxValue;
                for (int n = 0; n < valueList.Count; n++)
                {
                    foreach (MarkerValue m in valueList[n])
                    {
                        int dX = pMouse.X - m.Location.X;
                        int dY = pMouse.Y - m.Location.Y;
                        // Uses squared distance to avoid a square root. Only points within 20
                        // pixels qualify and the closest wins; for dX 12 and dY 15 the result 369
                        // is below 400, so the point is a hit. On a tie the first point found is
                        // kept.
                        int dist = dX * dX + dY * dY;
                        if (dist < 20 * 20 && dist < min_dist)
                        {
                            min_dist = dist;
                            valuePopup = m;//we need to update the source popup such that UpdateSpecialValue can use it right after this routine is finished
                            curvePopup = valueCurves[n];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The base class has no special labels and never asks for a popup repaint.
        /// </summary>
        protected virtual bool UpdateSpecialValueLabels(Graphics gfx)
        {
            return false;
        }

        /// <summary>
        /// Hook for subclasses to append lines to the popup; the base class returns the text
        /// unchanged.
        /// </summary>
        public virtual string AddAdditionalTextToValuePopup(string valuePopupText, MarkerValue markerValue, int precision)
        {
            return valuePopupText;
        }

        /// <summary>
        /// Chooses enough decimals to tell neighbouring pixels apart: max(0, -floor(log10(range /
        /// pixels))). Example: a range of 1 over 500 pixels gives log10(0.002) ≈ -2.7, floor -3, so
        /// 3 decimals; a range of 1000 over 500 pixels gives 0.
        /// </summary>
        public virtual void GetPrecisions(out int xPrecision, out int yPrecision, SlaveCurve c)
        {
            Axis xAxis = manager.AbManager.TickAxis;
            Axis yAxis = manager.AcManager.GetValueAxis(c);

            yPrecision = Math.Max(0, (-(int)Math.Floor(Math.Log10((yAxis.CurrentScale.Max - yAxis.CurrentScale.Min) / yAxis.Control.PixelRange))));
            xPrecision = Math.Max(0, (-(int)Math.Floor(Math.Log10((xAxis.CurrentScale.Max - xAxis.CurrentScale.Min) / xAxis.Control.PixelRange))));
        }

        #endregion

        #region handling overlap

        /// <summary>
        /// Sorts from high tick value to low.
        /// </summary>
        private int Compare(SlaveMarker m1, SlaveMarker m2)
        {
            return m2.tickFreq.CompareTo(m1.tickFreq);
        }

        /// <summary>
        /// Moves marker labels down until none overlaps a label of lower frequency, the legend, or
        /// the extra rectangles from subclasses. When a label is pushed below the chart, the
        /// highest extra rectangle above it is removed from the obstacles and the placement
        /// restarts from the saved positions.
        /// </summary>
        public void RemoveFreqOverlap()
        {
            List<SlaveMarker> markersWithText = visMarkers.FindAll(delegate (SlaveMarker m) { return m.showText; });

            // order them from high frequency to low
            markersWithText.Sort(Compare);

            //create a list of all rectangles to check overlaps in
            List<Rectangle> rectangles = new List<Rectangle>();
            foreach (SlaveMarker m in markersWithText)
            {
                rectangles.Add(m.rText);
            }
            // The legend is counted with the label rectangles, so it is never removed as an
            // obstacle; only the extra rectangles after this count can be dropped.
            int nrMarkerRectangles = markersWithText.Count;

            if (manager.Legend.Visible)
            {
                Rectangle backupRect = manager.Legend.Bounds;
                rectangles.Add(backupRect);
                nrMarkerRectangles++;
            }

            rectangles.AddRange(GetAdditionalRectanglesToAvoidOverlap());

            //create backups from markersWithText.rmText
            List<int> backupsTtxtY = new List<int>();
            List<int> backupsTxtX = new List<int>();
            for (int n = 0; n < markersWithText.Count - 1; n++)
            {
                backupsTtxtY.Add(markersWithText[n].rText.Y);
                backupsTxtX.Add(markersWithText[n].rText.X);
            }

            //actual overlap detection
            bool canFixOverlap = true;
            int debugNum = 0;
            Rectangle mostOffendingRectangle = Rectangle.Empty;
            bool first = true;

            //detect all markers that overlap (the list is sorted properly from left to right if the tickaxis is top or left)
            while ((canFixOverlap & rectangles.Count > nrMarkerRectangles) || first)
            {
                first = false;
                debugNum++;

                //first, adjust label to solve collision
                for (int n = markersWithText.Count - 1; n >= 0; n--)
                {
                    for (int m = n + 1; m < rectangles.Count; m++)
                    {
                        if (rectangles[n].IntersectsWith(rectangles[m]))
                        {
                            //changing text location (down one line) and re-testing for this label
                            markersWithText[n].rText.Y += rectangles[n].Height + 2;
                            rectangles[n] = markersWithText[n].rText;
                            n++;
                            break;
                        }
                    }
                }

                //determine if more than just markers can be moved to get the correct spacing
                bool someAreOutsideOfVisibleArea = false;
                for (int n = markersWithText.Count - 1; n >= 0; n--)
                {
                    if (markersWithText[n].rText.Bottom > manager.Chart.ClientRectangle.Bottom)
                    {
                        someAreOutsideOfVisibleArea = true;
                        break;
                    }
                }
                // Dropping an obstacle is only considered while some label ends below the chart's
                // client area.
                canFixOverlap = someAreOutsideOfVisibleArea;

                if (canFixOverlap && rectangles.Count > nrMarkerRectangles)
                {
                    for (int m = 0; m < markersWithText.Count; m++)
                    {
                        if (markersWithText[m].rText.Bottom > manager.Chart.ClientRectangle.Bottom)
                        {
                            for (int n = nrMarkerRectangles; n < rectangles.Count; n++)
                            {
                                // A negative result means the label and the rectangle overlap
                                // horizontally; of those, the one with the smallest Top is kept.
                                if ((Math.Max(markersWithText[m].rText.Left, rectangles[n].Left) - Math.Min(markersWithText[m].rText.Right, rectangles[n].Right)) < 0)
                                {
                                    if (!mostOffendingRectangle.Equals(Rectangle.Empty))
                                    {
                                        if (mostOffendingRectangle.Top <= rectangles[n].Top)
                                        {
                                            continue;
                                        }
                                    }
                                    mostOffendingRectangle = rectangles[n];
                                }
                            }
                        }
                    }
                }

                // When no horizontally overlapping obstacle was found, the loop ends.
                if (mostOffendingRectangle.Equals(Rectangle.Empty))
                {
                    canFixOverlap = false;
                }

                if (canFixOverlap)
                {
                    rectangles.Remove(mostOffendingRectangle);
                    mostOffendingRectangle = Rectangle.Empty;
                    //resetting labels to original position for labelwise overlap detection
                    for (int n = 0; n < markersWithText.Count - 1; n++)
                    {
                        markersWithText[n].rText.Y = backupsTtxtY[n];
                        markersWithText[n].rText.X = backupsTxtX[n];
                        rectangles[n] = markersWithText[n].rText;
                    }
                }
            }

            /***********************************************************************/
            //final note and quick overview
            //everything above exists solely of the part above the while loop and in the while loop.
            //The loop jumps trough 2 possible conditions that indicate there is still a conflict,
            //but these conditions are different:
            //first, there can be overlapping labels, and one can be moved to a free position. if this is not enough, 
            //the problem has become apparent. The other condition is reached then. 

            //second, there can be markers whose labels are out of viewing area. It is possible that the label can now be
            //moved by walking other (overlapping) markers, but it will not stop there. It will also check for overlap with
            //the overlapping markers.
            //Previously it would just fail at this point, but the above algorithm can just be restarted with a solution
            //for the overlap.
        }

        /// <summary>
        /// Extra obstacles for label placement; the base class adds none.
        /// </summary>
        protected virtual List<Rectangle> GetAdditionalRectanglesToAvoidOverlap()
        {
            return new List<Rectangle>();
        }

        #endregion

        #region painting to overlaywindow

        /// <summary>
        /// Paints, in front-plane coordinates, the marker lines, the sideband brackets, the value
        /// dots and the labels, then restores the caller's transform. Pens are managed and shared
        /// by color, so every width increase is undone after drawing and all dash styles are set
        /// back to solid.
        /// </summary>
        public virtual void PaintMarkers(Graphics gfx)
        {
            if (visMarkers == null || visMarkers_large == null || visMarkers_small == null) { return; }

            List<Guid> markersToHighlight = manager.View.GetHighlightedMarkers();

            Matrix originalTransform = gfx.Transform.Clone();
            ResourceSettings resSet = manager.ResourceSettings;

            ResourceManager res = manager.ResourceManager;
            SlaveLayoutManager layoutManager = manager.LayoutManager;
            Size fpOff = layoutManager.FrontPlaneOffset;
            gfx.TranslateTransform(fpOff.Width, fpOff.Height);

            //precalculations: reduce time needed to look up brushes/pens for every marker color
            Dictionary<Color, Brush> brushes = new Dictionary<Color, Brush>();
            Dictionary<Color, Pen> pens = new Dictionary<Color, Pen>();
            // Pens and brushes are collected from the main markers only. Sub-markers and value
            // points copy their parent's color, so the dictionary lookups below find them.
            foreach (SlaveMarker m in currentMarkers)
            {
                if (!brushes.ContainsKey(m.Color))
                {
                    brushes.Add(m.Color, res.ManagedBrush(m.Color, false));
                }
                if (!pens.ContainsKey(m.Color))
                {
                    Pen pen = res.ManagedPen(m.Color);
                    pens.Add(m.Color, pen);
                }
            }

            // determine if the tickaxis is on the top
            bool onOtherSideOfChart = manager.AbManager.TickAxis.Layout.Position == Position.TopLeft;

            // marker stack height needs to be provided for markers which are shown in the opposite direction of the tickaxis side
            Dictionary<Guid, int> stackPixelShifts = new Dictionary<Guid, int>();

            bool markerCollapsingIsEnabled = settings.EnableCollapsedMarkers;

            //paint marker line
            foreach (SlaveMarker visMarker in visMarkers)
            {
                // Collapsed markers get no line here, even when collapsing is disabled.
                if (!visMarker.Collapsed)
                {
                    Pen penToUse = pens[visMarker.Color];
                    if (visMarker.Bold)
                    {
                        penToUse.Width += 1;
                    }
                    penToUse.DashStyle = visMarker.DashStyle;
                    bool highlightedMarker = markersToHighlight.Contains(visMarker.Id);
                    if (highlightedMarker)
                    {
                        penToUse.Width += 1;
                    }

                    int heightOffset;
                    visMarker.Paint(gfx, brushes[visMarker.Color], penToUse, markerStackLayer, out heightOffset);
                    // The stack height returned by Paint is remembered per marker Id, so that the
                    // sideband brackets of the same parent can be moved by it.
                    if (markerCollapsingIsEnabled)
                    {
                        stackPixelShifts[visMarker.Id] = heightOffset;
                    }
                    if (highlightedMarker)
                    {
                        penToUse.Width -= 1;
                    }

                    if (visMarker.Bold)
                    {
                        penToUse.Width -= 1;
                    }
                }
            }
            if (sideMinAndMaxMarkers != null)
            {
                System.Drawing.Drawing2D.DashStyle dash = settings.DashStyleSidebands;
                for (int n = 0; n < sideMinAndMaxMarkers.Count; n++)
                {
                    SlaveMarker m = sideMinAndMaxMarkers[n];
                    bool highlightedMarker = markersToHighlight.Contains(m.Id);
                    Pen penToUse = pens[m.Color];
                    penToUse.DashStyle = dash;
                    if (m.Bold)
                    {
                        penToUse.Width += 1;
                    }
                    if (highlightedMarker)
                    {
                        penToUse.Width += 1;
                    }
                    // Brackets of collapsed parents are skipped only when collapsing is enabled,
                    // but the widths are still restored in both cases.
                    if (!markerCollapsingIsEnabled || !m.Collapsed)
                    {
                        Point sideMin1Point = sideMin1[n];
                        Point sideMin2Point = sideMin2[n];
                        Point sideMax1Point = sideMax1[n];
                        Point sideMax2Point = sideMax2[n];
                        ChangeSideBandPoints(stackPixelShifts, onOtherSideOfChart, m, ref sideMin1Point, ref sideMin2Point, ref sideMax1Point, ref sideMax2Point);
                        gfx.DrawLine(penToUse, sideMin1Point, sideMin2Point);
                        gfx.DrawLine(penToUse, sideMax1Point, sideMax2Point);
                    }
                    if (highlightedMarker)
                    {
                        penToUse.Width -= 1;
                    }
                    if (m.Bold)
                    {
                        penToUse.Width -= 1;
                    }

                }
            }
            // Resets dash styles on the shared pens so that later users of them draw solid lines.
            foreach (Pen p in pens.Values)
            {
                p.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            }
            // paint marker points
            if (!manager.View.HideMarkerDots && !manager.AbManager.IsPanning())
            {
                int n = 0;
                foreach (List<MarkerValue> mvs in valueList)
                {
                    if (!valueCurves[n].Hidden)
                    {
                        Brush b = res.ManagedBrush(resSet.colorPool[valueCurves[n].ColorIndex], false);
                        foreach (MarkerValue v in mvs)
                        {
                            v.Paint(gfx, b, pens[v.Color], true);
                        }
                    }
                    n++;
                }
            }

            // paint text and labels
            Brush txtBrush = res.ManagedBrush(resSet.backColor, false);
            if (layoutManager.BaseAlign == Orientation.Horizontal)
            {
                foreach (SlaveMarker m in visMarkers)
                {
                    if (!markerCollapsingIsEnabled || !m.Collapsed)
                    {
                        m.PaintLabel(gfx, brushes[m.Color], txtBrush, pens[m.Color], resSet.scaledFontLabel.ActualFont, false);
                    }
                }
            }
            else
            {
                // For a vertical base axis each label is drawn in a frame moved to the top-right
                // corner of its rectangle and rotated 90 degrees, built each time from the
                // unrotated transform.
                Matrix unflipped = gfx.Transform;
                foreach (SlaveMarker m in visMarkers)
                {
                    if (!markerCollapsingIsEnabled || !m.Collapsed)
                    {
                        Matrix flipped = unflipped.Clone();
                        flipped.Translate(m.rText.Right, m.rText.Top);
                        flipped.Rotate(90);
                        gfx.Transform = flipped;

                        m.PaintLabel(gfx, brushes[m.Color], txtBrush, pens[m.Color], resSet.scaledFontLabel.ActualFont, true);
                    }
                }
            }
            gfx.Transform = originalTransform;
        }

        /// <summary>
        /// Moves one bracket of a sideband span by the stack height recorded for the parent. With
        /// the tick axis at the bottom the min bracket moves up; at the top the max bracket moves
        /// down. Example: a shift of 12 moves sideMin points from y 40 to 28. Parents without a
        /// recorded shift are left unchanged.
        /// </summary>
        private static void ChangeSideBandPoints(Dictionary<Guid, int> stackPixelShifts, bool tickaxisOnOtherSide, SlaveMarker m, ref Point sideMin1Point, ref Point sideMin2Point, ref Point sideMax1Point, ref Point sideMax2Point)
        {
            int stackPixelShift;
            if (stackPixelShifts.TryGetValue(m.Id, out stackPixelShift))
            {
                if (!tickaxisOnOtherSide)
                {
                    // marker stacks will be shown with a positive y shift (upwards through the curve when tickaxis is bottom)             
                    sideMin1Point.Y -= stackPixelShift;
                    sideMin2Point.Y -= stackPixelShift;
                }
                else
                {
                    // opposite direction when the tickaxis is at the top
                    sideMax1Point.Y += stackPixelShift;
                    sideMax2Point.Y += stackPixelShift;
                }
            }
        }

        public void OnPaintMarkers(object sender, PaintEventArgs e)
        {
            PaintMarkers(e.Graphics);
        }

        /// <summary>
        /// Shows or hides the popup when whether a value exists changed; otherwise it only repaints
        /// a popup that is already visible.
        /// </summary>
        protected virtual void InvalidatePopup()
        {
            if (olwPopup.Visible != (valuePopup != null))
            {
                olwPopup.Visible = valuePopup != null;
            }
            else
            {
                if (olwPopup.Visible)
                {
                    olwPopup.Invalidate();
                }
            }
        }

        /// <summary>
        /// Paints the popup label in the color of the popup curve, in front-plane coordinates. It
        /// does nothing while no curve is near the mouse.
        /// </summary>
        public virtual void OnPaintPopup(object sender, PaintEventArgs e)
        {
            if (curvePopup == null)
            {
                return;
            }

            Matrix originalTransform = e.Graphics.Transform.Clone();

            Size fpOffset = manager.LayoutManager.FrontPlaneOffset;
            e.Graphics.TranslateTransform(fpOffset.Width, fpOffset.Height);

            ResourceSettings resSet = manager.ResourceSettings;
            ResourceManager res = manager.ResourceManager;

            Color col = resSet.colorPool[curvePopup.ColorIndex];
            Pen pen = res.ManagedPen(col);
            Brush b = res.ManagedBrush(col, false);
            Brush textBrush = res.ManagedBrush(resSet.backColor, false);

            valuePopup.PaintLabel(e.Graphics, b, textBrush, pen, resSet.scaledFontLabel.ActualFont, true);

            e.Graphics.Transform = originalTransform;
        }

        #endregion

        #region UserInteraction

        /// <summary>
        /// Tests the interactive main markers in list order and reports the first whose grab areas
        /// or line contain the mouse in front-plane coordinates. Returns false while disabled.
        /// </summary>
        public bool MouseOverInteractiveMarker(MouseEventArgs e, out SlaveMarker interactiveMarker)
        {
            interactiveMarker = null;
            if (!settings.Enabled)
            {
                return false;
            }
            List<SlaveMarker> interactiveMarkers = currentMarkers.FindAll(delegate (SlaveMarker x) { return x.IsInteractive; });
            if (interactiveMarkers.Count == 0)
            {
                return false;
            }
            Point p = e.Location - manager.LayoutManager.FrontPlaneOffset;
            for (int n = 0; n < interactiveMarkers.Count; n++)
            {
                SlaveMarker im = interactiveMarkers[n];
                if (MouseOverInteractiveMarkerHelp(im, p))
                {
                    interactiveMarker = im;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The method detects whether the point is on a (slightly inflated) line with a little bit of width on the interactive marker
        /// </summary>
        private static bool MouseOverInteractiveMarkerHelp(SlaveMarker interactiveMarker, Point p)
        {
            // Each grab rectangle is grown by 4 pixels on every side to make it easier to hit.
            Rectangle r = interactiveMarker.r1;
            r.Inflate(4, 4);
            Rectangle r2 = interactiveMarker.r2;
            r2.Inflate(4, 4);
            if (r.Contains(p) || r2.Contains(p))
            { return true; }

            r = interactiveMarker.r1;
            r2 = interactiveMarker.r2;
            Rectangle bounds;
            // Equal X means the two grab rectangles sit on a vertical line; the span between them
            // is tested too. Example: r1 (99,20,3,11) and r2 (99,300,3,11) give bounds
            // (99,20,3,291).
            if (r.X == r2.X)
            {
                //vertical
                bounds = new Rectangle(r.X, Math.Min(r.Y, r2.Y), r.Width, Math.Max(r.Bottom, r2.Bottom) - Math.Min(r.Y, r2.Y));
            }
            else
            {
                //horizontal
                bounds = new Rectangle(Math.Min(r.X, r2.X), r.Y, Math.Max(r.Right, r2.Right) - Math.Min(r.X, r2.X), r.Height);
            }
            if (bounds.Contains(p))
            {
                return true;
            }
            return false;
        }

        public void MoveInteractiveMarker(MouseEventArgs e, SlaveMarker interactiveMarker, bool attractToDataPoint)
        {
            MoveInteractiveMarker(e.Location, interactiveMarker, attractToDataPoint);
        }

        /// <summary>
        /// Moves an interactive marker to the mouse position, optionally snapped to the nearest
        /// data grid value. The new value is clamped to the scale and to the additional boundaries,
        /// then stored in the settings before the update runs. OnInteractiveMarkerMoved is called
        /// even when the pixel did not change.
        /// </summary>
        public void MoveInteractiveMarker(Point location, SlaveMarker interactiveMarker, bool attractToDataPoint)
        {
            if (interactiveMarker == null)
            {
                return;
            }
            if (!settings.Enabled)
            {
                return;
            }
            ScaleDouble scale_t = manager.AbManager.TickAxis.CurrentScale;
            Point p = location - manager.LayoutManager.FrontPlaneOffset;
            int oldIPx = scale_t.TransformToPixel(interactiveMarker.tickFreq);
            int newIPx;
            double newBasePosition = -1;
            if (attractToDataPoint)
            {
                double newIPos = scale_t.TransformToScale(p.X);
                double nextPosUp = GetNextFrequency(newIPos, true, 1);
                double nextPosDown = GetNextFrequency(newIPos, false, 1);
                double dUp = nextPosUp - newIPos;
                double dDown = newIPos - nextPosDown;
                // A result of -1 means no grid value exists in that direction, so the other one is
                // used. With both valid the closer one wins; when both are equally far,
                // newBasePosition stays -1 and the method returns without moving.
                if (nextPosUp < 0 && nextPosDown >= 0)
                {
                    newBasePosition = nextPosDown;
                }
                else if (nextPosDown < 0 && nextPosUp >= 0)
                {
                    newBasePosition = nextPosUp;
                }
                else if (dUp < dDown)
                {
                    newBasePosition = nextPosUp;
                }
                else if (dDown < dUp)
                {
                    newBasePosition = nextPosDown;
                }
                if (newBasePosition < 0)
                {
                    return;
                }

                newIPx = scale_t.TransformToPixel(newBasePosition);
                p.X = newIPx;
            }
            else
            {
                newIPx = p.X;
                newBasePosition = scale_t.TransformToScale(newIPx);
            }
            // Nothing is stored when the snapped or dragged position lands on the same pixel as
            // before.
            if (oldIPx != newIPx)
            {
                interactiveMarker.tickFreq = scale_t.TransformToScale(newIPx);

                if (onlyIntegersForMarkerPosition)
                {
                    // Rounding happens before the scale clamp, so a rounded value outside the
                    // scale is still pulled back to Min or Max.
                    interactiveMarker.tickFreq = Math.Round(interactiveMarker.tickFreq);
                }

                //check masker boundaries of the tick axis
                if (interactiveMarker.tickFreq < scale_t.Min)
                {
                    interactiveMarker.tickFreq = scale_t.Min;
                }
                else if (interactiveMarker.tickFreq > scale_t.Max)
                {
                    interactiveMarker.tickFreq = scale_t.Max;
                }

                //check for other boundaries
                interactiveMarker.tickFreq = ApplyAdditionalMarkerBoundaries(interactiveMarker.tickFreq);

                settings.ChangeTickValue(interactiveMarker.Id, interactiveMarker.tickFreq);
                Update();
                if (!useOverlay)
                {
                    manager.Chart.Invalidate();
                }
            }
            OnInteractiveMarkerMoved();
        }

        /// <summary>
        /// Called after interactive moves so that subclasses can react to the new position.
        /// </summary>
        protected abstract void OnInteractiveMarkerMoved();

        /// <summary>
        /// Steps on the grid of curves with a DeltaBase, working in base-axis units and converting
        /// back to tick units at the end. Returns -1 when no such curve exists.
        /// </summary>
        private double GetNextFrequency(double currentFreq, bool moveUp, int amountOfSteps)
        {
            double result = manager.AbManager.BaseAxis.CurrentScale.TransformToScaleFromContinuousPixel(manager.AbManager.TickAxis.CurrentScale.TransformToContinuousPixel(currentFreq));
            double best = result;
            bool validbest = true;
            List<SlaveCurve> deltaBasedCurves = manager.AcManager.Curves.FindAll(delegate (SlaveCurve x) { return x.DeltaBase > 0; });
            for (; amountOfSteps > 0 & validbest; amountOfSteps--)
            {
                result = double.MaxValue;
                validbest = false;
                foreach (SlaveCurve c in deltaBasedCurves)
                {
                    double nextFreq;
                    if (moveUp)
                    {
                        // Rounding the quotient to 7 decimals keeps a value on the grid from being
                        // floored or ceiled a step too far. Example: DeltaBase 0.5 at 10.2 steps
                        // up to 10.5 and down to 10.0; at 10.0 it steps to 10.5 and 9.5.
                        nextFreq = (Math.Floor(Math.Round(best / c.DeltaBase, 7)) * c.DeltaBase + c.DeltaBase);
                    }
                    else
                    {
                        nextFreq = (Math.Ceiling(Math.Round(best / c.DeltaBase, 7)) * c.DeltaBase - c.DeltaBase);
                    }
                    // In both directions the smallest candidate across curves is kept.
                    if (nextFreq < result)
                    {
                        validbest = true;
                        result = nextFreq;
                    }
                }
                best = result;
            }
            if (validbest)
            {
                return manager.AbManager.TickAxis.CurrentScale.TransformToScaleFromContinuousPixel(manager.AbManager.BaseAxis.CurrentScale.TransformToContinuousPixel(best));
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Moves the first marker defined in the markers settings in the Spectrum Slave Markers to a new postion given the input arguments.
        /// </summary>
        /// <param name="moveUp">To move up on the screen (left if tickaxis is at bottom)</param>
        /// <param name="amountOfSteps">The amount of steps to change the CurrentSelectionPosition</param>
        /// <param name="goingOutOfScaleIsAllowed">Whether the marker will move out of scale or not</param>
        /// <param name="stepMode">The stepmode: 0 = pixel, 1 = datapoint, 2 = index</param>
        /// <remarks>
        /// Method does nothing when this window is NOT enabled, it is NOT showing one marker, or when it is NOT showing a curve
        /// </remarks>
        public void MoveInteractiveMarkerUpOrDown(bool moveUp, int amountOfSteps, bool goingOutOfScaleIsAllowed, int stepMode)
        {
            if (settings.Enabled)
            {
                if (amountOfSteps <= 0)
                { return; }

                if (settings.Ids.Count == 0)
                {
                    return;
                }

                // Integer positions only allow index steps, whatever mode was requested.
                if (onlyIntegersForMarkerPosition)
                {
                    stepMode = 2; //only index may be used
                }

                // Always moves the first settings entry, without checking FirstIsInteractive.
                Guid idOfInteractiveMarker = settings.Ids[0];
                SlaveMarker m = currentMarkers.Find(delegate (SlaveMarker x) { return x.Id == idOfInteractiveMarker; });
                ScaleDouble scale_t = manager.AbManager.TickAxis.CurrentScale;
                if (stepMode == 1 && manager.AcManager.Curves.Count == 0)//so no curve is present
                {
                    return;
                }

                double tickFreq = GetTickFreq(idOfInteractiveMarker);
                double newPos;
                Double magnitude = moveUp ? 1 : -1;
                if (stepMode == 0)//normal step
                {
                    ScaleDouble valueAxis = manager.AbManager.TickAxis.CurrentScale;
                    // Pixel mode moves by 1/40 of the visible range per step; example: scale
                    // 0..1000 with 2 steps moves by 50.
                    double deltaTickFreq = (valueAxis.Max - valueAxis.Min) * amountOfSteps / 40.0;//there are about 40 steps possible when using the arrows

                    newPos = tickFreq + deltaTickFreq * magnitude;
                }
                else if (stepMode == 1)//trough all datapoints, but also unsorted!
                {
                    newPos = GetNextBaseValue(tickFreq, moveUp, amountOfSteps);
                }
                else if (stepMode == 2)//index
                {
                    // Index mode moves by whole units of the tick axis per step.
                    newPos = tickFreq + amountOfSteps * magnitude;
                }
                else
                {
                    return;
                }

                if (!goingOutOfScaleIsAllowed)
                {
                    if (newPos < scale_t.Min)
                    {
                        newPos = scale_t.Min;
                    }
                    else if (newPos > scale_t.Max)
                    {
                        newPos = scale_t.Max;
                    }
                }

                // The additional boundaries apply even when leaving the scale is allowed.
                newPos = ApplyAdditionalMarkerBoundaries(newPos);

                settings.ChangeTickValue(idOfInteractiveMarker, newPos);
                // The settings are written first and the marker object only if it exists, so the
                // value persists even without a built marker.
                if (m != null)
                {
                    m.tickFreq = newPos;
                }
                Update();
                if (!useOverlay)
                {
                    manager.Chart.Invalidate();
                }
                OnInteractiveMarkerMoved();
            }
        }

        /// <summary>
        /// Same grid stepping as GetNextFrequency, except that in integer mode it adds the step
        /// count directly and rounds. Example: 10.4 up by 2 gives 12.
        /// </summary>
        private double GetNextBaseValue(double currentFreq, bool moveUp, int amountOfSteps)
        {
            double result = manager.AbManager.BaseAxis.CurrentScale.TransformToScaleFromContinuousPixel(manager.AbManager.TickAxis.CurrentScale.TransformToContinuousPixel(currentFreq));
            double best = result;
            bool validbest = true;
            // The conversion to the base axis still applies in integer mode, so the rounding
            // happens in base units.
            if (onlyIntegersForMarkerPosition)
            {
                Double magnitude = moveUp ? 1 : -1;
                best = Math.Round(best + amountOfSteps * magnitude);
            }
            else
            {
                List<SlaveCurve> deltaBasedCurves = manager.AcManager.Curves.FindAll(delegate (SlaveCurve x) { return x.DeltaBase > 0; });
                for (; amountOfSteps > 0 & validbest; amountOfSteps--)
                {
                    result = double.MaxValue;
                    validbest = false;
                    foreach (SlaveCurve c in deltaBasedCurves)
                    {
                        double nextFreq;
                        if (moveUp)
                        {
                            nextFreq = (Math.Floor(Math.Round(best / c.DeltaBase, 7)) * c.DeltaBase + c.DeltaBase);
                        }
                        else
                        {
                            nextFreq = (Math.Ceiling(Math.Round(best / c.DeltaBase, 7)) * c.DeltaBase - c.DeltaBase);
                        }
                        if (nextFreq < result)
                        {
                            validbest = true;
                            result = nextFreq;
                        }
                    }
                    best = result;
                }
            }
            if (validbest)
            {
                return manager.AbManager.TickAxis.CurrentScale.TransformToScaleFromContinuousPixel(manager.AbManager.BaseAxis.CurrentScale.TransformToContinuousPixel(best));
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Moves interactive position 0 or 1 only when flagged interactive; other valid indices
        /// pass straight through to MoveMarker.
        /// </summary>
        public void MoveInteractiveMarker(int interactiveIndex, double tickValue, bool goingOutOfScaleIsAllowed = false)
        {
            if (interactiveIndex == 0 && !settings.FirstIsInteractive)
            {
                return;
            }
            if (interactiveIndex == 1 && !settings.SecondIsInteractive)
            {
                return;
            }
            if (interactiveIndex < 0 || interactiveIndex >= settings.Ids.Count)
            {
                return;
            }

            MoveMarker(settings.Ids[interactiveIndex], tickValue, goingOutOfScaleIsAllowed);
        }

        /// <summary>
        /// Sets a main marker's tick value, clamped to the scale unless allowed otherwise and
        /// always to the additional boundaries, then stores and updates. Does nothing while
        /// disabled or when the Id has no main marker. Unlike the interactive moves, it does not
        /// call OnInteractiveMarkerMoved.
        /// </summary>
        public void MoveMarker(Guid markerId, double tickValue, bool goingOutOfScaleIsAllowed = false)
        {
            if (!settings.Enabled)
            {
                return;
            }
            SlaveMarker m = currentMarkers.Find(delegate (SlaveMarker x) { return x.Id == markerId; });
            if (m == null)
            {
                return;
            }
            if (!goingOutOfScaleIsAllowed)
            {
                ScaleDouble scale_t = manager.AbManager.TickAxis.CurrentScale;
                m.tickFreq = Math.Max(scale_t.Min, Math.Min(scale_t.Max, tickValue));
            }
            else
            {
                m.tickFreq = tickValue;
            }
            m.tickFreq = ApplyAdditionalMarkerBoundaries(m.tickFreq);
            settings.ChangeTickValue(m.Id, m.tickFreq);
            Update();
            if (!useOverlay)
            {
                manager.Chart.Invalidate();
            }
        }

        /// <summary>
        /// Moves interactive position 0 or 1 to the highest sample within a tenth of the base range
        /// around its current base value, searching every curve with a DeltaBase.
        /// </summary>
        public void GoToNearestPeak(int interactiveIndex)
        {
            if (!Enabled)
            {
                return;
            }
            if (currentMarkers.Count == 0)
            {
                return;
            }
            Guid idOfInteractiveMarker = Guid.Empty;
            if (settings.FirstIsInteractive && interactiveIndex == 0 && settings.Ids.Count > 0)
            {
                idOfInteractiveMarker = settings.Ids[0];
            }
            else if (settings.SecondIsInteractive && interactiveIndex == 1 && settings.Ids.Count > 1)
            {
                idOfInteractiveMarker = settings.Ids[1];
            }
            SlaveMarker m = currentMarkers.Find(delegate (SlaveMarker x) { return x.Id == idOfInteractiveMarker && x.IsInteractive; });
            if (m == null)
            {
                return;
            }
            ScaleDouble baseScale = manager.AbManager.BaseAxis.CurrentScale;
            // Example: base range 0..1000 gives radius 100; with DeltaBase 2.5 that is 40 samples,
            // and an old base of 502.6 starting at 0 gives index 201, so samples 161..241 are
            // searched.
            double radius = (baseScale.Max - baseScale.Min) / 10.0;
            List<SlaveCurve> deltaBasedCurves = manager.AcManager.Curves.FindAll(x => x.DeltaBase > 0);
            double best_tick_freq = -1;
            double best_y = double.MinValue;

            double oldBase = m.baseFreq;
            oldBase = manager.AbManager.BaseAxis.CurrentScale.TransformToScaleFromContinuousPixel(manager.AbManager.TickAxis.CurrentScale.TransformToContinuousPixel(m.tickFreq));// base frequency has to be adjusted as it's now not rounded to the right pixel anymore, and that is needed during the calculation below

            double maxValue, minValue;
            GetAdditionalMarkerBoundaries(out minValue, out maxValue);

            foreach (SlaveCurve c in deltaBasedCurves)
            {
                SlaveCurveData data = c.PaintData;
                if (data == null)
                {
                    continue;
                }
                double first = data.GetFirstBaseValue();
                if (data.GetDeltaBase() <= 0)
                {
                    continue;
                }
                double[] abc = data.GetData();
                int radiusIndex = Math.Max((int)Math.Round(radius / data.GetDeltaBase()), 1);
                int oldIndex = (int)Math.Round((oldBase - first) / data.GetDeltaBase());

                // first check the actual value on the position
                if (oldIndex >= 0 && oldIndex < abc.Length)
                {
                    // The sample at the current position is tried first. Only strictly higher
                    // values replace the best, so on ties the earlier candidate is kept.
                    if (abc[oldIndex] > best_y)
                    {
                        double base_ = data.GetDeltaBase() * oldIndex + first;
                        if (base_ >= baseScale.Min && base_ <= baseScale.Max)
                        {
                            best_y = abc[oldIndex];
                            best_tick_freq = base_;
                        }
                    }
                }

                for (int i = oldIndex - radiusIndex; i <= oldIndex + radiusIndex; i++)
                {
                    // then check the neighborhood
                    if (i >= 0 && i < abc.Length && abc[i] > best_y)
                    {
                        double base_ = data.GetDeltaBase() * i + first;

                        // Indices rise in this loop, so once a sample passes the upper boundary
                        // the rest of this curve does too. The lower boundary is applied later by
                        // MoveMarker.
                        if (base_ > maxValue)
                        {
                            break;
                        }

                        if (base_ >= baseScale.Min && base_ <= baseScale.Max)
                        {
                            best_y = abc[i];
                            best_tick_freq = data.GetDeltaBase() * i + first;
                        }
                    }
                }
            }
            // The base value is converted back to a tick value before moving.
            // OnInteractiveMarkerMoved runs whether or not a peak was found.
            if (best_tick_freq >= 0)
            {
                best_tick_freq = manager.AbManager.TickAxis.CurrentScale.TransformToScaleFromContinuousPixel(manager.AbManager.BaseAxis.CurrentScale.TransformToContinuousPixel(best_tick_freq));
                MoveMarker(m.Id, best_tick_freq);
            }

            OnInteractiveMarkerMoved();
        }

        /// <summary>
        /// Updates the offset of every settings entry with this Id, then recomputes so the sideband
        /// positions follow.
        /// </summary>
        public void ChangeSidebandOffset(Guid id, double sidebandOffset)
        {
            for (int n = 0; n < settings.Ids.Count; n++)
            {
                if (settings.Ids[n] == id)
                {
                    settings.sidebandOffset[n] = sidebandOffset;
                }
            }
            Update();
            if (!useOverlay)
            {
                manager.Chart.Invalidate();
            }
        }

        /// <summary>
        /// Stored tick value of the first entry with this Id, or NaN when it is absent.
        /// </summary>
        public double GetTickFreq(Guid id)
        {
            for (int n = 0; n < settings.Ids.Count; n++)
            {
                if (settings.Ids[n] == id)
                {
                    return settings.freq[n];
                }
            }
            return double.NaN;
        }

        public void ClearMarkersToHighlight()
        {
            manager.View.ChangeHighlightedMarkers(new List<Guid>());
        }

        public void MarkerHighlightingChanged()
        {
            if (useOverlay)
            {
                olwMarkers.Invalidate();
            }
            else
            {
                manager.Chart.Invalidate();
            }
        }

        /// <summary>
        /// Collects the Ids of visible markers near a point, testing the line (unless triangleOnly)
        /// and the stacked triangle at the line end facing away from the tick axis. It iterates
        /// from the end so that markers painted last are found first. Sub-markers share their
        /// parent's Id, so the same Id can appear more than once.
        /// </summary>
        public void GetHoveredMarkers(Point location, List<Guid> highlightedMarkerIds, bool triangleOnly = false, bool onlyOneMarker = false)
        {
            bool tickAxisOnOtherSideOfMarkers = manager.AbManager.TickAxis.Layout.Position == Position.TopLeft;
            // The triangle search direction is 2 when the tick axis is at the top and 0 otherwise;
            // the height offset moves the triangle to the top of the marker's stack.
            int triangleSearchDirection = (tickAxisOnOtherSideOfMarkers) ? 2 : 0;

            for (int i = visMarkers.Count - 1; i >= 0; i--)
            {
                SlaveMarker marker = visMarkers[i];
                if (!triangleOnly && MarkerManager.IsCloseToHorOrVertLine(marker.p1, marker.p2, location))
                {
                    highlightedMarkerIds.Add(marker.Id);

                    if (!onlyOneMarker)
                        continue;
                    else
                        break;
                }

                if (markerStackLayer != null)
                {
                    // get the offset value that is used to stack the marker display and detection
                    int heightOffset = markerStackLayer.GetHeightOffset(marker);

                    // add the offset value to one corner of the triangle, these differ for tickaxis.top vs tickaxis.bottom
                    Point triangleStackMostExtremePoint;
                    if (tickAxisOnOtherSideOfMarkers)
                    {
                        triangleStackMostExtremePoint = new Point(marker.p2.X, marker.p2.Y + heightOffset);
                    }
                    else
                    {
                        triangleStackMostExtremePoint = new Point(marker.p1.X, marker.p1.Y - heightOffset);
                    }

                    if (SpectrumSlaveChart.PointIsInTriangle(location, triangleStackMostExtremePoint, triangleSearchDirection))
                    {
                        highlightedMarkerIds.Add(marker.Id);
                        if (onlyOneMarker)
                            break;
                    }
                }
            }

            // exception for interactive marker
            if (settings.FirstIsInteractive && settings.Ids.Count > 0)
            {
                Guid id = settings.Ids[0];
                if (highlightedMarkerIds.Contains(id))
                {
                    highlightedMarkerIds.Remove(id);
                }
            }
        }

        /// <summary>
        /// Recomputes the single hovered marker by triangle, compares the result with a copy of the
        /// previous list, and hands the new list to the view only when it changed. Returns whether
        /// any marker is hovered.
        /// </summary>
        public bool UpdateHighlightedMarkers(MouseEventArgs e, out bool changed, out bool markersHighlighted)
        {
            List<Guid> highlightedMarkerIds = manager.View.GetHighlightedMarkers();
            List<Guid> oldHighlightedMarkerIds = new List<Guid>();
            oldHighlightedMarkerIds.AddRange(highlightedMarkerIds);

            highlightedMarkerIds.Clear();

            Point hitPoint = e.Location;
            GetHoveredMarkers(hitPoint, highlightedMarkerIds, true, true);

            changed = MarkerManager.IsMarkerHighlightingChanged(highlightedMarkerIds, oldHighlightedMarkerIds);
            markersHighlighted = highlightedMarkerIds.Count > 0;
            if (changed)
            {
                manager.View.ChangeHighlightedMarkers(highlightedMarkerIds);
            }

            return markersHighlighted;
        }

        public Guid GetInteractiveMarkerDefinitionGuid()
        {
            if (!settings.FirstIsInteractive || settings.Ids.Count == 0)
            {
                return Guid.Empty;
            }
            return settings.Ids[0];
        }

        /// <summary>
        /// Hit tests the label rectangle of the first interactive marker in front-plane
        /// coordinates; it is false when there is no such marker.
        /// </summary>
        public bool MouseOverInteractiveMarkerLabel(Point mouseLocation)
        {
            SlaveMarker interactiveMarker = currentMarkers.Find(delegate (SlaveMarker x) { return x.Id == GetInteractiveMarkerDefinitionGuid(); });
            if (interactiveMarker == null)
            {
                return false;
            }
            Point p = mouseLocation - manager.LayoutManager.FrontPlaneOffset;
            Rectangle r = interactiveMarker.rText;
            return r.Contains(p);
        }

        /// <summary>
        /// Returns the visible large markers whose multiplier lies between -1 and 1 and which are
        /// not interactive, as stack values at their base positions; this leaves out harmonics,
        /// which carry ±2 or more. It is empty when collapsing is disabled or before the first
        /// Update.
        /// </summary>
        public List<StackMarkerValue> GetCollapsableMarkers()
        {
            if (settings.EnableCollapsedMarkers && visMarkers_large != null)
            {
                List<StackMarkerValue> result = new List<StackMarkerValue>();
                foreach (SlaveMarker m in visMarkers_large)
                {
                    if (m.HarmonicMultiplier <= 1 && m.HarmonicMultiplier >= -1 && !m.IsInteractive)
                    {
                        StackMarkerValue vm = new StackMarkerValue(m.baseFreq, m);
                        result.Add(vm);
                    }
                }
                return result;
            }
            return new List<StackMarkerValue>();
        }

        /// <summary>
        /// Clamps to the boundaries from GetAdditionalMarkerBoundaries, testing the maximum first.
        /// </summary>
        private double ApplyAdditionalMarkerBoundaries(double tickProposal)
        {
            double minBoundary, maxBoundary;
            GetAdditionalMarkerBoundaries(out minBoundary, out maxBoundary);
            if (tickProposal > maxBoundary)
            {
                return maxBoundary;
            }
            else if (tickProposal < minBoundary)
            {
                return minBoundary;
            }
            else
            {
                return tickProposal;
            }
        }

        /// <summary>
        /// The base range is [0, double.MaxValue], so negative proposals become 0.
        /// </summary>
        protected virtual void GetAdditionalMarkerBoundaries(out double minBoundary, out double maxBoundary)
        {
            // nothing here, the SpectrumSlaveMarkerManager implements its own OO behavior
            maxBoundary = double.MaxValue;
            minBoundary = 0.0;
        }

        /// <summary>
        /// Accessors for the popup value; they return NaN while no value is near the mouse.
        /// </summary>
        public double GetXMarkerValue()
        {
            if (valuePopup != null)
            {
                return valuePopup.x;
            }
            return double.NaN;
        }

        public double GetYMarkerValue()
        {
            if (valuePopup != null)
            {
                return valuePopup.y;
            }
            return double.NaN;
        }

        /// <summary>
        /// Returns long.MinValue without a popup value. With one, it returns the center time of the
        /// view's selected synchronized curve data, or int.MinValue when there is none.
        /// </summary>
        public long GetTMarkerValue()
        {
            if (valuePopup == null)
                return long.MinValue;

            CurveData curveDataOfInterest = manager.AllSlavesManager.View.GetSelectedSynchronizedCurveData();
            if (curveDataOfInterest != null)
            {
                return curveDataOfInterest.CenterTime;
            }

            return int.MinValue;
        }

        /// <summary>
        /// Describes the popup value's marker using its definition from the view. It is empty when
        /// there is no popup or the value's marker is not a SlaveMarker.
        /// </summary>
        public string GetMarkerDescriptionOfMarkerValue()
        {
            if (valuePopup == null)
            {
                return string.Empty;
            }

            SlaveMarker m = valuePopup.Marker as SlaveMarker;
            if (m == null)
            {
                return string.Empty;
            }

            Guid markerDefinitionGuid = valuePopup.Marker.GetGuid();
            MarkerDefinition markerDefinition = manager.View.GetMarkerSettings().GetMarkerDefinitionWithId(markerDefinitionGuid);

            return MarkerManager.GetMarkerDescriptionOfMarkerValue(valuePopup, markerDefinition, m.IsInteractive);
        }

        #endregion
    }
}
