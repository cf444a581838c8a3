using System;
using System.IO;
using System.Linq;
using qualelia.qualeliaFilesLiteDotNet;
using Xunit;

namespace qualelia.Tests.FilesLite
{
    public class DatFileTests : IDisposable
    {
        private readonly string m_path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat");

        public DatFileTests()
        {
            File.WriteAllLines(m_path, new[]
            {
                "QDAT 2", "$password=pw", "starttime=2024-05-01 10:00:00", "endtime=2024-05-01 10:00:10",
                "$PDA_UtcOffset=+02:00", "clk=0.5",
                "[module 3]", "name=Furnace", "imageIndex=13",
                "[channel 3:0]", "name=Temp", "unit=degC", "type=Real", "timebase=0.5", "values=1.5;2;2.5",
                "[channel 3.1]", "name=Door", "type=NE_Digital", "times=0.25;4", "values=1;0",
            });
        }

        public void Dispose() => File.Delete(m_path);

        [Fact]
        public void ReadsChannelsModulesInfoFieldsAndSamples()
        {
            using (QualeliaFileReader r = new QualeliaFileReader())
            {
                r.Open(m_path, "pw");
                Assert.Equal("0.5", r.InfoFields["CLK"]);
                Assert.Equal(new[] { "Temp", "Door" }, r.Channels.Select(c => c.Name));
                QualeliaModuleReader m = r.Modules.Single().Value;
                Assert.Equal(new object[] { 3, "Furnace", 13, 2 }, new object[] { m.ModuleNumber, m.Name, m.IconIndex, m.Channels.Count });

                QualeliaChannelReader temp = r.QueryChannelByName("Temp");
                Assert.Equal("[3:0]", temp.GetID().ToString());
                temp.QueryData(out float xBase, out float xOffset, out object data);
                Assert.Equal(new[] { 1.5f, 2f, 2.5f }, (float[])data);
                Assert.Equal(0.5f, xBase);

                QualeliaChannelReader door = r.QueryChannelByID(ChannelID.Parse("[3.1]"));
                Assert.True(door.Digital && door.NonEquidistant);
                door.QueryNEData(out double[] times, out bool[] states);
                Assert.Equal(new[] { 0.25, 4 }, times);
                Assert.Equal(new[] { true, false }, states);
            }
        }

        [Fact]
        public void IncrementalReadReturnsTheRemainingSamples()
        {
            using (QualeliaFileReader r = new QualeliaFileReader())
            {
                r.Open(m_path, "pw");
                QualeliaChannelReader temp = r.Channels[0];
                temp.InitIncrementalRead(XBaseType.TIME, out float xBase, out float xOffset);
                Assert.Equal(2, temp.IncrementalRead(2, out double[] first));
                Assert.Equal(1, temp.IncrementalRead(2, out double[] rest));
                Assert.Equal(2.5, rest[0]);
            }
        }

        [Fact]
        public void ReadsTimeRangeFromHeader()
        {
            QualeliaShortFileInfo info = QualeliaFileReader.ReadShortFileInfo(m_path);
            Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0), info.StartTime);
            Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 10), info.EndTime);
            Assert.True(info.UtcOffsetValid && info.PasswordProtected && !info.FileIsBusy);
            Assert.Equal(120, info.UtcOffset);
        }

        [Fact]
        public void WrongPasswordAndClosedFileAreRefused()
        {
            using (QualeliaFileReader r = new QualeliaFileReader())
            {
                Assert.Throws<UnauthorizedAccessException>(() => r.Open(m_path, "bad"));
                r.Open(m_path, "pw");
                QualeliaChannelReader temp = r.Channels[0];
                r.Close();
                Assert.Throws<InvalidOperationException>(() => r.InfoFields);
                Assert.Throws<InvalidOperationException>(() => temp.Name);
            }
        }

        [Fact]
        public void ChannelIdTextRoundTrips()
        {
            ChannelID sub = new ChannelID(4, 2, true, 7, false, "x");
            Assert.Equal("[4:2.7]{x}", sub.ToString());
            Assert.True(ChannelID.Parse(sub.ToString()) == sub);
            ChannelID id = null;
            Assert.False(ChannelID.TryParse("[E:1:2]", ref id));
            Assert.False(new ChannelID(-1, 0, false).Valid);
        }
    }
}
