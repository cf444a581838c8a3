/*
 * Holds the technostring configurations of a unit and answers lookups on them by interface type,
 * by plain name and by a dotted technostring.section name. Lookups split the given name with
 * CTechnostringConfig's static helpers and compare only the part before the first dot with each
 * entry's Name. The first entry with that name decides the result: if it is disabled, the search
 * stops with null or false. Binary serialization goes through SerializationHelper with a version
 * number, and the XML round trip builds each entry through CTechnostringConfig and sorts the list
 * by module number afterwards.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

using qualelia.Utility;



namespace qualelia.IoConfiguration
{
    /// <summary>
    /// Definition of all technostrings of this qualelia unit.
    /// Contains an array of CTechnostring objects with all technostring settings.
    /// If a technostring is in the array, it is activated,
    /// else it is deactivated. This CGlobalTechnostringConfig object is transfered over
    /// the network to configure the server machine, so it has to be serializeable.
    /// </summary>
    [Serializable]
    public class CGlobalTechnostringConfig : ISerializable
    {
        #region Variables

        /// <summary>
        /// Every method here casts each element to CTechnostringConfig, so an element of any other
        /// type makes them throw InvalidCastException.
        /// </summary>
        public ArrayList Technostrings;
        private const int Version = 1;

        #endregion

        #region Constructor

        public CGlobalTechnostringConfig()
        {
            Technostrings = new ArrayList();
        }

        #endregion

        #region Methods

        #region other

        /// <summary>
        /// Builds a new list on each call, so changing the result leaves Technostrings unchanged.
        /// The elements are still the same objects, though.
        /// </summary>
        public ArrayList GetTechnostrings(TechnostringInterfaceType itfType)
        {
            ArrayList list = new ArrayList();
            foreach (CTechnostringConfig techno in Technostrings)
            {
                if (techno.ItfConfig.ItfType == itfType)
                    list.Add(techno);
            }
            return list;
        }

        public CTechnostringConfig GetTechnostring(string technoName)
        {
            // Only the part before the first dot is searched for: "Line1.Width" looks for "Line1".
            // Stored names have their dots replaced by underscores, so only this first part can
            // ever match.
            string technoPart = CTechnostringConfig.GetTechnostringName(technoName);

            foreach (CTechnostringConfig techno in Technostrings)
            {
                // A disabled entry gives null even if a later entry of the same name is enabled.
                if (techno.Name == technoPart)
                {
                    if (techno.Enabled)
                        return techno;
                    return null;
                }
            }
            return null;
        }

        public bool ContainsTechnostring(string technoName)
        {
            string technoPart = CTechnostringConfig.GetTechnostringName(technoName);

            foreach(CTechnostringConfig techno in Technostrings)
            {
                if(techno.Name == technoPart)
                {
                    if (!techno.Enabled)
                        return false;
                    // With no section part, as for "Line1", an enabled entry is enough. For
                    // "Line1.Width", that entry must also contain a section named "Width".
                    string sectionPart = CTechnostringConfig.GetTechnostringSectionName(technoName);
                    if (string.IsNullOrEmpty(sectionPart))
                        return true;
                    return techno.ContainsSection(sectionPart);
                }
            }

            return false;
        }

        #endregion

        #region serialization

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Serialize(this, typeof(CGlobalTechnostringConfig), info, Version);
        }

        protected CGlobalTechnostringConfig(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Deserialize(this, typeof(CGlobalTechnostringConfig), info);
        }

        #endregion

        #region XML

        public System.Xml.XmlElement SaveToXml(System.Xml.XmlDocument doc)
        {
            System.Xml.XmlElement root = doc.CreateElement("GlobalTechnostringConfiguration");

            System.Xml.XmlElement techsRoot = doc.CreateElement("Technostrings");
            foreach (CTechnostringConfig techno in Technostrings)
            {
                techsRoot.AppendChild(techno.SaveToXml(doc));
            }
            root.AppendChild(techsRoot);
            return root;
        }

        /// <summary>
        /// Returns without any change when no GlobalTechnostringConfiguration child exists.
        /// Otherwise entries are appended to the current list rather than replacing it. The list is
        /// sorted at the end even when no Technostrings element is found. ArrayList.Sort is not
        /// stable, so entries with equal ModuleNr, such as several still at -1, may change their
        /// relative order.
        /// </summary>
        public void LoadFromXml(System.Xml.XmlNode node, Action<CTechnostringInterfaceConfig> initFunc)
        {
            System.Xml.XmlNode root = node.SelectSingleNode("GlobalTechnostringConfiguration");
            if (root == null)
                return;

            if (root.SelectSingleNode("Technostrings") is System.Xml.XmlElement techsRoot)
            {
                System.Xml.XmlNodeList nodes = techsRoot.GetElementsByTagName("Technostring");
                foreach (System.Xml.XmlNode techNode in nodes)
                {
                    // A Technostring element without a Name or Type attribute throws
                    // NullReferenceException here. A non-numeric Type throws FormatException from
                    // int.Parse.
                    string technoName = techNode.Attributes["Name"].Value;
                    TechnostringInterfaceType itfType = (TechnostringInterfaceType)int.Parse(techNode.Attributes["Type"].Value);
                    CTechnostringConfig techno = new CTechnostringConfig(technoName, itfType);
                    // initFunc gets the new interface config before the entry reads its own XML.
                    if (initFunc != null)
                        initFunc(techno.ItfConfig);
                    techno.LoadFromXml(techNode);
                    Technostrings.Add(techno);
                }
            }
            //ensure the technostrings are sorted by modulenr
            Technostrings.Sort();
        }

        #endregion
        #endregion

    }
}
