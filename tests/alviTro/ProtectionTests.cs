using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using cytaRio.Shared;
using cytaRio.Shared.Inspectra;
using Xunit;

namespace qualelia.Tests.CytaRioShared
{
    public class ProtectionTests
    {
        /// <summary>The host's register of protectable elements and their schemes.</summary>
        private class Manager : IProtectionManager
        {
            private readonly Dictionary<IProtectableElement, CProtectionScheme> map = new Dictionary<IProtectableElement, CProtectionScheme>();
            private readonly List<IProtectableElement> elements = new List<IProtectableElement>();
            private readonly List<CProtectionScheme> schemes = new List<CProtectionScheme>();

            public void ClearProtection() { map.Clear(); }
            public CProtectionScheme GetProtectionScheme(IProtectableElement e) { return e != null && map.TryGetValue(e, out var s) ? s : null; }
            public void AddProtectedElement(IProtectableElement e, CProtectionScheme s) { AddProtectableElementWithoutScheme(e); map[e] = s; }
            public void AddProtectableElementWithoutScheme(IProtectableElement e) { if (!elements.Contains(e)) elements.Add(e); }
            public void RemoveProtectedElement(IProtectableElement e) { map.Remove(e); }
            public bool IsProtected(IProtectableElement e) { return map.ContainsKey(e); }
            public IProtectableElement GetProtectableElement(Guid id) { return elements.Find(e => e.Identifier == id); }
            public IReadOnlyList<IProtectableElement> GetProtectableElements() { return elements; }
            public IReadOnlyList<IProtectableElement> GetProtectableElements(ProtectionElementType t) { return elements.FindAll(e => e.ProtectionType == t); }
            public void AddProtectionScheme(CProtectionScheme s) { schemes.Add(s); }
            public List<CProtectionScheme> GetProtectionSchemes() { return schemes; }
            public CProtectionScheme GetProtectionScheme(string id) { return schemes.Find(s => s.Identifier.FullId.ToString() == id); }
            public Dictionary<IProtectableElement, CProtectionScheme> GetProtectedElements() { return map; }
            public Dictionary<IProtectableElement, CProtectionScheme> CloneProtectedElements() { return new Dictionary<IProtectableElement, CProtectionScheme>(map); }
            public IProtectableElement GetElement(ProtectionElementType t, string name) { return elements.Find(e => e.ProtectionType == t && e.Name == name); }
        }

        private static byte[] Hash(string password) { return CPasswordHasher.GetHasher(ProtectionHashType.SHA256).HashPassword(password); }

        [Fact]
        public void ProtectedPartIsExportedEncryptedAndKeepsItsPassword()
        {
            var source = new Manager();
            ProfileBase open = ProfileBase.CreateProfile(true, ProfileBaseType.Spectrum);
            open.Name = "openProfile";
            ProfileBase secret = ProfileBase.CreateProfile(true, ProfileBaseType.Cycle);
            secret.Name = "secretProfile";
            source.AddProtectableElementWithoutScheme(open);
            source.AddProtectedElement(secret, new CProtectionScheme("scheme", Hash("pw")));
            string file = Path.Combine(Path.GetTempPath(), "t015_" + Guid.NewGuid().ToString("N") + ".xml");

            Assert.True(CExportToXmlWithProtection.SaveToXml(source, new List<IProtectableElement> { open, secret }, file, true, true));
            string raw = Encoding.UTF8.GetString(File.ReadAllBytes(file));
            Assert.StartsWith("PDAIOP1-", raw);
            Assert.DoesNotContain("secretProfile", raw);

            var loaded = new Manager();
            Assert.True(CExportToXmlWithProtection.LoadFromXml(file, loaded, false));
            File.Delete(file);
            IProtectableElement loadedSecret = loaded.GetElement(ProtectionElementType._InspectraCycleProfile_, "secretProfile");
            Assert.NotNull(loaded.GetElement(ProtectionElementType._InspectraSpectrumProfile_, "openProfile"));
            Assert.False(loaded.IsProtected(loaded.GetElement(ProtectionElementType._InspectraSpectrumProfile_, "openProfile")));

            CProtectionScheme scheme = loaded.GetProtectionScheme(loadedSecret);
            Assert.False(loadedSecret.Unlocked);
            Assert.False(scheme.ProtectionInfo.CheckPassword(Hash("wrong")));
            Assert.True(scheme.ProtectionInfo.CheckPassword(Hash("pw")));

            // importing into a configuration keeps the element bound to its scheme
            var target = new Manager();
            var rows = loaded.GetProtectableElements().Select(e => new ImportElementViewObject(new CLoadedElement { Element = e }, loaded.GetProtectionScheme(e))).ToList();
            Assert.True(new IOImporter(target, loaded, null).Import(rows));
            Assert.Same(scheme, target.GetProtectionScheme(target.GetElement(ProtectionElementType._InspectraCycleProfile_, "secretProfile")));
        }

        [Fact]
        public void ConvertedElementIsImportedWithItsScheme()
        {
            var loaded = new Manager();
            ProfileBase spectrum = ProfileBase.CreateProfile(true, ProfileBaseType.Spectrum);
            spectrum.Name = "spectrum";
            var scheme = new CProtectionScheme("scheme", Hash("pw"));
            loaded.AddProtectedElement(spectrum, scheme);

            var target = new Manager();
            var importer = new IOImporter(target, loaded, null) { ConversionTarget = ProtectionElementType._SnapshotSpectrumProfile_ };
            Assert.True(importer.Import(new List<ImportElementViewObject> { new ImportElementViewObject(new CLoadedElement { Element = spectrum }, scheme) }));
            IProtectableElement snapshot = target.GetElement(ProtectionElementType._SnapshotSpectrumProfile_, "spectrum");
            Assert.NotSame(spectrum, snapshot);
            Assert.Same(scheme, target.GetProtectionScheme(snapshot));
        }
    }
}
