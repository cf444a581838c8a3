/*
 * Holds the single visibility flag for a configuration-display slave, layered on the shared slave
 * settings that the base type reads and writes. Each load or save calls the base first and then
 * handles "Visible" under the same section. Clone builds a fresh instance for the same mode, and
 * CloneHelp copies the flag across.
 */
#region Using Directives

using System.Xml;
using qualelia.View.Utility;

#endregion


namespace qualelia.View.FFT
{
    public class ConfigDisplayGeneralSettings : SlaveGeneralSettings
    {
        bool bVisible;

        public ConfigDisplayGeneralSettings(FFTView.ViewMode mode)
            : base(mode, typeof(ConfigDisplayManager))
        {
        }

        public override bool Visible => bVisible;

        public void SetVisible(bool bValue)
        {
            bVisible = bValue;
        }

        public override void LoadFromRegistry()
        {
            base.LoadFromRegistry();

            var profiler = GetProfiler();
            // A missing registry entry leaves the slave hidden, while a missing XML element (see
            // LoadFromXml) makes it visible.
            bVisible = profiler.ReadProfileBool(section, "Visible", false);
        }

        public override void SaveToRegistry()
        {
            base.SaveToRegistry();

            var profiler = GetProfiler();

            profiler.WriteProfileBool(section, "Visible", Visible);
        }

        public override void LoadFromXml(XmlNode node)
        {
            base.LoadFromXml(node);
            node = node[section];
            if (node != null)
            {
                // Read only when the section element exists; otherwise the flag keeps its previous
                // value.
                bVisible = XmlHelper.LoadElementBool(node, "Visible", true);
            }
        }

        protected override void SaveToXmlHelp(XmlWriter xmlOut)
        {
            base.SaveToXmlHelp(xmlOut);
            XmlHelper.AddElement(xmlOut, "Visible", bVisible);
        }


        public override SlaveGeneralSettings Clone()
        {
            SlaveGeneralSettings clone = new ConfigDisplayGeneralSettings(Mode);
            CloneHelp(clone);
            return clone;
        }

        public override void CloneHelp(SlaveGeneralSettings s)
        {
            base.CloneHelp(s);
            var s1 = s as ConfigDisplayGeneralSettings;

            if (s1 == null)
            {
                return;
            }

            s1.SetVisible(bVisible);
        }
    }
}
