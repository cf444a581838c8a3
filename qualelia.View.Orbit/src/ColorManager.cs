/*
 * Holds the active color settings for a manager's view mode and swaps in new ones only when they
 * differ. Callers take a copy from CreateSettings, edit it and pass it to ApplySettings.
 * ApplySettings stores its own clone and flags the actions for paint-data calculation and a full
 * layout. XML load and save go straight to the settings class.
 */
using System.Xml;
using qualelia.View.Utility;

namespace qualelia.View.Orbit
{
    class ColorManager
    {
        private readonly Manager manager;
        private ColorSettings colorSettings;

        public ColorManager(Manager manager)
        {
            this.manager = manager;
            colorSettings = new ColorSettings(manager.View.Mode);
        }

        #region properties
        public Manager Manager { get { return manager; } }
        public ColorSettings Settings { get { return colorSettings; } }

        #endregion

        #region methods
        public ColorSettings CreateSettings()
        {
            return colorSettings.Clone();
        }
        public void ApplySettings(ColorSettings newColorSettings, SettingsActions actions)
        {
            //check if the colors changed
            if (colorSettings.EqualsNotOverride(newColorSettings))
            {
                // Unchanged settings leave the actions untouched, so no repaint or layout is
                // requested.
                return;
            }

            //colors changed --> update colors and request paint operation
            colorSettings = newColorSettings.Clone();

            actions.calcPaintData = true;
            actions.FullLayout = true;
        }

        #endregion

        public static ColorSettings LoadFromXml(OrbitView.ViewMode mode, XmlNode node)
        {
            return ColorSettings.LoadFromXml(mode, node);
        }
        public void SaveToXml(XmlWriter xmlOut)
        {
            this.colorSettings.SaveToXml(xmlOut);
        }
    }
}
