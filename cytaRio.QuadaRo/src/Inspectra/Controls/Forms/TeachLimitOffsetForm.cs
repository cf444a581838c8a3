/*
 * Lets the user edit a copy of a TeachLimitPercentages object in a dialog, showing either its
 * lower/upper detection limits or its alert/alarm limits depending on the event mode fixed at
 * construction. The constructor builds the controls, clones the input and calls Init, which loads
 * one mode's fields into two mirrored sets of controls, turning stored percentages into fractions,
 * then sets visibility and positions. Save reverses those conversions into the clone only when OK
 * is clicked, and the caller reads the result through TeachLimitPercentages. The Simple/Advanced
 * radio pair hides the percentage, std, range and distance-to-average inputs, leaving the offsets.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using qualelia.Utilities.Forms;
using cytaRio.Shared.Inspectra;
using cytaRio.QuadaRo.Properties;

namespace cytaRio.QuadaRo.Inspectra.Controls.Forms
{
	/// <summary>
	/// Side 1 controls (names ending in 1) map to Lower or Alert values and side 2 controls to
	/// Upper or Alarm values, depending on eventMode.
	/// </summary>
	public class TeachLimitOffsetForm : Form
	{
		/// <summary>
		/// Decides which half of TeachLimitPercentages Init and Save touch and whether the
		/// noise-level controls show.
		/// </summary>
		private readonly InspectraEventMode eventMode;

		public TeachLimitOffsetForm(TeachLimitPercentages teachLimitPercentages, InspectraEventMode eventMode)
		{
			InitializeComponent();
			this.eventMode = eventMode;
			// Save writes only to the object returned by Clone, which the caller reads back
			// through the TeachLimitPercentages property.
			TeachLimitPercentages = teachLimitPercentages.Clone();
			Init();
		}

		void Init()
		{
			// Makes radioSimple_CheckedChanged ignore the events raised when the radio buttons are
			// set below; UpdateVisibility is called once at the end instead.
			bInitializing = true;
			if (eventMode == InspectraEventMode.Detection)
			{
				nud_offset1.SetValue(TeachLimitPercentages.LowerLimitOffset);
				nud_offset2.SetValue(TeachLimitPercentages.UpperLimitOffset);

				// Detection percentages are shown as fractions of the reference: a stored lower 90
				// becomes -(90 - 100) / 100 = 0.1 beside " - |ref|", and an upper 120 becomes 0.2.
				nud_percentual1.SetValue(-(TeachLimitPercentages.LowerLimitPercentage - 100) / 100);
				nud_percentual2.SetValue((TeachLimitPercentages.UpperLimitPercentage - 100) / 100);
				lb_percentual1.Text = " - |ref|";
				lb_percentual2.Text = " + |ref|";

				// Std values are stored as percentages and shown as factors, so 150 shows as 1.5.
				nud_std1.SetValue(TeachLimitPercentages.LowerStdPercentage / 100);
				nud_std2.SetValue(TeachLimitPercentages.UpperStdPercentage / 100);
				lb_std1.Text = " - std";
				lb_std2.Text = " + std";

				nud_distancetoavg_1.SetValue(TeachLimitPercentages.LowerDistanceToAverageFactor);
				nud_distancetoavg_2.SetValue(TeachLimitPercentages.UpperDistanceToAverageFactor);
				lb_distancetoavg1.Text = " - (avg - min)";
				lb_distancetoavg2.Text = " + (max - avg)";

				nud_range1.SetValue(TeachLimitPercentages.LowerLimitRangeFactor);
				nud_range2.SetValue(TeachLimitPercentages.UpperLimitRangeFactor);
				lb_range1.Text = " - (max - min)";
				lb_range2.Text = " + (max - min)";

				groupBox1.Text = Resources.LowerLimit;
				groupBox2.Text = Resources.UpperLimit;

				label1.Text = "= ref -";
				label7.Text = "= ref +";
			}
			else
			{
				nud_offset1.SetValue(TeachLimitPercentages.AlertLimitOffset);
				nud_offset2.SetValue(TeachLimitPercentages.AlarmLimitOffset);

				// In Event mode both alert and alarm use the upper-side formula, so 110 shows as
				// 0.1 beside " + |ref|".
				nud_percentual1.SetValue((TeachLimitPercentages.AlertLimitPercentage - 100) / 100);
				nud_percentual2.SetValue((TeachLimitPercentages.AlarmLimitPercentage - 100) / 100);
				
				lb_percentual1.Text = " + |ref|";
				lb_percentual2.Text = " + |ref|";
				
				nud_std1.SetValue(TeachLimitPercentages.AlertStdPercentage / 100);
				nud_std2.SetValue(TeachLimitPercentages.AlarmStdPercentage / 100);
				lb_std1.Text = " + std";
				lb_std2.Text = " + std";

				nud_distancetoavg_1.SetValue(TeachLimitPercentages.AlertDistanceToAverageFactor);
				nud_distancetoavg_2.SetValue(TeachLimitPercentages.AlarmDistanceToAverageFactor);
				lb_distancetoavg1.Text = " + (max - avg)";
				lb_distancetoavg2.Text = " + (max - avg)";

				nud_range1.SetValue(TeachLimitPercentages.AlertLimitRangeFactor);
				nud_range2.SetValue(TeachLimitPercentages.AlarmLimitRangeFactor);
				lb_range1.Text = " + (max - min)";
				lb_range2.Text = " + (max - min)";

				groupBox1.Text = Resources.AlertLimit;
				groupBox2.Text = Resources.AlarmLimit;

				label1.Text = "= ref +";
				label7.Text = "= ref +";

				// Noise settings are loaded only in Event mode; in Detection mode these controls
				// keep their designer values, stay hidden and are not saved.
				nud_ReferenceNoise.SetValue(TeachLimitPercentages.ReferenceNoiseLevelForAlertAlarmLimitCalculation);
				cbNoiseLevel.Checked = TeachLimitPercentages.ReferenceNoiseLevelForAlertAlarmLimitCalculationEnabled;
			}

			// Any Mode other than Simple selects Advanced.
			radioSimple.Checked = TeachLimitPercentages.Mode == TeachLimitMode.Simple;
			radioAdvanced.Checked = !radioSimple.Checked;

			bInitializing = false;
			UpdateVisibility();
			UpdatePositions();
		}

		/// <summary>
		/// Holds the edited values after OK, and the values as loaded after Cancel, since only Save
		/// writes to it.
		/// </summary>
		public TeachLimitPercentages TeachLimitPercentages { get; }

		/// <summary>
		/// Writes the current mode's controls back, inverting Init's conversions; the other mode's
		/// fields stay as cloned.
		/// </summary>
		void Save()
		{
			if (eventMode == InspectraEventMode.Detection)
			{
				TeachLimitPercentages.LowerLimitOffset = (double)nud_offset1.Value;
				TeachLimitPercentages.UpperLimitOffset = (double)nud_offset2.Value;

				// Inverse of Init: a shown 0.1 gives -0.1 * 100 + 100 = 90, computed in decimal
				// and only then cast to double.
				TeachLimitPercentages.LowerLimitPercentage = (double)(-nud_percentual1.Value * 100 + 100);
				TeachLimitPercentages.UpperLimitPercentage = (double)(nud_percentual2.Value * 100 + 100);

				TeachLimitPercentages.LowerStdPercentage = (double)(nud_std1.Value * 100);
				TeachLimitPercentages.UpperStdPercentage = (double)(nud_std2.Value * 100);

				TeachLimitPercentages.LowerLimitRangeFactor = (double)nud_range1.Value;
				TeachLimitPercentages.UpperLimitRangeFactor = (double)nud_range2.Value;
				
				TeachLimitPercentages.LowerDistanceToAverageFactor = (double)nud_distancetoavg_1.Value;
				TeachLimitPercentages.UpperDistanceToAverageFactor = (double)nud_distancetoavg_2.Value;
			}
			else
			{
				TeachLimitPercentages.AlertLimitOffset = (double)nud_offset1.Value;
				TeachLimitPercentages.AlarmLimitOffset = (double)nud_offset2.Value;

				TeachLimitPercentages.AlertLimitPercentage = (double)(nud_percentual1.Value * 100 + 100);
				TeachLimitPercentages.AlarmLimitPercentage = (double)(nud_percentual2.Value * 100 + 100);

				TeachLimitPercentages.AlertStdPercentage = (double)(nud_std1.Value * 100);
				TeachLimitPercentages.AlarmStdPercentage = (double)(nud_std2.Value * 100);

				TeachLimitPercentages.AlertLimitRangeFactor = (double)nud_range1.Value;
				TeachLimitPercentages.AlarmLimitRangeFactor = (double)nud_range2.Value;

				TeachLimitPercentages.AlertDistanceToAverageFactor = (double)nud_distancetoavg_1.Value;
				TeachLimitPercentages.AlarmDistanceToAverageFactor = (double)nud_distancetoavg_2.Value;
				
				TeachLimitPercentages.ReferenceNoiseLevelForAlertAlarmLimitCalculation = (double)nud_ReferenceNoise.Value;
				TeachLimitPercentages.ReferenceNoiseLevelForAlertAlarmLimitCalculationEnabled = cbNoiseLevel.Checked;
			}

			// Advanced inputs are still written above even when Simple mode hides them.
			TeachLimitPercentages.Mode = radioSimple.Checked ? TeachLimitMode.Simple : TeachLimitMode.Advanced;
		}

		/// <summary>
		/// OK handler. The button's own DialogResult of Cancel is applied before Click handlers
		/// run, so setting OK here after Save is what signals the caller to read the result.
		/// </summary>
		private void button2_Click(object sender, EventArgs e)
		{
			Save();
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Closes without Save, so the clone keeps its loaded values.
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// True only while Init fills the controls.
		/// </summary>
		bool bInitializing;

		/// <summary>
		/// Only radioSimple is wired; as both radio buttons share the form as container, toggling
		/// either one changes radioSimple and raises this event.
		/// </summary>
		private void radioSimple_CheckedChanged(object sender, EventArgs e)
		{
			if (bInitializing)
				return;

			UpdateVisibility();
		}

		/// <summary>
		/// Recomputes everything from radioAdvanced, cbNoiseLevel and eventMode, so it can be
		/// called repeatedly; the offset inputs, label1 and label7 are never hidden here.
		/// </summary>
		void UpdateVisibility()
		{
			nud_percentual1.Visible = radioAdvanced.Checked;
			nud_percentual2.Visible = radioAdvanced.Checked;
			nud_std1.Visible = radioAdvanced.Checked;
			nud_std2.Visible = radioAdvanced.Checked;
			nud_range1.Visible = radioAdvanced.Checked;
			nud_range2.Visible = radioAdvanced.Checked;
			nud_distancetoavg_1.Visible = radioAdvanced.Checked;
			nud_distancetoavg_2.Visible = radioAdvanced.Checked;

			lb_percentual1.Visible = radioAdvanced.Checked;
			lb_percentual2.Visible = radioAdvanced.Checked;
			lb_std1.Visible = radioAdvanced.Checked;
			lb_std2.Visible = radioAdvanced.Checked;
			lb_range1.Visible =  radioAdvanced.Checked;
			lb_range2.Visible = radioAdvanced.Checked;
			lb_distancetoavg1.Visible = radioAdvanced.Checked;
			lb_distancetoavg2.Visible = radioAdvanced.Checked;

			label3.Visible = radioAdvanced.Checked;
			label4.Visible = radioAdvanced.Checked;
			label5.Visible = radioAdvanced.Checked;
			label6.Visible = radioAdvanced.Checked;
			label8.Visible = radioAdvanced.Checked;
			label9.Visible = radioAdvanced.Checked;
			label10.Visible = radioAdvanced.Checked;
			label11.Visible = radioAdvanced.Checked;

			// The noise value is editable only while its checkbox is ticked, though Save writes it
			// either way.
			nud_ReferenceNoise.Enabled = cbNoiseLevel.Checked;

			// noise level only for alert and alarm limits calculation
			nud_ReferenceNoise.Visible = eventMode == InspectraEventMode.Event;
			cbNoiseLevel.Visible = eventMode == InspectraEventMode.Event;
		}

		/// <summary>
		/// In Event mode places the noise input 30 pixels right of the checkbox, keeping its Y; a
		/// checkbox whose Right is 180 puts the input at X = 210.
		/// </summary>
		void UpdatePositions()
		{
			if (eventMode == InspectraEventMode.Event)
			{
				nud_ReferenceNoise.Location = new System.Drawing.Point(
					cbNoiseLevel.Right + 30,
					nud_ReferenceNoise.Location.Y
				);
			}
		}

		/// <summary>
		/// Has no bInitializing guard, so it also runs when Init sets cbNoiseLevel.Checked; Init
		/// calls UpdateVisibility again afterwards.
		/// </summary>
		private void cbNoiseLevel_CheckedChanged(object sender, EventArgs e)
		{
			UpdateVisibility();
		}

		private IContainer components;
		protected Button btnOk;
		protected FormattedNumericUpDown nud_distancetoavg_1;
		protected FormattedNumericUpDown nud_range1;
		protected RadioButton radioSimple;
		protected RadioButton radioAdvanced;
		protected Label label2;
		protected Button btnCancel;
		protected FormattedNumericUpDown nud_percentual1;
		protected FormattedNumericUpDown nud_offset1;
		protected FormattedNumericUpDown formattedNumericUpDown3;
		protected FormattedNumericUpDown nud_std1;
		private Label lb_percentual1;
		private Label lb_range1;
		private Label lb_distancetoavg1;
		private Label lb_std1;
		protected FormattedNumericUpDown nud_distancetoavg_2;
		protected FormattedNumericUpDown nud_offset2;
		protected FormattedNumericUpDown nud_std2;
		protected FormattedNumericUpDown nud_range2;
		protected FormattedNumericUpDown nud_percentual2;
		private Label lb_percentual2;
		private Label lb_range2;
		private Label lb_distancetoavg2;
		private Label lb_std2;
		private Label label3;
		private Label label4;
		private Label label5;
		private Label label6;
		private Label label8;
		private Label label9;
		private Label label10;
		private Label label11;
		private Label label1;
		private Label label7;
		private GroupBox groupBox1;
		private GroupBox groupBox2;
		private CheckBox cbNoiseLevel;
		protected FormattedNumericUpDown nud_ReferenceNoise;

		/// <summary>
		/// Disposes the designer container when present, then lets the base form dispose itself and
		/// its controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Four decimal places are set before ApplyResources, so resource values may override them;
		/// for limited controls the ±10,000,000 range is set afterwards and wins over any resource
		/// range. Only formattedNumericUpDown3 is created unlimited.
		/// </summary>
		static void InitNumeric(ComponentResourceManager resources, FormattedNumericUpDown nud, string name, bool limited)
		{
			nud.DecimalPlaces = 4;
			resources.ApplyResources(nud, name);
			if (limited)
			{
				nud.Maximum = 10000000M;
				nud.Minimum = -10000000M;
			}
			nud.Name = name;
			nud.Notation = NotationType.Auto;
		}

		/// <summary>
		/// Applies localized resources to a label, then sets its Name.
		/// </summary>
		static void InitLabel(ComponentResourceManager resources, Label label, string name)
		{
			resources.ApplyResources(label, name);
			label.Name = name;
		}

		/// <summary>
		/// Builds every control between BeginInit/SuspendLayout and EndInit/ResumeLayout, so
		/// numeric values from resources are not checked against their ranges and layout is not
		/// recomputed until setup ends. Side 1 controls go into groupBox1 and side 2 into
		/// groupBox2; AcceptButton and CancelButton let Enter click btnOk and Escape click
		/// btnCancel.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(TeachLimitOffsetForm));
			btnCancel = new Button();
			btnOk = new Button();
			nud_distancetoavg_1 = new FormattedNumericUpDown();
			nud_range1 = new FormattedNumericUpDown();
			radioSimple = new RadioButton();
			radioAdvanced = new RadioButton();
			label2 = new Label();
			nud_percentual1 = new FormattedNumericUpDown();
			nud_offset1 = new FormattedNumericUpDown();
			formattedNumericUpDown3 = new FormattedNumericUpDown();
			nud_std1 = new FormattedNumericUpDown();
			lb_percentual1 = new Label();
			lb_range1 = new Label();
			lb_distancetoavg1 = new Label();
			lb_std1 = new Label();
			nud_distancetoavg_2 = new FormattedNumericUpDown();
			nud_offset2 = new FormattedNumericUpDown();
			nud_std2 = new FormattedNumericUpDown();
			nud_range2 = new FormattedNumericUpDown();
			nud_percentual2 = new FormattedNumericUpDown();
			lb_percentual2 = new Label();
			lb_range2 = new Label();
			lb_distancetoavg2 = new Label();
			lb_std2 = new Label();
			label3 = new Label();
			label4 = new Label();
			label5 = new Label();
			label6 = new Label();
			label8 = new Label();
			label9 = new Label();
			label10 = new Label();
			label11 = new Label();
			label1 = new Label();
			label7 = new Label();
			groupBox1 = new GroupBox();
			groupBox2 = new GroupBox();
			cbNoiseLevel = new CheckBox();
			nud_ReferenceNoise = new FormattedNumericUpDown();

			var numerics = new[]
			{
				nud_distancetoavg_1, nud_range1, nud_percentual1, nud_offset1, formattedNumericUpDown3, nud_std1,
				nud_distancetoavg_2, nud_offset2, nud_std2, nud_range2, nud_percentual2, nud_ReferenceNoise
			};
			foreach (var nud in numerics)
				((ISupportInitialize)nud).BeginInit();
			groupBox1.SuspendLayout();
			groupBox2.SuspendLayout();
			SuspendLayout();

			// btnCancel
			resources.ApplyResources(btnCancel, "btnCancel");
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Name = "btnCancel";
			btnCancel.UseVisualStyleBackColor = true;
			btnCancel.Click += button1_Click;

			// btnOk
			resources.ApplyResources(btnOk, "btnOk");
			btnOk.DialogResult = DialogResult.Cancel;
			btnOk.Name = "btnOk";
			btnOk.UseVisualStyleBackColor = true;
			btnOk.Click += button2_Click;

			InitNumeric(resources, nud_distancetoavg_1, nameof(nud_distancetoavg_1), true);
			InitNumeric(resources, nud_range1, nameof(nud_range1), true);

			// radioSimple
			resources.ApplyResources(radioSimple, "radioSimple");
			radioSimple.Name = "radioSimple";
			radioSimple.TabStop = true;
			radioSimple.UseVisualStyleBackColor = true;
			radioSimple.CheckedChanged += radioSimple_CheckedChanged;

			// radioAdvanced
			resources.ApplyResources(radioAdvanced, "radioAdvanced");
			radioAdvanced.Name = "radioAdvanced";
			radioAdvanced.TabStop = true;
			radioAdvanced.UseVisualStyleBackColor = true;

			InitLabel(resources, label2, nameof(label2));

			InitNumeric(resources, nud_percentual1, nameof(nud_percentual1), true);
			InitNumeric(resources, nud_offset1, nameof(nud_offset1), true);
			InitNumeric(resources, formattedNumericUpDown3, nameof(formattedNumericUpDown3), false);
			InitNumeric(resources, nud_std1, nameof(nud_std1), true);

			InitLabel(resources, lb_percentual1, nameof(lb_percentual1));
			InitLabel(resources, lb_range1, nameof(lb_range1));
			InitLabel(resources, lb_distancetoavg1, nameof(lb_distancetoavg1));
			InitLabel(resources, lb_std1, nameof(lb_std1));

			InitNumeric(resources, nud_distancetoavg_2, nameof(nud_distancetoavg_2), true);
			InitNumeric(resources, nud_offset2, nameof(nud_offset2), true);
			InitNumeric(resources, nud_std2, nameof(nud_std2), true);
			InitNumeric(resources, nud_range2, nameof(nud_range2), true);
			InitNumeric(resources, nud_percentual2, nameof(nud_percentual2), true);

			InitLabel(resources, lb_percentual2, nameof(lb_percentual2));
			InitLabel(resources, lb_range2, nameof(lb_range2));
			InitLabel(resources, lb_distancetoavg2, nameof(lb_distancetoavg2));
			InitLabel(resources, lb_std2, nameof(lb_std2));
			InitLabel(resources, label3, nameof(label3));
			InitLabel(resources, label4, nameof(label4));
			InitLabel(resources, label5, nameof(label5));
			InitLabel(resources, label6, nameof(label6));
			InitLabel(resources, label8, nameof(label8));
			InitLabel(resources, label9, nameof(label9));
			InitLabel(resources, label10, nameof(label10));
			InitLabel(resources, label11, nameof(label11));
			InitLabel(resources, label1, nameof(label1));
			InitLabel(resources, label7, nameof(label7));

			// groupBox1
			groupBox1.Controls.AddRange(new Control[]
			{
				nud_offset1, nud_distancetoavg_1, lb_std1, nud_std1, lb_distancetoavg1, nud_range1, lb_range1,
				nud_percentual1, label1, label3, lb_percentual1, label4, label6, label5
			});
			resources.ApplyResources(groupBox1, "groupBox1");
			groupBox1.Name = "groupBox1";
			groupBox1.TabStop = false;

			// groupBox2
			groupBox2.Controls.AddRange(new Control[]
			{
				nud_percentual2, nud_distancetoavg_2, lb_std2, nud_offset2, nud_std2, lb_distancetoavg2, nud_range2,
				label8, lb_range2, label9, label10, lb_percentual2, label11, label7
			});
			resources.ApplyResources(groupBox2, "groupBox2");
			groupBox2.Name = "groupBox2";
			groupBox2.TabStop = false;

			// cbNoiseLevel
			resources.ApplyResources(cbNoiseLevel, "cbNoiseLevel");
			cbNoiseLevel.Name = "cbNoiseLevel";
			cbNoiseLevel.UseVisualStyleBackColor = true;
			cbNoiseLevel.CheckedChanged += cbNoiseLevel_CheckedChanged;

			InitNumeric(resources, nud_ReferenceNoise, nameof(nud_ReferenceNoise), true);

			// TeachLimitOffsetForm
			AcceptButton = btnOk;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = btnCancel;
			Controls.Add(cbNoiseLevel);
			Controls.Add(nud_ReferenceNoise);
			Controls.Add(groupBox2);
			Controls.Add(groupBox1);
			Controls.Add(label2);
			Controls.Add(radioAdvanced);
			Controls.Add(radioSimple);
			Controls.Add(formattedNumericUpDown3);
			Controls.Add(btnOk);
			Controls.Add(btnCancel);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "TeachLimitOffsetForm";
			ShowIcon = false;
			SizeGripStyle = SizeGripStyle.Hide;

			foreach (var nud in numerics)
				((ISupportInitialize)nud).EndInit();
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			groupBox2.ResumeLayout(false);
			groupBox2.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
