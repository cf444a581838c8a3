/*
 * Holds which configuration properties the parameter table shows and whether parameters are
 * grouped, with one ConfigDisplayElement per InspectraConfigProperty value other than Unknown. The
 * flags persist in two ways. The registry profile for the view mode stores each element's Enabled
 * flag under a key built from its numeric type, and XML stores the whole element list inside an
 * Elements node. Clone and CopyTo give independent element lists, each element copied through its
 * own Clone.
 */
using System.Collections.Generic;
using System.Xml;
using qualelia.Utility;
using qualelia.View.Utility;
using qualelia.View.FFT.Properties;
using qualelia.Client.View;
using cytaRio.Shared.Inspectra;
using qualelia.Utilities.Interfaces;
using qualelia.View.FFT.Tables;
using qualelia.FFT.Managed;
using System.Runtime.CompilerServices;
using DevExpress.XtraGrid.Columns;
using XmlHelper = qualelia.View.Utility.XmlHelper;

namespace qualelia.View.FFT
{
    public class ConfigDisplaySettings : RegistrySettings
    {
        public readonly List<ConfigDisplayElement> DisplayElements = new List<ConfigDisplayElement>();
        public bool GroupParameters = true;

        public ConfigDisplaySettings(FFTView.ViewMode mode) : base(mode)
        {
            // Every element is created first and then switched on or off from the registry, so an
            // element with no stored flag starts disabled.
            CreateAllElements();
            LoadFromRegistry();

        }

        public void CreateAllElements()
        {
            foreach (var value in System.Enum.GetValues(typeof(InspectraConfigProperty)))
            {
                if ((InspectraConfigProperty)value == InspectraConfigProperty.Unknown)
                    continue;
                DisplayElements.Add(new ConfigDisplayElement((InspectraConfigProperty)value));
            }
        }

        public void LoadFromXml(XmlNode node)
        {
            // The list is cleared before the Elements node is checked, so a node without it leaves
            // no elements and keeps the current GroupParameters value.
            DisplayElements.Clear();
            XmlNode nodeElements = node["Elements"];
            if (nodeElements == null)
                return;

            GroupParameters = XmlHelper.LoadElementBool(nodeElements, "GroupParameters", true);
            XmlNodeList elements = nodeElements.SelectNodes("child::Element");
            foreach (XmlNode xmlNode in elements)
            {
                // Each element starts as Unknown and takes its real type and flags from its own
                // XML node.
                ConfigDisplayElement element = new ConfigDisplayElement(InspectraConfigProperty.Unknown);
                element.LoadFromXml(xmlNode);
                DisplayElements.Add(element);
            }
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("Elements");
            XmlHelper.AddElement(xmlOut, "GroupParameters", GroupParameters);
            foreach (var el in DisplayElements)
            {
                el.SaveToXml(xmlOut);
            }
            xmlOut.WriteEndElement();
        }

        public ConfigDisplaySettings Clone()
        {
            // The constructor already creates all elements and reads the registry; CopyTo then
            // replaces that list with copies of this one.
            ConfigDisplaySettings newObj = new ConfigDisplaySettings(this.Mode);
            CopyTo(newObj);
            return newObj;
        }

        public void CopyTo(ConfigDisplaySettings other)
        {
            other.DisplayElements.Clear();
            foreach (var el in this.DisplayElements)
            {
                var newEl = el.Clone();
                other.DisplayElements.Add(newEl);
            }
            other.GroupParameters = this.GroupParameters;
        }

        public void SaveToRegistry()
        {
            IProfiler p = ViewPlugin.GetConfigDisplaySlaveProfile(Mode);
            foreach (var el in DisplayElements)
            {
                // Example: an element whose type has the numeric value 3 is stored under the key
                // el3; GroupParameters shares the same section.
                p.WriteProfileBool("ConfigDisplayElements", "el" + (int)el.ConfigDisplayType, el.Enabled);
            }
            p.WriteProfileBool("ConfigDisplayElements", "GroupParameters", GroupParameters);
        }

        public void LoadFromRegistry()
        {
            IProfiler p = ViewPlugin.GetConfigDisplaySlaveProfile(Mode);
            foreach (var el in DisplayElements)
            {
                el.Enabled = p.ReadProfileBool("ConfigDisplayElements", "el" + (int)el.ConfigDisplayType, false);
            }
            GroupParameters = p.ReadProfileBool("ConfigDisplayElements", "GroupParameters", true);
        }
    }
}
