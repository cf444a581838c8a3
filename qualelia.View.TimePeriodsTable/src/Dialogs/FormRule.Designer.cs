using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace qualelia.View.TimePeriodsTable.Dialogs
{
    internal partial class FormRule
    {
        private IContainer components;
        private Button btnOk;
        private Button btnCancel;
        private Button btnRemove;
        private Button btnAdd;
        private ListBox lbConditions;
        private ToolTip toolTip;
        private Button btnEdit;
        private Label label2;
        private TextBox tbName;
        private RadioButton rbTimePeriods;
        private RadioButton rbConditions;
        private Panel pnlSignalTree;
        private SplitContainer splitter;
        private Panel pnlOperator;
        private CheckEdit cbOr;
        private CheckEdit cbAnd;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormRule));
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.btnRemove = new Button();
            this.btnAdd = new Button();
            this.lbConditions = new ListBox();
            this.toolTip = new ToolTip(this.components);
            this.btnEdit = new Button();
            this.label2 = new Label();
            this.tbName = new TextBox();
            this.rbTimePeriods = new RadioButton();
            this.rbConditions = new RadioButton();
            this.pnlSignalTree = new Panel();
            this.splitter = new SplitContainer();
            this.pnlOperator = new Panel();
            this.cbOr = new CheckEdit();
            this.cbAnd = new CheckEdit();
            ((ISupportInitialize)this.splitter).BeginInit();
            this.splitter.Panel1.SuspendLayout();
            this.splitter.Panel2.SuspendLayout();
            this.splitter.SuspendLayout();
            this.pnlOperator.SuspendLayout();
            ((ISupportInitialize)this.cbOr.Properties).BeginInit();
            ((ISupportInitialize)this.cbAnd.Properties).BeginInit();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnRemove
            // 
            resources.ApplyResources(this.btnRemove, "btnRemove");
            this.btnRemove.Name = "btnRemove";
            this.toolTip.SetToolTip(this.btnRemove, resources.GetString("btnRemove.ToolTip"));
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnAdd
            // 
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.Name = "btnAdd";
            this.toolTip.SetToolTip(this.btnAdd, resources.GetString("btnAdd.ToolTip"));
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // lbConditions
            // 
            resources.ApplyResources(this.lbConditions, "lbConditions");
            this.lbConditions.DrawMode = DrawMode.OwnerDrawFixed;
            this.lbConditions.Name = "lbConditions";
            this.lbConditions.DrawItem += new DrawItemEventHandler(this.listBox_DrawItem);
            this.lbConditions.SelectedIndexChanged += new System.EventHandler(this.listBox_SelectedIndexChanged);
            this.lbConditions.DoubleClick += new System.EventHandler(this.listBox_DoubleClick);
            // 
            // btnEdit
            // 
            resources.ApplyResources(this.btnEdit, "btnEdit");
            this.btnEdit.Name = "btnEdit";
            this.toolTip.SetToolTip(this.btnEdit, resources.GetString("btnEdit.ToolTip"));
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tbName
            // 
            resources.ApplyResources(this.tbName, "tbName");
            this.tbName.Name = "tbName";
            // 
            // rbTimePeriods
            // 
            resources.ApplyResources(this.rbTimePeriods, "rbTimePeriods");
            this.rbTimePeriods.Name = "rbTimePeriods";
            this.rbTimePeriods.TabStop = true;
            this.rbTimePeriods.UseVisualStyleBackColor = true;
            this.rbTimePeriods.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
            // 
            // rbConditions
            // 
            resources.ApplyResources(this.rbConditions, "rbConditions");
            this.rbConditions.Name = "rbConditions";
            this.rbConditions.TabStop = true;
            this.rbConditions.UseVisualStyleBackColor = true;
            this.rbConditions.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
            // 
            // pnlSignalTree
            // 
            resources.ApplyResources(this.pnlSignalTree, "pnlSignalTree");
            this.pnlSignalTree.Name = "pnlSignalTree";
            // 
            // splitter
            // 
            resources.ApplyResources(this.splitter, "splitter");
            this.splitter.Name = "splitter";
            // 
            // splitter.Panel1
            // 
            this.splitter.Panel1.Controls.Add(this.rbTimePeriods);
            this.splitter.Panel1.Controls.Add(this.pnlSignalTree);
            // 
            // splitter.Panel2
            // 
            this.splitter.Panel2.Controls.Add(this.pnlOperator);
            this.splitter.Panel2.Controls.Add(this.rbConditions);
            this.splitter.Panel2.Controls.Add(this.lbConditions);
            this.splitter.TabStop = false;
            // 
            // pnlOperator
            // 
            resources.ApplyResources(this.pnlOperator, "pnlOperator");
            this.pnlOperator.Controls.Add(this.cbOr);
            this.pnlOperator.Controls.Add(this.cbAnd);
            this.pnlOperator.Name = "pnlOperator";
            // 
            // cbOr
            // 
            resources.ApplyResources(this.cbOr, "cbOr");
            this.cbOr.Name = "cbOr";
            this.cbOr.Properties.Caption = resources.GetString("cbOr.Properties.Caption");
            this.cbOr.Properties.CheckStyle = CheckStyles.Style2;
            this.cbOr.ShowToolTips = false;
            this.cbOr.CheckedChanged += new System.EventHandler(this.cbOperator_CheckedChanged);
            // 
            // cbAnd
            // 
            resources.ApplyResources(this.cbAnd, "cbAnd");
            this.cbAnd.Name = "cbAnd";
            this.cbAnd.Properties.Caption = resources.GetString("cbAnd.Properties.Caption");
            this.cbAnd.Properties.CheckStyle = CheckStyles.Style2;
            this.cbAnd.ShowToolTips = false;
            this.cbAnd.CheckedChanged += new System.EventHandler(this.cbOperator_CheckedChanged);
            // 
            // FormRule
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnEdit);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Name = "FormRule";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.splitter.Panel1.ResumeLayout(false);
            this.splitter.Panel1.PerformLayout();
            this.splitter.Panel2.ResumeLayout(false);
            this.splitter.Panel2.PerformLayout();
            ((ISupportInitialize)this.splitter).EndInit();
            this.splitter.ResumeLayout(false);
            this.pnlOperator.ResumeLayout(false);
            ((ISupportInitialize)this.cbOr.Properties).EndInit();
            ((ISupportInitialize)this.cbAnd.Properties).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
