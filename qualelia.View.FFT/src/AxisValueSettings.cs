/*
 * Holds the value-axis display settings of an FFT view and moves them between a profile store (via
 * Profiler), XML (via XmlHelper) and copies made by Clone. The constructor sets defaults and then
 * calls LoadFromRegistry, so instances built by LoadFromXml and Clone take profile values first,
 * which are then overwritten. The profile keeps only part of the state: no min, max or hidden, and
 * the manual limits only as default values. XML keeps the full state, with the manual limits and
 * percentage reference as nested elements.
 */
using System;
using cytaRio.Shared.Inspectra;
using qualelia.View.Utility;
using System.Xml;
using DisplayScaleType = qualelia.View.FFT.ScaleType;

namespace qualelia.View.FFT
{
    public class AxisValueSettings : MainRegistrySettings
    {
        /// <summary>
        /// Used both as the profile section and as the XML wrapper element that SaveToXml writes
        /// and LoadFromXml looks up.
        /// </summary>
        private const string section = "AxisValue";
        public const double DEF_MIN = -1;
        public const double DEF_MAX = 1;

        public Notation notation;
        public Position prefPosition;
        public ScaleType scaleType;
        public ScalingMode scalingMode;
        /// <summary>
        /// min and max are persisted only to XML, so they stay at DEF_MIN and DEF_MAX until an XML
        /// load sets them.
        /// </summary>
        public double min { get; set; }
        public double max { get; set; }
        public DynValueSettings minManual;
        public DynValueSettings maxManual;
        public bool hidden;
        public InspectraAmplitudeScaling amplitudeScaling;
       
        public DynValueSettings referenceForPercentage;

        public int bandNumberForBandPeak;

        /// <summary>
        /// The DynValueSettings objects must be created before LoadFromRegistry runs, because it
        /// writes into them and would hit null references otherwise.
        /// </summary>
        public AxisValueSettings(FFTView.ViewMode mode)
            : base(mode)
        {
            min = DEF_MIN;
            max = DEF_MAX;
            minManual = new DynValueSettings(DEF_MIN);
            maxManual = new DynValueSettings(DEF_MAX);
            referenceForPercentage = new DynValueSettings(1.0);
            LoadFromRegistry();
        }
        
 
        public void LoadFromRegistry()
        {
            // The enum casts do not range-check, so a stored integer that no member defines
            // becomes an undefined enum value.
            notation = (Notation)Profiler.ReadProfileInt(section, "notation", (int)Notation.Normal);
            prefPosition = (Position)Profiler.ReadProfileInt(section, "position", (int)Position.Left);
            scalingMode = (ScalingMode)Profiler.ReadProfileInt(section, "mode", (int)ScalingMode.ModeManual);
            minManual.DefaultValue = Profiler.ReadProfileDouble(section, "minManualDefaultValue", -1);
            maxManual.DefaultValue = Profiler.ReadProfileDouble(section, "maxManualDefaultValue", 1);
            scaleType = (ScaleType)Profiler.ReadProfileInt(section, "scalingType", (int)DisplayScaleType.Normal);
            amplitudeScaling = (InspectraAmplitudeScaling)Profiler.ReadProfileInt(section, "ampitudeScaling", (int)InspectraAmplitudeScaling.Peak);
            // The fallback is the 1.0 set by the constructor, used when the profile has no stored
            // value.
            referenceForPercentage.SetStatic(Profiler.ReadProfileDouble(section, "referenceForPercentage", referenceForPercentage.DefaultValue));
            bandNumberForBandPeak = Profiler.ReadProfileInt(section, "bandNumberForBandPeak", 0);
            // hidden has no profile key, so every registry load resets it to false.
            hidden = false;
        }

        /// <summary>
        /// The key strings must match those in LoadFromRegistry exactly, including
        /// "ampitudeScaling"; renaming either side makes earlier saved values unreadable.
        /// </summary>
        public void SaveToRegistry()
        {
            Profiler.WriteProfileInt(section, "notation", (int)notation);
            Profiler.WriteProfileInt(section, "position", (int)prefPosition);
            Profiler.WriteProfileInt(section, "mode", (int)scalingMode);
            Profiler.WriteProfileDouble(section, "minManualDefaultValue", minManual.DefaultValue);
            Profiler.WriteProfileDouble(section, "maxManualDefaultValue", maxManual.DefaultValue);
            Profiler.WriteProfileInt(section, "scalingType", (int)scaleType);
            Profiler.WriteProfileInt(section, "ampitudeScaling", (int)amplitudeScaling);
            Profiler.WriteProfileDouble(section, "referenceForPercentage", referenceForPercentage.DefaultValue);
            Profiler.WriteProfileInt(section, "bandNumberForBandPeak", bandNumberForBandPeak);
        }

        /// <summary>
        /// The caller passes the parent node; the lookup below selects its "AxisValue" child,
        /// matching the wrapper that SaveToXml writes.
        /// </summary>
        public static AxisValueSettings LoadFromXml(FFTView.ViewMode mode, XmlNode node)
        {
            node = node[section];
            var settings = new AxisValueSettings(mode);

            settings.LoadFromXmlInternal(node);
            return settings;
        }

