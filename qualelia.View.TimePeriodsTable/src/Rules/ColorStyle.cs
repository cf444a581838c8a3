using System.Drawing;
using System.Xml;
using qualelia.View.Utility;

namespace qualelia.View.TimePeriodsTable.Rules
{
    /// <summary>
    /// Foreground and background colors plus font flags applied to a matched row.
    /// </summary>
    public class ColorStyle
    {
        #region  Ctor

        public ColorStyle(Color fore, Color back, FontStyle fontStyle)
        {
            ForegroundColor = fore;
            BackgroundColor = back;
            FontStyle = fontStyle;
        }

        public ColorStyle(ColorStyle other)
        {
            ForegroundColor = other.ForegroundColor;
            BackgroundColor = other.BackgroundColor;
            FontStyle = other.FontStyle;
        }
        #endregion

        #region Properties
        public Color ForegroundColor { get; set; }

        public Color BackgroundColor { get; set; }

        public FontStyle FontStyle { get; set; }

        /// <summary>
        /// Indicate if the given <see cref="ColorStyle"/> is the same as this one in terms of settings.
        /// </summary>
        /// <param name="other">The other <see cref="ColorStyle"/> to compare to</param>
        /// <returns> True if the given <see cref="ColorStyle"/> has the same settings as this one.</returns>
        public bool IsSame(ColorStyle other)
        {
            if (other == null)
                return false;
            // Colors are compared by ARGB value, so a named color and an unnamed color with the
            // same channels count as the same.
            if (
                FontStyle == other.FontStyle
                && ForegroundColor.ToArgb() == other.ForegroundColor.ToArgb()
                && BackgroundColor.ToArgb() == other.BackgroundColor.ToArgb())
                return true;

            return false;
        }
        #endregion

        public ColorStyle Clone()
        {
            return new ColorStyle(this);
        }

        #region Serialization

        /// <summary>
        /// Saves the style to a given XmlWriter
        /// </summary>
        /// <param name="xmlOut">The writer to which the XML data is written.</param>
        /// <param name="outerTag">true to output the enclosing Xml tag, false to only output the values.</param>
        public void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag)
                xmlOut.WriteStartElement("Style");

            XmlHelper.AddElement(xmlOut, "ForegroundColor", ForegroundColor);
            XmlHelper.AddElement(xmlOut, "BackgroundColor", BackgroundColor);
            XmlHelper.AddElement(xmlOut, "Font", (int)FontStyle);

            if (outerTag)
                xmlOut.WriteEndElement();

        }

        public static ColorStyle LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            if (outerTag)
                xmlIn = xmlIn["Style"];

            // Defaults are the system window text and window colors with regular font; each
            // missing element keeps its default.
            ColorStyle result = new ColorStyle(SystemColors.WindowText, SystemColors.Window, FontStyle.Regular);

            // A missing Style node returns the default style instead of null, so callers always
            // receive a usable style.
            if (xmlIn == null)
                return result;

            result.ForegroundColor = XmlHelper.LoadElementColor(xmlIn, "ForegroundColor", result.ForegroundColor);
            result.BackgroundColor = XmlHelper.LoadElementColor(xmlIn, "BackgroundColor", result.BackgroundColor);
            result.FontStyle = (FontStyle)XmlHelper.LoadElementInt(xmlIn, "Font", (int)result.FontStyle);

            return result;
        }

        #endregion
    }
}
