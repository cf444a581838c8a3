using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using qualelia.View.Utility;
using qualelia.Utilities.Forms;

namespace qualelia.View.Orbit.Dialogs
{
    internal partial class ControlVisuals
    {
        private IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ControlVisuals));
            this.gbLayout = new GroupBox();
            this.label3 = new Label();
            this.comboDirection = new ComboBox();
            this.label2 = new Label();
            this.nudOffsetAngle = new FormattedNumericUpDown();
            this.label1 = new Label();
            this.tbPosition = new TextBox();
            this.lbTextAlignment = new Label();
            this.comboAlignDummy = new ComboBox();
            this.lbAlign = new Label();
            this.checkLegend = new CheckBox();
            this.cbDisplayCircles = new CheckBox();
            this.checkToolbar = new CheckBox();
            this.gbAppearance = new GroupBox();
            this.pnlCurveColors = new Panel();
            this.tbFontLegend = new TextBox();
            this.lbLegendFont = new Label();
            this.tbFontAxes = new TextBox();
            this.lbAxisFont = new Label();
            this.lbCurveColors = new Label();
            this.btnColorFore = new ButtonColorEdit();
            this.lbForeground = new Label();
            this.btnColorGrid = new ButtonColorEdit();
            this.lbGrid = new Label();
            this.btnColorChart = new ButtonColorEdit();
            this.lbChart = new Label();
            this.btnColorBack = new ButtonColorEdit();
            this.lbBackground = new Label();
            this.gbMisc = new GroupBox();
            this.gbLayout.SuspendLayout();
            ((ISupportInitialize)(this.nudOffsetAngle)).BeginInit();
            this.gbAppearance.SuspendLayout();
            this.gbMisc.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbLayout
            // 
            this.gbLayout.Controls.Add(this.label3);
            this.gbLayout.Controls.Add(this.comboDirection);
            this.gbLayout.Controls.Add(this.label2);
            this.gbLayout.Controls.Add(this.nudOffsetAngle);
            this.gbLayout.Controls.Add(this.label1);
            this.gbLayout.Controls.Add(this.tbPosition);
            this.gbLayout.Controls.Add(this.lbTextAlignment);
            this.gbLayout.Controls.Add(this.comboAlignDummy);
            this.gbLayout.Controls.Add(this.lbAlign);
            resources.ApplyResources(this.gbLayout, "gbLayout");
            this.gbLayout.Name = "gbLayout";
            this.gbLayout.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // comboDirection
            // 
            this.comboDirection.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboDirection.FormattingEnabled = true;
            this.comboDirection.Items.AddRange(new object[] {
            resources.GetString("comboDirection.Items"),
            resources.GetString("comboDirection.Items1")});
            resources.ApplyResources(this.comboDirection, "comboDirection");
            this.comboDirection.Name = "comboDirection";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // nudOffsetAngle
            // 
            resources.ApplyResources(this.nudOffsetAngle, "nudOffsetAngle");
            this.nudOffsetAngle.Name = "nudOffsetAngle";
            this.nudOffsetAngle.Notation = NotationType.Fixed;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tbPosition
            // 
            resources.ApplyResources(this.tbPosition, "tbPosition");
            this.tbPosition.Name = "tbPosition";
            // 
            // lbTextAlignment
            // 
            resources.ApplyResources(this.lbTextAlignment, "lbTextAlignment");
            this.lbTextAlignment.Name = "lbTextAlignment";
            // 
            // comboAlignDummy
            // 
            this.comboAlignDummy.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboAlignDummy.FormattingEnabled = true;
            resources.ApplyResources(this.comboAlignDummy, "comboAlignDummy");
            this.comboAlignDummy.Name = "comboAlignDummy";
            // 
            // lbAlign
            // 
            resources.ApplyResources(this.lbAlign, "lbAlign");
            this.lbAlign.Name = "lbAlign";
            // 
            // checkLegend
            // 
            resources.ApplyResources(this.checkLegend, "checkLegend");
            this.checkLegend.Name = "checkLegend";
            this.checkLegend.UseVisualStyleBackColor = true;
            // 
            // cbDisplayCircles
            // 
            resources.ApplyResources(this.cbDisplayCircles, "cbDisplayCircles");
            this.cbDisplayCircles.Name = "cbDisplayCircles";
            this.cbDisplayCircles.UseVisualStyleBackColor = true;
            // 
            // checkToolbar
            // 
            resources.ApplyResources(this.checkToolbar, "checkToolbar");
            this.checkToolbar.Name = "checkToolbar";
            this.checkToolbar.UseVisualStyleBackColor = true;
            // 
            // gbAppearance
            // 
            this.gbAppearance.Controls.Add(this.pnlCurveColors);
            this.gbAppearance.Controls.Add(this.tbFontLegend);
            this.gbAppearance.Controls.Add(this.lbLegendFont);
            this.gbAppearance.Controls.Add(this.tbFontAxes);
            this.gbAppearance.Controls.Add(this.lbAxisFont);
            this.gbAppearance.Controls.Add(this.lbCurveColors);
            this.gbAppearance.Controls.Add(this.btnColorFore);
            this.gbAppearance.Controls.Add(this.lbForeground);
            this.gbAppearance.Controls.Add(this.btnColorGrid);
            this.gbAppearance.Controls.Add(this.lbGrid);
            this.gbAppearance.Controls.Add(this.btnColorChart);
            this.gbAppearance.Controls.Add(this.lbChart);
            this.gbAppearance.Controls.Add(this.btnColorBack);
            this.gbAppearance.Controls.Add(this.lbBackground);
            resources.ApplyResources(this.gbAppearance, "gbAppearance");
            this.gbAppearance.Name = "gbAppearance";
            this.gbAppearance.TabStop = false;
            // 
            // pnlCurveColors
            // 
            resources.ApplyResources(this.pnlCurveColors, "pnlCurveColors");
            this.pnlCurveColors.Name = "pnlCurveColors";
            // 
            // tbFontLegend
            // 
            resources.ApplyResources(this.tbFontLegend, "tbFontLegend");
            this.tbFontLegend.Name = "tbFontLegend";
            // 
            // lbLegendFont
            // 
            resources.ApplyResources(this.lbLegendFont, "lbLegendFont");
            this.lbLegendFont.Name = "lbLegendFont";
            // 
            // tbFontAxes
            // 
            resources.ApplyResources(this.tbFontAxes, "tbFontAxes");
            this.tbFontAxes.Name = "tbFontAxes";
            // 
            // lbAxisFont
            // 
            resources.ApplyResources(this.lbAxisFont, "lbAxisFont");
            this.lbAxisFont.Name = "lbAxisFont";
            // 
            // lbCurveColors
            // 
            resources.ApplyResources(this.lbCurveColors, "lbCurveColors");
            this.lbCurveColors.Name = "lbCurveColors";
            // 
            // btnColorFore
            // 
            this.btnColorFore.AllowTransparant = false;
            this.btnColorFore.DifferentColors = false;
            resources.ApplyResources(this.btnColorFore, "btnColorFore");
            this.btnColorFore.Name = "btnColorFore";
            this.btnColorFore.SelectedColor = Color.FromArgb(255, 255, 255);
            this.btnColorFore.UseVisualStyleBackColor = true;
            // 
            // lbForeground
            // 
            resources.ApplyResources(this.lbForeground, "lbForeground");
            this.lbForeground.Name = "lbForeground";
            // 
            // btnColorGrid
            // 
            this.btnColorGrid.AllowTransparant = false;
            this.btnColorGrid.DifferentColors = false;
            resources.ApplyResources(this.btnColorGrid, "btnColorGrid");
            this.btnColorGrid.Name = "btnColorGrid";
            this.btnColorGrid.SelectedColor = Color.FromArgb(255, 255, 255);
            this.btnColorGrid.UseVisualStyleBackColor = true;
            // 
            // lbGrid
            // 
            resources.ApplyResources(this.lbGrid, "lbGrid");
            this.lbGrid.Name = "lbGrid";
            // 
            // btnColorChart
            // 
            this.btnColorChart.AllowTransparant = false;
            this.btnColorChart.DifferentColors = false;
            resources.ApplyResources(this.btnColorChart, "btnColorChart");
            this.btnColorChart.Name = "btnColorChart";
            this.btnColorChart.SelectedColor = Color.FromArgb(255, 255, 255);
            this.btnColorChart.UseVisualStyleBackColor = true;
            // 
            // lbChart
            // 
            resources.ApplyResources(this.lbChart, "lbChart");
            this.lbChart.Name = "lbChart";
            // 
            // btnColorBack
            // 
            this.btnColorBack.AllowTransparant = false;
            this.btnColorBack.DifferentColors = false;
            resources.ApplyResources(this.btnColorBack, "btnColorBack");
            this.btnColorBack.Name = "btnColorBack";
            this.btnColorBack.SelectedColor = Color.FromArgb(255, 255, 255);
            this.btnColorBack.UseVisualStyleBackColor = true;
            // 
            // lbBackground
            // 
            resources.ApplyResources(this.lbBackground, "lbBackground");
            this.lbBackground.Name = "lbBackground";
            // 
            // gbMisc
            // 
            this.gbMisc.Controls.Add(this.checkLegend);
            this.gbMisc.Controls.Add(this.checkToolbar);
            this.gbMisc.Controls.Add(this.cbDisplayCircles);
            resources.ApplyResources(this.gbMisc, "gbMisc");
            this.gbMisc.Name = "gbMisc";
            this.gbMisc.TabStop = false;
            // 
            // ControlVisuals
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.gbAppearance);
            this.Controls.Add(this.gbLayout);
            this.Controls.Add(this.gbMisc);
            this.Name = "ControlVisuals";
            this.gbLayout.ResumeLayout(false);
            this.gbLayout.PerformLayout();
            ((ISupportInitialize)(this.nudOffsetAngle)).EndInit();
            this.gbAppearance.ResumeLayout(false);
            this.gbAppearance.PerformLayout();
            this.gbMisc.ResumeLayout(false);
            this.gbMisc.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private GroupBox gbLayout;
        private CheckBox checkLegend;
        private CheckBox cbDisplayCircles;
        private CheckBox checkToolbar;
        private ComboBox comboAlignDummy;
        private Label lbAlign;
        private GroupBox gbAppearance;
        private TextBox tbFontLegend;
        private Label lbLegendFont;
        private TextBox tbFontAxes;
        private Label lbAxisFont;
        private Label lbCurveColors;
        private ButtonColorEdit btnColorFore;
        private Label lbForeground;
        private ButtonColorEdit btnColorGrid;
        private Label lbGrid;
        private ButtonColorEdit btnColorChart;
        private Label lbChart;
        private ButtonColorEdit btnColorBack;
        private GroupBox gbMisc;
        private TextBox tbPosition;
        private Label lbTextAlignment;
        private Label lbBackground;
        private Panel pnlCurveColors;
        private Label label1;
        private FormattedNumericUpDown nudOffsetAngle;
        private Label label2;
        private Label label3;
        private ComboBox comboDirection;
    }
}
