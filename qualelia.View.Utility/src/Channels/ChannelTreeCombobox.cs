using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using qualelia.Client.Data;
using qualelia.Client.View;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Picks a channel from the host's channel tree, shown as the drop-down; shows the channel's
    /// image and display name.
    /// </summary>
    public class ChannelTreeCombobox : CustomCombo
    {
        protected readonly IChannelTree tree;
        protected readonly IChannelIdParser parser;
        protected string channelId = "";
        protected string treeId;
        private readonly Dictionary<string, string> specialIds = new Dictionary<string, string>();
        private readonly Dictionary<string, KeyValuePair<string, Image>> specialNodes = new Dictionary<string, KeyValuePair<string, Image>>();

        public ChannelTreeCombobox(IViewHost2 host)
        {
            tree = host?.CreateChannelTree();
            parser = (host as IViewHost3)?.GetService(typeof(IChannelIdParser)) as IChannelIdParser;
            ReadOnly = true;
            if (tree != null)
            {
                tree.AfterSelect += tree_AfterSelect;
                tree.DoubleClick += (sender, id) => DroppedDown = false;
            }
        }

        /// <summary>
        /// Puts a channel combo box with the tree filter given in the place of the placeholder.
        /// </summary>
        public static ChannelTreeCombobox ReplaceControl(Control placeholder, ChannelTreeFilter filter, string channelId, IViewHost host)
        {
            var combo = new ChannelTreeCombobox(host as IViewHost2);
            if (combo.Tree != null)
                combo.Tree.Filter = filter;
            combo.ChannelId = channelId;
            return ReplaceUtil.ReplaceControl(placeholder, combo);
        }

        /// <summary>The channel tree of the drop-down; null when the host gives none.</summary>
        public IChannelTree Tree => tree;

        protected override Control DropDownControl => tree?.Control;

        public bool MultiSource { get; set; }

        public bool UseParentHostAsFallback { get; set; }

        public DataProviderType Providers
        {
            get => (tree as IChannelTree2)?.Providers ?? default(DataProviderType);
            set { if (tree is IChannelTree2 t) t.Providers = value; }
        }

        public string AddSpecialNode(string text, Image image)
        {
            return tree?.AddSpecialNode(text, image);
        }

        /// <summary>
        /// Adds a tree node that stands for the id given (not a channel), shown with text and image.
        /// </summary>
        public void AddSpecialNode(string id, string text, Image image)
        {
            string node = tree?.AddSpecialNode(text, image) ?? id;
            specialIds[node] = id;
            specialNodes[id] = new KeyValuePair<string, Image>(text, image);
        }

        /// <summary>The picked channel, "" for none.</summary>
        public string ChannelId
        {
            get => channelId;
            set
            {
                channelId = value ?? "";
                UpdateDisplay(channelId);
            }
        }

        /// <summary>
        /// Shows image and display name of the id.
        /// </summary>
        protected virtual void UpdateDisplay(string id)
        {
            treeId = id;
            if (string.IsNullOrEmpty(id))
            {
                displayImage = null;
                Value = "";
            }
            else if (specialNodes.TryGetValue(id, out var special))
            {
                displayImage = special.Value;
                Value = special.Key;
            }
            else
            {
                displayImage = parser?.GetImage(id);
                string name = parser?.GetDisplayName(id);
                Value = string.IsNullOrEmpty(name) ? id : name;
            }
            PerformLayout();
            Invalidate();
        }

        protected virtual void tree_AfterSelect(IChannelTree sender, string id)
        {
            string old = channelId;
            channelId = id != null && specialIds.TryGetValue(id, out var special) ? special : id ?? "";
            UpdateDisplay(channelId);
            if (old != channelId)
                OnValueChanged(old, channelId);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (tree != null && !string.IsNullOrEmpty(channelId))
                tree.SelectedChannel = channelId;
        }
    }
}
