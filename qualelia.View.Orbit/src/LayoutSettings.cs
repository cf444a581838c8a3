/*
 * Stores the orbit view's layout options. These include base axis orientation, plane count and
 * visibility, back plane centre, legend position and perspective lock; Circle mode adds an offset
 * angle and a paint direction. The constructor reads the registry section chosen through plrHost,
 * so every new instance, including clones and the one LoadFromXml builds, starts from registry
 * values. SaveToRegistry and SaveToXml write the values back, with the Circle-only fields handled
 * only in that mode.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;
using qualelia.View.Utility;

namespace qualelia.View.Orbit
{
    internal class LayoutSettings : RegistrySettings
    {
        /// <summary>
        /// 3D-Settings.
        /// </summary>
        /// <param name="plrHost">
        ///  false: using factory default values,
        ///  true: using settings of cytaRio-server (PlrHost)
        /// </param>
        public LayoutSettings(OrbitView.ViewMode mode, bool plrHost)
            : base(mode)
        {
            // These two factors are never read from the registry, so only LoadFromXml changes them
            // from these values.
            fctBackPlaneCenterH = 0.75f;
            fctBackPlaneCenterV = 0.25f;

            // The manager resolves the section from SECTION and plrHost; all registry reads and
            // writes use it.
            section = Manager.GetRegistrySection(SECTION, plrHost);
            this.plrHost = plrHost;
            LoadFromRegistry();
        }

        /// <summary>
        /// Always the orientation opposite to baseAlign; the setter stores the opposite of value in
        /// baseAlign, so there is no separate field.
        /// </summary>
        public Orientation ValueAlign
        {
            get { return baseAlign == Orientation.Horizontal ? Orientation.Vertical : Orientation.Horizontal; }
            set { baseAlign = (value == Orientation.Vertical) ? Orientation.Horizontal : Orientation.Vertical; }
        }

        #region private variables

        const string SECTION = "Layout";
        string section;
        readonly bool plrHost;
        #endregion

        #region public members

        /// <summary>
        /// Loading enforces only the lower bound: planeCount is raised to at least 2 and not
        /// capped.
        /// </summary>
        public const int MaxPlaneCount = 500;
        public const int MinPlaneCount = 2;

        public Orientation baseAlign;
        public bool showPlanes;
        public int planeCount;
        public double fctBackPlaneCenterH; // relative to BaseAxis
        public double fctBackPlaneCenterV; // relative to BaseAxis
        /// <summary>
        /// Read from the XML elements valueFlipped and baseFlipped; neither save method writes
        /// them.
        /// </summary>
        public bool compatFlipValues;
        public bool compatFlipBases;
        public bool LockPerspective;
        public ContentAlignment LegendPosition;
        public double offsetAngle;
        public PaintDirection paintDirection;

        #endregion

        #region functions

        /// <summary>
        /// The constructor re-reads the registry, then the initializer overwrites the copied
        /// fields, section included.
        /// </summary>
        public LayoutSettings Clone()
        {
            return new LayoutSettings(Mode, plrHost)
                   {
                       section = section,
                       baseAlign = baseAlign,
                       planeCount = planeCount,
                       showPlanes = showPlanes,
                       fctBackPlaneCenterH = fctBackPlaneCenterH,
                       fctBackPlaneCenterV = fctBackPlaneCenterV,
                       LegendPosition = LegendPosition,
                       compatFlipBases = compatFlipBases,
                       compatFlipValues = compatFlipValues,
                       LockPerspective = LockPerspective,
                       offsetAngle = offsetAngle,
                       paintDirection = paintDirection
                   };
        }

        /// <summary>
        /// Missing values fall back to the given defaults and planeCount is raised to at least 2;
        /// outside Circle mode offsetAngle and paintDirection keep their current values.
        /// </summary>
        public void LoadFromRegistry()
        {
            baseAlign = (Orientation)Profiler.ReadProfileInt(section, "baseAlign", (int)Orientation.Horizontal);
            showPlanes = Profiler.ReadProfileBool(section, "showPlanes", false);
            planeCount = Math.Max(2, Profiler.ReadProfileInt(section, "planeCount", 10));
            LegendPosition = (ContentAlignment)Profiler.ReadProfileInt(section, "LegendPosition",
                                                                       (int)ContentAlignment.TopRight);
            LockPerspective = Profiler.ReadProfileBool(section, "LockPerspective");
            if (Mode == OrbitView.ViewMode.Circle)
            {
                offsetAngle = Profiler.ReadProfileDouble(section, "offsetAngle", 0);
                paintDirection = (PaintDirection)Profiler.ReadProfileInt(section, "paintDirection", (int)PaintDirection.Clockwise);
            }
        }

        /// <summary>
        /// Writes the same keys LoadFromRegistry reads; the back plane factors are not written.
        /// </summary>
        public void SaveToRegistry()
        {
            Profiler.WriteProfileInt(section, "baseAlign", (int)baseAlign);
            Profiler.WriteProfileBool(section, "showPlanes", showPlanes);
            Profiler.WriteProfileInt(section, "planeCount", planeCount);
            Profiler.WriteProfileInt(section, "LegendPosition", (int)LegendPosition);
            Profiler.WriteProfileBool(section, "LockPerspective", LockPerspective);
            if (Mode == OrbitView.ViewMode.Circle)
            {
                Profiler.WriteProfileDouble(section, "offsetAngle", offsetAngle);
                Profiler.WriteProfileInt(section, "paintDirection", (int)paintDirection);
            }
        }
        #endregion

        #region static methods

        /// <summary>
        /// The new instance already holds registry values, which act as fallbacks for missing
        /// elements; LockPerspective and OffsetAngle are assigned without the registry value as
        /// fallback.
        /// </summary>
        public static LayoutSettings LoadFromXml(XmlNode node, OrbitView.ViewMode mode, bool bPlr)
        {
            LayoutSettings settings = new LayoutSettings(mode, bPlr);

            // Without a Layout child the registry-based settings are returned unchanged.
            node = node[SECTION];
            if (node != null)
            {
                settings.baseAlign = (Orientation)XmlHelper.LoadElementInt(node, "baseAlign", (int)settings.baseAlign);
                settings.compatFlipValues = XmlHelper.LoadElementBool(node, "valueFlipped", settings.compatFlipValues);
                settings.compatFlipBases = XmlHelper.LoadElementBool(node, "baseFlipped", settings.compatFlipBases);
                settings.showPlanes = XmlHelper.LoadElementBool(node, "showPlanes", settings.showPlanes);
                settings.planeCount = Math.Max(2, XmlHelper.LoadElementInt(node, "planeCount", settings.planeCount));
                settings.fctBackPlaneCenterH = XmlHelper.LoadElementDouble(node, "fctPlaneH",
                                                                           settings.fctBackPlaneCenterH);
                settings.fctBackPlaneCenterV = XmlHelper.LoadElementDouble(node, "fctPlaneV",
                                                                           settings.fctBackPlaneCenterV);
                settings.LegendPosition = (ContentAlignment)XmlHelper.LoadElementInt(node, "LegendPosition",
                                                                                     (int)settings.LegendPosition);
                settings.LockPerspective = XmlHelper.LoadElementBool(node, "LockPerspective");
                if (mode == OrbitView.ViewMode.Circle)
                {
                    // The XML key is OffsetAngle, while the registry key is offsetAngle.
                    settings.offsetAngle = XmlHelper.LoadElementDouble(node, "OffsetAngle", 0);
                    settings.paintDirection = (PaintDirection)XmlHelper.LoadElementInt(node, "paintDirection", (int)PaintDirection.Clockwise);
                }
            }

            return settings;
        }

        /// <summary>
        /// Writes a Layout element that LoadFromXml reads back; the Circle-only fields are written
        /// only in Circle mode.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement(SECTION);

            XmlHelper.AddElement(xmlOut, "baseAlign", (int)baseAlign);
            XmlHelper.AddElement(xmlOut, "showPlanes", showPlanes);
            XmlHelper.AddElement(xmlOut, "planeCount", planeCount);
            XmlHelper.AddElement(xmlOut, "fctPlaneH", fctBackPlaneCenterH);
            XmlHelper.AddElement(xmlOut, "fctPlaneV", fctBackPlaneCenterV);
            XmlHelper.AddElement(xmlOut, "LegendPosition", (int)LegendPosition);
            XmlHelper.AddElement(xmlOut, "LockPerspective", LockPerspective);
            if (Mode == OrbitView.ViewMode.Circle)
            {
                XmlHelper.AddElement(xmlOut, "OffsetAngle", offsetAngle);
                XmlHelper.AddElement(xmlOut, "paintDirection", (int)paintDirection);
            }
            xmlOut.WriteEndElement();
        }

        #endregion

    }
}