        /// <summary>
        /// The first five fields fall back to their current values, which come from the profile.
        /// hidden, scaleType, amplitudeScaling and bandNumberForBandPeak fall back to fixed
        /// defaults instead.
        /// </summary>
        protected virtual void LoadFromXmlInternal(XmlNode node)
        {
            notation = (Notation)XmlHelper.LoadElementInt(node, "notation", (int)notation);
            prefPosition = (Position)XmlHelper.LoadElementInt(node, "position", (int)prefPosition);
            scalingMode = (ScalingMode)XmlHelper.LoadElementInt(node, "mode", (int)scalingMode);
            min = XmlHelper.LoadElementDouble(node, "min", min);
            max = XmlHelper.LoadElementDouble(node, "max", max);
            // NaN marks a missing element. Plain numeric limits are used only when both are
            // present. For example, manualmin=0 with no manualmax falls through to the extended
            // elements, and the 0 is ignored.
            double mmin = XmlHelper.LoadElementDouble(node, "manualmin", double.NaN);
            double mmax = XmlHelper.LoadElementDouble(node, "manualmax", double.NaN);
            if (double.IsNaN(mmin) || double.IsNaN(mmax))
            {
                // SaveToXmlInternal writes only these extended elements, so the plain form is read
                // but never written.
                minManual.LoadFromXml(node["manualMinExtended"]);
                maxManual.LoadFromXml(node["manualMaxExtended"]);
            }
            else
            {
                minManual.SetStatic(mmin);
                maxManual.SetStatic(mmax);
            }
            hidden = XmlHelper.LoadElementBool(node, "hidden", false);
            scaleType = (ScaleType)XmlHelper.LoadElementInt(node, "scalingType", (int)DisplayScaleType.Normal);
            amplitudeScaling = (InspectraAmplitudeScaling)XmlHelper.LoadElementInt(node, "amplitudeScaling", (int)InspectraAmplitudeScaling.Peak);
            referenceForPercentage.LoadFromXml(node["ReferenceForPercentage"]);
            bandNumberForBandPeak = XmlHelper.LoadElementInt(node, "BandNumberForBandPeak", 0);
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement(section);
            SaveToXmlInternal(xmlOut);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// The element order mirrors the load side, but loading looks elements up by name, so the
        /// order itself is not relied on.
        /// </summary>
        protected virtual void SaveToXmlInternal(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "notation", (int)notation);
            XmlHelper.AddElement(xmlOut, "position", (int)prefPosition);
            XmlHelper.AddElement(xmlOut, "mode", (int)scalingMode);
            XmlHelper.AddElement(xmlOut, "min", min);
            XmlHelper.AddElement(xmlOut, "max", max);
            xmlOut.WriteStartElement("manualMinExtended");
            minManual.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
            xmlOut.WriteStartElement("manualMaxExtended");
            maxManual.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
            XmlHelper.AddElement(xmlOut, "hidden", hidden);
            XmlHelper.AddElement(xmlOut, "scalingType", (int)scaleType);
            XmlHelper.AddElement(xmlOut, "amplitudeScaling", (int)amplitudeScaling);
            xmlOut.WriteStartElement("ReferenceForPercentage");
            referenceForPercentage.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
            XmlHelper.AddElement(xmlOut, "BandNumberForBandPeak", bandNumberForBandPeak);
        }

        /// <summary>
        /// Traced cases: Peak, or any value when bBandSpectrum is true, gives 1. Psd gives 2. Every
        /// other value gives 1/√2 ≈ 0.7071.
        /// </summary>
        public static double GetAmplitudeScalingFactorOld(InspectraAmplitudeScaling amplitudeScaling, bool bBandSpectrum)
        {
            if (amplitudeScaling == InspectraAmplitudeScaling.Peak || bBandSpectrum)
                return 1.0;
            if (amplitudeScaling == InspectraAmplitudeScaling.Psd)
                return 2.0;
            return 1.0 / Math.Sqrt(2.0);

        }

        public void ValidateManualMinAndMax()
        {
            // Corrects only fixed limits. For example, min 5 and max 3 becomes max 6, and equal
            // limits 2 and 2 becomes max 3. Dynamic limits are left untouched.
            if (minManual.IsStatic() && maxManual.IsStatic())
                if (maxManual.DefaultValue <= minManual.DefaultValue)
                    maxManual.DefaultValue = minManual.DefaultValue + 1.0;
        }

        public AxisValueSettings Clone()
        {
            // The constructor first runs LoadFromRegistry, then the initializer overwrites every
            // field. The DynValueSettings members are cloned so the copy does not share limit
            // objects with this instance.
            return new AxisValueSettings(Mode)
            {
                notation = this.notation,
                prefPosition = this.prefPosition,
                scaleType = this.scaleType,
                scalingMode = this.scalingMode,
                min = this.min,
                max = this.max,
                minManual = this.minManual.Clone(),
                maxManual = this.maxManual.Clone(),
                referenceForPercentage = this.referenceForPercentage.Clone(),
                hidden = this.hidden,
                amplitudeScaling = this.amplitudeScaling,
                bandNumberForBandPeak = this.bandNumberForBandPeak
            };
        }
    }
}
