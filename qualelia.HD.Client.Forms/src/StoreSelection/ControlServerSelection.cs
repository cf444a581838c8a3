using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using qualelia.HD.Common;

namespace qualelia.HD.Client.Forms.StoreSelection
{
    /// <summary>
    /// Picks an HD server (host and port), a store on it and the user to log on with. The store list
    /// opens with the server's stores that have the wanted features (time stores for
    /// WriterFeature.Time).
    /// </summary>
    public class ControlServerSelection : UserControl
    {
        private readonly TextBox tbServer = new TextBox { Dock = DockStyle.Fill, Name = "tbServer" };
        private readonly NumericUpDown udPort = new NumericUpDown { Dock = DockStyle.Fill, Maximum = 65535, Value = 9180, Name = "udPort" };
        private readonly ComboBox cbStore = new ComboBox { Dock = DockStyle.Fill, Name = "cbStore" };
        private readonly TextBox tbUser = new TextBox { Dock = DockStyle.Fill, Name = "tbUser" };
        private readonly TextBox tbPassword = new TextBox { Dock = DockStyle.Fill, UseSystemPasswordChar = true, Name = "tbPassword" };
        private List<WriterFeature> writerFeatures = new List<WriterFeature>();

        public ControlServerSelection()
        {
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 5 };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 90));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            string[] labels = { "Server", "Port", "Store", "User", "Password" };
            Control[] fields = { tbServer, udPort, cbStore, tbUser, tbPassword };
            for (int i = 0; i < fields.Length; i++)
            {
                table.Controls.Add(new Label { Text = labels[i], Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft }, 0, i);
                table.Controls.Add(fields[i], 1, i);
            }
            Controls.Add(table);
            cbStore.DropDown += (s, e) => FillStores();
        }

        public bool AllowBackups { get; set; }
        public bool AllowCurrentWindowsUser { get; set; }
        public bool AllowDatFiles { get; set; }
        public List<ReaderFeature> ReaderFeatures { get; private set; } = new List<ReaderFeature>();

        public string Server => tbServer.Text;
        public int Port => (int)udPort.Value;
        public string StoreName => cbStore.Text;
        public string Username => tbUser.Text;
        public string Password => tbPassword.Text;

        public void SetServerFeatures(List<ReaderFeature> readerFeatures, List<WriterFeature> writerFeatures)
        {
            ReaderFeatures = readerFeatures ?? new List<ReaderFeature>();
            this.writerFeatures = writerFeatures ?? new List<WriterFeature>();
        }

        public void LoadData(string host, int port, bool currentWindowsUser, string username, string password, string storeName)
        {
            tbServer.Text = host ?? "";
            udPort.Value = Math.Max(udPort.Minimum, Math.Min(udPort.Maximum, port));
            tbUser.Text = username ?? "";
            tbPassword.Text = password ?? "";
            cbStore.Text = storeName ?? "";
        }

        private void FillStores()
        {
            string store = cbStore.Text;
            HdStoreConfig[] stores;
            using (var connection = new HdServerConnection(Server, Port, true))
                stores = connection.GetStoreConfigs();
            cbStore.Items.Clear();
            if (stores != null)
                cbStore.Items.AddRange(stores.Where(s => !writerFeatures.Contains(WriterFeature.Time) || s.Type == HdStoreType.Time)
                                             .Select(s => (object)s.Name).ToArray());
            cbStore.Text = store;
        }
    }
}
