using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using cytaRio.Shared.Inspectra;

namespace cytaRio.QuadaRo.Inspectra.Controls.Forms
{
    /// <summary>
    /// Edits the zones of a process condition input: number of zones, tolerance, lower/upper
    /// outside zones, and optional custom borders (NrZones + 1 values separated by ';').
    /// OK writes them into the parameter.
    /// </summary>
    public class ProcessConditionZonesForm : Form
    {
        private readonly ConditionParameter param;
        private readonly NumericUpDown nudZones = new NumericUpDown { Left = 150, Top = 10, Minimum = ConditionParameter.NrZonesMinimum, Maximum = ConditionParameter.NrZonesMaximum };
        private readonly NumericUpDown nudTolerance = new NumericUpDown { Left = 150, Top = 40, DecimalPlaces = 2, Minimum = (decimal)ConditionParameter.ToleranceMinimum, Maximum = (decimal)ConditionParameter.ToleranceMaximum };
        private readonly CheckBox cbLower = new CheckBox { Left = 10, Top = 70, Width = 200, Text = "Lower zone" };
        private readonly CheckBox cbUpper = new CheckBox { Left = 10, Top = 95, Width = 200, Text = "Upper zone" };
        private readonly CheckBox cbCustom = new CheckBox { Left = 10, Top = 120, Width = 200, Text = "Custom zone borders" };
        private readonly TextBox tbBorders = new TextBox { Left = 10, Top = 145, Width = 360 };

        public ProcessConditionZonesForm(ConditionParameter param)
        {
            this.param = param;
            Text = param.Name;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new System.Drawing.Size(380, 215);
            nudZones.Value = Math.Max(nudZones.Minimum, Math.Min(nudZones.Maximum, param.NrZones));
            nudTolerance.Value = (decimal)Math.Max(ConditionParameter.ToleranceMinimum, Math.Min(ConditionParameter.ToleranceMaximum, param.Tolerance));
            cbLower.Checked = param.EnableLowerZone;
            cbUpper.Checked = param.EnableUpperZone;
            cbCustom.Checked = param.EnableCustomZoneBorders;
            tbBorders.Text = string.Join("; ", param.CustomZoneBorders.Select(d => d.ToString(CultureInfo.InvariantCulture)));
            var ok = new Button { Text = "OK", Left = 210, Top = 180 };
            ok.Click += Ok_Click;
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 292, Top = 180 };
            Controls.AddRange(new Control[] { new Label { Text = "Zones", Left = 10, Top = 12 }, nudZones,
                new Label { Text = "Tolerance", Left = 10, Top = 42 }, nudTolerance, cbLower, cbUpper, cbCustom, tbBorders, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            double[] borders;
            try
            {
                borders = tbBorders.Text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => double.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToArray();
            }
            catch (FormatException)
            {
                MessageBox.Show(this, tbBorders.Text, Text);
                return;
            }
            if (cbCustom.Checked && borders.Length < ConditionParameter.NrZonesMinimum + 1)
            {
                MessageBox.Show(this, tbBorders.Text, Text);
                return;
            }

            param.Tolerance = (double)nudTolerance.Value;
            param.EnableLowerZone = cbLower.Checked;
            param.EnableUpperZone = cbUpper.Checked;
            param.UpdateForEditor(borders, cbCustom.Checked);
            if (cbCustom.Checked)
                param.UpdateCustomZoneBorders(borders);
            else
                param.NrZones = (int)nudZones.Value;
            DialogResult = DialogResult.OK;
        }
    }
}
