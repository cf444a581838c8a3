using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

using qualelia.Client.Data;
using qualelia.Client.View;

namespace qualelia.View.Utility
{
    internal static class EditorRegistration
    {
        internal static void Register(string name, Type editorType, Type propertiesType)
        {
            if (!EditorRegistrationInfo.Default.Editors.Contains(name))
                EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(name, editorType, propertiesType, typeof(PopupBaseEditViewInfo), new ButtonEditPainter(), true));
        }
    }

    /// <summary>
    /// Settings of a channel picker in a grid cell or editor: the channel tree of the drop-down, the
    /// id parser for the display names, and special nodes that stand for fixed ids.
    /// </summary>
    [UserRepositoryItem("Register")]
    public class RepositoryItemChannelTreeEdit : RepositoryItemPopupContainerEdit
    {
        private readonly Dictionary<string, string> specialIds = new Dictionary<string, string>();
        private readonly Dictionary<string, string> specialTexts = new Dictionary<string, string>();

        static RepositoryItemChannelTreeEdit()
        {
            Register();
        }

        public static void Register()
        {
            EditorRegistration.Register("ChannelTreeEdit", typeof(ChannelTreeEdit), typeof(RepositoryItemChannelTreeEdit));
        }

        public override string EditorTypeName => "ChannelTreeEdit";

        public IChannelTree ChannelTree { get; set; }

        public IChannelIdParser ChannelIdParser { get; set; }

        public bool DrawImages { get; set; } = true;

        /// <summary>
        /// Adds a node to the tree that stands for the id given, shown with the text given.
        /// </summary>
        public void AddSpecialNode(string id, string text, Image image)
        {
            string treeId = ChannelTree?.AddSpecialNode(text, image) ?? id;
            specialIds[treeId] = id;
            specialTexts[id] = text;
        }

        internal string IdOfTreeNode(string treeId)
        {
            return treeId != null && specialIds.TryGetValue(treeId, out var id) ? id : treeId;
        }

        public override string GetDisplayText(FormatInfo format, object editValue)
        {
            string id = editValue as string;
            if (string.IsNullOrEmpty(id))
                return "";
            if (specialTexts.TryGetValue(id, out var text))
                return text;
            string name = ChannelIdParser?.GetDisplayName(id);
            return string.IsNullOrEmpty(name) ? id : name;
        }

        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            if (item is RepositoryItemChannelTreeEdit source && source != this)
            {
                ChannelTree = source.ChannelTree;
                ChannelIdParser = source.ChannelIdParser;
                DrawImages = source.DrawImages;
                foreach (var p in source.specialIds)
                    specialIds[p.Key] = p.Value;
                foreach (var p in source.specialTexts)
                    specialTexts[p.Key] = p.Value;
            }
        }

        public override BaseEdit CreateEditor()
        {
            var edit = new ChannelTreeEdit();
            edit.Properties.Assign(this);
            return edit;
        }
    }

    /// <summary>
    /// Picks a channel id (EditValue) from the channel tree shown as drop-down.
    /// </summary>
    public class ChannelTreeEdit : PopupContainerEdit
    {
        private PopupContainerControl container;
        private IChannelTree hookedTree;

        static ChannelTreeEdit()
        {
            RepositoryItemChannelTreeEdit.Register();
        }

        public override string EditorTypeName => "ChannelTreeEdit";

        public new RepositoryItemChannelTreeEdit Properties => (RepositoryItemChannelTreeEdit)base.Properties;

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemChannelTreeEdit();
        }

        public override void ShowPopup()
        {
            var tree = Properties.ChannelTree;
            if (tree?.Control != null && hookedTree != tree)
            {
                hookedTree = tree;
                container = container ?? new PopupContainerControl { Size = new Size(Math.Max(Width, 250), 300) };
                container.Controls.Clear();
                tree.Control.Dock = DockStyle.Fill;
                container.Controls.Add(tree.Control);
                Properties.PopupControl = container;
                tree.AfterSelect += (sender, id) => EditValue = Properties.IdOfTreeNode(id);
                tree.DoubleClick += (sender, id) => ClosePopup();
            }
            if (tree != null && EditValue is string current && !string.IsNullOrEmpty(current))
                tree.SelectedChannel = current;
            base.ShowPopup();
        }
    }
}
