using System;
using System.Collections.Generic;
using System.IO;
using qualelia.HD.Client.Files;
using qualelia.HD.Common;
using qualelia.HdServer.Stub;
using Xunit;

namespace qualelia.Tests.HdClientFiles
{
    public class DatFileWriterTests
    {
        // A .dat stand-in file: 4 s of an analog and a digital channel (1 s timebase) and a non-equidistant one.
        internal static string WriteDat(string dir, string name, string start, string offset = "$PDA_UtcOffset=+01:00")
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, name), string.Join("\n",
                "QDAT 1", "starttime=" + start, "endtime=" + DateTime.Parse(start).AddSeconds(4).ToString("s"), offset,
                "[module 1]", "name=Drive",
                "[channel 1:1]", "name=Speed", "unit=m/min", "type=Real", "timebase=1", "values=1;2;3;4",
                "[channel 1.2]", "name=Run", "type=Digital", "timebase=1", "values=0;1;1;0",
                "[channel 1:3]", "name=Peak", "type=NE_Real", "times=0.5;2.25", "values=7;8"));
            return dir;
        }

        internal static HdServer.Stub.HdServer Server(int port)
        {
            var server = new HdServer.Stub.HdServer { Port = port };
            server.Stores.Add(new HdStoreData { Store = new TimeReaderStore(new HdStoreId("localhost", port, "Line1"), new List<TimeReaderSignal>()) });
            HdWriterEndpoint.Listen(server);
            return server;
        }

        [Fact]
        public void ImportShowsSignalsAndSamplesInTheStore()
        {
            var server = Server(9301);
            string dir = WriteDat(Path.Combine(Path.GetTempPath(), "dat026"), "a.dat", "2024-01-01T10:00:00");
            using (var writer = new DatFileWriter(new HdWriterOrigin(Guid.NewGuid(), "test")))
            {
                var report = writer.Init(new UncPath(dir), "a.dat", "", new HdStoreId("localhost", 9301, "Line1"), "", "",
                                         new DatFileWriterOptions(), false, true, false);
                Assert.True(report.Activatable, string.Join("; ", Array.ConvertAll(report.Errors, e => e.Text)));
                writer.Write();
            }
            long t0 = new DateTime(2024, 1, 1, 9, 0, 0, DateTimeKind.Utc).Ticks, s = TimeSpan.TicksPerSecond;
            var speed = server.GetStore("Line1").Samples["[1:1]"];
            Assert.Equal(LogicalType.TimeAnalog, speed.Signal.Type);
            Assert.Equal(new long[] { t0, t0 + s, t0 + 2 * s, t0 + 3 * s }, speed.X);
            Assert.Equal(new double[] { 1, 2, 3, 4 }, speed.Y);
            Assert.Equal(new double[] { 0, 1, 1, 0 }, server.GetStore("Line1").Samples["[1.2]"].Y);
            var peak = server.GetStore("Line1").Samples["[1:3]"];
            Assert.Equal(new long[] { t0 + s / 2, t0 + 9 * s / 4 }, peak.X);
            Assert.Equal(new double[] { 7, 8 }, peak.Y);
        }

        [Fact]
        public void ImportIntoAnUnknownStoreIsRefused()
        {
            Server(9303);
            string dir = WriteDat(Path.Combine(Path.GetTempPath(), "dat026"), "c.dat", "2024-01-01T10:00:00");
            using (var writer = new DatFileWriter(new HdWriterOrigin(Guid.NewGuid(), "test")))
            {
                var report = writer.Init(new UncPath(dir), "c.dat", "", new HdStoreId("localhost", 9303, "Nope"), "", "",
                                         new DatFileWriterOptions(), false, true, false);
                Assert.False(report.Activatable);
                Assert.Equal(HdValidationType.Error, report.Errors[0].Type);
                Assert.Throws<InvalidOperationException>(() => writer.Write());
            }
        }

        // An HD server whose store keeps a signal the import cannot take: accepting its suggestion leaves the conflict.
        private class ConflictingServer : qualelia.HD.Client.IHdServerEndpoint, qualelia.HD.Client.Interfaces.IHdWriterManager
        {
            public HdStoreConfig[] GetStoreConfigs() => new[] { new HdStoreConfig("Line1", HdStoreType.Time) };
            public qualelia.HD.Client.Interfaces.IHdWriterManager CreateWriterManager() => this;
            public void StartConfig() { }
            public void ForceReconnect(Guid originId) { }
            public qualelia.HD.Client.Interfaces.IHdWriterSummary SetConfig(HdWriterConfig config, qualelia.HD.Client.Interfaces.IHdWriterSummary summary, HdValidatorMulti listener)
            {
                summary.Conflicts.Clear();
                summary.Conflicts.Add(new HdWriterConflict("[1:1]", "Speed is stored with another type", HdWriterSolution.AcceptSuggestion));
                return summary;
            }
            public qualelia.HD.Client.Interfaces.IHdWriterSummary[] EndConfig() => new qualelia.HD.Client.Interfaces.IHdWriterSummary[0];
            public void StartCreate() { }
            public qualelia.HD.Client.Interfaces.IHdWriter CreateWriter(qualelia.HD.Client.Interfaces.IHdWriterSummary summary, bool activate, HdValidatorMulti listener) => null;
            public void EndCreate() { }
            public void AbortCreate() { }
            public void Dispose() { }
        }

        [Fact]
        public void ImportWhoseConflictsStayEndsInitWithTheConflict()
        {
            qualelia.HD.Client.HdServerConnection.Register("localhost", 9305, new ConflictingServer());
            string dir = WriteDat(Path.Combine(Path.GetTempPath(), "dat026"), "d.dat", "2024-01-01T10:00:00");
            using (var writer = new DatFileWriter(new HdWriterOrigin(Guid.NewGuid(), "test")))
            {
                var init = System.Threading.Tasks.Task.Run(() => writer.Init(new UncPath(dir), "d.dat", "", new HdStoreId("localhost", 9305, "Line1"), "", "",
                                                                             new DatFileWriterOptions(), false, true, false));
                Assert.True(init.Wait(TimeSpan.FromSeconds(30)), "Init did not return");
                Assert.Equal("[1:1]", Assert.Single(init.Result.Conflicts).SignalId);
                Assert.Throws<InvalidOperationException>(() => writer.Write());
            }
        }

        [Fact]
        public void ReadConfigNumbersGroupsAndVectorsApart()
        {
            string dir = WriteDat(Path.Combine(Path.GetTempPath(), "dat026"), "e.dat", "2024-01-01T10:00:00");
            // Peak, the file's last channel, joins group 3; a new channel Width is at position 1 of vector 3.
            File.AppendAllText(Path.Combine(dir, "e.dat"), string.Join("\n", "", "group=3.0",
                "[channel 1:4]", "name=Width", "type=Real", "timebase=1", "values=5;6;7;8", "vector=3.1"));
            using (var writer = new DatFileWriter(new HdWriterOrigin(Guid.NewGuid(), "test")))
            {
                writer.BeginRead(new UncPath(dir), "e.dat", "", new HdStoreId("localhost", 9307, "Line1"), HdStoreType.Time, false);
                var config = (TimeWriterConfig)writer.ReadConfig();
                writer.EndRead();
                Assert.True(config.GetInfoFields("GRP").ContainsKey(3));
                Assert.True(config.GetInfoFields("2D")?.ContainsKey(3), "no 2D info field for vector 3");
                var width = config.Signals.Find(s => s.Id == "[1:4]");
                Assert.Equal(new List<int> { 3 }, width.GetLinkedField("2D"));
                Assert.Equal(new List<string> { "1" }, width.GetInfoFields("2DPOS"));
            }
        }

        [Fact]
        public void ImportKeepsALongGapBetweenNonEquidistantSamples()
        {
            var server = Server(9309);
            string dir = WriteDat(Path.Combine(Path.GetTempPath(), "dat026"), "f.dat", "2024-01-01T10:00:00");
            File.AppendAllText(Path.Combine(dir, "f.dat"), string.Join("\n", "",
                "[channel 1:4]", "name=Late", "type=NE_Real", "times=0.5;500.5", "values=5;6"));
            using (var writer = new DatFileWriter(new HdWriterOrigin(Guid.NewGuid(), "test")))
            {
                var report = writer.Init(new UncPath(dir), "f.dat", "", new HdStoreId("localhost", 9309, "Line1"), "", "",
                                         new DatFileWriterOptions(), false, true, false);
                Assert.True(report.Activatable, string.Join("; ", Array.ConvertAll(report.Errors, e => e.Text)));
                writer.Write();
            }
            long t0 = new DateTime(2024, 1, 1, 9, 0, 0, DateTimeKind.Utc).Ticks, s = TimeSpan.TicksPerSecond;
            var late = server.GetStore("Line1").Samples["[1:4]"];
            Assert.Equal(new long[] { t0 + s / 2, t0 + 500 * s + s / 2 }, late.X);
            Assert.Equal(new double[] { 5, 6 }, late.Y);
        }

        // Without a UTC offset in the file the machine's offset applies (run under e.g. TZ=Europe/Berlin to see its sign).
        [Fact]
        public void TimeRangeFromHeaderIsUtc()
        {
            string dir = WriteDat(Path.Combine(Path.GetTempPath(), "dat026"), "b.dat", "2024-07-01T10:00:00", "");
            var range = DatFileWriter.ReadTimeRangeFromHeader(new UncPath(dir), "b.dat");
            var local = new DateTime(2024, 7, 1, 10, 0, 0, DateTimeKind.Local);
            Assert.Equal(local.ToUniversalTime().Ticks, range.StartTicks);
            Assert.Equal(local.AddSeconds(4).ToUniversalTime().Ticks, range.StopTicks);
        }
    }
}
