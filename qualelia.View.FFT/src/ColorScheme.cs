using qualelia.View.Utility.Enums;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Xml;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Color Scheme: Basicly consists of a colorlist containing all the colors and positions to know what color to give to values. 
    /// Also contains some extra settings. 
    /// </summary>
    public class ColorScheme
    {
        /// <summary>
        /// Constructor that is used when the default colorscheme is loaded. 
        /// </summary>
        /// <param name="name_">Name of the colorscheme</param>
        public ColorScheme(string name_)
        {
            // Created with an empty color list; used when a scheme is loaded or cloned.
            ColorList = new Utility.ColorList();
            Init(name_, false, false);
        }

        /// <summary>
        /// Constructor that is used to get the defaults.
        /// </summary>
        /// <param name="defaultType"></param>
        public ColorScheme(CLDefaultType defaultType)
        {
            ColorList = new Utility.ColorList(defaultType);
            // Built-in schemes are read-only; only the CLDTiba one is flagged Default.
            Init(Utility.ColorList.GetName(defaultType), defaultType == CLDefaultType.CLDTiba, true);
        }

        void Init(string name_, bool bDefault_, bool bReadOnly_)
        {
            // Intermediate colors are on by default; LoadFromXml overrides this with the stored
            // value, which defaults to false.
            ColorList.UseIntermediateColors = true;
            Default = bDefault_;
            ReadOnly = bReadOnly_;
            Name = name_;
            InterpolatePlanes = true;
            InterpolateFrequencies = true;
        }

        public static string CreateUniqueName(List<ColorScheme> list)
        {
            return CreateUniqueName(list, Properties.Resources.Scheme);
        }

        /// <summary>
        /// looks for a unique name not yet existing within the current list of colorscehemes. 
        /// </summary>
        public static string CreateUniqueName(List<ColorScheme> list, string nameProposal)
        {
            string nameUsed = string.Empty;
            // Tries the proposal itself first, then proposal0, proposal1 and so on; if all up to
            // 9999 exist, the last candidate is returned even though it is taken.
            for (int nr = -1; nr < 10000; nr++)
            {
                bool bExists = false;
                if (nr == -1)
                    nameUsed = nameProposal;
                else
                    nameUsed = nameProposal + nr.ToString();
                //check if name exists
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].Name == nameUsed)
                    {
                        bExists = true;
                        break;
                    }

                }
                if (!bExists)
                    break;
            }

            return nameUsed;
        }

        /// <summary>
        /// Name of the colorscheme
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Flag to know if these colors are the predefined ones or user created
        /// </summary>
        public bool Default { get; set; }

        /// <summary>
        ///  There are 5 default color schemes. These can not be modified
        /// </summary>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// if performed color between two planes, should the colors be interpolated: from blue at 0, to green, to red, ... 
        /// or from blue at 0, to blue at 0.25, to green, to green at 0.75, to red, all at 1 position. 
        /// </summary>
        public bool InterpolatePlanes { get; set; }

        /// <summary>
        /// if performed color between two frequencies, should the colors be interpolated: from blue at 0, to green, to red, ... 
        /// or from blue at 0, to blue at 0.25, to green, to green at 0.75, to red, all at 1 position. 
        /// </summary>
        public bool InterpolateFrequencies { get; set; }

        public Utility.ColorList ColorList { get; private set; }

        public ColorScheme Clone()
        {
            // Name is passed to the constructor, which also resets the flags; the copies below
            // then restore them.
            ColorScheme scheme = new ColorScheme(Name);
            // The color list is cloned so editing the copy leaves this scheme alone.
            scheme.ColorList = this.ColorList.Clone();
            scheme.Default = this.Default;
            scheme.ReadOnly = this.ReadOnly;
            scheme.InterpolateFrequencies = this.InterpolateFrequencies;
            scheme.InterpolatePlanes = this.InterpolatePlanes;
            return scheme;
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("ColorScheme");

            string colors, positions;
            ColorList.SaveToStrings(out colors, out positions);
            Utility.XmlHelper.AddElement(xmlOut, "Colors", colors);
            Utility.XmlHelper.AddElement(xmlOut, "Positions", positions);
            Utility.XmlHelper.AddElement(xmlOut, "UseIntermediateColors", ColorList.UseIntermediateColors);
            Utility.XmlHelper.AddElement(xmlOut, "name", Name);
            Utility.XmlHelper.AddElement(xmlOut, "bInterpolatePlanes", InterpolatePlanes);
            Utility.XmlHelper.AddElement(xmlOut, "bInterpolateFrequencies", InterpolateFrequencies);

            xmlOut.WriteEndElement();
        }

        public static void SaveToXml(XmlWriter xmlOut, List<PerspectiveSettings> settings)
        {

            foreach (PerspectiveSettings ps in settings)
            {
                ps.SaveToXml(xmlOut);
            }
        }

        public static ColorScheme LoadFromXml(XmlNode colorNode)
        {
            // A missing node gives a scheme with an empty name and an empty color list.
            ColorScheme scheme = new ColorScheme(string.Empty);

            if (colorNode == null)
                return scheme; //default

            string colors = Utility.XmlHelper.LoadElementString(colorNode, "Colors", "");
            string positions = Utility.XmlHelper.LoadElementString(colorNode, "Positions", "");
            // Colors and positions are parsed from the stored strings with a 0 to 100 range.
            scheme.ColorList.LoadFromStrings(colors, positions, 0, 100);
            scheme.ColorList.UseIntermediateColors = Utility.XmlHelper.LoadElementBool(colorNode, "UseIntermediateColors", false);
            scheme.Name = Utility.XmlHelper.LoadElementString(colorNode, "name", "");
            scheme.InterpolatePlanes = Utility.XmlHelper.LoadElementBool(colorNode, "bInterpolatePlanes", true);
            scheme.InterpolateFrequencies = Utility.XmlHelper.LoadElementBool(colorNode, "bInterpolateFrequencies", true);
            return scheme;
        }

        public void CopyTo(ColorScheme other)
        {
            other.Default = this.Default;
            // The color list is cloned, not shared, with the target.
            other.ColorList = this.ColorList.Clone();
            other.Name = this.Name;
            other.ReadOnly = this.ReadOnly;
            other.InterpolateFrequencies = this.InterpolateFrequencies;
            other.InterpolatePlanes = this.InterpolatePlanes;
        }

        public override string ToString()
        {
            return Name;
        }

        public bool EqualsNotOverride(ColorScheme other)
        {
            return EqualsNotOverride(other, false);
        }

        /// <summary>
        /// determines if this colorScheme is equal to is, according to the definition of equal. this definition is determined by the other properties and the following three
        /// ignoreReadOnlyAndDefaultAndName
        /// </summary>
        /// <param name="other">the other colorScheme</param>
        /// <returns></returns>
        public bool EqualsNotOverride(ColorScheme other, bool bIgnoreReadOnlyAndDefaultAndName)
        {
            if (other == null)
                return false;
            if (!bIgnoreReadOnlyAndDefaultAndName)
            {
                if (Name != other.Name)
                    return false;
                if (Default != other.Default)
                    return false;
                if (ReadOnly != other.ReadOnly)
                    return false;
            }
            if (!Utility.ColorList.Equals(ColorList, other.ColorList))
                return false;
            if (InterpolatePlanes != other.InterpolatePlanes)
                return false;
            if (InterpolateFrequencies != other.InterpolateFrequencies)
                return false;
            return true;
        }
    }
}
