using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using qualelia.IoConfiguration;
using qualelia.Server;
using qualelia.Server.Archiver;
using Xunit;

namespace qualelia.Tests.Qualelia
{
    using CModule = qualelia.IoConfiguration.CModule;
    public class QualeliaTests
    {
        [Fact]
        public void ArchiverConfigurationSavesLoadsAndCompresses()
        {
            var conf = new ArchiverConfiguration(null);
            var hd = new HDTimeArchiverLevelConfiguration();
            hd.Name = "hd1";
            hd.HDStoreName = "Line1";
            hd.HDUserName = "writer";
            hd.HDPassword = "secret";
            conf.HDLevels.Add(hd);

            string file = Path.GetTempFileName();
            conf.SaveToXml(file, true);
            var loaded = ArchiverConfiguration.LoadFromXml(file);
            File.Delete(file);
            Assert.True(conf.IsSame(loaded));
            Assert.Equal("secret", loaded.HDLevels[0].HDPassword);
            Assert.DoesNotContain("secret", conf.SerializeToXml());

            var back = ArchiverConfiguration.Uncompress(conf.Compress());
            Assert.True(conf.IsSame(back));
            loaded.HDLevels[0].HDPassword = "other";
            Assert.False(conf.IsSame(loaded));
        }

        [Fact]
        public void IoConfigurationFindsCountsAndSaves()
        {
            var a = new CSignal(new SignalId(1, 2, false), "Speed", "m/s", "", DataType.dtFloat, 10000, true, false, "", "");
            var d = new CSignal(new SignalId(1, 0, true), "On", "", "", DataType.dtBool, 10000, false, false, "", "");
            var modules = new[] { new CModule("M1", 1, 0, 0, new[] { a }, new[] { d }) };

            var ms = new MemoryStream();
            new BinaryFormatter().Serialize(ms, modules);
            ms.Position = 0;
            var io = new CIoConfig((CModule[])new BinaryFormatter().Deserialize(ms), new CGroup[0]);

            Assert.Equal("Speed", io.Search("[1:2]").Name);
            Assert.Equal("[1:2]", io.Search("speed").Id.ToString());
            Assert.Null(io.Search("[7:2]"));
            Assert.Equal(2, io.CountSignals(false));
            Assert.Equal(1, io.CountSignals(true));

            var itf = new CTechnostringInterfaceConfig(TechnostringInterfaceType.OPC);
            itf.OPCSettings.OPCItemTag = "Line.Coil";
            itf.OPCSettings.Password = "pw";
            var doc = new XmlDocument();
            var back = new CTechnostringInterfaceConfig(TechnostringInterfaceType.OPC);
            var root = doc.CreateElement("Techno");
            root.AppendChild(itf.SaveToXml(doc));
            back.LoadFromXml(root);
            Assert.True(itf.IsInterfaceEqual(back));
        }

        [Fact]
        public void SignalIdAndDataTypeConvert()
        {
            var id = SignalId.Parse("[3.17:2]", out bool ok);
            Assert.True(ok);
            Assert.Equal("[3.17:2]", id.ToString());
            SignalId.Parse("[3;x]", out ok);
            Assert.False(ok);

            Assert.Equal("DINT_B", DataTypeExt.ConvertToString(DataType.dtInt32Big));
            Assert.Equal(DataType.dtInt32Big, DataTypeExt.ConvertFromString(" dint_b ", out ok));
            Assert.Equal((DataType)(0x00100000 + 80), DataTypeExt.ConvertFromString("STRING[80]", out ok));
            Assert.Equal("STRING[80]", DataTypeExt.ConvertToString((DataType)(0x00100000 + 80)));
        }

        [Fact]
        public void DualIntegerTypeConvertsBack()
        {
            Assert.Equal(DataType.dtInt16Dual, DataTypeExt.ConvertFromString(DataTypeExt.ConvertToString(DataType.dtInt16Dual), out bool ok));
            Assert.True(ok);
        }

        [Fact]
        public void LateDecemberDaysShareNextYearsWeekOne()
        {
            // 1 January 2023 is a Sunday: with weeks from Monday, week one of 2023 starts on 26 December 2022.
            var calc = new qualelia.Utility.WeekCalculator(System.Globalization.CalendarWeekRule.FirstDay, System.DayOfWeek.Monday, System.TimeSpan.Zero);
            Assert.Equal(202301, calc.GetWeek(new System.DateTime(2022, 12, 27, 12, 0, 0)));
            Assert.Equal(202301, calc.GetWeek(new System.DateTime(2022, 12, 30, 12, 0, 0)));
        }

        [Fact]
        public void MqttTriggerTopicWithoutTriggerSavesAndLoadsBack()
        {
            var conf = new ArchiverConfiguration(null);
            var mqtt = new MqttLevelConfiguration();
            mqtt.Topics.Add(new MqttTopicConfiguration { SendMode = MqttSendMode.OnTriggerRising });
            conf.MqttLevels.Add(mqtt);

            string file = Path.GetTempFileName();
            conf.SaveToXml(file, true);
            var loaded = ArchiverConfiguration.LoadFromXml(file);
            File.Delete(file);
            Assert.True(mqtt.Topics[0].IsSame(loaded.MqttLevels[0].Topics[0]));
            Assert.Equal(mqtt.Settings.ClientId, loaded.MqttLevels[0].Settings.ClientId);
        }

        [Fact]
        public void ImageTriggerModuleWithoutAnalogsIsAddedAgain()
        {
            var triggers = new GlobalImageTriggerConfig();
            var module = new CModule("Cam", 3, 0, 0, new CSignal[0], new CSignal[0]);
            triggers.AddServer(module);
            triggers.AddServer(module);
            Assert.Equal(16, triggers.GetServer(3).CameraConfigs.Count);
        }

        [Fact]
        public void ServerAccessControlFiltersAndPersists()
        {
            var sac = new SACConfig();
            sac.OnlyAllowedClients = true;
            sac.Filters.Add(new SACFilter { From = IPAddress.Parse("10.0.0.1"), To = IPAddress.Parse("10.0.0.50"), ClientNamePattern = "OP*" });
            sac.Filters.Add(new SACFilter { Type = SACFilterType.Deny, From = IPAddress.Parse("10.0.0.9"), To = IPAddress.Parse("10.0.0.9") });

            string file = Path.GetTempFileName();
            sac.Save(file);
            var back = new SACConfig();
            back.Load(file);
            File.Delete(file);

            foreach (var c in new[] { sac, back })
            {
                Assert.True(c.IsClientAllowed(IPAddress.Parse("10.0.0.7"), "op-12\\user"));
                Assert.False(c.IsClientAllowed(IPAddress.Parse("10.0.0.7"), "Desk1"));
                Assert.False(c.IsClientAllowed(IPAddress.Parse("10.0.0.9"), "OP-3"));
                Assert.False(c.IsClientAllowed(IPAddress.Parse("10.0.1.7"), "OP-3"));
            }
        }

        [Fact]
        public void InspectionLineWithTwoCoilersSyncsTheirSettings()
        {
            var level = new QdrInspectionLineLevelConfiguration();
            var coiler = (MLInspectionLineCoilerConfiguration)level.MLs[1];
            var second = new MLInspectionLineCoilerConfiguration(2, level);
            level.MLs.Add(second);

            coiler.LBase = 5f;
            second.ML_Speed = new SignalId(1, 7, false);
            foreach (MLPreWelderConfiguration ml in level.MLs)
            {
                Assert.Equal(5f, ml.LBase);
                Assert.Equal(new SignalId(1, 7, false), ml.ML_Speed);
            }
        }
    }
}
