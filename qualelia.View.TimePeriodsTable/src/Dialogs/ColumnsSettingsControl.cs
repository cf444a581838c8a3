using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using qualelia.View.TimePeriodsTable.Data;
using qualelia.View.TimePeriodsTable.Properties;
using qualelia.View.Utility;

namespace qualelia.View.TimePeriodsTable.Dialogs
{
    /// <summary>
    /// The columns page: which standard and info field columns the table shows and in which
    /// order, and whether info field columns of the chosen time periods are added by themselves.
    /// </summary>
    internal partial class ColumnsSettingsControl : UserControl, IViewPropertyControl
    {
        private readonly TimePeriodsTableSettings settings;
        private readonly List<InfoFieldMetaData> infoFieldData;
        private readonly bool showDefaults;

        /// <summary>
        /// An entry of the list: the column with its caption.
        /// </summary>
        private class ColumnItem
        {
            public ColumnItem(TimePeriodColumn column) { Column = column; }
            public TimePeriodColumn Column { get; }
            public override string ToString() => Column.ColumnType == TimePeriodColumnType.StandardColumn ? Column.GetLocalizableName() : Column.Name;
        }

        public ColumnsSettingsControl(TimePeriodsTableSettings settings, List<InfoFieldMetaData> infoFieldData, bool showDefaults)
        {
            this.settings = settings;
            this.infoFieldData = infoFieldData ?? new List<InfoFieldMetaData>();
            this.showDefaults = showDefaults;
            InitializeComponent();
            btnUp.Image = Icons.Gui.Standard.Images.ArrowUp(16);
            btnDown.Image = Icons.Gui.Standard.Images.ArrowDown(16);
        }

        public void LoadProperties()
        {
            cbInfoFieldColumnsAuto.Checked = settings.InfoFieldColumnsAuto;
            clbColumns.Items.Clear();
            foreach (TimePeriodColumn column in settings.Columns.Where(c => c.Name != "Group"))
                clbColumns.Items.Add(new ColumnItem(column.Clone()), column.Width > 0);
            // Info fields of the server that have no column yet are offered hidden.
            foreach (string name in infoFieldData.Select(i => i.DisplayName).Distinct())
            {
                if (!settings.Columns.Any(c => c.Name == name))
                    clbColumns.Items.Add(new ColumnItem(new TimePeriodColumn(name, TimePeriodColumnType.InfoFieldColumn, false)), false);
            }
        }

        public void SaveProperties()
        {
            settings.InfoFieldColumnsAuto = cbInfoFieldColumnsAuto.Checked;
            var columns = new List<TimePeriodColumn>();
            for (int i = 0; i < clbColumns.Items.Count; i++)
            {
                TimePeriodColumn column = ((ColumnItem)clbColumns.Items[i]).Column.Clone();
                int width = Math.Abs(column.Width);
                if (width == 0)
                    width = TimePeriodColumn.DefaultWidth;
                column.Width = clbColumns.GetItemChecked(i) ? width : -width;
                columns.Add(column);
            }
            settings.Columns = columns;

            if (showDefaults)
                settings.SaveToRegistry();
        }

        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }

        private void cbSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < clbColumns.Items.Count; i++)
                clbColumns.SetItemChecked(i, cbSelectAll.Checked);
        }

        private void Move(int step)
        {
            int index = clbColumns.SelectedIndex;
            int target = index + step;
            if (index < 0 || target < 0 || target >= clbColumns.Items.Count)
                return;
            object item = clbColumns.Items[index];
            bool isChecked = clbColumns.GetItemChecked(index);
            clbColumns.Items.RemoveAt(index);
            clbColumns.Items.Insert(target, item);
            clbColumns.SetItemChecked(target, isChecked);
            clbColumns.SelectedIndex = target;
        }

        private void btnUp_Click(object sender, EventArgs e) => Move(-1);

        private void btnDown_Click(object sender, EventArgs e) => Move(1);

        private void btnReset_Click(object sender, EventArgs e)
        {
            settings.ResetColumns();
            LoadProperties();
        }

        #region Designer

        private CheckBox cbInfoFieldColumnsAuto;
        private CheckBox cbSelectAll;
        private CheckedListBox clbColumns;
        private Panel pnlButtons;
        private Button btnUp;
        private Button btnDown;
        private Button btnReset;
        private GroupBox gbColumns;

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ColumnsSettingsControl));
            gbColumns = new GroupBox();
            clbColumns = new CheckedListBox();
            pnlButtons = new Panel();
            btnUp = new Button();
            btnDown = new Button();
            btnReset = new Button();
            cbSelectAll = new CheckBox();
            cbInfoFieldColumnsAuto = new CheckBox();
            gbColumns.SuspendLayout();
            pnlButtons.SuspendLayout();
            SuspendLayout();

            gbColumns.Dock = DockStyle.Fill;
            gbColumns.Text = Resources.Columns;
            gbColumns.Padding = new Padding(6);
            gbColumns.Controls.Add(clbColumns);
            gbColumns.Controls.Add(pnlButtons);
            gbColumns.Controls.Add(cbSelectAll);
            gbColumns.Controls.Add(cbInfoFieldColumnsAuto);

            cbInfoFieldColumnsAuto.Name = "cbInfoFieldColumnsAuto";
            cbInfoFieldColumnsAuto.Dock = DockStyle.Top;
            cbInfoFieldColumnsAuto.Height = 24;
            resources.ApplyResources(cbInfoFieldColumnsAuto, "cbInfoFieldColumnsAuto");

            cbSelectAll.Name = "cbSelectAll";
            cbSelectAll.Dock = DockStyle.Top;
            cbSelectAll.Height = 24;
            cbSelectAll.Text = Resources.SelectDeselectAll;
            cbSelectAll.CheckedChanged += cbSelectAll_CheckedChanged;

            clbColumns.Name = "clbColumns";
            clbColumns.Dock = DockStyle.Fill;
            clbColumns.CheckOnClick = true;
            clbColumns.IntegralHeight = false;

            pnlButtons.Dock = DockStyle.Right;
            pnlButtons.Width = 90;
            pnlButtons.Controls.Add(btnUp);
            pnlButtons.Controls.Add(btnDown);
            pnlButtons.Controls.Add(btnReset);

            btnUp.Name = "btnUp";
            btnUp.SetBounds(8, 4, 32, 28);
            btnUp.Click += btnUp_Click;
            btnDown.Name = "btnDown";
            btnDown.SetBounds(8, 36, 32, 28);
            btnDown.Click += btnDown_Click;
            btnReset.Name = "btnReset";
            btnReset.SetBounds(8, 76, 76, 26);
            btnReset.Text = Resources.Reset;
            btnReset.Click += btnReset_Click;

            Controls.Add(gbColumns);
            Name = "ColumnsSettingsControl";
            Size = new System.Drawing.Size(420, 400);
            pnlButtons.ResumeLayout(false);
            gbColumns.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
