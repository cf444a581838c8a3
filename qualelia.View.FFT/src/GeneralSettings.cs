/*
 * Holds the general display and behaviour options of an FFT view and moves them between the
 * registry section "General", an XML element of the same name, and copies of itself. Construction
 * always reads the registry first, so XML loading and cloning start from registry values and then
 * overwrite them. Registry saving is split into general, visual and time-axis groups that can be
 * written separately, while XML writes all values in one element. Two static helpers read older
 * XML layouts and turn them into the current flags.
 */
using System;
using System.Xml;

using qualelia.View.Utility;
using qualelia.FFT.Managed;


namespace qualelia.View.FFT
{
    /// <summary>
    /// General configuration settings 
    /// </summary>
    public class GeneralSettings : MainRegistrySettings
    {
        /// <summary>
        /// Serves as both the registry section name and the XML element name, so both stores use
        /// the same value keys.
        /// </summary>
        const string section = "General";

        public bool showGrid;
        public bool showLegend;
        public bool showToolbar;

        public bool showSignalVisibilityIcons;

        private TimeSpan maxIdleTime;

        public TimeSpan MaxIdleTime
        {
            get { return maxIdleTime; }
            set { maxIdleTime = value; }
        }

        /// <summary>
        /// Stored under the key "modeZ" in both the registry and XML.
        /// </summary>
        public int synchronizePlanes; // Synchronisieren der Z-Achsen
        public string pauseChannel;
        public bool pauseEnable;
        public bool offlineZooming;
        public bool adaptPlaneCount;
        
        /// <summary>
        /// Static initialisers run in textual order, so this value is computed before
        /// MaxSamplesAllPlanesDefault, which is derived from it; swapping the two lines would pass
        /// zero into the samples calculation.
        /// </summary>
        public static int MaxDataMemoryMegabytesDefault = LayoutManager.GetMaxMB_FFT(524288);
        public static int MaxSamplesAllPlanesDefault = LayoutManager.GetMaxSamplesAllPlanes_FFT(MaxDataMemoryMegabytesDefault);
        public int maxDataMemoryMegabytes;

        public bool bandSpectrum;

        //---------------

        //---- get default from registry if available
        public GeneralSettings(FFTView.ViewMode viewMode) : base(viewMode) 
        {
            LoadFromRegistry();
            // Set after the registry load and never read from the registry, so a new instance
            // starts at the static default; only XML and Clone carry a different value.
            maxDataMemoryMegabytes = MaxDataMemoryMegabytesDefault;
        }

        //--- load registry-values
        public void LoadFromRegistry()
        {
            showLegend = Profiler.ReadProfileBool(section, "showLegend", true);            
            showToolbar = Profiler.ReadProfileBool(section, "showToolbar", true);
            showGrid = Profiler.ReadProfileBool(section, "showGrid", true);
            showSignalVisibilityIcons = Profiler.ReadProfileBool(section, "showSignalVisibilityIcons", false);
            synchronizePlanes = Profiler.ReadProfileInt(section, "modeZ", 0);
            // Idle time is stored as whole seconds, and a missing key gives 300 s.
            maxIdleTime = TimeSpan.FromSeconds(Profiler.ReadProfileInt(section, "maxIdleTime", 300));
            // The pause channel is not kept in the registry and starts empty; only XML supplies
            // it.
            pauseChannel = String.Empty;
            pauseEnable = Profiler.ReadProfileBool(section, "pauseEnable", false);
            offlineZooming = Profiler.ReadProfileBool(section, "offlineZooming", false);
            adaptPlaneCount = Profiler.ReadProfileBool(section, "adaptPlaneCount", true);
            bandSpectrum = Profiler.ReadProfileBool(section, "bandSpectrum", false);
        }

        //-- save to registry
        
        public void SaveToRegistry()
        {
            // Writes all three groups; the split methods let a caller persist one group without
            // rewriting the keys of the others.
            SaveToRegistryGeneral();
            SaveToRegistryVisuals();
            SaveToRegistryAxisTime();
        }
        public void SaveToRegistryGeneral()
        {
            Profiler.WriteProfileBool(section, "pauseEnable", pauseEnable);
            Profiler.WriteProfileBool(section, "offlineZooming", offlineZooming);
            Profiler.WriteProfileBool(section, "bandSpectrum", bandSpectrum);
            Profiler.WriteProfileBool(section, "showSignalVisibilityIcons", showSignalVisibilityIcons);
            // The cast truncates TotalSeconds, so 90.7 s is stored as 90.
            Profiler.WriteProfileInt(section, "maxIdleTime", (int)maxIdleTime.TotalSeconds);
        }
        public void SaveToRegistryAxisTime()
        {
            Profiler.WriteProfileInt(section, "modeZ", synchronizePlanes);
            Profiler.WriteProfileBool(section, "adaptPlaneCount", adaptPlaneCount);
        }
        public void SaveToRegistryVisuals()
        {
            Profiler.WriteProfileBool(section, "showLegend", showLegend);
            Profiler.WriteProfileBool(section, "showToolbar", showToolbar);
            Profiler.WriteProfileBool(section, "showGrid", showGrid);
        }

