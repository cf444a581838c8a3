/*
 * Holds the general display settings of one slave view: which display mode it shows and whether
 * its collapse/expand icon appears. The constructor first reads the icon flag through the profiler
 * chosen by manager type, then derives the display mode from that type, so a stored XML mode only
 * takes effect when LoadFromXml runs afterwards. Registry reads and writes use the same profiler
 * choice, while XML persistence wraps the fields in one element named after the section. Clone
 * builds a fresh instance and copies fields through CloneHelp, and the virtual methods let
 * subclasses add their own fields.
 */
using System;
using qualelia.View.Utility;
using System.Xml;
using qualelia.Logging;
using qualelia.Utilities.Interfaces;

namespace qualelia.View.FFT
{
    public class SlaveGeneralSettings : RegistrySettings
    {
        /// <summary>
        /// Registry section and XML element name used by every load and save in this class.
        /// </summary>
        protected const string section = "SlaveGeneralSettings";
        public SlaveDisplayMode displayMode = SlaveDisplayMode.Time;
        public Type managerType;
        
        public bool ShowCollapseExpandIcon;

        public virtual bool Visible
        {
            get
            {
                return true;
            }
        }

        #region Constructor
        public SlaveGeneralSettings(FFTView.ViewMode mode, Type managerType)
            : base(mode)
        {
            this.managerType = managerType;
            // LoadFromRegistry is virtual, so an override runs here before the derived
            // constructor's own body has run.
            LoadFromRegistry();
            InitializeSectionAndDisplayMode(managerType);
        }

        /// <summary>
        /// Initializes displayMode depending on the specific Type of the Slavemanager
        /// </summary>
        private void InitializeSectionAndDisplayMode(Type subManagerType)
        {
            // A manager type matching none of these branches leaves displayMode at its initial
            // Time value.
            if (subManagerType == typeof(TimeManager))
            {
                displayMode = SlaveDisplayMode.Time;
            }
            else if (subManagerType == typeof(SpectrumManager))
            {
                displayMode = SlaveDisplayMode.Spectrum;
            }
            else if (subManagerType == typeof(SliceManager))
            {
                displayMode = SlaveDisplayMode.Slice;
            }
            else if (subManagerType == typeof(ScatterManager))
            {
                displayMode = SlaveDisplayMode.Scatter;
            }
            else if (subManagerType == typeof(ConfigDisplayManager))
            {
                displayMode = SlaveDisplayMode.ConfigDisplay;
            }
        }
        #endregion

        protected qualelia.Utilities.Interfaces.IProfiler GetProfiler()
        {
            // Picks the profile store by manager type; any type other than the first four,
            // ConfigDisplayManager included, gets the config display profile.
            if (managerType == typeof(TimeManager))
                return ViewPlugin.GetTimeSlaveProfile(this.Mode);
            if (managerType == typeof(SpectrumManager))
                return ViewPlugin.GetSpectrumSlaveProfile(this.Mode);
            if (managerType == typeof(SliceManager))
                return ViewPlugin.GetSliceSlaveProfile(this.Mode);
            if (managerType == typeof(ScatterManager))
                return ViewPlugin.GetScatterSlaveProfile(this.Mode);
            else
                return ViewPlugin.GetConfigDisplaySlaveProfile(this.Mode);
        }

        public virtual void LoadFromRegistry()
        {
            qualelia.Utilities.Interfaces.IProfiler profile = GetProfiler();
            ShowCollapseExpandIcon = profile.ReadProfileBool(section, "ShowCollapseExpandIcon", true);
        }

        public virtual void SaveToRegistry()
        {
            SaveVisiblityToRegistry();
        }

        public virtual void SaveVisiblityToRegistry()
        {
            qualelia.Utilities.Interfaces.IProfiler profile = GetProfiler();
            profile.WriteProfileBool(section, "ShowCollapseExpandIcon", ShowCollapseExpandIcon);
        }

        public virtual void LoadFromXml(XmlNode node)
        {
            // Descends to the child element named after the section; if it is missing, both fields
            // keep their current values.
            node = node[section];
            if (node != null)
            {
                // The stored integer is cast straight to the enum, the inverse of the int cast in
                // SaveToXmlHelp.
                displayMode = (SlaveDisplayMode)XmlHelper.LoadElementInt(node, "displaymode");
                ShowCollapseExpandIcon = XmlHelper.LoadElementBool(node, "ShowCollapseExpandIcon", true);
            }
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement(section);
            SaveToXmlHelp(xmlOut);
            xmlOut.WriteEndElement();
        }

        protected virtual void SaveToXmlHelp(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "displaymode", (int)displayMode);
            XmlHelper.AddElement(xmlOut, "ShowCollapseExpandIcon", ShowCollapseExpandIcon);
        }

        public virtual SlaveGeneralSettings Clone()
        {
            // The new instance's constructor rereads the registry; CloneHelp then replaces those
            // values with this instance's.
            SlaveGeneralSettings s = new SlaveGeneralSettings(this.Mode, this.managerType);
            CloneHelp(s);
            return s;
        }

        public virtual void CloneHelp(SlaveGeneralSettings s)
        {
            s.displayMode = displayMode;
            s.ShowCollapseExpandIcon = ShowCollapseExpandIcon;
        }

    }
}
