using System;
using System.Runtime.Serialization;
using System.Xml;

namespace qualelia.HD.Common
{
    /// <summary>
    /// A licence kept free for one client (by client name): a client licence, a QPanel licence
    /// or both.
    /// </summary>
    [DataContract]
    public class HdSACReservedLicense : IEquatable<HdSACReservedLicense>
    {
        [DataMember]
        public string Name = "";
        [DataMember]
        public bool ClientLicense;
        [DataMember]
        public bool QPanelLicense;

        public HdSACReservedLicense Clone() => (HdSACReservedLicense)MemberwiseClone();

        public bool Equals(HdSACReservedLicense other) =>
            other != null && string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase)
            && ClientLicense == other.ClientLicense && QPanelLicense == other.QPanelLicense;

        public override bool Equals(object obj) => Equals(obj as HdSACReservedLicense);
        public override int GetHashCode() => (Name ?? "").ToUpperInvariant().GetHashCode();

        public void SaveToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "Name", Name);
            XmlHelper.AddElement(xmlOut, "Client", ClientLicense);
            XmlHelper.AddElement(xmlOut, "QPanel", QPanelLicense);
        }

        public void LoadFromXml(XmlNode xmlIn)
        {
            Name = XmlHelper.LoadElementString(xmlIn, "Name", Name);
            ClientLicense = XmlHelper.LoadElementBool(xmlIn, "Client", ClientLicense);
            QPanelLicense = XmlHelper.LoadElementBool(xmlIn, "QPanel", QPanelLicense);
        }
    }

    /// <summary>
    /// The licences of the server as it reports them.
    /// </summary>
    [DataContract]
    public class LicenseInformation
    {
        [DataMember]
        public int ClientLicenses;
        [DataMember]
        public int ClientLicensesInUse;
        [DataMember]
        public int QPanelLicenses;
        [DataMember]
        public int QPanelLicensesInUse;
        [DataMember]
        public int ReservedLicenses;
    }
}
