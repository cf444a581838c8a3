using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
	partial class YAxis2DPropertiesTab
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YAxis2DPropertiesTab));
			this.label1 = new System.Windows.Forms.Label();
			this.cbDisplayMode = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.rbAutoscale = new System.Windows.Forms.RadioButton();
			this.rbManualscale = new System.Windows.Forms.RadioButton();
			this.lbMin = new System.Windows.Forms.Label();
			this.lbMax = new System.Windows.Forms.Label();
			this.tbMinTemp = new System.Windows.Forms.TextBox();
			this.tbMaxTemp = new System.Windows.Forms.TextBox();
			this.ckUseManual = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.tbManualRef = new System.Windows.Forms.TextBox();
			this.spManualMinor = new System.Windows.Forms.NumericUpDown();
			this.tbManualMajor = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.pnlManualGrid = new System.Windows.Forms.Panel();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.spZoneWidth = new qualelia.Utilities.Forms.FormattedNumericUpDown();
			this.spFirstZone = new qualelia.Utilities.Forms.FormattedNumericUpDown();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btColor = new qualelia.View.Utility.ButtonColorEdit();
			this.label9 = new System.Windows.Forms.Label();
			this.radioColorCustom = new System.Windows.Forms.RadioButton();
			this.radioColorAutomatic = new System.Windows.Forms.RadioButton();
			((System.ComponentModel.ISupportInitialize)(this.spManualMinor)).BeginInit();
			this.pnlManualGrid.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.spZoneWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spFirstZone)).BeginInit();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cbDisplayMode
			// 
			resources.ApplyResources(this.cbDisplayMode, "cbDisplayMode");
			this.cbDisplayMode.Items.AddRange(new object[] {
            resources.GetString("cbDisplayMode.Items"),
            resources.GetString("cbDisplayMode.Items1"),
            resources.GetString("cbDisplayMode.Items2")});
			this.cbDisplayMode.Name = "cbDisplayMode";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// rbAutoscale
			// 
			resources.ApplyResources(this.rbAutoscale, "rbAutoscale");
			this.rbAutoscale.Name = "rbAutoscale";
			// 
			// rbManualscale
			// 
			resources.ApplyResources(this.rbManualscale, "rbManualscale");
			this.rbManualscale.Name = "rbManualscale";
			this.rbManualscale.CheckedChanged += new System.EventHandler(this.rbManualscale_CheckedChanged);
			// 
			// lbMin
			// 
			resources.ApplyResources(this.lbMin, "lbMin");
			this.lbMin.Name = "lbMin";
			// 
			// lbMax
			// 
			resources.ApplyResources(this.lbMax, "lbMax");
			this.lbMax.Name = "lbMax";
			// 
			// tbMinTemp
			// 
			resources.ApplyResources(this.tbMinTemp, "tbMinTemp");
			this.tbMinTemp.Name = "tbMinTemp";
			// 
			// tbMaxTemp
			// 
			resources.ApplyResources(this.tbMaxTemp, "tbMaxTemp");
			this.tbMaxTemp.Name = "tbMaxTemp";
			// 
			// ckUseManual
			// 
			resources.ApplyResources(this.ckUseManual, "ckUseManual");
			this.ckUseManual.Name = "ckUseManual";
			this.ckUseManual.UseVisualStyleBackColor = true;
			this.ckUseManual.CheckedChanged += new System.EventHandler(this.ckUseManual_CheckedChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// tbManualRef
			// 
			resources.ApplyResources(this.tbManualRef, "tbManualRef");
			this.tbManualRef.Name = "tbManualRef";
			// 
			// spManualMinor
			// 
			resources.ApplyResources(this.spManualMinor, "spManualMinor");
			this.spManualMinor.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
			this.spManualMinor.Name = "spManualMinor";
			// 
			// tbManualMajor
			// 
			resources.ApplyResources(this.tbManualMajor, "tbManualMajor");
			this.tbManualMajor.Name = "tbManualMajor";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// pnlManualGrid
			// 
			this.pnlManualGrid.Controls.Add(this.label5);
			this.pnlManualGrid.Controls.Add(this.ckUseManual);
			this.pnlManualGrid.Controls.Add(this.label4);
			this.pnlManualGrid.Controls.Add(this.label3);
			this.pnlManualGrid.Controls.Add(this.tbManualMajor);
			this.pnlManualGrid.Controls.Add(this.tbManualRef);
			this.pnlManualGrid.Controls.Add(this.spManualMinor);
			resources.ApplyResources(this.pnlManualGrid, "pnlManualGrid");
			this.pnlManualGrid.Name = "pnlManualGrid";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// spZoneWidth
			// 
			resources.ApplyResources(this.spZoneWidth, "spZoneWidth");
			this.spZoneWidth.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
			this.spZoneWidth.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.spZoneWidth.Name = "spZoneWidth";
			this.spZoneWidth.Notation = qualelia.Utilities.Forms.NotationType.Relative;
			this.spZoneWidth.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// spFirstZone
			// 
			resources.ApplyResources(this.spFirstZone, "spFirstZone");
			this.spFirstZone.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
			this.spFirstZone.Minimum = new decimal(new int[] {
            1000000000,
            0,
            0,
            -2147483648});
			this.spFirstZone.Name = "spFirstZone";
			this.spFirstZone.Notation = qualelia.Utilities.Forms.NotationType.Relative;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.btColor);
			this.panel1.Controls.Add(this.label9);
			this.panel1.Controls.Add(this.radioColorCustom);
			this.panel1.Controls.Add(this.radioColorAutomatic);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// btColor
			// 
			this.btColor.AllowTransparant = false;
			this.btColor.DifferentColors = false;
			resources.ApplyResources(this.btColor, "btColor");
			this.btColor.Name = "btColor";
			this.btColor.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.btColor.UseVisualStyleBackColor = true;
			this.btColor.MouseDown += new System.Windows.Forms.MouseEventHandler(this.BtColor_MouseDown);
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// radioColorCustom
			// 
			resources.ApplyResources(this.radioColorCustom, "radioColorCustom");
			this.radioColorCustom.Name = "radioColorCustom";
			// 
			// radioColorAutomatic
			// 
			resources.ApplyResources(this.radioColorAutomatic, "radioColorAutomatic");
			this.radioColorAutomatic.Name = "radioColorAutomatic";
			// 
			// YAxis2DPropertiesTab
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.spZoneWidth);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.spFirstZone);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.tbMinTemp);
			this.Controls.Add(this.tbMaxTemp);
			this.Controls.Add(this.lbMax);
			this.Controls.Add(this.lbMin);
			this.Controls.Add(this.rbManualscale);
			this.Controls.Add(this.rbAutoscale);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cbDisplayMode);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pnlManualGrid);
			this.Name = "YAxis2DPropertiesTab";
			((System.ComponentModel.ISupportInitialize)(this.spManualMinor)).EndInit();
			this.pnlManualGrid.ResumeLayout(false);
			this.pnlManualGrid.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.spZoneWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spFirstZone)).EndInit();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cbDisplayMode;
		private System.Windows.Forms.Label label2;
		private DynamicValueEditor tbMin;
		private DynamicValueEditor tbMax;
		private System.Windows.Forms.RadioButton rbAutoscale;
		private System.Windows.Forms.RadioButton rbManualscale;
		private System.Windows.Forms.TextBox tbMinTemp;
		private System.Windows.Forms.TextBox tbMaxTemp;
		private System.Windows.Forms.Label lbMin;
		private System.Windows.Forms.Label lbMax;
		private System.Windows.Forms.CheckBox ckUseManual;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox tbManualRef;
		private NumericUpDown spManualMinor;
		private System.Windows.Forms.TextBox tbManualMajor;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Panel pnlManualGrid;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private qualelia.Utilities.Forms.FormattedNumericUpDown spFirstZone;
		private qualelia.Utilities.Forms.FormattedNumericUpDown spZoneWidth;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Panel panel1;
		private ButtonColorEdit btColor;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.RadioButton radioColorCustom;
		private System.Windows.Forms.RadioButton radioColorAutomatic;
	}
}
