/*
 * Builds, positions, labels and paints the frequency markers of a spectrum chart from a
 * MarkerSettings object. ApplySettings compares new settings with the current ones and, on any
 * visible difference, rebuilds the main markers (interactive, tracking, tracking fundamental,
 * static) and their harmonic and sideband submarkers in sorted lists. Update then runs, in order,
 * UpdateFrequencies, the visibility pass, per-curve values, pixels, labels, layout flips and
 * overlap removal. PaintMarkers and OnPaintPopup draw the results; the mouse and keyboard methods
 * move markers by writing new values into settings and markers and then calling Update. Speed and
 * sideband-offset channel references live in index-aligned list pairs that the UpdateChannelInfo
 * methods maintain and Dispose releases.
 */
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.FFT.Managed;
using qualelia.Utility;
using qualelia.View.FFT.Forms;
using qualelia.View.FFT.Tracking;
using qualelia.View.Utility;
using cytaRio.Shared.Inspectra;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DoubleEx = qualelia.View.Utility.DoubleEx;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Owns the current MarkerSettings and every marker list derived from it. It supplies the
    /// collapsible fundamentals to the stack layer through GetCollapsableMarkers.
    /// </summary>
    public class MarkerManager : IGetCollapsableMarkers
    {
        #region sub classes

        /// <summary>
        /// Describes a request to create Number submarkers for one parent marker. CreateSubMarkers
        /// reads it, and the Collapsed flag is copied from the parent's definition.
        /// </summary>
        private class SubMarkerInfo
        {
            public readonly Marker Parent;
            public readonly int Number;
            public readonly bool Collapsed;

            public SubMarkerInfo(Marker parent, int number, bool collapsed)
            {
                this.Parent = parent;
                this.Number = number;
                this.Collapsed = collapsed;
            }

            /// <summary>
            /// Maps the parent's type to the matching submarker type. A ConfiguredMarker parent
            /// falls through to the else branch, so static harmonics and sidebands keep the
            /// ConfiguredMarker type.
            /// </summary>
            public MarkerType MarkerType
            {
                get
                {
                    if (Parent.MarkerType == qualelia.View.FFT.MarkerType.InteractiveMainMarker)
                        return qualelia.View.FFT.MarkerType.InteractiveMainSubMarker;
                    else if (Parent.MarkerType == qualelia.View.FFT.MarkerType.TrackingMainMarker)
                        return qualelia.View.FFT.MarkerType.TrackingMainSubMarker;
                    else if (Parent.MarkerType == qualelia.View.FFT.MarkerType.TrackingFundamentalMarker)
                        return qualelia.View.FFT.MarkerType.TrackingFundamentalSubmarker;
                    else
                        return Parent.MarkerType;
                }
            }
        }

        #endregion

        #region constants

        /// <summary>
        /// markers shall be able to be dragged and dropped by the gripper in the top and bottom lines.
        /// these are the pixel heights of those grippers
        /// </summary>
        private const int GripperHeight = 11;

        /// <summary>
        /// Lower bound that MoveStaticMarker applies to a dragged target value, so the factor it
        /// derives stays above zero.
        /// </summary>
        public const double MinMarkerTickValue = 1e-06;

        #endregion

        #region members

        #region general menu items

        /// <summary>
        /// The settings currently applied. ApplySettings replaces it with the new object. Several
        /// move methods and ChangeTrackingWidth also write single values into it directly, without
        /// going through ApplySettings.
        /// </summary>
        private MarkerSettings settings;
        /// <summary>
        /// Index i here belongs to index i of iSpeedList. UpdateChannelInfoFundamental adds and
        /// removes entries in both lists together, and GetSpeed relies on that alignment.
        /// </summary>
        private List<IDataRetriever> speedBufferList;
        private List<IChannelInfo2> iSpeedList;
        /// <summary>
        /// Kept index-aligned with iSidebandOffsetList by UpdateChannelInfoSidebandOffset.
        /// GetSidebandOffset(DynValueSettings, ...) reads the average from here through
        /// GetSidebandOffsetIndex.
        /// </summary>
        private List<IDataRetriever> sidebandOffsetBufferList;
        private List<IChannelInfo2> iSidebandOffsetList;
        /// <summary>
        /// When true, markers are painted through olwMarkers and move methods skip
        /// Manager.Chart.Invalidate. When false, the chart itself is repainted after every change.
        /// </summary>
        private bool useOverlay;
        /// <summary>
        /// Overlay that shows the nearest marker value popup. UpdateValueLabels sets its bounds,
        /// and InvalidatePopup toggles its visibility.
        /// </summary>
        private readonly OverlayWindow olwPopup;
        /// <summary>
        /// Overlay that PaintMarkers draws on through OnPaintMarkers. UpdateBounds sizes it to the
        /// chart, and UseOverlay shows or hides it.
        /// </summary>
        private readonly OverlayWindow olwMarkers;
        /// <summary>
        /// Holds one main marker per active definition that ApplySettings built. Submarkers carry
        /// their parent's Id, and GetCurrentMarkerWithId resolves them back to the entry here.
        /// </summary>
        private readonly List<Marker> currentMarkers;

        #endregion

        #region sorted markers

        // sorted list contain markers and submarkers

        /// <summary>drawn on the below side, sorted from 1(top) to n(bottom)</summary>
        private readonly List<Marker> below;
        /// <summary>drawn on the above side, sorted from 1(top) to n(bottom)</summary>
        private readonly List<Marker> above;
        /// <summary>drawn on the below side, sorted from 1(top) to n(bottom)</summary>
        private readonly List<Marker> sideBelow;
        /// <summary>drawn on the above side, sorted from 1(top) to n(bottom)</summary>
        private readonly List<Marker> sideAbove;

        /// <summary>concatenated from sideBelow, sideAbove, below, above, currentMarkers</summary>
        private readonly List<Marker> markers;

        /// <summary>only sidebands</summary>
        private readonly List<Marker> markers_small;

        /// <summary>main markers + submarkers</summary>
        private readonly List<Marker> markers_large;

        #endregion

        #region values and precomputed

        /// <summary>
        /// Curves that have marker values. Entry n lines up with entry n of valueAlign, valueList
        /// and valueListWithAllRecords, because UpdateValuesAndPixelValues always appends to all
        /// four together.
        /// </summary>
        private List<Curve> valueCurves;
        /// <summary>
        /// Orientation that each curve's value locations currently use. ApplyLayout swaps X and Y
        /// only when this differs from the tick alignment, so a location is never swapped twice.
        /// </summary>
        private List<Orientation> valueAlign;
        /// <summary>
        /// Per curve, the marker values of the front record (PlaneCountSetting - 1), copied out of
        /// the front-record dictionary.
        /// </summary>
        private List<List<MarkerValue>> valueList;
        /// <summary>
        /// A dictionary holds only markers that produced a value for that record, so a missing key
        /// means no value rather than an error.
        /// </summary>
        private List<List<Dictionary<Marker, MarkerValue>>> valueListWithAllRecords; //first index, curve index. second index: record index

        /// <summary>
        /// Popup state filled by UpdateNearestMarkerValue. recordNrPopup is -1 when no marker value
        /// lies within 20 pixels of the mouse.
        /// </summary>
        private Curve curvePopup;
        private MarkerValue valuePopup;
        private int recordNrPopup;

        #endregion

        #region stacked markers

        /// <summary>
        /// Registered with Manager.StackManager in the constructor. Paint, hover and drag code ask
        /// it for the pixel shift of stacked triangles.
        /// </summary>
        private readonly MarkerTriangleStackLayer markerStackLayer;
        #endregion

        #region visible markers

        /// <summary>
        /// Endpoints of the sideband span lines, index-aligned with sideMinAndMaxMarkers. The Min
        /// lists hold points at y1g and the Max lists points at y2g; suffix 1 is the x of the
        /// lowest sideband and suffix 2 the x of the highest.
        /// </summary>
        private readonly List<Point> sideMax1;
        private readonly List<Point> sideMax2;
        private readonly List<Point> sideMin1;
        private readonly List<Point> sideMin2;
        /// <summary>
        /// Main markers whose outermost sidebands overlap the visible tick range. PaintMarkers
        /// draws entry i with the four point lists at index i.
        /// </summary>
        private readonly List<Marker> sideMinAndMaxMarkers;

        /// <summary>
        /// Markers whose front tick frequency lies in the current tick scale. The list stays empty
        /// when HideMarkerFrontLines is set, which suppresses lines and labels while values are
        /// still computed.
        /// </summary>
        private List<Marker> visMarkers;
        private List<Marker> visMarkers_small;
        private List<Marker> visMarkers_large;
        /// <summary>
        /// Markers that have at least one record inside the tick scale, or that a slave requested.
        /// UpdateValuesAndPixelValues computes curve values only for these.
        /// </summary>
        private readonly List<Marker> visMarkers_forValues;

        #endregion

        #region hide popup

        /// <summary>
        /// Set through TemporarilyHidePopup. While true, InvalidatePopup keeps the popup overlay
        /// hidden.
        /// </summary>
        private bool temporarilyHidePopup;

        #endregion

        #region dor GUI with FreqMarkerList

        /// <summary>Store the ids of the markers that can be drawn</summary>
        private readonly List<Guid> markerIdsThatCanBeDrawn = new List<Guid>();

        #endregion

        #region hovered markers support

        /// <summary>Store the markers which are mouse hovered. (at any time it should be 0 or 1 markers. If it is multiple the order of this is from first to last</summary>
        private readonly List<Guid> highlightedMarkerIds = new List<Guid>();

        #endregion

        #endregion

        #region constructor

        /// <summary>
        /// Creates every list empty and both overlays invisible with empty bounds; UpdateBounds
        /// sizes olwMarkers later. The stack layer is created last because it takes this instance.
        /// </summary>
        public MarkerManager(Manager manager)
        {
            this.Manager = manager;

            this.speedBufferList = new List<IDataRetriever>();
            this.sidebandOffsetBufferList = new List<IDataRetriever>();
            this.iSpeedList = new List<IChannelInfo2>();
            this.iSidebandOffsetList = new List<IChannelInfo2>();
            // The interactive marker starts inactive and gets the resource marker color, whatever
            // mode the settings were built for.
            this.settings = new MarkerSettings(manager.View.Mode);
            this.settings.InteractiveMarkerDefinition.Active = false;
            this.settings.InteractiveMarkerDefinition.Color = manager.Res.markerColor;

            // The popup overlay gets a higher priority value than the markers overlay. Both paint
            // callbacks are bound here once.
            this.olwMarkers = manager.OlwManager.CreateOverlayWindow(Rectangle.Empty, this.OnPaintMarkers, (int)OverlayPriority.Medium);
            this.olwMarkers.Visible = false;
            this.olwPopup = manager.OlwManager.CreateOverlayWindow(Rectangle.Empty, this.OnPaintPopup, (int)OverlayPriority.High);
            this.olwPopup.Visible = false;

            this.currentMarkers = new List<Marker>();

            this.below = new List<Marker>();
            this.above = new List<Marker>();
            this.sideBelow = new List<Marker>();
            this.sideAbove = new List<Marker>();
            this.markers = new List<Marker>();
            this.visMarkers = new List<Marker>();
            this.visMarkers_forValues = new List<Marker>();
            this.markers_small = new List<Marker>();
            this.markers_large = new List<Marker>();

            this.valueList = new List<List<MarkerValue>>();
            this.valueListWithAllRecords = new List<List<Dictionary<Marker, MarkerValue>>>();
            this.valueAlign = new List<Orientation>();
            this.valueCurves = new List<Curve>();

            this.sideMax1 = new List<Point>();
            this.sideMax2 = new List<Point>();
            this.sideMin1 = new List<Point>();
            this.sideMin2 = new List<Point>();
            this.sideMinAndMaxMarkers = new List<Marker>();

            this.valuePopup = null;

            // The layer receives this manager so it can call back into GetCollapsableMarkers.
            this.markerStackLayer = new MarkerTriangleStackLayer(this);
            manager.StackManager.AddLayer(this.markerStackLayer);
        }

        /// <summary>
        /// Releases the provider reference of every fundamental and sideband-offset channel, one id
        /// per call. The lists themselves are left as they are.
        /// </summary>
        public void Dispose()
        {
            foreach (IChannelInfo2 ici in this.iSpeedList)
                this.Manager.View.Provider.RemoveReferences(new string[] { ici.Id });
            foreach (IChannelInfo2 ici in this.iSidebandOffsetList)
                this.Manager.View.Provider.RemoveReferences(new string[] { ici.Id });
        }

        #endregion

        #region methods

        /// <summary>
        /// Exposes the definition object of the current settings; it is not a clone.
        /// </summary>
        public MarkerDefinition TrackingFundamentalMarkerDefinition
        {
            get
            {
                return this.settings.TrackingFundamentalMarkerDefinition;
            }
        }

        public int TrackingWidth => settings.TrackingWidth;

        public bool HideMarkerFrontLines => settings.HideMarkerFrontLines;

        public bool HideMarkerDots => settings.HideMarkerDots;

        /// <summary>
        /// Returns a clone so that callers can modify it and pass it to ApplySettings, which
        /// compares it against the unchanged current settings.
        /// </summary>
        public MarkerSettings CreateSettings()
        {
            return this.settings.Clone();
        }

        /// <summary>
        /// Appends Number markers per info in input order, so each parent's submarkers sit next to
        /// each other. UpdateFrequencies depends on that grouping to restart its counter when the
        /// parent changes.
        /// </summary>
        private void CreateSubMarkers(List<Marker> markerListToApplyTo, List<SubMarkerInfo> information, DashStyle dashStyle, bool bold)
        {
            foreach (SubMarkerInfo smi in information)
            {
                Marker parent = smi.Parent;
                for (int i = 0; i < smi.Number; ++i)
                {
                    // The submarker takes the parent's Id, so definition and main-marker lookups
                    // by Id resolve to the parent.
                    Marker m = new Marker(this, parent.Id, smi.Collapsed, smi.MarkerType, false);
                    m.IsInspectra = parent.IsInspectra;
                    m.Color = parent.Color;
                    m.DashStyle = dashStyle;
                    m.Bold = bold;
                    markerListToApplyTo.Add(m);
                }
            }
        }

        /// <summary>
        /// Diffs newSettings against the current settings to decide whether to rebuild. It updates
        /// the channel references, swaps the settings in, and on change recreates all markers and
        /// runs Update. Callers must then run the returned actions and managerUpdatedObject through
        /// Manager.PerformActions and View.ManagerUpdated.
        /// </summary>
        public void ApplySettings(MarkerSettings newSettings, SettingsActions actions, ManagerUpdatedObject managerUpdatedObject)
        {
            // CheckMarkerOrderUnits can reset order and sideband units in newSettings to TickUnit.
            // This happens before the comparison, so the normalized units are what get compared
            // and stored.
            Curve syncCurve = this.Manager.AcManager.GetSynchronizationCurve();
            if (syncCurve != null)
            {
                CheckMarkerOrderUnits(syncCurve.CreateSettings(), this.Manager.MainInputMode, newSettings);
            }

            // After this line and the next check, StaticMarkersEnabled equals
            // HasActiveStaticMarkers(), whatever the caller passed in.
            newSettings.StaticMarkersEnabled = true; // static markers are now always enabled/ not belonging to an individual fft function

            // if static markers are true but there is no active static marker, just set it to false
            if (newSettings.StaticMarkersEnabled && !newSettings.HasActiveStaticMarkers())
                newSettings.StaticMarkersEnabled = false;

            // bToUpdate collects every difference that needs a rebuild. bChangedMarkerList marks
            // the subset that also changes which markers exist, and that subset raises
            // FireMarkersChanged.
            bool bToUpdate = false;
            bool bChangedMarkerList = false; // whether the list of visially present markers was changed (no color, offset change)
            // True when the enabled flag flips, which with the normalization above means active
            // static markers appeared or disappeared.
            bool bChangedInspectra = !(this.settings.StaticMarkersEnabled == newSettings.StaticMarkersEnabled); // inspectra markers != static markers

            // Each line ORs one field comparison into bToUpdate. Adding a new visual setting
            // requires one more line like these, or that setting will not trigger a rebuild.
            bToUpdate = this.settings.MarkerFactorManualMovement != newSettings.MarkerFactorManualMovement || bToUpdate;
            bToUpdate = this.settings.ConnectMarkerDots != newSettings.ConnectMarkerDots || bToUpdate;
            bToUpdate = this.settings.HideMarkerDots != newSettings.HideMarkerDots || bToUpdate;
            bToUpdate = this.settings.HideMarkerFrontLines != newSettings.HideMarkerFrontLines || bToUpdate;
            bToUpdate = this.settings.EnableCollapsedMarkers != newSettings.EnableCollapsedMarkers || bToUpdate;
            bToUpdate = this.settings.EnableFactoredLabelingForHarmonics != newSettings.EnableFactoredLabelingForHarmonics || bToUpdate;
            bToUpdate = this.settings.ShowSidebandLabels != newSettings.ShowSidebandLabels || bToUpdate;
            bToUpdate |= bChangedInspectra;
            bToUpdate = bToUpdate || !this.settings.InteractiveMarkerDefinition.EqualsNotOverride(newSettings.InteractiveMarkerDefinition);
            bToUpdate = bToUpdate || !this.settings.TrackingMarkerDefinition.EqualsNotOverride(newSettings.TrackingMarkerDefinition);
            bToUpdate = bToUpdate || !this.settings.TrackingFundamentalMarkerDefinition.EqualsNotOverride(newSettings.TrackingFundamentalMarkerDefinition);

            bToUpdate = this.settings.ShowHarmonicLabelsInteractive != newSettings.ShowHarmonicLabelsInteractive || bToUpdate;
            bToUpdate = this.settings.ShowHarmonicsInteractive != newSettings.ShowHarmonicsInteractive || bToUpdate;
            bToUpdate = this.settings.ShowSidebandsInteractive != newSettings.ShowSidebandsInteractive || bToUpdate;
            bToUpdate = this.settings.ShowMarkerLabelInteractive != newSettings.ShowMarkerLabelInteractive || bToUpdate;

            bToUpdate = this.settings.ShowHarmonicLabelsTracking != newSettings.ShowHarmonicLabelsTracking || bToUpdate;
            bToUpdate = this.settings.ShowHarmonicsTracking != newSettings.ShowHarmonicsTracking || bToUpdate;
            bToUpdate = this.settings.ShowHarmonicLabelsFundamentalTracking != newSettings.ShowHarmonicLabelsFundamentalTracking || bToUpdate;
            bToUpdate = this.settings.ShowHarmonicsFundamentalTracking != newSettings.ShowHarmonicsFundamentalTracking || bToUpdate;
            bToUpdate = this.settings.ShowMarkerLabelTracking != newSettings.ShowMarkerLabelTracking || bToUpdate;
            bToUpdate = this.settings.TrackingWidth != newSettings.TrackingWidth || bToUpdate;

            bToUpdate = this.settings.ShowHarmonicLabels != newSettings.ShowHarmonicLabels || bToUpdate;
            bToUpdate = this.settings.ShowMarkerLabel != newSettings.ShowMarkerLabel || bToUpdate;
            bToUpdate = this.settings.ShowXValueInMarkerLabel != newSettings.ShowXValueInMarkerLabel || bToUpdate;
            bToUpdate = this.settings.ShowFactorInMarkerLabel != newSettings.ShowFactorInMarkerLabel || bToUpdate;

            bToUpdate = this.settings.BoldFundamental != newSettings.BoldFundamental || bToUpdate;
            bToUpdate = this.settings.BoldHarmonics != newSettings.BoldHarmonics || bToUpdate;
            bToUpdate = this.settings.BoldSidebands != newSettings.BoldSidebands || bToUpdate;
            bToUpdate = this.settings.DashStyleFundamental != newSettings.DashStyleFundamental || bToUpdate;
            bToUpdate = this.settings.DashStyleHarmonics != newSettings.DashStyleHarmonics || bToUpdate;
            bToUpdate = this.settings.DashStyleSidebands != newSettings.DashStyleSidebands || bToUpdate;
            // Definition-level changes in the static list raise this flag further below. Style or
            // label changes only set bToUpdate.
            bChangedMarkerList = bChangedInspectra; //the inspectra markers were added or removed

            // first find out if the amount of static markers changed, then check each individually
            if (this.settings.StaticMarkerDefinitions.Count != newSettings.StaticMarkerDefinitions.Count)
            {
                bToUpdate = true;
                bChangedMarkerList = true;
            }
            else
            {
                //alright both list have the same amount of items, so we can continue
                for (int i = 0; i < this.settings.StaticMarkerDefinitions.Count; ++i)
                {
                    if (!this.settings.StaticMarkerDefinitions[i].EqualsNotOverride(newSettings.StaticMarkerDefinitions[i]))
                    {
                        bToUpdate = true;
                        bChangedMarkerList = true;
                        break;
                    }
                }
            }

            // Must run before the assignment below, because this.settings still holds the old
            // settings here. Any difference in referenced channel ids asks the caller to clear
            // offline data.
            if (!RequiredChannelsEqual(settings, newSettings))
            {
                actions.clearAllDataOffline = true;
            }

            // Everything below reads this.settings, so the new settings take effect from here on.
            this.settings = newSettings;

            // Channel references follow the interactive and static definitions only. The tracking
            // definitions are not passed on.
            List<MarkerDefinition> md = new List<MarkerDefinition>();
            md.Add(newSettings.InteractiveMarkerDefinition);
            md.AddRange(newSettings.StaticMarkerDefinitions);

            // Runs even when nothing visual changed, so a changed channel id still gains or drops
            // its provider reference.
            this.UpdateChannelInfoFundamental(md);
            this.UpdateChannelInfoSidebandOffset(md);
            if (bToUpdate)
            {
                // Read before currentMarkers is cleared: the TrackingData getter searches
                // currentMarkers and would return null afterwards. The value is put back on the
                // new tracking marker below.
                TrackingData trackingData = TrackingData;

                // All markers are recreated, so any Marker reference held outside this class from
                // an earlier pass no longer takes part in updates.
                this.markers.Clear();
                this.markers_small.Clear();
                this.markers_large.Clear();
                this.currentMarkers.Clear();
                this.below.Clear();
                this.above.Clear();
                this.sideAbove.Clear();
                this.sideBelow.Clear();

                // The sideBands requests are used twice below, once for each side, so a
                // SidebandCount of n yields n markers below and n above the fundamental.
                List<SubMarkerInfo> markersBelow = new List<SubMarkerInfo>();
                List<SubMarkerInfo> markersAbove = new List<SubMarkerInfo>();
                List<SubMarkerInfo> sideBands = new List<SubMarkerInfo>();

                if (this.settings.InteractiveMarkerDefinition.Active && this.settings.InteractiveMarkerDefinition.Active)
                {
                    //add interactive marker stuff
                    Marker m = new Marker(this, this.settings.InteractiveMarkerDefinition.Id, false, MarkerType.InteractiveMainMarker, true);
                    m.DashStyle = this.settings.DashStyleFundamental;
                    m.Bold = this.settings.BoldFundamental;
                    m.showText = this.settings.ShowMarkerLabelInteractive;
                    m.FundamentalFrequency = this.settings.InteractiveMarkerDefinition.Freq.Clone();
                    m.Factor = this.settings.InteractiveMarkerDefinition.Factor;
                    // Main markers carry no offset. GetSidebandOffset(Marker, ...) returns 0 for
                    // non-sideband markers, and UpdateFrequencies only sets offsets on sideband
                    // markers.
                    m.OffSet = new DynValueSettings(0.0);
                    m.OffsetFactor = 0.0;
                    m.Mode = this.settings.InteractiveMarkerDefinition.Mode;
                    m.Color = this.settings.InteractiveMarkerDefinition.Color;

                    // The definition's Collapsed flag is handed to each submarker, so harmonics
                    // and sidebands collapse together with their parent.
                    bool cYarker = this.settings.InteractiveMarkerDefinition.Collapsed;
                    // Harmonic submarkers exist only while ShowHarmonicsInteractive is set.
                    // Switching the flag off removes them rather than just hiding them.
                    if (this.settings.ShowHarmonicsInteractive)
                    {
                        //visual harmonics
                        if (this.settings.InteractiveMarkerDefinition.HarmonicBelow > 0)
                            markersBelow.Add(new SubMarkerInfo(m, this.settings.InteractiveMarkerDefinition.HarmonicBelow, cYarker));       // add below
                        if (this.settings.InteractiveMarkerDefinition.HarmonicAbove > 0)
                            markersAbove.Add(new SubMarkerInfo(m, this.settings.InteractiveMarkerDefinition.HarmonicAbove, cYarker));       // add above
                    }

                    // Only the interactive and static markers get sidebands; neither tracking
                    // block adds sideband requests.
                    if (this.settings.ShowSidebandsInteractive && this.settings.InteractiveMarkerDefinition.SidebandCount > 0)
                        sideBands.Add(new SubMarkerInfo(m, this.settings.InteractiveMarkerDefinition.SidebandCount, cYarker));       // add sidebands

                    this.currentMarkers.Add(m);
                }

                // The tracking marker's frequency is zero and its factor 1 because GetTickFreq
                // reads its position from TrackingData.GetFreq, not from FundamentalFrequency.
                if (this.settings.TrackingMarkerDefinition.Active)
                {
                    //add tracking stuff
                    Marker m = new Marker(this, this.settings.TrackingMarkerDefinition.Id, false, MarkerType.TrackingMainMarker, false);
                    m.DashStyle = this.settings.DashStyleFundamental;
                    m.Bold = this.settings.BoldFundamental;
                    m.showText = this.settings.ShowMarkerLabelTracking;
                    m.FundamentalFrequency = new DynValueSettings(0.0);
                    m.Factor = 1.0;
                    m.OffSet = new DynValueSettings(0.0);
                    m.OffsetFactor = 0.0;
                    m.Mode = this.settings.TrackingMarkerDefinition.Mode;
                    m.Color = this.settings.TrackingMarkerDefinition.Color;
                    // Keeps the tracking points gathered before the rebuild.
                    if (trackingData != null)
                        m.TrackingData = trackingData;

                    if (this.settings.ShowHarmonicsTracking)
                    {
                        //visual harmonics
                        if (this.settings.TrackingMarkerDefinition.HarmonicBelow > 0)
                            markersBelow.Add(new SubMarkerInfo(m, this.settings.TrackingMarkerDefinition.HarmonicBelow, false));       // add below
                        if (this.settings.TrackingMarkerDefinition.HarmonicAbove > 0)
                            markersAbove.Add(new SubMarkerInfo(m, this.settings.TrackingMarkerDefinition.HarmonicAbove, false));       // add above
                    }

                    this.currentMarkers.Add(m);
                }

                // Built only while the main tracking marker is active too. GetTickFreq multiplies
                // the manager's TrackingData, which comes from the main tracking marker, by this
                // marker's Factor.
                if (this.settings.TrackingMarkerDefinition.Active && this.settings.TrackingFundamentalMarkerDefinition.Active)
                {
                    //add tracking stuff
                    Marker m = new Marker(this, this.settings.TrackingFundamentalMarkerDefinition.Id, false, MarkerType.TrackingFundamentalMarker, false);
                    m.DashStyle = this.settings.DashStyleFundamental;
                    m.Bold = this.settings.BoldFundamental;
                    m.showText = this.settings.ShowMarkerLabelTracking;
                    m.FundamentalFrequency = new DynValueSettings(0.0);
                    m.Factor = this.settings.TrackingFundamentalMarkerDefinition.Factor;
                    m.OffSet = new DynValueSettings(0.0);
                    m.OffsetFactor = 0.0;
                    m.Mode = this.settings.TrackingFundamentalMarkerDefinition.Mode;
                    m.Color = this.settings.TrackingFundamentalMarkerDefinition.Color;

                    if (this.settings.ShowHarmonicsFundamentalTracking)
                    {
                        //visual harmonics
                        if (this.settings.TrackingFundamentalMarkerDefinition.HarmonicBelow > 0)
                            markersBelow.Add(new SubMarkerInfo(m, this.settings.TrackingFundamentalMarkerDefinition.HarmonicBelow, false));       // add below
                        if (this.settings.TrackingFundamentalMarkerDefinition.HarmonicAbove > 0)
                            markersAbove.Add(new SubMarkerInfo(m, this.settings.TrackingFundamentalMarkerDefinition.HarmonicAbove, false));       // add above
                    }

                    this.currentMarkers.Add(m);
                }

                // Static markers are skipped as a group when the normalized enabled flag is false.
                if (this.settings.StaticMarkersEnabled)
                {
                    foreach (MarkerDefinition md2 in this.settings.StaticMarkerDefinitions)
                    {
                        if (md2.Active)
                        {
                            // In contour layout only markers not tied to a curve, or tied to the
                            // synchronization curve, are created; the others get no Marker object
                            // at all.
                            if (!Manager.LayoutManager.Contour || md2.CurveGuid == Guid.Empty || this.Manager.AcManager.SynchronizationCurveId == md2.CurveGuid)
                            {
                                Marker m = new Marker(this, md2.Id, md2.Collapsed, MarkerType.ConfiguredMarker, true);
                                // Marks both kinds of curve-linked definitions.
                                // MouseOverNonInteractiveMovableMarker checks this flag to exclude
                                // them from dragging.
                                m.IsInspectra = md2.IsNonLinkedInspectraMarker() || md2.IsLinkedInspectraMarker();
                                m.Bold = this.settings.BoldFundamental;
                                m.DashStyle = this.settings.DashStyleFundamental;
                                m.showText = this.settings.ShowMarkerLabel;
                                m.FundamentalFrequency = md2.Freq.Clone();
                                m.Factor = md2.Factor;
                                m.OffSet = new DynValueSettings(0.0);
                                m.OffsetFactor = 0.0;
                                m.Mode = md2.Mode;
                                m.Color = md2.Color;

                                bool cYarker = md2.Collapsed;
                                if (md2.HarmonicBelow > 0)
                                    markersBelow.Add(new SubMarkerInfo(m, md2.HarmonicBelow, cYarker));       // add below
                                if (md2.HarmonicAbove > 0)
                                    markersAbove.Add(new SubMarkerInfo(m, md2.HarmonicAbove, cYarker));       // add above
                                if (md2.SidebandCount > 0)
                                    sideBands.Add(new SubMarkerInfo(m, md2.SidebandCount, cYarker));       // add sidebands

                                this.currentMarkers.Add(m);
                            }
                        }
                    }
                }

                // The harmonic submarkers take the harmonics style instead of the fundamental
                // style set on the parent.
                CreateSubMarkers(below, markersBelow, this.settings.DashStyleHarmonics, this.settings.BoldHarmonics);
                CreateSubMarkers(above, markersAbove, this.settings.DashStyleHarmonics, this.settings.BoldHarmonics);
                // Label visibility is chosen per submarker type, so interactive, tracking and
                // tracking-fundamental harmonics follow their own label flags and static ones
                // follow ShowHarmonicLabels.
                List<Marker> harmonicMarkers = new List<Marker>();
                harmonicMarkers.AddRange(below);
                harmonicMarkers.AddRange(above);
                foreach (Marker m in harmonicMarkers)
                {
                    if (m.MarkerType == MarkerType.InteractiveMainSubMarker)
                        m.showText = settings.ShowHarmonicLabelsInteractive;
                    else if (m.MarkerType == MarkerType.TrackingMainSubMarker)
                        m.showText = settings.ShowHarmonicLabelsTracking;
                    else if (m.MarkerType == MarkerType.TrackingFundamentalSubmarker)
                        m.showText = settings.ShowHarmonicLabelsFundamentalTracking;
                    else
                        m.showText = settings.ShowHarmonicLabels;
                }

                // The same requests fill both sides; UpdateFrequencies later gives sideBelow
                // negative multipliers and sideAbove positive ones.
                CreateSubMarkers(sideBelow, sideBands, this.settings.DashStyleSidebands, this.settings.BoldSidebands);
                CreateSubMarkers(sideAbove, sideBands, this.settings.DashStyleSidebands, this.settings.BoldSidebands);
                foreach (Marker m in sideBelow)
                    m.showText = this.settings.ShowSidebandLabels;
                foreach (Marker m in sideAbove)
                    m.showText = this.settings.ShowSidebandLabels;

                //create concatenated sortedlists
                this.markers_small.AddRange(this.sideBelow);
                this.markers_small.AddRange(this.sideAbove);
                this.markers_large.AddRange(this.below);
                this.markers_large.AddRange(this.above);
                this.markers_large.AddRange(this.currentMarkers);

                this.markers.AddRange(markers_small);
                this.markers.AddRange(markers_large);

                // Recomputes geometry for the new lists before listeners are told that the markers
                // changed.
                this.Update();

                if (bChangedMarkerList)
                    this.Manager.View.FireMarkersChanged();

                // Tells the caller that a repaint is needed and that this manager's state changed.
                actions.invalidateMarkers = true;
                managerUpdatedObject.MarkerManager = true;
            }

            // Only a change that needed a rebuild makes the slaves recheck their slice and scatter
            // markers. The toolbar refresh below always runs.
            if (bToUpdate)
                this.Manager.View.AllSlavesManager.CheckSliceAndScatterMarkers();
            this.Manager.View.UpdateTextboxAndMultiplierInToolbar();
            this.Manager.View.UpdateTrackingWidthItem();
        }

        /// <summary>
        /// Compares the sets of fundamental and sideband channel ids over the enabled definitions,
        /// ignoring order and duplicates. For example, {a, b} from old and {b, a, a} from new are
        /// equal.
        /// </summary>
        private bool RequiredChannelsEqual(MarkerSettings oldSettings, MarkerSettings newSettings)
        {
            HashSet<string> oldIds = new HashSet<string>();
            HashSet<string> newIds = new HashSet<string>();
            AddRequiredIds(oldSettings.AllCurrentEnabledMarkerDefinitions, oldIds);
            AddRequiredIds(newSettings.AllCurrentEnabledMarkerDefinitions, newIds);
            return oldIds.SetEquals(newIds);
        }

        /// <summary>
        /// Ids that are null or empty belong to static values and are skipped, so switching between
        /// two static values never changes the set.
        /// </summary>
        private static void AddRequiredIds(List<MarkerDefinition> markerDefinitions, HashSet<string> ids)
        {
            foreach (var md in markerDefinitions)
            {
                string id = md.Freq.ChannelId;
                if (!string.IsNullOrEmpty(id))
                    ids.Add(id);

                id = md.SidebandOffset.ChannelId;
                if (!string.IsNullOrEmpty(id))
                    ids.Add(id);
            }
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            this.settings.SaveToXml(xmlOut);
        }

        /// <summary>
        /// HGAP pads each label's width and places a label left of its line; VGAP is the extra step
        /// RemoveFreqOverlap adds when pushing a label. Contour layout uses 10 for both, the other
        /// layouts 5 and 2.
        /// </summary>
        public const int HGAPNonContour = 5;
        public const int VGAPNonContour = 2;
        public const int HGAPContour = 10;
        public const int VGAPContour = 10;
        public int HGAP => this.Manager.LayoutManager.LayoutMode == LayoutMode.Contour ? HGAPContour : HGAPNonContour;
        public int VGAP => this.Manager.LayoutManager.LayoutMode == LayoutMode.Contour ? VGAPContour : VGAPNonContour;

        /// <summary>
        /// Goes through the usual clone, modify, ApplySettings, PerformActions and ManagerUpdated
        /// sequence, so the change gets the same diffing and notification as a settings dialog.
        /// </summary>
        internal void ChangeTrackingEnabled(bool bEnable)
        {
            MarkerSettings settings = this.CreateSettings();
            settings.TrackingMarkerDefinition.Active = bEnable;
            SettingsActions actions = new SettingsActions(false, false);
            ManagerUpdatedObject managerUpdatedObject = new ManagerUpdatedObject(false);
            this.ApplySettings(settings, actions, managerUpdatedObject);
            this.Manager.PerformActions(actions);
            this.Manager.View.ManagerUpdated(managerUpdatedObject);
            // ApplySettings builds the tracking fundamental marker only while the main tracking
            // marker is active, so disabling tracking also removes it, which this event reports.
            if (!bEnable)
            {
                //the fundamental tracking marker was de activated together with the main tracking marker
                this.Manager.View.FireFundamentalTrackingMarkerChanged();
            }
        }
        /// <summary>
        /// Null when there is no tracking marker, or when the marker carries no data.
        /// </summary>
        public TrackingData TrackingData => this.TrackingMarker?.TrackingData;

        /// <summary>
        /// List.Find returns the first match or null; ApplySettings adds at most one marker of this
        /// type.
        /// </summary>
        public Marker TrackingMarker => this.currentMarkers.Find(x => x.MarkerType == MarkerType.TrackingMainMarker);

        public Marker TrackingFundamentalMarker => this.currentMarkers.Find(x => x.MarkerType == MarkerType.TrackingFundamentalMarker);

        /// <summary>
        /// returns the guid of the interactive marker. This is used by the slaves to determine which marker we are talking about
        /// </summary>
        public Guid InteractiveMarkerId => this.settings.InteractiveMarkerDefinition.Id;

        /// <summary>
        /// Compares against the definition Id even when that definition is inactive.
        /// </summary>
        public bool IsInteractiveMarkerId(Guid id)
        {
            return this.settings.InteractiveMarkerDefinition.Id == id;
        }

        public bool IsMainTrackingMarkerId(Guid id)
        {
            return this.settings.TrackingMarkerDefinition.Id == id;
        }

        public bool IsFundamentalTrackingMarkerId(Guid id)
        {
            return this.settings.TrackingFundamentalMarkerDefinition.Id == id;
        }

        /// <summary>
        /// Any id that is none of the three special definitions, an unknown id included, is
        /// reported as ConfiguredMarker.
        /// </summary>
        public MarkerType GetMainMarkerType(Guid id)
        {
            if (this.IsInteractiveMarkerId(id))
                return MarkerType.InteractiveMainMarker;
            else if (this.IsMainTrackingMarkerId(id))
                return MarkerType.TrackingMainMarker;
            else if (this.IsFundamentalTrackingMarkerId(id))
                return MarkerType.TrackingFundamentalMarker;
            else
                return MarkerType.ConfiguredMarker;
        }

        public Manager Manager { get; }

        /// <summary>
        /// Return the user seeting for the use of collapsed markers.
        /// </summary>
        public bool EnableCollapsedMarkers => this.settings.EnableCollapsedMarkers;

        /// <summary>
        /// getter and setter for showing/hiding all markers.
        /// </summary>
        public bool HideTemporarily
        {
            // Writes straight into settings without ApplySettings. PaintMarkers and OnPaintPopup
            // check the flag, so the caller has to trigger a repaint.
            get => this.settings.HideTemporarily;
            set => this.settings.HideTemporarily = value;
        }

        /// <summary>
        /// Returns whether the interactive marker, the tracking, or a static marker is currently enabled
        /// </summary>
        public bool Enabled
        {
            // Static markers count only when they are enabled and at least one of them is active.
            get
            {
                if (this.InteractiveMarkerEnabled) return true;
                if (this.TrackingMarkerEnabled) return true;
                if (this.StaticMarkersEnabled && this.settings.HasActiveStaticMarkers()) return true;
                return false;
            }
        }

        /// <summary>
        /// Returns the tick value of the interactive marker
        /// </summary>
        public double GetTickValueOfInteractiveMarker()
        {
            // Returns the stored default value only; it ignores Factor, the unit factor and any
            // frequency channel.
            double value = this.settings.InteractiveMarkerDefinition.Freq.DefaultValue;
            return value;
        }

        /// <summary>
        /// Returns whether the interactive marker has an active value on the given value axis and places that value in the out parameter
        /// </summary>
        public bool GetYValueOfInteractiveMarker(Guid curveGuid, out double yValue)
        {
            // -1.0 is what the caller sees when the curve is missing. A NaN from VisibleValueAt is
            // passed out together with false.
            yValue = -1.0;

            // Evaluated at the selected record rather than the front record.
            int recordIndex = this.Manager.AcManager.SelectedRecord;

            Curve curve = this.Manager.AcManager.GetCurveWithCurveId(curveGuid);
            if (null == curve) return false;
            double tickValue = this.GetTickValueOfInteractiveMarker();
            yValue = curve.VisibleValueAt(tickValue, recordIndex, this.Manager.AbManager.TickAxis.Scale.Type);

            if (double.IsNaN(yValue))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Returns the current marker with the specific id if there is one.
        /// </summary>
        public Marker GetCurrentMarkerWithId(Guid id)
        {
            // Searches main markers only; any Id shared by a submarker resolves to its parent
            // here.
            foreach (Marker m in this.currentMarkers)
            {
                if (m.Id == id)
                    return m;
            }

            return null;
        }

        /// <summary>
        /// Returns whether the interactive marker is activated
        /// </summary>
        public bool InteractiveMarkerActive => this.settings.InteractiveMarkerDefinition.Active;

        public bool SomeMarkerDependsOnSpeedOrDynamicSidebandOffset
        {
            get
            {
                // Scans every marker, submarkers included; the first one that depends on a speed
                // or a dynamic sideband offset ends the scan.
                foreach (Marker m in markers)
                {
                    if (m.DependsOnSpeedOrDynamicSidebandOffset())
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns whether static markers are enabled
        /// </summary>
        public bool StaticMarkersEnabled
        {
            get => this.settings.StaticMarkersEnabled;

            set
            {
                // A request to enable is turned into false when no static marker is active, and an
                // unchanged result returns early.
                bool bNewEnabled = value && this.settings.HasActiveStaticMarkers();
                if (bNewEnabled == this.settings.StaticMarkersEnabled) return;

                MarkerSettings settings = this.CreateSettings();
                settings.StaticMarkersEnabled = bNewEnabled;
                SettingsActions actions = new SettingsActions(false, false);
                ManagerUpdatedObject managerUpdatedObject = new ManagerUpdatedObject(false);
                // The SettingsActions filled here are not passed to Manager.PerformActions; only
                // the slaves are notified below.
                this.ApplySettings(settings, actions, managerUpdatedObject);

                this.Manager.View.AllSlavesManager.ManagerUpdated(managerUpdatedObject, false);
            }
        }

        /// <summary>
        /// Returns whether the interactive marker is activated
        /// </summary>
        public bool InteractiveMarkerEnabled
        {
            get => this.settings.InteractiveMarkerDefinition.Active;

            set
            {
                bool bNewEnabled = value;
                // Returns early on an unchanged value, so an unneeded rebuild and slave
                // notification are avoided.
                if (bNewEnabled == this.settings.InteractiveMarkerDefinition.Active) return;

                MarkerSettings settings = this.CreateSettings();
                settings.InteractiveMarkerDefinition.Active = bNewEnabled;
                SettingsActions actions = new SettingsActions(false, false);
                ManagerUpdatedObject managerUpdatedObject = new ManagerUpdatedObject(false);
                this.ApplySettings(settings, actions, managerUpdatedObject);

                this.Manager.View.AllSlavesManager.ManagerUpdated(managerUpdatedObject, false);
            }
        }

        /// <summary>
        /// Returns whether the tracking marker is activated
        /// </summary>
        public bool TrackingMarkerEnabled => this.settings.TrackingMarkerDefinition.Active;

        /// <summary>
        /// Gets and sets whether to use an overlay window for painting the markers. This is much faster than painting on the graph when (continously) needed but not always allowed.
        /// </summary>
        public bool UseOverlay
        {
            get => this.useOverlay;
            set
            {
                // On a change the chart is invalidated and the overlay shown or hidden, so the
                // next repaint uses the new drawing path.
                if (this.useOverlay != value)
                {
                    this.useOverlay = value;
                    this.Manager.Chart.Invalidate();
                    this.olwMarkers.Visible = value;
                }
            }
        }

        /// <summary>
        /// Should be called from the chart whenever the basePane is repainted (for instance when zooming).
        /// </summary>
        public void Reset()
        {
            // Runs the full Update pipeline with a temporary Graphics object.
            this.Update();
        }

        public void ResetBuffers()
        {
            // Offline hosts keep their buffers. Online, each speed and sideband retriever is reset
            // so it picks up changed buffer sizes.
            if (!Manager.View.OfflineHost)
            {
                // take care of changed buffer sizes
                foreach (OnlineDataRetriever onlineDataRetriever in this.speedBufferList)
                    onlineDataRetriever.Reset();
                foreach (OnlineDataRetriever onlineDataRetriever in this.sidebandOffsetBufferList)
                    onlineDataRetriever.Reset();
            }
        }

        /// <summary>
        /// Should be called from the chart as soon as the size of the control changes.
        /// </summary>
        public void UpdateBounds(Graphics gfx)
        {
            // The overlay covers the chart's full client size from the origin; the gfx argument is
            // not used.
            this.olwMarkers.Bounds = new Rectangle(new Point(0, 0), Manager.Chart.Bounds.Size);
        }

        public void Update()
        {
            // A null Graphics makes the private Update create one from the chart and dispose it
            // afterwards.
            this.Update(null, false);
        }

        public void Update(Graphics gfx)
        {
            this.Update(gfx, false);
        }

        /// <summary>
        /// Ratio of the marker's fundamental at endRecord to that at startRecord. For example, 10
        /// at the start and 15 at the end gives 1.5. When either lookup fails or is not positive
        /// the ratio is 1.0.
        /// </summary>
        public double GetRecordTickMultiplicationFactor(Guid markerId, int startRecord, int endRecord)
        {
            double fStart = this.GetFundamental(markerId, out bool bOkStart, startRecord);
            double fEnd = this.GetFundamental(markerId, out bool bOkEnd, endRecord);

            if (bOkStart && bOkEnd
                 && fStart > 0 && fEnd > 0)
                return fEnd / fStart;
            else
                return 1.0;
        }

        public double GetFrontFundamental(Guid markerId, out bool ok)
        {
            // The front record is PlaneCountSetting - 1; with 5 planes that is record 4.
            return this.GetFundamental(markerId, out ok, this.Manager.LayoutManager.PlaneCountSetting - 1);
        }

        /// <summary>
        /// Returns the unfactored fundamental: the static default when no channel is set, otherwise
        /// the averaged value from the synchronization curve's data for recordNb. Failure is
        /// signalled by double.MinValue and ok false.
        /// </summary>
        public double GetFundamental(Guid markerId, out bool ok, int recordNb)
        {
            Marker marker = this.GetCurrentMarkerWithId(markerId);
            if (marker == null)
            {
                ok = false;
                return double.MinValue;
            }

            if (string.IsNullOrEmpty(marker.FundamentalFrequency.ChannelId))
            {
                //no channelId defined so use the static double value
                ok = true;
                return marker.FundamentalFrequency.DefaultValue;
            }
            else
            {
                Curve curve = this.Manager.AcManager.GetCurveWithCurveId(this.Manager.AcManager.SynchronizationCurveId);
                if (curve != null)
                {
                    CurveData cd = curve.GetCurveData(recordNb);
                    if (cd != null)
                    {
                        //get the value of the channelId
                        double value = GetAveragedFundamentalValue(cd, marker);
                        // GetAveragedFundamentalValue returns double.MinValue when no enabled
                        // definition has the marker's Id; that value maps to ok false here.
                        ok = value != double.MinValue;
                        return value;
                    }
                }
                ok = false;
                return double.MinValue;
            }
        }

        private double GetAveragedFundamentalValue(CurveData cd, Marker marker)
        {
            // Only enabled definitions are searched, so a marker whose definition was disabled
            // gets no averaged value.
            MarkerDefinition md = settings.AllCurrentEnabledMarkerDefinitions.Find(x => x.Id == marker.Id);
            if (md == null)
                return double.MinValue;

            return GetAveragedFundamentalValue(cd, md);
        }

        /// <summary>
        /// Linked markers read the value per module and marker number, non-linked ones per marker
        /// number, and all others read the averaged value of the frequency channel.
        /// </summary>
        private static double GetAveragedFundamentalValue(CurveData cd, MarkerDefinition md)
        {
            if (md.IsLinkedInspectraMarker())
            {
                return cd.GetAveragedLinkedMarkerValue(md.InspectraModuleId, md.MarkerNumber);
            }
            else if (md.IsNonLinkedInspectraMarker())
            {
                return cd.GetAveragedNonLinkedMarkerValue(md.MarkerNumber);
            }

            return cd.GetAveragedValue(md.Freq.ChannelId);
        }

        /// <summary>
        /// Gets the frequency intended for the given marker to have in order to align with the ContourLabel, or double.MinValue if it cannot be determined
        /// </summary>
        public double GetVisibleTickFreqForContourLabel(out bool ok, Marker markerLocal)
        {
            ok = false;

            // Uses the selected record instead of the front record, so contour labels line up with
            // the selected row.
            double tickFreq = this.GetTickFreq(out ok, this.Manager.AcManager.SelectedRecord, markerLocal);
            if (!ok)
                return double.MinValue;

            return tickFreq;
        }

        public double GetFrontTickFreq(out bool ok, Marker markerLocal)
        {
            return this.GetTickFreq(out ok, this.Manager.LayoutManager.PlaneCountSetting - 1, markerLocal);
        }

        /// <summary>
        /// Returns the x position of the carrier in ticks taking the marker factor into account
        /// </summary>
        public double GetTickFreq(out bool ok, int recordNumber, Marker markerLocal)
        {
            if (markerLocal.MarkerType == qualelia.View.FFT.MarkerType.TrackingMainMarker
                || markerLocal.MarkerType == qualelia.View.FFT.MarkerType.TrackingMainSubMarker
                || markerLocal.MarkerType == qualelia.View.FFT.MarkerType.TrackingFundamentalMarker
                || markerLocal.MarkerType == qualelia.View.FFT.MarkerType.TrackingFundamentalSubmarker)
            {
                //it is the tracking marker, so return from tracking store
                if (TrackingData != null)
                {
                    // Submarkers of tracking markers get their harmonic Factor from
                    // UpdateFrequencies, so harmonics of the tracked frequency scale here as well.
                    double trackValue = TrackingData.GetFreq(recordNumber) * markerLocal.Factor;
                    if (!double.IsNaN(trackValue))
                    {
                        ok = true;
                        return trackValue;
                    }
                }
            }
            else
            {
                // Submarkers share their parent's Id, so this resolves to the parent definition,
                // which supplies the order unit.
                MarkerDefinition md = this.settings.GetMarkerDefinitionWithId(markerLocal.Id);
                if (md != null)
                {
                    if (string.IsNullOrEmpty(markerLocal.FundamentalFrequency.ChannelId))
                    {
                        //no channelId defined so use the static double value

                        double offset = this.GetSidebandOffset(markerLocal, out bool okOffset, recordNumber);
                        if (!okOffset)
                            offset = 0.0;

                        ok = true;
                        return markerLocal.FundamentalFrequency.DefaultValue * markerLocal.Factor * GetTickUnitFactor(md, recordNumber) + GetTickUnitOffset(md, recordNumber) + offset;
                    }
                    else
                    {
                        Curve curve;
                        // Curve-linked markers read from their own curve; all other channel-driven
                        // markers read from the synchronization curve.
                        if (md.IsLinkedInspectraMarker() || md.IsNonLinkedInspectraMarker())
                        {
                            curve = this.Manager.AcManager.GetCurveWithCurveId(md.CurveGuid);
                        }
                        else
                        {
                            curve = this.Manager.AcManager.GetCurveWithCurveId(this.Manager.AcManager.SynchronizationCurveId);
                        }

                        if (curve != null)
                        {
                            CurveData cd = curve.GetCurveData(recordNumber);
                            if (cd != null)
                            {
                                double offset = this.GetSidebandOffset(markerLocal, out bool okSidebandOffset, recordNumber);
                                if (!okSidebandOffset)
                                    offset = 0.0;

                                //get the value of the channelId
                                double tickfreq = GetAveragedFundamentalValue(cd, markerLocal)
                                    * markerLocal.Factor
                                    * GetTickUnitFactor(md, recordNumber)
                                    + GetTickUnitOffset(md, recordNumber)
                                    + offset;
                                // Values that are NaN, infinite or exactly double.MinValue report
                                // ok false while still being returned.
                                ok = !double.IsNaN(tickfreq) && !double.IsInfinity(tickfreq) && tickfreq != double.MinValue;
                                return tickfreq;
                            }
                        }
                    }
                }
            }

            ok = false;
            return double.MinValue;
        }

        /// <summary>
        /// Gets the pixel position of the carrier on the tickvalue axis, based on the given tick value with current value axis isn't relevant.
        /// </summary>
        public int GetPxTickFreq(ScaleDouble tScale, double tickFreq)
        {
            // Maps the tick value to a pixel on the given tick scale; the value axis plays no
            // part.
            return tScale.TransformToPixel(tickFreq);
        }

        public double GetFrontTickFreq(Guid markerId, out bool ok)
        {
            return this.GetTickFreq(markerId, out ok, this.Manager.LayoutManager.PlaneCountSetting - 1);
        }

        /// <summary>
        /// Works on the definition rather than a Marker, so no harmonic factor and no sideband
        /// offset apply: this is the main marker's own position. AllMarkerDefinitions is searched,
        /// so inactive definitions are found too.
        /// </summary>
        public double GetTickFreq(Guid markerId, out bool ok, int recordNumber)
        {
            MarkerDefinition md = this.settings.AllMarkerDefinitions.Find(delegate (MarkerDefinition x) { return x.Id == markerId; });
            if (md == null)
            {
                //not found so fail
                ok = false;
                return double.MinValue;
            }

            // The main tracking marker returns the raw tracked frequency, and the fundamental
            // tracking marker multiplies it by its definition Factor.
            if (settings.TrackingMarkerDefinition.Id == markerId || settings.TrackingFundamentalMarkerDefinition.Id == markerId)
            {
                //it is the tracking marker, so act like we also have markerValueArray

                if (TrackingData != null)
                {
                    double trackValue = TrackingData.GetFreq(recordNumber);
                    if (!double.IsNaN(trackValue))
                    {
                        if (settings.TrackingFundamentalMarkerDefinition.Id == markerId)
                            trackValue *= settings.TrackingFundamentalMarkerDefinition.Factor;

                        ok = true;
                        return trackValue;
                    }
                }
            }
            else
            {
                if (string.IsNullOrEmpty(md.Freq.ChannelId))
                {
                    //no channelId defined so use the static double value
                    ok = true;
                    // Same as the Marker overload without the sideband term; for example, default
                    // 25, Factor 2, unit factor 1, unit offset 0 give 50.
                    return md.Freq.DefaultValue * md.Factor * GetTickUnitFactor(md, recordNumber) + GetTickUnitOffset(md, recordNumber);
                }
                else
                {
                    Curve curve;
                    if (md.IsLinkedInspectraMarker() || md.IsNonLinkedInspectraMarker())
                    {
                        curve = this.Manager.AcManager.GetCurveWithCurveId(md.CurveGuid);
                    }
                    else
                    {
                        curve = this.Manager.AcManager.GetCurveWithCurveId(this.Manager.AcManager.SynchronizationCurveId);
                    }

                    if (curve != null)
                    {
                        CurveData cd = curve.GetCurveData(recordNumber);
                        if (cd != null)
                        {
                            //get the value of the channelId
                            double tickfreq = GetAveragedFundamentalValue(cd, md)
                                * md.Factor
                                * GetTickUnitFactor(md, recordNumber)
                                + GetTickUnitOffset(md, recordNumber);
                            ok = !double.IsNaN(tickfreq) && !double.IsInfinity(tickfreq) && tickfreq != double.MinValue;
                            return tickfreq;
                        }
                    }
                }
            }

            ok = false;
            return double.MinValue;
        }

        public double GetTickUnitOffset(MarkerDefinition md, int recordNumber)
        {
            // A TickUnit definition gets offset 0. Other units take the label tick axis offset of
            // the synchronization curve's record; with no synchronization curve the method returns
            // 1.0, and with no record data it falls through to 0.0.
            if (md.OrderUnit != OrderUnit.TickUnit)
            {
                Curve curve = this.Manager.AcManager.GetSynchronizationCurve();
                if (curve == null)
                    return 1.0; //no action of factor

                CurveData cd = curve.GetCurveData(recordNumber);
                if (cd != null)
                    return this.Manager.AbManager.GetLabelTickAxisOffset(cd);
            }
            return 0.0;
        }

        public double GetTickUnitFactor(MarkerDefinition md, int recordNumber)
        {
            // Without a synchronization curve every unit gets factor 1.0.
            Curve curve = this.Manager.AcManager.GetSynchronizationCurve();
            if (curve == null)
                return 1.0; //no action of factor


            if (md.OrderUnit != OrderUnit.TickUnit)
            {
                FFTInputMode inputMode = this.Manager.MainInputMode;
                // In RPM mode the Auto unit takes the label tick axis factor, and AutoRPM divides
                // it by 60; for example, a factor of 120 becomes 2 for AutoRPM.
                if (inputMode == FFTInputMode.RPM)
                {
                    if (md.OrderUnit == OrderUnit.Auto || md.OrderUnit == OrderUnit.AutoRPM)
                    {
                        //we apply some automatic factor to the values to display
                        CurveData cd = curve.GetCurveData(recordNumber);
                        if (cd != null)
                        {
                            double factor = this.Manager.AbManager.GetLabelTickAxisFactor(cd);

                            if (md.OrderUnit == OrderUnit.AutoRPM)
                                return factor / 60.0;

                            return factor;
                        }
                    }
                }
                else if (inputMode == FFTInputMode.Advance)
                {
                    if (md.OrderUnit == OrderUnit.Auto || md.OrderUnit == OrderUnit.AutoRPM)
                    {
                        //we apply some automatic factor to the values to display
                        InspectraUnit au = curve.FFTSettings.AdvanceUnit;
                        // factorToMeter is 60 only for AutoRPM with a Linear, Angular or Radian
                        // advance unit; otherwise it is 1.
                        double factorToMeter = md.OrderUnit == OrderUnit.AutoRPM &&
                                               (au == InspectraUnit.Linear
                                             || au == InspectraUnit.Angular
                                             || au == InspectraUnit.Radian) ? 60 : 1;

                        //get the speed factor => convert advance to time
                        CurveData cd = curve.GetCurveData(recordNumber);
                        if (cd != null)
                        {
                            // The averaged advance is scaled by the curve's advance scaling factor
                            // before the guard below is tested.
                            double adv = cd.GetAveragedValue(curve.AdvanceId);
                            double factor = curve.GetAdvanceScalingFactorToUse();
                            adv *= factor;

                            // The sentinel extremes and zero are replaced by 1.0, so the division
                            // below never divides by zero.
                            if (adv == double.MinValue || adv == double.MaxValue || adv == 0.0)
                                adv = 1.0;

                            // For example, a scaled advance of 2 with AutoRPM and a Linear unit
                            // gives 1 / (2 * 60) = 1/120.
                            return 1.0 / (adv * factorToMeter);
                        }
                    }
                }
            }
            return 1.0;
        }

        public double GetFrontSidebandUnitFactor(Guid id)
        {
            MarkerDefinition md = this.settings.AllMarkerDefinitions.Find(x => x.Id == id);
            // double.MaxValue is returned for an unknown id, a different sentinel from the tick
            // functions.
            if (md == null)
                return double.MaxValue;

            return GetSidebandUnitFactor(md, this.Manager.LayoutManager.PlaneCountSetting - 1);
        }

        /// <summary>
        /// In RPM mode only AutoRPM divides the label tick axis factor by 60; Auto falls through to
        /// 1.0. In Advance mode the result is toMeterFactor divided by the unscaled averaged
        /// advance. No synchronization curve gives double.MaxValue.
        /// </summary>
        public double GetSidebandUnitFactor(MarkerDefinition md, int recordNumber)
        {
            Curve curve = this.Manager.AcManager.GetSynchronizationCurve();
            if (curve == null)
                return double.MaxValue;

            if (md.SidebandUnit != OrderUnit.TickUnit)
            {
                FFTInputMode inputmode = this.Manager.MainInputMode;
                if (inputmode == FFTInputMode.RPM)
                {
                    if (md.SidebandUnit == OrderUnit.AutoRPM)
                    {
                        //we apply some automatic factor to the values to display
                        CurveData cd = curve.GetCurveData(recordNumber);
                        if (cd != null)
                        {
                            return this.Manager.AbManager.GetLabelTickAxisFactor(cd) / 60.0;
                        }
                    }
                }
                else if (inputmode == FFTInputMode.Advance)
                {
                    if (md.SidebandUnit == OrderUnit.Auto || md.SidebandUnit == OrderUnit.AutoRPM)
                    {
                        //we apply some automatic factor to the values to display
                        double toMeterFactor = 1.0;
                        InspectraUnit au = curve.FFTSettings.AdvanceUnit;
                        // AutoRPM with a Linear unit gives 1, AutoRPM with an Angular unit 1/60,
                        // Auto with Linear 60, and Auto with Angular 1. Radian and other units
                        // keep 1.
                        if (au == InspectraUnit.Linear || au == InspectraUnit.Angular)
                        {
                            bool displayMeterPerS = (md.SidebandUnit == OrderUnit.AutoRPM);
                            bool advanceIsInMeters = au == InspectraUnit.Linear;
                            if (displayMeterPerS && advanceIsInMeters)
                                toMeterFactor = 1.0;
                            else if (displayMeterPerS && !advanceIsInMeters)
                                toMeterFactor = 1.0 / 60;
                            else if (!displayMeterPerS && advanceIsInMeters)
                                toMeterFactor = 60.0;
                        }

                        //get the speed factor => convert advance to time
                        CurveData cd = curve.GetCurveData(recordNumber);
                        if (cd != null)
                        {
                            double adv = cd.GetAveragedValue(curve.AdvanceId);
                            // An invalid or zero advance skips the division and falls through to
                            // 1.0.
                            if (adv != double.MinValue && adv != double.MaxValue && adv != 0.0)
                                return toMeterFactor / adv;
                        }
                    }
                }
            }
            return 1.0;
        }

        public double GetFrontSidebandOffsetWithoutFactors(Guid markerId, out bool ok)
        {
            // Returns the raw sideband spacing, without the unit factor and without
            // SidebandOffsetFactor; MoveNonInteractiveMarker divides by this.
            return this.GetSidebandOffset(markerId, false, false, out ok, this.Manager.LayoutManager.PlaneCountSetting - 1);
        }

        /// <summary>
        /// The two flags choose which factors multiply the raw spacing. A dynamic offset needs a
        /// valid value in the synchronization curve's record, and failure returns double.MaxValue
        /// with ok false.
        /// </summary>
        public double GetSidebandOffset(Guid markerId, bool bWithUnitFactor, bool bWithSidebandOffsetFactor, out bool ok, int recordNumber)
        {
            MarkerDefinition md = this.settings.AllMarkerDefinitions.Find(x => x.Id == markerId);
            if (md == null)
            {
                ok = false;
                return double.MaxValue;
            }

            double factor = 1.0;
            if (bWithUnitFactor)
                factor = GetSidebandUnitFactor(md, recordNumber);
            if (bWithSidebandOffsetFactor)
                factor *= md.SidebandOffsetFactor;

            if (string.IsNullOrEmpty(md.SidebandOffset.ChannelId))
            {
                //no channelId defined so use the static double value
                ok = true;
                return factor * md.SidebandOffset.DefaultValue;
            }
            else
            {
                Curve curve = this.Manager.AcManager.GetCurveWithCurveId(this.Manager.AcManager.SynchronizationCurveId);
                if (curve != null)
                {
                    CurveData cd = curve.GetCurveData(recordNumber);
                    if (cd != null && cd.GetHasValidValue(md.SidebandOffset.ChannelId))
                    {
                        //get the average value of the channelId
                        ok = true;
                        return factor * cd.GetAveragedValue(md.SidebandOffset.ChannelId);
                    }
                }
            }

            ok = false;
            return double.MaxValue;
        }

        public double GetSidebandOffset(Marker localMarker, out bool ok, int recordNumber)
        {
            // Non-sideband markers report a zero offset with ok true, so callers can add the
            // result to any marker's position.
            if (!localMarker.IsSideBand)
            {
                ok = true;
                return 0.0;
            }

            MarkerDefinition md = this.settings.AllMarkerDefinitions.Find(x => x.Id == localMarker.Id);
            if (md != null)
            {
                // Uses the parent definition's sideband unit, but the marker's own OffSet and
                // OffsetFactor, which UpdateFrequencies sets to plus or minus (i + 1) times
                // SidebandOffsetFactor.
                double factor = GetSidebandUnitFactor(md, recordNumber);
                if (string.IsNullOrEmpty(localMarker.OffSet.ChannelId))
                {
                    //no channelId defined so use the static double value
                    ok = true;
                    // For example, spacing 5, unit factor 1 and OffsetFactor -2 give -10, the
                    // second sideband below.
                    return factor * localMarker.OffSet.DefaultValue * localMarker.OffsetFactor;
                }
                else
                {
                    Curve curve = this.Manager.AcManager.GetCurveWithCurveId(this.Manager.AcManager.SynchronizationCurveId);
                    if (curve != null)
                    {
                        CurveData cd = curve.GetCurveData(recordNumber);
                        if (cd != null && cd.GetHasValidValue(localMarker.OffSet.ChannelId))
                        {
                            //get the average value of the channelId
                            ok = true;
                            return factor * cd.GetAveragedValue(localMarker.OffSet.ChannelId) * localMarker.OffsetFactor;
                        }
                    }
                }
            }

            ok = false;
            return double.MaxValue;
        }

        /// <summary>
        /// True as soon as one main marker can be shown.
        /// </summary>
        public bool CanShowMarker()
        {
            foreach (Marker m in this.currentMarkers)
            {
                if (this.CanShowMarker(m.Id))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns whether it is possible to show the marker in the bounds of the data and signals.
        /// </summary>
        /// <param name="markerId">markerId to test</param>
        /// <returns>whether the marker has a value in the displayed range</returns>
        public bool CanShowMarker(Guid markerId)
        {
            foreach (Marker m in this.currentMarkers)
            {
                if (m.Id == markerId)
                {
                    // A static marker with a NaN value or factor is rejected before the position
                    // is computed.
                    if (m.FundamentalFrequency.IsStatic())
                    {
                        if (double.IsNaN(m.FundamentalFrequency.DefaultValue) || double.IsNaN(m.Factor))
                            return false;
                    }

                    // The front-record position of the main definition decides; the value itself
                    // is discarded.
                    this.GetFrontTickFreq(markerId, out bool ok);
                    return ok;
                }
            }
            return false;
        }

        /// <summary>
        /// Puts the main and sub interactive marker at the value refereced.
        /// </summary>
        /// <param name="value">the fundamental tick value to put the marker at</param>
        /// <param name="ok">[out] whether there is an interactive marker at all</param>
        public void BringInteractiveMarkerTo(double value, out bool ok)
        {
            ok = false;
            Marker mIA = this.currentMarkers.Find(delegate (Marker x) { return x.IsMainInteractive; });
            if (mIA == null)
                return;

            // Both copies are written: GetTickFreq(Guid, ...) reads the settings and
            // GetTickFreq(Marker, ...) reads the marker, so they must agree.
            mIA.FundamentalFrequency.DefaultValue = value;
            this.settings.InteractiveMarkerDefinition.Freq.DefaultValue = value;
            this.Update();
            if (!useOverlay)
                this.Manager.Chart.Invalidate();
            ok = true;
            // Slaves are notified after the local Update, so they see the new positions.
            this.Manager.View.AllSlavesManager.FrequencyMarkerMoved(false);
        }

        /// <summary>
        /// Shared pipeline behind every public Update. Each step feeds the next, so reordering them
        /// breaks positions or labels.
        /// </summary>
        private void Update(Graphics gfx, bool forced)
        {
            // Runs when any marker kind is active; otherwise the else branch empties the visible
            // lists.
            if ((this.settings.StaticMarkersEnabled && this.settings.HasActiveStaticMarkers()) || this.settings.InteractiveMarkerDefinition.Active || this.settings.TrackingMarkerDefinition.Active || forced)
            {
                // A Graphics object is created only when none was passed, and only that
                // self-created one is disposed at the end.
                bool dispose = gfx == null;

                if (dispose)
                    gfx = Manager.Chart.CreateGraphics();

                //update everything
                this.markerIdsThatCanBeDrawn.Clear();
                // update which markers can be drawn
                foreach (Marker m in this.currentMarkers)
                {
                    if (CanShowMarker(m.Id))
                        this.markerIdsThatCanBeDrawn.Add(m.Id);
                }

                // UpdateFrequencies must come first: submarkers get their parent's fundamental and
                // their factors here, and every later tick computation depends on that.
                this.UpdateFrequencies();
                this.UpdateVisibleMarkers();
                // The null argument recomputes values for every curve, using visMarkers_forValues
                // from the step before.
                this.UpdateValuesAndPixelValues(null);

                List<Guid> markerIdsNotOk = new List<Guid>();
                this.UpdatePixels(markerIdsNotOk);
                this.UpdateFreqLabels(gfx, markerIdsNotOk);
                foreach (Guid markerIdNotOk in markerIdsNotOk)
                    this.markerIdsThatCanBeDrawn.Remove(markerIdNotOk);

                // Pixels and labels are computed in horizontal coordinates; ApplyLayout swaps them
                // for vertical alignment, so it must run exactly once after they are rebuilt.
                this.ApplyLayout(true, true, true);     //when alligning it will invert labels
                // The popup is measured after the layout step so it uses final value locations.
                bool bInvalidatePopup = this.UpdateValueLabels(gfx);
                // Overlap removal works on the final text rectangles, so it comes after the layout
                // and label steps.
                this.RemoveFreqOverlap();
                Manager.AdditionalLegend?.MarkersUpdated();

                if (bInvalidatePopup)
                    this.InvalidatePopup();

                if (this.useOverlay)
                {
                    this.UseOverlay = this.useOverlay;
                    // Repaints the markers overlay so it shows the new geometry.
                    this.olwMarkers.Invalidate();
                }

                if (dispose)
                {
                    if (gfx != null)
                        gfx.Dispose();
                }
            }
            else
            {
                if (this.useOverlay)
                {
                    this.UseOverlay = this.useOverlay;
                    this.olwMarkers.Invalidate();
                }

                // The visible lists are emptied so PaintMarkers draws nothing;
                // visMarkers_forValues keeps its old content.
                this.visMarkers?.Clear();
                this.visMarkers_large?.Clear();
                this.visMarkers_small?.Clear();
            }

            // The stack layer is refreshed in both branches, so stacked triangles disappear when
            // markers are switched off.
            this.markerStackLayer.Update(true);
        }

        public void InvalidateMarkersOverlayWindow()
        {
            this.olwMarkers.Invalidate();
        }

        /// <summary>
        /// Copies each parent's fundamental and factor onto its submarkers and sets the harmonic
        /// and sideband multipliers. Each list is walked once, and a counter restarts whenever the
        /// parent Id changes.
        /// </summary>
        private void UpdateFrequencies()
        {
            if (this.settings.StaticMarkerDefinitions.Count < 0 && !this.settings.InteractiveMarkerDefinition.Active)
                return;
            List<MarkerDefinition> allCurrentEnabledMarkerDefinitions = this.settings.AllCurrentEnabledMarkerDefinitions;

            //set the below list marker factors and offsets
            int i = 0;
            // guid holds the previous parent; together with the grouping from CreateSubMarkers it
            // makes i count from 0 within each parent.
            Guid guid = Guid.Empty;
            foreach (Marker m1 in below)
            {
                // Dereferenced without a null check; this holds because ApplySettings creates
                // submarkers only for parents it also adds to currentMarkers.
                Marker markerBase = this.GetCurrentMarkerWithId(m1.Id);
                if (markerBase.Id != guid)
                    i = 0;

                int vhf;
                // NonHarmonic gives vhf 0, 1, 2, Even gives 0, 2, 4, and the remaining mode gives
                // 1, 3, 5.
                if (markerBase.Mode == MarkerHarmonicsMode.NonHarmonic)
                    vhf = i;
                else if (markerBase.Mode == MarkerHarmonicsMode.Even)
                    vhf = 2 * i;
                else
                    vhf = 2 * i + 1;        // visual harmonic factor

                m1.FundamentalFrequency.ChannelId = markerBase.FundamentalFrequency.ChannelId;
                m1.FundamentalFrequency.DefaultValue = markerBase.FundamentalFrequency.DefaultValue;
                // The divisor is vhf + 2, so below-side factors are 1/2, 1/3, 1/4 (NonHarmonic),
                // 1/2, 1/4, 1/6 (Even) or 1/3, 1/5, 1/7, each times the parent Factor.
                m1.Factor = 1.0 / (vhf + 2) * markerBase.Factor;

                m1.OffSet.ChannelId = null;
                m1.OffSet.DefaultValue = 0.0;

                // A negative multiplier marks a fraction; -3 means one third, which
                // UpdateFreqLabels shows as 1/3.
                m1.HarmonicMultiplier = -vhf - 2;

                ++i;
                guid = markerBase.Id;
            }

            //set the above list marker factors and offsets
            i = 0;
            guid = Guid.Empty;
            foreach (Marker m1 in above)
            {
                Marker markerBase = this.GetCurrentMarkerWithId(m1.Id);
                if (markerBase.Id != guid)
                    i = 0;

                int vhf;
                if (markerBase.Mode == MarkerHarmonicsMode.NonHarmonic)
                    vhf = i;
                else if (markerBase.Mode == MarkerHarmonicsMode.Even)
                    vhf = 2 * i;
                else
                    vhf = 2 * i + 1;        // visual harmonic factor

                m1.FundamentalFrequency.ChannelId = markerBase.FundamentalFrequency.ChannelId;
                m1.FundamentalFrequency.DefaultValue = markerBase.FundamentalFrequency.DefaultValue;
                // Above-side factors are (vhf + 2) times the parent Factor: 2, 3, 4, or 2, 4, 6,
                // or 3, 5, 7.
                m1.Factor = 1.0 * (vhf + 2) * markerBase.Factor;

                m1.OffSet.ChannelId = null;
                m1.OffSet.DefaultValue = 0.0;

                m1.HarmonicMultiplier = vhf + 2;

                ++i;
                guid = markerBase.Id;
            }

            //set the below side band list marker factors and offsets
            i = 0;
            guid = Guid.Empty;
            // With SidebandOffsetFactor 1 and three sidebands, OffsetFactor becomes -1, -2, -3 and
            // SidebandMultiplier -1, -2, -3.
            foreach (Marker m in sideBelow)
            {
                Marker mainMarker = GetCurrentMarkerWithId(m.Id);
                if (mainMarker.Id != guid)
                    i = 0;

                // When the parent's definition is not among the enabled ones, the marker keeps its
                // old values and the counter does not advance.
                MarkerDefinition md = allCurrentEnabledMarkerDefinitions.Find(delegate (MarkerDefinition x) { return x.Id == mainMarker.Id; });
                if (md != null)
                {
                    m.FundamentalFrequency.ChannelId = mainMarker.FundamentalFrequency.ChannelId;
                    m.FundamentalFrequency.DefaultValue = mainMarker.FundamentalFrequency.DefaultValue;
                    m.Factor = mainMarker.Factor;
                    m.OffsetFactor = -(i + 1) * md.SidebandOffsetFactor;
                    m.SidebandMultiplier = -(i + 1);

                    // The sideband copies the definition's offset channel and default;
                    // GetSidebandOffset(Marker, ...) later scales them by OffsetFactor.
                    m.OffSet.ChannelId = md.SidebandOffset.ChannelId;
                    m.OffSet.DefaultValue = md.SidebandOffset.DefaultValue;

                    ++i;
                    guid = mainMarker.Id;
                }
            }

            //set the above side band list marker factors and offsets
            i = 0;
            guid = Guid.Empty;
            // Mirror of the below loop with positive multipliers: +1, +2, +3.
            foreach (Marker m in sideAbove)
            {
                Marker mainMarker = GetCurrentMarkerWithId(m.Id);
                if (mainMarker.Id != guid)
                    i = 0;

                MarkerDefinition md = allCurrentEnabledMarkerDefinitions.Find(delegate (MarkerDefinition x) { return x.Id == mainMarker.Id; });
                if (md != null)
                {
                    m.FundamentalFrequency.ChannelId = mainMarker.FundamentalFrequency.ChannelId;
                    m.FundamentalFrequency.DefaultValue = mainMarker.FundamentalFrequency.DefaultValue;
                    m.Factor = mainMarker.Factor;
                    m.OffsetFactor = (i + 1) * md.SidebandOffsetFactor;
                    m.SidebandMultiplier = (i + 1);

                    m.OffSet.ChannelId = md.SidebandOffset.ChannelId;
                    m.OffSet.DefaultValue = md.SidebandOffset.DefaultValue;

                    ++i;
                    guid = mainMarker.Id;
                }
            }
        }

        /// <summary>
        /// Splits markers into front-visible lists and the list that needs curve values. A failed
        /// frequency returns double.MinValue, which the range tests reject for any finite scale
        /// minimum.
        /// </summary>
        private void UpdateVisibleMarkers()
        {
            ScaleDouble sdTickbase = Manager.AbManager.TickAxis.CurrentScale;
            this.visMarkers_forValues.Clear();

            if (this.visMarkers_small == null)
                this.visMarkers_small = new List<Marker>();
            else
                this.visMarkers_small.Clear();

            double freq;
            bool ok;
            // Slaves can ask for values of markers outside the visible range; those Ids bypass the
            // range test below.
            List<Guid> markersRequiringMarkerValues = Manager.View.AllSlavesManager.GetMarkersRequiringMarkerValues();
            foreach (Marker m in this.markers_small)
            {
                freq = GetFrontTickFreq(out ok, m);
                if (sdTickbase.Min <= freq && freq <= sdTickbase.Max)
                    this.visMarkers_small.Add(m);

                // which markers should have markervalues
                for (int recordNumber = this.Manager.LayoutManager.PlaneCountSetting - 1; recordNumber >= 0; recordNumber--)
                {
                    freq = GetTickFreq(out ok, recordNumber, m);
                    if ((sdTickbase.Min <= freq && freq <= sdTickbase.Max) || markersRequiringMarkerValues.Contains(m.Id))
                    {
                        this.visMarkers_forValues.Add(m);
                        break;
                    }
                }
            }
            if (this.visMarkers_large == null)
                this.visMarkers_large = new List<Marker>();
            else
                this.visMarkers_large.Clear();
            foreach (Marker m in this.markers_large)
            {
                freq = GetFrontTickFreq(out ok, m);
                if (sdTickbase.Min <= freq && freq <= sdTickbase.Max)
                    this.visMarkers_large.Add(m);

                // which markers should have markervalues
                for (int recordNumber = this.Manager.LayoutManager.PlaneCountSetting - 1; recordNumber >= 0; recordNumber--)
                {
                    freq = GetTickFreq(out ok, recordNumber, m);
                    if ((sdTickbase.Min <= freq && freq <= sdTickbase.Max) || markersRequiringMarkerValues.Contains(m.Id))
                    {
                        this.visMarkers_forValues.Add(m);
                        break;
                    }
                }
            }

            // A fresh list is assigned, so visMarkers handed out earlier is never mutated later.
            this.visMarkers = new List<Marker>();
            if (!this.settings.HideMarkerFrontLines)
            {
                this.visMarkers.AddRange(this.visMarkers_small);
                this.visMarkers.AddRange(this.visMarkers_large);
            }
        }

        /// <summary>
        /// Sets each visible marker's p1 and p2 in horizontal coordinates (x along the tick axis),
        /// the interactive gripper rectangles, and the sideband span points. Any Id that fails a
        /// frequency lookup is collected in markerIdsNotOk.
        /// </summary>
        private void UpdatePixels(List<Guid> markerIdsNotOk)
        {
            if (Manager.AcManager.NotHiddenValueAxes.Count == 0)
                return;

            ScaleDouble tScale = Manager.AbManager.TickAxis.CurrentScale;
            bool contour = this.Manager.LayoutManager.Contour;
            // The vertical extent comes from the record axis in contour layout and otherwise from
            // the first visible value axis.
            AxisControl tickCtrl = this.Manager.LayoutManager.Contour
                ? Manager.AtManager.Axis.Control
                : Manager.AcManager.NotHiddenValueAxes[0].Control;

            bool markerCollapseEnabled = this.settings.EnableCollapsedMarkers;

            // y1 and y2 are the axis ends; y1g and y2g are the positions PixelPastMin and
            // PixelPastMax return for -10, which sidebands and span lines use.
            int y1 = tickCtrl.PixelMin;
            int y1g = tickCtrl.PixelPastMin(-10);
            int y2 = tickCtrl.PixelMax;
            int y2g = tickCtrl.PixelPastMax(-10);


            Marker interactiveMarker = this.visMarkers_large.Find(z => z.IsMainInteractive);
            //update remaining markers
            foreach (Marker m in this.visMarkers_large)
            {
                double tickFreq;
                bool ok;
                // Contour uses the selected record, the other layouts the front record, matching
                // how the labels are placed.
                if (contour)
                    tickFreq = GetVisibleTickFreqForContourLabel(out ok, m);
                else
                    tickFreq = GetFrontTickFreq(out ok, m);

                if (!ok)
                {
                    if (!markerIdsNotOk.Contains(m.Id))
                        markerIdsNotOk.Add(m.Id);
                    continue;
                }

                int xLarge = tScale.TransformToPixel(tickFreq); //get the x coord to use
                int yLarge1, yLarge2;
                // In contour layout both ends sit on the selected record's pixel row, so the line
                // collapses to a point where the triangle is drawn.
                if (contour)
                {
                    int contourValuePixels = this.Manager.AtManager.Axis.GetPixelByRecord(this.Manager.AcManager.SelectedRecord);
                    yLarge1 = contourValuePixels;
                    yLarge2 = contourValuePixels;
                }
                else
                {
                    yLarge1 = y1;
                    yLarge2 = y2;
                }

                m.p1 = new Point(xLarge, yLarge1);
                m.p2 = new Point(xLarge, yLarge2);
                m.bMarkerPointsFlipped = false;

                //interactive marker gripper points
                if (m == interactiveMarker)
                {
                    // A bold marker gets a 4-pixel grip shifted left by 2, otherwise a 3-pixel
                    // grip shifted by 1, which keeps the grip centred on the line.
                    int gripOffset = m.Bold ? 2 : 1;
                    int gripWidth = m.Bold ? 4 : 3;
                    m.r1 = new Rectangle(xLarge - gripOffset, Math.Min(y1, y1g), gripWidth, GripperHeight);
                    m.r2 = new Rectangle(xLarge - gripOffset, Math.Min(y2, y2g), gripWidth, GripperHeight);
                }
            }

            //update sidebands
            foreach (Marker m in this.visMarkers_small)
            {
                // Collapsed sidebands keep whatever points they had from an earlier pass.
                if (markerCollapseEnabled && m.Collapsed)
                    continue;  /*don't need to know the coord for sidebands so skip*/

                double tickFreq;
                bool ok;
                tickFreq = GetFrontTickFreq(out ok, m);
                if (!ok)
                {
                    if (!markerIdsNotOk.Contains(m.Id))
                        markerIdsNotOk.Add(m.Id);
                    continue;
                }
                int xSmall = tScale.TransformToPixel(tickFreq); //get the x coord to use

                int ySmall1, ySmall2;
                // In contour layout p1 uses the front frequency and p2 the selected-record
                // frequency, so the sideband line can slant between the two.
                if (contour)
                {
                    double labelTickFreq = GetVisibleTickFreqForContourLabel(out bool okTick, m);

                    if (!okTick)
                    {
                        if (!markerIdsNotOk.Contains(m.Id))
                            markerIdsNotOk.Add(m.Id);
                        continue;
                    }
                    int labelX = tScale.TransformToPixel(labelTickFreq);
                    ySmall1 = y1;
                    ySmall2 = y2;

                    m.p1 = new Point(xSmall, ySmall1);
                    m.p2 = new Point(labelX, ySmall2);
                }
                else
                {
                    ySmall1 = y1g;
                    ySmall2 = y2g;

                    m.p1 = new Point(xSmall, ySmall1);
                    m.p2 = new Point(xSmall, ySmall2);
                }
                m.bMarkerPointsFlipped = false;
            }

            //find sidebands pairs and calculate their points
            this.sideMinAndMaxMarkers.Clear();
            this.sideMin1.Clear();
            this.sideMin2.Clear();
            this.sideMax1.Clear();
            this.sideMax2.Clear();

            // For each main marker with sidebands, FindLast returns the outermost sideband on each
            // side, because CreateSubMarkers appends them in order of increasing distance.
            if (!this.settings.HideMarkerFrontLines)
            {
                foreach (Marker m in this.currentMarkers)
                {
                    int sideCount = -1;
                    // AllCurrentMarkerDefinitions is searched rather than the enabled subset;
                    // sideCount stays -1 when nothing matches.
                    foreach (MarkerDefinition md in this.settings.AllCurrentMarkerDefinitions)
                    {
                        if (md.Id == m.Id)
                        {
                            sideCount = md.SidebandCount;
                            break;
                        }
                    }

                    if (sideCount > 0)
                    {
                        Marker min = this.sideBelow.FindLast(delegate (Marker y) { return y.Id == m.Id; });
                        Marker max = this.sideAbove.FindLast(delegate (Marker y) { return y.Id == m.Id; });

                        if (min != null && max != null)
                        {
                            bool okMin, okMax;
                            double minFreq = this.GetFrontTickFreq(out okMin, min);
                            double maxFreq = this.GetFrontTickFreq(out okMax, max);
                            if (!okMin || !okMax)
                            {
                                // The main marker's Id is marked as failed, so it drops out of the
                                // drawable set together with its sidebands.
                                if (!markerIdsNotOk.Contains(m.Id))
                                    markerIdsNotOk.Add(m.Id);
                                continue;
                            }


                            // The span is clamped to the visible range; for example, with scale 0
                            // to 100, a span of -5 to 30 becomes 0 to 30, while 120 to 140 fails
                            // the overlap test and is skipped.
                            if (minFreq < tScale.Min)
                                minFreq = tScale.Min;
                            if (maxFreq > tScale.Max)
                                maxFreq = tScale.Max;

                            if (minFreq < tScale.Max && maxFreq > tScale.Min)
                            {
                                this.sideMinAndMaxMarkers.Add(m);

                                int xpos = tScale.TransformToPixel(minFreq);
                                this.sideMin1.Add(new Point(xpos, y1g));
                                this.sideMax1.Add(new Point(xpos, y2g));

                                xpos = tScale.TransformToPixel(maxFreq);
                                this.sideMin2.Add(new Point(xpos, y1g));
                                this.sideMax2.Add(new Point(xpos, y2g));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the four index-aligned value lists. Curves in calcCurves get fresh dictionaries
        /// per record; other curves copy their old entries. New lists are assigned, so lists read
        /// earlier by other code stay unchanged.
        /// </summary>
        public void UpdateValuesAndPixelValues(List<Curve> calcCurves)
        {
            List<Curve> curves = this.Manager.AcManager.Curves;

            if (calcCurves == null)
                calcCurves = curves;

            ScaleDouble tsd = this.Manager.AbManager.TickAxis.CurrentScale;
            ScaleDouble sd = this.Manager.AbManager.BaseAxis.CurrentScale;
            ScaleType currentBaseScaleType = sd.Type;

            List<Curve> oldValueCurves = this.valueCurves;
            List<Orientation> oldValueAlign = this.valueAlign;
            List<List<MarkerValue>> oldValueList = this.valueList;
            List<List<Dictionary<Marker, MarkerValue>>> oldValueListWithAllRecords = this.valueListWithAllRecords;

            this.valueCurves = new List<Curve>(curves.Count);
            this.valueAlign = new List<Orientation>(curves.Count);
            this.valueList = new List<List<MarkerValue>>(curves.Count);
            // The capacity hint only sizes the list; entries are appended per curve.
            this.valueListWithAllRecords = new List<List<Dictionary<Marker, MarkerValue>>>(this.Manager.LayoutManager.PlaneCountSetting);

            bool markerCollapseEnabled = this.settings.EnableCollapsedMarkers;
            bool contour = this.Manager.LayoutManager.Contour;

            foreach (Curve c in curves)
            {
                List<Dictionary<Marker, MarkerValue>> recordsMarkerValues = new List<Dictionary<Marker, MarkerValue>>(this.Manager.LayoutManager.PlaneCountSetting);    //each record has its own dictionary.

                if (calcCurves.Contains(c))
                {
                    //calculate new value list
                    ScaleDouble sdn = this.Manager.AcManager.GetValueAxis(c).CurrentScale;
                    for (int recordNumber = 0; recordNumber < this.Manager.LayoutManager.PlaneCountSetting; recordNumber++)
                    {
                        Dictionary<Marker, MarkerValue> dictionaryMarkerValuesForRecordNumber = new Dictionary<Marker, MarkerValue>();

                        // A record without paint data still gets an empty dictionary, so the list
                        // index keeps equal to the record number.
                        if (c.HasPaintData(recordNumber))
                        {
                            foreach (Marker m in this.visMarkers_forValues)
                            {
                                if (markerCollapseEnabled && m.Collapsed)
                                    continue;  /*don't need to know the coord for sidebands so skip*/
                                double freq;
                                bool ok;
                                freq = GetTickFreq(out ok, recordNumber, m);
                                if (!ok)
                                    continue;

                                // The tick frequency goes through the pixel position into
                                // base-axis units, because the curve is sampled on the base axis.
                                double xpos = sd.TransformToScaleFromContinuousPixel(tsd.TransformToContinuousPixel(freq));
                                double ypos = c.VisibleValueAt(xpos, recordNumber, currentBaseScaleType);
                                MarkerValue pList = null;
                                if (contour)
                                {
                                    int x = GetPxTickFreq(tsd, freq);//get the x coord to use
                                    int y = this.Manager.AtManager.Axis.GetPixelByRecord(recordNumber);
                                    // A value is kept when this record's row, or the next record's
                                    // row, has a non-negative pixel position.
                                    if (y >= 0 || this.Manager.AtManager.Axis.GetPixelByRecord(recordNumber + 1) >= 0)
                                    {
                                        // Fixed tracking points of the main tracking marker are
                                        // flagged for the ContourMarkerValue.
                                        bool drawRed = m.IsMainTracking && TrackingData != null && TrackingData.IsFixedPoint(recordNumber);
                                        pList = new ContourMarkerValue(freq, recordNumber, ypos, x, y, m.Color, m, drawRed);
                                    }
                                }
                                else
                                {
                                    if (!double.IsNaN(ypos))
                                    {
                                        // An in-range value gets real pixel coordinates. Out of
                                        // range it is still stored, with int.MaxValue coordinates,
                                        // which PaintMarkers skips when connecting dots.
                                        if (ypos <= sdn.Max && ypos >= sdn.Min && freq <= tsd.Max && freq >= tsd.Min)
                                        {
                                            //only if it is in range
                                            int x = GetPxTickFreq(tsd, freq);//get the x coord to use
                                            pList = new SpectrumMarkerValue(freq, ypos, x, sdn.TransformToPixel(ypos), m.Color, m);
                                        }
                                        else
                                        {
                                            pList = new SpectrumMarkerValue(freq, ypos, int.MaxValue, int.MaxValue, m.Color, m);
                                        }
                                    }
                                }
                                if (pList != null)
                                    dictionaryMarkerValuesForRecordNumber.Add(m, pList);
                            }
                        }
                        // The front record's values are also copied into valueList for callers
                        // that only need the front plane.
                        if (recordNumber == this.Manager.LayoutManager.PlaneCountSetting - 1)          //front plane should also be known seperately
                        {
                            valueList.Add(new List<MarkerValue>(dictionaryMarkerValuesForRecordNumber.Values));
                        }

                        recordsMarkerValues.Add(dictionaryMarkerValuesForRecordNumber);
                    }

                    this.valueListWithAllRecords.Add(recordsMarkerValues);
                    this.valueCurves.Add(c);
                    this.valueAlign.Add(Orientation.Horizontal);
                }
                else
                {
                    // A curve not recalculated keeps its old entries only if it was present
                    // before; otherwise it gets none, and all four lists skip it together.
                    int index = oldValueCurves.IndexOf(c);
                    if (index >= 0 && index < oldValueList.Count)
                    {
                        this.valueCurves.Add(c);
                        this.valueList.Add(oldValueList[index]);
                        this.valueAlign.Add(oldValueAlign[index]);
                        this.valueListWithAllRecords.Add(oldValueListWithAllRecords[index]);
                    }
                }
            }
        }

        /// <summary>
        /// Empties the four curve-aligned lists together so their indices stay aligned.
        /// </summary>
        public void ClearAllCurveDependentValues()
        {
            this.valueCurves.Clear();
            this.valueAlign.Clear();
            this.valueList.Clear();
            this.valueListWithAllRecords.Clear();
        }

        /// <summary>
        /// Padding is 10 when collapsed markers are enabled and the XOR of the three flip flags is
        /// false, otherwise 5. For example, horFlipped true with the other two false gives XOR
        /// true, so the padding is 5.
        /// </summary>
        private int GetMarkerLabelOffset(Marker m, int textHeight)
        {
            bool vertFlipped = this.Manager.AcManager.NotHiddenValueAxes[0].Layout.Flipped;
            bool horFlipped = this.Manager.LayoutManager.BaseAlign == Orientation.Horizontal;
            bool tickFlipped = this.Manager.AbManager.TickAxis.Layout.Position == Position.TopLeft;
            int padding = this.settings.EnableCollapsedMarkers && !((vertFlipped ^ horFlipped) ^ tickFlipped) ? 10 : 5;
            return this.Manager.AcManager.NotHiddenValueAxes[0].Control.PixelPastMax(-padding);
        }

        /// <summary>
        /// Puts a contour label 5 pixels past the selected row, or before it when it would pass the
        /// axis end. For example, row 200, text height 14, PixelMax 210: 219 &gt; 210, so 200 - 19
        /// = 181.
        /// </summary>
        private int GetMarkerLabelPositionForContourLabel(Marker m, int textHeight)
        {
            bool vertFlipped = this.Manager.AtManager.Axis.Layout.Flipped;
            bool horFlipped = this.Manager.LayoutManager.BaseAlign == Orientation.Horizontal;

            int valuePoint = Manager.AtManager.Axis.GetPixelByRecord(this.Manager.AcManager.SelectedRecord);
            if (vertFlipped == horFlipped)
            {
                if (valuePoint + 5 + textHeight > this.Manager.AtManager.Axis.Control.PixelMax)
                    valuePoint -= 5 + textHeight;
                else
                    valuePoint += 5;
            }
            else
            {
                if (valuePoint + 5 + textHeight > this.Manager.AtManager.Axis.Control.PixelMin)
                    valuePoint -= 5 + textHeight;
                else
                    valuePoint += 5;
            }

            return valuePoint;
        }

        /// <summary>
        /// Builds each visible labelled marker's text and rText in horizontal coordinates. Markers
        /// without a definition name are skipped, and Ids whose frequency fails go into
        /// markerIdsNotOk.
        /// </summary>
        public void UpdateFreqLabels(Graphics gfx, List<Guid> markerIdsNotOk)
        {
            if (Manager.AcManager.NotHiddenValueAxes.Count == 0)
                return;

            if (settings.HideMarkerFrontLines)
                return;

            Font font = this.Manager.Res.scaledFontLabel.ActualFont;
            Axis tickAxis = Manager.AbManager.TickAxis;
            ScaleDouble tScale = tickAxis.CurrentScale;
            bool contour = this.Manager.LayoutManager.Contour;

            // Only markers with showText set are labelled; the others keep their previous rText.
            List<Marker> listToCheck = visMarkers.FindAll(m => m.showText);
            string precisionSpecifier = GetPrecisionSpecifier(this.Manager.AbManager.TickAxis);
            string tickLabel = this.Manager.AbManager.TickAxis.Layout.Label;
            string xlabel = string.IsNullOrEmpty(tickLabel) ? string.Empty : tickLabel;
            string tickAxisUnit = this.Manager.AbManager.TickAxisUnit;
            // Inverted scale types show 1/freq in the label instead of freq.
            bool isInvertedScaleType = AbManager.IsInvertedScaleType(this.Manager.AbManager.TickAxis.CurrentScaleType);

            bool showFactorInHarmonicLabel = this.settings.EnableFactoredLabelingForHarmonics;
            bool showXValueInLabel = this.settings.ShowXValueInMarkerLabel;
            bool showFactorInLabel = this.settings.ShowFactorInMarkerLabel;
            IModuleNumberProvider mnp = null;
            foreach (Marker m in listToCheck)
            {
                MarkerDefinition markerDefinition = this.settings.AllCurrentEnabledMarkerDefinitions.Find(z => z.Id == m.Id);
                // A null definition, or a definition with a null Name, skips the marker.
                if (markerDefinition?.Name == null)
                    continue;

                double freq;
                bool ok;
                if (contour)
                    freq = GetVisibleTickFreqForContourLabel(out ok, m);
                else
                    freq = GetFrontTickFreq(out ok, m);

                if (!ok)
                {
                    if (!markerIdsNotOk.Contains(m.Id))
                        markerIdsNotOk.Add(m.Id);
                    continue;
                }
                int x = GetPxTickFreq(tScale, freq);

                Size stringLength;
                int offsetX;

                if (!m.IsSideBand)
                {
                    string name = "";
                    // Only main markers are in currentMarkers, so harmonics never show the
                    // definition name.
                    if (currentMarkers.Contains(m) && !string.IsNullOrEmpty(markerDefinition.Name))
                    {
                        name = markerDefinition.Name;
                        if (markerDefinition.IsLinkedInspectraMarker())
                        {
                            // The service is looked up once per call and only when a linked marker
                            // needs its module number.
                            if (mnp == null)
                                mnp = Manager.View.ViewHost3.GetService(typeof(IModuleNumberProvider)) as IModuleNumberProvider;

                            if (mnp != null)
                            {
                                int moduleNumber = mnp.GetModuleNumber(markerDefinition.InspectraModuleId);
                                if (moduleNumber >= 0)
                                {
                                    name = moduleNumber + ":" + name;
                                }
                            }
                        }
                    }

                    int posHarmonicMultiplier = m.HarmonicMultiplier;
                    string tickFormatted;
                    if (isInvertedScaleType && !string.IsNullOrEmpty(xlabel))
                    {
                        tickFormatted = (1.0 / freq).ToString(precisionSpecifier) + " " + xlabel;
                    }
                    else
                    {
                        tickFormatted = freq.ToString(precisionSpecifier) + " " + tickAxisUnit;
                    }
                    // A zero multiplier marks a main marker: it shows the name, plus the value for
                    // the interactive marker or when ShowXValueInMarkerLabel is set.
                    if (posHarmonicMultiplier == 0)
                    {
                        if (IsInteractiveMarkerId(m.Id) || showXValueInLabel)
                        {
                            m.text = (string.IsNullOrEmpty(name) ? string.Empty : (name + ": "))
                                + tickFormatted;
                        }
                        else
                        {
                            m.text = name;
                        }
                    }
                    else
                    {
                        if (!showFactorInHarmonicLabel)
                        {
                            if (IsInteractiveMarkerId(m.Id) || showXValueInLabel)
                            {
                                m.text = tickFormatted;
                            }
                            else
                            {
                                m.text = string.Empty;
                            }
                        }
                        else if (IsInteractiveMarkerId(m.Id) || showXValueInLabel)
                        {
                            // With factored labels a third harmonic reads "3: value" and a
                            // multiplier of -2 reads "1/2: value".
                            if (posHarmonicMultiplier < 0)
                                m.text = 1 + "/" + (-posHarmonicMultiplier).ToString() + ": " + tickFormatted;
                            else
                                m.text = posHarmonicMultiplier + ": " + tickFormatted;
                        }
                        else if (posHarmonicMultiplier < 0)
                        {
                            m.text = 1 + "/" + (-posHarmonicMultiplier).ToString();
                        }
                        else
                        {
                            m.text = posHarmonicMultiplier.ToString();
                        }
                    }

                    // The factor suffix uses the tick precision; for example, Factor 2.5 with "f2"
                    // appends " (2.50 X)".
                    if (showFactorInLabel && !IsInteractiveMarkerId(m.Id))
                    {
                        m.text += " (" + m.Factor.ToString(precisionSpecifier) + " X)";
                    }
                }
                else if (this.settings.ShowSidebandLabels)
                {
                    // With sideband labels switched off, a sideband's text is not changed here.
                    m.text = GetSidebandTooltip(markerDefinition, m.SidebandMultiplier);
                }

                stringLength = TextUtility.MeasureText(gfx, m.text, font);
                // The label goes right of the line if it fits within the tick axis pixel range,
                // otherwise left. For example, x 480, width 60, HGAP 5, range 500: 545 is not less
                // than 500, so offsetX = 480 - 60 - 5 = 415.
                if (x + stringLength.Width + HGAP < tickAxis.Control.PixelRange)
                {
                    offsetX = x;
                    m.gapLeft = true;
                }
                else
                {
                    offsetX = x - stringLength.Width - HGAP;
                    m.gapLeft = false;
                }

                // Collapsed markers get an empty rectangle, so overlap removal and hover tests
                // ignore their labels.
                if (this.settings.EnableCollapsedMarkers && m.Collapsed)
                {
                    m.rText = Rectangle.Empty;
                }
                else if (contour)
                {
                    m.rText = new Rectangle(offsetX, GetMarkerLabelPositionForContourLabel(m, stringLength.Height),
                        stringLength.Width + HGAP, stringLength.Height);
                }
                else
                {
                    m.rText = new Rectangle(offsetX, GetMarkerLabelOffset(m, stringLength.Height),
                        stringLength.Width + HGAP, stringLength.Height);
                }
            }
        }

        /// <summary>
        /// Chooses enough decimals to resolve one pixel. Linear: 0 to 1000 over 500 pixels is 2 per
        /// pixel, giving "f1"; 0 to 1 over 500 pixels is 0.002, giving "f4". Other scale types
        /// measure the decade from Min to min(10 * Min, Max).
        /// </summary>
        public static string GetPrecisionSpecifier(Axis tAxis)
        {
            int freqPrecision;
            if (tAxis.CurrentScaleType == ScaleType.AmplLin)
            {
                freqPrecision = 1 + Math.Max(0, -(int)Math.Floor(Math.Log10((tAxis.CurrentScale.Max - tAxis.CurrentScale.Min) / tAxis.Control.PixelRange)));
            }
            else
            {
                double rMin = tAxis.CurrentScale.Min;
                double rMax = Math.Min(10 * rMin, tAxis.CurrentScale.Max);
                int rPixels = Math.Abs(tAxis.CurrentScale.TransformToPixel(rMax) - tAxis.CurrentScale.TransformToPixel(rMin));
                freqPrecision = 1 + Math.Max(0, -(int)Math.Floor(Math.Log10((rMax - rMin) / rPixels)));
            }

            return "f" + freqPrecision.ToString();
        }

        /// <summary>
        /// This function applies the new layout to the fft view content.
        ///
        /// NOTE.
        /// This function is used to determine the offesets of labels and such, ie this function determines the layout. The actual numbers are calculated elsewhere
        /// </summary>
        /// <param name="markers">whether to apply to the markers</param>
        /// <param name="values">whether to apply to the value points</param>
        /// <param name="freqLabels">whether to apply to the frequency labels</param>
        public void ApplyLayout(bool markers, bool values, bool freqLabels)
        {
            // Swaps X and Y of marker points, side lines, values and labels for vertical tick
            // alignment. Marker points are swapped on every call, so it must run once per fresh
            // UpdatePixels.
            Orientation tickAlign = this.Manager.LayoutManager.BaseAlign;
            bool contour = this.Manager.LayoutManager.Contour;

            if (markers)
            {
                if (tickAlign == System.Windows.Forms.Orientation.Vertical)
                {
                    //flip the main markers
                    foreach (Marker mi in this.visMarkers)
                        mi.FlipAlign();
                    // Markers that only carry values are not in visMarkers, so they are flipped
                    // here separately and flipped only once.
                    foreach (Marker mi in this.visMarkers_forValues)
                    {
                        if (!this.visMarkers.Contains(mi))
                            mi.FlipAlign();
                    }

                    //flip side marker lines
                    for (int i = 0; i < this.sideMin1.Count; ++i)
                    {
                        this.sideMin1[i] = new Point(this.sideMin1[i].Y, this.sideMin1[i].X);
                        this.sideMax1[i] = new Point(this.sideMax1[i].Y, this.sideMax1[i].X);
                        this.sideMin2[i] = new Point(this.sideMin2[i].Y, this.sideMin2[i].X);
                        this.sideMax2[i] = new Point(this.sideMax2[i].Y, this.sideMax2[i].X);
                    }
                }
            }
            if (values)
            {
                int counter = 0;
                foreach (List<Dictionary<Marker, MarkerValue>> list in valueListWithAllRecords)
                {
                    // valueAlign records the orientation already applied, so each curve's
                    // locations are swapped only when it differs from the current alignment.
                    if (this.valueAlign[counter++] != tickAlign)
                    {
                        this.valueAlign[counter - 1] = tickAlign;
                        foreach (Dictionary<Marker, MarkerValue> markerDictionary in list)
                        {
                            // for interpolated markers
                            foreach (Marker m in markerDictionary.Keys)
                            {
                                markerDictionary[m].Location = new Point(markerDictionary[m].Location.Y, markerDictionary[m].Location.X);
                            }
                        }
                    }
                }
            }

            if (freqLabels)
            {
                //fixup the freqlabel text positions in accordance with the orientation
                List<Marker> listToCheck = this.visMarkers.FindAll(m => m.showText);
                if (!contour)
                {
                    bool valueFlipped = this.Manager.LayoutManager.ValueFlipped;

                    // These two configurations have labels measured from the other edge, so each
                    // rectangle moves up by its own height before any swap.
                    if ((tickAlign == Orientation.Horizontal & valueFlipped)
                        || (tickAlign == Orientation.Vertical && !valueFlipped))
                    {
                        foreach (Marker m in listToCheck)
                            m.rText.Y -= m.rText.Height;
                    }
                }
                // The rectangle's position and size are both transposed to match the swapped
                // coordinates.
                if (tickAlign == Orientation.Vertical)
                {
                    //flip marker text coordinates
                    foreach (Marker m in listToCheck)
                        m.rText = new Rectangle(m.rText.Y, m.rText.X, m.rText.Height, m.rText.Width);
                }
            }
        }

        /// <summary>
        /// Updates all value labels without updating and redrawing the markers. Is used by the slaves to sync
        /// </summary>
        public void UpdateValueLabels()
        {
            // Used by slaves to refresh only the popup; the Graphics object is used for text
            // measuring and then disposed.
            using (Graphics gfx = Manager.Chart.CreateGraphics())
            {
                if (this.UpdateValueLabels(gfx))
                {
                    this.InvalidatePopup();
                }
            }
        }

        /// <summary>
        /// Updates all value labels without updating and redrawing the markers.
        /// </summary>
        /// <param name="gfx"> The graphics object used for text measurements</param>
        public bool UpdateValueLabels(Graphics gfx)
        {
            Rectangle oldPopup = (valuePopup != null) ? valuePopup.rText : Rectangle.Empty;
            string oldText = (valuePopup == null) ? string.Empty : valuePopup.text;
            int oldRecordNr = recordNrPopup;
            this.UpdateNearestMarkerValue();
            // A non-negative recordNrPopup means a value was found within 20 pixels.
            if (recordNrPopup >= 0)
            {
                Size offset = this.Manager.LayoutManager.FrontPlaneOffset;
                Rectangle bounds = this.Manager.LayoutManager.FrontPlaneBounds;

                bool tickScaleInverted = this.Manager.AbManager.ScaleTypeInverted;

                if (valuePopup != null)
                {
                    AxisValue curveAxis = Manager.AcManager.GetValueAxis(curvePopup);
                    GetPrecisions(out int xPrecision, out int yPrecision, curvePopup);

                    double xValue = valuePopup.x;
                    if (tickScaleInverted)
                        xValue = 1.0 / xValue;
                    // Precision follows GetPrecisions for the popup's curve. DecibelAmpl axes show
                    // 20 * log10(y), so y = 0.1 reads -20.
                    valuePopup.text = " x = " + xValue.ToString("f" + xPrecision.ToString());
                    if (curveAxis.CurrentScaleType != ScaleType.DecibelAmpl)
                        valuePopup.text += "\n y = " + valuePopup.y.ToString("g" + yPrecision.ToString());
                    else
                        valuePopup.text += "\n y = " + (20 * Math.Log10(valuePopup.y)).ToString("g" + yPrecision.ToString());

                    Point positionPopup = valuePopup.Location;
                    Size lengthPopup = TextUtility.MeasureText(gfx, valuePopup.text, this.Manager.Res.scaledFontLabel.ActualFont);
                    // The popup sits right of the point if it fits, else left, and above if there
                    // is room, else below. For example, point (100, 50) with text 80 by 30 and
                    // width 300 gives X 110 and Y 13.
                    positionPopup.X += positionPopup.X + lengthPopup.Width + 10 < bounds.Width ? 10 : -lengthPopup.Width - 10;
                    positionPopup.Y += positionPopup.Y - lengthPopup.Height - 7 > 0 ? -lengthPopup.Height - 7 : 7;
                    valuePopup.rText = new Rectangle(positionPopup, lengthPopup);

                    Rectangle rOlw = new Rectangle(positionPopup + offset, lengthPopup);
                    Rectangle rVal = new Rectangle(valuePopup.Location + offset, Size.Empty);

                    Rectangle.Inflate(Rectangle.Union(rOlw, rVal), 1, 1);

                    // The overlay bounds are in chart coordinates: the front-plane offset is added
                    // and the point is included, with 1 pixel of margin.
                    this.olwPopup.Bounds = Rectangle.Inflate(Rectangle.Union(rOlw, rVal), 1, 1);
                }

                // A moved rectangle or new text requests a repaint.
                if (oldPopup != (valuePopup == null ? Rectangle.Empty : valuePopup.rText)
                    || (valuePopup != null && valuePopup.text != oldText))
                {
                    return true;
                }

                return false;
            }
            else
            {
                // With no value found, a repaint is requested only when the previous call had
                // found one.
                return recordNrPopup != oldRecordNr;
            }
        }

        public void UpdateNearestMarkerValue()
        {
            this.valuePopup = null;
            this.curvePopup = null;
            this.recordNrPopup = -1;

            Point mouseCoord = this.Manager.Chart.GetLastMouseLocation();
            // The search writes straight into the three popup fields.
            this.GetNearestMarkerValue(mouseCoord, out this.recordNrPopup, out this.valuePopup, out this.curvePopup);
        }

        /// <summary>
        /// Searches the visible records FirstRecord..LastRecord of every visible curve for the
        /// value closest to the mouse, within 20 pixels. It returns nothing when the interactive
        /// marker is inactive and static markers are disabled.
        /// </summary>
        public void GetNearestMarkerValue(Point pMouse, out int recordNr, out MarkerValue markerValue, out Curve curve)
        {
            markerValue = null;
            curve = null;
            recordNr = -1;
            if (!this.settings.InteractiveMarkerDefinition.Active && !this.settings.StaticMarkersEnabled)
                return;

            int closest = int.MaxValue;
            for (int curveIndex = 0; curveIndex < valueListWithAllRecords.Count; ++curveIndex)
            {
                List<Dictionary<Marker, MarkerValue>> recordsDictionary = valueListWithAllRecords[curveIndex];
                Curve c = valueCurves[curveIndex];
                if (c.Hidden)
                    continue;
                AxisValue curveAxis = this.Manager.AcManager.GetValueAxis(c);
                if (curveAxis == null || curveAxis.Hidden)
                    continue;

                for (int recordIndex = this.Manager.LayoutManager.FirstRecord; recordIndex <= this.Manager.LayoutManager.LastRecord; recordIndex++)
                {
                    if (recordIndex >= recordsDictionary.Count)
                        continue;

                    Size offset = this.Manager.LayoutManager.GetPlaneOffset(recordIndex);
                    // Each record plane is shifted, so the mouse point is shifted back into that
                    // plane's coordinates.
                    Point pPlane = pMouse - offset;

                    Dictionary<Marker, MarkerValue> dictionaryMarkerValue = recordsDictionary[recordIndex];
                    if (dictionaryMarkerValue != null)
                    {
                        foreach (KeyValuePair<Marker, MarkerValue> kvp in dictionaryMarkerValue)
                        {
                            MarkerValue mValue = kvp.Value;
                            int dX = pPlane.X - kvp.Value.Location.X;
                            int dY = pPlane.Y - kvp.Value.Location.Y;
                            int d = dX * dX + dY * dY;
                            // Squared distance under 400 means within 20 pixels; for example, dx
                            // 12 and dy 15 give 369, which qualifies.
                            if (d < 400 && d < closest)
                            {
                                closest = d;
                                markerValue = mValue;
                                curve = c;
                                recordNr = recordIndex;
                            }
                        }
                    }
                }
            }
        }

        public double GetXMarkerValue()
        {
            if (valuePopup == null)
                return double.NaN;

            return valuePopup.x;
        }

        public double GetYMarkerValue()
        {
            if (valuePopup == null)
                return double.NaN;

            // The pixel along the value direction is converted back through the synchronization
            // curve's value axis, not the popup curve's axis.
            int p = this.Manager.LayoutManager.BaseAlign == Orientation.Horizontal ? valuePopup.Location.Y : valuePopup.Location.X;
            Curve c = this.Manager.AcManager.GetSynchronizationCurve();
            AxisValue curveAxis = this.Manager.AcManager.GetValueAxis(c);
            if (curveAxis == null)
                return double.NaN;

            int pMin = curveAxis.Control.PixelMin;
            int pMax = curveAxis.Control.PixelMax;
            // The range test allows either pixel direction of the axis; outside it, NaN is
            // returned.
            if (pMin < pMax ? p >= pMin && p <= pMax : p <= pMin && p >= pMax)
            {
                return curveAxis.CurrentScale.TransformToScale(p);
            }
            else
                return double.NaN;
        }

        /// <summary>
        /// Uses the current cursor position rather than the last stored mouse location, and returns
        /// the record's CenterTime or long.MinValue on any failure.
        /// </summary>
        public long GetTMarkerValue()
        {
            Curve c = this.Manager.AcManager.GetSynchronizationCurve();
            if (c == null)
                return long.MinValue;

            Point pMouse = this.Manager.Chart.PointToClient(Cursor.Position);

            this.GetNearestMarkerValue(pMouse, out int recordNr, out MarkerValue val, out c);
            if (val == null)
                return long.MinValue;

            CurveData cd = c.GetCurveData(recordNr);
            if (cd == null)
                return long.MinValue;

            return cd.CenterTime;
        }

        public string GetMarkerDescriptionOfMarkerValue()
        {
            Curve c = this.Manager.AcManager.GetSynchronizationCurve();
            if (c == null)
                return string.Empty;

            Point pMouse = this.Manager.Chart.PointToClient(Cursor.Position);
            // The out curve overwrites c, so CurveData comes from the curve the nearest value
            // belongs to.
            this.GetNearestMarkerValue(pMouse, out _, out MarkerValue val, out c);
            if (val != null)
            {
                return GetMarkerDescriptionOfMarkerValue(val, settings.GetMarkerDefinitionWithId(val.Marker.GetGuid()), (object)val.Marker == settings.InteractiveMarkerDefinition);
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds text such as "A (x3)" or "A (1/2)" for harmonics and "A (+2x Offset)" for
        /// sidebands. The interactive marker otherwise gets "(1x)", and an empty name gives "-".
        /// </summary>
        public static string GetMarkerDescriptionOfMarkerValue(MarkerValue markerValue, MarkerDefinition md, bool bInteractiveMarker)
        {
            if (md == null)
                return string.Empty;

            IMarker marker = markerValue.Marker;
            Guid markerId = marker.GetGuid();

            double harmonicMultiplier = marker.GetHarmonicMultiplier();
            double offsetMultiplier = marker.GetOffsetFactor();

            // Multipliers that are NaN or strictly between -1 and 1 count as none; the harmonic
            // check wins over the offset check.
            bool hasHarmonicMultiplier = !double.IsNaN(harmonicMultiplier) && (harmonicMultiplier <= -1.0 || harmonicMultiplier >= 1.0);
            bool hasOffsetFactor = !double.IsNaN(offsetMultiplier) && (offsetMultiplier <= -1.0 || offsetMultiplier >= 1.0);

            string name = md.Name;
            if (hasHarmonicMultiplier)
            {
                if (name != string.Empty)
                    name = name + " ";
                if (harmonicMultiplier > 0)
                    return name + "(x" + harmonicMultiplier + ")";
                else
                    return name + "(1/" + (-harmonicMultiplier) + ")";
            }
            else if (hasOffsetFactor)
            {
                if (name != string.Empty)
                    name = name + " ";

                if (offsetMultiplier > 0)
                    return name + "(+" + offsetMultiplier + "x " + Properties.Resources.Offset + ")";
                else
                    return name + "(" + offsetMultiplier + "x " + Properties.Resources.Offset + ")";
            }
            else if (bInteractiveMarker)
            {
                return "(1x)";
            }

            if (name == "")
                return "-";
            else
                return name;
        }

        /// <summary>
        /// Both precisions are max(0, -floor(log10(units per pixel))). For example, 0 to 10 over
        /// 200 pixels gives 0.05 and a precision of 2.
        /// </summary>
        public void GetPrecisions(out int xPrecision, out int yPrecision, Curve c)
        {
            Axis tickAxis = this.Manager.AbManager.TickAxis;
            Axis valueAxis = this.Manager.AcManager.GetValueAxis(c);
            yPrecision = Math.Max(0, -(int)Math.Floor(Math.Log10((valueAxis.CurrentScale.Max - valueAxis.CurrentScale.Min) / valueAxis.Control.PixelRange)));
            xPrecision = Math.Max(0, -(int)Math.Floor(Math.Log10((tickAxis.CurrentScale.Max - tickAxis.CurrentScale.Min) / tickAxis.Control.PixelRange)));
        }

        /// <summary>
        /// Sorts by descending front frequency. A pair where either lookup fails compares as equal.
        /// </summary>
        private int Compare(Marker m1, Marker m2)
        {
            double t1, t2;
            bool ok1, ok2;

            t1 = this.GetFrontTickFreq(out ok1, m1);
            t2 = this.GetFrontTickFreq(out ok2, m2);

            if (!ok1 || !ok2)
                return 0; //cannot compare

            return t2.CompareTo(t1);
        }

        /// <summary>
        /// Moves the markers its freq and sideband labels and the value points and sideband labels to stop them from overlapping
        /// </summary>
        public void RemoveFreqOverlap()
        {
            List<Marker> listToCheck = visMarkers.FindAll(m => m.showText);
            listToCheck.Sort(Compare);
            List<Rectangle> rects = new List<Rectangle>();
            foreach (Marker m in listToCheck)
                rects.Add(m.rText);

            //also add the legend
            if (Manager.Legend.Visible)
            {
                Rectangle r = Manager.Legend.Bounds;
                LayoutManager lm = Manager.LayoutManager;
                if (lm.PlaneCount > 1)
                {
                    //if it is painted in the background plane the coordinates need to be adjusted
                    Size s = lm.FrontPlaneOffset;
                    r.Offset(-s.Width, -s.Height);
                }
                rects.Add(r);
            }

            if (Manager.LayoutManager.Contour)
            {
                // In contour layout an 8 by 8 box at each marker's point keeps labels off the
                // triangles.
                foreach (Marker m in listToCheck)
                {
                    Rectangle rForMarkerTriangle = new Rectangle(m.p1.X, m.p1.Y, 8, 8);
                    rects.Add(rForMarkerTriangle);
                }
            }

            //calculate the flip settings
            bool[] flipSettings = new bool[listToCheck.Count];
            // Contour labels move away from the nearer end of the record axis, adjusted for axis
            // flipping. Other layouts move according to ValueFlipped.
            for (int i = 0; i < listToCheck.Count; i++)
            {
                if (this.Manager.LayoutManager.Contour)
                {
                    int coordinate = this.Manager.LayoutManager.BaseAlign == Orientation.Horizontal ? listToCheck[i].rText.Y : listToCheck[i].rText.X;
                    if (Math.Abs(coordinate - this.Manager.AtManager.Axis.Control.PixelMin) > Math.Abs(coordinate - this.Manager.AtManager.Axis.Control.PixelMax))
                        flipSettings[i] = this.Manager.AtManager.Axis.Layout.Flipped;
                    else
                        flipSettings[i] = !this.Manager.AtManager.Axis.Layout.Flipped;
                }
                else
                {
                    flipSettings[i] = this.Manager.LayoutManager.ValueFlipped;
                }
            }

            //move the freqlabels and general movement
            for (int i = listToCheck.Count - 1; i >= 0; --i)
            {
                // Only rectangles after i are checked: labels of lower frequency that are already
                // settled, the legend and the triangle boxes.
                for (int j = i + 1; j < rects.Count; j++)
                {
                    if (rects[i].IntersectsWith(rects[j]))
                    {
                        if (this.Manager.LayoutManager.BaseAlign == Orientation.Horizontal)
                        {
                            //already align so we can easy set the offset
                            if (flipSettings[i])
                                listToCheck[i].rText.Y -= rects[i].Height + VGAP;
                            else
                                listToCheck[i].rText.Y += rects[i].Height + VGAP;
                        }
                        else
                        {
                            if (flipSettings[i])
                                listToCheck[i].rText.X += rects[i].Width + VGAP;
                            else
                                listToCheck[i].rText.X -= rects[i].Width + VGAP;
                        }
                        rects[i] = listToCheck[i].rText;
                        // i++ cancels the loop's --i, so the moved label is checked again until it
                        // clears every later rectangle.
                        i++;
                        break;
                    }
                }
            }
        }

        public bool GetMarkerCannotBeShown(Guid markerId)
        {
            return !this.markerIdsThatCanBeDrawn.Contains(markerId);
        }

        /// <summary>
        /// Performs the actual drawing of the markers.
        /// </summary>
        /// <param name="gfx">Graphicsobject on which to draw</param>
        public void PaintMarkers(Graphics gfx)
        {
            if (this.settings.HideTemporarily) return;
            if ((this.visMarkers == null) || (this.visMarkers_large == null) || (this.visMarkers_small == null))
                return;

            if (!this.settings.InteractiveMarkerDefinition.Active
                && !this.settings.TrackingMarkerDefinition.Active
                && !(this.settings.StaticMarkersEnabled && this.settings.HasActiveStaticMarkers()))
                return;

            bool connectMarkerDots = this.settings.ConnectMarkerDots;
            bool markerCollapseEnabled = this.settings.EnableCollapsedMarkers;
            bool contour = this.Manager.LayoutManager.Contour;


            // The transform is restored before each record and at the end, so plane translations
            // do not pile up.
            Matrix m_backupMatrix = gfx.Transform.Clone();

            ResourceSettings res = Manager.Res;
            ResourceManager rm = Manager.ResourceManager;
            LayoutManager lm = this.Manager.LayoutManager;

            Size s = lm.FrontPlaneOffset;
            gfx.TranslateTransform(s.Width, s.Height);


            // One brush and pen per distinct main-marker color; submarkers share their parent's
            // color, so the lookups below succeed. The pens are shared, so each width or dash
            // change is undone after use.
            var curveMarkerBrushes = new Dictionary<Color, Brush>();
            var curveMarkerPens = new Dictionary<Color, Pen>();
            foreach (Marker m in this.currentMarkers)
            {
                if (!curveMarkerBrushes.ContainsKey(m.Color))
                    curveMarkerBrushes.Add(m.Color, rm.ManagedBrush(m.Color));

                if (!curveMarkerPens.ContainsKey(m.Color))
                {
                    Pen p = rm.ManagedPen(m.Color);
                    curveMarkerPens.Add(m.Color, p);
                }
            }

            AxisControl valueControl = this.Manager.AcManager.NotHiddenValueAxes[0].Control;
            bool vControlVertical = valueControl.Parent.Layout.Align == Orientation.Vertical;
            bool vControlFlipped = valueControl.Parent.Layout.Flipped;
            bool tickAxisOnOtherSide = this.Manager.AbManager.TickAxis.Layout.Position == Position.TopLeft;
            Dictionary<Guid, int> stackPixelShifts = new Dictionary<Guid, int>();

            foreach (Marker m in this.visMarkers)
            {
                Pen curvePen = curveMarkerPens[m.Color];
                curvePen.DashStyle = m.DashStyle;
                // Bold adds 1 to the width and highlighting another 1; both are subtracted again
                // in reverse order.
                if (m.Bold) curvePen.Width += 1;

                bool bMarkerHighlighted = highlightedMarkerIds.Contains(m.Id);
                if (!m.Collapsed)
                {
                    //no need to draw what you can't see
                    if (bMarkerHighlighted) curvePen.Width += 1;

                    if (this.markerIdsThatCanBeDrawn.Contains(m.Id))
                    {
                        int stackShift = 0;
                        // Contour draws only the gripper. Otherwise Paint also returns the pixel
                        // shift of the stacked triangle, which the sideband lines use.
                        if (contour)
                            m.PaintMarkerGripperOnly(gfx, curveMarkerBrushes[m.Color], curvePen);
                        else
                            m.Paint(gfx, curveMarkerBrushes[m.Color], curvePen, this.markerStackLayer, out stackShift);

                        if (markerCollapseEnabled)
                            stackPixelShifts[m.Id] = stackShift;
                    }

                    if (bMarkerHighlighted) curvePen.Width -= 1;
                }

                if (m.Bold) curvePen.Width -= 1;
            }

            //draw sideband lines
            if (this.sideMinAndMaxMarkers != null && !contour)    //for contour layout sidebands are not visible
            {
                DashStyle sidebandStyle = this.settings.DashStyleSidebands;

                for (int i = 0; i < this.sideMinAndMaxMarkers.Count; ++i)
                {
                    Marker m = this.sideMinAndMaxMarkers[i];

                    if (m.Collapsed)
                        continue;

                    bool bMarkerHighlighted = highlightedMarkerIds.Contains(m.Id);
                    Pen curvePen = curveMarkerPens[m.Color];
                    curvePen.DashStyle = sidebandStyle;
                    if (m.Bold) curvePen.Width += 1;
                    if (bMarkerHighlighted) curvePen.Width += 1;

                    Point min1m = this.sideMin1[i];
                    Point min2m = this.sideMin2[i];
                    Point max1m = this.sideMax1[i];
                    Point max2m = this.sideMax2[i];

                    // With collapsing enabled, the span ends on the triangle side are shifted by
                    // the same stack offset as their marker.
                    if (markerCollapseEnabled)
                        ChangeSideBandPoints(stackPixelShifts, vControlVertical, vControlFlipped, tickAxisOnOtherSide, m, ref min1m, ref min2m, ref max1m, ref max2m);

                    gfx.DrawLine(curvePen, min1m, min2m);
                    if (!markerCollapseEnabled || !this.sideMinAndMaxMarkers[i].Collapsed)
                        gfx.DrawLine(curvePen, max1m, max2m);

                    if (bMarkerHighlighted) curvePen.Width -= 1;
                    if (m.Bold) curvePen.Width -= 1;
                }
            }
            // Pens go back to solid so the next use starts from a known style.
            foreach (Pen p in curveMarkerPens.Values)
                p.DashStyle = DashStyle.Solid;

            // Do not paint markervalues while the whole spectrum chart slides out
            if (!this.Manager.AbManager.IsPanning())
            {
                //draw point on graph
                int counter = 0;
                foreach (List<Dictionary<Marker, MarkerValue>> recordsDictionary in this.valueListWithAllRecords)
                {
                    if (valueCurves[counter].Hidden)
                    {
                        counter++;
                        continue;
                    }

                    // The dots use the curve's pool color; lines and outlines use the marker's
                    // color.
                    Brush curveBrush = rm.ManagedBrush(res.colorPool[valueCurves[counter].ColorIndex]);
                    int firstRecord = this.Manager.LayoutManager.FirstRecord;
                    if (firstRecord >= recordsDictionary.Count)
                        continue;

                    Dictionary<Marker, MarkerValue> dictionaryMarkerValue = recordsDictionary[firstRecord];
                    Size planeOffset = lm.GetPlaneOffset(firstRecord);
                    for (int recordIndex = firstRecord; recordIndex <= this.Manager.LayoutManager.LastRecord; recordIndex++)
                    {
                        if (recordIndex >= recordsDictionary.Count)
                            continue;

                        bool bFrontPlane = recordIndex == this.Manager.LayoutManager.PlaneCountSetting - 1;
                        bool bFrontPlaneMinusOne = recordIndex == this.Manager.LayoutManager.PlaneCountSetting - 2;
                        // Each record starts from the saved transform and then translates by its
                        // own plane offset.
                        gfx.Transform = m_backupMatrix;

                        Size newPlaneOffset = lm.GetPlaneOffset(recordIndex + 1);
                        Size oldPlaneOffset = planeOffset;
                        Dictionary<Marker, MarkerValue> dictionaryMarkerValueOld = dictionaryMarkerValue;
                        // The last record has no successor, so an empty dictionary means no
                        // connecting line is drawn from it.
                        Dictionary<Marker, MarkerValue> dictionaryMarkerValueNew = recordsDictionary.Count > recordIndex + 1 ? recordsDictionary[recordIndex + 1] : new Dictionary<Marker, MarkerValue>();

                        if (contour)
                        {
                            if (this.settings.ConnectMarkerDots)
                            {
                                foreach (Marker marker in dictionaryMarkerValueOld.Keys)
                                {
                                    // In contour layout a dot is connected to the same marker's
                                    // dot in the next record.
                                    if (dictionaryMarkerValueNew.TryGetValue(marker, out MarkerValue mValueNew) && dictionaryMarkerValueOld.TryGetValue(marker, out MarkerValue mValueOld))
                                    {
                                        Point p = mValueNew.Location;
                                        Point po = mValueOld.Location;
                                        Pen pen = curveMarkerPens[marker.Color];
                                        if (marker.Bold) pen.Width += 1;
                                        gfx.DrawLine(pen, p, po);
                                        if (marker.Bold) pen.Width -= 1;
                                    }
                                }
                            }

                            if (!HideMarkerDots)
                            {
                                foreach (MarkerValue mValue in dictionaryMarkerValueOld.Values)
                                {
                                    mValue.Paint(gfx, curveBrush, curveMarkerPens[mValue.Color], false);
                                }
                            }
                        }
                        // Only draw the records on the visible planes
                        else if (this.Manager.LayoutManager.PlaneCount != 1 || bFrontPlane)
                        {
                            // The next record's point is moved by the difference of plane offsets,
                            // since only the current record's offset is applied to the transform.
                            int deltaX = -oldPlaneOffset.Width + newPlaneOffset.Width;
                            int deltaY = -oldPlaneOffset.Height + newPlaneOffset.Height;

                            gfx.TranslateTransform(oldPlaneOffset.Width, oldPlaneOffset.Height);

                            // Do not draw the markervalue points off-screen
                            if (this.Manager.WaterfallAxisManager.GetPlaneOffsetFraction(recordIndex) >= 0.0)
                            {
                                if (connectMarkerDots)
                                {
                                    foreach (Marker marker in dictionaryMarkerValueOld.Keys)
                                    {
                                        if (dictionaryMarkerValueNew.TryGetValue(marker, out MarkerValue mValueNew) && dictionaryMarkerValueOld.TryGetValue(marker, out MarkerValue mValueOld))
                                        {
                                            Point p = mValueNew.Location;

                                            // Next to the front plane, a connection is drawn only
                                            // when the front point lies on the marker line.
                                            if (bFrontPlaneMinusOne && !marker.PointOnMarkerLine(p))
                                                continue;

                                            Point po = mValueOld.Location;
                                            // int.MaxValue coordinates mark values outside the
                                            // visible range, set in UpdateValuesAndPixelValues.
                                            if (po.X == int.MaxValue || po.Y == int.MaxValue || p.X == int.MaxValue || p.Y == int.MaxValue)
                                                continue;

                                            Pen pen = curveMarkerPens[marker.Color];
                                            if (marker.Bold)
                                                pen.Width += 1;
                                            p.Offset(deltaX, deltaY);
                                            gfx.DrawLine(pen, mValueOld.Location, p);
                                            if (marker.Bold)
                                                pen.Width -= 1;
                                        }
                                    }
                                }
                                if (!HideMarkerDots)
                                {
                                    foreach (MarkerValue mValue in dictionaryMarkerValueOld.Values)
                                    {
                                        mValue.Paint(gfx, curveBrush, curveMarkerPens[mValue.Color], bFrontPlane);
                                    }
                                }
                            }
                        }
                        dictionaryMarkerValue = dictionaryMarkerValueNew;
                        planeOffset = newPlaneOffset;
                    }
                    counter++;
                }
            }

            //paint frequency markers
            Brush backColorBrush = rm.ManagedBrush(res.backColor);
            // Horizontal labels are drawn in place. Vertical ones are rotated 90 degrees around
            // the top-right corner of their rText.
            if (this.Manager.LayoutManager.BaseAlign == Orientation.Horizontal)
            {
                foreach (Marker m in this.visMarkers)
                {
                    if (markerCollapseEnabled && m.Collapsed)
                        continue;   /*don't need to show labels*/
                    if (!this.markerIdsThatCanBeDrawn.Contains(m.Id))
                        continue;

                    m.PaintLabel(gfx, curveMarkerBrushes[m.Color], backColorBrush, curveMarkerPens[m.Color], res.scaledFontLabel.ActualFont, false, contour);
                }
            }
            else
            {
                Matrix matrixOld = gfx.Transform;
                foreach (Marker m in this.visMarkers)
                {
                    if (markerCollapseEnabled && m.Collapsed)
                        continue;   /*don't need to show labels*/

                    Matrix matrixNew = matrixOld.Clone();
                    matrixNew.Translate(m.rText.Right, m.rText.Top);
                    matrixNew.Rotate(90);
                    gfx.Transform = matrixNew;
                    if (this.markerIdsThatCanBeDrawn.Contains(m.Id))
                        m.PaintLabel(gfx, curveMarkerBrushes[m.Color], backColorBrush, curveMarkerPens[m.Color], res.scaledFontLabel.ActualFont, true, contour);
                }
            }

            gfx.Transform = m_backupMatrix;
        }

        /// <summary>
        /// Shifts one pair of span-line points by the stack offset; which pair and which axis
        /// depend on value-axis orientation, flipping and the tick axis side. For example,
        /// vertical, unflipped, tick axis not on the other side: both Min points move up by the
        /// shift.
        /// </summary>
        private static void ChangeSideBandPoints(Dictionary<Guid, int> stackPixelShifts, bool vControlVertical, bool vControlFlipped, bool tickaxisOnOtherSide, Marker m, ref Point sideMin1Point, ref Point sideMin2Point, ref Point sideMax1Point, ref Point sideMax2Point)
        {
            // A marker without a recorded shift keeps its points.
            if (stackPixelShifts.TryGetValue(m.Id, out int deltaHeight))
            {
                if (vControlVertical)
                {
                    if (!tickaxisOnOtherSide)
                    {
                        if (!vControlFlipped)
                        {
                            sideMin1Point.Y -= deltaHeight;
                            sideMin2Point.Y -= deltaHeight;
                        }
                        else
                        {
                            sideMax1Point.Y -= deltaHeight;
                            sideMax2Point.Y -= deltaHeight;
                        }
                    }
                    else
                    {
                        if (!vControlFlipped)
                        {
                            sideMax1Point.Y += deltaHeight;
                            sideMax2Point.Y += deltaHeight;
                        }
                        else
                        {
                            sideMin1Point.Y += deltaHeight;
                            sideMin2Point.Y += deltaHeight;
                        }
                    }
                }
                else
                {
                    if (!tickaxisOnOtherSide)
                    {
                        if (!vControlFlipped)
                        {
                            sideMax1Point.X -= deltaHeight;
                            sideMax2Point.X -= deltaHeight;
                        }
                        else
                        {
                            sideMin1Point.X -= deltaHeight;
                            sideMin2Point.X -= deltaHeight;
                        }
                    }
                    else
                    {
                        if (!vControlFlipped)
                        {
                            sideMin1Point.X += deltaHeight;
                            sideMin2Point.X += deltaHeight;
                        }
                        else
                        {
                            sideMax1Point.X += deltaHeight;
                            sideMax2Point.X += deltaHeight;
                        }
                    }

                }
            }
        }

        /// <summary>
        ///  Called in response to the overlay window requiring a repaint for the markers.
        /// </summary>
        /// <param name="sender">Overlay window</param>
        /// <param name="e">PaintEventargs</param>
        public void OnPaintMarkers(object sender, PaintEventArgs e)
        {
            // Overlay paint callback; it draws the same content as a direct chart paint.
            this.PaintMarkers(e.Graphics);
        }

        /// <summary>
        /// Make sure the popup gets drawn again or is removed.
        /// </summary>
        private void InvalidatePopup()
        {
            // With the popup suppressed, or nothing drawable, the overlay is hidden and
            // invalidated.
            if (this.temporarilyHidePopup || markerIdsThatCanBeDrawn.Count == 0)
            {
                this.olwPopup.Visible = false;
                this.olwPopup.Invalidate();
                return;
            }

            // A change in whether a value is present only toggles visibility and returns without
            // an explicit Invalidate.
            if (this.olwPopup.Visible != (this.valuePopup != null))
            {
                this.olwPopup.Visible = (this.valuePopup != null);
                return;
            }

            if (this.olwPopup.Visible)
                this.olwPopup.Invalidate();
        }

        public void TemporarilyHidePopup(bool startTrueEndFalse)
        {
            // true hides the popup and false allows it again; the overlay is updated at once
            // either way.
            this.temporarilyHidePopup = startTrueEndFalse;
            this.InvalidatePopup();
        }

        /// <summary>
        /// Called when the olwPopup window needs to be painted
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnPaintPopup(object sender, PaintEventArgs e)
        {
            // The popup is drawn only for a value on LastRecord. A record number that matches
            // implies GetNearestMarkerValue also set valuePopup and curvePopup.
            if (this.recordNrPopup != this.Manager.LayoutManager.LastRecord)
                return;

            if (this.settings.HideTemporarily)
                return;

            Matrix m_backupMatrix = e.Graphics.Transform.Clone();
            Size s = this.Manager.LayoutManager.FrontPlaneOffset;
            e.Graphics.TranslateTransform(s.Width, s.Height);

            ResourceSettings res = this.Manager.Res;
            ResourceManager rm = this.Manager.ResourceManager;
            Color c = res.colorPool[curvePopup.ColorIndex];
            Pen p = rm.ManagedPen(c);
            Brush b = rm.ManagedBrush(c);
            Brush backColorBrush = rm.ManagedBrush(res.backColor);
            valuePopup.PaintLabel(e.Graphics, b, backColorBrush, p, res.scaledFontLabel.ActualFont, false);

            e.Graphics.Transform = m_backupMatrix;
        }

        #region mouse and TAB methods

        /// <summary>
        /// Collects the enabled definitions whose sideband offset is a static value, not a channel.
        /// </summary>
        public List<Guid> GetStaticSidebandMarkerIds()
        {
            List<Guid> lMarkerIds = new List<Guid>();

            foreach (MarkerDefinition md in this.settings.AllCurrentEnabledMarkerDefinitions)
            {
                if (md.SidebandOffset.IsStatic())
                    lMarkerIds.Add(md.Id);
            }

            return lMarkerIds;
        }

        /// <summary>
        /// Collects the enabled definitions whose frequency is a static value.
        /// </summary>
        public List<Guid> GetStaticMarkerIds()
        {
            List<Guid> lMarkerIds = new List<Guid>();

            foreach (MarkerDefinition md in this.settings.AllCurrentEnabledMarkerDefinitions)
            {
                if (md.Freq.IsStatic())
                    lMarkerIds.Add(md.Id);
            }

            return lMarkerIds;
        }

        /// <summary>
        /// Turns a requested absolute sideband offset into a new SidebandOffsetFactor by dividing
        /// it by the current offset with unit factor but without offset factor. For example,
        /// current 4 and target 10 give 2.5; a current offset of 0 uses
        /// MarkerDefinition.MinimumSidebandOffsetFactor.
        /// </summary>
        public void MarkerSidebandOffsetChanged(Guid id, int recordNr, double sidebandOffsetWithFactor)
        {
            double currentSidebandOffset = GetSidebandOffset(id, true, false, out bool ok, recordNr);
            if (!ok)
                return;

            if (this.settings.AllCurrentMarkerDefinitions.Find(x => x.Id == id) == null)
                return;
            double marginFactor;
            if (currentSidebandOffset != 0.0)
                marginFactor = sidebandOffsetWithFactor / currentSidebandOffset;
            else
                marginFactor = MarkerDefinition.MinimumSidebandOffsetFactor;

            MarkerSidebandOffsetFactorChanged(id, marginFactor);
        }

        /// <summary>
        /// Sets the factor on the definition found among the current settings'
        /// AllCurrentMarkerDefinitions and runs Update, without going through ApplySettings, so no
        /// change events fire.
        /// </summary>
        public void MarkerSidebandOffsetFactorChanged(Guid id, double newSidebandOffsetFactor)
        {
            MarkerDefinition md = this.settings.AllCurrentMarkerDefinitions.Find(x => x.Id == id);
            if (md == null)
                return;
            md.SidebandOffsetFactor = newSidebandOffsetFactor;
            this.Update();
            if (!this.useOverlay)
                this.Manager.Chart.Invalidate();
        }

        /// <summary>
        /// Hit-tests the lines of every marker except the main interactive one and IsInspectra
        /// markers, within 4 pixels across the line and between its ends. A hit with a failing or
        /// non-positive frequency still sets mouseOverMarker but returns false.
        /// </summary>
        public bool MouseOverNonInteractiveMovableMarker(MouseEventArgs e, out Marker mouseOverMarker)
        {
            mouseOverMarker = null;

            Point p = e.Location - this.Manager.LayoutManager.FrontPlaneOffset;
            bool vertAlign = this.Manager.LayoutManager.ValueAlign == Orientation.Vertical;
            bool vertFlip = this.Manager.LayoutManager.ValueFlipped;
            bool contour = this.Manager.LayoutManager.Contour;

            foreach (Marker mdd in this.markers)
            {
                if (!mdd.IsMainInteractive && !mdd.IsInspectra) // no interactive/tracking markers
                {
                    Point checkp1 = mdd.p1;
                    Point checkp2 = mdd.p2;
                    int stackShift;
                    // Outside contour layout the points are shifted by the stack layer first, so
                    // the test matches the drawn line.
                    if (!contour) //no stack in contour
                        this.markerStackLayer.ChangeMarkerPoints(mdd, ref checkp1, ref checkp2, out stackShift);

                    // In contour layout the mouse must be within GripperHeight of one end's Y
                    // coordinate.
                    if (contour && Math.Abs(checkp1.Y - p.Y) >= GripperHeight && Math.Abs(checkp2.Y - p.Y) >= GripperHeight)
                        continue;    //not in range of line, on a horizontal axis

                    if (vertAlign && Math.Abs(checkp1.X - p.X) < 4 && ((!vertFlip && checkp1.Y - p.Y >= 0 && checkp2.Y - p.Y <= 0) || (vertFlip && checkp1.Y - p.Y <= 0 && checkp2.Y - p.Y >= 0)))
                    {
                        mouseOverMarker = mdd;
                        double freq;
                        bool ok;
                        freq = this.GetFrontTickFreq(out ok, mouseOverMarker);
                        if (!ok || freq <= 0)
                            return false;

                        return true;
                    }
                    else if (!vertAlign && Math.Abs(checkp1.Y - p.Y) < 4 && ((!vertFlip && checkp1.X - p.X <= 0 && checkp2.X - p.X >= 0) || (vertFlip && checkp1.X - p.X >= 0 && checkp2.X - p.X <= 0)))
                    {
                        mouseOverMarker = mdd;
                        double freq;
                        bool ok;
                        freq = this.GetFrontTickFreq(out ok, mouseOverMarker);
                        if (!ok || freq <= 0)
                            return false;

                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Converts the mouse position along the tick axis into a tick value clamped to the scale.
        /// It then changes either the sideband spacing factor or the main marker position, dividing
        /// out the harmonic multiplier first for harmonics.
        /// </summary>
        public void MoveNonInteractiveMarker(Point location, ref Marker movingMarker)
        {
            if (movingMarker == null)
                return;

            bool vertAlign = this.Manager.LayoutManager.ValueAlign == Orientation.Vertical;
            Point pTLOffset = location - this.Manager.LayoutManager.FrontPlaneOffset;
            double freq;
            bool ok;
            // freq is the main definition's front position, which a sideband's distance is
            // measured from.
            freq = this.GetFrontTickFreq(movingMarker.Id, out ok);
            if (!ok)
                return;

            ScaleDouble tickScale = Manager.AbManager.TickAxis.CurrentScale;

            double changedMarkerTickValue = tickScale.TransformToScale(vertAlign ? pTLOffset.X : pTLOffset.Y);

            if (changedMarkerTickValue < tickScale.Min)
                changedMarkerTickValue = tickScale.Min;
            else if (changedMarkerTickValue > tickScale.Max)
                changedMarkerTickValue = tickScale.Max;

            if (movingMarker.IsSideBand)
            {
                double factorSideband = 1.0;
                Guid markerId = movingMarker.Id;
                MarkerDefinition md = this.settings.AllMarkerDefinitions.Find(delegate (MarkerDefinition x) { return x.Id == markerId; });
                if (md != null)
                    factorSideband = GetSidebandUnitFactor(md, this.Manager.LayoutManager.PlaneCountSetting - 1);

                double spacing = GetFrontSidebandOffsetWithoutFactors(markerId, out ok);
                if (!ok)
                    return;
                // Solves for the factor that puts this sideband under the mouse. For example,
                // fundamental 100, sideband +2 dragged to 130, unit factor 1, spacing 5: 30 / (2 *
                // 5) = 3, and 100 + 2 * 5 * 3 = 130.
                double sidebandChangedFactor = (changedMarkerTickValue - freq) / (movingMarker.OffsetFactor * factorSideband) * md.SidebandOffsetFactor / spacing;
                // A negative result means the drag crossed the fundamental; the mirror sideband
                // takes over with the sign flipped, or the factor becomes 0 when there is no
                // mirror.
                if (sidebandChangedFactor < 0)
                {
                    Marker newMovingMarker = GetSidebandMarkerOnOtherSide(movingMarker);
                    if (newMovingMarker != null)
                    {
                        sidebandChangedFactor *= -1;
                        movingMarker = newMovingMarker;
                    }
                    else
                    {
                        sidebandChangedFactor = 0.0;
                    }
                }
                MarkerSidebandOffsetFactorChanged(movingMarker.Id, sidebandChangedFactor);
            }
            else
            {
                double toChange = changedMarkerTickValue;
                if (movingMarker.IsHarmonic)
                {
                    // The fundamental is recovered from the dragged harmonic. A third harmonic
                    // dragged to 300 gives 100, and a 1/2 marker (multiplier -2) dragged to 40
                    // gives 80.
                    int harmonicMultiplier = movingMarker.HarmonicMultiplier;
                    if (harmonicMultiplier > 1)
                        toChange = changedMarkerTickValue / harmonicMultiplier;
                    else
                        toChange = changedMarkerTickValue * -harmonicMultiplier;
                }

                // The interactive marker may leave the visible scale here; static markers change
                // their factor at the front record instead.
                if (IsInteractiveMarkerId(movingMarker.Id))
                    this.MoveInteractiveMarker(toChange, true);
                else
                    this.MoveStaticMarker(toChange, this.Manager.LayoutManager.PlaneCountSetting - 1, movingMarker.Id);
            }
        }

        /// <summary>
        /// Finds the sideband of the same parent with the negated multiplier in the opposite list,
        /// or null.
        /// </summary>
        private Marker GetSidebandMarkerOnOtherSide(Marker sidebandMarker)
        {
            if (sidebandMarker.SidebandMultiplier > 0)
                return this.sideBelow.Find(x => (x.Id == sidebandMarker.Id && x.SidebandMultiplier == -sidebandMarker.SidebandMultiplier));
            else
                return this.sideAbove.Find(x => (x.Id == sidebandMarker.Id && x.SidebandMultiplier == -sidebandMarker.SidebandMultiplier));
        }

        /// <summary>
        /// Hit-tests the interactive marker's grips from UpdatePixels, each enlarged by 4 pixels,
        /// and then the band between them.
        /// </summary>
        public bool MouseOverInteractiveMarker(MouseEventArgs e)
        {
            Marker mainInteractive = this.currentMarkers.Find(delegate (Marker x) { return x.IsMainInteractive == true; });
            if (mainInteractive == null)
                return false;

            Point pTLOffset = e.Location - this.Manager.LayoutManager.FrontPlaneOffset;
            Rectangle r1 = mainInteractive.r1;
            r1.Inflate(4, 4); //enlarge the region of the grips so that it is easier to grab
            Rectangle r2 = mainInteractive.r2;
            r2.Inflate(4, 4); //enlarge the region of the grips so that it is easier to grab

            if (r1.Contains(pTLOffset) || r2.Contains(pTLOffset))
                return true;

            //the line between both grips
            r1 = mainInteractive.r1;
            r2 = mainInteractive.r2;
            Rectangle gripLine;
            // Grips with equal X form a vertical band; otherwise the band runs horizontally.
            if (r1.X == r2.X)
                gripLine = new Rectangle(r1.X, Math.Min(r1.Y, r2.Y), r1.Width, Math.Max(r1.Bottom, r2.Bottom) - Math.Min(r1.Y, r2.Y));
            else
                gripLine = new Rectangle(Math.Min(r1.X, r2.X), r1.Y, Math.Max(r1.Right, r2.Right) - Math.Min(r1.X, r2.X), r1.Height);

            if (gripLine.Contains(pTLOffset))
                return true;

            return false;
        }

        /// <summary>
        /// With attractToDataPoint the position snaps to the closer of the neighbouring curve data
        /// points. When both are equally far, adjustedXScale stays -1.0 and the method returns
        /// without moving.
        /// </summary>
        public void MoveInteractiveMarker(Point clientMouseLocation, bool attractToDataPoint)
        {
            Marker mainInteractive = this.currentMarkers.Find(delegate (Marker x) { return x.IsMainInteractive == true; });
            if (mainInteractive == null)
                return;

            ScaleDouble tickScale = this.Manager.AbManager.TickAxis.CurrentScale;
            Point pTLOffset = clientMouseLocation - this.Manager.LayoutManager.FrontPlaneOffset;
            double freq;
            bool ok;
            freq = this.GetFrontTickFreq(this.settings.InteractiveMarkerDefinition.Id, out ok);
            if (!ok)
                return;

            int intMarkerPX = tickScale.TransformToPixel(freq);      //the curren pixels of the marker
            int newMarkerPX;
            double adjustedXScale = -1.0;
            if (attractToDataPoint)
            {
                double floatX = tickScale.TransformToScale(pTLOffset.X);            //find the current position with the precision of a curve datapoint
                double trackLeft = this.GetNextFrequency(floatX, false, 1, false);  //find the next curve datapoint starting from the current position searching to the left
                double trackRight = this.GetNextFrequency(floatX, true, 1, false);  //same as above but searching to the right
                double diffRight = trackRight - floatX;
                double diffLeft = floatX - trackLeft;

                // GetNextFrequency returns -1 when no neighbour exists; the other side is then
                // used alone.
                if (trackRight < 0 && trackLeft >= 0)
                    adjustedXScale = trackLeft;
                else if (trackLeft < 0 && trackRight >= 0)
                    adjustedXScale = trackRight;
                else if (diffRight < diffLeft)
                    adjustedXScale = trackRight;
                else if (diffLeft < diffRight)
                    adjustedXScale = trackLeft;

                if (adjustedXScale < 0)
                {
                    return;
                }

                newMarkerPX = tickScale.TransformToPixel(adjustedXScale); //calculate the pixels of the new marker
                if ((int)this.Manager.LayoutManager.BaseAlign == (int)Orientation.Horizontal)
                    pTLOffset.X = newMarkerPX;
                else
                    pTLOffset.Y = newMarkerPX;
            }
            else
            {
                newMarkerPX = ((int)this.Manager.LayoutManager.BaseAlign == (int)Orientation.Horizontal) ? pTLOffset.X : pTLOffset.Y;
                adjustedXScale = tickScale.TransformToScale(newMarkerPX);
            }

            // Nothing is written or repainted unless the pixel position actually changes.
            if (intMarkerPX != newMarkerPX)
            {
                //where the marker was and where it went are different
                adjustedXScale = tickScale.TransformToScale(newMarkerPX);

                if (adjustedXScale < tickScale.Min)
                    adjustedXScale = tickScale.Min;
                else if (adjustedXScale > tickScale.Max)
                    adjustedXScale = tickScale.Max;

                // Settings and marker get the same value, as GetTickFreq reads from both.
                this.settings.InteractiveMarkerDefinition.Freq.DefaultValue = adjustedXScale;
                mainInteractive.FundamentalFrequency.DefaultValue = adjustedXScale;
                this.Update();
                this.Manager.View.ChangeMarkerMultiplierTextBox();
                if (!this.useOverlay)
                    this.Manager.Chart.Invalidate();
            }
        }

        /// <summary>
        /// Moves a static marker by changing its Factor, not its frequency. For example, current
        /// tick 200 with Factor 2 gives an unfactored 100; a target of 250 sets Factor 2.5.
        /// </summary>
        public void MoveStaticMarker(double tickValue, int recordNr, Guid markerId)
        {
            MarkerDefinition md = this.settings.StaticMarkerDefinitions.Find(delegate (MarkerDefinition x) { return x.Id == markerId; });
            if (md == null)
                return;

            double currentTick;
            bool ok;
            currentTick = this.GetTickFreq(markerId, out ok, recordNr);
            if (!ok)
                return;

            // An unchanged target, or a current position at or below zero, leaves the marker
            // alone; the latter also prevents dividing by a zero carrier.
            if (currentTick == tickValue)
                return;

            if (currentTick <= 0.0)
                return;

            tickValue = Math.Max(MinMarkerTickValue, tickValue);

            double frnt_uncorrected = currentTick / md.Factor;     //get the original carrier freq from the factored

            // md comes from the settings' own StaticMarkerDefinitions list, so the current
            // settings change here and ApplySettings is not called.
            md.Factor = (tickValue / frnt_uncorrected);     //set the factor to the delta
            Marker m = GetCurrentMarkerWithId(markerId);
            if (m != null)
                m.Factor = md.Factor; //update visible one

            this.Update();
            if (!this.useOverlay)
                this.Manager.Chart.Invalidate();
        }

        /// <summary>
        /// Clamps to the visible tick scale unless the caller allows going out of scale, then
        /// stores the value in settings and marker.
        /// </summary>
        public void MoveInteractiveMarker(double tickValue, bool goingOutOfScaleIsAllowed = false)
        {
            Marker mainInteractive = currentMarkers.Find(x => x.IsMainInteractive == true);
            if (mainInteractive == null)
                return;

            ScaleDouble tickScale = Manager.AbManager.TickAxis.CurrentScale;
            if (!goingOutOfScaleIsAllowed)
            {
                if (tickValue < tickScale.Min)
                    tickValue = tickScale.Min;
                else if (tickValue > tickScale.Max)
                    tickValue = tickScale.Max;
            }

            settings.InteractiveMarkerDefinition.Freq.DefaultValue = tickValue;
            mainInteractive.FundamentalFrequency.DefaultValue = tickValue;
            this.Update();
            Manager.View.ChangeMarkerMultiplierTextBox();
            if (!useOverlay)
                Manager.Chart.Invalidate();
        }

        /// <summary>
        /// Searches each curve within a window of plus or minus one tenth of the visible base range
        /// around the marker for the highest sample inside the scale. The marker then moves there,
        /// scaled by the ratio between the fundamental at the selected record and at the front
        /// record.
        /// </summary>
        public void InteractiveMarkerGoToNearestPeak(bool takeIntoAccountHiddenCurves)
        {
            Marker mainInteractive = this.currentMarkers.Find(delegate (Marker x) { return x.IsMainInteractive == true; });
            if (mainInteractive == null)
                return;

            ScaleDouble tickScale = this.Manager.AbManager.BaseAxis.CurrentScale;
            double searchBoxHalfWidthMax = (tickScale.Max - tickScale.Min) / 10.0;

            List<Curve> curves = this.Manager.AcManager.Curves.FindAll(delegate (Curve x) { return (takeIntoAccountHiddenCurves || !x.Hidden) && x.DeltaBase > 0; });
            int recordNumber = this.Manager.AcManager.SelectedRecord;

            double peakTickValue = -1.0;
            double peakValue = double.MinValue;
            double floatX, recordTickFactor;
            bool ok;
            floatX = this.GetTickFreq(mainInteractive.Id, out ok, recordNumber);
            if (!ok)
                return;

            // The tick position is converted to base-axis units, since curve samples are indexed
            // by DeltaBase.
            floatX = this.Manager.AbManager.BaseAxis.CurrentScale.TransformToScaleFromContinuousPixel(this.Manager.AbManager.TickAxis.CurrentScale.TransformToContinuousPixel(floatX));
            foreach (Curve c in curves)
            {
                CurveData cd = c.GetCurveData(recordNumber);
                if (cd == null || cd.GetDeltaBase() <= 0)
                    continue;

                double[] dPlot = cd.GetData(this.Manager.BandSpectrum, c.BandCurveFunction, c.BandFunctionDifferenceConfig, c.EventMode, c.TeachReferenceForLimits);
                if (dPlot == null || dPlot.Length == 0)
                    continue;
                // For example, a base range of 0 to 1000 gives a half-window of 100; with
                // DeltaBase 2 that is 50 samples, so a marker at 300 scans indices 100..200.
                int searchBoxHalfWidth = Math.Max((int)Math.Round(searchBoxHalfWidthMax / cd.GetDeltaBase()), 1);
                int indexX = (int)Math.Round(floatX / cd.GetDeltaBase());
                if (indexX >= 0 && indexX < dPlot.Length && dPlot[indexX] > peakValue)
                {
                    double xFreq = cd.GetDeltaBase() * indexX;
                    if (xFreq >= tickScale.Min && xFreq <= tickScale.Max)
                    {
                        peakValue = dPlot[indexX];
                        peakTickValue = cd.GetDeltaBase() * indexX;
                    }
                }
                for (int i = indexX - searchBoxHalfWidth; i <= indexX + searchBoxHalfWidth; ++i)
                {
                    if (i >= 0 && i < dPlot.Length && dPlot[i] > peakValue)
                    {

                        double xFreq = cd.GetDeltaBase() * i;
                        if (xFreq >= tickScale.Min && xFreq <= tickScale.Max)
                        {
                            peakValue = dPlot[i];
                            peakTickValue = cd.GetDeltaBase() * i;
                        }
                    }
                }
            }

            // peakTickValue stays -1 when no sample was found, and the marker stays where it is.
            if (peakTickValue >= 0.0)
            {
                recordTickFactor = this.GetRecordTickMultiplicationFactor(mainInteractive.Id, this.Manager.LayoutManager.PlaneCountSetting - 1, recordNumber);
                peakTickValue = this.Manager.AbManager.TickAxis.CurrentScale.TransformToScaleFromContinuousPixel(this.Manager.AbManager.BaseAxis.CurrentScale.TransformToContinuousPixel(peakTickValue * recordTickFactor));
                this.MoveInteractiveMarker(peakTickValue);
            }
        }

        /// <summary>
        /// Steps amountOfSteps times to the next data grid point above or below, over all visible
        /// curves with a positive DeltaBase, taking the smallest candidate in both directions. It
        /// returns the result in tick units, or -1 when there are no curves.
        /// </summary>
        private double GetNextFrequency(double currentFreq, bool moveUp, int amountOfSteps, bool takeIntoAccountHiddenCurves)
        {
            double nextFreq = this.Manager.AbManager.BaseAxis.CurrentScale.TransformToScaleFromContinuousPixel(this.Manager.AbManager.TickAxis.CurrentScale.TransformToContinuousPixel(currentFreq));
            double bufferFreq = nextFreq;

            bool found = true;
            List<Curve> curves = this.Manager.AcManager.Curves.FindAll(delegate (Curve x) { return (takeIntoAccountHiddenCurves || !x.Hidden) && x.DeltaBase > 0; });
            while (amountOfSteps > 0 && found)
            {
                nextFreq = double.MaxValue;
                found = false;
                foreach (Curve c in curves)
                {
                    double t;
                    if (moveUp)
                        t = Math.Floor(Math.Round(bufferFreq / c.DeltaBase, 7)) * c.DeltaBase + c.DeltaBase;
                    else
                        t = Math.Ceiling(Math.Round(bufferFreq / c.DeltaBase, 7)) * c.DeltaBase - c.DeltaBase;

                    if (t < nextFreq)
                    {
                        found = true;
                        nextFreq = t;
                    }
                }

                bufferFreq = nextFreq;
                amountOfSteps--;
            }

            if (found)
                return this.Manager.AbManager.TickAxis.CurrentScale.TransformToScaleFromContinuousPixel(this.Manager.AbManager.BaseAxis.CurrentScale.TransformToContinuousPixel(nextFreq));
            else
                return -1;
        }

        /// <summary>
        /// stepMode 0 moves by a fortieth of the visible range per step; for example, range 0 to
        /// 400 with 3 steps moves 30. stepMode 1 steps along the data grid, and other modes do
        /// nothing.
        /// </summary>
        public void MoveInteractiveMarkerUpOrDown(bool moveUp, int amountOfSteps, bool goingOutOfScaleIsAllowed, int stepMode)
        {
            Marker mainInteractive = this.currentMarkers.Find(delegate (Marker x) { return x.IsMainInteractive == true; });
            if (mainInteractive == null)
                return;
            if (amountOfSteps <= 0)
                return;
            ScaleDouble tickScale = this.Manager.AbManager.TickAxis.CurrentScale;
            if (this.Manager.AcManager.Curves.Count == 0)
                return;

            double currentFreq = mainInteractive.FundamentalFrequency.DefaultValue;
            double finalFreq;
            if (stepMode == 0)
            {
                ScaleDouble sd = this.Manager.AbManager.TickAxis.CurrentScale;
                double quantityToMove = (sd.Max - sd.Min) * amountOfSteps / 40.0;
                double multiplier = moveUp ? 1.0 : -1.0;
                finalFreq = Math.Max(0.0, currentFreq + quantityToMove * multiplier);
            }
            else if (stepMode == 1)
            {
                finalFreq = GetNextFrequency(currentFreq, moveUp, amountOfSteps, false);
            }
            else
            {
                return;
            }

            ScaleDouble bs = this.Manager.AbManager.TickAxis.CurrentScale;
            // A -1 from GetNextFrequency ends up clamped to 0, and results beyond MaxExtreme are
            // capped.
            if (finalFreq < 0)
                finalFreq = 0.0;
            else if (finalFreq > bs.MaxExtreme)
                finalFreq = bs.MaxExtreme;

            double newTick = finalFreq;
            if (!goingOutOfScaleIsAllowed)
            {
                if (newTick < tickScale.Min)
                    newTick = tickScale.Min;
                else if (newTick > tickScale.Max)
                    newTick = tickScale.Max;
            }
            settings.InteractiveMarkerDefinition.Freq.DefaultValue = newTick;
            mainInteractive.FundamentalFrequency.DefaultValue = newTick;
            this.Manager.View.ChangeMarkerMultiplierTextBox();
            this.Update();
            if (!this.useOverlay)
                this.Manager.Chart.Invalidate();
        }

        /// <summary>
        /// Advances the speed and sideband offset buffers.
        /// </summary>
        /// <param name="advanceInfos">Advance information per provider.</param>
        public void AdvanceTime(AdvanceInfo[] advanceInfos)
        {
            // advanceInfos is indexed by provider id; only retrievers that also implement
            // IDataBuffer are advanced.
            for (int j = 0; j < iSpeedList.Count; j++)
            {
                IDataRetriever dataRetriever = speedBufferList[j];
                IChannelInfo2 channelInfo = iSpeedList[j]; //channel from provider

                if (null == channelInfo)
                    continue;

                (dataRetriever as IDataBuffer)?.Advance(advanceInfos[channelInfo.ProviderId].AdvanceTime);
            }

            for (int j = 0; j < iSidebandOffsetList.Count; j++)
            {
                IDataRetriever dataRetriever = sidebandOffsetBufferList[j];
                IChannelInfo2 channelInfo = iSidebandOffsetList[j]; //channel from provider

                if (null == channelInfo)
                    continue;

                (dataRetriever as IDataBuffer)?.Advance(advanceInfos[channelInfo.ProviderId].AdvanceTime);
            }
        }

        /// <summary>
        /// Appends one averaged value per distinct dynamic fundamental or sideband channel to three
        /// parallel lists, skipping curve-linked definitions and the channel id that AddSpeedMarker
        /// assigns. idList deduplicates across both kinds of channel.
        /// </summary>
        public void GetSynchronizedSignals(TimeRange timeRange, List<string> idList, List<bool> validList, List<double> valueList)
        {
            foreach (MarkerDefinition md in settings.AllCurrentEnabledMarkerDefinitions)
            {
                if (md.IsLinkedInspectraMarker() || md.IsNonLinkedInspectraMarker())
                    continue;

                if (md.Freq.ChannelId == "inspectraSpeed")
                    continue;

                if (!md.Freq.IsStatic() && !idList.Contains(md.Freq.ChannelId))
                {
                    double freq = Manager.MarkerManager.GetSpeed(md.Freq, timeRange.Begin, timeRange.End, out bool ok);
                    idList.Add(md.Freq.ChannelId);
                    validList.Add(ok);
                    valueList.Add(freq);
                }

                if (!md.SidebandOffset.IsStatic() && !idList.Contains(md.SidebandOffset.ChannelId))
                {
                    double offset = Manager.MarkerManager.GetSidebandOffset(md.SidebandOffset, timeRange.Begin, timeRange.End, out bool ok);
                    idList.Add(md.SidebandOffset.ChannelId);
                    validList.Add(ok);
                    valueList.Add(offset);
                }
            }
        }

        /// <summary>
        /// Can be the speed or other magnitude, but always indicates a change in x axis.
        /// </summary>
        public double GetSpeed(DynValueSettings fundamental, long low, long high, out bool ok)
        {
            if (!string.IsNullOrEmpty(fundamental.ChannelId))
            {
                int bufferIndex = GetSpeedIndex(fundamental.ChannelId);
                if (bufferIndex < 0 || bufferIndex >= speedBufferList.Count)
                {
                    ok = false;
                    return -1.0;
                }

                double instSpeed = Math.Round(speedBufferList[bufferIndex].GetAverage(low, high, out ok), 7);
                if (instSpeed < 0)
                    ok = false;

                return instSpeed;
            }
            else
            {
                ok = true;
                return Math.Round(fundamental.DefaultValue, 7);
            }
        }

        /// <summary>
        /// Can be the speed, but also the advance offset or other magnitude.
        /// </summary>
        public double GetSidebandOffset(DynValueSettings sideband, long low, long high, out bool ok)
        {
            if (!string.IsNullOrEmpty(sideband.ChannelId))
            {
                int bufferIndex = GetSidebandOffsetIndex(sideband.ChannelId);
                if (bufferIndex < 0 || bufferIndex >= sidebandOffsetBufferList.Count)
                {
                    ok = false;
                    return -1.0;
                }

                double sidebandOffset = Math.Round(sidebandOffsetBufferList[bufferIndex].GetAverage(low, high, out ok), 7);
                if (DoubleEx.IsNaNOrInfinity(sidebandOffset))
                    ok = false;
                else if (sidebandOffset < 0)
                {
                    ok = true;
                    sidebandOffset = 0;
                }

                return sidebandOffset;
            }
            else
            {
                ok = true;
                return Math.Round(sideband.DefaultValue, 7);
            }
        }

        /// <summary>
        /// Returns the index into the index-aligned speed lists, or -1.
        /// </summary>
        public int GetSpeedIndex(string channelId)
        {
            for (int i = 0; i < iSpeedList.Count; ++i)
            {
                if (iSpeedList[i].Id == channelId)
                    return i;
            }

            return -1;
        }

        public int GetSidebandOffsetIndex(string channelId)
        {
            for (int i = 0; i < iSidebandOffsetList.Count; ++i)
            {
                if (iSidebandOffsetList[i].Id == channelId)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// First drops references no longer needed, iterating backwards so RemoveAt keeps the
        /// remaining indices valid, then adds the missing ones. Both lists change together to stay
        /// aligned.
        /// </summary>
        public void UpdateChannelInfoFundamental(List<MarkerDefinition> markerDefinitions)
        {
            DelayProvider p = Manager.View.Provider;

            //delete the markers we don't need anymore
            List<string> ids = new List<string>();
            foreach (MarkerDefinition md in markerDefinitions)
            {
                // Definitions using the channel id that AddSpeedMarker assigns are not counted as
                // needing a reference.
                if (md.Active && !(md.Freq.ChannelId == "inspectraSpeed") && !string.IsNullOrEmpty(md.Freq.ChannelId))
                    ids.Add(md.Freq.ChannelId);
            }

            for (int i = iSpeedList.Count - 1; i >= 0; --i)
            {
                IChannelInfo2 ici = iSpeedList[i];
                if (!ids.Contains(ici.Id))
                {
                    p.RemoveReferences(new string[] { ici.Id });
                    iSpeedList.RemoveAt(i);
                    speedBufferList.RemoveAt(i);
                }
            }

            //add the ones we currently need
            foreach (MarkerDefinition md2 in markerDefinitions)
            {
                if (md2.Active && !string.IsNullOrEmpty(md2.Freq.ChannelId))
                {
                    bool present = false;
                    foreach (IChannelInfo2 ici in this.iSpeedList)
                    {
                        if (md2.Freq.ChannelId == ici.Id)
                        {
                            present = true;
                            break;
                        }
                    }

                    if (!present && !md2.IsLinkedInspectraMarker() && !md2.IsNonLinkedInspectraMarker())
                    {
                        // Only the first returned channel info is kept, and only when it is not
                        // null.
                        p.AddReferencesEx(new string[] { md2.Freq.ChannelId }, out IChannelInfo2[] list);
                        if (list.Length > 0 && null != list[0])
                        {
                            this.iSpeedList.Add(list[0]);
                            this.speedBufferList.Add(Manager.View.CreateDataRetriever(list[0]));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same two-phase sync as UpdateChannelInfoFundamental for sideband-offset channels,
        /// keeping iSidebandOffsetList and sidebandOffsetBufferList aligned.
        /// </summary>
        public void UpdateChannelInfoSidebandOffset(List<MarkerDefinition> markerDefinitions)
        {
            DelayProvider p = Manager.View.Provider;

            //delete the markers we don't need anymore
            List<string> ids = new List<string>();
            foreach (MarkerDefinition md in markerDefinitions)
            {
                if (md.Active && !string.IsNullOrEmpty(md.SidebandOffset.ChannelId))
                    ids.Add(md.SidebandOffset.ChannelId);
            }

            for (int i = iSidebandOffsetList.Count - 1; i >= 0; --i)
            {
                IChannelInfo2 ici = this.iSidebandOffsetList[i];
                if (!ids.Contains(ici.Id))
                {
                    p.RemoveReferences(new string[] { ici.Id });
                    this.iSidebandOffsetList.RemoveAt(i);
                    this.sidebandOffsetBufferList.RemoveAt(i);
                }
            }

            //add the ones we currently need
            foreach (MarkerDefinition md2 in markerDefinitions)
            {
                if (!string.IsNullOrEmpty(md2.SidebandOffset.ChannelId) && md2.Active)
                {
                    bool present = false;
                    foreach (IChannelInfo2 ici in this.iSidebandOffsetList)
                    {
                        if (md2.SidebandOffset.ChannelId == ici.Id)
                        {
                            present = true;
                            break;
                        }
                    }

                    if (!present && !md2.IsLinkedInspectraMarker() && !md2.IsNonLinkedInspectraMarker())
                    {
                        p.AddReferencesEx(new string[] { md2.SidebandOffset.ChannelId }, out IChannelInfo2[] list);
                        if (list != null && list.Length > 0 && null != list[0])
                        {
                            this.iSidebandOffsetList.Add(list[0]);
                            sidebandOffsetBufferList.Add(Manager.View.CreateDataRetriever(list[0]));
                        }
                    }
                }
            }
        }

        internal bool HasSpeedMarker()
        {
            // True when any static definition, active or not, uses the channel id that
            // AddSpeedMarker assigns.
            return this.settings.StaticMarkerDefinitions.Exists(x => x.Freq.ChannelId == "inspectraSpeed");
        }

        /// <summary>
        /// Adds a static speed marker on the synchronization curve's order channel. It uses AutoRPM
        /// when the advance unit is Angular, or is Radian with an order channel unit parsed as
        /// Angular; otherwise it uses TickUnit.
        /// </summary>
        internal void AddSpeedMarker()
        {
            Curve sync = this.Manager.AcManager.GetSynchronizationCurve();
            if (sync == null)
                return;
            if (!sync.IsInspectraCurve)
                return;
            if (sync.SpectrumCalculationInfo == null)
                return;

            string channel = sync.SpectrumCalculationInfo.OrderChannel;
            if (string.IsNullOrEmpty(channel))
                return;

            //create the new speed marker
            MarkerDefinition md = new MarkerDefinition();
            md.Freq.ChannelId = "inspectraSpeed";
            md.Name = Properties.Resources.Speed;
            md.Active = true;
            md.Color = Color.Green;
            md.Factor = 1.0;
            bool isAngular = sync.FFTSettings.AdvanceUnit == InspectraUnit.Angular;
            //if in inspectra, the advance is in angular or done of the input channels has unit angle, display it in RPM
            if (sync.FFTSettings.AdvanceUnit == InspectraUnit.Angular || sync.FFTSettings.AdvanceUnit == InspectraUnit.Radian)
            {
                IChannelPropertiesProvider propertiesProvider = Manager.View.ViewHost3.GetService(typeof(IChannelPropertiesProvider)) as IChannelPropertiesProvider;
                if (propertiesProvider != null)
                {
                    IChannel orderChannel = propertiesProvider.GetChannel(channel);
                    InspectraUnit unit = InspectraUnit.Unknown;
                    if (orderChannel != null && SpectrumCalculationProperties.GetUnit(orderChannel.Unit, true, out unit) && unit == InspectraUnit.Angular)
                    {
                        isAngular = true;
                    }
                }
            }
            md.OrderUnit = isAngular ? OrderUnit.AutoRPM : OrderUnit.TickUnit;

            //create new settings
            MarkerSettings newSettings = this.CreateSettings();
            newSettings.StaticMarkerDefinitions.Add(md);

            SettingsActions actions = new SettingsActions(false, false);
            ManagerUpdatedObject managerUpdatedObject = new ManagerUpdatedObject(false);
            this.ApplySettings(newSettings, actions, managerUpdatedObject);

            this.Manager.PerformActions(actions);
            this.Manager.View.ManagerUpdated(managerUpdatedObject);
        }

        internal void RemoveSpeedMarkers()
        {
            MarkerSettings newSettings = this.CreateSettings();
            int oldCount = newSettings.StaticMarkerDefinitions.Count;
            newSettings.StaticMarkerDefinitions.RemoveAll(x => x.Freq.ChannelId == "inspectraSpeed");
            int newCount = newSettings.StaticMarkerDefinitions.Count;

            // No change means no ApplySettings and no notifications.
            if (oldCount == newCount)
                return;

            SettingsActions actions = new SettingsActions(false, false);
            ManagerUpdatedObject managerUpdatedObject = new ManagerUpdatedObject(false);
            this.ApplySettings(newSettings, actions, managerUpdatedObject);

            this.Manager.PerformActions(actions);
            this.Manager.View.ManagerUpdated(managerUpdatedObject);
        }

        /// <summary>
        /// Clones the settings, aligns static definitions with the curves' marker metadata, then
        /// applies, performs and notifies as usual.
        /// </summary>
        public void SyncMarkersWithServer()
        {
            MarkerSettings newSettings = this.CreateSettings();
            this.SyncMarkersWithServer(newSettings);

            ManagerUpdatedObject managerUpdatedObject = new ManagerUpdatedObject(false);
            SettingsActions actions = new SettingsActions(false, false);
            this.ApplySettings(newSettings, actions, managerUpdatedObject);

            this.Manager.PerformActions(actions);
            this.Manager.View.ManagerUpdated(managerUpdatedObject);
        }

        public void SyncMarkersWithServer(MarkerSettings markerSettings)
        {
            SyncMarkersWithServer(markerSettings, this.Manager.View, Manager.View.ViewHost3, this.Manager.AcManager.CreateSettings().curveSettingsList, Manager.GetResourceSettings());
        }

        /// <summary>
        /// For each curve that has an InspectraId, it updates matching static definitions from the
        /// metadata and creates definitions for metadata left unmatched: non-linked ones active,
        /// linked ones inactive. It then removes definitions of handled curves that were not
        /// matched, and definitions of curves no longer in the list.
        /// </summary>
        public static void SyncMarkersWithServer(MarkerSettings markerSettings, FFTView view, IViewHost3 host, List<CurveSettings> curveSettingList, ResourceSettings resourceSettings)
        {
            List<CurveSettings> curvesHandled = new List<CurveSettings>();
            List<MarkerDefinition> markersInuse = new List<MarkerDefinition>();

            foreach (CurveSettings cs in curveSettingList)
            {
                if (String.IsNullOrEmpty(cs.InspectraId))
                    continue;

                Guid curveId = cs.CurveId;

                CalculationInformation calcInfo = view.GetCalculationInformation(cs.InspectraId);
                Dictionary<string, List<MarkerMetadata>> linkedMarkersMetadata;
                List<MarkerMetadata> nonLinkedMarkersMetadata;
                if (calcInfo is SpectrumCalculationInformation spectrumCalculationInfo)
                {
                    linkedMarkersMetadata = spectrumCalculationInfo.LinkedMarkersMetadata;
                    nonLinkedMarkersMetadata = spectrumCalculationInfo.MarkerMetadata;
                }
                else if (calcInfo is CycleCalculationInformation cycleCalculationInfo)
                {
                    linkedMarkersMetadata = null;
                    nonLinkedMarkersMetadata = cycleCalculationInfo.MarkerMetadata;
                }
                else
                    continue; // should not happen

                if (nonLinkedMarkersMetadata == null)
                    nonLinkedMarkersMetadata = new List<MarkerMetadata>();

                foreach (MarkerDefinition md in markerSettings.StaticMarkerDefinitions)
                {
                    // Definitions skipped here on a handled curve are not in markersInuse, so the
                    // RemoveAll below deletes them.
                    if (md.CurveGuid != curveId || md.MarkerNumber < 0)
                        continue;

                    if (string.IsNullOrEmpty(md.InspectraModuleId))
                    {
                        MarkerMetadata markerMetadata = nonLinkedMarkersMetadata.Find(x => x.MarkerNumber == md.MarkerNumber);
                        if (markerMetadata != null)
                        {
                            UpdateLinkedMarkerDefinition(markerMetadata, md);
                            // Matched metadata leaves the working list, so only unmatched entries
                            // turn into new definitions below.
                            nonLinkedMarkersMetadata.Remove(markerMetadata);
                            markersInuse.Add(md);
                        }
                    }
                    else
                    {
                        List<MarkerMetadata> linkedMarkersMetadataForModule;
                        if (linkedMarkersMetadata != null && linkedMarkersMetadata.TryGetValue(md.InspectraModuleId, out linkedMarkersMetadataForModule))
                        {
                            MarkerMetadata markerMetadata = linkedMarkersMetadataForModule.Find(x => x.MarkerNumber == md.MarkerNumber);
                            if (markerMetadata != null)
                            {
                                UpdateLinkedMarkerDefinition(markerMetadata, md);
                                linkedMarkersMetadataForModule.Remove(markerMetadata);
                                markersInuse.Add(md);
                            }
                        }
                    }
                }

                // Colors wrap by marker number modulo maxColorIndex; with 8 colors, marker 9 takes
                // index 9 % 7 = 2.
                int maxColorIndex = resourceSettings.colorPoolMarkers.Length - 1;
                foreach (MarkerMetadata markerMetadata in nonLinkedMarkersMetadata)
                {
                    MarkerDefinition md = new MarkerDefinition();
                    md.CurveGuid = curveId;
                    md.InspectraModuleId = string.Empty;
                    md.SidebandOffset = new DynValueSettings(1.0);
                    md.Factor = 1.0;
                    md.Active = true;
                    md.OrderUnit = OrderUnit.TickUnit;  // there is no sense in placing static markers with auto rpm

                    if (markerMetadata.MarkerNumber >= 0 && resourceSettings.colorPoolMarkers.Length > 0)
                        md.Color = resourceSettings.colorPoolMarkers[markerMetadata.MarkerNumber % maxColorIndex];

                    UpdateLinkedMarkerDefinition(markerMetadata, md);
                    markerSettings.StaticMarkerDefinitions.Add(md);
                    markersInuse.Add(md);
                }

                if (linkedMarkersMetadata != null)
                {
                    foreach (KeyValuePair<string, List<MarkerMetadata>> mdkvp in linkedMarkersMetadata)
                    {

                        foreach (MarkerMetadata markerMetadata in mdkvp.Value)
                        {
                            MarkerDefinition md = new MarkerDefinition();
                            md.CurveGuid = curveId;
                            md.InspectraModuleId = mdkvp.Key;
                            md.SidebandOffset = new DynValueSettings(1.0);
                            md.Factor = 1.0;
                            md.Active = false;

                            if (!string.IsNullOrEmpty(md.InspectraModuleId) && resourceSettings.colorPoolMarkers.Length > 0)
                            {
                                int architectModuleNumber = Curve.GetModuleNumber(md.InspectraModuleId, host);
                                if (architectModuleNumber >= 0)
                                    md.Color = resourceSettings.colorPoolMarkers[architectModuleNumber % maxColorIndex];
                            }
                            UpdateLinkedMarkerDefinition(markerMetadata, md);
                            markerSettings.StaticMarkerDefinitions.Add(md);
                            markersInuse.Add(md);
                        }
                    }
                }

                curvesHandled.Add(cs);
            }

            // Removes unmatched definitions of curves handled above; definitions of other curves
            // stay.
            markerSettings.StaticMarkerDefinitions.RemoveAll(x => curvesHandled.Find(y => y.CurveId == x.CurveGuid) != null && !markersInuse.Contains(x));

            RemoveOldLinkedMarkers(markerSettings, curveSettingList);
        }

        public void RemoveOldLinkedMarkers()
        {
            MarkerSettings newSettings = this.CreateSettings();
            RemoveOldLinkedMarkers(newSettings, this.Manager.AcManager.CreateSettings().curveSettingsList);

            ManagerUpdatedObject managerUpdatedObject = new ManagerUpdatedObject(false);
            SettingsActions actions = new SettingsActions(false, false);
            this.ApplySettings(newSettings, actions, managerUpdatedObject);

            this.Manager.PerformActions(actions);
            this.Manager.View.ManagerUpdated(managerUpdatedObject);
        }

        /// <summary>
        /// Definitions with Guid.Empty belong to no curve and are always kept.
        /// </summary>
        public static void RemoveOldLinkedMarkers(MarkerSettings markerSettings, List<CurveSettings> curveSettingList)
        {
            //remove inspectra markers of curves that don't exist anymore
            markerSettings.StaticMarkerDefinitions.RemoveAll(x => x.CurveGuid != Guid.Empty && curveSettingList.Find(y => y.CurveId == x.CurveGuid) == null);
        }

        /// <summary>
        /// Copies number, name and frequency channel; color, activity and factors keep their
        /// values.
        /// </summary>
        private static void UpdateLinkedMarkerDefinition(MarkerMetadata markerMetadata, MarkerDefinition md)
        {
            md.MarkerNumber = markerMetadata.MarkerNumber;
            md.Name = markerMetadata.Name;
            md.Freq.ChannelId = markerMetadata.Freq;
        }

        public List<Guid> GetHighlightedMarkers()
        {
            // Returns a copy, so callers cannot change the internal list.
            return new List<Guid>(this.highlightedMarkerIds);
        }

        public void ClearMarkersToHighlight()
        {
            // Acts only when something was highlighted, so clearing an empty list causes no
            // repaint or event.
            if (this.highlightedMarkerIds.Count > 0)
            {
                this.highlightedMarkerIds.Clear();
                if (this.useOverlay)
                    this.InvalidateMarkersOverlayWindow();
                else
                    this.Manager.Chart.Invalidate();

                this.Manager.View.AllSlavesManager.SpectrumManager.MarkerHighlightingChanged();
            }
        }
        public void ReplaceMarkersToHighlight(List<Guid> markers)
        {
            List<Guid> oldList = new List<Guid>();
            oldList.AddRange(this.highlightedMarkerIds);
            this.highlightedMarkerIds.Clear();
            this.highlightedMarkerIds.AddRange(markers);
            // Comparison is order-sensitive, so the same Ids in another order also count as a
            // change.
            if (IsMarkerHighlightingChanged(this.highlightedMarkerIds, oldList))
            {
                if (this.useOverlay)
                    this.InvalidateMarkersOverlayWindow();
                else
                    this.Manager.Chart.Invalidate();

                this.Manager.View.AllSlavesManager.SpectrumManager.MarkerHighlightingChanged();
            }
        }
        public bool IsHighlighted(Guid markerGuid)
        {
            return this.highlightedMarkerIds.Contains(markerGuid);
        }

        /// <summary>
        /// Gets a list of markers where the mouse pointer is hovering over
        /// </summary>
        /// <param name="location">Mouse position</param>
        /// <param name="highlightedMarkerIds">List to add the results to</param>
        /// <param name="triangleOnly">Include only triangles in user zone</param>
        public void GetHoveredMarkers(Point location, List<Guid> highlightedMarkerIds, bool triangleOnly = false, bool onlyOneMarker = false)
        {
            location -= this.Manager.LayoutManager.FrontPlaneOffset;

            bool valueAxisFlipped = this.Manager.LayoutManager.ValueFlipped;
            // horizontalOrientation is true when the value axis is aligned vertically; any layout
            // except Waterfall counts as contour here.
            bool horizontalOrientation = this.Manager.LayoutManager.ValueAlign == Orientation.Vertical;
            bool isContour = this.Manager.LayoutManager.LayoutMode != LayoutMode.Waterfall; // is contour or surface
            bool tickaxisOnOtherSide = this.Manager.AbManager.TickAxis.Layout.Position == Position.TopLeft;

            for (int i = visMarkers.Count - 1; i >= 0; i--)      // last in list has first priority
            {
                Marker m = visMarkers[i];
                if (!triangleOnly && IsCloseToHorOrVertLine(m.p1, m.p2, location))
                {
                    highlightedMarkerIds.Add(m.Id);
                    if (!onlyOneMarker)
                        continue;
                    else
                        break;
                }
                //use the stacked heights
                int heightOffset = this.markerStackLayer.GetHeightOffset(m);

                // With changedMarkerPoints left at its default, the marker's points are passed by
                // ref but not modified.
                GetMarkerTriangleDirection(ref m.p1, ref m.p2, valueAxisFlipped, horizontalOrientation, tickaxisOnOtherSide, isContour, heightOffset, out int direction, out Point point);
                if (SpectrumSlaveChart.PointIsInTriangle(location, point, direction))
                {
                    highlightedMarkerIds.Add(m.Id);
                    if (onlyOneMarker)
                        break;
                }
            }

            Guid interactiveMarkerId = settings.InteractiveMarkerDefinition.Id;
            if (highlightedMarkerIds.Contains(interactiveMarkerId))
                highlightedMarkerIds.Remove(interactiveMarkerId);
        }

        /// <summary>
        /// Determines the direction the marker triangle points in
        /// </summary>
        /// <param name="markerPoint1">point1 of the marker</param>
        /// <param name="markerPoint2">point2 of the marker</param>
        /// <param name="flipVertical">whether the value axis is flipped</param>
        /// <param name="horizontalOrientation">whether the tick axis is horizontal</param>
        /// <param name="tickAxisOnOtherSide">whether the tick axis is on the right/top side</param>
        /// <param name="showPlanes">whether printmode is on</param>
        /// <param name="heightOffset">how far the triangle is stacked out of its normal position</param>
        /// <param name="direction">the direction which the marker points to</param>
        /// <param name="point">The origin of the triangle</param>
        /// <param name="changedMarkerPoints">whether the markers should be recaluculated by flipping</param>
        public static void GetMarkerTriangleDirection(
            ref Point markerPoint1,
            ref Point markerPoint2,
            bool flipVertical,
            bool horizontalOrientation,
            bool tickAxisOnOtherSide,
            bool showPlanes,
            int heightOffset,
            out int direction,
            out Point point,
            bool changedMarkerPoints = false)
        {
            // The two conditions below can each invert wrongConfig again, so the three flags
            // combine by XOR.
            bool wrongConfig = flipVertical == horizontalOrientation; //means that the labels are flipped

            if (showPlanes && !horizontalOrientation) // (printmode, value label vertical)=true means FFT is on 2nd plane
                wrongConfig = !wrongConfig;

            if (!showPlanes && tickAxisOnOtherSide)
                wrongConfig = !wrongConfig;

            Point p1;
            Point p2;
            if (wrongConfig)
            {
                p1 = markerPoint2;
                p2 = markerPoint1;
            }
            else
            {
                p1 = markerPoint1;
                p2 = markerPoint2;
            }

            point = p1;
            Point altpoint = point;

            if (p1.Y == p2.Y)
            {
                if (p1.X < p2.X)
                {
                    direction = 3;  //left
                    point.X += heightOffset;
                    altpoint.X = point.X + SpectrumSlaveChart.TrianglePixelHeight;
                }
                else
                {
                    direction = 1; //right
                    point.X -= heightOffset;
                    altpoint.X = point.X - SpectrumSlaveChart.TrianglePixelHeight;
                }
            }
            else
            {
                if (p1.Y < p2.Y)
                {
                    direction = 2;  //up
                    point.Y += heightOffset;
                    altpoint.Y = point.Y + SpectrumSlaveChart.TrianglePixelHeight;
                }
                else
                {
                    direction = 0; //down
                    point.Y -= heightOffset;
                    altpoint.Y = point.Y - SpectrumSlaveChart.TrianglePixelHeight;
                }
            }

            // When asked, the origin end of the line is replaced by the far side of the triangle,
            // so the line ends at the triangle's base.
            if (changedMarkerPoints)
            {
                if (wrongConfig)
                    markerPoint2 = altpoint;
                else
                    markerPoint1 = altpoint;
            }
        }

        /// <summary>
        /// Function which updates the bool in one pass.
        /// If the location coords of the cursor passed are next to a marker of this track only, the marker id is added.
        /// If not the markerlist is cleared.
        /// 
        /// Bool changed returns if something has changed and if a repaint needs to occur
        /// markerHighlighted, returns if a marker is highlighted or not
        /// </summary>
        public bool UpdateHighlightedMarkers(MouseEventArgs e, out bool changed, out bool markersHighlighted)
        {
            // The previous highlight is kept for comparison before the list is rebuilt with
            // triangle hits only, at most one marker.
            List<Guid> markerIds = new List<Guid>();
            markerIds.AddRange(highlightedMarkerIds);
            this.highlightedMarkerIds.Clear();

            Point location = e.Location;

            GetHoveredMarkers(location, highlightedMarkerIds, true, true);

            changed = IsMarkerHighlightingChanged(highlightedMarkerIds, markerIds);

            if (changed)
            {
                if (this.Manager.MarkerManager.UseOverlay)
                    this.Manager.MarkerManager.InvalidateMarkersOverlayWindow();
                else
                    this.Manager.Chart.Invalidate();

                this.Manager.View.AllSlavesManager.SpectrumManager.MarkerHighlightingChanged();
            }

            markersHighlighted = (highlightedMarkerIds.Count > 0);
            return markersHighlighted;
        }

        /// <summary>
        /// Checks whether the highlighted marker states is different.
        /// </summary>
        /// <param name="list1">list with first to check</param>
        /// <param name="list2">list with second to check</param>
        /// <returns>whether the highlighted markers are different</returns>
        public static bool IsMarkerHighlightingChanged(List<Guid> list1, List<Guid> list2)
        {
            // Order-sensitive: [a, b] against [b, a] counts as changed.
            bool changed = list1.Count != list2.Count;
            if (!changed)
            {
                for (int i = 0; i < list1.Count; ++i)
                {
                    if (list1[i] != list2[i])
                    {
                        changed = true;
                        break;
                    }
                }
            }
            return changed;
        }

        /// <summary>
        /// Checks wether a mouse position is close enough to be hovering over a given marker line
        /// </summary>
        /// <param name="linePoint1">start point of the line</param>
        /// <param name="linePoint2">end point of the line</param>
        /// <param name="point">the position of the mouse cursor</param>
        /// <returns>whether the mouse cursor is near the marker line</returns>
        public static bool IsCloseToHorOrVertLine(Point linePoint1, Point linePoint2, Point point)
        {
            // The point must be within 4 pixels across the line and strictly between its ends; for
            // example, line (10, 5) to (10, 100) matches (12, 50) but not (10, 5).
            if (linePoint1.Y == linePoint2.Y)
            {
                return Math.Abs(point.Y - linePoint1.Y) < 4 && ((point.X < linePoint2.X && point.X > linePoint1.X) || (point.X < linePoint1.X && point.X > linePoint2.X));
            }
            else
            {
                return Math.Abs(point.X - linePoint1.X) < 4 && ((point.Y < linePoint2.Y && point.Y > linePoint1.Y) || (point.Y < linePoint1.Y && point.Y > linePoint2.Y));
            }
        }

        /// <summary>
        /// Changes collapsed state for a specified marker
        /// </summary>
        /// <param name="markerId">the id of the marker to change</param>
        public void ChangeMarkerCollapsedState(Guid markerId)
        {
            MarkerSettings newSettings = this.CreateSettings();
            // Only active static definitions of the clone are searched; other Ids are ignored.
            MarkerDefinition md = newSettings.ActiveStaticMarkerDefinitions.Find(x => x.Id == markerId);
            if (md == null)
                return;

            md.Collapsed = !md.Collapsed;

            ManagerUpdatedObject managerUpdatedObject = new ManagerUpdatedObject(false);
            SettingsActions actions = new SettingsActions(false, false);
            this.ApplySettings(newSettings, actions, managerUpdatedObject);

            this.Manager.PerformActions(actions);
            this.Manager.View.ManagerUpdated(managerUpdatedObject);
        }

        public void ChangeMarkerEnabledState(Guid markerId, bool enable)
        {
            MarkerSettings newSettings = this.CreateSettings();
            // Searched in ActiveStaticMarkerDefinitions of the clone; when the Id is not found
            // there, nothing changes.
            MarkerDefinition md = newSettings.ActiveStaticMarkerDefinitions.Find(x => x.Id == markerId);
            if (md == null)
                return;

            md.Active = enable;

            ManagerUpdatedObject managerUpdatedObject = new ManagerUpdatedObject(false);
            SettingsActions actions = new SettingsActions(false, false);
            this.ApplySettings(newSettings, actions, managerUpdatedObject);

            this.Manager.PerformActions(actions);
            this.Manager.View.ManagerUpdated(managerUpdatedObject);
        }

        public bool CanDoMarkersInSidebands()
        {
            MarkerDefinition defInt = this.settings.InteractiveMarkerDefinition;
            if (defInt == null)
                return false;
            if (!this.settings.ShowSidebandsInteractive)
                return false;
            if (!defInt.Active)
                return false;
            if (defInt.SidebandCount == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Takes the span between the interactive marker's outermost sidebands on the front record
        /// and lists every static definition with a harmonic value inside it, at most once per
        /// definition. lower and upper stay -1.0 when the span cannot be computed.
        /// </summary>
        public List<MarkersInSidebandsResult> CalculateMarkersInSideBands(out string unit, out MarkerSettings markerSettings, out double lower, out double upper)
        {
            markerSettings = this.CreateSettings();

            if (this.Manager.AbManager.TickAxis is AxisBase ab)
                unit = ab.ValueUnit;
            else if (this.Manager.AbManager.TickAxis is AxisFactor af)
                unit = af.ValueUnit;
            else
                unit = string.Empty;

            lower = -1.0;
            upper = -1.0;
            List<MarkersInSidebandsResult> result = new List<MarkersInSidebandsResult>();

            MarkerDefinition defInt = markerSettings.InteractiveMarkerDefinition;
            if (!defInt.Active)
                return result;

            if (defInt.SidebandCount == 0)
                return result;

            // The outermost interactive sidebands are the ones whose sideband multiplier equals
            // the sideband count.
            Marker signBelow = this.sideBelow.Find(x => x.Id == defInt.Id && x.SidebandMultiplier == -defInt.SidebandCount);
            Marker signAbove = this.sideAbove.Find(x => x.Id == defInt.Id && x.SidebandMultiplier == defInt.SidebandCount);
            if (null == signBelow || null == signAbove)
                return result;

            bool ok;
            lower = this.GetTickFreq(out ok, this.Manager.LayoutManager.PlaneCountSetting - 1, signBelow);
            if (!ok)
                return result;
            upper = this.GetTickFreq(out ok, this.Manager.LayoutManager.PlaneCountSetting - 1, signAbove);
            if (!ok)
                return result;
            // An empty or inverted span yields an empty result.
            if (upper - lower <= 0)
                return result;

            foreach (MarkerDefinition mtoCheck in markerSettings.StaticMarkerDefinitions)
            {
                double freq = this.GetFrontTickFreq(mtoCheck.Id, out ok);
                if (!ok)
                    continue;

                foreach (Tuple<double, int> harmonicInfo in mtoCheck.GetHarmonicValues(freq, true))
                {
                    double tickFreqAfterMultiplier = harmonicInfo.Item1;
                    int multiplier = harmonicInfo.Item2;

                    if (tickFreqAfterMultiplier >= lower && tickFreqAfterMultiplier <= upper)
                    {
                        MarkersInSidebandsResult mtoAdd = new MarkersInSidebandsResult(mtoCheck, freq, multiplier);
                        result.Add(mtoAdd);
                        break;  //no need to check other harmonics
                    }
                }
            }
            return result;
        }

        public void DoMarkersInSidebands()
        {
            // The manager is paused for the modal dialog and resumed afterwards only if it was
            // running before.
            bool bWasPaused = this.Manager.Paused;
            if (!bWasPaused)
                this.Manager.Pause();

            List<MarkersInSidebandsResult> resultList = Manager.MarkerManager.CalculateMarkersInSideBands(out string unit, out MarkerSettings set, out double l, out double u);
            if (null == set)
                return;
            if (null == resultList)
                return;

            using (MarkersInSidebandsForm msf = new MarkersInSidebandsForm(this.Manager.MarkerManager))
            {
                msf.Fill(set, resultList, unit, l, u);
                Form parent = Manager.Chart.FindForm();
                msf.ShowDialog(parent);
                if (!bWasPaused)
                    this.Manager.UnPause(true);
            }
        }

        /// <summary>
        /// Encodes the interactive display flags: -1 labels off, 0 nothing, 1 harmonics with
        /// labels, 2 harmonics without labels, 3 and 4 the same with sidebands, 5 sidebands only.
        /// </summary>
        private int GetInteractiveLabelState()
        {
            if (!settings.ShowMarkerLabelInteractive)
                return -1;

            if (settings.ShowHarmonicsInteractive)
            {
                if (settings.ShowHarmonicLabelsInteractive)
                {
                    if (settings.ShowSidebandsInteractive)
                        return 3;
                    else
                        return 1;
                }
                else
                {
                    if (settings.ShowSidebandsInteractive)
                        return 4;
                    else
                        return 2;
                }
            }
            else
            {
                if (settings.ShowSidebandsInteractive)
                    return 5;
                else
                    return 0;

            }
        }

        public bool CanRotateLabelOfInteractiveMarker()
        {
            MarkerDefinition defInt = this.settings.InteractiveMarkerDefinition;
            bool noHarmonics = defInt.HarmonicBelow == 0 && defInt.HarmonicAbove == 0;
            bool noSidebandsAtAll = defInt.SidebandCount == 0;
            // Rotation needs a visible label and at least one harmonic or sideband to cycle
            // through.
            return settings.ShowMarkerLabelInteractive && !(noHarmonics && noSidebandsAtAll);
        }

        public void AdvanceInteractiveLabelState()
        {
            int currentState = GetInteractiveLabelState();
            if (currentState < 0)
                return;

            MarkerDefinition defInt = this.settings.InteractiveMarkerDefinition;
            bool noHarmonics = defInt.HarmonicBelow == 0 && defInt.HarmonicAbove == 0;
            bool noSidebandsAtAll = defInt.SidebandCount == 0;

            if (noHarmonics && noSidebandsAtAll)
                return;

            if (!settings.ShowMarkerLabelInteractive)
                return;
            // Steps to the next state and skips states that need what the definition lacks. For
            // example, no harmonics with sidebands goes 0, 5, 0; harmonics without sidebands goes
            // 0, 1, 2, 0.
            int newState = (currentState + 1) % 6;
            if (newState >= 1 && newState <= 4 && defInt.HarmonicBelow == 0 && defInt.HarmonicAbove == 0)
                newState = 5;
            if (newState >= 3 && newState <= 5 && defInt.SidebandCount == 0)
                newState = 0;

            ChangeInteractiveLabelState(newState);
        }

        /// <summary>
        /// Writes the flags for the state into a clone and applies it; states 0 and 5 leave
        /// ShowHarmonicLabelsInteractive unchanged.
        /// </summary>
        private void ChangeInteractiveLabelState(int newState)
        {
            if (newState < 0)
                return;

            MarkerSettings newSettings = this.CreateSettings();
            switch (newState)
            {
                case 0:
                    newSettings.ShowHarmonicsInteractive = false;
                    newSettings.ShowSidebandsInteractive = false;
                    break;

                case 1:
                    newSettings.ShowHarmonicsInteractive = true;
                    newSettings.ShowHarmonicLabelsInteractive = true;
                    newSettings.ShowSidebandsInteractive = false;
                    break;

                case 2:
                    newSettings.ShowHarmonicsInteractive = true;
                    newSettings.ShowHarmonicLabelsInteractive = false;
                    newSettings.ShowSidebandsInteractive = false;
                    break;

                case 3:
                    newSettings.ShowHarmonicsInteractive = true;
                    newSettings.ShowHarmonicLabelsInteractive = true;
                    newSettings.ShowSidebandsInteractive = true;
                    break;

                case 4:
                    newSettings.ShowHarmonicsInteractive = true;
                    newSettings.ShowHarmonicLabelsInteractive = false;
                    newSettings.ShowSidebandsInteractive = true;
                    break;

                case 5:
                    newSettings.ShowHarmonicsInteractive = false;
                    newSettings.ShowSidebandsInteractive = true;
                    break;
            }

            ManagerUpdatedObject managerUpdatedObject = new ManagerUpdatedObject(false);
            SettingsActions actions = new SettingsActions(false, false);
            this.ApplySettings(newSettings, actions, managerUpdatedObject);

            this.Manager.PerformActions(actions);
            this.Manager.View.ManagerUpdated(managerUpdatedObject);
        }

        public bool MouseOverInteractiveMarkerLabel(Point mouseLocation)
        {
            // Found by the interactive definition's Id, then tested against its label rectangle in
            // front-plane coordinates.
            Marker mainInteractive = this.currentMarkers.Find(delegate (Marker x) { return x.Id == settings.InteractiveMarkerDefinition.Id; });
            if (mainInteractive == null)
                return false;

            Point pTLOffset = mouseLocation - this.Manager.LayoutManager.FrontPlaneOffset;
            Rectangle r = mainInteractive.rText;

            return r.Contains(pTLOffset);
        }

        /// <summary>
        /// Return a string to be used as the tooltip of the marker, identified by given id
        /// </summary>
        /// <param name="markerId">the given id</param>
        /// <returns>a tooltip string</returns>
        public string GetMarkerTooltip(Guid markerId)
        {
            MarkerDefinition md = this.settings.AllMarkerDefinitions.Find(delegate (MarkerDefinition x) { return x.Id == markerId; });
            if (md == null)
                return string.Empty;

            return GetMarkerTooltip(md);
        }

        public string GetMarkerTooltip(MarkerDefinition md)
        {
            return GetMarkerTooltip(md, Manager.View.ViewHost3);
        }

        /// <summary>
        /// Linked markers read "moduleName (moduleNumber): name" when both services are available;
        /// everything else shows the plain name.
        /// </summary>
        public static string GetMarkerTooltip(MarkerDefinition md, IViewHost3 viewHost3)
        {
            if (md.IsLinkedInspectraMarker())
            {
                IModuleNumberProvider mnp = viewHost3.GetService(typeof(IModuleNumberProvider)) as IModuleNumberProvider;
                if (mnp == null)
                    return md.Name;

                IChannelIdParser parser = viewHost3.GetService(typeof(IChannelIdParser)) as IChannelIdParser;
                if (parser == null)
                    return md.Name;

                int moduleNumber = mnp.GetModuleNumber(md.InspectraModuleId);
                string moduleName = parser.GetDisplayName(md.InspectraModuleId);
                return moduleName + " (" + moduleNumber + ")" + ": " + md.Name;
            }

            return md.Name;
        }

        public string GetSidebandTooltip(MarkerDefinition markerDefinition, int sidebandMultiplier)
        {
            double sidebandOffsetWithoutMultiplierWithFactor;
            bool ok;

            // The spacing includes unit and offset factors but not the multiplier, which is shown
            // as a prefix instead. For example, multiplier -3 gives "-3x " before the formatted
            // spacing and the tick unit.
            sidebandOffsetWithoutMultiplierWithFactor = this.GetSidebandOffset(markerDefinition.Id, true, true, out ok, this.Manager.LayoutManager.PlaneCountSetting - 1);
            if (!ok)
                return string.Empty;

            string sidebandOffsetPrefix = sidebandMultiplier > 0 ? "+" : "-";
            if (Math.Abs(sidebandMultiplier) > 1)
                sidebandOffsetPrefix = sidebandOffsetPrefix + Math.Abs(sidebandMultiplier).ToString() + "x ";

            string strSideband = sidebandOffsetPrefix + SpectrumSlaveChart.FormatDouble(sidebandOffsetWithoutMultiplierWithFactor, false);
            string unit = this.Manager.AbManager.TickAxisUnit;
            if (!string.IsNullOrEmpty(unit))
                strSideband = strSideband + " " + unit; //frequency unit

            return strSideband;
        }

        /// <summary>
        /// Only when collapsing is enabled: the front frequencies of visible fundamentals
        /// (multiplier from -1 to 1), excluding the main interactive marker, for the stack layer.
        /// </summary>
        public List<StackMarkerValue> GetCollapsableMarkers()
        {
            if (this.settings.EnableCollapsedMarkers && this.visMarkers_large != null)
            {
                List<StackMarkerValue> list = new List<StackMarkerValue>();
                foreach (Marker m in this.visMarkers_large)
                {
                    // skip everything except the fundamental
                    if (m.HarmonicMultiplier > 1 || m.HarmonicMultiplier < -1)
                        continue;

                    double freq = this.GetFrontTickFreq(out bool ok, m);
                    if (!ok)
                        continue;

                    if (m.IsMainInteractive)
                        continue;

                    StackMarkerValue li = new StackMarkerValue(freq, m);

                    list.Add(li);
                }

                return list;
            }
            else
            {
                return new List<StackMarkerValue>();
            }
        }

        /// <summary>
        /// Returns one value per record the curve shows, counted back from the front; for example,
        /// 10 planes and 4 visual planes give records 6..9. Records without a value get a dummy,
        /// and contour values are converted to spectrum values.
        /// </summary>
        public List<MarkerValue> GetSpectrumMarkerValues(Guid curveId, Guid markerId, int harmonicMultiplier)
        {
            List<MarkerValue> res = new List<MarkerValue>();

            Marker m;
            if (harmonicMultiplier > 1 || harmonicMultiplier < -1)
                m = this.markers_large.Find(delegate (Marker x) { return x.Id == markerId && x.HarmonicMultiplier == harmonicMultiplier; });
            else
                m = this.markers_large.Find(delegate (Marker x) { return x.Id == markerId && x.HarmonicMultiplier <= 1 && x.HarmonicMultiplier >= -1; });

            // An unknown non-tracking Id falls back to the main interactive marker.
            if (m == null && !(IsMainTrackingMarkerId(markerId) || IsFundamentalTrackingMarkerId(markerId)))
                m = this.markers_large.Find(delegate (Marker x) { return x.IsMainInteractive; });

            if (m == null)
                return res; //exact same as none

            int curveIndex = this.Manager.AcManager.Curves.FindIndex(delegate (Curve x) { return x.GetCurveId() == curveId; });
            if (curveIndex < 0 || curveIndex >= this.valueListWithAllRecords.Count)
                return res;

            int amountOfRecordsCurve = Manager.AcManager.Curves[curveIndex].NbVisualPlanes;
            int amountOfPlanes = Manager.LayoutManager.PlaneCountSetting;
            // The cached records must match the plane count; otherwise the empty list is returned.
            if (this.valueListWithAllRecords[curveIndex].Count != amountOfPlanes)
                return res;

            int startRecord = amountOfPlanes - amountOfRecordsCurve;
            if (startRecord < 0)
                return res;

            for (int i = startRecord; i < amountOfPlanes; i++)
            {
                MarkerValue markerValue;
                if (valueListWithAllRecords[curveIndex][i].TryGetValue(m, out markerValue))
                {
                    res.Add(markerValue);
                }
                else    //fill with dummies
                {
                    markerValue = new DummySliceMarkerValue(m.GetColor(), m);
                    res.Add(markerValue);
                }
            }
            if (Manager.LayoutManager.ReversedVisiblePlanenumbers)
                res.Reverse();

            ConvertToSpectrumMarkerValues(res);
            return res;
        }

        /// <summary>
        /// Returns exactly one entry per requested curve, null where no value exists, so callers
        /// can line rows up with curveGuids.
        /// </summary>
        public List<MarkerValue> GetSpectrumMarkerValues(Guid markerGuid, int harmonicMultiplier, List<Guid> curveGuids, int recordNumber)
        {
            List<MarkerValue> res = new List<MarkerValue>();

            Marker m = this.markers_large.Find(delegate (Marker x) { return x.GetGuid() == markerGuid && x.HarmonicMultiplier == harmonicMultiplier; });
            if (m == null && markerGuid == Guid.Empty)
            {
                //we could not find the given marker. So the user probably searched for half the interactive marker (that lays right in between 2 x values)
                m = this.markers_large.Find(delegate (Marker x) { return x.Id == settings.InteractiveMarkerDefinition.Id && x.HarmonicMultiplier == harmonicMultiplier; });
            }
            if (m == null || this.valueListWithAllRecords == null)
            {
                //we could not find it, but still need to fill the result list to be able to show empty lines
                foreach (Guid curveId in curveGuids)
                    res.Add(null);

                return res;
            }

            for (int i = 0; i < curveGuids.Count; ++i)
            {
                bool couldNotFind = false;
                // The finally block also runs on the continue path, so a curve that is not found
                // still appends its null.
                try
                {
                    Guid curveGuid = curveGuids[i];
                    int curveIndex = this.Manager.AcManager.Curves.FindIndex(delegate (Curve x) { return x.GetCurveId() == curveGuid; });
                    if (curveIndex < 0 || curveIndex >= this.valueListWithAllRecords.Count)
                    {
                        couldNotFind = true;
                        continue;
                    }

                    List<Dictionary<Marker, MarkerValue>> list = this.valueListWithAllRecords[curveIndex];
                    if (recordNumber >= 0 && recordNumber < list.Count)
                    {
                        MarkerValue mv;
                        if (list[recordNumber].TryGetValue(m, out mv))
                        {
                            res.Add(mv);
                            continue;
                        }
                    }
                    couldNotFind = true;
                }
                finally
                {
                    if (couldNotFind)
                        res.Add(null);
                }
            }

            ConvertToSpectrumMarkerValues(res);
            return res;
        }

        /// <summary>
        /// Replaces contour values with their spectrum equivalents in place; other entries stay.
        /// </summary>
        private static void ConvertToSpectrumMarkerValues(List<MarkerValue> l)
        {
            //change contourMarkerValues to spectrum
            for (int i = 0; i < l.Count; i++)
            {
                if (l[i] is ContourMarkerValue cmv)
                    l[i] = cmv.GetSpectrumMarkerValue();
            }
        }

        /// <summary>
        /// Outside RPM and Advance modes, Auto and AutoRPM units are reset to TickUnit. The
        /// interactive sideband unit is always forced to TickUnit. Returns whether anything
        /// changed.
        /// </summary>
        public static bool CheckMarkerOrderUnits(CurveSettings curveSettings, FFTInputMode inputMode, MarkerSettings markerSettings)
        {
            bool changed = false;
            if (inputMode != FFTInputMode.RPM && inputMode != FFTInputMode.Advance)
            {
                foreach (MarkerDefinition mdef in markerSettings.AllMarkerDefinitions)
                {
                    if (mdef.OrderUnit == OrderUnit.Auto || mdef.OrderUnit == OrderUnit.AutoRPM)
                    {
                        mdef.OrderUnit = OrderUnit.TickUnit;
                        changed = true;
                    }

                    if (mdef.SidebandUnit == OrderUnit.Auto || mdef.SidebandUnit == OrderUnit.AutoRPM)
                    {
                        mdef.SidebandUnit = OrderUnit.TickUnit;
                        changed = true;
                    }
                }
            }

            if (markerSettings.InteractiveMarkerDefinition.SidebandUnit != OrderUnit.TickUnit)
            {
                markerSettings.InteractiveMarkerDefinition.SidebandUnit = OrderUnit.TickUnit;
                changed = true;
            }

            return changed;
        }

        /// <summary>
        /// Returns the base axis MaxExtreme converted to tick units; a factor axis applies the
        /// label factor and offset. For example, 500 with factor 60 gives 30000; any missing object
        /// gives 1.0.
        /// </summary>
        public double GetTickAxisMaximum(int selectedRecord)
        {
            double result = 1.0;
            Axis tickAxis = this.Manager.AbManager.TickAxis;
            AxisBase baseAxis = this.Manager.AbManager.BaseAxis;
            if (baseAxis == null || tickAxis == null)
                return result;

            Curve sc = this.Manager.AcManager.GetSynchronizationCurve();
            if (sc == null)
                return result;

            CurveData cd = sc.GetCurveData(selectedRecord);

            if (cd == null)
                return result;

            double factor = 1.0;
            AxisFactor af = tickAxis as AxisFactor;
            if (af != null)
            {
                factor = this.Manager.AbManager.GetLabelTickAxisFactor(cd);
            }

            double offset = 0.0;
            if (af != null)
            {
                offset = this.Manager.AbManager.GetLabelTickAxisOffset(cd);
            }

            result = baseAxis.CurrentScale.MaxExtreme * factor + offset;

            return result;
        }

        public List<ObserverMarker> ObserverMarkers
        {
            get
            {
                // Lists the active static markers only while static markers are enabled.
                List<ObserverMarker> lom = new List<ObserverMarker>();
                if (this.settings.StaticMarkersEnabled)
                {
                    foreach (MarkerDefinition md in this.settings.StaticMarkerDefinitions)
                    {
                        if (md.Active)
                        {
                            lom.Add(new ObserverMarker(md.Id, md.Name));
                        }
                    }
                }
                return lom;
            }
        }

        public void FillObserverData(ObserverData oData, CurveData cd)
        {
            //first handle the static markers
            oData.markerIds = new List<Guid>();
            oData.markerValues = new List<double>();
            if (this.StaticMarkersEnabled)
            {
                foreach (MarkerDefinition md in this.settings.StaticMarkerDefinitions)
                {
                    if (md.Active)
                    {
                        oData.markerIds.Add(md.Id);
                        double d = GetAveragedFundamentalValue(cd, md);
                        oData.markerValues.Add(d);
                    }
                }
            }
        }

        public void ChangeTrackingWidth(int newTrackingWidth)
        {
            // The width is stored even when there is no tracking data; recomputation and repaint
            // only happen when data exists.
            if (this.settings.TrackingWidth == newTrackingWidth) return;

            this.settings.TrackingWidth = newTrackingWidth;
            TrackingData trackingData = TrackingData;
            if (trackingData == null)
                return;

            trackingData.OnTrackingWidthUpdated(this.Manager);
            this.Update();
            this.Manager.Chart.Invalidate();
        }

        public void AddTrackingPoint(double x, int ZIndex)
        {
            TrackingData trackingData = TrackingData;
            if (trackingData == null)
                return;

            // The point goes to the tracking data, after which positions are recomputed and the
            // chart repainted.
            trackingData.AddTrackingPoint(this.Manager, x, ZIndex);
            this.Update();
            this.Manager.Chart.Invalidate();
        }

        public void CopyTracking(MarkerManager m)
        {
            // The other manager's TrackingData object is shared, not copied, so later points show
            // up in both.
            if (TrackingMarker != null)
                TrackingMarker.TrackingData = m.TrackingData;
        }

        public void GetChannels(List<string> channels)
        {
            // Fundamental channel ids come first, then sideband-offset ids; an id used by both
            // appears twice.
            foreach (IChannelInfo2 info in iSpeedList)
                channels.Add(info.Id);
            foreach (IChannelInfo2 info in iSidebandOffsetList)
                channels.Add(info.Id);
        }

        #endregion

        #endregion
    }

}
