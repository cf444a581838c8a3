/*
 * Shows a diagnosis dialog for an expression: a tree of diagnosis nodes beside a fixed legend of
 * six icon meanings. The constructor sets up the image lists and the legend. The Load handler
 * fills the tree in one of two ways: it asks the expression item to diagnose itself, or, when
 * there is no item, it turns the error text into one node per line. Double-clicking a node whose
 * Tag holds a signal name passes that name to GoToSignalHandler, and the dialog closes when the
 * handler returns true.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace qualelia.Expressions
{
    public class DiagnoseForm : Form
    {
        private readonly IExpressionItem item;
        private readonly string error;

        /// <summary>
        /// Optional callback the caller sets before showing the form; it receives a signal name and
        /// returns true when navigation succeeded, which closes the dialog.
        /// </summary>
        public GoToSignalHandler GoToSignalHandler;

        private System.ComponentModel.Container components = null;
        private TreeView treeView1;
        private ListView listView1;
        private Label label1;
        private Button button1;

        public DiagnoseForm(IExpressionItem item, string error)
        {
            InitializeComponent();
            Icon = Icons.Gui.All.Ico.Fx();
            this.item = item;
            this.error = error;

            // The legend entries below use indices 0 to 5 of LegendList, so that list must hold at
            // least six images.
            listView1.SmallImageList = DiagnoseTreeImageList.LegendList;

            treeView1.ImageList = DiagnoseTreeImageList.List;
            treeView1.NodeMouseDoubleClick += TreeView1_NodeMouseDoubleClick;

            listView1.Items.Clear();
            listView1.Items.AddRange(new ListViewItem[] {
                new ListViewItem(Utility.Localizer.GetString("DiagTimeBasedLoadOk"), 0),
                new ListViewItem(Utility.Localizer.GetString("DiagTimeBasedLoadNok"), 1),
                new ListViewItem(Utility.Localizer.GetString("DiagUnknown"), 2),
                new ListViewItem(Utility.Localizer.GetString("DiagCircular"), 3),
                new ListViewItem(Utility.Localizer.GetString("DiagExpression"), 4),
                new ListViewItem(Utility.Localizer.GetString("DiagAmbiguous"),5),
            });

            AcceptButton = button1;
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modally shown form closes it.
            DialogResult = DialogResult.OK;
        }

        private void DiagnoseForm_Load(object sender, EventArgs e)
        {
            if (item != null)
            {
                treeView1.SuspendLayout();
                List<String> errors = null;
                // Diagnose appends its nodes directly to the tree's root collection; the tree is
                // then fully expanded and left with no selected node.
                this.item.Diagnose(treeView1.Nodes, ref errors);
                treeView1.ExpandAll();
                treeView1.SelectedNode = null;
                treeView1.ResumeLayout();
            }
            else
            {
                if (!string.IsNullOrEmpty(error))
                {
                    // Only CRLF splits lines and empty pieces are dropped, so "a\r\n\r\nb" yields
                    // the two nodes "a" and "b", while a bare LF stays inside one node.
                    foreach (var msg in error.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                        treeView1.Nodes.Add( 
                            new TreeNode(msg,
                            DiagnoseTreeImageList.ExprUnknown,
                            DiagnoseTreeImageList.ExprUnknown));
                }
            }
        }

        private void TreeView1_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (GoToSignalHandler == null)
            {
                return;
            }

            // Nodes whose Tag is null or not a string are ignored.
            string signalName = e.Node.Tag as string;

            if (signalName == null)
            {
                return;
            }

            if (GoToSignalHandler(signalName))
            {
                Close();
            }
        }

        #region InitializeComponent
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiagnoseForm));
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.listView1 = new System.Windows.Forms.ListView();
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            resources.ApplyResources(this.treeView1, "treeView1");
            this.treeView1.ItemHeight = 16;
            this.treeView1.Name = "treeView1";
            this.treeView1.ShowRootLines = false;
            this.treeView1.TabStop = false;
            // 
            // listView1
            // 
            resources.ApplyResources(this.listView1, "listView1");
            this.listView1.AutoArrange = false;
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.List;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // DiagnoseForm
            // 
            this.AcceptButton = this.button1;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.treeView1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DiagnoseForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.DiagnoseForm_Load);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
