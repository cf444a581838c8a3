using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Principal;
using System.Threading;
using qualelia.User;
using Xunit;

namespace qualelia.Tests.User
{
    public class ADHelperTests
    {
        [Fact]
        public void EncodedNamesRoundTrip()
        {
            string encoded = ADHelper.EncodeName("corp", "jo", "S-1-5-21-7");
            Assert.True(ADHelper.DecodeName(encoded, out string domain, out string name, out string sid));
            Assert.Equal(new[] { "corp", "jo", "S-1-5-21-7" }, new[] { domain, name, sid });
            Assert.Equal(@"corp\jo", ADHelper.GetDisplayNameFromEncodedName(encoded));
            Assert.True(ADHelper.SplitADName(ADHelper.CreateADName("corp", "jo"), out domain, out name));
            Assert.Equal(new[] { "corp", "jo" }, new[] { domain, name });
            Assert.Equal("corp.local", ADHelper.ParseDomainFromDistinguishedName("CN=Jo,CN=Users,DC=corp,DC=local"));
            // Library version 1 names: only a name with a backslash gets the tab.
            Assert.Equal("jo", ADHelper.EncodeName("jo"));
            Assert.Equal("corp\\jo\t", ADHelper.EncodeName(@"corp\jo"));
        }

        [Fact]
        public void NamesWithoutDomainOrSidDoNotDecode()
        {
            Assert.False(ADHelper.SplitADName(@"\jo", out _, out _));
            Assert.False(ADHelper.SplitADName("jo", out _, out _));
            Assert.True(ADHelper.SplitADName(@"corp\", out _, out string name));
            Assert.Equal("", name);
            Assert.False(ADHelper.DecodeName(@"corp\jo", out _, out _, out _));
            Assert.Equal("jo", ADHelper.GetDisplayNameFromEncodedName("jo"));
        }
    }

    /// <summary>
    /// A plain directory server on 127.0.0.1 (Debian's slapd) holding a domain DC=test,DC=local, its
    /// RootDSE naming contexts and one user with its SID, token groups and display name.
    /// </summary>
    public sealed class Slapd : IDisposable
    {
        public const string Admin = "CN=admin,DC=test,DC=local", Password = "secret";
        public static readonly string Jo = Sid(1104), Users = Sid(513), Staff = Sid(1105);
        private readonly string dir = Path.Combine(Path.GetTempPath(), "slapd-" + Guid.NewGuid().ToString("N"));
        private readonly Process process;
        public readonly int Port;

        // Sub-authorities with bytes over 0x7F, as a real domain's have: they are no valid UTF-8.
        static string Sid(int rid) => "S-1-5-21-3623811015-3361044348-30300820-" + rid;

        static string Base64(string sid)
        {
            var s = new SecurityIdentifier(sid);
            var bytes = new byte[s.BinaryLength];
            s.GetBinaryForm(bytes, 0);
            return Convert.ToBase64String(bytes);
        }

        public Slapd()
        {
            Directory.CreateDirectory(Path.Combine(dir, "db"));
            const string oid = "1.3.6.1.4.1.55555.", bin = "EQUALITY octetStringMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.40", str = "SYNTAX 1.3.6.1.4.1.1466.115.121.1.15";
            File.WriteAllText(Path.Combine(dir, "ad.schema"),
                $"attributetype ( {oid}1 NAME 'objectSid' {bin} )\nattributetype ( {oid}2 NAME 'tokenGroups' {bin} )\n" +
                $"attributetype ( {oid}3 NAME 'sAMAccountName' EQUALITY caseIgnoreMatch {str} )\n" +
                $"attributetype ( {oid}4 NAME 'defaultNamingContext' {str} )\nattributetype ( {oid}5 NAME 'rootDomainNamingContext' {str} )\n" +
                $"attributetype ( {oid}6 NAME 'dnsHostName' {str} )\n" +
                $"objectclass ( {oid}7 NAME 'user' SUP top STRUCTURAL MUST cn MAY ( objectSid $ sAMAccountName $ tokenGroups $ displayName ) )\n");
            File.WriteAllText(Path.Combine(dir, "root.ldif"),
                "dn:\ndefaultNamingContext: DC=test,DC=local\nrootDomainNamingContext: DC=test,DC=local\ndnsHostName: dc1.test.local\n");
            File.WriteAllText(Path.Combine(dir, "data.ldif"),
                "dn: DC=test,DC=local\nobjectClass: domain\nobjectClass: extensibleObject\ndc: test\ndistinguishedName: DC=test,DC=local\n\n" +
                $"dn: CN=Jo Doe,DC=test,DC=local\nobjectClass: user\ncn: Jo Doe\nsAMAccountName: jdoe\ndisplayName: Jo Doe\nobjectSid:: {Base64(Jo)}\n" +
                $"tokenGroups:: {Base64(Users)}\ntokenGroups:: {Base64(Staff)}\n");
            string conf = Path.Combine(dir, "slapd.conf");
            File.WriteAllText(conf, string.Join("\n", "include /etc/ldap/schema/core.schema", "include /etc/ldap/schema/cosine.schema",
                "include /etc/ldap/schema/inetorgperson.schema", $"include {dir}/ad.schema", "modulepath /usr/lib/ldap", "moduleload back_mdb",
                $"rootDSE {dir}/root.ldif", "database mdb", "suffix \"DC=test,DC=local\"", $"rootdn \"{Admin}\"", $"rootpw {Password}",
                $"directory {dir}/db", ""));
            Run("/usr/sbin/slapadd", $"-f {conf} -l {dir}/data.ldif").WaitForExit();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            process = Run("/usr/sbin/slapd", $"-d 0 -f {conf} -h ldap://127.0.0.1:{Port}/");
            // Ready once it answers a search of its root entry.
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
            {
                var search = Run("/usr/bin/ldapsearch", $"-x -H ldap://127.0.0.1:{Port}/ -b \"\" -s base");
                search.WaitForExit();
                if (search.ExitCode == 0)
                    return;
            }
            throw new Exception("slapd did not start");
        }

        /// <summary>Connections to this server still open (one left to the garbage collector stays open until then).</summary>
        public int OpenConnections() => File.ReadLines("/proc/net/tcp").Skip(1)
            .Select(line => line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            .Count(f => f[2].EndsWith(":" + Port.ToString("X4")) && f[3] == "01");

        static Process Run(string file, string args) =>
            Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
            Directory.Delete(dir, true);
        }
    }

    public class ADConnectionTests : IClassFixture<Slapd>
    {
        private class Config : IADConnectionConfig
        {
            public bool UseConnectedDomain { get; set; }
            public bool UseGlobalCatalog { get; set; }
            public string Domain { get; set; }
            public string User { get; set; } = Slapd.Admin;
            public string Password { get; set; } = Slapd.Password;
        }

        private readonly Config config;
        private readonly Slapd ldap;

        public ADConnectionTests(Slapd ldap)
        {
            this.ldap = ldap;
            config = new Config { Domain = "127.0.0.1:" + ldap.Port };
        }

        [Fact]
        public void ConnectionGroupsAndDisplayNameFromDirectory()
        {
            var connection = new ADConnection(config);
            Assert.True(connection.TestConnection(out string status), status);
            Assert.Equal("Connection to domain test.local was successful.", status);
            Assert.Equal(0, ldap.OpenConnections());
            Assert.Equal("Jo Doe", connection.GetDisplayNameForUser(Slapd.Jo));
            Assert.Equal("dc1.test.local", ADHelper.GetDomainController(config));
            Assert.Equal(new[] { Slapd.Jo, Slapd.Users, Slapd.Staff }, connection.GetGroupsForUser(Slapd.Jo));
        }

        [Fact]
        public void WrongPasswordOrUnknownUserFails()
        {
            config.Password = "wrong";
            Assert.False(new ADConnection(config).TestConnection(out string status));
            Assert.StartsWith("Error connecting to domain: " + config.Domain, status);
            config.Password = Slapd.Password;
            var ex = Assert.Throws<Exception>(() => new ADConnection(config).GetDisplayNameForUser(Slapd.Jo + "9"));
            Assert.StartsWith("No such user found in domain.", ex.Message);
        }
    }
}
