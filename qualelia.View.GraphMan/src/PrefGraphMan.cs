/*
 * Holds the graph manager's display preferences for one profile section: layout, legend and
 * tooltip formatting, colors, fonts, marker grid look, update timing and many visibility switches.
 * Three flags fixed at construction, PlrMode, HdMode and AnalyzerMode, have several uses: they
 * pick theme defaults and forced values inside LoadFromRegistry, build the graph name, and choose
 * which shared Preferences field PreferenceGraphMan refers to. The constructor seeds the marker
 * grid values and ShowVisibleIcons, and LoadFromRegistry uses them as fallbacks, so changing those
 * seeds changes the loaded defaults. LoadFromRegistry must run before SaveToRegistry, because
 * SignalColors stays null until a load allocates it. The setters for LayoutType, LegendOpacity and
 * UpdateTime normalize their input.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using qualelia.Utilities.Interfaces;
using qualelia.View.GraphMan.Utility;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    [Serializable]
    public class PrefGraphMan
    {
        /// <summary>
        /// The wrapper itself is never replaced. BackColor reads and assigns only the ColorBlend
        /// held inside it.
        /// </summary>
        private readonly SerializableColorBlend backColor = new SerializableColorBlend();

        private SmoothingMode drawMode;
        private LayoutType layoutType;
        private PrefDynamicValue layoutMode;
        private bool showToolbar;
        private LegendFormat legendFormat;
        private int namesAndValuesCustomFormatting_Width;
        private int namesAndValuesCustomFormatting_Precision;
        private bool bNamesAndValuesCustomFormatting_ShowLeadingZeros;
        private string customLegendString;
        private bool useCustomTooltip;
        private string customTooltipString;
        private string customLegendTextSignalId;
        private bool showSignalBars;
        private LegendStyle legendStyle;
        private int legendOpacity;

        /// <summary>
        /// Stays Color.Empty until LoadFromRegistry sets a stored value or a theme default.
        /// </summary>
        private Color backgroundColor = Color.Empty;
        
        private Color gridColor;
        private Color minorGridColor;
        private Color axisColor;

        /// <summary>
        /// Null until LoadFromRegistry allocates nrSignalColors entries. SaveToRegistry reads
        /// indexes 0 through 15, so it needs an array at least that long.
        /// </summary>
        private Color[] signalColors = null;
        private const int nrSignalColors = 16;

        private TimeSpan maxIdleTime;
        private TimeSpan timerInterval;

        private bool showDigitalOnTop;
        private bool showGridLines;
        private bool showGripper;
        private bool showYAxis;
        private bool showColorAxis;

        /// <summary>
        /// Each font starts as Arial 8. LoadFromRegistry then updates it through its own ScaledFont
        /// load under the AxisFont, LegendFont or TextFont key.
        /// </summary>
        private ScaledFont scaledAxisFont = new ScaledFont(new Font("Arial", 8));
        private ScaledFont scaledLegendFont = new ScaledFont(new Font("Arial", 8));
        private ScaledFont scaledTextFont = new ScaledFont(new Font("Arial", 8));

        private MarkerGridVisibility markerGridVis;

        private bool attachMarkers;
        private bool anchorMarkersOnLeftRightPosition;
        private bool showVisibleIcons;
        private bool allowTextOverlap;
        
        private bool bDisableYAxes;
        private bool bSetLastKnownTime;
        private bool bAlwaysShowXAxis;

        protected string section;
        /// <summary>
        /// Same as passing false for all three mode flags, which gives the light theme defaults and
        /// the graph name "Graph".
        /// </summary>
        public PrefGraphMan(string section) : this(section, false, false, false)
        {
        }

        public PrefGraphMan(string section, bool bPlr, bool bHd, bool bAnalyzer)
        {
            this.section = section;
            this.PlrMode = bPlr;
            this.HdMode = bHd;
            this.AnalyzerMode = bAnalyzer;

            // These marker grid values, and ShowVisibleIcons below, are the defaults
            // LoadFromRegistry passes when their keys are absent.
            MarkerGridBackgroundColor = Color.White;
            MarkerGridColor = Color.FromArgb(160, 160, 160);
            MarkerGridHeaderTextColor = Color.Black;
            MarkerGridFocusedBackgroundColor = Color.FromArgb(225, 225, 225);
            ScaledMarkerGridFont = new ScaledFont(new Font("Tahoma", 8.25f));
            MarkerGridFocusedTextColor = Color.Black;
            MarkerGridFocusedTextColorMode = 0;

            layoutMode = new PrefDynamicValue(1);

            ShowVisibleIcons = true;
        }

        /// <summary>
        /// Get-only auto-property set only in the constructor. Together with HdMode and
        /// AnalyzerMode it cannot change after construction.
        /// </summary>
        public bool PlrMode
        {
            get;
        }

        public bool HdMode
        {
            get;
        }

        public bool AnalyzerMode
        {
            get;
        }

        /// <summary>
        /// Appends the set flags in the fixed order Plr, Hd, Analyzer and then adds "Graph".
        /// PlrMode plus AnalyzerMode gives "PlrAnalyzerGraph", and no flags give "Graph".
        /// </summary>
        public string GetGraphName()
        {
            string graphName = string.Empty;

            if (this.PlrMode) {
                graphName += "Plr";
            }

            if (this.HdMode) {
                graphName += "Hd";
            }

            if (this.AnalyzerMode) {
                graphName += "Analyzer";
            }

            graphName += "Graph";

            return graphName;
        }

        /// <summary>
        /// Returns a reference to one of the static Preferences fields, so callers can read the
        /// shared instance or assign a new one into it. HdMode is checked first: Hd with Plr gives
        /// PlrHdGraphMan, Hd alone gives HdGraphMan, and AnalyzerMode is ignored there. Without Hd,
        /// Plr with Analyzer gives PlrAnalyzerGraphMan, Plr alone gives PlrGraphMan, and anything
        /// else, Analyzer alone included, gives GraphMan.
        /// </summary>
        public ref PrefGraphMan PreferenceGraphMan
        {
            get
            {
                if (HdMode) {
                    if (PlrMode) {
                        return ref Preferences.PlrHdGraphMan;
                    }

                    return ref Preferences.HdGraphMan;
                }

                if (PlrMode) {
                    if (AnalyzerMode) {
                        return ref Preferences.PlrAnalyzerGraphMan;
                    }

                    return ref Preferences.PlrGraphMan;
                }

                return ref Preferences.GraphMan;
            }
        }

        public SmoothingMode DrawMode
        {
            get { return drawMode; }
            set { drawMode = value; }
        }

        public LayoutType LayoutType
        {
            get { return layoutType; }
            set
            {
                // Any value outside the Vertical to Horizonal enum range, such as an out-of-range
                // stored int, is replaced by RightToLeft instead of being stored.
                if (value < LayoutType.Vertical || value > LayoutType.Horizonal) {
                    value = LayoutType.RightToLeft;
                }
                layoutType = value;
            }
        }

        public PrefDynamicValue LayoutMode
        {
            get { return layoutMode; }
            set
            {
                layoutMode = value;
            }
        }

        public bool ShowToolbar
        {
            get { return showToolbar; }
            set { showToolbar = value; }
        }

        public LegendFormat LegendFormat
        {
            get { return legendFormat; }
            set { legendFormat = value; }
        }

        public int NamesAndValuesCustomFormatting_Width
        {
            get { return namesAndValuesCustomFormatting_Width; }
            set { namesAndValuesCustomFormatting_Width = value; }
        }

        public int NamesAndValuesCustomFormatting_Precision
        {
            get { return namesAndValuesCustomFormatting_Precision; }
            set { namesAndValuesCustomFormatting_Precision = value; }
        }

        public bool NamesAndValuesCustomFormatting_ShowLeadingZeros
        {
            get { return bNamesAndValuesCustomFormatting_ShowLeadingZeros; }
            set { bNamesAndValuesCustomFormatting_ShowLeadingZeros = value; }
        }

        public string CustomLegendString
        {
            get { return customLegendString; }
            set { customLegendString = value; }
        }

        public bool UseCustomTooltip
        {
            get { return useCustomTooltip; }
            set { useCustomTooltip = value; }
        }

        public string CustomTooltipString
        {
            get { return customTooltipString; }
            set { customTooltipString = value; }
        }

        public string CustomLegendTextSignalId
        {
            get { return customLegendTextSignalId; }
            set { customLegendTextSignalId = value; }
        }

        public bool ShowSignalBars
        {
            get { return showSignalBars; }
            set { showSignalBars = value; }
        }

        public LegendStyle LegendStyle
        {
            get { return legendStyle; }
            set { legendStyle = value; }
        }

        public int LegendOpacity
        {
            get { return legendOpacity; }
            // Clamped to 0..100: 150 becomes 100 and -5 becomes 0.
            set { legendOpacity = Math.Max(0, Math.Min(100, value)); }
        }

        public bool UseFixedLegendColorForDigitals { get; set; }
        
        public Color LegendColorForDigitals { get; set; }

        public bool HideInvisibleSignalsWithDynamicVisibility { get; set; }

        public Color BackgroundColor
        {
            get { return backgroundColor; }
            set { backgroundColor = value; }
        }

        public ColorBlend BackColor
        {
            get { return backColor.Blend;  }
            set { backColor.Blend = value; }
        }

        public Color GridColor
        {
            get { return gridColor; }
            set { gridColor = value; }
        }

        public Color MinorGridColor
        {
            get { return minorGridColor; }
            set { minorGridColor = value; }
        }

        public Color AxisColor
        {
            get { return axisColor; }
            set { axisColor = value; }
        }

        public Color[] SignalColors
        {
            get { return signalColors; }
            set { signalColors = value; }
        }

        public Color MarkerGridColor { get; set; }
        public Color MarkerGridBackgroundColor { get; set; }
        public Color MarkerGridHeaderTextColor { get; set; }
        public Color MarkerGridFocusedBackgroundColor { get; set; }
        public Color MarkerGridFocusedTextColor { get; set; }
        public int MarkerGridFocusedTextColorMode { get; set; }
        public ScaledFont ScaledMarkerGridFont { get; set; }

        /// <summary>
        /// Fixed number of signal color slots; LoadFromRegistry allocates this many and
        /// SaveToRegistry writes the same count.
        /// </summary>
        public static int NrSignalColors
        {
            get
            {
                return nrSignalColors;
            }
        }

        public ScaledFont ScaledAxisFont
        {
            get { return scaledAxisFont; }
            set { scaledAxisFont = value; }
        }

        public ScaledFont ScaledLegendFont
        {
            get { return scaledLegendFont; }
            set { scaledLegendFont = value; }
        }

        public ScaledFont ScaledTextFont
        {
            get { return scaledTextFont; }
            set { scaledTextFont = value; }
        }

        public TimeSpan MaxIdleTime
        {
            get { return maxIdleTime; }
            set { maxIdleTime = value; }
        }

        public TimeSpan UpdateTime
        {
            get { return timerInterval; }
            set
            {
                // Truncates to whole milliseconds, rounds down to a multiple of 50 and enforces a
                // 50 ms floor. For example, 123 ms becomes 100 ms, 30 ms becomes 50 ms, and any
                // negative value also becomes 50 ms.
                int totalMilliseconds = (int)value.TotalMilliseconds;
                timerInterval = TimeSpan.FromMilliseconds(Math.Max(50, totalMilliseconds / 50 * 50));
            }
        }

        public bool ShowDigitalOnTop
        {
            get { return showDigitalOnTop; }
            set { showDigitalOnTop = value; }
        }

        public bool ShowGridLines
        {
            get { return showGridLines; }
            set { showGridLines = value; }
        }


        public bool ShowGripper
        {
            get { return showGripper; }
            set { showGripper = value; }
        }

        public bool ShowYAxis
        {
            get { return showYAxis; }
            set { showYAxis = value; }
        }

        public bool ShowColorAxis
        {
            get { return showColorAxis; }
            set { showColorAxis = value; }
        }

        public MarkerGridVisibility MarkerGridVisibility
        {
            get { return markerGridVis; }
            set { markerGridVis = value; }
        }

        public bool AttachMarkersToXAxis
        {
            get { return attachMarkers; }
            set { attachMarkers = value; }
        }

        public bool AnchorMarkersOnLeftRightPosition
        {
            get { return anchorMarkersOnLeftRightPosition; }
            set { anchorMarkersOnLeftRightPosition = value; }
        }

        public bool ShowVisibleIcons
        {
            get { return showVisibleIcons; }
            set { showVisibleIcons = value; }
        }

        public bool AllowTextOverlap
        {
            get { return allowTextOverlap; }
            set { allowTextOverlap = value; }
        }
        
        public bool DisableYAxes
        {
            get { return bDisableYAxes; }
            set { bDisableYAxes = value; }
        }

        public bool SetLastKnownTime
        {
            get { return bSetLastKnownTime; }
            set { bSetLastKnownTime = value; }
        }

        public bool AlwaysShowXAxis
        {
            get { return bAlwaysShowXAxis; }
            set { bAlwaysShowXAxis = value; }
        }

        public PrefGraphMan Clone()
        {
            return (PrefGraphMan)(CloneHelper.Clone(this));
        }

        /// <summary>
        /// Load options from registry
        /// </summary>
        public void LoadFromRegistry()
        {
            // Dark defaults apply only to Plr without Analyzer: black background, light gray axis
            // and the dark signal palette. HdMode has no effect on this choice.
            IProfiler p = Util.profiler;
            bool bThemeHasDarkBackground = PlrMode && !AnalyzerMode;

            DrawMode = (SmoothingMode)p.ReadProfileInt(section, "DrawMode", (int)SmoothingMode.HighQuality);

            // The stored value goes through the LayoutType setter, so an invalid int becomes
            // RightToLeft before it is used.
            LayoutType = (LayoutType)p.ReadProfileInt(section, "LayoutType", (int)LayoutType.RightToLeft);
            // LayoutMode's default must be set before LayoutMode loads, so a section without
            // LayoutMode data falls back to the plain LayoutType key. LayoutType is then taken
            // back from LayoutMode.DefaultValue after the load and passes the setter's range check
            // again.
            LayoutMode.DefaultValue = (int)LayoutType;
            LayoutMode.LoadFromRegistry(section);
            LayoutType = (LayoutType)(int)LayoutMode.DefaultValue;
            
            ShowToolbar = p.ReadProfileBool(section, "ShowToolbar", true);

            // Falls back to whatever the property holds at call time, which is false on a fresh
            // instance.
            UseCustomTooltip = p.ReadProfileBool(section, "UseCustomTooltip", UseCustomTooltip);
            CustomLegendString = p.ReadProfileString(section, "CustomLegendString", "%n");
            CustomTooltipString = p.ReadProfileString(section, "CustomTooltipString", "%c1\r\n%c2");
            LegendStyle = (LegendStyle) p.ReadProfileInt(section, "LegendStyle", (int)LegendStyle.Transparent);
            // The stored opacity goes through the clamping setter, so a stored 250 loads as 100.
            LegendOpacity = p.ReadProfileInt(section, "LegendOpacity", 75);
            UseFixedLegendColorForDigitals = p.ReadProfileBool(section, "UseFixedLegendColorForDigitals", false);
            LegendColorForDigitals = p.ReadProfileColor(section, "LegendColorForDigitals", Color.Black);
            HideInvisibleSignalsWithDynamicVisibility = p.ReadProfileBool(section, "HideInvisibleSignalsWithDynamicVisibility", false);

            // In AnalyzerMode signal bars are off and the key is never read, because &&
            // short-circuits. SaveToRegistry still writes whatever the property holds.
            ShowSignalBars = !AnalyzerMode && p.ReadProfileBool(section, "ShowSignalBars", true);

            ShowDigitalOnTop = p.ReadProfileBool(section, "ShowDigitalOnTop", false);

            ShowGridLines = p.ReadProfileBool(section, "ShowGridLines", true);
            ShowGripper = p.ReadProfileBool(section, "ShowGripper", true);
            ShowYAxis = p.ReadProfileBool(section, "ShowYAxis", true);
            ShowColorAxis = p.ReadProfileBool(section, "ShowColorAxis", true);
            AttachMarkersToXAxis = p.ReadProfileBool(section, "AttachMarkersToXAxis", true);
            AnchorMarkersOnLeftRightPosition = p.ReadProfileBool(section, "AnchorMarkersOnLeftRightPosition", false);
            // Falls back to the true set in the constructor, or to the current value after an
            // earlier load.
            ShowVisibleIcons = p.ReadProfileBool(section, "ShowVisibleIcons", ShowVisibleIcons);
            AllowTextOverlap = p.ReadProfileBool(section, "AllowTextOverlap", true);
            DisableYAxes = p.ReadProfileBool(section, "DisableYAxes", false);

            SetLastKnownTime = p.ReadProfileBool(section, "SetLastKnownTime", false);
            AlwaysShowXAxis = p.ReadProfileBool(section, "AlwaysShowXAxis", true);

            // A single color with its own key, separate from the BackColor blend read below.
            BackgroundColor = p.ReadProfileColor(section, "BackgroundColor", bThemeHasDarkBackground ? Color.Black : SystemColors.Control);

            // GraphColor stores the blend as a string. A missing or empty value leads to the
            // built-in default below.
            string blendString = (string)p.ReadProfileObject(section, "GraphColor", string.Empty);
            if (string.IsNullOrEmpty(blendString)) {
                // no BackColor stored
                BackColor = new ColorBlend(2);
                // Two stops at positions 0 and 1 with the same color give a uniform fill: black
                // for the dark theme and white otherwise.
                BackColor.Positions[0] = 0;
                BackColor.Positions[1] = 1;
                if (bThemeHasDarkBackground) {
                    BackColor.Colors[1] = BackColor.Colors[0] = Color.Black;
                }
                else {
                    BackColor.Colors[1] = BackColor.Colors[0] = Color.White;
                }
            }
            else {
                // A non-empty string is parsed with ColorBlendConverter, the same class whose
                // ConvertToString produces it in SaveToRegistry.
                BackColor = ColorBlendConverter.ConvertFromString(blendString);
            }

            GridColor = p.ReadProfileColor(section, "GridColor", Color.LightGray);
            // The minor grid defaults to light gray with alpha 150.
            MinorGridColor = p.ReadProfileColor(section, "MinorGridColor", Color.FromArgb(150, Color.LightGray));
            AxisColor = p.ReadProfileColor(section, "AxisColor", bThemeHasDarkBackground ? Color.LightGray : Color.Black);

            // AnalyzerMode forces AlwaysOpen without reading the key. Otherwise the stored value
            // wins, defaulting to WhenDataLoaded in HdMode and WhenFileOpened elsewhere. Saving in
            // AnalyzerMode therefore writes AlwaysOpen to this section.
            MarkerGridVisibility = (MarkerGridVisibility)(AnalyzerMode ? (int)MarkerGridVisibility.AlwaysOpen : p.ReadProfileInt(section, "MarkerGridVisibility", (HdMode ? (int)MarkerGridVisibility.WhenDataLoaded : (int)MarkerGridVisibility.WhenFileOpened)));
            // Each marker grid key defaults to the value already in its property, which on a fresh
            // instance is the constructor's seed.
            MarkerGridBackgroundColor = p.ReadProfileColor(section, "MarkerGridBackgroundColor", MarkerGridBackgroundColor);
            MarkerGridHeaderTextColor = p.ReadProfileColor(section, "MarkerGridHeaderTextColor", MarkerGridHeaderTextColor);
            MarkerGridColor = p.ReadProfileColor(section, "MarkerGridColor", MarkerGridColor);
            MarkerGridFocusedBackgroundColor = p.ReadProfileColor(section, "MarkerGridFocusedBackgroundColor", MarkerGridFocusedBackgroundColor);
            MarkerGridFocusedTextColor = p.ReadProfileColor(section, "MarkerGridFocusedTextColor", MarkerGridFocusedTextColor);
            MarkerGridFocusedTextColorMode = p.ReadProfileInt(section, "MarkerGridFocusedTextColorMode", MarkerGridFocusedTextColorMode);
            ScaledMarkerGridFont.LoadFromRegistry(p, section, "MarkerGridFont");

            
            // Every load replaces any earlier array with a fresh 16-slot one. Each slot has its
            // own key and a default chosen by theme, and slot 13's defaults repeat slot 0's in
            // both themes.
            SignalColors = new Color[NrSignalColors];
            SignalColors[0] = p.ReadProfileColor(section, "SignalColor_0", Color.FromArgb(bThemeHasDarkBackground ? -10197761 : -16776961));
            SignalColors[1] = p.ReadProfileColor(section, "SignalColor_1", Color.FromArgb(bThemeHasDarkBackground ? -39836 : -65536));
            SignalColors[2] = p.ReadProfileColor(section, "SignalColor_2", Color.FromArgb(bThemeHasDarkBackground ? -10158236 : -16744448));
            SignalColors[3] = p.ReadProfileColor(section, "SignalColor_3", Color.FromArgb(bThemeHasDarkBackground ? -156 : -8355840));
            SignalColors[4] = p.ReadProfileColor(section, "SignalColor_4", Color.FromArgb(bThemeHasDarkBackground ? -39681 : -8388480));
            SignalColors[5] = p.ReadProfileColor(section, "SignalColor_5", Color.FromArgb(bThemeHasDarkBackground ? -10158081 : -16744320));
            SignalColors[6] = p.ReadProfileColor(section, "SignalColor_6", Color.FromArgb(bThemeHasDarkBackground ? -3618616 : -8355712));
            SignalColors[7] = p.ReadProfileColor(section, "SignalColor_7", Color.FromArgb(bThemeHasDarkBackground ? -13487412 : -16777012));
            SignalColors[8] = p.ReadProfileColor(section, "SignalColor_8", Color.FromArgb(bThemeHasDarkBackground ? -13448142 : -16724992));
            SignalColors[9] = p.ReadProfileColor(section, "SignalColor_9", Color.FromArgb(bThemeHasDarkBackground ? -3395022 : -3407872));
            SignalColors[10] = p.ReadProfileColor(section, "SignalColor_10", Color.FromArgb(bThemeHasDarkBackground ? -13447988 : -16724788));
            SignalColors[11] = p.ReadProfileColor(section, "SignalColor_11", Color.FromArgb(bThemeHasDarkBackground ? -3394868 : -3407668));
            SignalColors[12] = p.ReadProfileColor(section, "SignalColor_12", Color.FromArgb(bThemeHasDarkBackground ? -3355598 : -3355648));
            SignalColors[13] = p.ReadProfileColor(section, "SignalColor_13", Color.FromArgb(bThemeHasDarkBackground ? -10197761 : -16776961));
            SignalColors[14] = p.ReadProfileColor(section, "SignalColor_14", Color.FromArgb(bThemeHasDarkBackground ? -10158236 : -16711936));
            SignalColors[15] = p.ReadProfileColor(section, "SignalColor_15", Color.FromArgb(bThemeHasDarkBackground ? -39836 : -65536));
                                                                                                                  
            scaledAxisFont.LoadFromRegistry(p, section, "AxisFont");
            scaledLegendFont.LoadFromRegistry(p, section, "LegendFont");
            scaledTextFont.LoadFromRegistry(p, section, "TextFont");
            // Stored in whole seconds, with a default of 300.
            MaxIdleTime = TimeSpan.FromSeconds(p.ReadProfileInt(section, "MaxIdleTime", 300));
            // Stored in milliseconds and passed through the UpdateTime setter, so a stored 70
            // loads as 50 ms.
            UpdateTime = TimeSpan.FromMilliseconds(p.ReadProfileInt(section, "UpdateTime", 50));
            
            // Assigned to the backing fields directly, without going through any setter.
            namesAndValuesCustomFormatting_Precision = p.ReadProfileInt(section, "Precision", 3);
            namesAndValuesCustomFormatting_Width = p.ReadProfileInt(section, "Width", 0);
            bNamesAndValuesCustomFormatting_ShowLeadingZeros = p.ReadProfileBool(section, "ShowLeadingZeros", false);
            // -1 marks a missing LegendFormat key. Only in that case is ShowValuesInLegend read,
            // as an int, with NamesAndValuesWithDefaultFormatting as its default.
            int defaultLegendFormat = p.ReadProfileInt(section, "LegendFormat", -1);
            LegendFormat = (LegendFormat)(defaultLegendFormat == -1 ? p.ReadProfileInt(section, "ShowValuesInLegend", (int) LegendFormat.NamesAndValuesWithDefaultFormatting) : defaultLegendFormat);
        }


        /// <summary>
        /// Save options to registry.
        /// </summary>
        public void SaveToRegistry()
        {
            // Uses the same section and key names that LoadFromRegistry reads. If a key is renamed
            // on only one side, that value falls back to its default on the next load.
            IProfiler p = Util.profiler;
            p.WriteProfileInt(section, "DrawMode", (int)DrawMode);

            // Layout is saved only through LayoutMode. No separate LayoutType key is written,
            // although LoadFromRegistry reads one as LayoutMode's default.
            LayoutMode.SaveToRegistry(section);

            p.WriteProfileBool(section, "ShowToolbar", ShowToolbar);

            // Both legend keys are written: LegendFormat as the int, and ShowValuesInLegend as
            // true only for NamesAndValuesWithDefaultFormatting. LoadFromRegistry uses
            // LegendFormat first and reads ShowValuesInLegend only when LegendFormat is missing.
            p.WriteProfileInt(section, "LegendFormat", (int) LegendFormat);
            p.WriteProfileBool(section, "ShowValuesInLegend", LegendFormat == LegendFormat.NamesAndValuesWithDefaultFormatting);
            p.WriteProfileBool(section, "UseCustomTooltip", UseCustomTooltip);
            p.WriteProfileString(section, "CustomLegendString", CustomLegendString);
            p.WriteProfileString(section, "CustomTooltipString", CustomTooltipString);
            p.WriteProfileInt(section, "LegendStyle", (int) LegendStyle);
            p.WriteProfileInt(section, "LegendOpacity", LegendOpacity);
            p.WriteProfileBool(section, "UseFixedLegendColorForDigitals", UseFixedLegendColorForDigitals);
            p.WriteProfileColor(section, "LegendColorForDigitals", LegendColorForDigitals);
            p.WriteProfileBool(section, "HideInvisibleSignalsWithDynamicVisibility", HideInvisibleSignalsWithDynamicVisibility);

            p.WriteProfileBool(section, "ShowSignalBars", ShowSignalBars);

            p.WriteProfileBool(section, "ShowDigitalOnTop", ShowDigitalOnTop);

            p.WriteProfileBool(section, "ShowGridLines", ShowGridLines);
            p.WriteProfileBool(section, "ShowGripper", ShowGripper);
            p.WriteProfileBool(section, "ShowYAxis", ShowYAxis);
            p.WriteProfileBool(section, "ShowColorAxis", ShowColorAxis);
            p.WriteProfileBool(section, "AnchorMarkersOnLeftRightPosition", AnchorMarkersOnLeftRightPosition);
            p.WriteProfileBool(section, "AttachMarkersToXAxis", AttachMarkersToXAxis);
            p.WriteProfileBool(section, "ShowVisibleIcons", ShowVisibleIcons);
            p.WriteProfileBool(section, "AllowTextOverlap", AllowTextOverlap);
            p.WriteProfileBool(section, "DisableYAxes", DisableYAxes);
            p.WriteProfileBool(section, "SetLastKnownTime", SetLastKnownTime);
            p.WriteProfileBool(section, "AlwaysShowXAxis", AlwaysShowXAxis);


            p.WriteProfileColor(section, "BackgroundColor", BackgroundColor);
            // The blend is turned into a string under GraphColor, the key that LoadFromRegistry
            // parses back.
            p.WriteProfileObject(section, "GraphColor", ColorBlendConverter.ConvertToString(BackColor));
            p.WriteProfileColor(section, "GridColor", GridColor);
            p.WriteProfileColor(section, "MinorGridColor", MinorGridColor);
            p.WriteProfileColor(section, "AxisColor", AxisColor);

            p.WriteProfileInt(section, "MarkerGridVisibility", (int)MarkerGridVisibility);
            p.WriteProfileColor(section, "MarkerGridBackgroundColor", MarkerGridBackgroundColor);
            p.WriteProfileColor(section, "MarkerGridHeaderTextColor", MarkerGridHeaderTextColor);
            p.WriteProfileColor(section, "MarkerGridColor", MarkerGridColor);
            p.WriteProfileColor(section, "MarkerGridFocusedBackgroundColor", MarkerGridFocusedBackgroundColor);
            p.WriteProfileColor(section, "MarkerGridFocusedTextColor", MarkerGridFocusedTextColor);
            p.WriteProfileInt(section, "MarkerGridFocusedTextColorMode", MarkerGridFocusedTextColorMode);
            ScaledMarkerGridFont.SaveToRegistry(p, section, "MarkerGridFont");

            // Requires SignalColors to be allocated, which LoadFromRegistry does. On an instance
            // that was never loaded the array is still null.
            p.WriteProfileColor(section, "SignalColor_0", SignalColors[0]);
            p.WriteProfileColor(section, "SignalColor_1", SignalColors[1]);
            p.WriteProfileColor(section, "SignalColor_2", SignalColors[2]);
            p.WriteProfileColor(section, "SignalColor_3", SignalColors[3]);
            p.WriteProfileColor(section, "SignalColor_4", SignalColors[4]);
            p.WriteProfileColor(section, "SignalColor_5", SignalColors[5]);
            p.WriteProfileColor(section, "SignalColor_6", SignalColors[6]);
            p.WriteProfileColor(section, "SignalColor_7", SignalColors[7]);
            p.WriteProfileColor(section, "SignalColor_8", SignalColors[8]);
            p.WriteProfileColor(section, "SignalColor_9", SignalColors[9]);
            p.WriteProfileColor(section, "SignalColor_10", SignalColors[10]);
            p.WriteProfileColor(section, "SignalColor_11", SignalColors[11]);
            p.WriteProfileColor(section, "SignalColor_12", SignalColors[12]);
            p.WriteProfileColor(section, "SignalColor_13", SignalColors[13]);
            p.WriteProfileColor(section, "SignalColor_14", SignalColors[14]);
            p.WriteProfileColor(section, "SignalColor_15", SignalColors[15]);

            scaledAxisFont.SaveToRegistry(p, section, "AxisFont");
            scaledLegendFont.SaveToRegistry(p, section, "LegendFont");
            scaledTextFont.SaveToRegistry(p, section, "TextFont");
            // Truncated to whole seconds, so 90.7 s is stored as 90.
            p.WriteProfileInt(section, "MaxIdleTime", (int)MaxIdleTime.TotalSeconds);
            p.WriteProfileInt(section, "UpdateTime", (int)UpdateTime.TotalMilliseconds);

            // Written from the backing fields, matching the direct field assignments in
            // LoadFromRegistry.
            p.WriteProfileInt(section, "Precision", namesAndValuesCustomFormatting_Precision);
            p.WriteProfileInt(section, "Width", namesAndValuesCustomFormatting_Width);
            p.WriteProfileBool(section, "ShowLeadingZeros", bNamesAndValuesCustomFormatting_ShowLeadingZeros);
        }
    }
}
