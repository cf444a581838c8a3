using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using cytaRio.Shared;
using cytaRio.Shared.Inspectra;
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
        public void TeachBandTakesItsLowerAverageAndUpperReferenceEach()
        {
            var profile = (InspectraSpectrumProfile)ProfileBase.CreateProfile(true, ProfileBaseType.Spectrum);
            var band = new BandDefinition
            {
                BandNumber = 1,
                CenterFreq = new StaticOrStringValue(1000),
                DeltaFreq = new StaticOrStringValue(100),
                Events = new List<EventDefinition>(),
                IdReferenceMin = InspectraSpectrumTeachProfile.GetTeachReferencePlaceholder_Lower(1),
                IdReferenceAvg = InspectraSpectrumTeachProfile.GetTeachReferencePlaceholder_Avg(1),
                IdReferenceMax = InspectraSpectrumTeachProfile.GetTeachReferencePlaceholder_Upper(1),
            };
            var props = new GenericSpectrumCalculatorProperties
            {
                CalculationProperties = new SpecificCalculationProperties(profile.CalculationProperties),
                CalculationsEnabledProperties = new CalculationsEnabledProperties { CalculationsEnabled = CalculationsEnabled.ALWAYS },
                InputInformation = new InputInformation { InputId = "", InputTimebase = 1000, SpeedExpressionId = "", OrderId = "" },
                TimeParameterProperties = new TimeParameterProperties(true, false),
                BandDefinitions = new List<BandDefinition> { band },
                MarkerDefinitions = new List<MarkerDefinition>(),
                CombinationDefinitions = new List<CombinationDefinition>(),
            };
            var calculator = new GenericSpectrumCalculator(props, null);
            int n = props.CalculationProperties.NumberOfSamples;
            var values = new RetrievedIdsAndValues(new SynchrTimestamp((n - 1) * 1000L, (n - 1) * 1000L, 0));
            values.IdsToValues[band.IdReferenceMin] = 1;
            values.IdsToValues[band.IdReferenceAvg] = 2;
            values.IdsToValues[band.IdReferenceMax] = 3;

            var result = calculator.AddDoubleAndCalculateIfNecessary(new double[n], 0, 1000, new List<RetrievedIdsAndValues> { values })
                .OfType<InspectraNormalSpectrumResult>().First();
            var teach = (ITeachBandresult)result.FeatureResults.BandNumberToBandResult[1];
            Assert.Equal(1, teach.ReferenceMin);
            Assert.Equal(2, teach.ReferenceAvg);
            Assert.Equal(3, teach.ReferenceMax);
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
