using System;
using System.DirectoryServices;

using System.DirectoryServices.AccountManagement;
using System.Reflection;
using HarmonyLib;

namespace qualelia.User
{
    /// <summary>
    /// Static helpers for the current Windows user and the encoded "domain\name\tsid" user format.
    /// </summary>
    public class ADHelper
    {
        // indicates, whether InitializeCurrentWindowsUser was called
        static bool bCurrentWindowsUserInitialized;
        // domain of current user
        static string currentWindowsUserDomain;
        // name of current user
        static string currentWindowsUserName;
        // SID of current user
        static string currentWindowsUserSid;

        /// <summary>
        /// Mono's DirectoryEntry talks LDAP through Novell.Directory.Ldap, whose connection, when it
        /// closes, sends its unbind and closes its stream before it stops its reader thread, which then
        /// races it: a NullReferenceException out of Dispose or a finalizer, or an
        /// ObjectDisposedException on the reader thread, which ends the process. There the unbind is
        /// left out, so the reader is stopped before the stream closes. That stop is an abort, which
        /// now and then leaves the connection's message list locked; the finalizer of each of its
        /// messages would wait for that lock for ever, and with it every finalizer of the process.
        /// There a closed connection's list, which its close emptied, is left alone.
        /// .NET has no such connection.
        /// </summary>
        static ADHelper()
        {
            Type connection = typeof(DirectoryEntry).GetField("_conn", BindingFlags.Instance | BindingFlags.NonPublic)?
                .FieldType.Assembly.GetType("Novell.Directory.Ldap.Connection");
            if (connection != null)
            {
                var harmony = new Harmony("qualelia.User");
                harmony.Patch(AccessTools.Method(connection, "shutdown"), new HarmonyMethod(typeof(ADHelper), nameof(WithoutUnbind)));
                harmony.Patch(AccessTools.Method(connection, "removeMessage"), new HarmonyMethod(typeof(ADHelper), nameof(WhileOpen)));
            }
        }

        static void WithoutUnbind(object __instance) => Traverse.Create(__instance).Field("bindProperties").SetValue(null);

        static bool WhileOpen(object __instance) => Traverse.Create(__instance).Field("clientActive").GetValue<bool>();

