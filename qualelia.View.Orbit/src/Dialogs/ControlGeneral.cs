/*
 * A property page for general view settings: 2D/3D perspective, update interval, perspective lock
 * and the additional legend switch. LoadProperties copies values from the shared ManagerSettings
 * into the controls, and SaveProperties writes them back. For a preferences dialog, SaveProperties
 * also persists the three settings groups to the registry. The bLoadingOrConstructing flag keeps
 * the lock checkbox handler from reacting while controls are filled in code.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia.View.Utility;

namespace qualelia.View.Orbit.Dialogs
{
	class ControlGeneral : UserControl, IViewPropertyControl
	{
		readonly ManagerSettings settings;
		readonly ControlDialogInfo info;
		/// <summary>
		/// True while the constructor or LoadProperties sets controls, so ckLocked_CheckedChanged
		/// does not force 3D during loading.
		/// </summary>
		private bool bLoadingOrConstructing;

		private System.ComponentModel.IContainer components;
		private GroupBox gbPerspective;
		private RadioButton radio3D;
		private RadioButton radio2D;
		private qualelia.Utilities.Forms.FormattedNumericUpDown spTimerInterval;
		private Label label11;
		private Label label12;
		private CheckBox ckLocked;
		private Panel panel2;
		private GroupBox groupBox1;
		private CheckBox cbEnable;

		public ControlGeneral(ControlDialogInfo info, ManagerSettings settings)
		{
			bLoadingOrConstructing = true;
			InitializeComponent();
			this.settings = settings;
			this.info = info;
			bLoadingOrConstructing = false;
			AutoSelectionHelper.Register(Controls);
		}

		public void LoadProperties()
		{
			bLoadingOrConstructing = true;
			if (settings.layoutSettings.showPlanes)
				radio3D.Checked = true;
			else
				radio2D.Checked = true;

			// Clamps the stored interval into the spinner's 50–1000 range from
			// InitializeComponent; for example, 20 ms shows as 50 and 5000 ms as 1000.
			spTimerInterval.Value = Math.Min(spTimerInterval.Maximum, Math.Max(spTimerInterval.Minimum,
				(decimal)settings.generalSettings.UpdateTime.TotalMilliseconds));

			ckLocked.Checked = settings.layoutSettings.LockPerspective;
			cbEnable.Checked = settings.additionalLegendSettings.Enabled;
			bLoadingOrConstructing = false;
		}

		public void SaveProperties()
		{
			settings.layoutSettings.showPlanes = radio3D.Checked;
			// Decimal.ToInt32 truncates any fraction, so 125.7 would be saved as 125 ms.
			int iVal = Decimal.ToInt32(spTimerInterval.Value);
			settings.generalSettings.UpdateTime = TimeSpan.FromMilliseconds(iVal);
			settings.layoutSettings.LockPerspective = ckLocked.Checked;
			settings.additionalLegendSettings.Enabled = cbEnable.Checked;
			// Only a preferences dialog writes to the registry; otherwise the changes stay in the
			// settings object alone.
			if (info.Preferences)
			{
				settings.layoutSettings.SaveToRegistry();
				settings.generalSettings.SaveToRegistry(true, false);
				settings.additionalLegendSettings.SaveToRegistry();
			}
		}

		public void CancelProperties()
		{
		}

		public void CloseProperties()
		{
		}

		/// <summary>
		/// Any user toggle of the lock, on or off, selects 3D; during loading the flag suppresses
		/// this.
		/// </summary>
		private void ckLocked_CheckedChanged(object sender, EventArgs e)
		{
			if (!bLoadingOrConstructing)
				radio3D.Checked = true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Gives the interval spinner a range of 50–1000 in steps of 50, which LoadProperties
		/// clamps against.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlGeneral));
			this.gbPerspective = new GroupBox();
			this.panel2 = new Panel();
			this.radio2D = new RadioButton();
			this.radio3D = new RadioButton();
			this.spTimerInterval = new qualelia.Utilities.Forms.FormattedNumericUpDown();
			this.ckLocked = new CheckBox();
			this.label11 = new Label();
			this.label12 = new Label();
			this.groupBox1 = new GroupBox();
			this.cbEnable = new CheckBox();
			this.gbPerspective.SuspendLayout();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.spTimerInterval)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbPerspective
			// 
			this.gbPerspective.Controls.Add(this.panel2);
			this.gbPerspective.Controls.Add(this.spTimerInterval);
			this.gbPerspective.Controls.Add(this.ckLocked);
			this.gbPerspective.Controls.Add(this.label11);
			this.gbPerspective.Controls.Add(this.label12);
			resources.ApplyResources(this.gbPerspective, "gbPerspective");
			this.gbPerspective.Name = "gbPerspective";
			this.gbPerspective.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.radio2D);
			this.panel2.Controls.Add(this.radio3D);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// radio2D
			// 
			resources.ApplyResources(this.radio2D, "radio2D");
			this.radio2D.Name = "radio2D";
			this.radio2D.TabStop = true;
			this.radio2D.UseVisualStyleBackColor = true;
			// 
			// radio3D
			// 
			resources.ApplyResources(this.radio3D, "radio3D");
			this.radio3D.Name = "radio3D";
			this.radio3D.TabStop = true;
			this.radio3D.UseVisualStyleBackColor = true;
			// 
			// spTimerInterval
			// 
			this.spTimerInterval.Increment = new decimal(new int[] { 50, 0, 0, 0 });
			resources.ApplyResources(this.spTimerInterval, "spTimerInterval");
			this.spTimerInterval.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
			this.spTimerInterval.Minimum = new decimal(new int[] { 50, 0, 0, 0 });
			this.spTimerInterval.Name = "spTimerInterval";
			this.spTimerInterval.Notation = qualelia.Utilities.Forms.NotationType.Integer;
			this.spTimerInterval.Value = new decimal(new int[] { 50, 0, 0, 0 });
			// 
			// ckLocked
			// 
			resources.ApplyResources(this.ckLocked, "ckLocked");
			this.ckLocked.Name = "ckLocked";
			this.ckLocked.UseVisualStyleBackColor = true;
			this.ckLocked.CheckedChanged += new EventHandler(this.ckLocked_CheckedChanged);
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.cbEnable);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// cbEnable
			// 
			resources.ApplyResources(this.cbEnable, "cbEnable");
			this.cbEnable.Name = "cbEnable";
			this.cbEnable.UseVisualStyleBackColor = true;
			// 
			// ControlGeneral
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.gbPerspective);
			this.Name = "ControlGeneral";
			this.gbPerspective.ResumeLayout(false);
			this.gbPerspective.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.spTimerInterval)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
