/*
 * Holds the five settings that shape a band difference curve: whether it is enabled, its reference
 * such as alarm limit or end of teach, percentage output, absolute values, and limiting to
 * exceeded limits. Instances can be copied and compared field by field, and they are persisted
 * either as XML elements or through an IProfiler section, with the same key names in both stores.
 * Loading reads every key with a default of false, or 0 for the reference, so a missing key resets
 * that field instead of keeping its prior value.
 */
using System.Xml;
using qualelia.Utilities.Interfaces;
using qualelia.Utility;

namespace cytaRio.Shared.Inspectra.CurveData
{
    public class DifferenceConfig
    {
        #region data fields
        /// <summary>
        /// Starts at AlarmLimit. The loaders overwrite it with the stored int cast back to the
        /// enum, and that cast accepts any int.
        /// </summary>
        public DifferenceReference Reference = DifferenceReference.AlarmLimit;
        public bool Enable;
        public bool EnablePercentage;
        public bool EnableAbsoluteValues;
        /// <summary>
        /// The converter reads this on its own and also as a precondition for EnableAbsoluteValues,
        /// which only takes effect while this is true.
        /// </summary>
        public bool OnlyExceededLimits;
        #endregion

        #region Methods and Functions
        // ReSharper disable once InconsistentNaming
        public virtual bool EqualsNotOverride(DifferenceConfig dc)
        {
            // Compares all five fields by value. A field added to the class must also be added
            // here, in Clone and in all four save and load methods, or copies and stored settings
            // will drop it.
            if (Enable != dc.Enable)
                return false;
            if (EnableAbsoluteValues != dc.EnableAbsoluteValues)
                return false;
            if (EnablePercentage != dc.EnablePercentage)
                return false;
            if (OnlyExceededLimits != dc.OnlyExceededLimits)
                return false;
            if (Reference != dc.Reference)
                return false;
            return true;
        }

        public virtual DifferenceConfig Clone()
        {
            // Returns a new instance with all five fields copied. Because the method is virtual, a
            // subclass can override it.
            return new DifferenceConfig()
            {
                Enable = Enable,
                EnableAbsoluteValues = EnableAbsoluteValues,
                EnablePercentage = EnablePercentage,
                OnlyExceededLimits = OnlyExceededLimits,
                Reference = Reference
            };
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "EnableBandDifference", Enable);
            XmlHelper.AddElement(xmlOut, "EnableBandDifferencePercentage", EnablePercentage);
            XmlHelper.AddElement(xmlOut, "EnableBandDifferenceAbsoluteValues", EnableAbsoluteValues);
            // The enum is written as its integer value, so renumbering DifferenceReference would
            // change the meaning of values already stored.
            XmlHelper.AddElement(xmlOut, "BandDifferenceReference", (int)Reference);
            XmlHelper.AddElement(xmlOut, "OnlyExceededLimits", OnlyExceededLimits);
        }

        public void LoadFromXml(XmlNode node)
        {
            Enable = XmlHelper.LoadElementBool(node, "EnableBandDifference", false);
            EnablePercentage = XmlHelper.LoadElementBool(node, "EnableBandDifferencePercentage", false);
            EnableAbsoluteValues = XmlHelper.LoadElementBool(node, "EnableBandDifferenceAbsoluteValues", false);
            // The cast has no range check. A missing element gives the enum value for 0, and an
            // unknown number yields a value outside the named members.
            Reference = (DifferenceReference)XmlHelper.LoadElementInt(node, "BandDifferenceReference", 0);
            OnlyExceededLimits = XmlHelper.LoadElementBool(node, "OnlyExceededLimits", false);
        }

        public void SaveToRegistry(IProfiler profiler, string section)
        {
            profiler.WriteProfileBool(section, "EnableBandDifference", Enable);
            profiler.WriteProfileBool(section, "EnableBandDifferencePercentage", EnablePercentage);
            profiler.WriteProfileBool(section, "EnableBandDifferenceAbsoluteValues", EnableAbsoluteValues);
            // Uses the same int encoding as the XML form, so a value means the same reference in
            // both stores.
            profiler.WriteProfileInt(section, "BandDifferenceReference", (int)Reference);
            profiler.WriteProfileBool(section, "OnlyExceededLimits", OnlyExceededLimits);
        }

        public void LoadFromRegistry(IProfiler profiler, string section)
        {
            Enable = profiler.ReadProfileBool(section, "EnableBandDifference", false);
            EnablePercentage = profiler.ReadProfileBool(section, "EnableBandDifferencePercentage", false);
            EnableAbsoluteValues = profiler.ReadProfileBool(section, "EnableBandDifferenceAbsoluteValues", false);
            Reference = (DifferenceReference)profiler.ReadProfileInt(section, "BandDifferenceReference", 0);
            OnlyExceededLimits = profiler.ReadProfileBool(section, "OnlyExceededLimits", false);
        }
        #endregion
    }
}
