/*
 * Identifies one signal by store name and ID, with value equality and an XML round trip. Its data
 * contract is named EventExpression, so serialized data must use that name.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using qualelia.HD.Common.Helpers;

namespace qualelia.HD.Common.Query
{
    [DataContract(Name = "EventQuery.EventExpression", Namespace = "http://schemas.datacontract.org/2004/07/qualelia.HD.Common")]
    public class SignalExpression : IEquatable<SignalExpression>
    {
        [DataMember]
        public string StoreName;
        [DataMember]
        public string Id;

        /// <summary>
        /// Starts with an empty store name and ID rather than null.
        /// </summary>
        public SignalExpression()
        {
            StoreName = "";
            Id = "";
        }

        public SignalExpression(string storeName, string id)
        {
            StoreName = storeName;
            Id = id;
        }

        public SignalExpression Clone()
        {
            return new SignalExpression { StoreName = StoreName, Id = Id };
        }

        public bool Equals(SignalExpression other)
        {
            if (other == null)
                return false;
            if (StoreName != other.StoreName)
                return false;
            if (Id != other.Id)
                return false;
            return true;
        }

        public void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag)
                xmlOut.WriteStartElement("SigExpr");
            // Store and Id are written as child elements, which LoadFromXml reads back by the same
            // names.
            XmlHelper.AddElement(xmlOut, "Store", StoreName);
            XmlHelper.AddElement(xmlOut, "Id", Id);
            if (outerTag)
                xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Reads only when outerTag is true. With false, or when neither SigExpr nor Event exists,
        /// an empty SignalExpression is returned rather than null. Missing Store or Id elements
        /// load as empty strings.
        /// </summary>
        public static SignalExpression LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            XmlNode tag = null;
            if (outerTag)
            {
                tag = xmlIn["SigExpr"];
                if (tag == null)
                    tag = xmlIn["Event"]; // still called Event for backward compatibility
            }
            SignalExpression e = new SignalExpression();
            if (tag != null)
            {
                e.StoreName = XmlHelper.LoadElementString(tag, "Store", "");
                e.Id = XmlHelper.LoadElementString(tag, "Id", "");
            }
            return e;
        }
    }
}
