using Crownwood.DotNetMagic.Controls;
using System.Windows.Forms;

namespace qualelia.View.HdQueries.Controls
{
    partial class QueryTreeControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryTreeControl));
            this.tree = new TreeControl();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // tree
            // 
            this.tree.AllowHotTrackWhenNotFocused = false;
            resources.ApplyResources(this.tree, "tree");
            this.tree.DoubleClickExpand = Crownwood.DotNetMagic.Controls.ClickExpandAction.None;
            this.tree.FocusNode = null;
            this.tree.HideLineNodes = null;
            this.tree.HotBackColor = System.Drawing.Color.Empty;
            this.tree.HotForeColor = System.Drawing.Color.Empty;
            this.tree.HotTrack = false;
            this.tree.ImageList = this.imageList;
            this.tree.Name = "tree";
            this.tree.SelectedNode = null;
            this.tree.SelectedNoFocusBackColor = System.Drawing.SystemColors.Highlight;
            this.tree.SelectMode = Crownwood.DotNetMagic.Controls.SelectMode.Single;
            this.tree.SelectOnGotFocus = true;
            this.tree.SelectSameLevel = true;
            this.tree.NodeDrag += new Crownwood.DotNetMagic.Controls.StartDragEventHandler(this.tree_NodeDrag);
            this.tree.AfterSelectionChanged += new System.EventHandler(this.tree_AfterSelectionChanged);
            this.tree.DragDrop += new System.Windows.Forms.DragEventHandler(this.tree_DragDrop);
            this.tree.DragOver += new System.Windows.Forms.DragEventHandler(this.tree_DragOver);
            this.tree.DoubleClick += new System.EventHandler(this.tree_DoubleClick);
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.imageList, "imageList");
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // QueryTreeControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tree);
            this.Name = "QueryTreeControl";
            this.ResumeLayout(false);

        }

        #endregion

        private TreeControl tree;
        private System.Windows.Forms.ImageList imageList;
    }
}
