using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using qualelia.Client.View;

namespace qualelia.View.Utility
{
    /// <summary>
    /// The view properties dialog: the page tree of a GenericViewProperties on the left, the selected
    /// page on the right. OK and Apply save the opened pages and raise GenericViewProperties.Save.
    /// </summary>
    public class ViewPropertiesForm : DisablableViewForm
    {
        private readonly GenericViewProperties properties;
        private readonly IViewHost host;
        private readonly TreeView tree;
        private readonly Panel pagePanel;
        private readonly Button btnOk;
        private readonly Button btnCancel;
        private readonly Button btnApply;
        private Control shownPage;

        public ViewPropertiesForm(IView view, GenericViewProperties properties, IViewHost host)
            : base(view)
        {
            this.properties = properties;
            this.host = host;
            Text = view != null && !string.IsNullOrEmpty(view.ViewName) ? view.ViewName + " - " + Properties.Resources.Properties : Properties.Resources.Properties;
            Size = new Size(800, 600);
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;

            var images = new ImageList { ImageSize = new Size(16, 16), ColorDepth = ColorDepth.Depth32Bit };
            tree = new TreeView { Dock = DockStyle.Left, Width = 200, HideSelection = false, ImageList = images };
            pagePanel = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            btnApply = new Button { Text = Properties.Resources.Apply };
            btnCancel = new Button { Text = Properties.Resources.Cancel, DialogResult = DialogResult.Cancel };
            btnOk = new Button { Text = Properties.Resources.OK };
            buttons.Controls.AddRange(new Control[] { btnApply, btnCancel, btnOk });
            Controls.Add(pagePanel);
            Controls.Add(new Splitter { Dock = DockStyle.Left });
            Controls.Add(tree);
            Controls.Add(buttons);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            host?.Style(this);

            AddNodes(tree.Nodes, properties.Nodes, images);
            tree.ExpandAll();
            tree.AfterSelect += Tree_AfterSelect;
            btnOk.Click += (s, e) => { ApplyPages(); DialogResult = DialogResult.OK; Close(); };
            btnApply.Click += (s, e) => ApplyPages();
            btnCancel.Click += (s, e) => properties.CancelPreferences();
            if (tree.Nodes.Count > 0)
                tree.SelectedNode = tree.Nodes[0];
        }

        private static void AddNodes(TreeNodeCollection target, List<IViewPreferencesNode> nodes, ImageList images)
        {
            foreach (var n in nodes)
            {
                int index = -1;
                if (n.NodeImage != null)
                {
                    images.Images.Add(n.NodeImage);
                    index = images.Images.Count - 1;
                }
                var tn = new TreeNode(n.NodeName) { Tag = n, ImageIndex = index, SelectedImageIndex = index };
                target.Add(tn);
                AddNodes(tn.Nodes, n.Nodes, images);
            }
        }

        /// <summary>The node whose page is shown.</summary>
        public IViewPreferencesNode SelectedNode => tree.SelectedNode?.Tag as IViewPreferencesNode;

        public void SelectNode(IViewPreferencesNode node)
        {
            var tn = Find(tree.Nodes, node);
            if (tn != null)
                tree.SelectedNode = tn;
        }

        private static TreeNode Find(TreeNodeCollection nodes, IViewPreferencesNode node)
        {
            foreach (TreeNode tn in nodes)
            {
                if (tn.Tag == node)
                    return tn;
                var found = Find(tn.Nodes, node);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Shows the selected node's name again after the page renamed its item.
        /// </summary>
        public void UpdateItemNameOfSelectedNode()
        {
            if (tree.SelectedNode?.Tag is IViewPreferencesNode n)
                tree.SelectedNode.Text = n.NodeName;
        }

        private void Tree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            var node = e.Node.Tag as IViewPreferencesNode;
            if (node is DynamicViewPropertiesNode d && d.OnChildSelectedHideMe && e.Node.Nodes.Count > 0)
            {
                tree.SelectedNode = e.Node.Nodes[0];
                return;
            }
            (shownPage as IViewPropertyControl2)?.UnSelected();
            pagePanel.Controls.Clear();
            shownPage = node?.PreferencesControl;
            if (shownPage == null)
                return;
            shownPage.Dock = DockStyle.Fill;
            pagePanel.Controls.Add(shownPage);
            (shownPage as IViewPropertyControl2)?.Selected();
        }

        private void ApplyPages()
        {
            properties.SavePreferences();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            (shownPage as IViewPropertyControl2)?.UnSelected();
            pagePanel.Controls.Clear();
            properties.ClosePreferences();
            properties.DisposeControls();
            base.OnFormClosed(e);
        }

        public override void EnableOrDisable(bool bEnable)
        {
            btnApply.Enabled = bEnable;
            btnOk.Enabled = bEnable;
        }
    }
}
