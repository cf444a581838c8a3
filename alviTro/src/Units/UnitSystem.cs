/*
 * Describes a named unit system with a description and a flag marking it as primary, the system
 * that Unit.CalculateFactorAndOffset converts through. Other code identifies systems mainly by
 * name: ScaledUnit.LoadFromXml and Unit.GetScaledUnit match on Name. IsSame compares all three
 * values, and Clone copies them into a new instance.
 */
namespace cytaRio.Shared.Units
{
    public class UnitSystem
    {
        public UnitSystem() : this(string.Empty)
        {
        }

        public UnitSystem(string name)
        {
            this.Name = name;
            // New systems are not primary; the flag is set later or read from XML.
            this.PrimaryUnitSystem = false;
            this.Description = string.Empty;
        }

        /// <summary>
        /// Reached only through Clone; copies all three properties into a separate instance.
        /// </summary>
        private UnitSystem(UnitSystem other)
        {
            this.Name = other.Name;
            this.PrimaryUnitSystem = other.PrimaryUnitSystem;
            this.Description = other.Description;
        }

        public string Name { get; set; }

        public bool PrimaryUnitSystem { get; set; }

        public string Description { get; set; }

        public UnitSystem Clone()
        {
            return new UnitSystem(this);
        }

        /// <summary>
        /// Check if this instance has identical property values as another instance
        /// </summary>
        public bool IsSame(UnitSystem other)
        {
            if (other == null)
            {
                return false;
            }

            if (this.Name != other.Name)
            {
                return false;
            }

            if (this.PrimaryUnitSystem != other.PrimaryUnitSystem)
            {
                return false;
            }

            if (this.Description != other.Description)
            {
                return false;
            }

            return true;
        }

        public void SaveToXml(global::System.Xml.XmlNode rootNode)
        {
            // Same document lookup as Unit.SaveToXml: the node may be the document itself or a
            // node inside one.
            global::System.Xml.XmlDocument doc = rootNode as global::System.Xml.XmlDocument;
            if (doc == null)
            {
                doc = rootNode.OwnerDocument;
            }
            if (doc == null)
            {
                return;
            }

            global::System.Xml.XmlElement unitSystemNode = doc.CreateElement("UnitSystem");
            rootNode.AppendChild(unitSystemNode);

            global::qualelia.Utility.XmlHelper.AddElement(unitSystemNode, "Name", this.Name);
            global::qualelia.Utility.XmlHelper.AddElement(unitSystemNode, "PrimaryUnitSystem", this.PrimaryUnitSystem);
            global::qualelia.Utility.XmlHelper.AddElement(unitSystemNode, "Description", this.Description);
        }

        public void LoadFromXml(global::System.Xml.XmlNode xmlIn)
        {
            // Other code finds systems by the Name read here, so it has to match the names that
            // scaled units saved in their UnitSystem attribute.
            this.Name = global::qualelia.Utility.XmlHelper.LoadElementString(xmlIn, "Name", this.Name);
            this.PrimaryUnitSystem = global::qualelia.Utility.XmlHelper.LoadElementBool(xmlIn, "PrimaryUnitSystem", this.PrimaryUnitSystem);
            this.Description = global::qualelia.Utility.XmlHelper.LoadElementString(xmlIn, "Description", this.Description);
        }
    }
}
