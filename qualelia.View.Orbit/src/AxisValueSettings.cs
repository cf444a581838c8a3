/*
 * Holds the display settings of one value axis in an orbit view and moves them between a shared
 * profile section and XML. A new instance first creates dynamicMin and dynamicMax, then lets
 * LoadFromRegistry fill fields from the profile, and only then sets name, min, max and
 * dynamicZeroLabel, so profile values act as defaults for everything except those four.
 * LoadFromXml builds on that: it constructs an instance and then overrides each field with its XML
 * element, keeping the constructor's value where an element is missing. SaveToXml and
 * SaveToRegistry write the same keys back for the next load.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using qualelia.View.Utility;
using System.Xml;
using qualelia.View.Utility.UserStrings.UI;

namespace qualelia.View.Orbit
{
    class AxisValueSettings : RegistrySettings
    {
        /// <summary>
        /// The section is a constant, so every axis reads and writes the same profile keys;
        /// whatever SaveToRegistry stored last becomes the default for every axis created
        /// afterwards.
        /// </summary>
        const string section = "AxisValue";
        
        public Notation notation;
        public Position prefPosition;
        public DynValueSettings dynamicZeroLabel;
        public ScalingMode mode;
        /// <summary>
        /// DEF_MIN and DEF_MAX are the starting min and max and the fallback default values of
        /// dynamicMin and dynamicMax.
        /// </summary>
        const double DEF_MIN = -1;
        public double min;
        const double DEF_MAX = 1;
        public double max;

        public DynValueSettings dynamicMin;
        public DynValueSettings dynamicMax;

        #region zeroCirclePercentage

        /// <summary>
        /// The default depends on the view mode: 0 for Orbit, 33 for any other mode.
        /// </summary>
        public double minCirclePercentage;

        public const double minCirclePercentageDefault_Cycle = 33;

        public const double minCirclePercentageDefault_Orbit = 0;

        /// <summary>
        /// Reads the inherited Mode, so the fallback in LoadFromRegistry follows the view mode of
        /// this instance.
        /// </summary>
        private double MinCirclePercentageDefault
        {
            get
            {
                return GetMinCirclePercentageDefault(Mode);
            }
        }

        public static double GetMinCirclePercentageDefault(OrbitView.ViewMode m)
        {
            // Only Orbit is matched; every other ViewMode value, including any added later to the
            // enum, falls to the cycle default of 33.
            switch (m)
            {
                case OrbitView.ViewMode.Orbit: return minCirclePercentageDefault_Orbit;
                default: return minCirclePercentageDefault_Cycle;
            }
        }
        #endregion

        public bool bShowMinMax;
        public string name;
        public bool bLabelZero;

        public int decimalPlaces;


        public bool Flipped;
        public bool ShowAxis;
        public bool MainAxis;
        public BaseAxisAutoscaleType BaseAxisAutoscaleType;
        public bool ShowFullCircle;

        #region Public properties
        /// <summary>
        /// Starts as an empty UserString so LoadFromRegistry can use its current Content and
        /// UseDictionary as fallbacks when the keys are missing.
        /// </summary>
        public UserString CustomLabel { get; set; } = UserString.FromString("");

        #endregion Public properties

        /// <summary>
        /// Delegates with a generated name, e.g. number 3 gives the ValueSmallCapital resource text
        /// followed by " 3".
        /// </summary>
        public AxisValueSettings(int number, bool bMainAxis, OrbitView.ViewMode mode) : 
            this(CreateName(number), bMainAxis, mode)
        { }
        public AxisValueSettings(string name, bool bMainAxis, OrbitView.ViewMode mode) :
            base(mode)
        {
            // dynamicMin and dynamicMax must exist before LoadFromRegistry runs, because it
            // assigns their DefaultValue and would otherwise hit null references.
            MainAxis = bMainAxis;
            dynamicMin = new DynValueSettings(DEF_MIN);
            dynamicMax = new DynValueSettings(DEF_MAX);
			
			LoadFromRegistry();
            // Overwrites the name LoadFromRegistry just read, and min and max are reset to -1 and
            // 1, so the profile never decides these three fields.
            this.name = name;
            min = DEF_MIN;
            max = DEF_MAX;

            // Created after the profile load and never read from the profile, so the zero label
            // default is always 0 unless XML supplies one.
            dynamicZeroLabel = new DynValueSettings(0);
        }

        #region name
        public static string CreateName(List<AxisValueSettings> axisValueSettings)
        {
            //create a unique name
            string s = string.Empty;
            // Starts at Count + 1 and counts upward until the name is unused; the IsNullOrEmpty
            // test makes the loop run at least once. Example: two axes named with 1 and 3 give a
            // first try of 3, which exists, so the name with 4 is returned.
            int number = axisValueSettings.Count + 1;
            while (String.IsNullOrEmpty(s) || (NameExists(axisValueSettings, s)))
            {
                s = CreateName(number);
                number++;
            }
            return s;
        }
        public static string CreateName(int number)
        {
            return Properties.Resources.ValueSmallCapital + " " + number.ToString();
        }
        public static bool NameExists(List<AxisValueSettings> axisValueSettings, string name)
        {
            // Linear scan with string equality, which compares ordinally and case-sensitively.
            foreach (AxisValueSettings avs in axisValueSettings)
            {
                if (avs.name == name) { return true; }
            }
            return false;
        }
        #endregion

        #region Properties
        #region Color Style
        public AxisValueColorStyle ColorStyle { get; set; }
        #endregion Color Style

        #region Label
        /// <summary>
        /// Property for getting and setting the value retrieval setting if the tag name or unit should be displayed.
        /// </summary>
        public AxisValueLabelType LabelType { get; set; }
        #endregion Label

        #region Custom Color
        /// <summary>
        /// Property that holds the custom color preset index that is used to draw the value
        /// </summary>
        public int CustomColorIndex { get; set; }
        #endregion Custom Color

        #endregion Properties

        public override string ToString()
        {
            return name;
        }

        #region RegistrySettings
        /// <summary>
        /// Load the settings from registry(if possible)
        /// </summary>
        public void LoadFromRegistry()
        {
            // Enums are stored as integers and cast back without range checks, so any stored
            // integer becomes the enum value as it is.
            notation = (Notation)Profiler.ReadProfileInt(section, "notation", 1);
            prefPosition = (Position)Profiler.ReadProfileInt(section, "position", 0);
            mode = (ScalingMode)Profiler.ReadProfileInt(section, "mode", 2);
            dynamicMin.DefaultValue = Profiler.ReadProfileDouble(section, "dynamicMinDefaultValue", DEF_MIN);
            dynamicMax.DefaultValue = Profiler.ReadProfileDouble(section, "dynamicMaxDefaultValue", DEF_MAX);
            // The fallback comes from the mode-dependent default, e.g. 0 when the inherited Mode
            // is Orbit and nothing is stored.
            minCirclePercentage = Profiler.ReadProfileDouble(section, "zeroCirclePercentage", MinCirclePercentageDefault);
            bShowMinMax = Profiler.ReadProfileBool(section, "showMinMax", false);
            // This value is overwritten by the constructor straight after the load.
            name = Profiler.ReadProfileString(section, "name", Properties.Resources.DefaultValueAxis);
            bLabelZero = Profiler.ReadProfileBool(section, "bLabelZero", false);

            decimalPlaces = Profiler.ReadProfileInt(section, "decimalPlaces", -1);

            // A true DisplayUnit entry takes precedence: LabelType becomes Unit and the LabelType
            // key is not read. SaveToRegistry never writes DisplayUnit.
            if (Profiler.ReadProfileBool(section, "DisplayUnit", false))
            {
                LabelType = AxisValueLabelType.Unit;
            }
            else
            {
                LabelType = (AxisValueLabelType)Profiler.ReadProfileInt(section, "LabelType", (int)AxisValueLabelType.TagName);
            }
            // The fallbacks are the current label values, so missing keys leave the label as
            // initialised.
            CustomLabel.Content = Profiler.ReadProfileString(section, "customLabelText", CustomLabel.Content);
            CustomLabel.UseDictionary = Profiler.ReadProfileBool(section, "customLabelDictionary", CustomLabel.UseDictionary);
            ColorStyle = (AxisValueColorStyle)Profiler.ReadProfileInt(section, "colorStyle", (int)AxisValueColorStyle.CustomPreset);
            CustomColorIndex = Profiler.ReadProfileInt(section, "customColorIndex", 0);
            Flipped = Profiler.ReadProfileBool(section, "Flipped", false);
            ShowAxis = Profiler.ReadProfileBool(section, "ShowAxis", true);
            BaseAxisAutoscaleType = (BaseAxisAutoscaleType)Profiler.ReadProfileInt(section, "baseAxisAutoscaleType", 0);
            ShowFullCircle = Profiler.ReadProfileBool(section, "showFullCircle", true);
        }

        /// <summary>
        /// Save the settings to registry
        /// </summary>
        public void SaveToRegistry()
        {
            // Writes every key LoadFromRegistry reads except DisplayUnit; min, max and
            // dynamicZeroLabel are not kept in the profile.
            Profiler.WriteProfileInt(section, "notation", (int)notation);
            Profiler.WriteProfileInt(section, "position", (int)prefPosition);
            Profiler.WriteProfileInt(section, "mode", (int)mode);
            Profiler.WriteProfileString(section, "name", name);
            Profiler.WriteProfileBool(section, "bLabelZero", bLabelZero);
            Profiler.WriteProfileInt(section, "decimalPlaces", decimalPlaces);

            Profiler.WriteProfileInt(section, "LabelType", (int)LabelType);
            Profiler.WriteProfileString(section, "customLabelText", CustomLabel.Content);
            Profiler.WriteProfileBool(section, "customLabelDictionary", CustomLabel.UseDictionary);
            Profiler.WriteProfileInt(section, "colorStyle", (int)ColorStyle);
            Profiler.WriteProfileInt(section, "customColorIndex", CustomColorIndex);
            Profiler.WriteProfileBool(section, "Flipped", Flipped);
            Profiler.WriteProfileBool(section, "ShowAxis", ShowAxis);
            Profiler.WriteProfileDouble(section, "dynamicMinDefaultValue", dynamicMin.DefaultValue);
            Profiler.WriteProfileDouble(section, "dynamicMaxDefaultValue", dynamicMax.DefaultValue);
            Profiler.WriteProfileDouble(section, "zeroCirclePercentage", minCirclePercentage);
            Profiler.WriteProfileBool(section, "showMinMax", bShowMinMax);
            Profiler.WriteProfileInt(section, "baseAxisAutoscaleType", (int)BaseAxisAutoscaleType);
            Profiler.WriteProfileBool(section, "showFullCircle", ShowFullCircle);
        }
        #endregion
        #region load/save
        static public AxisValueSettings LoadFromXml(XmlNode node, OrbitView.ViewMode mode, int number)
        {
            // Read before construction because MainAxis is passed to the constructor. The
            // constructor also loads the profile, so the fallbacks below are mostly profile
            // values.
            bool bMain = XmlHelper.LoadElementBool(node, "OrbitAxis", false);
            AxisValueSettings avs = new AxisValueSettings(number, bMain, mode);
            avs.notation = (Notation)(XmlHelper.LoadElementInt(node, "notation", (int)avs.notation));
            avs.prefPosition = (Position)(XmlHelper.LoadElementInt(node, "position", (int)avs.prefPosition));
            avs.mode = (ScalingMode)(XmlHelper.LoadElementInt(node, "mode", (int)avs.mode));
            avs.min = XmlHelper.LoadElementDouble(node, "min", avs.min);
            avs.max = XmlHelper.LoadElementDouble(node, "max", avs.max);
            // Replaces the name generated from number only when the XML has a name element.
            avs.name = XmlHelper.LoadElementString(node, "name", avs.name);
            avs.bLabelZero = XmlHelper.LoadElementBool(node, "bLabelZero", avs.bLabelZero);

            avs.decimalPlaces = XmlHelper.LoadElementInt(node, "decimalPlaces", avs.decimalPlaces);

            // Each indexer returns the first child element with that name or null, so a missing
            // element keeps the constructor value: the profile default for min and max, 0 for the
            // zero label.
            if (node["dynamicZeroLabel"] != null) { avs.dynamicZeroLabel.LoadFromXml(node["dynamicZeroLabel"]); }
            if (node["dynamicMin"] != null) { avs.dynamicMin.LoadFromXml(node["dynamicMin"]); }
            if (node["dynamicMax"] != null) { avs.dynamicMax.LoadFromXml(node["dynamicMax"]); }

            // Unlike most fields, these fallbacks ignore the profile: a missing
            // zeroCirclePercentage uses the default for the view mode, and a missing showMinMax is
            // false.
            avs.minCirclePercentage = XmlHelper.LoadElementDouble(node, "zeroCirclePercentage", GetMinCirclePercentageDefault(mode));
            avs.bShowMinMax = XmlHelper.LoadElementBool(node, "showMinMax", false);

            avs.LabelType = (AxisValueLabelType)(XmlHelper.LoadElementInt(node, "LabelType", (int)avs.LabelType));

            XmlElement customLabelTextNode = node["CustomLabel"];
            if (customLabelTextNode != null) { avs.CustomLabel.LoadFromXml(customLabelTextNode); }

            avs.ColorStyle = (AxisValueColorStyle)(XmlHelper.LoadElementInt(node, "colorStyle", (int)avs.ColorStyle));
            avs.CustomColorIndex = XmlHelper.LoadElementInt(node, "customColorIndex", avs.CustomColorIndex);
            avs.Flipped = XmlHelper.LoadElementBool(node, "Flipped", avs.Flipped);
            avs.ShowAxis = XmlHelper.LoadElementBool(node, "ShowAxis", avs.ShowAxis);
            // Also falls back to fixed defaults (0 and true), not to the values loaded from the
            // profile.
            avs.BaseAxisAutoscaleType = (BaseAxisAutoscaleType)(XmlHelper.LoadElementInt(node, "baseAxisAutoscaleType", 0));

            avs.ShowFullCircle = XmlHelper.LoadElementBool(node, "showFullCircle", true);

            return avs;
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            // Writes bare child elements at the writer's current position, so the caller must open
            // and close the enclosing element. The names match those LoadFromXml looks up.
            XmlHelper.AddElement(xmlOut, "OrbitAxis", this.MainAxis);
            XmlHelper.AddElement(xmlOut, "notation", (int)notation);
            XmlHelper.AddElement(xmlOut, "position", (int)prefPosition);
            XmlHelper.AddElement(xmlOut, "mode", (int)mode);
            // min and max are written here and read back by LoadFromXml.
            XmlHelper.AddElement(xmlOut, "min", min);
            XmlHelper.AddElement(xmlOut, "max", max);
            XmlHelper.AddElement(xmlOut, "name", name);
            XmlHelper.AddElement(xmlOut, "bLabelZero", bLabelZero);

            // Each DynValueSettings gets its own wrapping element, which LoadFromXml finds by name
            // before passing it to that object's LoadFromXml.
            xmlOut.WriteStartElement("dynamicZeroLabel");
            this.dynamicZeroLabel.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();

            xmlOut.WriteStartElement("dynamicMin");
            this.dynamicMin.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();

            xmlOut.WriteStartElement("dynamicMax");
            this.dynamicMax.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();

            XmlHelper.AddElement(xmlOut, "zeroCirclePercentage", this.minCirclePercentage);
            XmlHelper.AddElement(xmlOut, "showMinMax", this.bShowMinMax);

            XmlHelper.AddElement(xmlOut, "decimalPlaces", this.decimalPlaces);
            XmlHelper.AddElement(xmlOut, "LabelType", (int)LabelType);
            // The element name passed here matches the CustomLabel lookup in LoadFromXml.
            CustomLabel.SaveToXml(xmlOut, "CustomLabel");
            XmlHelper.AddElement(xmlOut, "colorStyle", (int)ColorStyle);
            XmlHelper.AddElement(xmlOut, "customColorIndex", CustomColorIndex);
            XmlHelper.AddElement(xmlOut, "Flipped", Flipped);
            XmlHelper.AddElement(xmlOut, "ShowAxis", ShowAxis);
            XmlHelper.AddElement(xmlOut, "baseAxisAutoscaleType", (int)BaseAxisAutoscaleType);

            // Written last, but LoadFromXml finds elements by name, so their order within the
            // enclosing element is not significant on reading.
            XmlHelper.AddElement(xmlOut, "showFullCircle", ShowFullCircle);
        }
        #endregion
    }
}
