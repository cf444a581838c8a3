/*
 * Dialog that edits a copy of a TeachLimitPercentages object. In Master event mode it edits
 * lower/upper limit and standard-deviation percentages; in any other mode it edits alert/alarm
 * percentages plus a reference noise level. Init loads stored percentages into percent-notation
 * spinners as factors, and Save multiplies them back by 100. Save runs only on OK, so the caller
 * reads the TeachLimitPercentages property after an OK result. The simple/advanced radio choice
 * shows or hides the standard-deviation column.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using cytaRio.QuadaRo.Properties;
using cytaRio.Shared.Inspectra;

namespace cytaRio.QuadaRo.Inspectra.Controls.Forms
{
    public partial class TeachLimitPercentagesForm : Form
    {
        private readonly InspectraEventMode eventMode;
        /// <summary>
        /// Set while Init fills the controls so the radio handler does not react to programmatic
        /// changes.
        /// </summary>
        private bool bInitializing;

        public TeachLimitPercentagesForm(TeachLimitPercentages teachLimitPercentages, InspectraEventMode eventMode)
        {
            InitializeComponent();
            this.eventMode = eventMode;
            // Cloning means Cancel leaves the caller's object untouched; only the copy is edited.
            TeachLimitPercentages = teachLimitPercentages.Clone();
            Init();
        }

        private void Init()
        {
            bInitializing = true;

            if (eventMode == InspectraEventMode.Master)
            {
                // Stored percentages become factors for the spinners: 150 becomes 1.5.
                this.nud1_limit_factor.SetValue(TeachLimitPercentages.LowerLimitPercentage / 100);
                this.nud2_limit_factor.SetValue(TeachLimitPercentages.UpperLimitPercentage / 100);
                this.nud1_std_factor.SetValue(TeachLimitPercentages.LowerStdPercentage / 100);
                this.nud2_std_factor.SetValue(TeachLimitPercentages.UpperStdPercentage / 100);

                this.lbLimit1.Text = Resources.LowerLimit + ":";
                this.lbLimit2.Text = Resources.UpperLimit + ":";
                // Only Master mode overrides label3; the other mode keeps its designer text.
                this.label3.Text = "-";
            }
            else
            {
                this.nud1_limit_factor.SetValue(TeachLimitPercentages.AlertLimitPercentage / 100);
                this.nud2_limit_factor.SetValue(TeachLimitPercentages.AlarmLimitPercentage / 100);
                this.nud1_std_factor.SetValue(TeachLimitPercentages.AlertStdPercentage / 100);
                this.nud2_std_factor.SetValue(TeachLimitPercentages.AlarmStdPercentage / 100);

                this.lbLimit1.Text = Resources.AlertLimit + ":";
                this.lbLimit2.Text = Resources.AlarmLimit + ":";

                cbNoiseLevel.Checked = TeachLimitPercentages.ReferenceNoiseLevelForAlertAlarmLimitCalculationEnabled;
                // The noise level is loaded as stored, without the /100 scaling used for the
                // percentages.
                nud_ReferenceNoise.SetValue(TeachLimitPercentages.ReferenceNoiseLevelForAlertAlarmLimitCalculation);
            }
            
            this.lbLimitText1.Text = Resources.ReferenceCurveSmall;
            this.lbLimitText2.Text = Resources.ReferenceCurveSmall;

            // Any Mode other than Simple selects Advanced.
            radioSimple.Checked = this.TeachLimitPercentages.Mode == TeachLimitMode.Simple;
            radioAdvanced.Checked = !radioSimple.Checked;

            // Cleared before the layout and visibility calls, so later radio changes are handled
            // normally.
            this.bInitializing = false;

            this.UpdatePositions();
            this.UpdateVisibility();
        }

        public TeachLimitPercentages TeachLimitPercentages { get; }

        /// <summary>
        /// Reverses Init's scaling: a spinner factor of 0.95 is written back as 95. The noise value
        /// is written unscaled, and Mode is written in both event modes.
        /// </summary>
        private void Save()
        {
            if (eventMode == InspectraEventMode.Master)
            {
                TeachLimitPercentages.LowerLimitPercentage = (double)(nud1_limit_factor.Value * 100);
                TeachLimitPercentages.UpperLimitPercentage = (double)(nud2_limit_factor.Value * 100);
                TeachLimitPercentages.LowerStdPercentage = (double)(nud1_std_factor.Value * 100);
                TeachLimitPercentages.UpperStdPercentage = (double)(nud2_std_factor.Value * 100);
            }
            else
            {
                TeachLimitPercentages.AlertLimitPercentage = (double)(nud1_limit_factor.Value * 100);
                TeachLimitPercentages.AlarmLimitPercentage = (double)(nud2_limit_factor.Value * 100);
                TeachLimitPercentages.AlertStdPercentage = (double)(nud1_std_factor.Value * 100);
                TeachLimitPercentages.AlarmStdPercentage = (double)(nud2_std_factor.Value * 100);
                TeachLimitPercentages.ReferenceNoiseLevelForAlertAlarmLimitCalculation = (double)nud_ReferenceNoise.Value;
                TeachLimitPercentages.ReferenceNoiseLevelForAlertAlarmLimitCalculationEnabled = cbNoiseLevel.Checked;
            }

            TeachLimitPercentages.Mode = this.radioSimple.Checked ? TeachLimitMode.Simple : TeachLimitMode.Advanced;
        }

        /// <summary>
        /// Sets DialogResult to OK after saving, so the caller can tell OK from Cancel.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            Save();

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Closes without Save; the edited copy is simply dropped.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Both radios sit in the same container, so one toggles the other; this single handler
        /// therefore covers both choices.
        /// </summary>
        private void radioSimple_CheckedChanged(object sender, EventArgs e)
        {
            if (this.bInitializing)
                return;

            UpdateVisibility();
        }

        /// <summary>
        /// Lays out columns left to right, each 6 px after the previous control. If lbLimitText1
        /// ends at 120 and lbLimitText2 at 140, label3 and label8 start at 146. The width then
        /// becomes lbStdText1's right edge plus 30 (in non-Master modes, at least the noise
        /// spinner's edge plus 30), and equal minimum and maximum sizes lock the form at that size.
        /// </summary>
        private void UpdatePositions()
        {
            int labelright = Math.Max(lbLimitText1.Right + 6, lbLimitText2.Right + 6);
            label3.Location = new Point(labelright, label3.Location.Y);
            label8.Location = new Point(labelright, label8.Location.Y);

            nud1_std_factor.Location = new Point(this.label3.Right + 6, nud1_std_factor.Location.Y);
            nud2_std_factor.Location = new Point(this.label3.Right + 6, nud2_std_factor.Location.Y);

            label4.Location = new Point(this.nud1_std_factor.Right + 6, label4.Top);
            label11.Location = new Point(this.nud2_std_factor.Right + 6, label11.Top);
            lbStdText1.Location = new Point(label4.Right + 6, lbStdText1.Top);
            lbStdText2.Location = new Point(label11.Right + 6, lbStdText2.Top);

            int minHeight = this.MinimumSize.Height;
            int width = lbStdText1.Right + 30;
            if (eventMode == InspectraEventMode.Slave)
            {
                width = Math.Max(width, nud_ReferenceNoise.Right + 30);
                this.nud_ReferenceNoise.Location = new Point(cbNoiseLevel.Right + 30, nud_ReferenceNoise.Location.Y);
            }
            this.MinimumSize = new Size(width, minHeight);
            this.MaximumSize = new Size(width, minHeight);
            this.Size = this.MaximumSize;
        }

        /// <summary>
        /// The standard-deviation column shows only in Advanced mode. The noise controls show only
        /// in Slave mode, and the noise spinner is enabled only while its checkbox is checked.
        /// </summary>
        private void UpdateVisibility()
        {
            label3.Visible = radioAdvanced.Checked;
            label8.Visible = radioAdvanced.Checked;
            lbStdText1.Visible = radioAdvanced.Checked;
            lbStdText2.Visible = radioAdvanced.Checked;
            label4.Visible = radioAdvanced.Checked;
            label11.Visible = radioAdvanced.Checked;
            nud1_std_factor.Visible = radioAdvanced.Checked;
            nud2_std_factor.Visible = radioAdvanced.Checked;
            nud_ReferenceNoise.Visible = eventMode == InspectraEventMode.Slave;
            cbNoiseLevel.Visible = eventMode == InspectraEventMode.Slave;
            nud_ReferenceNoise.Enabled = cbNoiseLevel.Checked;
        }

        /// <summary>
        /// Has no bInitializing check, so it also runs when Init sets the checkbox.
        /// </summary>
        private void cbNoiseLevel_CheckedChanged(object sender, EventArgs e)
        {
            UpdateVisibility();
        }
    }
}
