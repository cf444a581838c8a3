using System;
using System.Collections.Generic;
using System.Xml;

namespace qualelia.Utilities
{
    /// <summary>Descriptive data of a server PC: alias, location and description.</summary>
    [Serializable]
    public class SystemMetaData
    {
        public const string AliasProperty = "Alias";
        public const string LocationProperty = "Location";
        public const string DescriptionProperty = "Description";
        private const string elementName = "SystemInformation";

        public string Alias { get; set; } = string.Empty;
        public string Location { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;

        /// <summary>"alias (server)", or the server alone when it has no alias.</summary>
        public static string GetDisplayName(string server, string alias)
        {
            return string.IsNullOrEmpty(alias) ? server : alias + " (" + server + ")";
        }

        /// <summary>Takes the values a server announces in its discovery response.</summary>
        public void ReadFromDiscovery(IDictionary<string, string> endpointProperties)
        {
            if (endpointProperties == null)
                return;
            Alias = endpointProperties.TryGetValue(AliasProperty, out string s) ? s : string.Empty;
            Location = endpointProperties.TryGetValue(LocationProperty, out s) ? s : string.Empty;
            Description = endpointProperties.TryGetValue(DescriptionProperty, out s) ? s : string.Empty;
        }

        public void SaveToXml(XmlDocument doc, XmlNode parent)
        {
            XmlNode node = XmlHelperWithoutSignalId.AddElement(parent, elementName, string.Empty);
            XmlHelperWithoutSignalId.AddElement(node, AliasProperty, Alias);
            XmlHelperWithoutSignalId.AddElement(node, LocationProperty, Location);
            XmlHelperWithoutSignalId.AddElement(node, DescriptionProperty, Description);
        }

        /// <summary>Reads the values SaveToXml wrote below parent; missing ones stay unchanged.</summary>
        public void LoadFromXml(XmlNode parent)
        {
            XmlNode node = parent?[elementName];
            if (node == null)
                return;
            Alias = XmlHelperWithoutSignalId.LoadElementString(node, AliasProperty, Alias);
            Location = XmlHelperWithoutSignalId.LoadElementString(node, LocationProperty, Location);
            Description = XmlHelperWithoutSignalId.LoadElementString(node, DescriptionProperty, Description);
        }
    }
}
