using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using qualelia.HD.Common;
using qualelia.HD.Common.Query;
using Xunit;

namespace qualelia.Tests.HdCommon
{
    public class HdCommonTests
    {
        private static string Write(Action<XmlWriter> save)
        {
            var sb = new StringBuilder();
            using (var w = XmlWriter.Create(sb))
            {
                w.WriteStartElement("Root");
                save(w);
                w.WriteEndElement();
            }
            return sb.ToString();
        }

        private static XmlElement Read(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        [Fact]
        public void QueryWithVariablesSavesLoadsAndResolves()
        {
            var limit = new VariableExpression("Limit", FieldType.Float);
            var group = new GroupExpression { Type = GroupType.Or };
            group.Expressions.Add(new BinaryExpression { Left = FieldExpression.FieldPriority, Operator = new BinaryOperator(OperatorType.Equals), Right = new ValueExpression("High") });
            group.Expressions.Add(new BinaryExpression { Left = new FieldExpression(FieldType.Float, "Temp"), Operator = new BinaryOperator(OperatorType.Greater), Right = limit });
            var multi = new MultiHdQuery("Hot", "Line1", HdQueryType.Event);
            multi.Queries.Add(new HdQuery { Expression = group });

            var back = MultiHdQuery.LoadFromXml(Read(Write(w => multi.SaveToXml(w, true))), true);
            Assert.True(multi.Equals(back));
            Assert.IsType<GroupExpression>(back.Queries[0].Expression);
            Assert.True(back.ContainsVariables());

            var variable = Assert.Single(back.GetVariables());
            Assert.Equal("Limit", variable.Name);
            variable.Value = new ValueExpression(80);
            back.ResolveVariables();
            Assert.False(back.ContainsVariables());
            var resolved = (BinaryExpression)((GroupExpression)back.Queries[0].Expression).Expressions[1];
            Assert.Equal(80f, ((ValueExpression)resolved.Right).Float);
            Assert.False(multi.Equals(back));
        }

        [Fact]
        public void StoreWriterAndEventConfigurationsSaveAndLoad()
        {
            var store = new HdStoreConfig("Line1", HdStoreType.Time);
            store.Storage.UncPath = new UncPath(@"\\srv\hd", "user", qualelia.HD.Core.ObfuscateHelper.Obfuscate("pass"));
            string file = Path.GetTempFileName();
            HdStoreConfig.SaveToFile(file, new[] { store });
            Assert.DoesNotContain(">pass<", File.ReadAllText(file));
            var stores = HdStoreConfig.LoadFromFile(file);
            File.Delete(file);
            Assert.True(store.Equals(Assert.Single(stores)));
            Assert.Equal("pass", qualelia.HD.Core.ObfuscateHelper.Deobfuscate(stores[0].Storage.UncPath.Pass));

            var signal = new TimeWriterSignal("[1:2]", 0, LogicalType.TimeAnalog, new qualelia.HD.Common.DataType(DataTypeX.EquiTime, DataTypeY.Float), 10000, new HdSegmentText("Speed", "", "", "m/s"));
            var writer = new TimeWriterConfig(new HdWriterOrigin(Guid.NewGuid(), "test"), new HdStoreId("localhost", 9180, "Line1"),
                new[] { signal }, new HdWriterProfile[0], DateTime.UtcNow.Ticks) { Password = "pw" };
            var ser = new DataContractSerializer(typeof(HdWriterConfig));
            var ms = new MemoryStream();
            ser.WriteObject(ms, writer);
            ms.Position = 0;
            var writerBack = (HdWriterConfig)ser.ReadObject(ms);
            Assert.True(writer.Equals(writerBack));
            Assert.Equal("pw", writerBack.Password);

            var events = new EventConfig("Events");
            events.Signals.Add(new EventWriterSignal("Ev1", new HdSegmentText("Overheat", "", "", ""), "1", ""));
            var eventsBack = EventConfig.LoadFromXml(Read(Write(w => events.SaveToXml(w))));
            Assert.Equal("Overheat", Assert.Single(eventsBack.Signals).Text.Name);
            Assert.True(eventsBack.Equals(EventConfig.LoadFromXml(Read(Write(w => eventsBack.SaveToXml(w))))));
            var json = EventConfig.DeserializeJson(EventConfig.SerializeJson(eventsBack)).Signals[0];
            Assert.True(json.Text.Equals(eventsBack.Signals[0].Text));
            Assert.Equal("1", json.Priority);
        }

        [Fact]
        public void TrendAxisConfigsStayWithTheirSignalsAfterSerializing()
        {
            var signal = new EventWriterSignal("Ev1", new HdSegmentText("Overheat", "", "", ""), "1", "");
            signal.GraphSignals.Add(new GraphSignal { SignalId = "[1:1]", YAxisConfig = null });
            signal.GraphSignals.Add(new GraphSignal { SignalId = "[1:2]", YAxisConfig = new qualelia.HD.Common.GraphConfig.AxisY { ManualMax = 50 } });
            var ser = new DataContractSerializer(typeof(EventWriterSignal));
            var ms = new MemoryStream();
            ser.WriteObject(ms, signal);
            ms.Position = 0;
            var back = ((EventWriterSignal)ser.ReadObject(ms)).GraphSignals;
            Assert.Equal(2, back.Count);
            Assert.Null(back[0].YAxisConfig);
            Assert.Equal(50, back[1].YAxisConfig.ManualMax);
        }

        [Fact]
        public void ModuleWithVectorSubmoduleAndNoDotBuildsItsTree()
        {
            var signal = new TimeReaderSignal("[1:1]", LogicalType.TimeAnalog, new HdSegmentText("Speed"), true, true, false, DataTypeX.EquiTime, DataTypeY.Float);
            signal.AddInfo("MOD", "Motor");
            signal.AddInfo("SUBMOD", "Axis");
            signal.AddInfo("SUBMOD_T", "112");
            var store = new TimeReaderStore(new HdStoreId("localhost", 9180, "Line1"), new System.Collections.Generic.List<TimeReaderSignal> { signal });
            var module = Assert.Single(store.GetModules());
            Assert.Equal("Axis", Assert.Single(module.SubFolders).FolderName);
        }

        [Fact]
        public void LoadedStoreConfigListsItsOwnTempStorage()
        {
            var store = new HdStoreConfig("Line1", HdStoreType.Time);
            var loaded = HdStoreConfig.LoadFromXml(Read(Write(w => store.SaveToXml(w, true, true))), true, true);
            Assert.Same(loaded.TempStorage, loaded.Storages[1]);
        }

        [Fact]
        public void UpdatedSubfolderKeepsItsSignalsAndTakesTheNewOnes()
        {
            DynEventFolder Folder(string signalId)
            {
                var root = new DynEventFolder("1", "Line1", "0", "Line1");
                var sub = new DynEventFolder("2", "Alarms", "1", "Line1/Alarms");
                sub.Signals.Add(new DynEventReaderSignal(signalId, new HdSegmentText(signalId), DynEventType.Alarm, "1", "", new string[0], new string[0], new string[0], true, true, false));
                root.SubFolders.Add(sub);
                return root;
            }
            DynEventFolder folder = Folder("[9:1]");
            folder.UpdateFolder(Folder("[9:2]"));
            Assert.Equal(2, Assert.Single(folder.SubFolders).Signals.Count);
        }

        [Fact]
        public void DenyFilterBlocksARemoteClientNamedAsTheStatusProgram()
        {
            var config = new HdSACConfig();
            config.Filters.Add(new SACFilter { Type = SACFilterType.Deny, From = System.Net.IPAddress.Parse("192.168.0.1"), To = System.Net.IPAddress.Parse("192.168.0.100") });
            Assert.False(config.ClientIsAllowed(System.Net.IPAddress.Parse("192.168.0.20"), "pc1/qualeliaHdStatus"));
            Assert.False(config.ClientIsAllowed(System.Net.IPAddress.Parse("192.168.0.20"), "pc1/access"));
            Assert.True(config.ClientIsAllowed(System.Net.IPAddress.Loopback, "pc1/qualeliaHdStatus"));
        }
    }
}
