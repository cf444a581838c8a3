/*
 * Keeps the color schemes of one view mode: five built-in read-only schemes shared through static
 * fields, any loaded user schemes after them, the current scheme, and the band and fade options.
 * The constructor seeds the list with the read-only schemes and takes the current scheme and
 * options from the registry. LoadFromXml then replaces the non-read-only entries and picks the
 * current scheme by index. Clone copies every scheme and points the clone's current scheme at the
 * matching copy. EqualsNotOverride compares scheme by scheme in list order, and
 * ColorManager.ApplySettings relies on it to skip unchanged settings. The registry keeps only the
 * index of a read-only scheme equal to the current one, plus the option values.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace qualelia.View.FFT
{
    public class ColorSettings : MainRegistrySettings
    {

        #region registry settings
        public const string Section = "Colors";
        #endregion
        protected int nrAutomaticColorBands = NrAutomaticColorBandsDefault;
        protected ColorScheme currentColorScheme;
        protected List<ColorScheme> colorSchemeList;
        protected bool bEnableAutomaticColorsBands;
        public const int NrAutomaticColorBandsDefault = 10;

        protected bool bFadeOutColorsForPlanesInTheBack;

        /// <summary>
        /// Static and shared by every instance. It is the first read-only scheme built in the
        /// static constructor.
        /// </summary>
        private static readonly ColorScheme DefaultColorScheme;
        /// <summary>
        /// Static list shared by every instance; ReadOnlySchemes returns this list itself, so a
        /// change to it is seen everywhere.
        /// </summary>
        private static readonly List<ColorScheme> readOnlySchemes;

        /// <summary>
        /// The constructor first sets the default as the current scheme, then LoadFromRegistry
        /// overrides it and the three options.
        /// </summary>
        public ColorSettings(FFTView.ViewMode mode) : base(mode)
        {
            colorSchemeList = new List<ColorScheme>();
            colorSchemeList.AddRange(readOnlySchemes);
            currentColorScheme = DefaultColorScheme;
            LoadFromRegistry();
        }

        /// <summary>
        /// The order of insertion fixes each scheme's index, which is the value stored under the
        /// registry key "colors".
        /// </summary>
        static ColorSettings()
        {
            readOnlySchemes = new List<ColorScheme>();
            ColorScheme newScheme = new ColorScheme(Utility.Enums.CLDefaultType.CLDTiba);
            readOnlySchemes.Add(newScheme);
            newScheme = new ColorScheme(Utility.Enums.CLDefaultType.CLDTgreen);
            readOnlySchemes.Add(newScheme);
            newScheme = new ColorScheme(Utility.Enums.CLDefaultType.CLDTgreytored);
            readOnlySchemes.Add(newScheme);
            newScheme = new ColorScheme(Utility.Enums.CLDefaultType.CLDTredtogrey);
            readOnlySchemes.Add(newScheme);
            newScheme = new ColorScheme(Utility.Enums.CLDefaultType.CLDTspectrum);
            readOnlySchemes.Add(newScheme);
            DefaultColorScheme = readOnlySchemes[0];
        }
       
        public bool FadeOutColorsForPlanesInTheBack
        {
            get { return bFadeOutColorsForPlanesInTheBack; }
            set { this.bFadeOutColorsForPlanesInTheBack = value; }
        }

        public int NrAutomaticColorBands
        {
            get { return nrAutomaticColorBands; }
            set { this.nrAutomaticColorBands = value; }
        }

        public bool EnableAutomaticColorBands
        {
            get { return bEnableAutomaticColorsBands; }
            set { bEnableAutomaticColorsBands = value; }
        }

        public ColorScheme CurrentColorScheme
        {
            get
            {
                return currentColorScheme;
            }
        }

        public List<ColorScheme> ColorSchemes
        {
            get
            {
                return colorSchemeList;
            }
        }

        public List<ColorScheme> ReadOnlySchemes
        {
            get
            {
                return readOnlySchemes;
            }
        }

        /// <summary>
        /// Contains compares by reference here, so a scheme that is not one of this list's own
        /// instances, such as a copy, makes the shared default the current scheme.
        /// </summary>
        public void UpdateCurrentColorScheme(ColorScheme colorScheme)
        {
            if (colorSchemeList.Contains(colorScheme))
                currentColorScheme = colorScheme;
            else
                currentColorScheme = DefaultColorScheme;
        }

        /// <summary>
        /// The constructor reads the registry again, then the list and options are overwritten. If
        /// the current scheme is not in the list by reference, the clone keeps the current scheme
        /// the constructor took from the registry.
        /// </summary>
        public ColorSettings Clone()
        {
            ColorSettings newSettings = new ColorSettings(Mode);
            newSettings.colorSchemeList.Clear();
            foreach (ColorScheme scheme in colorSchemeList)
            {
                var scheme2 = scheme.Clone();
                newSettings.colorSchemeList.Add(scheme2);
                if (scheme == currentColorScheme)
                    newSettings.currentColorScheme = scheme2; 
            }
          
            newSettings.nrAutomaticColorBands = this.nrAutomaticColorBands;
            newSettings.bEnableAutomaticColorsBands = this.bEnableAutomaticColorsBands;
            newSettings.bFadeOutColorsForPlanesInTheBack = this.bFadeOutColorsForPlanesInTheBack;
            return newSettings;
        }

        /// <summary>
        /// Without a ColorSettings element the schemes stay as the constructor set them. Missing
        /// option elements default to 10 bands, bands disabled and fading off.
        /// </summary>
        public static ColorSettings LoadFromXml(FFTView.ViewMode mode, XmlNode node)
        {
            ColorSettings settings = new ColorSettings(mode);
            XmlNode colorNode = node["ColorSettings"];

            if (colorNode != null)
            {
                ColorSettings.LoadSchemes(settings, colorNode);
            }
            settings.nrAutomaticColorBands = Utility.XmlHelper.LoadElementInt(colorNode, "NrColorBands", NrAutomaticColorBandsDefault);
            settings.bEnableAutomaticColorsBands = Utility.XmlHelper.LoadElementBool(colorNode, "EnableColorBands", false);
            settings.bFadeOutColorsForPlanesInTheBack = Utility.XmlHelper.LoadElementBool(colorNode, "FadeOutColorsForOldPlanes", false);

            return settings;
        }

        /// <summary>
        /// CurrentColorScheme is read from the same node as ColorSchemes, the layout
        /// SaveColorSchemes writes. A missing or out-of-range index selects the first list entry.
        /// </summary>
        private static void LoadSchemes(ColorSettings s, XmlNode node)
        {
            XmlNode listNode = node["ColorSchemes"];
            if (listNode != null)
            {
                int currentColor = Utility.XmlHelper.LoadElementInt(node, "CurrentColorScheme", -1);
                int newCurrentIndex = LoadListFromXml(listNode, currentColor, s.colorSchemeList);

                bool bExists = newCurrentIndex >= 0 && newCurrentIndex < s.colorSchemeList.Count;
                s.UpdateCurrentColorScheme(bExists ? s.colorSchemeList[newCurrentIndex] : s.colorSchemeList[0]);
            }
        }

        /// <summary>
        /// currentIndex is a position in the XML list, and the returned index is a position in
        /// colorSchemes. Example: XML holds the five built-ins plus userA with current 5. The
        /// built-ins match existing read-only schemes and are not added, and userA is appended at
        /// index 5, so 5 is returned. An index that matches no XML entry is returned unchanged.
        /// </summary>
        public static int LoadListFromXml(XmlNode node, int currentIndex, List<ColorScheme> colorSchemes)
        {
            int newCurrentIndex = currentIndex;

            // Read-only schemes stay, so the loaded list always starts with them and only user
            // schemes are replaced.
            colorSchemes.RemoveAll(x => !x.ReadOnly);

            XmlNodeList colorSchemeNodes = node.SelectNodes("child::ColorScheme");
            for (int i = 0; i < colorSchemeNodes.Count; ++i)
            {
                ColorScheme newScheme = ColorScheme.LoadFromXml(colorSchemeNodes[i]);
                // set initial colorscheme correctly if readonly is found or loaded
                bool scheme_was_current = (i == currentIndex);
                // Loaded schemes always come back with ReadOnly and Default false and may be
                // renamed, so the match ignores name and both flags. A scheme equal in colors and
                // interpolation to a built-in is not duplicated.
                ColorScheme readOnlyScheme = readOnlySchemes.Find(x => x.EqualsNotOverride(newScheme, true));
                if (readOnlyScheme != null)
                {
                    if (scheme_was_current)
                        //scheme is readonly and same as it did exist before this update
                        newCurrentIndex = colorSchemes.IndexOf(readOnlyScheme);
                }
                else
                {
                    //scheme is not readonly
                    newScheme.Name = ColorScheme.CreateUniqueName(colorSchemes, newScheme.Name);
                    colorSchemes.Add(newScheme);
                    if (scheme_was_current)
                        newCurrentIndex = colorSchemes.Count - 1;
                }
            }
            return newCurrentIndex;
        }

        /// <summary>
        /// The element names written here are the ones LoadFromXml and ColorScheme.LoadFromXml read
        /// back.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("ColorSettings");

            SaveColorSchemes(xmlOut);
            Utility.XmlHelper.AddElement(xmlOut, "NrColorBands", nrAutomaticColorBands);
            Utility.XmlHelper.AddElement(xmlOut, "EnableColorBands", bEnableAutomaticColorsBands);
            Utility.XmlHelper.AddElement(xmlOut, "FadeOutColorsForOldPlanes", this.bFadeOutColorsForPlanesInTheBack);

            xmlOut.WriteEndElement();
        }

        void SaveColorSchemes(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("ColorSchemes");
            foreach (ColorScheme cs in colorSchemeList)
            {
                cs.SaveToXml(xmlOut);
            }
            xmlOut.WriteEndElement();
            // Written as a sibling after ColorSchemes. It is -1 when the current scheme is not in
            // the list by reference, and LoadSchemes then falls back to the first scheme.
            Utility.XmlHelper.AddElement(xmlOut, "CurrentColorScheme", colorSchemeList.IndexOf(currentColorScheme));
        }

        /// <summary>
        /// Order-sensitive, and it includes names and read-only and default flags: the same schemes
        /// in a different order count as different.
        /// </summary>
        public bool EqualsNotOverride(ColorSettings colorSettings)
        {
            if (!colorSettings.currentColorScheme.EqualsNotOverride(CurrentColorScheme))
                return false;
            if (colorSchemeList.Count != colorSettings.colorSchemeList.Count)
                return false;
            for (int i = 0; i < colorSchemeList.Count; ++i)
            {
                if (!colorSchemeList[i].EqualsNotOverride(colorSettings.colorSchemeList[i]))
                    return false;
            }
            if (bEnableAutomaticColorsBands != colorSettings.bEnableAutomaticColorsBands)
                return false;
            if (nrAutomaticColorBands != colorSettings.nrAutomaticColorBands)
                return false;
            if (bFadeOutColorsForPlanesInTheBack != colorSettings.bFadeOutColorsForPlanesInTheBack)
                return false;
            return true;
        }

        #region Registry Stuff
        private void LoadFromRegistry()
        {
            // An out-of-range value, including the -1 that SaveToRegistry writes when the current
            // scheme matches no built-in, selects the first read-only scheme.
            int nrColorScheme = Profiler.ReadProfileInt(Section, "colors", 0);
            if (nrColorScheme >= 0 && nrColorScheme < readOnlySchemes.Count)
                currentColorScheme = readOnlySchemes[nrColorScheme];
            else
                currentColorScheme = readOnlySchemes[0];

            nrAutomaticColorBands = Profiler.ReadProfileInt(Section, "NrColorBands", NrAutomaticColorBandsDefault);
            bEnableAutomaticColorsBands = Profiler.ReadProfileBool(Section, "EnableColorBands", false);
            bFadeOutColorsForPlanesInTheBack = Profiler.ReadProfileBool(Section, "FadeOutColorsForOldPlanes", false);
        }

        public void SaveToRegistry()
        {
            // Full equality, names included, so a renamed copy of a built-in is not found and -1
            // is stored.
            int currentReadOnlySchemeIndex = readOnlySchemes.FindIndex(x => x.EqualsNotOverride(currentColorScheme));
            Profiler.WriteProfileInt(Section, "colors", currentReadOnlySchemeIndex);
            Profiler.WriteProfileInt(Section, "NrColorBands", nrAutomaticColorBands);
            Profiler.WriteProfileBool(Section, "EnableColorBands", bEnableAutomaticColorsBands);
            SaveFadeOutToRegistry();
        }

        /// <summary>
        /// Public on its own so the fade flag can be saved without writing the scheme and band
        /// values.
        /// </summary>
        public void SaveFadeOutToRegistry()
        {
            Profiler.WriteProfileBool(Section, "FadeOutColorsForOldPlanes", bFadeOutColorsForPlanesInTheBack);
        }
        
        #endregion 
    }
}
