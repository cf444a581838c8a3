/*
 * Rules that pair a set of RuleExpression conditions (held in the Rule base) with a ColorStyle and
 * the StyleModes in which they may apply, plus their XML round trip. SaveToXml writes the Rule
 * element and LoadFromXml reads it back, falling back to the same defaults the writer leaves out.
 * The Bold, Italic and color properties read and write straight through to the Style object, so a
 * rule and any holder of its Style see the same changes.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.Linq;
using qualelia.View.Utility;
using qualelia.View.Utility.Enums;
using qualelia.View.TimePeriodsTable.Data;

namespace qualelia.View.TimePeriodsTable.Rules
{
    public class ColorRule : Rule
    {
        #region Ctor

        public ColorRule(string name, IEnumerable<RuleExpression> expressions, bool or, ColorStyle style, StyleModes allowedModes) :
            base(name, expressions, or)
        {
            Style = style;
            AllowedModes = allowedModes;
        }

        /// <summary>
        /// The base copy constructor clones each expression, and Style is cloned here, so editing
        /// the copy's colors or fonts leaves the source rule untouched.
        /// </summary>
        public ColorRule(ColorRule other) : base(other)
        {
            Style = other.Style.Clone();
            AllowedModes = other.AllowedModes;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The color style of the rule
        /// </summary>
        public ColorStyle Style { get; set; }

        /// <summary>
        /// The preview modes for that color rule
        /// </summary>
        public StyleModes AllowedModes { get; set; }

        #endregion

        public ColorRule Clone()
        {
            return new ColorRule(this);
        }

        /// <summary>
        /// Does the given operation represent the same settings as this.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool IsSame(ColorRule other)
        {
            // This overload does not override the virtual Rule.IsSame, so it runs only when called
            // on a ColorRule-typed reference with a ColorRule argument. A null other fails in the
            // base check before Style is touched.
            if (!base.IsSame(other))
                return false;
            if (AllowedModes != other.AllowedModes || !Style.IsSame(other.Style))
                return false;

            return true;
        }

        #region Underlying Style Property Wrappers
        public Color ForegroundColor
        {
            get { return Style.ForegroundColor; }
            set { Style.ForegroundColor = value; }
        }

        public Color BackgroundColor
        {
            get { return Style.BackgroundColor; }
            set { Style.BackgroundColor = value; }
        }

        public bool Bold
        {
            // FontStyle is a flag set, so only the Bold bit is tested; Bold|Italic reads as true
            // here.
            get { return (Style.FontStyle & FontStyle.Bold) != 0; }
            set
            {
                // Clearing with the inverted mask keeps the other flags, e.g. Bold|Italic with
                // Bold set false leaves Italic.
                if (value)
                    Style.FontStyle |= FontStyle.Bold;
                else
                    Style.FontStyle &= ~FontStyle.Bold;     //all bits but bold
            }
        }

        public bool Italic
        {
            get { return (Style.FontStyle & FontStyle.Italic) != 0; }
            set
            {
                if (value)
                    Style.FontStyle |= FontStyle.Italic;
                else
                    Style.FontStyle &= ~FontStyle.Italic;     //all bits but italic
            }
        }
        #endregion

        #region Serialization

        /// <summary>
        /// Saves the rule to a given XmlWriter
        /// </summary>
        /// <param name="xmlOut">The writer to which the XML data is written.</param>
        /// <param name="outerTag">true to output the enclosing Xml tag, false to only output the values.</param>
        public void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag)
                xmlOut.WriteStartElement("Rule");

            // Name, Or and Modes are written only when they differ from the defaults LoadFromXml
            // assumes (null, 0 and StyleModes.All), so leaving them out still round-trips.
            if (Name != null)
                XmlHelper.AddElement(xmlOut, "Name", Name);

            if (Or)
                XmlHelper.AddElement(xmlOut, "Or", 1);

            if (AllowedModes != StyleModes.All)
                XmlHelper.AddElement(xmlOut, "Modes", (int)AllowedModes);

            // Each expression writes its own Expression element, which LoadFromXml finds by name
            // among the direct children.
            foreach (var exp in Expressions)
                exp.SaveToXml(xmlOut, true);

            Style.SaveToXml(xmlOut, true);

            if (outerTag)
                xmlOut.WriteEndElement();
        }

        /// <summary>
        /// With outerTag true, xmlIn is taken as the parent and its first Rule child is read; null
        /// is returned when that child is absent.
        /// </summary>
        public static ColorRule LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            if (outerTag)
                xmlIn = xmlIn["Rule"];

            if (xmlIn == null)
                return null;

            string name = XmlHelper.LoadElementString(xmlIn, "Name", null);

            bool or = XmlHelper.LoadElementInt(xmlIn, "Or", 0) == 1;

            List<RuleExpression> expressions = new List<RuleExpression>();

            XmlNodeList expressionList = xmlIn.SelectNodes("child::Expression");

            if (expressionList != null)
            {
                foreach (XmlNode node in expressionList)
                    expressions.Add(RuleExpression.LoadFromXml(node, false));
            }

            // ColorStyle looks up its own Style child and falls back to system window colors and a
            // regular font when none is present.
            ColorStyle style = ColorStyle.LoadFromXml(xmlIn, true);

            StyleModes allowedModes = (StyleModes)XmlHelper.LoadElementInt(xmlIn, "Modes", (int)StyleModes.All);

            return new ColorRule(name, expressions, or, style, allowedModes);
        }
        #endregion
    }
}
