using System;
using System.Linq;
using System.Xml;
using qualelia.SqlDialect;
using qualelia.Utility;

namespace qualelia.Server.Archiver
{
    /// <summary>
    /// This class represents link from a hd tp resource to its info field
    /// </summary>
    public class HDTimePeriodInfoFieldIndex
    {
        /// <summary>
        /// Gets or sets whether the tp resource has this info field active
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// Gets or sets the name in the database of this info field
        /// </summary>
        public string InfoFieldDbName { get; set; }
        /// <summary>
        /// Gets or sets the dislpay name in the pda user interface of this info field
        /// </summary>
        public string InfoFieldDisplayName { get; set; }
        /// <summary>
        /// Gets or sets the id of this info field in the signal tree
        /// </summary>
        public SignalId SignalId { get; set; }

        /// <summary>
        /// Starts inactive with empty names, unlike an info field, which starts active.
        /// </summary>
        public HDTimePeriodInfoFieldIndex() : this("", "") { }
        public HDTimePeriodInfoFieldIndex(string infoDbName, string infoDisplayName)
        {
            Active = false;
            InfoFieldDbName = infoDbName;
            InfoFieldDisplayName = infoDisplayName;
            SignalId = qualelia.SignalId.Unassigned;
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "Active", Active);
            XmlHelper.AddElement(xmlOut, "DbName", InfoFieldDbName);
            // The display name is only written when it differs from the database name and is not
            // empty, keeping the XML short.
            if(!String.IsNullOrEmpty(InfoFieldDisplayName) && !InfoFieldDisplayName.Equals(InfoFieldDbName))
                XmlHelper.AddElement(xmlOut, "DispName", InfoFieldDisplayName);
            XmlHelper.AddElement(xmlOut, "SigId", SignalId);
        }

        public void LoadFromXml(ArchiverConfiguration archConfig, XmlNode levelNode)
        {
            this.Active = XmlHelper.LoadElementBool(levelNode, "Active", this.Active);
            this.InfoFieldDbName = XmlHelper.LoadElementString(levelNode, "DbName", this.InfoFieldDbName);
            // A missing DispName falls back to the database name just loaded, not to the previous
            // display name; this pairs with the skip in SaveToXml.
            this.InfoFieldDisplayName = XmlHelper.LoadElementString(levelNode, "DispName", this.InfoFieldDbName);
            this.SignalId = XmlHelper.LoadElementSignalId(levelNode, "SigId", this.SignalId);
        }

        /// <summary>
        /// other is not null-checked.
        /// </summary>
        public bool IsSame(HDTimePeriodInfoFieldIndex other)
        {
            if (Active != other.Active) return false;
            if (SignalId != other.SignalId) return false;
            if (InfoFieldDbName != other.InfoFieldDbName) return false;
            if (InfoFieldDisplayName != other.InfoFieldDisplayName) return false;
            return true;
        }
    }
}
