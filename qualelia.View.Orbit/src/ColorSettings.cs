/*
 * Holds a single option, fading out colors for old planes. It is read from the profile's Colors
 * section whenever an instance is constructed, and it can also be read from and written to XML.
 * Because the constructor always reads the profile first, Clone and LoadFromXml both overwrite the
 * profile value afterwards.
 */
using System.Windows.Forms;
using System.Xml;
using qualelia.View.Orbit.Dialogs;
using qualelia.View.Utility;

namespace qualelia.View.Orbit
{
    internal class ColorSettings : RegistrySettings
    {
        public const string Section = "Colors";

        #region member variables

        protected bool bFadeOutColorsForOldPlanes;

        #endregion

        public ColorSettings(OrbitView.ViewMode mode)
            : base(mode)
        {
            this.LoadFromRegistry();
        }

        #region properties
        public bool FadeOutColorsForOldPlanes
        {
            get
            {
                return bFadeOutColorsForOldPlanes;
            }
            set
            {
                bFadeOutColorsForOldPlanes = value;
            }
        }
        #endregion

        #region methods
        public ColorSettings Clone()
        {
            // The constructor loads the profile value first, then the initializer replaces it with
            // this instance's flag.
            return new ColorSettings(this.Mode)
            {
                bFadeOutColorsForOldPlanes = this.bFadeOutColorsForOldPlanes
            };
        }
        public static ColorSettings LoadFromXml(OrbitView.ViewMode mode, XmlNode node)
        {
            ColorSettings s = new ColorSettings(mode);

            // If there is no ColorSettings child, the flag is forced to false instead of keeping
            // the value read from the profile.
            XmlNode newNode = node["ColorSettings"];

            if (newNode != null)
            {
                s.bFadeOutColorsForOldPlanes = XmlHelper.LoadElementBool(newNode, "FadeOutColorsForOldPlanes", false);
            }
            else
            {
                s.bFadeOutColorsForOldPlanes = false;
            }

            return s;
        }
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("ColorSettings");
            XmlHelper.AddElement(xmlOut, "FadeOutColorsForOldPlanes", bFadeOutColorsForOldPlanes);
            xmlOut.WriteEndElement();
        }
        /// <summary>
        /// Only the fade flag is compared, and Mode is ignored. The argument must not be null.
        /// </summary>
        public bool EqualsNotOverride(ColorSettings colorSettings)
        {
            if (bFadeOutColorsForOldPlanes != colorSettings.bFadeOutColorsForOldPlanes)
            {
                return false;
            }

            return true;
        }
        private void LoadFromRegistry()
        {
            // A missing profile entry yields false.
            bFadeOutColorsForOldPlanes = Profiler.ReadProfileBool(Section, "FadeOutColorsForOldPlanes", false);
        }
        public void SaveToRegistry()
        {
            SaveFadeOutToRegistry();
        }
        /// <summary>
        /// Writes the same key that LoadFromRegistry reads, so a later construction picks the value
        /// up.
        /// </summary>
        public void SaveFadeOutToRegistry()
        {
            Profiler.WriteProfileBool(Section, "FadeOutColorsForOldPlanes", bFadeOutColorsForOldPlanes);
        }
        #endregion
    }
}
