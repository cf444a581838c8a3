using System.Linq;
using System.Windows.Forms;
using qualelia.Utilities;
using qualelia.Utilities.FileBuffer;
using qualelia.Utilities.Forms;
using qualelia.Utilities.Forms.FileBuffer;
using qualelia.Utilities.Forms.SystemInfo;
using Xunit;

namespace qualelia.Tests.UtilitiesForms
{
    public class UtilitiesFormsTests
    {
        private static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        [Fact]
        public void FormattedNumericUpDownShowsChosenNotation()
        {
            var nud = new FormattedNumericUpDown { Maximum = 10000000m, DecimalPlaces = 1 };
            nud.Value = 1500000m;
            Assert.Equal("1.5e+06", nud.Text);
            nud.Notation = NotationType.Decimal;
            Assert.Equal("1500000", nud.Text);
            nud.Notation = NotationType.Scientific;
            nud.SetValue(-5m);
            Assert.Equal("0e+00", nud.Text);
        }

        /// <summary>Text put into the edit box as the user's edit, as typing does.</summary>
        private class TypedNumericUpDown : ImmediateNumericUpDown
        {
            public void Type(string text)
            {
                UserEdit = true;
                Controls.OfType<TextBox>().Single().Text = text;
            }
        }

        [Fact]
        public void ImmediateNumericUpDownTakesTypedValueInRangeOnly()
        {
            var nud = new TypedNumericUpDown { Minimum = 0, Maximum = 100 };
            var changes = new System.Collections.Generic.List<decimal>();
            nud.ValueChanged += (s, e) => changes.Add(nud.Value);
            nud.Type("42");
            Assert.Equal(new[] { 42m }, changes);
            // Out of range: no change while typing (NumericUpDown clamps it only on validation).
            nud.Type("420");
            Assert.Equal(new[] { 42m }, changes);
        }

        [Fact]
        public void NullableNumericUpDownClearsToNull()
        {
            var nud = new NullableNumericUpDown { Maximum = 100 };
            nud.Value = 12.0;
            Assert.Equal(12.0, nud.Value);
            nud.Text = "";
            Assert.Null(nud.Value);
        }

        [Fact]
        public void NullableNumericUpDownKeepsTypedFractionsAndIgnoresHugeNumbers()
        {
            var nud = new NullableNumericUpDown { Maximum = 100, DecimalPlaces = 2 };
            nud.Value = 12.0;
            nud.Text = "1.";
            Assert.Equal("1.", nud.Text);
            nud.Text = "1.5";
            Assert.Equal(1.5, nud.Value);
            nud.Text = "99999999999999999999999999999999999";
            Assert.Equal(1.5, nud.Value);
        }

        [Fact]
        public void NumericUpDownHelperClamps()
        {
            var nud = new NumericUpDown { Minimum = 1, Maximum = 10, DecimalPlaces = 1 };
            nud.SetIntValue(50);
            Assert.Equal(10, nud.GetIntValue());
            nud.SetDoubleValue(-3.0);
            Assert.Equal(1m, nud.Value);
        }

        private class QueueBuffer : FileBufferConfiguration, IFileBufferConfgurationWithQueueItemCount
        {
            public int MaxQueueSize { get; set; } = 50;
        }

        [Fact]
        public void FileBufferConfigControlShowsAndWritesBack()
        {
            var conf = new QueueBuffer { UseFileBuffer = true, FileBufferPath = "/tmp/buffer", MaxFileBufferSizeInGB = 2.5, MaxBufferSizeInMB = 64, MaxFileBufferHours = 12, PeriodicFlushTimeoutMs = 30000, PeriodicFlushEnabled = true };
            using (var form = new Form())
            using (var control = new FileBufferConfigControl())
            {
                form.Controls.Add(control);
                control.LoadDataSource(conf, false);
                Assert.Equal("/tmp/buffer", Find<TextBox>(control, "tbDir").Text);
                Assert.Equal(2.5m, Find<NumericUpDown>(control, "spFileBufferSize").Value);
                Assert.Equal(30m, Find<NumericUpDown>(control, "spPeriodicFlush").Value);
                Assert.Equal(50m, Find<NumericUpDown>(control, "spMaxQSize").Value);

                Find<TextBox>(control, "tbDir").Text = "/data/buffer";
                Find<NumericUpDown>(control, "spFileBufferHours").Value = 48;
                Find<NumericUpDown>(control, "spPeriodicFlush").Value = 120;
                Find<NumericUpDown>(control, "spMaxQSize").Value = 500;
                Find<CheckBox>(control, "ckUseFileBuffer").Checked = false;
                control.SaveDataSource();
            }
            Assert.Equal("/data/buffer", conf.FileBufferPath);
            Assert.Equal(48, conf.MaxFileBufferHours);
            Assert.Equal(120000, conf.PeriodicFlushTimeoutMs);
            Assert.Equal(500, conf.MaxQueueSize);
            Assert.False(conf.UseFileBuffer || conf.PersistentFileBuffer);
        }

        [Fact]
        public void LockedFileBufferConfigControlWritesNothing()
        {
            var conf = new FileBufferConfiguration { FileBufferPath = "/tmp/a" };
            using (var control = new FileBufferConfigControl())
            {
                control.LoadDataSource(conf, true);
                Assert.False(control.Enabled);
                Find<TextBox>(control, "tbDir").Text = "/tmp/b";
                control.SaveDataSource();
            }
            Assert.Equal("/tmp/a", conf.FileBufferPath);
        }

        [Fact]
        public void SystemInfoControlShowsAndWritesBack()
        {
            var data = new SystemMetaData { Alias = "Line 1", Location = "Hall B", Description = "PC" };
            using (var control = new SystemInfoControl())
            {
                control.LoadSystemMetaData("srv1", data);
                Assert.Equal("srv1", Find<TextBox>(control, "tbServer").Text);
                Assert.True(Find<TextBox>(control, "tbServer").ReadOnly);
                Assert.Equal("Hall B", Find<TextBox>(control, "tbLocation").Text);
                Find<TextBox>(control, "tbAlias").Text = "Line 2";
                Find<TextBox>(control, "tbDescription").Text = "two\r\nlines";
                control.SaveSystemMetaData();
            }
            Assert.Equal("Line 2", data.Alias);
            Assert.Equal("two\r\nlines", data.Description);
            Assert.Equal("Hall B", data.Location);
        }
    }
}
