namespace qualelia.View.Orbit.Dialogs
{
	partial class ControlAxisTime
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlAxisTime));
			this.gbPerspective = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cbDeterminePlanecountAuto = new System.Windows.Forms.CheckBox();
			this.udPlaneCount = new qualelia.Utilities.Forms.FormattedNumericUpDown();
			this.lblPlaneCount = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.cbFadeOut = new System.Windows.Forms.CheckBox();
			this.gbPerspective.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udPlaneCount)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbPerspective
			// 
			resources.ApplyResources(this.gbPerspective, "gbPerspective");
			this.gbPerspective.Controls.Add(this.label1);
			this.gbPerspective.Controls.Add(this.cbDeterminePlanecountAuto);
			this.gbPerspective.Controls.Add(this.udPlaneCount);
			this.gbPerspective.Controls.Add(this.lblPlaneCount);
			this.gbPerspective.Name = "gbPerspective";
			this.gbPerspective.TabStop = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cbDeterminePlanecountAuto
			// 
			resources.ApplyResources(this.cbDeterminePlanecountAuto, "cbDeterminePlanecountAuto");
			this.cbDeterminePlanecountAuto.Name = "cbDeterminePlanecountAuto";
			this.cbDeterminePlanecountAuto.UseVisualStyleBackColor = true;
			this.cbDeterminePlanecountAuto.CheckedChanged += new System.EventHandler(this.cbAdaptPlaneCount_CheckedChanged);
			// 
			// udPlaneCount
			// 
			resources.ApplyResources(this.udPlaneCount, "udPlaneCount");
			this.udPlaneCount.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
			this.udPlaneCount.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
			this.udPlaneCount.Name = "udPlaneCount";
			this.udPlaneCount.Notation = qualelia.Utilities.Forms.NotationType.Quite;
			this.udPlaneCount.Value = new decimal(new int[] {
            15,
            0,
            0,
            0});
			this.udPlaneCount.ValueChanged += new System.EventHandler(this.udPlaneCount_ValueChanged);
			// 
			// lblPlaneCount
			// 
			resources.ApplyResources(this.lblPlaneCount, "lblPlaneCount");
			this.lblPlaneCount.Name = "lblPlaneCount";
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.cbFadeOut);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// cbFadeOut
			// 
			resources.ApplyResources(this.cbFadeOut, "cbFadeOut");
			this.cbFadeOut.Name = "cbFadeOut";
			this.cbFadeOut.UseVisualStyleBackColor = true;
			// 
			// ControlAxisTime
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.gbPerspective);
			this.Name = "ControlAxisTime";
			this.gbPerspective.ResumeLayout(false);
			this.gbPerspective.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udPlaneCount)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.GroupBox gbPerspective;
		private qualelia.Utilities.Forms.FormattedNumericUpDown udPlaneCount;
		private System.Windows.Forms.Label lblPlaneCount;
		private System.Windows.Forms.CheckBox cbDeterminePlanecountAuto;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox cbFadeOut;
	}
}
