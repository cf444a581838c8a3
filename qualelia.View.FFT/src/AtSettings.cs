/*
 * Holds the time-axis settings for one view mode and hands copying, registry storage and XML
 * storage down to AxisTimeSettings. The XML is wrapped in an AtSettings element.
 */
using System.Xml;

namespace qualelia.View.FFT
{
    public class AtSettings : MainRegistrySettings
    {
        public AxisTimeSettings AxisTimeSettings;
        public AtSettings(FFTView.ViewMode mode) 
            : base(mode)
        {
            AxisTimeSettings = new AxisTimeSettings(mode);
        }

        public AtSettings(FFTView.ViewMode mode, AxisTimeSettings axisTimeSettings)
            : base(mode)
        {
            // The passed settings are cloned, so the caller keeps sole ownership of its object.
            AxisTimeSettings = axisTimeSettings.Clone();
        }

        public AtSettings Clone()
        {
            // A deep copy: the new object gets its own clone of the axis time settings.
            return new AtSettings(Mode)
            {
                AxisTimeSettings = AxisTimeSettings.Clone()
            };
        }

        /// <summary>
        /// Compares just the settings which are not set via main settings window
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool EqualsNotOverridde(AtSettings other)
        {
            return AxisTimeSettings.EqualsNotOverride(other.AxisTimeSettings);
        }

        public void SaveToRegistry()
        {
            AxisTimeSettings.SaveToRegistry();
        }

        public void LoadFromRegistry()
        {
            AxisTimeSettings.LoadFromRegistry();
        }

        public static AtSettings LoadFromXml(FFTView.ViewMode mode, XmlNode node)
        {
            AtSettings atSettings = new AtSettings(mode);

            // A missing AtSettings child leaves the defaults made by the constructor.
            XmlNode xmlNode = node["AtSettings"];
            if (xmlNode != null)
            {

                AxisTimeSettings axisTimeSettings = AxisTimeSettings.LoadFromXml(mode, xmlNode);
                atSettings.AxisTimeSettings = axisTimeSettings;
            }
            return atSettings;
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("AtSettings");

            AxisTimeSettings.SaveToXml(xmlOut);

            xmlOut.WriteEndElement();
        }
    }
}
