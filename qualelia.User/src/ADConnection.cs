/*
 * Looks up Active Directory over LDAP, or over the Global Catalog, to find a user's SID, group
 * SIDs and display name, and to test the configured connection. Queries start from GetRootEntry.
 * It binds either to the connected domain with the process's own credentials or to the configured
 * domain with the configured user and password. Its path comes from GetLdapRootPath, which reads
 * the RootDSE and caches the naming-context path per domain, user and password hash in a
 * dictionary that every call on the instance shares. GetGroups returns the principal's own SID
 * followed by its group SIDs. Binary attributes pass through ADHelper.LoadBinaryValues before they
 * are cast to byte arrays.
 */
using System;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Text;

namespace qualelia.User
{
    public class ADConnection
    {
        /// <summary>
        /// Read on each call rather than copied, so changes to its properties apply to the next
        /// query.
        /// </summary>
        IADConnectionConfig config;
        /// <summary>
        /// Caches the LDAP root names. Values are not expected to change during the program's life time
        /// ["{domain},User={username},Pass={password hash}"] = "LDAP://DC=MyDomain,DC=local"
        /// </summary>
        ConcurrentDictionary<string, string> cachedRootPaths;

        /// <summary>
        /// No connection is made here; the first query opens one and fills the cache.
        /// </summary>
        public ADConnection(IADConnectionConfig config)
        {
            this.config = config;
            cachedRootPaths = new ConcurrentDictionary<string, string>();
        }

        /// <summary>
        /// Never throws: any exception becomes a false result with a localized status text. When
        /// the connected domain is used, the failure text leaves out both the domain and the
        /// exception message.
        /// </summary>
        public bool TestConnection(out string status)
        {
            try
            {
                using (var rootEntry = GetRootEntry())
                {
                    // Forces the bind and a property read inside the try, so an unreachable or
                    // refused connection fails here and not later.
                    rootEntry.RefreshCache();

                    // test retrieving a property
                    string dn = rootEntry.Properties["distinguishedName"].Value as string;
                    // convert "DC=MyDomain, DC=local" to "MyDomain.local"
                    string displayDomainname = DistinguishedDomainNameToDisplayName(dn);
                    status = string.Format(Properties.Resources.TestADOk, displayDomainname);
                    return true;
                }
            }
            catch (Exception ex)
            {
                if (config.UseConnectedDomain)
                    status = Properties.Resources.TestADFailNoDomain;
                else
                    status = string.Format(Properties.Resources.TestADFail, config.Domain, ex.Message);

                return false;
            }
        }

        /// <summary>
        /// The SecurityIdentifier constructor throws on a malformed SID string. The filter matches
        /// a user or a foreign security principal whose binary objectSid equals the escaped bytes
        /// from SidToLdapQueryString. The search runs with the configured root entry.
        /// </summary>
        public List<string> GetGroupsForUser(string sid)
        {
            using (DirectoryEntry entry = GetRootEntry())
            using (DirectorySearcher ds = new DirectorySearcher(entry))
            {
                SecurityIdentifier identity = new SecurityIdentifier(sid);
                ds.Filter = string.Format("(&(|(objectClass=user)(objectClass=foreignSecurityPrincipal))(objectSid={0}))", SidToLdapQueryString(identity));
                return GetGroups(ds);
            }
        }

        /// <summary>
        /// The user's own credentials are used only to find the SID, which also checks that they
        /// bind. The group search then runs with the configured connection, not as that user.
        /// </summary>
        public List<string> GetGroupsForUser(string domain, string userName, string password)
        {
            string sid = GetSidFromUser(domain, userName, password);
            return GetGroupsForUser(sid);
        }

        /// <summary>
        /// Binds to the given domain's root as the user, with secure authentication, so a wrong
        /// password makes the bind or search throw. A name containing '@' is matched as
        /// userPrincipalName, any other as sAMAccountName, after escaping. The first match wins.
        /// </summary>
        private string GetSidFromUser(string domain, string userName, string password)
        {
            using (DirectoryEntry entry = new DirectoryEntry(GetLdapRootPath(domain, userName, password),
                                                             userName,
                                                             password,
                                                             AuthenticationTypes.Secure))
            {
                using (DirectorySearcher ds = new DirectorySearcher(entry))
                {
                    if (userName.Contains("@"))
                    {
                        ds.Filter = string.Format("(&(objectClass=user)(userPrincipalName={0}))", EscapeLdapFilterValue(userName));
                    }
                    else
                    {
                        ds.Filter = string.Format("(&(objectClass=user)(sAMAccountName={0}))", EscapeLdapFilterValue(userName));
                    }

                    ds.PropertiesToLoad.Add("objectSid");

                    SearchResult result = ds.FindOne();
                    if (result == null)
                    {
                        throw new Exception(Properties.Resources.ErrUserNotFoundInDomain);
                    }
                    // objectSid is cast to byte[] on the next line, so it is first reread as bytes
                    // where the directory classes hand values out as strings.
                    ADHelper.LoadBinaryValues(result.GetDirectoryEntry(), "objectSid");
                    byte[] rawSid = (byte[])result.GetDirectoryEntry().Properties["objectSid"].Value;
                    // Turns the binary SID into its string form, the same form
                    // GetGroupsForUser(string) parses.
                    return new SecurityIdentifier(rawSid, 0).ToString();
                }
            }
        }

