using System;
using System.Collections.Generic;
using System.Xml;
using qualelia.Utility;

namespace qualelia.IoConfiguration
{
    /// <summary>
    /// Settings of a technostring read from an OPC server item.
    /// </summary>
    [Serializable]
    public class COPCTechnoSettings
    {
        public string ComputerName = "";
        public string OPCServerId = "";
        public string OPCItemTag = "";
        public string UserName = "";
        public string Password = "";
        public string DomainName = "";
        public int AddItemRetries = 3;
        public bool ForceDatatype;
        public bool DoInitialRead;
    }

    /// <summary>
    /// Settings of a technostring read from an M1 controller symbol.
    /// </summary>
    [Serializable]
    public class CM1TechnoSettings
    {
        public string IPaddress = "";
        public int ConnMode;
        public string Username = "";
        public string Password = "";
        public int TimeOut = 5000;
        public string Symbol = "";
        public int RefreshTime = 1000;
    }

    /// <summary>
    /// One part of a custom technostring: fixed text, a signal value or another technostring.
    /// </summary>
    [Serializable]
    public class CustomTechnoItem
    {
        public CustomTechnoType Type;
        public string Value = "";
        public CustomTechnoFormatType FormatType;

        public bool IsEqual(CustomTechnoItem other) =>
            other != null && Type == other.Type && Value == other.Value && FormatType == other.FormatType;
    }

    /// <summary>
    /// A technostring put together from parts.
    /// </summary>
    [Serializable]
    public class CustomTechnoSettings
    {
        public List<CustomTechnoItem> Items = new List<CustomTechnoItem>();

        public bool IsEqual(CustomTechnoSettings other)
        {
            if (other == null || other.Items.Count != Items.Count)
                return false;
            for (int i = 0; i < Items.Count; i++)
                if (!Items[i].IsEqual(other.Items[i]))
                    return false;
            return true;
        }

        public void SaveToXml(XmlNode parent)
        {
            XmlNode node = parent.AppendChild(parent.OwnerDocument.CreateElement("CustomTechno"));
            foreach (CustomTechnoItem item in Items)
            {
                XmlNode n = node.AppendChild(node.OwnerDocument.CreateElement("Item"));
                XmlHelper.AddElement(n, "Type", (int)item.Type);
                XmlHelper.AddElement(n, "Value", item.Value);
                XmlHelper.AddElement(n, "Format", (int)item.FormatType);
            }
        }

        public void LoadFromXml(XmlNode parent)
        {
            Items.Clear();
            XmlNode node = parent?["CustomTechno"];
            if (node == null)
                return;
            foreach (XmlNode n in node.SelectNodes("Item"))
                Items.Add(new CustomTechnoItem
                {
                    Type = (CustomTechnoType)XmlHelper.LoadElementInt(n, "Type", 0),
                    Value = XmlHelper.LoadElementString(n, "Value", ""),
                    FormatType = (CustomTechnoFormatType)XmlHelper.LoadElementInt(n, "Format", 0),
                });
        }
    }
}
