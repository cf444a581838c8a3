using System.Windows.Forms;

namespace cytaRio.QuadaRo.Inspectra.Controls.Forms
{
    /// <summary>Asks for a number from 1 to a maximum ("X of Y"); Value holds the choice.</summary>
    public class MaxNumberForm : Form
    {
        private readonly NumericUpDown nud = new NumericUpDown { Minimum = 1, Left = 12, Top = 12, Width = 80 };

        /// <param name="value">Initial value.</param>
        /// <param name="maximum">Largest number allowed.</param>
        public MaxNumberForm(int value, int maximum)
        {
            Text = "Maximum number";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(260, 80);
            nud.Maximum = System.Math.Max(1, maximum);
            Value = value;
            var of = new Label { Text = "/ " + maximum, Left = 100, Top = 14, AutoSize = true };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 92, Top = 45 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 174, Top = 45 };
            Controls.AddRange(new Control[] { nud, of, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public int Value
        {
            get => (int)nud.Value;
            set => nud.Value = System.Math.Max(nud.Minimum, System.Math.Min(nud.Maximum, value));
        }
    }
}
