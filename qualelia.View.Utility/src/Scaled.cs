using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml;

using qualelia.Utilities.Interfaces;

namespace qualelia.View.Utility
{
    /// <summary>
    /// A font kept at its unscaled size (InternalFont); ActualFont is that font times the view's
    /// scale factor. Setting ActualFont stores it back unscaled.
    /// </summary>
    [Serializable]
    public class ScaledFont
    {
        private Font internalFont;
        private float factor = 1f;
        private Font actualFont;

        public ScaledFont(Font font)
        {
            internalFont = font;
        }

        public Font InternalFont
        {
            get => internalFont;
            set { internalFont = value; actualFont = null; }
        }

        public float Factor
        {
            get => factor;
            set { if (value > 0 && value != factor) { factor = value; actualFont = null; } }
        }

        public Font ActualFont
        {
            get
            {
                if (internalFont == null || factor == 1f)
                    return internalFont;
                return actualFont ?? (actualFont = new Font(internalFont.FontFamily, internalFont.Size * factor, internalFont.Style, internalFont.Unit));
            }
            set
            {
                InternalFont = value == null || factor == 1f ? value : new Font(value.FontFamily, value.Size / factor, value.Style, value.Unit);
            }
        }

        public void ResetFactor()
        {
            Factor = 1f;
        }

        /// <summary>
        /// Same font and scale factor.
        /// </summary>
        public bool IsSame(ScaledFont other)
        {
            return other != null && factor == other.factor && Equals(internalFont, other.internalFont);
        }

        /// <summary>
        /// A copy with its own font, so that disposing one (a view's print copy) leaves the other usable.
        /// </summary>
        public ScaledFont Clone()
        {
            return new ScaledFont((Font)internalFont?.Clone()) { factor = factor };
        }

        public void LoadFromRegistry(IProfiler p, string section, string key)
        {
            InternalFont = p.ReadProfileFont(section, key, internalFont);
        }

        public void SaveToRegistry(IProfiler p, string section, string key)
        {
            p.WriteProfileString(section, key, internalFont == null ? "" : new FontConverter().ConvertToInvariantString(internalFont));
        }

        public void LoadFromXml(string name, XmlNode node)
        {
            InternalFont = XmlHelper.LoadElementFont(node, name, internalFont);
        }

        public void SaveToXml(string name, XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, name, internalFont);
        }
    }

    /// <summary>
    /// A size in pixels kept unscaled (InternalValue); ActualValue is scaled by Factor.
    /// </summary>
    public class ScaledInt
    {
        private float factor = 1f;

        public ScaledInt(int value)
        {
            InternalValue = value;
        }

        public int InternalValue { get; set; }

        public float Factor
        {
            get => factor;
            set { if (value > 0) factor = value; }
        }

        /// <summary>The smallest ActualValue handed out (0: no limit).</summary>
        public int MinimumActualValue { get; set; }

        public int ActualValue
        {
            get => Math.Max(MinimumActualValue, (int)Math.Round(InternalValue * factor));
            set => InternalValue = (int)Math.Round(value / factor);
        }

        public void ResetFactor()
        {
            factor = 1f;
        }

        public ScaledInt Clone()
        {
            return new ScaledInt(InternalValue) { factor = factor };
        }

        public void LoadFromXml(string name, XmlNode node)
        {
            InternalValue = XmlHelper.LoadElementInt(node, name, InternalValue);
        }

        public void SaveToXml(string name, XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, name, InternalValue);
        }
    }
}
