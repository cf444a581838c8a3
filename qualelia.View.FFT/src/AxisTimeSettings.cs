/*
 * Holds the persisted settings of the time axis: notation, position, min and max, the manual plane
 * count, time range and signal range, dynamic autoscale, hidden state and axis time type. Values
 * move between the registry section AxisTime, an XML element of the same name, clones and
 * comparisons. The constructor seeds the fields from the registry, so XML loading and Clone
 * overwrite an object that is already filled. XML reading and writing go through virtual Internal
 * methods, which lets subclasses add elements inside the same AxisTime element.
 */
using System.Xml;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    public class AxisTimeSettings : MainRegistrySettings
    {
        private const string section = "AxisTime";

        public const double DEF_MIN = 1.0;
        public const double DEF_MAX = 2.0;

        #region properties
        public Notation notation;
        public Position prefPosition;
        /// <summary>
        /// The constructor forces this to Linear, and none of the registry, XML, Clone or
        /// EqualsNotOverride methods here read or write it.
        /// </summary>
        public ScaleType scaleType;
        public double min;
        public double max;
        public AxisTimeType axisTimeType;

        public int manualNrPlanes;
        public bool manualNrPlanesAutomatic;
        public int manualTimeRangeMs;
        public double manualSortingSignalRange;
        public const int DefaultManualNrPlanes = 50;
        /// <summary>
        /// 10 * 1000 ms, that is 10 seconds.
        /// </summary>
        public const int DefaultManualTimeRangeMs = 10 * 1000;
        public const double DefaultManualSignalRange = 100.0;
        public bool dynamicAutoscale;
        public bool hidden;
        #endregion

        public AxisTimeSettings(FFTView.ViewMode mode)
            : base(mode)
        {
            LoadFromRegistry();
            scaleType = ScaleType.Linear;
        }

        public void LoadFromRegistry()
        {
            notation = (Notation)Profiler.ReadProfileInt(section, "notation", (int)Notation.TWO);
            prefPosition = (Position)Profiler.ReadProfileInt(section, "position", (int)Position.Bottom);

            min = Profiler.ReadProfileDouble(section, "min", DEF_MIN);
            max = Profiler.ReadProfileDouble(section, "max", DEF_MAX);

            manualNrPlanes = Profiler.ReadProfileInt(section, "manualNrPlanes", DefaultManualNrPlanes);      // magic number
            // The key is spelled "manuel" in every registry and XML read and write, so stored
            // values are found only under that spelling.
            manualNrPlanesAutomatic = Profiler.ReadProfileBool(section, "manuelNrPlanesAutomatic", true);
            manualTimeRangeMs = Profiler.ReadProfileInt(section, "manualTimeRangeMs", DefaultManualTimeRangeMs);      // magic number
            manualSortingSignalRange = Profiler.ReadProfileDouble(section, "manualSignalRange", DefaultManualSignalRange);    // magic number

            dynamicAutoscale = Profiler.ReadProfileBool(section, "dynamicAutoscale", false);
            axisTimeType = (AxisTimeType)Profiler.ReadProfileInt(section, "axisTimeType", (int)AxisTimeType.Time);
            // The hidden flag is not kept in the registry; it starts false and only XML restores
            // it.
            hidden = false;
        }

        public void SaveToRegistry()
        {
            Profiler.WriteProfileInt(section, "notation", (int)notation);
            Profiler.WriteProfileInt(section, "position", (int)prefPosition);
            Profiler.WriteProfileDouble(section, "min", min);
            Profiler.WriteProfileDouble(section, "max", max);

            Profiler.WriteProfileDouble(section, "manualNrPlanes", manualNrPlanes);
            Profiler.WriteProfileBool(section, "manuelNrPlanesAutomatic", manualNrPlanesAutomatic);
            Profiler.WriteProfileDouble(section, "manualTimeRangeMs", manualTimeRangeMs);
            Profiler.WriteProfileDouble(section, "manualSignalRange", manualSortingSignalRange);
            Profiler.WriteProfileBool(section, "dynamicAutoscale", dynamicAutoscale);
            Profiler.WriteProfileInt(section, "axisTimeType", (int)axisTimeType);
        }

        public static AxisTimeSettings LoadFromXml(FFTView.ViewMode mode, XmlNode node)
        {
            // Expects the parent node and steps into its AxisTime child, the element that
            // SaveToXml writes.
            node = node[section];
            AxisTimeSettings settings = new AxisTimeSettings(mode);
            settings.LoadFromXmlInternal(node);
            return settings;
        }

        /// <summary>
        /// Most fallbacks are the registry values already loaded. However, manuelNrPlanesAutomatic,
        /// manualSignalRange, dynamicAutoscale, hidden and axisTimeType fall back to fixed
        /// defaults, so a missing element resets them instead of keeping the registry value.
        /// </summary>
        protected virtual void LoadFromXmlInternal(XmlNode node)
        {
            notation = (Notation)XmlHelper.LoadElementInt(node, "notation", (int)notation);
            prefPosition = (Position)XmlHelper.LoadElementInt(node, "position", (int)prefPosition);

            min = XmlHelper.LoadElementDouble(node, "min", min);
            max = XmlHelper.LoadElementDouble(node, "max", max);

            manualNrPlanes = XmlHelper.LoadElementInt(node, "manualNrPlanes", manualNrPlanes);
            manualNrPlanesAutomatic = XmlHelper.LoadElementBool(node, "manuelNrPlanesAutomatic", true);
            manualTimeRangeMs = XmlHelper.LoadElementInt(node, "manualTimeRangeMs", manualTimeRangeMs);
            manualSortingSignalRange = XmlHelper.LoadElementDouble(node, "manualSignalRange", DefaultManualSignalRange);

            dynamicAutoscale = XmlHelper.LoadElementBool(node, "dynamicAutoscale", false);
            hidden = XmlHelper.LoadElementBool(node, "hidden", false);
            axisTimeType = (AxisTimeType)XmlHelper.LoadElementInt(node, "axisTimeType", (int)AxisTimeType.Time);
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement(section);
            // The subclass hook runs between the start and end tags, so any added elements land
            // inside AxisTime.
            SaveToXmlInternal(xmlOut);
            xmlOut.WriteEndElement();
        }

        protected virtual void SaveToXmlInternal(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "notation", (int)notation);
            XmlHelper.AddElement(xmlOut, "position", (int)prefPosition);
            XmlHelper.AddElement(xmlOut, "min", min);
            XmlHelper.AddElement(xmlOut, "max", max);

            XmlHelper.AddElement(xmlOut, "manualNrPlanes", manualNrPlanes);
            XmlHelper.AddElement(xmlOut, "manuelNrPlanesAutomatic", manualNrPlanesAutomatic);
            XmlHelper.AddElement(xmlOut, "manualTimeRangeMs", manualTimeRangeMs);
            XmlHelper.AddElement(xmlOut, "manualSignalRange", manualSortingSignalRange);
            XmlHelper.AddElement(xmlOut, "dynamicAutoscale", dynamicAutoscale);
            XmlHelper.AddElement(xmlOut, "hidden", hidden);
            XmlHelper.AddElement(xmlOut, "axisTimeType", (int)axisTimeType);
        }

        public AxisTimeSettings Clone()
        {
            // The new object first loads the registry and sets Linear, then the initializer
            // overwrites each persisted field, so registry values never leak into the copy and
            // scaleType stays Linear.
            return new AxisTimeSettings(Mode)
            {
                notation = notation,
                prefPosition = prefPosition,
                min = min,
                max = max,

                manualNrPlanes = manualNrPlanes,
                manualNrPlanesAutomatic = manualNrPlanesAutomatic,
                manualTimeRangeMs = manualTimeRangeMs,
                manualSortingSignalRange = manualSortingSignalRange,
                dynamicAutoscale = dynamicAutoscale,
                hidden = hidden,
                axisTimeType = axisTimeType
            };
        }

        /// <summary>
        /// Returns false at the first differing field. Comparison uses !=, so a NaN min or max
        /// makes settings unequal even to their own clone; scaleType is not compared.
        /// </summary>
        public bool EqualsNotOverride(AxisTimeSettings other)
        {
            if (notation != other.notation)
                return false;
            if (prefPosition != other.prefPosition)
                return false;
            if (min != other.min)
                return false;
            if (max != other.max)
                return false;
            if (manualNrPlanes != other.manualNrPlanes)
                return false;
            if (manualNrPlanesAutomatic != other.manualNrPlanesAutomatic)
                return false;
            if (manualTimeRangeMs != other.manualTimeRangeMs)
                return false;
            if (manualSortingSignalRange != other.manualSortingSignalRange)
                return false;
            if (hidden != other.hidden)
                return false;
            if (axisTimeType != other.axisTimeType)
                return false;
            if (dynamicAutoscale != other.dynamicAutoscale)
                return false;

            return true;
        }
    }
}