        public static string GetDomainController(IADConnectionConfig config)
        {
            try
            {
                string path = "LDAP://" + config.Domain + "/RootDSE";
                using (DirectoryEntry entry = new DirectoryEntry(path,
                                                             config.User,
                                                             config.Password,
                                                             AuthenticationTypes.Secure))
                {
                    LoadRootDse(entry);
                    // Returns null when the attribute is absent or any bind error occurs.
                    return entry.Properties["dnsHostName"].Value?.ToString();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Mono's DirectoryEntry searches "RootDSE" as a DN, which fails; its own RootDSE read (once
        /// Name is asked) leaves a connection open until it is collected. There the entry is pointed
        /// at the RootDSE's own DN, the empty one.
        /// </summary>
        internal static void LoadRootDse(DirectoryEntry entry)
        {
            typeof(DirectoryEntry).GetField("_Fdn", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(entry, "");
        }

        /// <summary>
        /// Mono's DirectoryEntry, built on Novell.Directory.Ldap, hands every value out as a string
        /// decoded as UTF-8, which breaks binary ones (objectSid, tokenGroups). There they are read
        /// again as bytes over the entry's own LDAP connection; .NET's entries hold bytes already.
        /// </summary>
        internal static void LoadBinaryValues(DirectoryEntry entry, params string[] names)
        {
            const BindingFlags inner = BindingFlags.Instance | BindingFlags.NonPublic;
            PropertyInfo connection = typeof(DirectoryEntry).GetProperty("conn", inner);
            if (connection == null)
                return;
            string dn = (string)typeof(DirectoryEntry).GetProperty("Fdn", inner).GetValue(entry);
            dynamic ldapEntry = ((dynamic)connection.GetValue(entry)).Read(dn, names);
            foreach (string name in names)
            {
                dynamic attribute = ldapEntry.getAttribute(name);
                PropertyValueCollection values = entry.Properties[name];
                values.Value = null;
                if (attribute != null)
                    foreach (sbyte[] value in attribute.ByteValueArray)
                        values.Add((byte[])(Array)value);
            }
        }

        public static bool IsLoggedIntoDomain()
        {
            try
            {
                // A local logon reports the machine name as its domain, so equality means no
                // domain.
                return !System.Environment.UserDomainName.Equals(System.Environment.MachineName, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // return false under Linux, etc.
                return false;
            }
        }

        public static string EncodeCurrentWindowsUserName()
        {
            if (GetCurrentWindowsUser(out string domain, out string userName, out string sid))
            {
                return EncodeName(domain, userName, sid);
            }
            return null;
        }

        public static bool GetCurrentWindowsUser(out string domain, out string userName, out string sid)
        {
            // The lookup runs at most once per process, even when it failed; the check is not
            // locked.
            if (!bCurrentWindowsUserInitialized)
            {
                InitializeCurrentWindowsUser();
            }
            domain = currentWindowsUserDomain;
            userName = currentWindowsUserName;
            sid = currentWindowsUserSid;
            return !String.IsNullOrEmpty(sid);
        }

        static void InitializeCurrentWindowsUser()
        {
            // Set before the lookup so a throwing call is not retried later.
            bCurrentWindowsUserInitialized = true;
            currentWindowsUserDomain = null;
            currentWindowsUserName = null;
            currentWindowsUserSid = null;

            // check if we are logged into a domain
            if (!IsLoggedIntoDomain()) return;

            try
            {
                UserPrincipal currentPrincipal = UserPrincipal.Current;
                // A machine-context principal is a local account and is left unset.
                if (currentPrincipal.ContextType == ContextType.Machine)
                    return;
                currentWindowsUserDomain = ADHelper.ParseDomainFromDistinguishedName(currentPrincipal.DistinguishedName);
                currentWindowsUserName = currentPrincipal.SamAccountName;
                currentWindowsUserSid = currentPrincipal.Sid.ToString();
            }
            catch (Exception)
            {
            }
        }

        public static string CreateADName(string domain, string userName)
        {
            return domain + "\\" + userName;
        }

        public static bool SplitADName(string fullName, out string domain, out string userName)
        {
            domain = null;
            userName = null;
            if (String.IsNullOrEmpty(fullName))
            {
                return false;
            }
            int idxDomainEnd = fullName.IndexOf('\\');
            // A missing backslash or one at index 0 (empty domain) fails; "corp\" gives an empty
            // user name.
            if (idxDomainEnd <= 0) return false;
            domain = fullName.Substring(0, idxDomainEnd);
            userName = idxDomainEnd < fullName.Length - 1 ? fullName.Substring(idxDomainEnd + 1) : "";
            return true;
        }

        /// <summary>
        /// Encodes a user name without SID. Necessary for library version 1.
        /// Adds a '\t' to the end if the user name contains a back slash.
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public static string EncodeName(string userName)
        {
            if (userName == null) return "";
            if (userName.Contains("\\"))
                return userName + '\t';
            else
                return userName;
        }

        /// <summary>
        /// Example: ("corp", "jo", "S-1-5-21-1") gives "corp\jo\tS-1-5-21-1".
        /// </summary>
        public static string EncodeName(string domain, string name, string sid)
        {
            return domain + "\\" + name + "\t" + sid;
        }
        public static bool DecodeName(string fullName, out string domain, out string name, out string sid)
        {
            domain = null;
            name = null;
            sid = null;
            if (String.IsNullOrEmpty(fullName))
            {
                return false;
            }
            string[] list = fullName.Split('\t');
            // Names without a tab, as written by the one-argument EncodeName, do not decode.
            if (list.Length < 2)
            {
                return false;
            }
            if (!SplitADName(list[0], out domain, out name)) return false;
            sid = list[1];
            return true;
        }

        public static string GetDisplayNameFromEncodedName(string fullName)
        {
            if (String.IsNullOrEmpty(fullName))
            {
                return "";
            }
            // The display part is everything before the tab, e.g. "corp\jo".
            int idxTab = fullName.IndexOf('\t');
            if (idxTab < 0)
            {
                return fullName;
            }
            return fullName.Substring(0, idxTab);
        }

        /// <summary>
        /// Parses the Active Directory distinguished name from the user <see cref="Principal.DistinguishedName"/> and extracts the domain name.
        /// </summary>
        /// <param name="adsPath">The full Active Directory path to the user object</param>
        /// <returns>a string with with the domain e.g. "MyDomain.local"</returns>
        public static string ParseDomainFromDistinguishedName(string adsPath)
        {
            if (String.IsNullOrWhiteSpace(adsPath))
            {
                return String.Empty;
            }
            // Example: CN=Последовательность Test,CN=Users,DC=MyDomain,DC=local
            // https://docs.microsoft.com/en-us/windows/win32/ad/generating-distinguished-names

            // Split String by comma (,)
            var adsPathArray = adsPath.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // Guards input made only of commas, which splits to nothing.
            if (adsPathArray.Length == 0)
            {
                return String.Empty;
            }

            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            // Example: DC=MyDomain,DC=local
            foreach (string splittedString in adsPathArray)
            {
                if (splittedString.StartsWith("DC="))
                {
                    // 3 is the start of the evlauated domain part.
                    // https://docs.microsoft.com/en-us/previous-versions/windows/desktop/adsi/domain-component
                    stringBuilder.Append(splittedString.Substring(3)).Append(".");
                }
            }
            // Remove last '.'
            if (stringBuilder.Length > 0)
                stringBuilder.Remove(stringBuilder.Length - 1, 1);

            return stringBuilder.ToString();
        }
    }

}
