using System;
using System.IO;
using System.Linq;
using cytaRio.Shared.Inspectra;
using cytaRio.Shared.PQU;
using cytaRio.Shared.Units;
using cytaRio.Shared.Wago;
using Xunit;

namespace qualelia.Tests.CytaRioShared
{
    public class DataTests
    {
        private static string TempFile(string name) => Path.Combine(Path.GetTempPath(), "t015_" + Guid.NewGuid().ToString("N") + name);

        [Fact]
        public void TaughtReferenceCurveIsSavedAndParsedBack()
        {
            var taught = new InspectraEnvelopeHolder(3);
            taught.Envelope.ConditionNumber = 2;
            taught.Envelope.NrAveragesLearned = 4;
            taught.Envelope.Values.Add(new EnvelopeBand { CenterOrBegin = "100", DeltaOrEnd = "10", AverageValue = 1, LowerValue = 0.5, UpperValue = 1.5, StdValue = 0.1 });
            string file = TempFile("_2.txt");
            taught.SaveToDisk(file);

            var loaded = new InspectraEnvelopeHolder(0);
            loaded.ParseEnvelopeFile(file);
            File.Delete(file);
            Assert.True(loaded.EqualsNotOverride(taught));
        }

        [Fact]
        public void SpectrumInputWithoutStoredPreprocessorsLoadsIntoItsSixSlots()
        {
            var saved = new InputSettingsSpectrum { MainId = "1:1" };
            var text = new System.Text.StringBuilder();
            using (var writer = System.Xml.XmlWriter.Create(text))
                saved.SaveToXml(writer);
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml(text.ToString());
            System.Xml.XmlElement node = doc.DocumentElement;
            node.RemoveChild(node["Preprocessors"]);

            var loaded = new InputSettingsSpectrum();
            loaded.LoadFromXml(node);
            Assert.Equal(6, loaded.Preprocessors.Length);
            Assert.False(string.IsNullOrEmpty(loaded.AntialiasingPreprocessor));
            Assert.True(loaded.Clone().EqualsNotOverride(loaded));
        }

        [Fact]
        public void DefaultUnitTableLoadsConvertsAndSaves()
        {
            UnitTable table = UnitTable.LoadDefaultUnitTable();
            Assert.True(table.Validate(out _));
            UnitSystem imperial = table.UnitSystems.Single(s => !s.PrimaryUnitSystem);
            Unit celsius = table.Units.Single(u => u.Abbreviation == "°C");
            celsius.CalculateFactorAndOffset(table.PrimaryUnitSystem, imperial, out double f, out double o);
            Assert.Equal(212, 100 * f + o, 6);
            celsius.CalculateFactorAndOffset(imperial, table.PrimaryUnitSystem, out f, out o);
            Assert.Equal(100, 212 * f + o, 6);

            var zipped = new MemoryStream();
            table.SaveToStream(zipped, true);
            zipped.Position = 0;
            var reloaded = new UnitTable();
            Assert.True(reloaded.LoadFromStream(zipped, true));
            Assert.True(reloaded.IsSame(table));
        }

        [Fact]
        public void PowerQualityLimitsAndWagoInputs()
        {
            Assert.Equal(6, PQULimits.GetHarmonicLimit(PQUStandard.EN50160, 5, PQUVoltageLevel.Low));
            Assert.Equal(-1, PQULimits.GetHarmonicLimit(PQUStandard.EN50160, 1, PQUVoltageLevel.Low));

            var wago = new WagoInfo { ModuleNr = 4 };
            var functions = new WagoFunctionInfo(wago);
            functions.SetInput(PQUInput.PhasePower2, PowerValue.ActivePower, 7);
            Assert.Equal("[4:7]", functions.GetId(PowerValue.ActivePower, PQUInput.PhasePower2));
            Assert.False(functions.IsAvailable(PowerValue.ActivePower, PQUInput.PhasePower1));
        }

        [Fact]
        public void AIModelFileIsReadAndWrittenWithItsHash()
        {
            byte[] bytes = { 8, 7, 1, 2, 3 };
            string file = TempFile(".onnx"), copy = TempFile(".onnx");
            File.WriteAllBytes(file, bytes);

            AIModel model = AIModel.Read(file);
            Assert.Equal(AIModel.CalculateHash(bytes), model.Hash);
            Assert.NotEqual(AIModel.CalculateHash(new byte[] { 8, 7, 1, 2, 4 }), model.Hash);
            Assert.True(model.Write(copy));
            Assert.Equal(bytes, File.ReadAllBytes(copy));
            File.Delete(file);
            File.Delete(copy);
        }
    }
}
