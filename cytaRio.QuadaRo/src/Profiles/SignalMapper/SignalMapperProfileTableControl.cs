/*
 * Hosts a signal mapper grid inside the shared editable table frame with the wizard button hidden.
 * Profile loading and the up, down and delete buttons are all passed on to that grid.
 */
using cytaRio.Shared.Common.Profiles;
using cytaRio.QuadaRo.Inspectra.Controls;
using System.Collections.Generic;
using System.Windows.Forms;

namespace cytaRio.QuadaRo.Profiles.SignalMapper
{
    public class SignalMapperProfileTableControl : InspectraEditableTableControl
    {
        /// <summary>
        /// The table type defaults to Analog and goes, with false, into the table info given to the
        /// base.
        /// </summary>
        public SignalMapperProfileTableControl(ComputationTableType tableType =  ComputationTableType.Analog)
            : base(ProfileBaseType.SignalMapper, new EditableTableInfo(tableType, false))
        {
            btWizard.Visible = false;
        }

        protected override void CreateTableControl(ProfileBaseType t, EditableTableInfo info)
        {
            // The grid is docked to fill the table panel.
            TableControl = new SignalMapperProfileGrid(this, info.TableType);
            TableControl.Dock = DockStyle.Fill;
            tablePanel.Controls.Add(TableControl);
        }

        public void LoadProfile(SignalMapperProfile profile, IList<MappingSignal> signals)
        {
            SignalMapperGrid.LoadProfile(profile, signals);
        }

        /// <summary>
        /// Yields null when TableControl is not a SignalMapperProfileGrid; every member here
        /// dereferences it unchecked.
        /// </summary>
        public SignalMapperProfileGrid SignalMapperGrid => TableControl as SignalMapperProfileGrid;

        protected override void btUp_Click(object sender, System.EventArgs e)
        {
            SignalMapperGrid.MoveUp();
        }

        protected override void btDown_Click(object sender, System.EventArgs e)
        {
            SignalMapperGrid.MoveDown();
        }

        protected override void btDelete_Click(object sender, System.EventArgs e)
        {
            SignalMapperGrid.DeleteSelected();
        }
    }
}
