namespace qualelia.Utilities.Forms.FileBuffer
{
    partial class FileBufferConfigControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileBufferConfigControl));
            this.tbCurFileBufferSize = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.btBrowse = new System.Windows.Forms.Button();
            this.tbDir = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.spFileBufferHours = new System.Windows.Forms.NumericUpDown();
            this.ckUseFileBuffer = new System.Windows.Forms.CheckBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.spFileBufferSize = new System.Windows.Forms.NumericUpDown();
            this.tbCurMemBufferSize = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.spMaxMemBufferSize = new System.Windows.Forms.NumericUpDown();
            this.gbMemSize = new System.Windows.Forms.GroupBox();
            this.pnFlushMemBuffer = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.spPeriodicFlush = new System.Windows.Forms.NumericUpDown();
            this.ckPeriodicFlush = new System.Windows.Forms.CheckBox();
            this.gbFileSize = new System.Windows.Forms.GroupBox();
            this.pnPauseAfterSending = new System.Windows.Forms.Panel();
            this.label16 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.spLimitMessages = new System.Windows.Forms.NumericUpDown();
            this.gbOtherSettings = new System.Windows.Forms.GroupBox();
            this.pnMaxQueueSize = new System.Windows.Forms.Panel();
            this.lbStatements = new System.Windows.Forms.Label();
            this.lbMaxQSize = new System.Windows.Forms.Label();
            this.spMaxQSize = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.tbLastFileItemRemoved = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbFileFillLevel = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tbMemoryFillLevel = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.tbFileAllocatedSize = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.tbLastMemoryItemRemoved = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.pnOtherSettings = new System.Windows.Forms.Panel();
            this.tblDiagnostics = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tblMemDiag = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.tblFileDiag = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.spFileBufferHours)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spFileBufferSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spMaxMemBufferSize)).BeginInit();
            this.gbMemSize.SuspendLayout();
            this.pnFlushMemBuffer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spPeriodicFlush)).BeginInit();
            this.gbFileSize.SuspendLayout();
            this.pnPauseAfterSending.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spLimitMessages)).BeginInit();
            this.gbOtherSettings.SuspendLayout();
            this.pnMaxQueueSize.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spMaxQSize)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.pnOtherSettings.SuspendLayout();
            this.tblDiagnostics.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tblMemDiag.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tblFileDiag.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbCurFileBufferSize
            // 
            resources.ApplyResources(this.tbCurFileBufferSize, "tbCurFileBufferSize");
            this.tbCurFileBufferSize.Name = "tbCurFileBufferSize";
            this.tbCurFileBufferSize.ReadOnly = true;
            this.tbCurFileBufferSize.TabStop = false;
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // btBrowse
            // 
            resources.ApplyResources(this.btBrowse, "btBrowse");
            this.btBrowse.Name = "btBrowse";
            this.btBrowse.Click += new System.EventHandler(this.btBrowse_Click);
            // 
            // tbDir
            // 
            resources.ApplyResources(this.tbDir, "tbDir");
            this.tbDir.Name = "tbDir";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // spFileBufferHours
            // 
            resources.ApplyResources(this.spFileBufferHours, "spFileBufferHours");
            this.spFileBufferHours.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.spFileBufferHours.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.spFileBufferHours.Name = "spFileBufferHours";
            this.spFileBufferHours.Value = new decimal(new int[] {
            24,
            0,
            0,
            0});
            // 
            // ckUseFileBuffer
            // 
            resources.ApplyResources(this.ckUseFileBuffer, "ckUseFileBuffer");
            this.ckUseFileBuffer.Name = "ckUseFileBuffer";
            this.ckUseFileBuffer.UseVisualStyleBackColor = true;
            this.ckUseFileBuffer.CheckedChanged += new System.EventHandler(this.ckUseFileBuffer_CheckedChanged);
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // spFileBufferSize
            // 
            this.spFileBufferSize.DecimalPlaces = 1;
            resources.ApplyResources(this.spFileBufferSize, "spFileBufferSize");
            this.spFileBufferSize.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.spFileBufferSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.spFileBufferSize.Name = "spFileBufferSize";
            this.spFileBufferSize.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // tbCurMemBufferSize
            // 
            resources.ApplyResources(this.tbCurMemBufferSize, "tbCurMemBufferSize");
            this.tbCurMemBufferSize.Name = "tbCurMemBufferSize";
            this.tbCurMemBufferSize.ReadOnly = true;
            this.tbCurMemBufferSize.TabStop = false;
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // spMaxMemBufferSize
            // 
            this.spMaxMemBufferSize.DecimalPlaces = 1;
            resources.ApplyResources(this.spMaxMemBufferSize, "spMaxMemBufferSize");
            this.spMaxMemBufferSize.Maximum = new decimal(new int[] {
            512,
            0,
            0,
            0});
            this.spMaxMemBufferSize.Minimum = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.spMaxMemBufferSize.Name = "spMaxMemBufferSize";
            this.spMaxMemBufferSize.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.spMaxMemBufferSize.ValueChanged += new System.EventHandler(this.spMaxMemBufferSize_ValueChanged);
            // 
            // gbMemSize
            // 
            this.gbMemSize.Controls.Add(this.pnFlushMemBuffer);
            this.gbMemSize.Controls.Add(this.label14);
            this.gbMemSize.Controls.Add(this.tbCurMemBufferSize);
            this.gbMemSize.Controls.Add(this.spMaxMemBufferSize);
            this.gbMemSize.Controls.Add(this.label17);
            this.gbMemSize.Controls.Add(this.label15);
            resources.ApplyResources(this.gbMemSize, "gbMemSize");
            this.gbMemSize.Name = "gbMemSize";
            this.gbMemSize.TabStop = false;
            // 
            // pnFlushMemBuffer
            // 
            resources.ApplyResources(this.pnFlushMemBuffer, "pnFlushMemBuffer");
            this.pnFlushMemBuffer.Controls.Add(this.label2);
            this.pnFlushMemBuffer.Controls.Add(this.spPeriodicFlush);
            this.pnFlushMemBuffer.Controls.Add(this.ckPeriodicFlush);
            this.pnFlushMemBuffer.Name = "pnFlushMemBuffer";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // spPeriodicFlush
            // 
            resources.ApplyResources(this.spPeriodicFlush, "spPeriodicFlush");
            this.spPeriodicFlush.Maximum = new decimal(new int[] {
            600,
            0,
            0,
            0});
            this.spPeriodicFlush.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.spPeriodicFlush.Name = "spPeriodicFlush";
            this.spPeriodicFlush.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // ckPeriodicFlush
            // 
            resources.ApplyResources(this.ckPeriodicFlush, "ckPeriodicFlush");
            this.ckPeriodicFlush.Name = "ckPeriodicFlush";
            this.ckPeriodicFlush.UseVisualStyleBackColor = true;
            // 
            // gbFileSize
            // 
            this.gbFileSize.Controls.Add(this.ckUseFileBuffer);
            this.gbFileSize.Controls.Add(this.tbDir);
            this.gbFileSize.Controls.Add(this.label10);
            this.gbFileSize.Controls.Add(this.tbCurFileBufferSize);
            this.gbFileSize.Controls.Add(this.spFileBufferSize);
            this.gbFileSize.Controls.Add(this.label13);
            this.gbFileSize.Controls.Add(this.btBrowse);
            this.gbFileSize.Controls.Add(this.label7);
            this.gbFileSize.Controls.Add(this.label11);
            resources.ApplyResources(this.gbFileSize, "gbFileSize");
            this.gbFileSize.Name = "gbFileSize";
            this.gbFileSize.TabStop = false;
            // 
            // pnPauseAfterSending
            // 
            this.pnPauseAfterSending.Controls.Add(this.label16);
            this.pnPauseAfterSending.Controls.Add(this.label12);
            this.pnPauseAfterSending.Controls.Add(this.spLimitMessages);
            resources.ApplyResources(this.pnPauseAfterSending, "pnPauseAfterSending");
            this.pnPauseAfterSending.Name = "pnPauseAfterSending";
            // 
            // label16
            // 
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // spLimitMessages
            // 
            resources.ApplyResources(this.spLimitMessages, "spLimitMessages");
            this.spLimitMessages.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.spLimitMessages.Name = "spLimitMessages";
            // 
            // gbOtherSettings
            // 
            this.gbOtherSettings.Controls.Add(this.pnMaxQueueSize);
            this.gbOtherSettings.Controls.Add(this.label9);
            this.gbOtherSettings.Controls.Add(this.spFileBufferHours);
            this.gbOtherSettings.Controls.Add(this.label8);
            this.gbOtherSettings.Controls.Add(this.pnPauseAfterSending);
            resources.ApplyResources(this.gbOtherSettings, "gbOtherSettings");
            this.gbOtherSettings.Name = "gbOtherSettings";
            this.gbOtherSettings.TabStop = false;
            // 
            // pnMaxQueueSize
            // 
            this.pnMaxQueueSize.Controls.Add(this.lbStatements);
            this.pnMaxQueueSize.Controls.Add(this.lbMaxQSize);
            this.pnMaxQueueSize.Controls.Add(this.spMaxQSize);
            resources.ApplyResources(this.pnMaxQueueSize, "pnMaxQueueSize");
            this.pnMaxQueueSize.Name = "pnMaxQueueSize";
            // 
            // lbStatements
            // 
            resources.ApplyResources(this.lbStatements, "lbStatements");
            this.lbStatements.Name = "lbStatements";
            // 
            // lbMaxQSize
            // 
            resources.ApplyResources(this.lbMaxQSize, "lbMaxQSize");
            this.lbMaxQSize.Name = "lbMaxQSize";
            // 
            // spMaxQSize
            // 
            resources.ApplyResources(this.spMaxQSize, "spMaxQSize");
            this.spMaxQSize.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.spMaxQSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.spMaxQSize.Name = "spMaxQSize";
            this.spMaxQSize.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tbLastFileItemRemoved
            // 
            resources.ApplyResources(this.tbLastFileItemRemoved, "tbLastFileItemRemoved");
            this.tbLastFileItemRemoved.Name = "tbLastFileItemRemoved";
            this.tbLastFileItemRemoved.ReadOnly = true;
            this.tbLastFileItemRemoved.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // tbFileFillLevel
            // 
            resources.ApplyResources(this.tbFileFillLevel, "tbFileFillLevel");
            this.tbFileFillLevel.Name = "tbFileFillLevel";
            this.tbFileFillLevel.ReadOnly = true;
            this.tbFileFillLevel.TabStop = false;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // tbMemoryFillLevel
            // 
            resources.ApplyResources(this.tbMemoryFillLevel, "tbMemoryFillLevel");
            this.tbMemoryFillLevel.Name = "tbMemoryFillLevel";
            this.tbMemoryFillLevel.ReadOnly = true;
            this.tbMemoryFillLevel.TabStop = false;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // tbFileAllocatedSize
            // 
            resources.ApplyResources(this.tbFileAllocatedSize, "tbFileAllocatedSize");
            this.tbFileAllocatedSize.Name = "tbFileAllocatedSize";
            this.tbFileAllocatedSize.ReadOnly = true;
            this.tbFileAllocatedSize.TabStop = false;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // tbLastMemoryItemRemoved
            // 
            resources.ApplyResources(this.tbLastMemoryItemRemoved, "tbLastMemoryItemRemoved");
            this.tbLastMemoryItemRemoved.Name = "tbLastMemoryItemRemoved";
            this.tbLastMemoryItemRemoved.ReadOnly = true;
            this.tbLastMemoryItemRemoved.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.gbMemSize);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.gbFileSize);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // pnOtherSettings
            // 
            this.pnOtherSettings.Controls.Add(this.gbOtherSettings);
            resources.ApplyResources(this.pnOtherSettings, "pnOtherSettings");
            this.pnOtherSettings.Name = "pnOtherSettings";
            // 
            // tblDiagnostics
            // 
            resources.ApplyResources(this.tblDiagnostics, "tblDiagnostics");
            this.tblDiagnostics.Controls.Add(this.groupBox1, 0, 0);
            this.tblDiagnostics.Controls.Add(this.groupBox2, 1, 0);
            this.tblDiagnostics.Name = "tblDiagnostics";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tblMemDiag);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // tblMemDiag
            // 
            resources.ApplyResources(this.tblMemDiag, "tblMemDiag");
            this.tblMemDiag.Controls.Add(this.label6, 0, 1);
            this.tblMemDiag.Controls.Add(this.tbLastMemoryItemRemoved, 1, 0);
            this.tblMemDiag.Controls.Add(this.tbMemoryFillLevel, 1, 1);
            this.tblMemDiag.Controls.Add(this.label4, 0, 0);
            this.tblMemDiag.Name = "tblMemDiag";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.tblFileDiag);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // tblFileDiag
            // 
            resources.ApplyResources(this.tblFileDiag, "tblFileDiag");
            this.tblFileDiag.Controls.Add(this.label1, 0, 2);
            this.tblFileDiag.Controls.Add(this.label3, 0, 1);
            this.tblFileDiag.Controls.Add(this.tbLastFileItemRemoved, 1, 0);
            this.tblFileDiag.Controls.Add(this.tbFileFillLevel, 1, 2);
            this.tblFileDiag.Controls.Add(this.label5, 0, 0);
            this.tblFileDiag.Controls.Add(this.tbFileAllocatedSize, 1, 1);
            this.tblFileDiag.Name = "tblFileDiag";
            // 
            // FileBufferConfigControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tblDiagnostics);
            this.Controls.Add(this.pnOtherSettings);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Name = "FileBufferConfigControl";
            ((System.ComponentModel.ISupportInitialize)(this.spFileBufferHours)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spFileBufferSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spMaxMemBufferSize)).EndInit();
            this.gbMemSize.ResumeLayout(false);
            this.gbMemSize.PerformLayout();
            this.pnFlushMemBuffer.ResumeLayout(false);
            this.pnFlushMemBuffer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spPeriodicFlush)).EndInit();
            this.gbFileSize.ResumeLayout(false);
            this.gbFileSize.PerformLayout();
            this.pnPauseAfterSending.ResumeLayout(false);
            this.pnPauseAfterSending.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spLimitMessages)).EndInit();
            this.gbOtherSettings.ResumeLayout(false);
            this.gbOtherSettings.PerformLayout();
            this.pnMaxQueueSize.ResumeLayout(false);
            this.pnMaxQueueSize.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spMaxQSize)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.pnOtherSettings.ResumeLayout(false);
            this.tblDiagnostics.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.tblMemDiag.ResumeLayout(false);
            this.tblMemDiag.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.tblFileDiag.ResumeLayout(false);
            this.tblFileDiag.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TextBox tbCurFileBufferSize;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button btBrowse;
        private System.Windows.Forms.TextBox tbDir;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.NumericUpDown spFileBufferHours;
        private System.Windows.Forms.CheckBox ckUseFileBuffer;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.NumericUpDown spFileBufferSize;
        private System.Windows.Forms.TextBox tbCurMemBufferSize;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.NumericUpDown spMaxMemBufferSize;
        private System.Windows.Forms.GroupBox gbMemSize;
        private System.Windows.Forms.GroupBox gbFileSize;
        private System.Windows.Forms.Panel pnPauseAfterSending;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.NumericUpDown spLimitMessages;
        private System.Windows.Forms.GroupBox gbOtherSettings;
        private System.Windows.Forms.Panel pnMaxQueueSize;
        private System.Windows.Forms.Label lbStatements;
        private System.Windows.Forms.Label lbMaxQSize;
        private System.Windows.Forms.NumericUpDown spMaxQSize;
        private System.Windows.Forms.CheckBox ckPeriodicFlush;
        private System.Windows.Forms.NumericUpDown spPeriodicFlush;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel pnFlushMemBuffer;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbLastFileItemRemoved;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbFileFillLevel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbMemoryFillLevel;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox tbFileAllocatedSize;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox tbLastMemoryItemRemoved;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel pnOtherSettings;
        private System.Windows.Forms.TableLayoutPanel tblDiagnostics;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TableLayoutPanel tblMemDiag;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TableLayoutPanel tblFileDiag;
    }
}
