/*
 * Holds the active color settings for a chart and turns a fraction into an ARGB integer by looking
 * it up in a precomputed table. UpdateColorRange fills that table from the current scheme's color
 * list. Until it runs, GetColor returns -1 and GetNrColors returns 1. ApplySettings swaps in a new
 * settings object only when it differs, and flags repaint data and full layout in the caller's
 * actions. It does not rebuild the table, so lookups keep the old scheme's colors until
 * UpdateColorRange runs again.
 */
using System;
using System.Xml;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    public class ColorManager
    {
        private ColorSettings colorSettings;

        /// <summary>
        /// Lookup table of ARGB values indexed by fraction times length; null until
        /// UpdateColorRange builds it.
        /// </summary>
        private Int32[] colorRange;

        public ColorManager(Manager manager)
        {
            this.Manager = manager;
            colorSettings = new ColorSettings(manager.View.Mode);
            colorRange = null;
        }

        public Manager Manager
        {
            get;
        }
        public ColorList ColorList
        {
            get
            {
                return colorSettings.CurrentColorScheme.ColorList;
            }
        }

        public ColorSettings Settings
        {
            get { return colorSettings; }
        }

        public ColorSettings CreateSettings()
        {
            return colorSettings.Clone();
        }

        public void ApplySettings(ColorSettings newColorSettings, SettingsActions actions)
        {
            // When the settings are equal, the actions object is left untouched, so no
            // recalculation or layout is triggered.
            if (colorSettings.EqualsNotOverride(newColorSettings))  
                return;

            colorSettings = newColorSettings;
            actions.calcPaintData = true;
            actions.FullLayout = true;
        }

        public static ColorSettings LoadFromXml(FFTView.ViewMode mode, XmlNode node)
        {
            return ColorSettings.LoadFromXml(mode, node);
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            colorSettings.SaveToXml(xmlOut);
        }

        public Int32 GetColor(double percentage)
        {
            if (colorRange == null)
                return -1;

            Int32 returnvalue;
            // The cast truncates, then the index is clamped to the table. With 1000 entries, 0.5
            // gives index 500, and 1.0 gives 1000, which is clamped to 999. A negative fraction
            // uses entry 0.
            Int32 converted = (Int32)(percentage * colorRange.Length);
            if(converted < 0)
                returnvalue = colorRange[0];
            else if (converted >= colorRange.Length)
                returnvalue = colorRange[colorRange.Length - 1];
            else
                returnvalue = colorRange[converted];

            return returnvalue;
        }

        public Int32 GetNrColors()
        {
            if (colorRange == null)
                return 1;

            return colorRange.Length;
        }

        public void UpdateColorRange()
        {
            // One entry per pixel of the larger chart side, but never fewer than 1000. A 1920x1080
            // chart gets 1920 entries and an 800x600 chart gets 1000.
            int ncolors = Math.Max(GetPixelMaxRangeForColors(), 1000);
            colorRange = new int[ncolors];
            ColorList list = colorSettings.CurrentColorScheme.ColorList;
            for (int i = 0; i < colorRange.Length; i++)
            {
                // Entry i samples the list at i/ncolors, so the last sample is (ncolors-1)/ncolors
                // and never exactly 1.
                colorRange[i] = list.GetColor((double)i / ncolors).ToArgb();
            }
        }

        int GetPixelMaxRangeForColors()
        {
            return Math.Max(Manager.Chart.Height, Manager.Chart.Width);
        }
    }
}
