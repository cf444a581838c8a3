using System;
using System.Linq;
using System.Xml;
using cytaRio.Shared;
using cytaRio.Shared.PQU;
using Xunit;

namespace qualelia.Tests.CytaRioShared
{
    public class ProfileTests
    {
        [Fact]
        public void EachProfileTypeIsCreatedSavedLoadedAndCloned()
        {
            foreach (ProfileBaseType type in new[] {
                ProfileBaseType.Spectrum, ProfileBaseType.Orbit, ProfileBaseType.SpectrumTeach, ProfileBaseType.ProcessCondition,
                ProfileBaseType.Cycle, ProfileBaseType.CycleTeach, ProfileBaseType.ParameterSet, ProfileBaseType.Maps,
                ProfileBaseType.LookupTable, ProfileBaseType.Computation, ProfileBaseType.CycleAI, ProfileBaseType.Snapshot,
                ProfileBaseType.SnapshotSpectrum, ProfileBaseType.SnapshotComputation, ProfileBaseType.MultiDecoder,
                ProfileBaseType.SpectrumAI, ProfileBaseType.SignalMapper })
            {
                ProfileBase profile = ProfileBase.CreateProfile(true, type);
                profile.Name = "p" + type;
                XmlElement saved = profile.SaveToXml(new XmlDocument());

                ProfileBase loaded = ProfileBase.LoadFromXmlStatic(saved);
                Assert.Equal(type, loaded.ProfileType);
                Assert.Equal("p" + type, loaded.Name);
                Assert.True(loaded.EqualsNotOverride(profile), type + " round trip");

                ProfileBase clone = profile.Clone();
                Assert.NotSame(profile, clone);
                Assert.True(clone.EqualsNotOverride(profile), type + " clone");
                Assert.Equal(profile.GetHashValue(), clone.GetHashValue());
            }
        }

        [Fact]
        public void HarmonicInfosOfTheModulesOwnKindComeFirst()
        {
            var grid = new PQUGridInfo(new PQUDeviceInfo("d", 1, PQUGridFrequency.Net_50Hz, 50), "g", 2);
            var absoluteModule = new PQUSpectrumRelatedModuleInfo(grid, "abs", 3, false);
            new PQUFunctionHarmonicInfo(absoluteModule, PQUInput.PhasePower1) { IsRelative = true };
            new PQUFunctionHarmonicInfo(absoluteModule, PQUInput.PhasePower1) { IsRelative = false };
            Assert.Equal(new[] { false, true }, absoluteModule.GetHarmonicInfos(PQUInput.NotSpecified).Select(x => x.IsRelative));

            var relativeModule = new PQUSpectrumRelatedModuleInfo(grid, "rel", 4, true);
            new PQUFunctionHarmonicInfo(relativeModule, PQUInput.PhasePower1) { IsRelative = false };
            new PQUFunctionHarmonicInfo(relativeModule, PQUInput.PhasePower1) { IsRelative = true };
            Assert.Equal(new[] { true, false }, relativeModule.GetHarmonicInfos(PQUInput.NotSpecified).Select(x => x.IsRelative));
        }
    }
}
