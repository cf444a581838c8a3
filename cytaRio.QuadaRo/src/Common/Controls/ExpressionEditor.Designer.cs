using System;
using System.Diagnostics.CodeAnalysis;

namespace cytaRio.QuadaRo.Common.Controls
{
    [SuppressMessage("ReSharper", "VirtualMemberCallInConstructor")]
    public partial class ExpressionEditor
    {

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExpressionEditor));
            this.lbHelp2 = new System.Windows.Forms.RichTextBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lbHelp1 = new System.Windows.Forms.Label();
            this.funcTree = new System.Windows.Forms.TreeView();
            this.tbExpression = new System.Windows.Forms.TextBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.sigTree = new cytaRio.QuadaRo.Controls.Tree.CSignalTreeEx();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbHelp2
            // 
            resources.ApplyResources(this.lbHelp2, "lbHelp2");
            this.lbHelp2.BackColor = System.Drawing.Color.NavajoWhite;
            this.lbHelp2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lbHelp2.Name = "lbHelp2";
            this.lbHelp2.ReadOnly = true;
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // lbHelp1
            // 
            resources.ApplyResources(this.lbHelp1, "lbHelp1");
            this.lbHelp1.AutoEllipsis = true;
            this.lbHelp1.BackColor = System.Drawing.Color.LemonChiffon;
            this.lbHelp1.Name = "lbHelp1";
            // 
            // funcTree
            // 
            resources.ApplyResources(this.funcTree, "funcTree");
            this.funcTree.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.funcTree.HideSelection = false;
            this.funcTree.ItemHeight = 16;
            this.funcTree.Name = "funcTree";
            this.funcTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.funcTree_AfterSelect);
            this.funcTree.DoubleClick += new System.EventHandler(this.OnMathDoubleClick);
            // 
            // tbExpression
            // 
            resources.ApplyResources(this.tbExpression, "tbExpression");
            this.tbExpression.Name = "tbExpression";
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.label1);
            this.splitContainer1.Panel1.Controls.Add(this.sigTree);
            this.splitContainer1.Panel1.Controls.Add(this.funcTree);
            this.splitContainer1.Panel1.Controls.Add(this.label2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.pictureBox1);
            this.splitContainer1.Panel2.Controls.Add(this.lbHelp2);
            this.splitContainer1.Panel2.Controls.Add(this.tbExpression);
            this.splitContainer1.Panel2.Controls.Add(this.label3);
            this.splitContainer1.Panel2.Controls.Add(this.lbHelp1);
            // 
            // sigTree
            // 
            this.sigTree.AllowInvalids = false;
            resources.ApplyResources(this.sigTree, "sigTree");
            this.sigTree.BlockedModuleNr = -1;
            this.sigTree.BlockedModuleType = -1;
            this.sigTree.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.sigTree.EmptyNodeImageIndex = 23;
            this.sigTree.EmptyNodeText = "No server connected";
            this.sigTree.ExpandVectors = false;
            this.sigTree.Name = "sigTree";
            this.sigTree.ShowComment2 = true;
            // 
            // ExpressionEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "ExpressionEditor";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }


        #region Variables

        private cytaRio.QuadaRo.Controls.Grid.GridExpressionEdit editor;
        private cytaRio.QuadaRo.Controls.Grid.RepositoryItemExpressionEdit repositoryItemExpressionEdit;
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.ContextMenu functionContextMenu;

        private readonly qualelia.Expressions.IFilterFunctions filterFunctions;
        private readonly bool bAllowDisablingFilterFunctions;
        private readonly ExpressionInputFilter inputFilter;
        private readonly IEditPreprocessors editPreprocessors;
        private System.Windows.Forms.CheckBox cb_enableFilterFunctions;
        private const int Text_Picture_Margin = 4;


        #endregion
        private System.Windows.Forms.RichTextBox lbHelp2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private cytaRio.QuadaRo.Controls.Tree.CSignalTreeEx sigTree;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lbHelp1;
        private System.Windows.Forms.TreeView funcTree;
        private System.Windows.Forms.TextBox tbExpression;
        private System.Windows.Forms.SplitContainer splitContainer1;
        #endregion
    }
}
