using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.Utility.UserStrings.UI;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Settings of a dynamic value editor (constant or channel) in a grid cell or form.
    /// </summary>
    public class RepositoryItemDynValueEdit : RepositoryItemPopupContainerEdit
    {
        static RepositoryItemDynValueEdit()
        {
            Register();
        }

        public static void Register()
        {
            EditorRegistration.Register("DynValueEdit", typeof(DynValueEdit), typeof(RepositoryItemDynValueEdit));
        }

        public override string EditorTypeName => "DynValueEdit";

        public IChannelTree ChannelTree { get; set; }

        public IChannelIdParser IdParser { get; set; }

        /// <summary>The constant of a new value.</summary>
        public double DefaultValue { get; set; }

        public bool MultiSource { get; set; }

        public bool UsePopupFormWidth { get; set; }

        public override string GetDisplayText(FormatInfo format, object editValue)
        {
            var v = editValue as DynValueSettings;
            if (v == null)
                return editValue as string ?? "";
            if (v.IsStatic())
                return v.DefaultValue.ToString(CultureInfo.CurrentCulture);
            string name = IdParser?.GetDisplayName(v.ChannelId);
            return string.IsNullOrEmpty(name) ? v.ChannelId : name;
        }

        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            if (item is RepositoryItemDynValueEdit source && source != this)
            {
                ChannelTree = source.ChannelTree;
                IdParser = source.IdParser;
                DefaultValue = source.DefaultValue;
                MultiSource = source.MultiSource;
                UsePopupFormWidth = source.UsePopupFormWidth;
            }
        }

        public new DynValueEdit CreateEditor()
        {
            var edit = new DynValueEdit();
            edit.Properties.Assign(this);
            return edit;
        }
    }

    /// <summary>
    /// Edits a DynValueSettings (EditValue): type a number for a constant, or pick a channel from
    /// the drop-down tree.
    /// </summary>
    public class DynValueEdit : PopupContainerEdit
    {
        private PopupContainerControl container;
        private IChannelTree hookedTree;

        static DynValueEdit()
        {
            RepositoryItemDynValueEdit.Register();
        }

        public override string EditorTypeName => "DynValueEdit";

        public new RepositoryItemDynValueEdit Properties => (RepositoryItemDynValueEdit)base.Properties;

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemDynValueEdit();
        }

        public double MinValue { get; set; } = double.MinValue;

        public double MaxValue { get; set; } = double.MaxValue;

        public IChannelTree Tree => Properties.ChannelTree;

        public ChannelTreeFilter TreeFilter
        {
            get => Tree?.Filter ?? ChannelTreeFilter.None;
            set { if (Tree != null) Tree.Filter = value; }
        }

        /// <summary>The edited value; a new one holds the repository's default constant.</summary>
        public DynValueSettings DynValue
        {
            get => (EditValue as DynValueSettings)?.Clone() ?? new DynValueSettings(Properties.DefaultValue);
            set => EditValue = value?.Clone();
        }

        public event EventHandler ValueChanged;

        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A typed number becomes the constant, limited to MinValue..MaxValue.
        /// </summary>
        protected override void ParseEditorValue()
        {
            if (!double.TryParse(MaskBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double v))
                return;
            v = Math.Max(MinValue, Math.Min(MaxValue, v));
            var value = DynValue;
            if (value.IsStatic() && value.DefaultValue == v)
                return;
            value.SetStatic(v);
            EditValue = value;
        }

        public override void ShowPopup()
        {
            var tree = Properties.ChannelTree;
            if (tree?.Control != null && hookedTree != tree)
            {
                hookedTree = tree;
                container = container ?? new PopupContainerControl { Size = new Size(Math.Max(Width, Properties.UsePopupFormWidth ? Properties.PopupFormWidth : 250), 300) };
                container.Controls.Clear();
                tree.Control.Dock = DockStyle.Fill;
                container.Controls.Add(tree.Control);
                Properties.PopupControl = container;
                tree.AfterSelect += (sender, id) =>
                {
                    if (string.IsNullOrEmpty(id))
                        return;
                    var value = DynValue;
                    value.ChannelId = id;
                    EditValue = value;
                };
                tree.DoubleClick += (sender, id) => ClosePopup();
            }
            base.ShowPopup();
        }
    }

    /// <summary>
    /// A colour cell: the button opens the colour dialog; the value is a Color.
    /// </summary>
    public class RepositoryItemButtonColorPickEdit : RepositoryItemButtonEdit
    {
        public RepositoryItemButtonColorPickEdit()
        {
            TextEditStyle = TextEditStyles.DisableTextEditor;
            ButtonClick += (s, e) =>
            {
                var edit = s as BaseEdit;
                if (edit == null)
                    return;
                var dlg = StandardColorDialog.GetInstance();
                if (edit.EditValue is Color c)
                    dlg.Color = c;
                if (dlg.ShowDialog(edit.FindForm()) == DialogResult.OK)
                    edit.EditValue = dlg.Color;
            };
        }

        public override string GetDisplayText(FormatInfo format, object editValue)
        {
            return editValue is Color c ? (c.IsNamedColor ? c.Name : "#" + c.ToArgb().ToString("X8")) : "";
        }
    }

    /// <summary>
    /// A combo box cell of colours; the value is the index into Colors.
    /// </summary>
    public class RepositoryItemColorComboEdit : RepositoryItemComboBox
    {
        private Color[] colors = new Color[0];

        public RepositoryItemColorComboEdit()
        {
            TextEditStyle = TextEditStyles.DisableTextEditor;
        }

        public Color[] Colors
        {
            get => colors;
            set
            {
                colors = value ?? new Color[0];
                Items.Clear();
                for (int i = 0; i < colors.Length; i++)
                    Items.Add(i);
            }
        }

        public override string GetDisplayText(FormatInfo format, object editValue)
        {
            return editValue is int i && i >= 0 && i < colors.Length ? colors[i].Name : "";
        }
    }

    /// <summary>
    /// Edits the user strings of a grid column.
    /// </summary>
    public class UserStringRepositoryItem : RepositoryItemTextEdit
    {
        private readonly IViewHost host;

        private UserStringRepositoryItem(IViewHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// Puts a user string editor on the column: the cells show and take the display text of
        /// their UserString values.
        /// </summary>
        public static UserStringRepositoryItem AttachRepositoryItem(GridView view, GridColumn column, IViewHost host, bool online)
        {
            var item = new UserStringRepositoryItem(host);
            item.ParseEditValue += (s, e) =>
            {
                if (e.Value is string text)
                {
                    e.Value = UserString.FromDisplayString(text);
                    e.Handled = true;
                }
            };
            column.ColumnEdit = item;
            return item;
        }

        public override string GetDisplayText(FormatInfo format, object editValue)
        {
            return (editValue as UserString)?.GetDisplayString() ?? editValue as string ?? "";
        }
    }

    /// <summary>
    /// The add, delete and special buttons at the right of a grid.
    /// </summary>
    public class ButtonsForGridViewControl : FlowLayoutPanel
    {
        private readonly GridView view;
        private readonly Button add;
        private readonly Button delete;
        private readonly ToolTip toolTip = new ToolTip();
        private bool readOnly;

        private ButtonsForGridViewControl(GridView view)
        {
            this.view = view;
            FlowDirection = FlowDirection.TopDown;
            Width = 30;
            add = NewButton("+", (s, e) => view.AddNewRow());
            delete = NewButton("-", (s, e) => view.DeleteSelectedRows());
            ConfigureRowNames("row", "rows");
        }

        /// <summary>
        /// Puts the buttons at the right of the grid of the view.
        /// </summary>
        public static ButtonsForGridViewControl AddButtonsRightOfGrid(GridView view)
        {
            var buttons = new ButtonsForGridViewControl(view);
            var grid = view.GridControl;
            if (grid?.Parent != null)
            {
                buttons.Height = grid.Height;
                buttons.Location = new Point(grid.Right + 2, grid.Top);
                buttons.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                grid.Width -= buttons.Width + 2;
                grid.Parent.Controls.Add(buttons);
            }
            return buttons;
        }

        private Button NewButton(string text, EventHandler click)
        {
            var b = new Button { Text = text, Size = new Size(24, 24) };
            b.Click += click;
            Controls.Add(b);
            return b;
        }

        public void ConfigureRowNames(string singular, string plural)
        {
            toolTip.SetToolTip(add, "+ " + singular);
            toolTip.SetToolTip(delete, "- " + plural);
        }

        public Button AddSpecialButton(string text, string tooltip, Image image, EventHandler click)
        {
            var b = NewButton(text, click);
            b.Image = image;
            toolTip.SetToolTip(b, tooltip);
            return b;
        }

        public bool ReadOnly
        {
            get => readOnly;
            set
            {
                readOnly = value;
                foreach (Control c in Controls)
                    c.Enabled = !value;
            }
        }
    }

    /// <summary>
    /// The sort columns of a grid (field name and order), kept with a view's settings.
    /// </summary>
    public class GridSortedColumns : IEnumerable<KeyValuePair<string, ColumnSortOrder>>
    {
        private readonly List<KeyValuePair<string, ColumnSortOrder>> columns = new List<KeyValuePair<string, ColumnSortOrder>>();

        public GridSortedColumns()
        {
        }

        public GridSortedColumns(IEnumerable<GridColumnSortInfo> sortInfo)
        {
            foreach (var s in sortInfo)
                columns.Add(new KeyValuePair<string, ColumnSortOrder>(s.Column.FieldName, s.SortOrder));
        }

        public int Count => columns.Count;

        public void Clear() => columns.Clear();

        public GridSortedColumns Clone()
        {
            var c = new GridSortedColumns();
            c.columns.AddRange(columns);
            return c;
        }

        public bool IsSame(GridSortedColumns other)
        {
            return other != null && columns.SequenceEqual(other.columns);
        }

        public bool IsDifferentFrom(IEnumerable<GridColumnSortInfo> sortInfo)
        {
            return !IsSame(new GridSortedColumns(sortInfo));
        }

        public void ApplyToGridView(ColumnView view)
        {
            var infos = columns.Select(c => new { Column = view.Columns.ColumnByFieldName(c.Key), Order = c.Value })
                .Where(c => c.Column != null).Select(c => new GridColumnSortInfo(c.Column, c.Order)).ToArray();
            view.SortInfo.ClearAndAddRange(infos);
        }

        public void SaveToXml(XmlWriter xmlOut, string name)
        {
            xmlOut.WriteStartElement(name);
            foreach (var c in columns)
            {
                xmlOut.WriteStartElement("Column");
                xmlOut.WriteAttributeString("Field", c.Key);
                xmlOut.WriteAttributeString("Order", c.Value.ToString());
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();
        }

        public void LoadFromXml(XmlNode parent, string name)
        {
            var node = parent?[name];
            if (node == null)
                return;
            columns.Clear();
            foreach (XmlElement c in node.SelectNodes("Column"))
                if (Enum.TryParse(c.GetAttribute("Order"), out ColumnSortOrder order))
                    columns.Add(new KeyValuePair<string, ColumnSortOrder>(c.GetAttribute("Field"), order));
        }

        public IEnumerator<KeyValuePair<string, ColumnSortOrder>> GetEnumerator() => columns.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// A drop-down list whose items can be ticked; the text shows the ticked ones.
    /// </summary>
    public class CheckedCombobox : PopupContainerEdit
    {
        private readonly ListView list = new ListView { CheckBoxes = true, View = System.Windows.Forms.View.List, Dock = DockStyle.Fill, BorderStyle = System.Windows.Forms.BorderStyle.None };
        private readonly PopupContainerControl container = new PopupContainerControl { Size = new Size(200, 200) };

        public CheckedCombobox()
        {
            container.Controls.Add(list);
            Properties.PopupControl = container;
            Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            list.ItemChecked += (s, e) => UpdateText();
        }

        public bool ShowContextMenu { get; set; }

        public SortOrder Sorting
        {
            get => list.Sorting;
            set => list.Sorting = value;
        }

        public ListView.ListViewItemCollection Items => list.Items;

        public object this[int index] => list.Items[index].Tag;

        /// <summary>The ticked items (the objects added).</summary>
        public List<object> CheckedItems => list.Items.Cast<ListViewItem>().Where(i => i.Checked).Select(i => i.Tag).ToList();

        public void Add(object item, bool isChecked)
        {
            list.Items.Add(new ListViewItem(item?.ToString() ?? "") { Tag = item, Checked = isChecked });
            UpdateText();
        }

        public void Clear()
        {
            list.Items.Clear();
            UpdateText();
        }

        public int IndexOf(object item)
        {
            for (int i = 0; i < list.Items.Count; i++)
                if (Equals(list.Items[i].Tag, item))
                    return i;
            return -1;
        }

        public void SetItemChecked(int index, bool value)
        {
            if (index >= 0 && index < list.Items.Count)
                list.Items[index].Checked = value;
        }

        public void SetItemChecked(string text, bool value)
        {
            foreach (ListViewItem i in list.Items)
                if (i.Text == text)
                    i.Checked = value;
        }

        private void UpdateText()
        {
            EditValue = string.Join(", ", list.Items.Cast<ListViewItem>().Where(i => i.Checked).Select(i => i.Text));
        }
    }
}
