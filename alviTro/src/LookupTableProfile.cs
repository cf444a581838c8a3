/*
 * Holds a lookup table profile: an ordered list of rows, each with a text key, a numeric key and a
 * text value, plus a default value and a flag saying whether keys are text. The profile is saved
 * to and loaded from XML on top of the base profile. Saving writes the base element first, then
 * the DefaultValue and LookupKeyIsText elements, then one Value child per row. Loading reads them
 * back and rebuilds the rows from the Value children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection; // for [Obfuscation]
using System.Xml; //10.0.18 for SaveToXml
using qualelia.Utility; //10.0.18 for SaveToXml

namespace cytaRio.Shared
{
    public class LookupTableProfile : ProfileBase
    {
        //10.0.23: added DefaultValue
        public string DefaultValue { get; set; }
        //8.13.1: name indicates text
        public bool LookupKeyIsText { get; set; }
        
        /// <summary>
        /// Rows in table order. The constructor makes sure this list starts non-null, and
        /// LoadFromXml clears it in place rather than replacing it.
        /// </summary>
        public List<LookupValue> LookupValues;

        public LookupTableProfile() : base(ProfileBaseType.LookupTable)
        {
            DefaultValue = "";
            LookupValues = new List<LookupValue>();
            
            LookupKeyIsText = false;
        }

        /// <summary>
        /// Resizes LookupValues to exactly nrValues and keeps the existing rows at the front. With
        /// 5 rows and nrValues 3, the last two rows are removed. With 1 row and nrValues 3, two
        /// empty rows are appended. Zero empties the list.
        /// </summary>
        public void UpdateValues(int nrValues)
        {
            while (LookupValues.Count > nrValues)
                LookupValues.RemoveAt(LookupValues.Count - 1);
            while (LookupValues.Count < nrValues)
                LookupValues.Add(new LookupValue());
        }

        public override string ToString()
        {
            // Returns the trimmed name, or an empty string when Name is null.
            return Name?.Trim() ?? "";
        }

        #region Load/Save xml
        internal override XmlElement SaveToXml(XmlDocument doc, bool bHash, bool bFull)
        {
            //10.0.18: also save LookupKeyIsText
            var profNode = base.SaveToXml(doc, bHash, bFull);

            XmlHelper.AddElement(profNode, nameof(DefaultValue), DefaultValue);
            XmlHelper.AddElement(profNode, nameof(LookupKeyIsText), LookupKeyIsText);

            foreach (LookupValue lkv in LookupValues)
            {
                var node = doc.CreateElement("Value");
                profNode.AppendChild(node);
                
                // Each attribute is written only when it differs from the LookupValue constructor
                // default (an empty string or 0), so a row equal to the defaults becomes a bare
                // Value element. When loading, those same defaults are passed back in for missing
                // attributes.
                if (!string.IsNullOrEmpty(lkv.TextKey))
                    XmlHelper.WriteAttribute(node, nameof(LookupValue.TextKey), lkv.TextKey);
                if (lkv.NumericKey != 0)
                    XmlHelper.WriteAttribute(node, nameof(LookupValue.NumericKey), lkv.NumericKey);
                if (!string.IsNullOrEmpty(lkv.TextValue))
                    XmlHelper.WriteAttribute(node, nameof(LookupValue.TextValue), lkv.TextValue);
            }
            return profNode;
        }

        internal override void LoadFromXml(XmlNode profileNode, bool bCreateNewInternalId, bool bCheckVersionCompatibility)
        {
            base.LoadFromXml(profileNode, bCreateNewInternalId, bCheckVersionCompatibility);
            //10.0.18: also load LookupKeyIsText
            DefaultValue = XmlHelper.LoadElementString(profileNode, nameof(DefaultValue), DefaultValue);
            LookupKeyIsText = XmlHelper.LoadElementBool(profileNode, nameof(LookupKeyIsText), LookupKeyIsText);

            // Clearing first makes the loaded rows replace any existing ones. Only direct children
            // named Value become rows; other children, such as the DefaultValue element, are
            // skipped.
            LookupValues.Clear();
            
            foreach (XmlNode node in profileNode.ChildNodes)
            {
                if (node.Name != "Value")
                    continue;
                
                var lkv = new LookupValue();
                lkv.TextKey = XmlHelper.LoadAttributeString(node, nameof(LookupValue.TextKey), lkv.TextKey);
                lkv.NumericKey = XmlHelper.LoadAttributeDouble(node, nameof(LookupValue.NumericKey), lkv.NumericKey);
                lkv.TextValue = XmlHelper.LoadAttributeString(node, nameof(LookupValue.TextValue), lkv.TextValue);

                LookupValues.Add(lkv);
            }
        }
        #endregion // Load/Save xml

        protected override ProfileBase CreateNewProfile()
        {
            return new LookupTableProfile();
        }
    }

    //10.0.23: changed LookupValue to public
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class LookupValue
    {
        public double NumericKey;
        public string TextKey;
        public string TextValue;

        public LookupValue()
        {
            NumericKey = 0.0;
            TextKey = "";
            TextValue = "";
        }
    }
}
