namespace qualelia.Mail.Forms
{
    partial class EmailMsgCtrl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmailMsgCtrl));
            this.mainContainer = new System.Windows.Forms.SplitContainer();
            this.pnlFields = new System.Windows.Forms.Panel();
            this.lbFields = new System.Windows.Forms.Label();
            this.ckMarkDelayed = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.pnlStatus = new System.Windows.Forms.Panel();
            this.lbAccount = new System.Windows.Forms.Label();
            this.lbDeadSeconds = new System.Windows.Forms.Label();
            this.numDeadTime = new System.Windows.Forms.NumericUpDown();
            this.btnTest = new System.Windows.Forms.Button();
            this.cbAccount = new System.Windows.Forms.ComboBox();
            this.lbDeadTime = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lbTo = new System.Windows.Forms.Label();
            this.lbCc = new System.Windows.Forms.Label();
            this.lbSubject = new System.Windows.Forms.Label();
            this.tbDummyTrigger = new System.Windows.Forms.TextBox();
            this.lbTrigger = new System.Windows.Forms.Label();
            this.lbBcc = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.rtbBcc = new qualelia.Mail.Forms.Components.RichTextBoxWithCue();
            this.rtbCc = new qualelia.Mail.Forms.Components.RichTextBoxWithCue();
            this.rtbTo = new qualelia.Mail.Forms.Components.RichTextBoxWithCue();
            this.sudRetryTotal = new qualelia.Mail.Forms.Components.SecondsUpDown();
            this.sudRetryPeriod = new qualelia.Mail.Forms.Components.SecondsUpDown();
            this.rtbAttachment = new qualelia.Mail.Forms.Components.RichTextBoxWithCue();
            this.rtbSubject = new qualelia.Mail.Forms.Components.RichTextBoxWithCue();
            this.rtbBody = new qualelia.Mail.Forms.Components.RichTextBoxWithCue();
            ((System.ComponentModel.ISupportInitialize)(this.mainContainer)).BeginInit();
            this.mainContainer.Panel1.SuspendLayout();
            this.mainContainer.Panel2.SuspendLayout();
            this.mainContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numDeadTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sudRetryTotal)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sudRetryPeriod)).BeginInit();
            this.SuspendLayout();
            // 
            // mainContainer
            // 
            resources.ApplyResources(this.mainContainer, "mainContainer");
            this.mainContainer.Name = "mainContainer";
            // 
            // mainContainer.Panel1
            // 
            this.mainContainer.Panel1.Controls.Add(this.pnlFields);
            this.mainContainer.Panel1.Controls.Add(this.lbFields);
            resources.ApplyResources(this.mainContainer.Panel1, "mainContainer.Panel1");
            // 
            // mainContainer.Panel2
            // 
            this.mainContainer.Panel2.Controls.Add(this.ckMarkDelayed);
            this.mainContainer.Panel2.Controls.Add(this.rtbBcc);
            this.mainContainer.Panel2.Controls.Add(this.rtbCc);
            this.mainContainer.Panel2.Controls.Add(this.rtbTo);
            this.mainContainer.Panel2.Controls.Add(this.label3);
            this.mainContainer.Panel2.Controls.Add(this.sudRetryTotal);
            this.mainContainer.Panel2.Controls.Add(this.sudRetryPeriod);
            this.mainContainer.Panel2.Controls.Add(this.label4);
            this.mainContainer.Panel2.Controls.Add(this.label2);
            this.mainContainer.Panel2.Controls.Add(this.rtbAttachment);
            this.mainContainer.Panel2.Controls.Add(this.rtbSubject);
            this.mainContainer.Panel2.Controls.Add(this.pnlStatus);
            this.mainContainer.Panel2.Controls.Add(this.lbAccount);
            this.mainContainer.Panel2.Controls.Add(this.lbDeadSeconds);
            this.mainContainer.Panel2.Controls.Add(this.numDeadTime);
            this.mainContainer.Panel2.Controls.Add(this.btnTest);
            this.mainContainer.Panel2.Controls.Add(this.cbAccount);
            this.mainContainer.Panel2.Controls.Add(this.lbDeadTime);
            this.mainContainer.Panel2.Controls.Add(this.label1);
            this.mainContainer.Panel2.Controls.Add(this.lbTo);
            this.mainContainer.Panel2.Controls.Add(this.rtbBody);
            this.mainContainer.Panel2.Controls.Add(this.lbCc);
            this.mainContainer.Panel2.Controls.Add(this.lbSubject);
            this.mainContainer.Panel2.Controls.Add(this.tbDummyTrigger);
            this.mainContainer.Panel2.Controls.Add(this.lbTrigger);
            this.mainContainer.Panel2.Controls.Add(this.lbBcc);
            resources.ApplyResources(this.mainContainer.Panel2, "mainContainer.Panel2");
            this.mainContainer.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.OnSplitterMoved);
            // 
            // pnlFields
            // 
            resources.ApplyResources(this.pnlFields, "pnlFields");
            this.pnlFields.Name = "pnlFields";
            // 
            // lbFields
            // 
            resources.ApplyResources(this.lbFields, "lbFields");
            this.lbFields.Name = "lbFields";
            // 
            // ckMarkDelayed
            // 
            resources.ApplyResources(this.ckMarkDelayed, "ckMarkDelayed");
            this.ckMarkDelayed.Name = "ckMarkDelayed";
            this.ckMarkDelayed.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // pnlStatus
            // 
            resources.ApplyResources(this.pnlStatus, "pnlStatus");
            this.pnlStatus.Name = "pnlStatus";
            // 
            // lbAccount
            // 
            resources.ApplyResources(this.lbAccount, "lbAccount");
            this.lbAccount.Name = "lbAccount";
            // 
            // lbDeadSeconds
            // 
            resources.ApplyResources(this.lbDeadSeconds, "lbDeadSeconds");
            this.lbDeadSeconds.Name = "lbDeadSeconds";
            // 
            // numDeadTime
            // 
            resources.ApplyResources(this.numDeadTime, "numDeadTime");
            this.numDeadTime.Maximum = new decimal(new int[] {
            86400,
            0,
            0,
            0});
            this.numDeadTime.Name = "numDeadTime";
            // 
            // btnTest
            // 
            resources.ApplyResources(this.btnTest, "btnTest");
            this.btnTest.Name = "btnTest";
            this.btnTest.UseVisualStyleBackColor = true;
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // cbAccount
            // 
            resources.ApplyResources(this.cbAccount, "cbAccount");
            this.cbAccount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbAccount.FormattingEnabled = true;
            this.cbAccount.Name = "cbAccount";
            this.cbAccount.SelectedIndexChanged += new System.EventHandler(this.SelectedAccountChanged);
            this.cbAccount.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.cbAccount_Format);
            // 
            // lbDeadTime
            // 
            resources.ApplyResources(this.lbDeadTime, "lbDeadTime");
            this.lbDeadTime.Name = "lbDeadTime";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lbTo
            // 
            resources.ApplyResources(this.lbTo, "lbTo");
            this.lbTo.Name = "lbTo";
            // 
            // lbCc
            // 
            resources.ApplyResources(this.lbCc, "lbCc");
            this.lbCc.Name = "lbCc";
            // 
            // lbSubject
            // 
            resources.ApplyResources(this.lbSubject, "lbSubject");
            this.lbSubject.Name = "lbSubject";
            // 
            // tbDummyTrigger
            // 
            resources.ApplyResources(this.tbDummyTrigger, "tbDummyTrigger");
            this.tbDummyTrigger.Name = "tbDummyTrigger";
            // 
            // lbTrigger
            // 
            resources.ApplyResources(this.lbTrigger, "lbTrigger");
            this.lbTrigger.Name = "lbTrigger";
            // 
            // lbBcc
            // 
            resources.ApplyResources(this.lbBcc, "lbBcc");
            this.lbBcc.Name = "lbBcc";
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 20000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 100;
            // 
            // rtbBcc
            // 
            resources.ApplyResources(this.rtbBcc, "rtbBcc");
            this.rtbBcc.Cue = "";
            this.rtbBcc.Name = "rtbBcc";
            this.toolTip1.SetToolTip(this.rtbBcc, resources.GetString("rtbBcc.ToolTip"));
            // 
            // rtbCc
            // 
            resources.ApplyResources(this.rtbCc, "rtbCc");
            this.rtbCc.Cue = "";
            this.rtbCc.Name = "rtbCc";
            this.toolTip1.SetToolTip(this.rtbCc, resources.GetString("rtbCc.ToolTip"));
            // 
            // rtbTo
            // 
            resources.ApplyResources(this.rtbTo, "rtbTo");
            this.rtbTo.Cue = "";
            this.rtbTo.Name = "rtbTo";
            this.toolTip1.SetToolTip(this.rtbTo, resources.GetString("rtbTo.ToolTip"));
            // 
            // sudRetryTotal
            // 
            resources.ApplyResources(this.sudRetryTotal, "sudRetryTotal");
            this.sudRetryTotal.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.sudRetryTotal.Maximum = new decimal(new int[] {
            86400,
            0,
            0,
            0});
            this.sudRetryTotal.Name = "sudRetryTotal";
            this.sudRetryTotal.OnlyIncrementMultiples = false;
            this.sudRetryTotal.TimeSpanValue = System.TimeSpan.Parse("00:00:00");
            // 
            // sudRetryPeriod
            // 
            resources.ApplyResources(this.sudRetryPeriod, "sudRetryPeriod");
            this.sudRetryPeriod.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.sudRetryPeriod.Maximum = new decimal(new int[] {
            86400,
            0,
            0,
            0});
            this.sudRetryPeriod.Name = "sudRetryPeriod";
            this.sudRetryPeriod.OnlyIncrementMultiples = true;
            this.sudRetryPeriod.TimeSpanValue = System.TimeSpan.Parse("00:00:00");
            // 
            // rtbAttachment
            // 
            resources.ApplyResources(this.rtbAttachment, "rtbAttachment");
            this.rtbAttachment.Cue = null;
            this.rtbAttachment.Name = "rtbAttachment";
            this.toolTip1.SetToolTip(this.rtbAttachment, resources.GetString("rtbAttachment.ToolTip"));
            this.rtbAttachment.MouseEnter += new System.EventHandler(this.rtbAttachment_MouseEnter);
            // 
            // rtbSubject
            // 
            resources.ApplyResources(this.rtbSubject, "rtbSubject");
            this.rtbSubject.Cue = "";
            this.rtbSubject.Name = "rtbSubject";
            this.toolTip1.SetToolTip(this.rtbSubject, resources.GetString("rtbSubject.ToolTip"));
            this.rtbSubject.TextChanged += new System.EventHandler(this.rtbSubject_TextChanged);
            // 
            // rtbBody
            // 
            this.rtbBody.AcceptsTab = true;
            resources.ApplyResources(this.rtbBody, "rtbBody");
            this.rtbBody.Cue = "";
            this.rtbBody.DetectUrls = false;
            this.rtbBody.Name = "rtbBody";
            this.toolTip1.SetToolTip(this.rtbBody, resources.GetString("rtbBody.ToolTip"));
            // 
            // EmailMsgCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mainContainer);
            this.Name = "EmailMsgCtrl";
            this.mainContainer.Panel1.ResumeLayout(false);
            this.mainContainer.Panel1.PerformLayout();
            this.mainContainer.Panel2.ResumeLayout(false);
            this.mainContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainContainer)).EndInit();
            this.mainContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numDeadTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sudRetryTotal)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sudRetryPeriod)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel pnlStatus;
        private System.Windows.Forms.Label lbAccount;
        private System.Windows.Forms.ComboBox cbAccount;
        private System.Windows.Forms.Label lbTo;
        private System.Windows.Forms.Label lbCc;
        private System.Windows.Forms.Label lbBcc;
        private System.Windows.Forms.Label lbSubject;
        private System.Windows.Forms.Button btnTest;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbDummyTrigger;
        private System.Windows.Forms.Label lbTrigger;
        private qualelia.Mail.Forms.Components.RichTextBoxWithCue rtbBody;
        private System.Windows.Forms.Label lbDeadTime;
        private System.Windows.Forms.NumericUpDown numDeadTime;
        private System.Windows.Forms.Label lbDeadSeconds;
        private System.Windows.Forms.SplitContainer mainContainer;
        private System.Windows.Forms.Label lbFields;
        private qualelia.Mail.Forms.Components.RichTextBoxWithCue rtbSubject;
        private qualelia.Mail.Forms.Components.RichTextBoxWithCue rtbAttachment;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label2;
        private qualelia.Mail.Forms.Components.SecondsUpDown sudRetryTotal;
        private qualelia.Mail.Forms.Components.SecondsUpDown sudRetryPeriod;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel pnlFields;
        private qualelia.Mail.Forms.Components.RichTextBoxWithCue rtbBcc;
        private qualelia.Mail.Forms.Components.RichTextBoxWithCue rtbCc;
        private qualelia.Mail.Forms.Components.RichTextBoxWithCue rtbTo;
        private System.Windows.Forms.CheckBox ckMarkDelayed;
    }
}
