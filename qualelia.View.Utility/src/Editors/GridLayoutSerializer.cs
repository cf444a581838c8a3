using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

using qualelia.Utility;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Saves and restores which columns of a grid are shown, in which order and width (to XML or the
    /// profile), offers them in a context menu and resets them to the layout the grid had when the
    /// serializer was made. Columns named in excluded stay as they are and are not offered.
    /// </summary>
    public class GridLayoutSerializer
    {
        private class ColumnLayout
        {
            public string Field;
            public bool Visible;
            public int Index;
            public int Width;
        }

        private readonly GridView view;
        private readonly int version;
        private readonly HashSet<string> excluded;
        private readonly List<ColumnLayout> defaults;

        public GridLayoutSerializer(GridView view, int version, List<string> excluded)
        {
            this.view = view;
            this.version = version;
            this.excluded = new HashSet<string>(excluded ?? new List<string>());
            defaults = Capture();
        }

        public event EventHandler ColumnVisibilityChanged;

        private IEnumerable<GridColumn> Columns => view.Columns.Cast<GridColumn>().Where(c => !excluded.Contains(c.FieldName));

        private List<ColumnLayout> Capture()
        {
            return Columns.Select(c => new ColumnLayout { Field = c.FieldName, Visible = c.Visible, Index = c.VisibleIndex, Width = c.Width }).ToList();
        }

        private void Apply(IEnumerable<ColumnLayout> layout)
        {
            view.BeginUpdate();
            foreach (var l in layout.OrderBy(l => l.Index))
            {
                var c = view.Columns.ColumnByFieldName(l.Field);
                if (c == null || excluded.Contains(l.Field))
                    continue;
                c.Visible = l.Visible;
                if (l.Visible && l.Index >= 0)
                    c.VisibleIndex = l.Index;
                if (l.Width > 0)
                    c.Width = l.Width;
            }
            view.EndUpdate();
        }

        public void Reset()
        {
            Apply(defaults);
        }

        public void SaveLayout(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("GridLayout");
            xmlOut.WriteAttributeString("Version", version.ToString());
            foreach (var l in Capture())
            {
                xmlOut.WriteStartElement("Column");
                xmlOut.WriteAttributeString("Field", l.Field);
                xmlOut.WriteAttributeString("Visible", l.Visible ? "1" : "0");
                xmlOut.WriteAttributeString("Index", l.Index.ToString());
                xmlOut.WriteAttributeString("Width", l.Width.ToString());
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Loads a layout SaveLayout wrote (the node itself or its parent); one of another version is ignored.
        /// </summary>
        public void LoadLayout(XmlNode node)
        {
            var layout = node?.Name == "GridLayout" ? node : node?["GridLayout"];
            if (layout == null || (layout.Attributes["Version"]?.Value ?? "") != version.ToString())
                return;
            Apply(layout.SelectNodes("Column").Cast<XmlElement>().Select(e => new ColumnLayout
            {
                Field = e.GetAttribute("Field"),
                Visible = e.GetAttribute("Visible") == "1",
                Index = int.TryParse(e.GetAttribute("Index"), out int i) ? i : -1,
                Width = int.TryParse(e.GetAttribute("Width"), out int w) ? w : 0
            }));
        }

        private const string Section = "GridLayouts";

        public void SaveLayoutToRegistry(string name)
        {
            var sw = new StringWriter();
            using (var w = XmlWriter.Create(sw))
                SaveLayout(w);
            AppProfiler.Instance.WriteProfileString(Section, name, sw.ToString());
        }

        public void LoadLayoutFromRegistry(string name)
        {
            string text = AppProfiler.Instance.ReadProfileString(Section, name, "");
            if (string.IsNullOrEmpty(text))
                return;
            var doc = new XmlDocument();
            try
            {
                doc.LoadXml(text);
            }
            catch (XmlException)
            {
                return;
            }
            LoadLayout(doc.DocumentElement);
        }

        public void RemoveLayoutFromRegistry(string name)
        {
            AppProfiler.Instance.DeleteValue(Section, name);
        }

        /// <summary>
        /// Adds a "Columns" menu: one tickable item per column and a reset item (Tag "reset").
        /// </summary>
        public ToolStripMenuItem AddCommandsToContextMenu(ContextMenuStrip contextMenu)
        {
            var parent = new ToolStripMenuItem("Columns");
            foreach (var c in Columns)
            {
                var column = c;
                var item = new ToolStripMenuItem(string.IsNullOrEmpty(c.Caption) ? c.FieldName : c.Caption) { Checked = c.Visible, CheckOnClick = true };
                item.Click += (s, e) =>
                {
                    column.Visible = item.Checked;
                    ColumnVisibilityChanged?.Invoke(this, EventArgs.Empty);
                };
                parent.DropDownItems.Add(item);
            }
            parent.DropDownItems.Add(new ToolStripSeparator());
            var reset = new ToolStripMenuItem("Reset", null, (s, e) =>
            {
                Reset();
                ColumnVisibilityChanged?.Invoke(this, EventArgs.Empty);
            }) { Tag = "reset" };
            parent.DropDownItems.Add(reset);
            contextMenu.Items.Add(parent);
            return parent;
        }

        public void Close()
        {
            ColumnVisibilityChanged = null;
        }
    }
}
