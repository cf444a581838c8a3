using System;

namespace qualelia.User.Forms.Controls.ObjectPicker
{
    /// <summary>
    /// One object chosen in the object picker. LogonName and SID are filled from the fetched
    /// attributes (sAMAccountName, objectSid) when the picker returned them.
    /// </summary>
    internal class ADObject
    {
        public ADObject(DS_SELECTION selection)
        {
            Name = selection.pwzName;
            Class = selection.pwzClass;
            Domain = DomainFromPath(selection.pwzADsPath);
        }

        public string Name { get; }
        public string Class { get; }
        public string Domain { get; }
        public string LogonName { get; set; }
        public byte[] SID { get; set; }

        /// <summary>
        /// "WinNT://CORP/jo" gives "CORP"; "LDAP://dc.corp.local/CN=jo,DC=corp,DC=local" gives
        /// "corp.local".
        /// </summary>
        static string DomainFromPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return "";
            if (path.StartsWith("WinNT://", StringComparison.OrdinalIgnoreCase))
            {
                string[] parts = path.Substring(8).Split('/');
                return parts.Length > 1 ? parts[0] : "";
            }
            int idx = path.IndexOf("://", StringComparison.Ordinal);
            string dn = idx < 0 ? path : path.Substring(idx + 3);
            int slash = dn.IndexOf('/');
            if (slash >= 0)
                dn = dn.Substring(slash + 1);
            return ADHelper.ParseDomainFromDistinguishedName(dn);
        }
    }
}