        /// <summary>
        /// Expects a searcher whose filter already targets one principal. It throws if nothing
        /// matches, and otherwise takes the first result. It has two paths: a foreign security
        /// principal gets a membership search, and any other principal gets its tokenGroups read.
        /// </summary>
        private List<string> GetGroups(DirectorySearcher ds)
        {
            ds.PropertiesToLoad.Add("sAMAccountName");
            ds.PropertiesToLoad.Add("objectSid");
            ds.PropertiesToLoad.Add("objectClass");
            ds.PropertiesToLoad.Add("distinguishedName");

            SearchResult result = ds.FindOne();
            if (result == null)
            {
                throw new Exception(Properties.Resources.ErrUserNotFoundInDomain);
            }
            List<string> groups = new List<string>();
            DirectoryEntry directoryEntry = result.GetDirectoryEntry();
            bool bForeign = false;
            // objectClass is multi-valued, so every class is checked for foreignSecurityPrincipal.
            foreach (string oc in directoryEntry.Properties["objectClass"])
            {
                if (oc == "foreignSecurityPrincipal")
                {
                    bForeign = true;
                    break;
                }
            }

            if (bForeign)
            {
                // The principal's distinguished name becomes the member value of a new filter.
                // That filter runs on the same searcher, and so from the same search root.
                string distinguishedName = directoryEntry.Properties["distinguishedName"][0].ToString();

                // https://msdn.microsoft.com/en-us/library/aa746475(v=vs.85).aspx
                ds.Filter = "(&(objectCategory=Group)(groupType:1.2.840.113556.1.4.803:=2147483648)(member:1.2.840.113556.1.4.1941:=" + distinguishedName + "))";
                // Lets the search follow referrals to other naming contexts or domains.
                ds.ReferralChasing = ReferralChasingOption.All;
                // Drops the four properties added above so that each group result carries only its
                // objectSid.
                ds.PropertiesToLoad.Clear();
                ds.PropertiesToLoad.Add("objectSid");
                using (SearchResultCollection directGroups = ds.FindAll())
                {
                    SecurityIdentifier sidMachine = new SecurityIdentifier((byte[])directoryEntry.Properties["objectSid"].Value, 0);
                    // the SID of the foreign security principal itself
                    groups.Add(sidMachine.ToString());

                    // Each matching group adds the first value of its objectSid. The result is the
                    // principal's SID followed by the groups in search order.
                    foreach (SearchResult sr in directGroups)
                    {
                        SecurityIdentifier sidGroup = new SecurityIdentifier((byte[])sr.Properties["objectSid"][0], 0);
                        groups.Add(sidGroup.ToString());
                    }
                    return groups;
                }
            }

            // refresh cached user properties
            directoryEntry.RefreshCache(new string[] { "tokenGroups" });
            // tokenGroups is computed by the directory and returned only when asked for by name,
            // which the RefreshCache call above does. Both it and objectSid are then reread as
            // bytes because each value is cast to byte[] below.
            ADHelper.LoadBinaryValues(directoryEntry, "objectSid", "tokenGroups");
            PropertyValueCollection tokenGroups = directoryEntry.Properties["tokenGroups"];
            SecurityIdentifier identity = new SecurityIdentifier((byte[])directoryEntry.Properties["objectSid"].Value, 0);
            // The own SID goes first, then one entry per tokenGroups value. For example, a user in
            // two groups yields three SIDs.
            groups.Add(identity.ToString());

            for (int i = 0; i < tokenGroups.Count; i++)
            {
                SecurityIdentifier group = new SecurityIdentifier((byte[])tokenGroups[i], 0);
                groups.Add(group.ToString());
            }
            return groups;
        }

        /// <summary>
        /// Gets an LDAP root entry for the currently configured domain
        /// </summary>
        /// <returns>An LDAP root entry the <see cref="DirectoryEntry"/> that should be disposed by the caller after use</returns>
        private DirectoryEntry GetRootEntry()
        {
            string path;
            // For the connected domain, an empty domain and null credentials give the key "" and a
            // serverless RootDSE read, and the entry binds as the current process. Otherwise the
            // configured user and password are used both for the root-path lookup and for the
            // returned entry.
            if (config.UseConnectedDomain)
            {
                path = GetLdapRootPath("", null, null);
                return new DirectoryEntry(path);
            }
            else
            {
                string password = config.Password;
                path = GetLdapRootPath(config.Domain, config.User, password);
                return new DirectoryEntry(path, config.User, password, AuthenticationTypes.Secure);
            }
        }

