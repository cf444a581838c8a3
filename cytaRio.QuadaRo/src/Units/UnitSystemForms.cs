using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using cytaRio.Shared.Units;

namespace cytaRio.QuadaRo.Units
{
    /// <summary>Lets the user tick unit systems (to delete, export or import).</summary>
    public class UnitSystemSelectionForm : Form
    {
        private readonly CheckedListBox list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
        private readonly List<UnitSystem> unitSystems;

        /// <param name="noneChecked">True: every system starts unticked (deleting); false: all start ticked.</param>
        public UnitSystemSelectionForm(List<UnitSystem> unitSystems, bool noneChecked)
        {
            this.unitSystems = unitSystems;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(300, 260);
            foreach (UnitSystem us in unitSystems)
                list.Items.Add(us.Name, !noneChecked);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(list);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public List<UnitSystem> GetSelectedUnitSystems()
        {
            return list.CheckedIndices.Cast<int>().Select(i => unitSystems[i]).ToList();
        }
    }

    /// <summary>Edits name and description of a unit system; a name must be unique and not empty.</summary>
    public class EditUnitSystemForm : Form
    {
        private readonly UnitSystem unitSystem;
        private readonly List<string> existingNames;
        private readonly TextBox tbName = new TextBox { Left = 100, Top = 10, Width = 200 };
        private readonly TextBox tbDescription = new TextBox { Left = 100, Top = 40, Width = 200 };

        public EditUnitSystemForm(UnitSystem unitSystem, List<string> existingNames)
        {
            this.unitSystem = unitSystem;
            this.existingNames = existingNames;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(320, 110);
            tbName.Text = unitSystem.Name;
            tbDescription.Text = unitSystem.Description;
            var ok = new Button { Text = "OK", Left = 140, Top = 75 };
            ok.Click += Ok_Click;
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 225, Top = 75 };
            Controls.AddRange(new Control[] { new Label { Text = "Name", Left = 10, Top = 12 }, tbName,
                new Label { Text = "Description", Left = 10, Top = 42 }, tbDescription, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            string name = tbName.Text.Trim();
            if (name.Length == 0 || (name != unitSystem.Name && existingNames.Contains(name)))
            {
                MessageBox.Show(this, name, Text);
                return;
            }
            unitSystem.Name = name;
            unitSystem.Description = tbDescription.Text;
            DialogResult = DialogResult.OK;
        }
    }

    /// <summary>A unit cell editor offering the unit abbreviations of a unit table; free text stays allowed.</summary>
    public class RepositoryItemUnitComboBox : RepositoryItemComboBox
    {
        public RepositoryItemUnitComboBox(UnitTable unitTable)
        {
            UnitSystem primary = unitTable.PrimaryUnitSystem;
            foreach (string abbreviation in unitTable.Units.Where(u => primary == null || u.UnitSystem == primary)
                .Select(u => u.Abbreviation).Where(a => !string.IsNullOrEmpty(a)).Distinct())
                Items.Add(abbreviation);
        }
    }
}
