using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Common;

namespace qualelia.HD.Client.Forms.EventConfiguration
{
    /// <summary>
    /// Dialog for a note on an event signal: the event (to choose when AllowConfig), the time, a
    /// comment and an attached file. Request gives the note to send to the event manager.
    /// </summary>
    public class FormNote : Form
    {
        private readonly ComboBox cbEvent = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 300 };
        private readonly DateTimePicker dtStamp = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "yyyy-MM-dd HH:mm:ss", Width = 300 };
        private readonly TextBox tbComment = new TextBox { Multiline = true, Width = 300, Height = 80 };
        private readonly TextBox tbFile = new TextBox { ReadOnly = true, Width = 220 };
        private readonly Button btnBrowse = new Button { Text = "...", Width = 75 };

        private class EventItem
        {
            public string Id;
            public string Name;
            public override string ToString() => Name;
        }

        public FormNote(IHdReaderWF reader)
        {
            Text = "Note";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            var table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(8), Dock = DockStyle.Fill };
            var filePanel = new FlowLayoutPanel { AutoSize = true, Margin = Padding.Empty };
            filePanel.Controls.AddRange(new Control[] { tbFile, btnBrowse });
            var buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            AddRow(table, "Event", cbEvent);
            AddRow(table, "Time", dtStamp);
            AddRow(table, "Comment", tbComment);
            AddRow(table, "File", filePanel);
            table.Controls.Add(buttons);
            table.SetColumnSpan(buttons, 2);
            Controls.Add(table);
            AcceptButton = ok;
            CancelButton = cancel;
            btnBrowse.Click += BtnBrowse_Click;

            if (reader != null)
                foreach (var store in reader.Stores.Where(s => HdStoreType.Event.Equals(s.Type) || HdStoreType.DynEvent.Equals(s.Type)))
                    foreach (var signal in store.GetSignals())
                        cbEvent.Items.Add(new EventItem
                        {
                            Id = HdId.IsHdId(signal.Id) ? signal.Id : HdId.GetEventId(store.Id.ServerHost, store.Id.StoreName, signal.Id),
                            Name = store.Id.StoreName + ": " + (signal.Text?.Name ?? signal.Id)
                        });
            Stamp = DateTime.UtcNow;
        }

        private static void AddRow(TableLayoutPanel table, string label, Control control)
        {
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(control);
        }

        /// <summary>The time of the note (UTC).</summary>
        public DateTime Stamp
        {
            get => DateTime.SpecifyKind(dtStamp.Value, DateTimeKind.Local).ToUniversalTime();
            set => dtStamp.Value = value.Kind == DateTimeKind.Local ? value : value.ToLocalTime();
        }

        /// <summary>HD id of the event signal the note is given to.</summary>
        public string EventId
        {
            get => (cbEvent.SelectedItem as EventItem)?.Id ?? "";
            set
            {
                cbEvent.SelectedItem = cbEvent.Items.Cast<EventItem>().FirstOrDefault(i => i.Id == value);
                if (cbEvent.SelectedItem == null && cbEvent.Items.Count > 0)
                    cbEvent.SelectedIndex = 0;
            }
        }

        /// <summary>The folder the file dialog starts in; the folder of the last chosen file.</summary>
        public string BrowseDir { get; set; }

        /// <summary>Whether the user may choose the event.</summary>
        public bool AllowConfig
        {
            get => cbEvent.Enabled;
            set => cbEvent.Enabled = value;
        }

        public string Comment
        {
            get => tbComment.Text;
            set => tbComment.Text = value;
        }

        public string FilePath
        {
            get => tbFile.Text;
            set => tbFile.Text = value;
        }

        /// <summary>
        /// The new note: store and event of EventId, time, comment and the file (base64 content).
        /// </summary>
        public EventNoteRequest Request
        {
            get
            {
                string id = EventId;
                var request = new EventNoteRequest
                {
                    StoreName = HdId.IsHdId(id) ? HdId.GetStoreName(id) : "",
                    EventId = HdId.IsHdId(id) ? HdId.GetSubId(id) : id,
                    Stamp = Stamp,
                    Comment = Comment
                };
                if (!string.IsNullOrEmpty(FilePath) && File.Exists(FilePath))
                {
                    request.File = Convert.ToBase64String(File.ReadAllBytes(FilePath));
                    request.FileName = Path.GetFileName(FilePath);
                }
                return request;
            }
        }

        private void BtnBrowse_Click(object sender, EventArgs e)
        {
            using (var dlg = new OpenFileDialog { InitialDirectory = BrowseDir ?? "" })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                FilePath = dlg.FileName;
                BrowseDir = Path.GetDirectoryName(dlg.FileName);
            }
        }
    }

    /// <summary>A command that a view executes on selected event rows.</summary>
    public interface IEventRowCommand
    {
    }

    /// <summary>A row of an event table.</summary>
    public interface IEventRow
    {
    }
}
