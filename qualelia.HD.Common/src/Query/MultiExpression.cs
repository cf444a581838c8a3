/*
 * Holds an ordered list of signal IDs for each store name. Clone copies each list. Equals requires
 * the same store keys, each with an identical list in the same order. XML stores one Store element
 * per key, with a Name attribute and one Id element per ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.Serialization;
using System.Xml;

namespace qualelia.HD.Common.Query
{    
    [DataContract(Name = "EventQuery.MultiExpression", Namespace = "http://schemas.datacontract.org/2004/07/qualelia.HD.Common")]
    public class MultiExpression : IEquatable<MultiExpression>
    {
        /// <summary>
        /// A list indicating which Signals IDs to monitor on a per store basis
        /// </summary>
        [DataMember]
        public Dictionary<string, List<string>> IdsPerStore;

        public MultiExpression()
        {
            IdsPerStore = new Dictionary<string, List<string>>();
        }

        public MultiExpression Clone()
        {
            MultiExpression tmp = new MultiExpression();
            foreach (var pair in this.IdsPerStore)
            {
                // Without a new list per store, the clone and this instance would share each list.
                List<string> idList = new List<string>(pair.Value); // copy list
                tmp.IdsPerStore.Add(pair.Key, idList);
            }
            return tmp;
        }

        public bool Equals(MultiExpression other)
        {
            // Equal counts, together with finding every key of this instance in the other, mean
            // both hold the same key set.
            if (other == null || this.IdsPerStore.Count != other.IdsPerStore.Count)
                return false;

            foreach (var pair in this.IdsPerStore)
            {
                List<string> list;
                if (!other.IdsPerStore.TryGetValue(pair.Key, out list))
                    return false;
                if (pair.Value.Count != list.Count)
                    return false;
                for (int i = 0; i < list.Count; i++)
			    {
                    if (pair.Value[i] != list[i])
                        return false;
			    }
            }
            return true;
        }

        public void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag)
                xmlOut.WriteStartElement("MultiSignal");

            foreach (var pair in IdsPerStore)
            {
                xmlOut.WriteStartElement("Store");
                xmlOut.WriteStartAttribute("Name");
                xmlOut.WriteString(pair.Key);
                xmlOut.WriteEndAttribute();
                pair.Value.ForEach(s => XmlHelper.AddElement(xmlOut, "Id", s));
                xmlOut.WriteEndElement(); // end Store element
            }

            if (outerTag)
                xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Returns null when outerTag is false or when neither tag is found, so callers must handle
        /// a missing selection.
        /// </summary>
        public static MultiExpression LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            XmlNode node = null;
            if (outerTag)
            {
                node = xmlIn["MultiSignal"];
                // The MultiEvent tag is accepted when MultiSignal is absent.
                if (node == null)
                    node = xmlIn["MultiEvent"];
            }
            if (node == null)
                return null;
            MultiExpression m = new MultiExpression();
            foreach (XmlNode store in node.SelectNodes("child::Store"))
            {
                List<string> ids = new List<string>();
                // A Store element without a Name attribute makes this line throw
                // NullReferenceException, and a repeated store name makes Dictionary.Add throw
                // ArgumentException.
                string storeName = store.Attributes["Name"].Value;
                foreach (XmlNode id in store.SelectNodes("child::Id"))
                {
                    ids.Add(id.InnerText);
                }
                m.IdsPerStore.Add(storeName, ids);
            }
            return m;
        }
    }
}