        //load from xml
        public static GeneralSettings LoadFromXml(FFTView.ViewMode mode, XmlNode node)
        {
            GeneralSettings gs = new GeneralSettings(mode);
            // Switches to the "General" child; if it is absent, the registry-based instance is
            // returned unchanged.
            node = node[section];
            if (node != null)
            {
                // These fields fall back to the registry value when their element is missing, so
                // an XML file without them keeps the registry settings.
                gs.showLegend = node.LoadElementBool("showLegend", gs.showLegend);
                gs.showToolbar = node.LoadElementBool("showToolbar", gs.showToolbar);
                gs.showGrid = node.LoadElementBool("showGrid", gs.showGrid);
                gs.showSignalVisibilityIcons = node.LoadElementBool("showSignalVisibilityIcons", gs.showSignalVisibilityIcons);
                gs.maxIdleTime = TimeSpan.FromSeconds(node.LoadElementInt("maxIdleTime", (int)gs.maxIdleTime.TotalSeconds));
                gs.synchronizePlanes = node.LoadElementInt("modeZ", gs.synchronizePlanes);
                gs.pauseChannel = node.LoadElementString("pauseChannel");
                // From here on no fallback from gs is passed, so registry values are not used as
                // defaults for these fields.
                gs.pauseEnable = node.LoadElementBool("pauseEnable");
                gs.offlineZooming = node.LoadElementBool("offlineZooming");
                gs.adaptPlaneCount = node.LoadElementBool("adaptPlaneCount");
                gs.bandSpectrum = node.LoadElementBool("bandSpectrum");
                // Falls back to the static default, which equals the instance value because the
                // constructor has just set it.
                gs.maxDataMemoryMegabytes = node.LoadElementInt("maxDataMem", MaxDataMemoryMegabytesDefault);
            }
            return gs;
        }

        public static void LoadOldForShowSignalVisibilityIcons(XmlNode node, AcSettings acSettings, GeneralSettings gs)
        {
            // Upgrades only an XML file that predates the icons option: it returns early when
            // icons are already on, when the "General" element is missing, or when that element
            // stores the option explicitly. Otherwise the first hidden curve found turns the icons
            // on and the loop stops.
            if (gs.showSignalVisibilityIcons) return;
            XmlElement generalsettings = node[section];
            if (generalsettings == null) return;
            if (generalsettings["showSignalVisibilityIcons"] != null) return;
            foreach (CurveSettings settings in acSettings.curveSettingsList)
            {
                if (settings.Hidden)
                {
                    gs.showSignalVisibilityIcons = true;
                    break;
                }
            }
        }

        //loads new & and old setting for inputMode, if an old one is read 
        //it is converted to the new flags.
        //return value is false if an ambigious setting occurred.
        public static bool LoadOldInputModeFromXml(XmlNode node, out bool bLength, out bool bOrder)
        {
            // -1 marks an absent or unreadable "inputMode"; any value of 0 or more is treated as
            // the current format.
            int newSetting = XmlHelper.LoadElementInt(node, "inputMode", -1);
            if (newSetting >= 0)
            {
                //new Type present - load it
                FFTInputMode mode = (FFTInputMode)newSetting;
                // Length-against-order sets both flags, equidistant length-vs-order sets only
                // bOrder, and any other mode clears both; this branch always reports success.
                if (mode == FFTInputMode.LengthOrderBased_LengthAgainstOrder)
                {
                    bLength = true;
                    bOrder = true;
                }
                else if (mode == FFTInputMode.LengthOrderBased_LengthVsOrderEquidistant)
                {
                    bLength = false;
                    bOrder = true;
                }
                else
                {
                    bLength = false;
                    bOrder = false;
                }
                return true;
            }
            //read the old stuff
            bLength = XmlHelper.LoadElementBool(node, "bLength", false);
            bOrder = XmlHelper.LoadElementBool(node, "bOrder", false);
            // Reading bLength again with the opposite default shows whether the element exists. If
            // it is present, both reads agree and the result is true. If it is missing, the first
            // read gives false and this one gives true, so the method returns false while bLength
            // and bOrder stay false.
            bool bLength2 = XmlHelper.LoadElementBool(node, "bLength", true);
            return bLength2 == bLength;
        }

        //save to xml
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement(section);
                xmlOut.AddElement("showLegend", showLegend);
                xmlOut.AddElement("showToolbar", showToolbar);
                xmlOut.AddElement("showGrid", showGrid);
                xmlOut.AddElement("showSignalVisibilityIcons", showSignalVisibilityIcons);
                // Written as whole seconds, matching the registry format and LoadFromXml.
                xmlOut.AddElement("maxIdleTime", (int)maxIdleTime.TotalSeconds);
                xmlOut.AddElement("modeZ", synchronizePlanes);
                xmlOut.AddElement("pauseChannel", pauseChannel);
                xmlOut.AddElement("pauseEnable", pauseEnable);
                xmlOut.AddElement("offlineZooming", offlineZooming);
                xmlOut.AddElement("adaptPlaneCount", adaptPlaneCount);
                xmlOut.AddElement("bandSpectrum", bandSpectrum);
                xmlOut.AddElement("maxDataMem", maxDataMemoryMegabytes);
            xmlOut.WriteEndElement();
        }

        //-----------
        public GeneralSettings Clone()
        {
			// The constructor first reads the registry, then the initialiser overwrites those
			// values with this instance's, so the copy matches this object rather than the stored
			// settings.
			return new GeneralSettings(Mode)
			{
				showLegend = showLegend,
				showToolbar = showToolbar,
				showGrid = showGrid,
				showSignalVisibilityIcons = showSignalVisibilityIcons,
				MaxIdleTime = maxIdleTime,
				synchronizePlanes = synchronizePlanes,
				pauseChannel = pauseChannel,
				pauseEnable = pauseEnable,
                bandSpectrum = bandSpectrum,
				offlineZooming = offlineZooming,
				adaptPlaneCount = adaptPlaneCount,
				maxDataMemoryMegabytes = maxDataMemoryMegabytes
			};
        }
    }
}
