/*
 * Stores a multi-decoder profile as a list of entries, each with a name and two comment strings.
 * The entries are serialized under the base profile element as one Value child per entry. Saving
 * appends those children after the base content. Loading runs the base load, clears the list, then
 * rebuilds it from the Value children in document order.
 */
using System.Collections.Generic;
using qualelia.Utility;
using System.Xml;

namespace cytaRio.Shared
{
    public class MultiDecoderProfile : ProfileBase
    {
        #region property
        public List<MultiDecoderProfileValue> Values { get; set; }
        #endregion
        public MultiDecoderProfile() : base(ProfileBaseType.MultiDecoder)
        {
            Values = new List<MultiDecoderProfileValue>();
        }

        protected override ProfileBase CreateNewProfile()
        {
            return new MultiDecoderProfile();
        }

        #region xml stuff
        internal override XmlElement SaveToXml(XmlDocument doc, bool bHash, bool bFull)
        {
            XmlElement profileNode = base.SaveToXml(doc, bHash, bFull);
            foreach (var value in Values)
            {
                XmlNode node = doc.CreateElement("Value");
                profileNode.AppendChild(node);
                // All three attributes are passed to WriteAttribute even when empty, unlike lookup
                // rows, which skip default values.
                XmlHelper.WriteAttribute(node, "Name", value.Name);
                XmlHelper.WriteAttribute(node, "Comment1", value.Comment1);
                XmlHelper.WriteAttribute(node, "Comment2", value.Comment2);
            }

            return profileNode;
        }

        internal override void LoadFromXml(XmlNode profileNode, bool bCreateNewInternalId, bool bCheckVersionCompatibility)
        {
            base.LoadFromXml(profileNode, bCreateNewInternalId, bCheckVersionCompatibility);

            // Clearing first makes the loaded list replace any existing entries. A missing
            // attribute falls back to the empty string set by the value's default constructor.
            Values.Clear();
            
            foreach (XmlNode node in profileNode.ChildNodes)
            {
                if (node.Name != "Value")
                    continue;

                MultiDecoderProfileValue value = new MultiDecoderProfileValue();
                value.Name = XmlHelper.LoadAttributeString(node, "Name", value.Name);
                value.Comment1 = XmlHelper.LoadAttributeString(node, "Comment1", value.Comment1);
                value.Comment2 = XmlHelper.LoadAttributeString(node, "Comment2", value.Comment2);
                Values.Add(value);
            }
        }
        #endregion
    }
}
