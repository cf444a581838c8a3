namespace qualelia.View.HdQueries.Dialogs
{
    partial class QueryVariablesForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryVariablesForm));
            this.tbQueryName = new System.Windows.Forms.TextBox();
            this.gbParam = new System.Windows.Forms.GroupBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.gbRange = new System.Windows.Forms.GroupBox();
            this.pnlRange = new System.Windows.Forms.Panel();
            this.lbEnd = new System.Windows.Forms.Label();
            this.lbBegin = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.radioInfinite = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.radioLast = new System.Windows.Forms.RadioButton();
            this.dtFrom = new System.Windows.Forms.DateTimePicker();
            this.udLast = new System.Windows.Forms.NumericUpDown();
            this.comboUnit = new System.Windows.Forms.ComboBox();
            this.dtTo = new System.Windows.Forms.DateTimePicker();
            this.radioFrom = new System.Windows.Forms.RadioButton();
            this.gbQuery = new System.Windows.Forms.GroupBox();
            this.pnlQuery = new System.Windows.Forms.Panel();
            this.btnQuery = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.gbRange.SuspendLayout();
            this.pnlRange.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udLast)).BeginInit();
            this.gbQuery.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbQueryName
            // 
            resources.ApplyResources(this.tbQueryName, "tbQueryName");
            this.tbQueryName.Name = "tbQueryName";
            // 
            // gbParam
            // 
            resources.ApplyResources(this.gbParam, "gbParam");
            this.gbParam.Name = "gbParam";
            this.gbParam.TabStop = false;
            this.gbParam.Paint += new System.Windows.Forms.PaintEventHandler(this.gbParam_Paint);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // gbRange
            // 
            this.gbRange.Controls.Add(this.pnlRange);
            resources.ApplyResources(this.gbRange, "gbRange");
            this.gbRange.Name = "gbRange";
            this.gbRange.TabStop = false;
            this.gbRange.SizeChanged += new System.EventHandler(this.gbRange_SizeChanged);
            // 
            // pnlRange
            // 
            this.pnlRange.Controls.Add(this.label3);
            this.pnlRange.Controls.Add(this.lbEnd);
            this.pnlRange.Controls.Add(this.lbBegin);
            this.pnlRange.Controls.Add(this.label1);
            this.pnlRange.Controls.Add(this.radioInfinite);
            this.pnlRange.Controls.Add(this.label2);
            this.pnlRange.Controls.Add(this.radioLast);
            this.pnlRange.Controls.Add(this.dtFrom);
            this.pnlRange.Controls.Add(this.udLast);
            this.pnlRange.Controls.Add(this.comboUnit);
            this.pnlRange.Controls.Add(this.dtTo);
            this.pnlRange.Controls.Add(this.radioFrom);
            resources.ApplyResources(this.pnlRange, "pnlRange");
            this.pnlRange.Name = "pnlRange";
            // 
            // lbEnd
            // 
            resources.ApplyResources(this.lbEnd, "lbEnd");
            this.lbEnd.Name = "lbEnd";
            // 
            // lbBegin
            // 
            resources.ApplyResources(this.lbBegin, "lbBegin");
            this.lbBegin.Name = "lbBegin";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // radioInfinite
            // 
            resources.ApplyResources(this.radioInfinite, "radioInfinite");
            this.radioInfinite.Name = "radioInfinite";
            this.radioInfinite.TabStop = true;
            this.radioInfinite.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // radioLast
            // 
            resources.ApplyResources(this.radioLast, "radioLast");
            this.radioLast.Name = "radioLast";
            this.radioLast.TabStop = true;
            this.radioLast.UseVisualStyleBackColor = true;
            // 
            // dtFrom
            // 
            this.dtFrom.Checked = false;
            this.dtFrom.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            resources.ApplyResources(this.dtFrom, "dtFrom");
            this.dtFrom.Name = "dtFrom";
            // 
            // udLast
            // 
            resources.ApplyResources(this.udLast, "udLast");
            this.udLast.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.udLast.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.udLast.Name = "udLast";
            this.udLast.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // comboUnit
            // 
            this.comboUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboUnit.FormattingEnabled = true;
            this.comboUnit.Items.AddRange(new object[] {
            resources.GetString("comboUnit.Items"),
            resources.GetString("comboUnit.Items1"),
            resources.GetString("comboUnit.Items2"),
            resources.GetString("comboUnit.Items3"),
            resources.GetString("comboUnit.Items4")});
            resources.ApplyResources(this.comboUnit, "comboUnit");
            this.comboUnit.Name = "comboUnit";
            // 
            // dtTo
            // 
            this.dtTo.Checked = false;
            this.dtTo.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            resources.ApplyResources(this.dtTo, "dtTo");
            this.dtTo.Name = "dtTo";
            // 
            // radioFrom
            // 
            resources.ApplyResources(this.radioFrom, "radioFrom");
            this.radioFrom.Name = "radioFrom";
            this.radioFrom.TabStop = true;
            this.radioFrom.UseVisualStyleBackColor = true;
            // 
            // gbQuery
            // 
            this.gbQuery.Controls.Add(this.pnlQuery);
            this.gbQuery.Controls.Add(this.btnQuery);
            this.gbQuery.Controls.Add(this.tbQueryName);
            resources.ApplyResources(this.gbQuery, "gbQuery");
            this.gbQuery.Name = "gbQuery";
            this.gbQuery.TabStop = false;
            // 
            // pnlQuery
            // 
            resources.ApplyResources(this.pnlQuery, "pnlQuery");
            this.pnlQuery.Name = "pnlQuery";
            this.pnlQuery.SizeChanged += new System.EventHandler(this.pnlQuery_SizeChanged);
            // 
            // btnQuery
            // 
            resources.ApplyResources(this.btnQuery, "btnQuery");
            this.btnQuery.Name = "btnQuery";
            this.btnQuery.UseVisualStyleBackColor = true;
            this.btnQuery.Click += new System.EventHandler(this.btnQuery_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnOk);
            this.panel1.Controls.Add(this.btnCancel);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // QueryVariablesForm
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.gbParam);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.gbRange);
            this.Controls.Add(this.gbQuery);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QueryVariablesForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.gbRange.ResumeLayout(false);
            this.pnlRange.ResumeLayout(false);
            this.pnlRange.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udLast)).EndInit();
            this.gbQuery.ResumeLayout(false);
            this.gbQuery.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TextBox tbQueryName;
        private System.Windows.Forms.GroupBox gbParam;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.GroupBox gbRange;
        private System.Windows.Forms.RadioButton radioInfinite;
        private System.Windows.Forms.RadioButton radioLast;
        private System.Windows.Forms.NumericUpDown udLast;
        private System.Windows.Forms.DateTimePicker dtTo;
        private System.Windows.Forms.RadioButton radioFrom;
        private System.Windows.Forms.ComboBox comboUnit;
        private System.Windows.Forms.DateTimePicker dtFrom;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox gbQuery;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnQuery;
        private System.Windows.Forms.Panel pnlQuery;
        private System.Windows.Forms.Panel pnlRange;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lbEnd;
        private System.Windows.Forms.Label lbBegin;
        private System.Windows.Forms.Label label3;
    }
}
