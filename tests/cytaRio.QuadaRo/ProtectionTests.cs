using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using cytaRio.QuadaRo.Common.Protection;
using cytaRio.Shared;
using Xunit;

namespace qualelia.Tests.CytaRioQuadaRo
{
    public class ProtectionTests
    {
        [Fact]
        public void ExportImportKeepsProtectionAndRefusesWrongPassword()
        {
            var source = new TemporaryProfileManager();
            ProfileBase open = ProfileBase.CreateProfile(true, ProfileBaseType.Spectrum);
            open.Name = "openProfile";
            ProfileBase secret = ProfileBase.CreateProfile(true, ProfileBaseType.Cycle);
            secret.Name = "secretProfile";
            source.AddProtectableElementWithoutScheme(open);
            var scheme = new CProtectionScheme("scheme", CPasswordHasher.GetHasher(ProtectionHashType.SHA256).HashPassword("pw"));
            source.AddProtectedElement(secret, scheme);
            string file = Path.Combine(Path.GetTempPath(), "t011_" + Guid.NewGuid().ToString("N") + ".io");
            new CExportToIO(new List<IProtectableElement> { open, secret }, source).Export(file);

            // the import dialog lists both elements and moves them into the configuration
            var target = new TemporaryProfileManager();
            using (var form = new ProtectableElementImportForm())
            {
                Assert.True(form.LoadIoFile(target, file, true, true));
                form.Show();
                ((Button)form.Controls.Find("btOk", true)[0]).PerformClick();
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
            File.Delete(file);
            Assert.Equal(2, target.GetProtectableElements().Count);
            IProtectableElement imported = target.GetElement(ProtectionElementType._InspectraCycleProfile_, "secretProfile");
            Assert.True(target.IsProtected(imported));
            Assert.False(target.IsProtected(target.GetElement(ProtectionElementType._InspectraSpectrumProfile_, "openProfile")));

            // the imported element stays locked until its password is given; a wrong one is refused
            using (var control = new ProtectedUserControl(target, imported))
            {
                Assert.True(control.Locked);
                var check = typeof(ProtectedUserControl).GetMethod("CheckPasswordHandler", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.Equal(ProtectionProblem.IncorrectPassword, check.Invoke(control, new object[] { "wrong" }));
                Assert.True(control.Locked);
                Assert.False(imported.Unlocked);
                Assert.Equal(ProtectionProblem.OK, check.Invoke(control, new object[] { "pw" }));
                Assert.False(control.Locked);
                Assert.True(imported.Unlocked);
            }
        }
    }
}
