/*
 * Holds the FFT view's layout: axis alignment and flipping, layout mode, plane count, plane
 * sorting flags, the saved perspective list and the current perspective. The values are read from
 * the registry profile in the constructor, and LoadFromXml then overwrites them from a project
 * node. They are written back either through the registry save methods or as a single "Layout" XML
 * element. Older storage is still handled: a missing "layoutMode" falls back to the legacy
 * "showPlanes" flag, and a missing "Perspectives" element falls back to plane factors stored
 * directly under the layout node. Both save paths keep writing "showPlanes" so that older readers
 * still find it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using qualelia.View.Utility;
using System.Windows.Forms;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Layout settings of FFT View
    /// </summary>
    public class LayoutSettings : MainRegistrySettings
    {
        #region constants

        /// <summary>
        /// Used both as the registry section name and as the XML element name that wraps all layout
        /// values.
        /// </summary>
        public const string Section = "Layout";

        public const int MaxPlaneCount = 500;
        public const int MinPlaneCount = 2;
        public bool showCloseButtons = true;
        private const bool ShowCloseButtonsDefault = true;

        #endregion

        #region members

        /// <summary>
        /// Reference orientation from which the time axis, and usually the value axis, are derived
        /// as the perpendicular orientation.
        /// </summary>
        public Orientation baseAlign;
        public bool bApplyBaseAlignmentToValueAxis;

        /// <summary>
        /// With baseAlign Horizontal, this returns Vertical, except in Contour mode with
        /// bApplyBaseAlignmentToValueAxis set, where it returns Horizontal (the same as the base
        /// axis). Outside Contour mode the flag has no effect.
        /// </summary>
        public Orientation ValueAlign
        {
            get
            {
                if (LayoutMode == LayoutMode.Contour && bApplyBaseAlignmentToValueAxis)
                    return baseAlign;

                if (baseAlign == Orientation.Horizontal)
                    return Orientation.Vertical;
                else
                    return Orientation.Horizontal;
            }
        }

        /// <summary>
        /// Always the orientation perpendicular to baseAlign, whatever the layout mode is.
        /// </summary>
        public Orientation TimeAlign
        {
            get
            {
                if (baseAlign == Orientation.Horizontal)
                    return Orientation.Vertical;
                else
                    return Orientation.Horizontal;
            }
        }
        public bool baseFlipped;
        public bool valueFlipped;
        public bool timeFlipped;
        public LayoutMode LayoutMode;

        public int planeCount;
        public bool mainWindowInvisible;

        public bool SortingBasedOnSignal;
        public bool OldestPlaneInFront;
        public bool HighestPlaneInFront = true;
        /// <summary>
        /// Not read from or written to the registry; only Clone and the XML load and save carry it.
        /// </summary>
        public string SortingSignalId;

        private const bool SortingBasedOnSignalDefault = false;
        private const bool OldestPlaneInFrontDefault = false;
        private const bool HighestPlaneInFrontDefault = true;

        #endregion

        #region members (extended)

        /// <summary>
        /// Working copy produced by UpdateCurrentPerspective; it is never one of the
        /// PerspectiveList entries itself.
        /// </summary>
        protected PerspectiveSettings currentPerspective;
        protected System.Collections.Generic.List<PerspectiveSettings> perspectiveList;

        #region constructors

        /// <summary>
        /// The order matters: a default perspective is installed first, and LoadFromRegistry then
        /// replaces it and every general value with the stored profile values.
        /// </summary>
        public LayoutSettings(FFTView.ViewMode mode)
            : base(mode)
        {
            PerspectiveList = new System.Collections.Generic.List<PerspectiveSettings>();
            UpdateCurrentPerspective(LayoutManager.GetDefaultPerspective(mode));

            //General regkeys
            LoadFromRegistry();
            SortingSignalId = string.Empty; //Empty means that the graphs are sorted based on peAlignment
        }
        #endregion

        #region properties

        public List<PerspectiveSettings> PerspectiveList
        {
            get { return perspectiveList; }
            set { perspectiveList = value; }
        }

        public PerspectiveSettings CurrentPerspective
        {
            get { return currentPerspective; }
        }

        /// <summary>
        /// Stores a copy rather than the passed object, with the name cleared and the type set to
        /// Custom. Later edits to the current perspective therefore never change the source or a
        /// list entry.
        /// </summary>
        public void UpdateCurrentPerspective(PerspectiveSettings sourcePerspective)
        {
            currentPerspective = sourcePerspective.CreateCurrentPerspective();
        }

        #endregion
        #endregion

        #region functions

        /// <summary>
        /// The new instance first loads the registry defaults in its constructor, and then each
        /// field is overwritten from this one. List entries are cloned one by one so that the two
        /// lists share no objects.
        /// </summary>
        public LayoutSettings Clone()
        {
            LayoutSettings clone = new LayoutSettings(Mode);
            //General (incl. visuals)
            clone.baseAlign = this.baseAlign;
            clone.bApplyBaseAlignmentToValueAxis = this.bApplyBaseAlignmentToValueAxis;
            clone.baseFlipped = this.baseFlipped;
            clone.valueFlipped = this.valueFlipped;
            clone.timeFlipped = this.timeFlipped;
            clone.planeCount = this.planeCount;
            clone.LayoutMode = LayoutMode;
            clone.mainWindowInvisible = this.mainWindowInvisible;
            clone.showCloseButtons = this.showCloseButtons;
            //Perspectives
            clone.PerspectiveList = new List<PerspectiveSettings>();
            foreach (PerspectiveSettings oldPerspective in this.PerspectiveList)
            {
                var newPerspective = oldPerspective.Clone();
                clone.PerspectiveList.Add(newPerspective);
            }
            // Passes through CreateCurrentPerspective, so the clone's current perspective keeps
            // the factors but is reset to Custom with no name.
            clone.UpdateCurrentPerspective(this.currentPerspective);
            clone.SortingBasedOnSignal = this.SortingBasedOnSignal;
            clone.OldestPlaneInFront = this.OldestPlaneInFront;
            clone.HighestPlaneInFront = this.HighestPlaneInFront;
            clone.SortingSignalId = SortingSignalId;
            return clone;
        }

        /// <summary>
        /// Missing keys fall back to the literal defaults shown; timeFlipped is the only flag that
        /// defaults to true.
        /// </summary>
        public void LoadFromRegistry()
        {
            baseAlign = (Orientation)Profiler.ReadProfileInt(Section, "baseAlign", (int)Orientation.Horizontal);
            bApplyBaseAlignmentToValueAxis = Profiler.ReadProfileBool(Section, "applyBaseAlignmentToValueAxis", false);
            valueFlipped = Profiler.ReadProfileBool(Section, "valueFlipped", false);
            baseFlipped = Profiler.ReadProfileBool(Section, "baseFlipped", false);
            timeFlipped = Profiler.ReadProfileBool(Section, "timeFlipped", true);
            // The legacy fallback is evaluated as an argument before the read, so the old profile
            // is consulted even when "layoutMode" exists.
            LayoutMode = (LayoutMode)Profiler.ReadProfileInt(Section, "layoutMode", ReadOldShowPlanesFromRegistry());
            // Only a lower bound is applied: a stored 0 or 1 becomes 2, while larger values pass
            // through unchanged.
            planeCount = Math.Max(MinPlaneCount, Profiler.ReadProfileInt(Section, "planeCount", 10));
            mainWindowInvisible = Profiler.ReadProfileBool(Section, "mainWindowInvisible", false);
            showCloseButtons = Profiler.ReadProfileBool(Section, "showCloseButtons", ShowCloseButtonsDefault);

            SortingBasedOnSignal = Profiler.ReadProfileBool(Section, "SortingBasedOnSignal", SortingBasedOnSignalDefault);
            OldestPlaneInFront = Profiler.ReadProfileBool(Section, "OldestPlaneInFront", OldestPlaneInFrontDefault);
            HighestPlaneInFront = Profiler.ReadProfileBool(Section, "HighestPlaneInFront", HighestPlaneInFrontDefault);

            // The new perspective reads its plane factors from the same "Layout" section in its
            // own constructor.
            UpdateCurrentPerspective(new PerspectiveSettings(Mode));
        }

        /// <summary>
        /// Maps the old boolean to a mode: true gives Waterfall and false gives Standard. Any
        /// exception while opening or reading the main FFT profile also yields Standard.
        /// </summary>
        private static int ReadOldShowPlanesFromRegistry()
        {
            //if new registry entries are not available then try old reg keys
            try
            {
                var profileOldMode = ViewPlugin.GetMainProfile(FFTView.ViewMode.FFT);
                return profileOldMode.ReadProfileBool(Section, "showPlanes", false) ? (int)LayoutMode.Waterfall : (int)LayoutMode.Standard;
            }
            catch (Exception) { }
            return (int)LayoutMode.Standard;
        }

        /// <summary>
        /// Writes all three groups; the perspective list itself is not stored in the registry, only
        /// the current perspective.
        /// </summary>
        public void SaveToRegistry()
        {
            SaveToRegistryVisuals();
            SaveToRegistryGeneral();
            SaveToRegistryAxisTime();
        }

        public void SaveToRegistryVisuals()
        {
            Profiler.WriteProfileInt(Section, "baseAlign", (int)baseAlign);
            Profiler.WriteProfileBool(Section, "applyBaseAlignmentToValueAxis", bApplyBaseAlignmentToValueAxis);
            Profiler.WriteProfileBool(Section, "baseFlipped", baseFlipped);
            Profiler.WriteProfileBool(Section, "valueFlipped", valueFlipped);
            Profiler.WriteProfileBool(Section, "timeFlipped", timeFlipped);
        }

        public void SaveToRegistryGeneral()
        {
            Profiler.WriteProfileBool(Section, "showPlanes", LayoutMode == LayoutMode.Waterfall);//backwards compatibility
            Profiler.WriteProfileInt(Section, "layoutMode", (int)LayoutMode);
            Profiler.WriteProfileBool(Section, "mainWindowInvisible", mainWindowInvisible);
            Profiler.WriteProfileBool(Section, "showCloseButtons", showCloseButtons);
            // Writes the current perspective's factors and name under the same section as the
            // layout keys.
            CurrentPerspective.SaveToRegistry();
        }

        public void SaveToRegistryAxisTime()
        {
            Profiler.WriteProfileInt(Section, "planeCount", planeCount);
            Profiler.WriteProfileBool(Section, "SortingBasedOnSignal", SortingBasedOnSignal);
            Profiler.WriteProfileBool(Section, "OldestPlaneInFront", OldestPlaneInFront);
            Profiler.WriteProfileBool(Section, "HighestPlaneInFront", HighestPlaneInFront);          
        }

        /// <summary>
        /// Starts from a registry-initialised instance, so if there is no "Layout" child the result
        /// is just the registry state. Some fields default to the registry value (baseAlign, the
        /// flips, planeCount), while others default to fixed constants.
        /// </summary>
        public static LayoutSettings LoadFromXml(FFTView.ViewMode mode, XmlNode node)
        {
            LayoutSettings s = new LayoutSettings(mode);
            // The XmlNode indexer returns the first direct child element with this name, or null
            // if there is none.
            node = node[Section];
            if (node != null)
            {
                s.baseAlign = (Orientation)XmlHelper.LoadElementInt(node, "baseAlign", (int)s.baseAlign);
                s.bApplyBaseAlignmentToValueAxis = XmlHelper.LoadElementBool(node, "applyBaseAlignmentToValueAxis", false);
                s.valueFlipped = XmlHelper.LoadElementBool(node, "valueFlipped", s.valueFlipped);
                s.baseFlipped = XmlHelper.LoadElementBool(node, "baseFlipped", s.baseFlipped);
                s.timeFlipped = XmlHelper.LoadElementBool(node, "timeFlipped", s.timeFlipped);
                // The legacy "showPlanes" element in the same node decides the fallback when
                // "layoutMode" is absent.
                s.LayoutMode = (LayoutMode)XmlHelper.LoadElementInt(node, "layoutMode", ReadOldShowPlanesFromXml(node));
                s.planeCount = XmlHelper.LoadElementInt(node, "planeCount", s.planeCount);
                // The same lower clamp as the registry load, so a project file value of 1 is
                // loaded as 2.
                s.planeCount = Math.Max(MinPlaneCount, s.planeCount);
                s.mainWindowInvisible = XmlHelper.LoadElementBool(node, "mainWindowInvisible", false);
                s.showCloseButtons = XmlHelper.LoadElementBool(node, "showCloseButtons", ShowCloseButtonsDefault);

                s.OldestPlaneInFront = XmlHelper.LoadElementBool(node, "OldestPlaneInFront", OldestPlaneInFrontDefault);
                s.SortingBasedOnSignal = XmlHelper.LoadElementBool(node, "SortingBasedOnSignal", SortingBasedOnSignalDefault);
                s.HighestPlaneInFront = XmlHelper.LoadElementBool(node, "HighestPlaneInFront", HighestPlaneInFrontDefault);
                s.SortingSignalId = XmlHelper.LoadElementString(node, "SortingSignalId", string.Empty);

                // Perspectives
                LoadPerspectives(s, mode, node);
            }
            return s;
        }

        private static int ReadOldShowPlanesFromXml(XmlNode node)
        {
            //if new registry entries are not available then try old reg keys
            try
            {
                return XmlHelper.LoadElementBool(node, "showPlanes", false) ? (int)LayoutMode.Waterfall : (int)LayoutMode.Standard;
            }
            catch (Exception) { }
            return (int)LayoutMode.Standard;
        }

        /// <summary>
        /// Writes "showPlanes" next to "layoutMode" so that older readers still get a Waterfall
        /// flag. The perspectives are written inside this element, in the middle of the other
        /// values.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement(Section);
            XmlHelper.AddElement(xmlOut, "baseAlign", (int)baseAlign);
            XmlHelper.AddElement(xmlOut, "applyBaseAlignmentToValueAxis", bApplyBaseAlignmentToValueAxis);
            XmlHelper.AddElement(xmlOut, "valueFlipped", valueFlipped);
            XmlHelper.AddElement(xmlOut, "baseFlipped", baseFlipped);
            XmlHelper.AddElement(xmlOut, "timeFlipped", timeFlipped);
            XmlHelper.AddElement(xmlOut, "layoutMode", (int)LayoutMode);
            XmlHelper.AddElement(xmlOut, "showPlanes", LayoutMode == LayoutMode.Waterfall);//backwards compatibility
            XmlHelper.AddElement(xmlOut, "planeCount", planeCount);

            SavePerspectives(xmlOut);

            XmlHelper.AddElement(xmlOut, "mainWindowInvisible", mainWindowInvisible);
            XmlHelper.AddElement(xmlOut, "showCloseButtons", showCloseButtons);

            XmlHelper.AddElement(xmlOut, "OldestPlaneInFront", OldestPlaneInFront);
            XmlHelper.AddElement(xmlOut, "SortingBasedOnSignal", SortingBasedOnSignal);
            XmlHelper.AddElement(xmlOut, "HighestPlaneInFront", HighestPlaneInFront);
            XmlHelper.AddElement(xmlOut, "SortingSignalId", SortingSignalId);

            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Project files are told apart by the presence of a "Perspectives" child under the layout
        /// node.
        /// </summary>
        private static void LoadPerspectives(LayoutSettings s, FFTView.ViewMode mode, XmlNode node)
        {
            var perspectivesNode = node["Perspectives"];
            if (perspectivesNode != null)//Project file saved by qualeliaAnylzer V6.27 or later
            {
                s.PerspectiveList = PerspectiveSettings.LoadListFromXml(mode, perspectivesNode);
                // Reads the "Perspective" element that sits directly under the layout node, not
                // the ones inside "Perspectives". If that element is missing, a
                // registry-initialised perspective is used.
                s.UpdateCurrentPerspective(PerspectiveSettings.LoadFromXml(mode, node["Perspective"]));
            }
            else //Old project file
            {
                // CurrentPerspective returns the stored reference, so these assignments change the
                // current perspective in place.
                s.CurrentPerspective.fctBackPlaneCenterH = XmlHelper.LoadElementDouble(node, "fctPlaneH", PerspectiveSettings.fctBackPlaneCenterHDefault);
                s.CurrentPerspective.fctBackPlaneCenterV = XmlHelper.LoadElementDouble(node, "fctPlaneV", PerspectiveSettings.fctBackPlaneCenterVDefault);
                s.CurrentPerspective.perspectiveType = PerspectiveType.Default;
            }
        }

        /// <summary>
        /// Writes the list wrapped in "Perspectives", then the current perspective as a sibling
        /// "Perspective" element; this is the layout that LoadPerspectives expects.
        /// </summary>
        private void SavePerspectives(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("Perspectives");
            foreach (PerspectiveSettings settings in this.PerspectiveList)
            {
                settings.SaveToXml(xmlOut);
            }
            xmlOut.WriteEndElement();

            this.CurrentPerspective.SaveToXml(xmlOut);
        }
        #endregion
    }
}
