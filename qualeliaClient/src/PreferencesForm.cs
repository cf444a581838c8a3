using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using qualelia.Client.View;
using qualelia.View.Utility;

namespace qualelia.ClientHost
{
    /// <summary>
    /// Shows the plugins' preference nodes as a tree, each node's control on the right. OK applies the
    /// pages that were shown and saves the preferences, Cancel cancels them; both close and dispose them.
    /// </summary>
    public class PreferencesForm : Form
    {
        private readonly List<IViewPreferences> preferences;
        private readonly TreeView tree = new TreeView { Dock = DockStyle.Left, Width = 220, HideSelection = false };
        private readonly Panel page = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
        private readonly HashSet<Control> shown = new HashSet<Control>();

        public PreferencesForm(List<IViewPreferences> preferences)
        {
            this.preferences = preferences;
            Text = "Preferences";
            Size = new Size(860, 600);
            StartPosition = FormStartPosition.CenterParent;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK" };
            ok.Click += (s, e) => { if (Apply()) { DialogResult = DialogResult.OK; } };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { page, tree, buttons });
            foreach (IViewPreferences p in preferences)
            {
                p.LoadPreferences();
                AddNodes(tree.Nodes, p.Nodes);
            }
            tree.AfterSelect += (s, e) => ShowPage(e.Node.Tag as IViewPreferencesNode);
            if (tree.Nodes.Count > 0)
                tree.SelectedNode = tree.Nodes[0];
        }

        private static void AddNodes(TreeNodeCollection target, List<IViewPreferencesNode> nodes)
        {
            foreach (IViewPreferencesNode node in nodes ?? new List<IViewPreferencesNode>())
            {
                TreeNode treeNode = target.Add(node.NodeName);
                treeNode.Tag = node;
                AddNodes(treeNode.Nodes, node.Nodes);
            }
        }

        private void ShowPage(IViewPreferencesNode node)
        {
            (page.Controls.Count > 0 ? page.Controls[0] as IViewPropertyControl2 : null)?.UnSelected();
            page.Controls.Clear();
            try
            {
                Control control = node?.PreferencesControl;
                if (control == null) return;
                // The page fills the panel, but not below its own size: the panel scrolls to the rest.
                page.AutoScrollMinSize = control.Size;
                control.Dock = DockStyle.Fill;
                page.Controls.Add(control);
                (control as IViewPropertyControl2)?.Selected();
                shown.Add(control);
            }
            catch (Exception ex)
            {
                // A page that can't be made or loaded (an HD page before File > Connect) is told, as a view is.
                page.Controls.Clear();
                MessageBox.Show(this, node.NodeName + ": " + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private bool Apply()
        {
            // Only the pages that were shown have loaded their values.
            foreach (var apply in shown.OfType<IApplyToPreferencesControl>())
            {
                if (!apply.CanApplyToPreferences()) return false;
                apply.ApplyToPreferences();
            }
            foreach (IViewPreferences p in preferences)
            {
                if (p is IViewPreferences3 p3)
                    p3.SafeToPreferences();
                p.SavePreferences();
            }
            return true;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            foreach (IViewPreferences p in preferences)
            {
                if (p is IViewPreferences2 p2)
                {
                    if (DialogResult != DialogResult.OK)
                        p2.CancelPreferences();
                    p2.ClosePreferences();
                }
                p.Dispose();
            }
            base.OnFormClosed(e);
        }
    }
}
