/*
 * Holds the marker display options for an FFT view and moves them between the registry (through
 * Profiler), XML (through XmlHelper) and in-memory copies. The constructor sets defaults and then
 * reads the registry, so every new instance, including the ones built inside LoadFromXml and
 * Clone, starts from the stored registry values before anything else overrides them. Markers come
 * in two groups: a list of static definitions, and three single definitions for the interactive,
 * tracking and tracking-fundamental markers. The list properties combine these groups under
 * different filters and orders for callers that draw or look up markers.
 */
using System.Xml;
using qualelia.View.Utility;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using qualelia.Logging;
using qualelia.Utility;
using System.Drawing.Drawing2D;
using XmlHelper = qualelia.View.Utility.XmlHelper;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Fields are public and set directly by callers. Mode comes from the MainRegistrySettings base
    /// and is passed on to ResourceSettings and to Clone.
    /// </summary>
    public class MarkerSettings: MainRegistrySettings
    {
        /// <summary>
        /// Used both as the registry section name and as the XML element name that wraps all marker
        /// settings, so changing it changes both stored formats at once.
        /// </summary>
        private const string section = "Markers";

        /// <summary>
        /// Each entry has its own Active flag. StaticMarkersEnabled below is a separate switch that
        /// only AllCurrentEnabledMarkerDefinitions checks.
        /// </summary>
        public List<MarkerDefinition> StaticMarkerDefinitions;
        /// <summary>
        /// Reset to false on every registry load and only restored from XML, so it does not survive
        /// through the registry alone.
        /// </summary>
        public bool StaticMarkersEnabled = false;
        /// <summary>
        /// The interactive, tracking and fundamental definitions are always non-null after
        /// construction, because the constructor creates all three and LoadFromXml only replaces
        /// them with loaded definitions.
        /// </summary>
        public MarkerDefinition InteractiveMarkerDefinition;
        public MarkerDefinition TrackingMarkerDefinition;
        public MarkerDefinition TrackingFundamentalMarkerDefinition;
        /// <summary>
        /// The Bold and DashStyle fields come in three groups, one each for fundamental, harmonic
        /// and sideband lines.
        /// </summary>
        public bool BoldFundamental;
        public bool BoldHarmonics;
        public bool BoldSidebands;
        public bool HideMarkerFrontLines;

		/// <summary>
		/// Stored in both the registry and XML as the integer value of the enum and cast back on
		/// read.
		/// </summary>
		public DashStyle DashStyleFundamental;
		public DashStyle DashStyleHarmonics;
		public DashStyle DashStyleSidebands;

        public bool ShowHarmonicLabels;
        public bool ShowMarkerLabel;
        public bool ShowXValueInMarkerLabel;
        public bool ShowFactorInMarkerLabel;

        /// <summary>
        /// These flags control harmonics, sidebands and labels separately for the interactive
        /// marker, the tracking marker and the tracking fundamental marker.
        /// </summary>
        public bool ShowHarmonicLabelsInteractive;
        public bool ShowHarmonicsInteractive;
        public bool ShowSidebandsInteractive;
        public bool ShowMarkerLabelInteractive;
        public bool ShowHarmonicLabelsTracking;
        public bool ShowHarmonicsTracking;
        public bool ShowHarmonicLabelsFundamentalTracking;
        public bool ShowHarmonicsFundamentalTracking;
        public bool ShowMarkerLabelTracking;

        /// <summary>
        /// Read from the registry or XML as a plain integer, falling back to TrackingWidthDefault
        /// when no value is stored.
        /// </summary>
        public int TrackingWidth;
        public const int TrackingWidthDefault = 10;
        public const int TrackingWidthMinimum = 2;
        public const int TrackingWidthMaximum = 50;

        public bool ConnectMarkerDots = false;
        public bool HideMarkerDots = false;
        /// <summary>
        /// Set to 1 on every registry load and copied by Clone, but not written to the registry or
        /// to XML.
        /// </summary>
        public double MarkerFactorManualMovement;
        public bool EnableCollapsedMarkers = false;
        public bool EnableFactoredLabelingForHarmonics = false;
        public bool ShowSidebandLabels = false;
        /// <summary>
        /// Reset to false on every registry load and not written to either store.
        /// </summary>
        public bool HideTemporarily;

        /// <summary>
        /// Defaults assigned here serve as the fallback values handed to the Profiler reads in
        /// LoadFromRegistry, so a key missing from the registry keeps the value set here.
        /// </summary>
        public MarkerSettings(FFTView.ViewMode mode)
            : base(mode)
        {
            StaticMarkerDefinitions = new List<MarkerDefinition>();

            // Active defaults to true for the interactive marker, while both tracking markers
            // below start inactive.
            InteractiveMarkerDefinition = new MarkerDefinition();
            InteractiveMarkerDefinition.Factor = 1;
            InteractiveMarkerDefinition.Active = true;
            // Frequency starts at a default value of 1 with tick units, and sidebands start with
            // an offset of 0.
            InteractiveMarkerDefinition.Freq = new DynValueSettings(1);
            InteractiveMarkerDefinition.OrderUnit = OrderUnit.TickUnit;
            InteractiveMarkerDefinition.SidebandUnit = OrderUnit.TickUnit;
            InteractiveMarkerDefinition.SidebandOffset = new DynValueSettings(0);

            // Same setup as the interactive marker except that it starts inactive.
            TrackingMarkerDefinition = new MarkerDefinition();
            TrackingMarkerDefinition.Factor = 1;
            TrackingMarkerDefinition.Active = false;
            TrackingMarkerDefinition.Freq = new DynValueSettings(1);
            TrackingMarkerDefinition.OrderUnit = OrderUnit.TickUnit;
            TrackingMarkerDefinition.SidebandUnit = OrderUnit.TickUnit;
            TrackingMarkerDefinition.SidebandOffset = new DynValueSettings(0);

            // Same setup as the tracking marker. It is only listed as current when the tracking
            // marker is active too.
            TrackingFundamentalMarkerDefinition = new MarkerDefinition();
            TrackingFundamentalMarkerDefinition.Factor = 1;
            TrackingFundamentalMarkerDefinition.Active = false;
            TrackingFundamentalMarkerDefinition.Freq = new DynValueSettings(1);
            TrackingFundamentalMarkerDefinition.OrderUnit = OrderUnit.TickUnit;
            TrackingFundamentalMarkerDefinition.SidebandUnit = OrderUnit.TickUnit;
            TrackingFundamentalMarkerDefinition.SidebandOffset = new DynValueSettings(0);

            EnableCollapsedMarkers = false;
            ShowSidebandLabels = false;

            ShowHarmonicLabelsInteractive = true;
            ShowHarmonicsInteractive = true;
            ShowSidebandsInteractive = true;
            ShowMarkerLabelInteractive = true;

            ShowHarmonicLabelsTracking = true;
            ShowHarmonicsTracking = true;
            ShowHarmonicLabelsFundamentalTracking = true;
            ShowHarmonicsFundamentalTracking = true;
            ShowMarkerLabelTracking = true;

            // Must be set before LoadFromRegistry runs because the registry read falls back to
            // TrackingWidthDefault directly.
            TrackingWidth = TrackingWidthDefault;

            ShowMarkerLabel = true;
            ShowXValueInMarkerLabel = true;

            DashStyleFundamental = DashStyle.Solid;
            DashStyleHarmonics = DashStyle.Dash;
            DashStyleSidebands = DashStyle.Dot;

            HideMarkerFrontLines = false;

            // Must run last so that every default above is already in place as a fallback.
            LoadFromRegistry();
        }

        /// <summary>
        /// Reads each stored option from the "Markers" registry section, passing the field's
        /// current value as the fallback, then assigns colors. Marker activity, the static marker
        /// list and the temporary flags are reset here rather than read, so the registry never
        /// restores them.
        /// </summary>
        private void LoadFromRegistry()
        {
            // Activity is forced to the constructor's defaults: only the interactive marker is
            // active after a registry load.
            InteractiveMarkerDefinition.Active = true;
            TrackingMarkerDefinition.Active = false;
            TrackingFundamentalMarkerDefinition.Active = false;

            // The static list is emptied because static definitions are only persisted in XML.
            StaticMarkersEnabled = false;
            StaticMarkerDefinitions.Clear();

            MarkerFactorManualMovement = 1;

            HideTemporarily = false;

            // Each read returns the stored value, or the current field value when the key is
            // missing.
            ConnectMarkerDots = Profiler.ReadProfileBool(section, "connectMarkerDots", ConnectMarkerDots);
            HideMarkerDots = Profiler.ReadProfileBool(section, "hideMarkerDots", HideMarkerDots);
            EnableCollapsedMarkers = Profiler.ReadProfileBool(section, "enableCollapsedMarkers", EnableCollapsedMarkers);
            EnableFactoredLabelingForHarmonics = Profiler.ReadProfileBool(section, "enableFactoredLabeling", EnableFactoredLabelingForHarmonics);

            ShowSidebandLabels = Profiler.ReadProfileBool(section, "ShowSidebandLabels", ShowSidebandLabels);

            ShowHarmonicLabelsInteractive = Profiler.ReadProfileBool(section, "ShowHarmonicLabelsInteractive", ShowHarmonicLabelsInteractive);
            ShowHarmonicsInteractive = Profiler.ReadProfileBool(section, "ShowHarmonicsInteractive", ShowHarmonicsInteractive);
            ShowSidebandsInteractive = Profiler.ReadProfileBool(section, "ShowSidebandsInteractive", ShowSidebandsInteractive);
            ShowMarkerLabelInteractive = Profiler.ReadProfileBool(section, "ShowMarkerLabelInteractive", ShowMarkerLabelInteractive);

            ShowHarmonicLabelsTracking = Profiler.ReadProfileBool(section, "ShowHarmonicLabelsTracking", ShowHarmonicLabelsTracking);
            ShowHarmonicsTracking = Profiler.ReadProfileBool(section, "ShowHarmonicsTracking", ShowHarmonicsTracking);
            ShowHarmonicLabelsFundamentalTracking = Profiler.ReadProfileBool(section, "ShowHarmonicLabelsFundamentalTracking", ShowHarmonicLabelsFundamentalTracking);
            ShowHarmonicsFundamentalTracking = Profiler.ReadProfileBool(section, "ShowHarmonicsFundamentalTracking", ShowHarmonicsFundamentalTracking);
            ShowMarkerLabelTracking = Profiler.ReadProfileBool(section, "ShowMarkerLabelTracking", ShowMarkerLabelTracking);

            // Falls back to the constant rather than the field, which gives the same result
            // because the constructor has just set the field to that constant.
            TrackingWidth = Profiler.ReadProfileInt(section, "TrackingWidth", TrackingWidthDefault);

            ShowMarkerLabel = Profiler.ReadProfileBool(section, "ShowMarkerLabel", ShowMarkerLabel);
            // The registry key is named "showBaseLabels" while the field is ShowHarmonicLabels;
            // the same key is used in SaveToRegistry and in XML.
            ShowHarmonicLabels = Profiler.ReadProfileBool(section, "showBaseLabels", ShowHarmonicLabels);
            ShowXValueInMarkerLabel = Profiler.ReadProfileBool(section, "ShowXValueInMarkerLabel", ShowXValueInMarkerLabel);
            ShowFactorInMarkerLabel = Profiler.ReadProfileBool(section, "ShowFactorInMarkerLabel", ShowFactorInMarkerLabel);

            // Only the interactive marker stores its sideband count, harmonics mode and sideband
            // offset; the tracking markers store only their harmonic ranges.
            InteractiveMarkerDefinition.HarmonicBelow = Profiler.ReadProfileInt(section, "harmonicBelow", InteractiveMarkerDefinition.HarmonicBelow);
            InteractiveMarkerDefinition.HarmonicAbove = Profiler.ReadProfileInt(section, "harmonicAbove", InteractiveMarkerDefinition.HarmonicAbove);
            InteractiveMarkerDefinition.SidebandCount = Profiler.ReadProfileInt(section, "sidebandCount", InteractiveMarkerDefinition.SidebandCount);
            // The mode is stored as an integer and cast back to MarkerHarmonicsMode.
            InteractiveMarkerDefinition.Mode = (MarkerHarmonicsMode)Profiler.ReadProfileInt(section, "markerHarmonicsMode", (int)InteractiveMarkerDefinition.Mode);
            // The sideband offset is cleared of its channel and given a stored constant, falling
            // back to 1 when no value is stored.
            InteractiveMarkerDefinition.SidebandOffset.ChannelId = null;
            InteractiveMarkerDefinition.SidebandOffset.DefaultValue = Profiler.ReadProfileDouble(section, "sidebandOffset", 1D);

            TrackingMarkerDefinition.HarmonicBelow = Profiler.ReadProfileInt(section, "harmonicBelowTracking", TrackingMarkerDefinition.HarmonicBelow);
            TrackingMarkerDefinition.HarmonicAbove = Profiler.ReadProfileInt(section, "harmonicAboveTracking", TrackingMarkerDefinition.HarmonicAbove);

            TrackingFundamentalMarkerDefinition.HarmonicBelow = Profiler.ReadProfileInt(section, "harmonicBelowTrackingFundamental", TrackingFundamentalMarkerDefinition.HarmonicBelow);
            TrackingFundamentalMarkerDefinition.HarmonicAbove = Profiler.ReadProfileInt(section, "harmonicAboveTrackingFundamental", TrackingFundamentalMarkerDefinition.HarmonicAbove);

            BoldFundamental = Profiler.ReadProfileBool(section, "BoldFundamental", BoldFundamental);
            BoldHarmonics = Profiler.ReadProfileBool(section, "BoldHarmonics", BoldHarmonics);
            BoldSidebands = Profiler.ReadProfileBool(section, "BoldSidebands", BoldSidebands);

            // Enum fields round-trip through integers; the cast takes the stored number as it is.
            DashStyleFundamental = (DashStyle)Profiler.ReadProfileInt(section, "DashStyleFundamental", (int)DashStyleFundamental);
            DashStyleHarmonics = (DashStyle)Profiler.ReadProfileInt(section, "DashStyleHarmonics", (int)DashStyleHarmonics);
            DashStyleSidebands = (DashStyle)Profiler.ReadProfileInt(section, "DashStyleSidebands", (int)DashStyleSidebands);

            HideMarkerFrontLines = Profiler.ReadProfileBool(section, "HideMarkerFrontLines", HideMarkerFrontLines);

            // Loads the resource settings for this view's Mode to pick up the user's marker color
            // for the interactive marker.
            ResourceSettings resourceSettings = ResourceSettings.LoadFromRegistry(this.Mode, false);
            InteractiveMarkerDefinition.Color = resourceSettings.markerColor;
            // Tracking marker colors are fixed rather than read from settings.
            TrackingMarkerDefinition.Color = Color.Blue;
            TrackingFundamentalMarkerDefinition.Color = Color.Green;
        }

        /// <summary>
        /// Writes the options read by LoadFromRegistry under the same keys so the next instance
        /// picks them up. Activity, static definitions, MarkerFactorManualMovement and
        /// HideTemporarily are not written here.
        /// </summary>
        public void SaveToRegistry()
        {
            Profiler.WriteProfileBool(section, "connectMarkerDots", ConnectMarkerDots);
            Profiler.WriteProfileBool(section, "hideMarkerDots", HideMarkerDots);
            Profiler.WriteProfileBool(section, "enableCollapsedMarkers", EnableCollapsedMarkers);

            Profiler.WriteProfileBool(section, "ShowSidebandLabels", ShowSidebandLabels);

            Profiler.WriteProfileBool(section, "enableFactoredLabeling", EnableFactoredLabelingForHarmonics);

            Profiler.WriteProfileBool(section, "ShowHarmonicLabelsInteractive", ShowHarmonicLabelsInteractive);
            Profiler.WriteProfileBool(section, "ShowHarmonicsInteractive", ShowHarmonicsInteractive);
            Profiler.WriteProfileBool(section, "ShowSidebandsInteractive", ShowSidebandsInteractive);
            Profiler.WriteProfileBool(section, "ShowMarkerLabelInteractive", ShowMarkerLabelInteractive);

            Profiler.WriteProfileBool(section, "ShowHarmonicLabelsTracking", ShowHarmonicLabelsTracking);
            Profiler.WriteProfileBool(section, "ShowHarmonicsTracking", ShowHarmonicsTracking);
            Profiler.WriteProfileBool(section, "ShowHarmonicLabelsFundamentalTracking", ShowHarmonicLabelsFundamentalTracking);
            Profiler.WriteProfileBool(section, "ShowHarmonicsFundamentalTracking", ShowHarmonicsFundamentalTracking);
            Profiler.WriteProfileBool(section, "ShowMarkerLabelTracking", ShowMarkerLabelTracking);

            // Written without range checks, so whatever value the field holds is what the next
            // load returns.
            Profiler.WriteProfileInt(section, "TrackingWidth", TrackingWidth);

            Profiler.WriteProfileBool(section, "ShowMarkerLabel", ShowMarkerLabel);
            Profiler.WriteProfileBool(section, "showBaseLabels", ShowHarmonicLabels);
            Profiler.WriteProfileBool(section, "ShowXValueInMarkerLabel", ShowXValueInMarkerLabel);
            Profiler.WriteProfileBool(section, "ShowFactorInMarkerLabel", ShowFactorInMarkerLabel);

            // Harmonic ranges, sideband count, mode and sideband offset are taken from the
            // interactive marker, matching the reads in LoadFromRegistry.
            Profiler.WriteProfileInt(section, "harmonicBelow", InteractiveMarkerDefinition.HarmonicBelow);
            Profiler.WriteProfileInt(section, "harmonicAbove", InteractiveMarkerDefinition.HarmonicAbove);
            Profiler.WriteProfileInt(section, "sidebandCount", InteractiveMarkerDefinition.SidebandCount);
            Profiler.WriteProfileInt(section, "markerHarmonicsMode", (int)InteractiveMarkerDefinition.Mode);
            // Only DefaultValue is stored; the channel id is cleared again on load.
            Profiler.WriteProfileDouble(section, "sidebandOffset", InteractiveMarkerDefinition.SidebandOffset.DefaultValue);

            Profiler.WriteProfileInt(section, "harmonicBelowTracking", TrackingMarkerDefinition.HarmonicBelow);
            Profiler.WriteProfileInt(section, "harmonicAboveTracking", TrackingMarkerDefinition.HarmonicAbove);

            Profiler.WriteProfileInt(section, "harmonicBelowTrackingFundamental", TrackingFundamentalMarkerDefinition.HarmonicBelow);
            Profiler.WriteProfileInt(section, "harmonicAboveTrackingFundamental", TrackingFundamentalMarkerDefinition.HarmonicAbove);

            Profiler.WriteProfileBool(section, "BoldFundamental", BoldFundamental);
            Profiler.WriteProfileBool(section, "BoldHarmonics", BoldHarmonics);
            Profiler.WriteProfileBool(section, "BoldSidebands", BoldSidebands);

            Profiler.WriteProfileBool(section, "HideMarkerFrontLines", HideMarkerFrontLines);
        }

        /// <summary>
        /// Returns true as soon as it finds one active entry in StaticMarkerDefinitions, and false
        /// for an empty list. StaticMarkersEnabled is not consulted.
        /// </summary>
        public bool HasActiveStaticMarkers()
        {
            foreach (MarkerDefinition md in StaticMarkerDefinitions)
            {
                if (md.Active)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a new list on every call, so callers may change it without touching
        /// StaticMarkerDefinitions.
        /// </summary>
        public List<MarkerDefinition> ActiveStaticMarkerDefinitions
        {
            get
            {
                List<MarkerDefinition> markerDefinitions = new List<MarkerDefinition>();
                foreach (MarkerDefinition md in StaticMarkerDefinitions)
                {
                    if (md.Active)
                    {
                        markerDefinitions.Add(md);
                    }
                }
                return markerDefinitions;
            }
        }

        /// <summary>
        /// Lists the active static definitions together with the active single markers, regardless
        /// of StaticMarkersEnabled.
        /// </summary>
        public List<MarkerDefinition> AllCurrentMarkerDefinitions
        {
            get
            {
                // A fresh list from ActiveStaticMarkerDefinitions, so the Insert calls below do
                // not change StaticMarkerDefinitions.
                List<MarkerDefinition> markerDefinitions = ActiveStaticMarkerDefinitions;
                // Each Insert(0) pushes earlier entries back. With statics [S1, S2] and all three
                // singles active, the list goes [T, S1, S2], then [F, T, S1, S2], then [I, F, T,
                // S1, S2].
                if (TrackingMarkerDefinition.Active)
                {
                    markerDefinitions.Insert(0, TrackingMarkerDefinition);
                    // The fundamental marker is only included when the tracking marker is active;
                    // on its own it is left out.
                    if (TrackingFundamentalMarkerDefinition.Active)
                    {
                        markerDefinitions.Insert(0, TrackingFundamentalMarkerDefinition);
                    }
                }
                // Inserted last so the interactive marker ends up first in the list.
                if (InteractiveMarkerDefinition.Active)
                {
                    markerDefinitions.Insert(0, InteractiveMarkerDefinition);
                }
                return markerDefinitions;
            }
        }

        /// <summary>
        /// Lists every definition, active or not: the static ones first, then interactive, tracking
        /// and tracking fundamental in that fixed order.
        /// </summary>
        public List<MarkerDefinition> AllMarkerDefinitions
        {
            get
            {
                // Copies the static list so that the Add calls do not change
                // StaticMarkerDefinitions.
                List<MarkerDefinition> allMarkerDefinitions = new List<MarkerDefinition>(StaticMarkerDefinitions);
                allMarkerDefinitions.Add(InteractiveMarkerDefinition);
                allMarkerDefinitions.Add(TrackingMarkerDefinition);
                allMarkerDefinitions.Add(TrackingFundamentalMarkerDefinition);
                return allMarkerDefinitions;
            }
        }

        /// <summary>
        /// Like AllCurrentMarkerDefinitions, but it honours StaticMarkersEnabled and orders the
        /// items differently: interactive, tracking, tracking fundamental, then the active static
        /// definitions.
        /// </summary>
        public List<MarkerDefinition> AllCurrentEnabledMarkerDefinitions
        {
            get
            {
                List<MarkerDefinition> allEnabledMarkerDefinitions = new List<MarkerDefinition>();
                // Items are appended in order here, so the tracking marker comes before the
                // fundamental marker, the reverse of AllCurrentMarkerDefinitions.
                if (InteractiveMarkerDefinition.Active)
                {
                    allEnabledMarkerDefinitions.Add(InteractiveMarkerDefinition);
                }
                if (TrackingMarkerDefinition.Active)
                {
                    allEnabledMarkerDefinitions.Add(TrackingMarkerDefinition);
                    // As in AllCurrentMarkerDefinitions, the fundamental marker counts only while
                    // the tracking marker is active.
                    if (TrackingFundamentalMarkerDefinition.Active)
                    {
                        allEnabledMarkerDefinitions.Add(TrackingFundamentalMarkerDefinition);
                    }
                }
                // With StaticMarkersEnabled false, static definitions are left out even when their
                // own Active flag is set.
                if (StaticMarkersEnabled)
                {
                    foreach (MarkerDefinition md in StaticMarkerDefinitions)
                    {
                        if (md.Active)
                        {
                            allEnabledMarkerDefinitions.Add(md);
                        }
                    }
                }
                return allEnabledMarkerDefinitions;
            }
        }

        /// <summary>
        /// Looks up a definition by Id across all four sources and returns the first match.
        /// </summary>
        public MarkerDefinition GetMarkerDefinitionWithId(Guid id)
        {
            // The three single markers are checked first, so if a static definition shares an Id
            // with one of them, the single marker is returned.
            if (InteractiveMarkerDefinition.Id == id)
            {
                return InteractiveMarkerDefinition;
            }
            if (TrackingMarkerDefinition.Id == id)
            {
                return TrackingMarkerDefinition;
            }
            if (TrackingFundamentalMarkerDefinition.Id == id)
            {
                return TrackingFundamentalMarkerDefinition;
            }
            // Static definitions are scanned in list order; with duplicate Ids the earliest one
            // wins.
            foreach (MarkerDefinition md in StaticMarkerDefinitions)
            {
                if (md.Id == id)
                {
                    return md;
                }
            }

            // No match in any source gives null, so callers must check the result.
            return null;
        }

        /// <summary>
        /// Builds settings from the "Markers" child element of the given node. A new instance is
        /// created first, so registry values are in place, and the XML values then override most of
        /// them.
        /// </summary>
        public static MarkerSettings LoadFromXml(FFTView.ViewMode mode, XmlNode node)
        {
            // Runs the constructor and therefore the registry load, so a missing XML section still
            // yields registry-based settings.
            MarkerSettings settings = new MarkerSettings(mode);

            // The XmlNode indexer returns the first child element with this name, or null when
            // there is none.
            node = node[section];
            if (node == null)
            {
                return settings;
            }

            // Drops the static definitions, which a registry load leaves empty anyway, so only the
            // ones listed in the XML remain.
            settings.StaticMarkerDefinitions.Clear();

            List<Guid> currentStaticMarkers = new List<Guid>();
            foreach (XmlNode idNode in node.SelectNodes("child::currentMarkerDefinitionId"))
            {
                Guid guid;
                if (Guid.TryParse(idNode.Value, out guid))
                {
                    currentStaticMarkers.Add(guid);
                }
            }

            // Each MarkerDefinition child of StaticMarkers becomes one static definition, kept in
            // document order.
            XmlNode staticMarkersNode = node.SelectSingleNode("child::StaticMarkers");
            if (staticMarkersNode != null)
            {
                foreach (XmlNode n in staticMarkersNode.SelectNodes("child::MarkerDefinition"))
                {
                    settings.StaticMarkerDefinitions.Add(MarkerDefinition.LoadFromXml(n));
                }
            }

            // Only the first MarkerDefinition child is used. When there is none, the definition
            // built by the constructor is kept, but its Name is still cleared.
            XmlNode interactiveMarkerNode = node.SelectSingleNode("child::InteractiveMarker");
            if (interactiveMarkerNode != null)
            {
                XmlNodeList defNodes = interactiveMarkerNode.SelectNodes("child::MarkerDefinition");
                if (defNodes.Count > 0)
                {
                    settings.InteractiveMarkerDefinition = MarkerDefinition.LoadFromXml(defNodes[0]);
                }
                // Single markers are kept without a name, whether loaded or defaulted.
                settings.InteractiveMarkerDefinition.Name = string.Empty;
            }
            XmlNode trackingMarkerNode = node.SelectSingleNode("child::TrackingMarker");
            if (trackingMarkerNode != null)
            {
                XmlNodeList defNodes = trackingMarkerNode.SelectNodes("child::MarkerDefinition");
                if (defNodes.Count > 0)
                {
                    settings.TrackingMarkerDefinition = MarkerDefinition.LoadFromXml(defNodes[0]);
                }
                settings.TrackingMarkerDefinition.Name = string.Empty;
                // The tracking marker always comes back inactive from XML, whatever was saved for
                // it.
                settings.TrackingMarkerDefinition.Active = false;
            }

            XmlNode trackingFundamentalMarkerNode = node.SelectSingleNode("child::TrackingFundamentalMarker");
            if (trackingFundamentalMarkerNode != null)
            {
                XmlNodeList defNodes = trackingFundamentalMarkerNode.SelectNodes("child::MarkerDefinition");
                if (defNodes.Count > 0)
                {
                    settings.TrackingFundamentalMarkerDefinition = MarkerDefinition.LoadFromXml(defNodes[0]);
                }
                settings.TrackingFundamentalMarkerDefinition.Name = string.Empty;
            }

            // Most flags below fall back to fixed literals instead of the registry values already
            // in the instance, so an element missing from the XML resets that option to its
            // literal default.
            settings.ConnectMarkerDots = XmlHelper.LoadElementBool(node, "connectMarkerDots", false);
            settings.HideMarkerDots = XmlHelper.LoadElementBool(node, "hideMarkerDots", false);
            settings.EnableCollapsedMarkers = XmlHelper.LoadElementBool(node, "enableCollapsedMarkers", false);
            settings.EnableFactoredLabelingForHarmonics = XmlHelper.LoadElementBool(node, "enableFactoredLabeling", false);

            settings.ShowSidebandLabels = XmlHelper.LoadElementBool(node, "ShowSidebandLabels", false);

            // Falls back to the Active value just loaded with the interactive definition, or to
            // true from the constructor when none was loaded.
            settings.InteractiveMarkerDefinition.Active = XmlHelper.LoadElementBool(node, "interactiveMarkerEnabled", settings.InteractiveMarkerDefinition.Active);

            settings.StaticMarkersEnabled = XmlHelper.LoadElementBool(node, "staticMarkersEnabled", false);

            // These flags fall back to true when their element is missing, matching the
            // constructor's defaults.
            settings.ShowHarmonicLabelsInteractive = XmlHelper.LoadElementBool(node, "ShowHarmonicLabelsInteractive", true);
            settings.ShowHarmonicsInteractive = XmlHelper.LoadElementBool(node, "ShowHarmonicsInteractive", true);
            settings.ShowSidebandsInteractive = XmlHelper.LoadElementBool(node, "ShowSidebandsInteractive", true);
            settings.ShowMarkerLabelInteractive = XmlHelper.LoadElementBool(node, "ShowMarkerLabelInteractive", true);
            settings.ShowHarmonicLabelsTracking = XmlHelper.LoadElementBool(node, "ShowHarmonicLabelsTracking", true);
            settings.ShowHarmonicsTracking = XmlHelper.LoadElementBool(node, "ShowHarmonicsTracking", true);
            settings.ShowHarmonicLabelsFundamentalTracking = XmlHelper.LoadElementBool(node, "ShowHarmonicLabelsFundamentalTracking", true);
            settings.ShowHarmonicsFundamentalTracking = XmlHelper.LoadElementBool(node, "ShowHarmonicsFundamentalTracking", true);
            settings.ShowMarkerLabelTracking = XmlHelper.LoadElementBool(node, "ShowMarkerLabelTracking", true);

            // Any stored integer is accepted as it is, with TrackingWidthDefault used only when
            // the element is missing.
            settings.TrackingWidth = XmlHelper.LoadElementInt(node, "TrackingWidth", TrackingWidthDefault);

            // Unlike its neighbours, this falls back to the registry value already in the instance
            // instead of a literal.
            settings.ShowHarmonicLabels = XmlHelper.LoadElementBool(node, "showBaseLabels", settings.ShowHarmonicLabels);
            settings.ShowMarkerLabel = XmlHelper.LoadElementBool(node, "ShowMarkerLabel", true);
            settings.ShowXValueInMarkerLabel = XmlHelper.LoadElementBool(node, "ShowXValueInMarkerLabel", true);
            settings.ShowFactorInMarkerLabel = XmlHelper.LoadElementBool(node, "ShowFactorInMarkerLabel", false);

            settings.BoldFundamental = XmlHelper.LoadElementBool(node, "BoldFundamental", false);
            settings.BoldHarmonics = XmlHelper.LoadElementBool(node, "BoldHarmonics", false);
            settings.BoldSidebands = XmlHelper.LoadElementBool(node, "BoldSidebands", false);
            settings.HideMarkerFrontLines = XmlHelper.LoadElementBool(node, "HideMarkerFrontLines", false);

            // The fallbacks here are Solid, Dash and Solid, applied whenever an element is absent.
            settings.DashStyleFundamental = (DashStyle)XmlHelper.LoadElementInt(node, "DashStyleFundamental", (int)DashStyle.Solid);
            settings.DashStyleHarmonics = (DashStyle)XmlHelper.LoadElementInt(node, "DashStyleHarmonics", (int)DashStyle.Dash);
            settings.DashStyleSidebands = (DashStyle)XmlHelper.LoadElementInt(node, "DashStyleSidebands", (int)DashStyle.Solid);

            // SaveToXml always writes this flag as true, so the branch below only runs for XML
            // without it.
            bool versionContainsMarkerDefinitions = XmlHelper.LoadElementBool(node, "versionWithMarkerDefinitions", false);
            if (!versionContainsMarkerDefinitions)
            {
                const double NotFound = -1;
                // A value of -1 stands for a missing element; any stored frequency of 0 or more,
                // including 0, takes the branch below.
                double value = XmlHelper.LoadElementDouble(node, "freq", NotFound);
                // support for old registry format
                if (value >= 0)
                {
                    // Rebuilds the interactive definition from flat elements. For example, a
                    // stored freq of 50 gives Freq.DefaultValue 50, Factor 1, tick units and
                    // harmonics mode Both, with harmonic counts, sideband count and offset
                    // defaulting to 0 when absent.
                    settings.InteractiveMarkerDefinition.OrderUnit = OrderUnit.TickUnit;
                    settings.InteractiveMarkerDefinition.Mode = MarkerHarmonicsMode.Both;
                    settings.InteractiveMarkerDefinition.Factor = 1;
                    // The frequency is given an empty channel id, while the sideband offset below
                    // gets a null one.
                    settings.InteractiveMarkerDefinition.Freq.ChannelId = "";
                    settings.InteractiveMarkerDefinition.Freq.DefaultValue = value;
                    settings.InteractiveMarkerDefinition.HarmonicAbove = XmlHelper.LoadElementInt(node, "harmonicAbove", 0);
                    settings.InteractiveMarkerDefinition.HarmonicBelow = XmlHelper.LoadElementInt(node, "harmonicBelow", 0);
                    settings.InteractiveMarkerDefinition.SidebandCount = XmlHelper.LoadElementInt(node, "sidebandCount", 0);
                    settings.InteractiveMarkerDefinition.SidebandOffset.DefaultValue = XmlHelper.LoadElementDouble(node, "sidebandOffset", 0D);
                    settings.InteractiveMarkerDefinition.SidebandOffset.ChannelId = null;
                }
            }

            // Returned whether or not the old-format branch ran.
            return settings;
        }

        /// <summary>
        /// Writes one "Markers" element that LoadFromXml can read back. The caller owns the writer
        /// and must have an element open for this one to nest in.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement(section);

            // The StaticMarkers wrapper is written even when the list is empty, so an empty list
            // comes back as empty.
            xmlOut.WriteStartElement("StaticMarkers");
            for (int i = 0; i < StaticMarkerDefinitions.Count; i++)
            {
                StaticMarkerDefinitions[i].SaveToXml(xmlOut);
            }
            xmlOut.WriteEndElement();

            // Each single marker is wrapped in its own named element, which LoadFromXml looks up
            // by name before reading the first MarkerDefinition inside.
            xmlOut.WriteStartElement("InteractiveMarker");
            InteractiveMarkerDefinition.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
            xmlOut.WriteStartElement("TrackingMarker");
            TrackingMarkerDefinition.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
            xmlOut.WriteStartElement("TrackingFundamentalMarker");
            TrackingFundamentalMarkerDefinition.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();

            // Saved as an element here, while the registry never stores it.
            XmlHelper.AddElement(xmlOut, "staticMarkersEnabled", StaticMarkersEnabled);

            // Marks the XML as the current format so LoadFromXml skips the branch for flat
            // frequency elements.
            XmlHelper.AddElement(xmlOut, "versionWithMarkerDefinitions", true);

            XmlHelper.AddElement(xmlOut, "connectMarkerDots", ConnectMarkerDots);
            XmlHelper.AddElement(xmlOut, "hideMarkerDots", HideMarkerDots);
            XmlHelper.AddElement(xmlOut, "enableCollapsedMarkers", EnableCollapsedMarkers);
            XmlHelper.AddElement(xmlOut, "enableFactoredLabeling", EnableFactoredLabelingForHarmonics);

            XmlHelper.AddElement(xmlOut, "ShowSidebandLabels", ShowSidebandLabels);

            XmlHelper.AddElement(xmlOut, "ShowHarmonicLabelsInteractive", ShowHarmonicLabelsInteractive);
            XmlHelper.AddElement(xmlOut, "ShowHarmonicsInteractive", ShowHarmonicsInteractive);
            XmlHelper.AddElement(xmlOut, "ShowSidebandsInteractive", ShowSidebandsInteractive);
            XmlHelper.AddElement(xmlOut, "ShowMarkerLabelInteractive", ShowMarkerLabelInteractive);
            XmlHelper.AddElement(xmlOut, "ShowHarmonicLabelsTracking", ShowHarmonicLabelsTracking);
            XmlHelper.AddElement(xmlOut, "ShowHarmonicsTracking", ShowHarmonicsTracking);
            XmlHelper.AddElement(xmlOut, "ShowHarmonicLabelsFundamentalTracking", ShowHarmonicLabelsFundamentalTracking);
            XmlHelper.AddElement(xmlOut, "ShowHarmonicsFundamentalTracking", ShowHarmonicsFundamentalTracking);
            XmlHelper.AddElement(xmlOut, "ShowMarkerLabelTracking", ShowMarkerLabelTracking);

            XmlHelper.AddElement(xmlOut, "TrackingWidth", TrackingWidth);

            XmlHelper.AddElement(xmlOut, "ShowMarkerLabel", ShowMarkerLabel);
            XmlHelper.AddElement(xmlOut, "showBaseLabels", ShowHarmonicLabels);
            XmlHelper.AddElement(xmlOut, "ShowXValueInMarkerLabel", ShowXValueInMarkerLabel);
            XmlHelper.AddElement(xmlOut, "ShowFactorInMarkerLabel", ShowFactorInMarkerLabel);

            XmlHelper.AddElement(xmlOut, "BoldFundamental", BoldFundamental);
            XmlHelper.AddElement(xmlOut, "BoldHarmonics", BoldHarmonics);
            XmlHelper.AddElement(xmlOut, "BoldSidebands", BoldSidebands);

			// Dash styles are written as integers, matching the integer reads in LoadFromXml.
			XmlHelper.AddElement(xmlOut, "DashStyleFundamental", (int)DashStyleFundamental);
			XmlHelper.AddElement(xmlOut, "DashStyleHarmonics", (int)DashStyleHarmonics);
			XmlHelper.AddElement(xmlOut, "DashStyleSidebands", (int)DashStyleSidebands);

			XmlHelper.AddElement(xmlOut, "HideMarkerFrontLines", HideMarkerFrontLines);

			// Closes the "Markers" element opened at the start of this method.
			xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Creates a new instance for the same Mode, which runs the registry load, and then copies
        /// this instance's values over it. Anything not assigned below keeps the value the
        /// constructor's registry load gave the new instance.
        /// </summary>
        public MarkerSettings Clone()
        {
            MarkerSettings cloned = new MarkerSettings(Mode);
            cloned.ShowHarmonicLabels = ShowHarmonicLabels;
            cloned.ShowMarkerLabel = ShowMarkerLabel;
            cloned.ShowXValueInMarkerLabel = ShowXValueInMarkerLabel;
            cloned.ShowFactorInMarkerLabel = ShowFactorInMarkerLabel;

            cloned.StaticMarkersEnabled = StaticMarkersEnabled;
            // The new instance's static list is emptied before copying, so it ends up with exactly
            // this instance's entries in the same order.
            cloned.StaticMarkerDefinitions.Clear();
            foreach (MarkerDefinition md in StaticMarkerDefinitions)
            {
                cloned.StaticMarkerDefinitions.Add(md.Clone());
            }

            // The three single markers are each passed through their own Clone method rather than
            // assigned by reference.
            cloned.InteractiveMarkerDefinition = InteractiveMarkerDefinition.Clone();
            cloned.TrackingMarkerDefinition = TrackingMarkerDefinition.Clone();
            cloned.TrackingFundamentalMarkerDefinition = TrackingFundamentalMarkerDefinition.Clone();

            // Copied here because the registry load in the constructor has just reset it to 1.
            cloned.MarkerFactorManualMovement = MarkerFactorManualMovement;

            cloned.ConnectMarkerDots = ConnectMarkerDots;
            cloned.HideMarkerDots = HideMarkerDots;
            cloned.EnableCollapsedMarkers = EnableCollapsedMarkers;
            cloned.EnableFactoredLabelingForHarmonics = EnableFactoredLabelingForHarmonics;
            cloned.ShowSidebandLabels = ShowSidebandLabels;

            cloned.ShowHarmonicLabelsInteractive = ShowHarmonicLabelsInteractive;
            cloned.ShowHarmonicsInteractive = ShowHarmonicsInteractive;
            cloned.ShowSidebandsInteractive = ShowSidebandsInteractive;
            cloned.ShowMarkerLabelInteractive = ShowMarkerLabelInteractive;

            cloned.ShowHarmonicLabelsTracking = ShowHarmonicLabelsTracking;
            cloned.ShowHarmonicsTracking = ShowHarmonicsTracking;
            cloned.ShowHarmonicLabelsFundamentalTracking = ShowHarmonicLabelsFundamentalTracking;
            cloned.ShowHarmonicsFundamentalTracking = ShowHarmonicsFundamentalTracking;
            cloned.ShowMarkerLabelTracking = ShowMarkerLabelTracking;
            cloned.TrackingWidth = TrackingWidth;

            cloned.BoldFundamental = BoldFundamental;
            cloned.BoldHarmonics = BoldHarmonics;
            cloned.BoldSidebands = BoldSidebands;
            cloned.DashStyleFundamental = DashStyleFundamental;
            cloned.DashStyleHarmonics = DashStyleHarmonics;
            cloned.DashStyleSidebands = DashStyleSidebands;
            cloned.HideMarkerFrontLines = HideMarkerFrontLines;

            // The returned instance keeps this one's Mode.
            return cloned;
        }

    }

}
