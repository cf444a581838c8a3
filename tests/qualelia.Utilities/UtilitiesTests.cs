using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Xml;
using Microsoft.CSharp;
using qualelia.Utilities;
using qualelia.Utilities.Interfaces;
using Xunit;
using X = qualelia.Utilities.XmlHelperWithoutSignalId;

namespace qualelia.Tests.Utilities
{
    public class UtilitiesTests
    {
        [Fact]
        public void ProfilerValueReadsBackInNewProcess()
        {
            string section = @"Tests\" + Guid.NewGuid().ToString("N");
            IProfiler profiler = qualelia.Utility.AppProfiler.CreateProfiler(section);
            profiler.WriteProfileInt("View", "Width", 1234);
            profiler.WriteProfileColor("View", "Back", Color.FromArgb(255, 10, 20, 30));
            string exe = Path.Combine(Path.GetTempPath(), "profread_" + Guid.NewGuid().ToString("N") + ".exe");
            try
            {
                // A second program run: a small exe that reads the values through its own profiler.
                var options = new CompilerParameters(new[] { typeof(Profiler).Assembly.Location, "System.Drawing.dll" }, exe) { GenerateExecutable = true };
                var result = new CSharpCodeProvider().CompileAssemblyFromSource(options,
                    "class P { static void Main(string[] a) { var p = qualelia.Utility.AppProfiler.CreateProfiler(a[0]);" +
                    " System.Console.Write(p.ReadProfileInt(\"View\", \"Width\", -1) + \" \" + p.ReadProfileColor(\"View\", \"Back\", System.Drawing.Color.Empty).B); } }");
                Assert.False(result.Errors.HasErrors);
                File.Copy(typeof(Profiler).Assembly.Location, Path.Combine(Path.GetTempPath(), "qualelia.Utilities.dll"), true);
                var psi = new ProcessStartInfo("mono", "\"" + exe + "\" \"" + section + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
                using (Process p = Process.Start(psi))
                {
                    string output = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    Assert.Equal("1234 30", output);
                }
            }
            finally
            {
                File.Delete(exe);
                qualelia.Utility.AppProfiler.CreateProfiler("Tests").Delete(section.Substring(6));
            }
            Assert.Equal(-1, qualelia.Utility.AppProfiler.CreateProfiler(section).ReadProfileInt("View", "Width", -1));
        }

        [Fact]
        public void ProfilerReturnsDefaultsAndListsNames()
        {
            IProfiler profiler = new Profiler(@"Software\qualelia\Tests\" + Guid.NewGuid().ToString("N"), false);
            Assert.Empty(profiler.GetValueNames("Missing"));
            profiler.WriteProfileString("S", "text", "abc");
            profiler.WriteProfileDouble("S", "d", 0.1);
            profiler.WriteProfileBool("S\\sub", "b", false);
            // A value of another kind than asked for gives the default, not an exception.
            Assert.Equal(7, profiler.ReadProfileInt("S", "text", 7));
            Assert.Equal(0.1, profiler.ReadProfileDouble("S", "d", 0));
            Assert.False(profiler.ReadProfileBool("S\\sub", "b", true));
            Assert.Equal(new[] { "sub" }, profiler.GetKeyNames("S"));
            profiler.DeleteValue("S", "d");
            Assert.Equal(new[] { "text" }, profiler.GetValueNames("S"));
            profiler.Delete("");
            Assert.Empty(profiler.GetKeyNames(""));
        }

        [Fact]
        public void StaticCryptPasswordDecryptsToItself()
        {
            StaticCrypt crypt = StaticCrypt.Instance();
            string encrypted = crypt.Encrypt("pässwörd 1");
            Assert.NotEqual("pässwörd 1", encrypted);
            Assert.NotEqual(encrypted, crypt.Encrypt("pässwörd 1"));
            Assert.Equal("pässwörd 1", crypt.Decrypt(encrypted));
            // The fixed form for text constants: same input, same result.
            Assert.Equal(crypt.Encrypt("const", false), crypt.Encrypt("const", false));
            Assert.Equal("const", crypt.Decrypt(crypt.Encrypt("const", false)));
            Assert.Equal("", crypt.Decrypt("not encrypted"));
            Assert.Equal("", crypt.Encrypt(null));
        }

        [Fact]
        public void XmlHelperWritesAndReadsBackEachType()
        {
            var doc = new XmlDocument();
            XmlNode n = doc.AppendChild(doc.CreateElement("root"));
            var guid = Guid.NewGuid();
            X.AddElement(n, "b", true);
            X.AddElement(n, "i", -5);
            X.AddElement(n, "u", uint.MaxValue);
            X.AddElement(n, "l", long.MinValue);
            X.AddElement(n, "ul", ulong.MaxValue);
            X.AddElement(n, "s", (short)-3);
            X.AddElement(n, "us", (ushort)65535);
            X.AddElement(n, "d", 0.1 + 0.2);
            X.AddElement(n, "c", Color.FromArgb(128, 1, 2, 3));
            X.AddElement(n, "g", guid);
            X.AddElement(n, "sl", new List<string> { "a", "b c" });
            X.AddElement(n, "st", new List<string> { "x;y", "z" }, '\t');
            X.AddElement(n, "il", new List<int> { 1, -2 });
            X.AddElement(n, "dl", new List<double> { 1.5, -2e-9 });
            X.AddElement(n, "r", new Rectangle(1, 2, 30, 40));
            X.AddElement(n, "ba", new byte[] { 0, 171, 255 });
            X.AddElement(n, "ip", IPAddress.Parse("127.0.0.1"));
            X.AddElement(n, "mac", PhysicalAddress.Parse("0012AB34CD56"));
            X.AddElement(n, "str", "<text & more>");
            X.AddElement(n, "ts", TimeSpan.FromMinutes(5).Ticks);
            X.AddElementEnum(n, "e", DayOfWeek.Friday);
            X.AddElement(n, "hex", "1F");
            X.WriteAttribute(n, "as", "v");
            X.WriteAttribute(n, "ab", true);
            X.WriteAttribute(n, "ai", 42);
            X.WriteAttribute(n, "ad", 1e-300);
            X.WriteAttribute(n, "ag", guid);

            Assert.True(X.LoadElementBool(n, "b"));
            Assert.Equal(-5, X.LoadElementInt(n, "i"));
            Assert.Equal(uint.MaxValue, X.LoadElementUInt32(n, "u", 0));
            Assert.Equal(long.MinValue, X.LoadElementInt64(n, "l", 0));
            Assert.Equal(ulong.MaxValue, X.LoadElementUInt64(n, "ul", 0));
            Assert.Equal(-3, X.LoadElementInt16(n, "s", 0));
            Assert.Equal(65535, X.LoadElementUInt16(n, "us", 0));
            Assert.Equal(0.1 + 0.2, X.LoadElementDouble(n, "d"));
            Assert.Equal(Color.FromArgb(128, 1, 2, 3).ToArgb(), X.LoadElementColor(n, "c", Color.Empty).ToArgb());
            Assert.Equal(guid, X.LoadElementGuid(n, "g", Guid.Empty));
            Assert.Equal(new List<string> { "a", "b c" }, X.LoadElementStringList(n, "sl"));
            Assert.Equal(new List<string> { "x;y", "z" }, X.LoadElementStringList(n, "st", '\t'));
            Assert.Equal(new List<int> { 1, -2 }, X.LoadElementIntList(n, "il"));
            Assert.Equal(new List<double> { 1.5, -2e-9 }, X.LoadElementDoubleList(n, "dl"));
            Assert.Equal(new Rectangle(1, 2, 30, 40), X.LoadElementRectangle(n, "r", Rectangle.Empty));
            Assert.Equal(new byte[] { 0, 171, 255 }, X.LoadElementByteArray(n, "ba", null));
            Assert.Equal(IPAddress.Parse("127.0.0.1"), X.LoadElementIPAddress(n, "ip", null));
            Assert.Equal(PhysicalAddress.Parse("0012AB34CD56"), X.LoadElementPhysicalAddress(n, "mac", null));
            Assert.Equal("<text & more>", X.LoadElementString(n, "str"));
            Assert.Equal(TimeSpan.FromMinutes(5), X.LoadElementTimeSpan(n, "ts", TimeSpan.Zero));
            Assert.Equal(DayOfWeek.Friday, X.LoadElementEnum(n, "e", DayOfWeek.Monday));
            Assert.Equal(31, X.LoadElementHexInt(n, "hex"));
            Assert.Equal("v", X.LoadAttributeString(n, "as", ""));
            Assert.True(X.LoadAttributeBool(n, "ab", false));
            Assert.Equal(42, X.LoadAttributeInt(n, "ai", 0));
            Assert.Equal(42u, X.LoadAttributeUInt32(n, "ai", 0));
            Assert.Equal(1e-300, X.LoadAttributeDouble(n, "ad", 0));
            Assert.Equal(guid, X.LoadAttributeGuid(n, "ag", Guid.Empty));
            // Missing or unreadable values give the default.
            Assert.Equal(9, X.LoadElementInt(n, "str", 9));
            Assert.Equal(DayOfWeek.Monday, X.LoadElementEnum(n, "none", DayOfWeek.Monday));
        }

        [Fact]
        public void XmlWriterElementsReadBack()
        {
            var sw = new StringWriter();
            using (XmlWriter w = XmlWriter.Create(sw))
            {
                w.WriteStartElement("root");
                X.AddElement(w, "b", true);
                X.AddElement(w, "i", 7);
                X.AddElement(w, "d", 2.5e10);
                X.AddElement(w, "ts", TimeSpan.FromSeconds(90));
                X.AddElement(w, "c", Color.Red);
                X.AddElement(w, "l", new List<string> { "p", "q" }, '\t');
                X.AddElementEnum(w, "e", DayOfWeek.Sunday);
                w.WriteEndElement();
            }
            var doc = new XmlDocument();
            doc.LoadXml(sw.ToString());
            XmlNode n = doc.DocumentElement;
            Assert.Equal(new object[] { true, 7, 2.5e10, TimeSpan.FromSeconds(90), Color.Red.ToArgb(), "p|q", DayOfWeek.Sunday },
                new object[] { X.LoadElementBool(n, "b"), X.LoadElementInt(n, "i"), X.LoadElementDouble(n, "d"),
                    X.LoadElementTimeSpan(n, "ts", TimeSpan.Zero), X.LoadElementColor(n, "c", Color.Empty).ToArgb(),
                    string.Join("|", X.LoadElementStringList(n, "l", '\t')), X.LoadElementEnum(n, "e", DayOfWeek.Monday) });
        }
    }
}