        /// <summary>
        /// Null or empty gives "". Parts split at commas are kept only if they start with "DC=" as
        /// they stand, and are joined with dots. For example, "CN=Users,DC=MyDomain,DC=local" gives
        /// "MyDomain.local".
        /// </summary>
        private string DistinguishedDomainNameToDisplayName(string dn)
        {
            // convert "DC=MyDomain, DC=local" to "MyDomain.local"
            if (String.IsNullOrEmpty(dn)) return "";

            StringBuilder sb = new StringBuilder();
            string[] strs = dn.Split(new[] { ',' });
            foreach (string s in strs)
            {
                if (s.StartsWith("DC="))
                {
                    if (sb.Length > 0)
                        sb.Append(".");
                    sb.Append(s.Substring(3));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The cache key is the domain plus ",User=" and ",Pass=" parts when those are non-null.
        /// For example, domain "corp", user "bob" and a password give "corp,User=bob,Pass="
        /// followed by the password's hash code. A cache hit returns without any network access.
        /// </summary>
        private string GetLdapRootPath(string domain, string user, string pass)
        {
            string dictKey = domain;
            if (user != null)
            {
                dictKey += ",User=" + user;
            }
            if (pass != null)
            {
                dictKey += ",Pass=" + pass.GetHashCode().ToString();
            }
            if (cachedRootPaths.TryGetValue(dictKey, out string ldapRootPath))
                return ldapRootPath;

            if (domain.Length > 0)
                domain = domain + "/";

            // Only the COM error with that specific code, for a non-empty domain not ending in
            // ".com" or ".local", is rewrapped. The new message adds a hint naming the domain
            // without its trailing slash. Other errors propagate unchanged.
            try
            {
                using (DirectoryEntry entry = new DirectoryEntry("LDAP://" + domain + "RootDSE", user, pass, AuthenticationTypes.Secure))
                {
                    // Points the entry at the RootDSE itself where the directory classes would
                    // otherwise fail to read it.
                    ADHelper.LoadRootDse(entry);
                    if (config.UseGlobalCatalog)
                        ldapRootPath = "GC://" + domain + entry.Properties["rootDomainNamingContext"].Value;
                    else
                        ldapRootPath = "LDAP://" + domain + entry.Properties["defaultNamingContext"].Value;

                    // Written only after a successful read, so a failed lookup is retried on the
                    // next call. Concurrent first calls may each query the directory, and the last
                    // write stands.
                    cachedRootPaths[dictKey] = ldapRootPath;
                    return ldapRootPath;
                }
            }
            catch (COMException ce) when (ce.ErrorCode == unchecked((int)0x8007203A) && domain.Length > 0 && !domain.EndsWith(".com/") && !domain.EndsWith(".local/"))
            {   // This error is thrown when the server is unable to contact the given domain
                // HACK: Give a better error message in that case, telling the user to try the fully qualified domain name
                //       It would be better to check with a NetApi32 call.
                throw new Exception(ce.Message + "\r\n" + string.Format(Properties.Resources.ErrFullyQualifiedDomain, domain.Substring(0, domain.Length - 1)));
            }
        }

        /// <summary>
        /// Writes each byte of the binary SID as a backslash and two uppercase hex digits; for
        /// example, bytes 1 and 5 give "\01\05". Every byte is therefore escaped, including any
        /// that would otherwise be filter metacharacters.
        /// </summary>
        private string SidToLdapQueryString(SecurityIdentifier sid)
        {
            byte[] sidBytes = new byte[sid.BinaryLength];
            sid.GetBinaryForm(sidBytes, 0);
            StringBuilder sb = new StringBuilder();
            foreach (byte b in sidBytes)
            {
                sb.Append("\\");
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Replaces backslash, '*', '(', ')' and NUL with their backslash-hex escapes and leaves
        /// every other character as is. For example, "a*b(c)" becomes "a\2ab\28c\29".
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char ch in value)
            {
                switch (ch)
                {
                    case '\\': sb.Append("\\5c"); break;
                    case '*': sb.Append("\\2a"); break;
                    case '(': sb.Append("\\28"); break;
                    case ')': sb.Append("\\29"); break;
                    case '\0': sb.Append("\\00"); break;
                    default: sb.Append(ch); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Uses the same SID filter as GetGroupsForUser and throws when nothing matches. It returns
        /// null if the entry has no displayName or its value is not a string.
        /// </summary>
        public string GetDisplayNameForUser(string sid)
        {
            using (DirectoryEntry entry = GetRootEntry())
            using (DirectorySearcher ds = new DirectorySearcher(entry))
            {
                SecurityIdentifier identity = new SecurityIdentifier(sid);
                ds.Filter = string.Format("(&(|(objectClass=user)(objectClass=foreignSecurityPrincipal))(objectSid={0}))", SidToLdapQueryString(identity));
                SearchResult result = ds.FindOne();
                if (result == null)
                {
                    throw new Exception(Properties.Resources.ErrUserNotFoundInDomain);
                }
                return result.GetDirectoryEntry().Properties["displayName"].Value as string;
            }
        }
    }

}
