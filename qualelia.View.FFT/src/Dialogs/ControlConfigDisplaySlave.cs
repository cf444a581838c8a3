/*
 * A settings page that edits which display elements are enabled, whether parameters are grouped,
 * and whether the table is shown. The elements appear in a grid grouped and sorted by category.
 * Selected sets the selected flag and calls LoadProperties, which fills the checkboxes and binds
 * the grid to the element list of a clone. SaveProperties, UnSelected and ApplyToPreferences all
 * write back through SavePropertiesInternal, and only the first and last can persist to the
 * registry. Clicking the Enabled column header copies the focused row's value to every row below
 * it.
 */
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using qualelia.Client.View;
using qualelia.View.Utility;

namespace qualelia.View.FFT.Dialogs
{
    public partial class ControlConfigDisplaySlave : UserControl, IViewPropertyControl2, IApplyToPreferencesControl
    {
        private readonly ControlDialogInfo info;

        /// <summary>
        /// Not readonly, because the Settings property can replace it, and later loads and saves
        /// then use the new object.
        /// </summary>
        private ConfigDisplaySettings displaySettings;
        private readonly ConfigDisplayGeneralSettings generalSettings;

        /// <summary>
        /// True from Selected until UnSelected. LoadProperties does nothing while it is false, and
        /// saving needs either this flag or info.Preferences.
        /// </summary>
        private bool selected;
        
        public ControlConfigDisplaySlave(ControlDialogInfo info, ConfigDisplaySettings displaySettings, ConfigDisplayGeneralSettings gs)
        {
            InitializeComponent();

            this.info = info;
            this.displaySettings = displaySettings;
            generalSettings = gs;

            gridview.MouseUp += gridView_MouseUp;

            AutoSelectionHelper.Register(Controls);
        }

        public ConfigDisplaySettings Settings
        {
            get { return displaySettings; } 
            set
            {
                displaySettings = value;
            }
        }

        #region IViewPropertyControl overrides

        public void LoadProperties()
        {
            if (!selected) { return; }
            //display page
            cbShowTable.Checked = generalSettings.Visible;

            //axes page
            cbGroupParameters.Checked = displaySettings.GroupParameters;
            // The grid is bound to a clone's list, not to displaySettings' own list, so
            // SavePropertiesInternal has to copy the bound elements back.
            gridControlAxes.DataSource = displaySettings.Clone().DisplayElements;
            // GroupCount is 1 and the sort is on colCategory, so rows sit under category group
            // rows; expanding them shows every element at once.
            gridview.ExpandAllGroups();
        }

        /// <summary>
        /// Reads from dialog and writes to register
        /// </summary>
        public void SaveProperties()
        {
            SavePropertiesInternal(displaySettings, generalSettings, info.Preferences);
        }

        void SavePropertiesInternal(ConfigDisplaySettings ds, ConfigDisplayGeneralSettings gs, bool saveToRegistry)
        {
            // In preferences mode saving goes ahead while unselected, but the null check below
            // still stops it if nothing was ever bound.
            if(!selected && !info.Preferences) { return; }

            // LoadProperties sets DataSource to a List<ConfigDisplayElement>; if the page was never
            // selected there is nothing loaded to write back.
            List<ConfigDisplayElement> elements = gridControlAxes.DataSource as List<ConfigDisplayElement>;
            if (elements == null) { return; }

            gs.SetVisible(cbShowTable.Checked);

            // Refills the existing list in place. For example, a grid list of three elements
            // leaves ds with exactly those three, in grid order.
            ds.DisplayElements.Clear();
            foreach (ConfigDisplayElement elem in elements)
            {
                ds.DisplayElements.Add(elem);
            }
            ds.GroupParameters = cbGroupParameters.Checked;

            if (saveToRegistry)
            {
                ds.SaveToRegistry();
                gs.SaveToRegistry();
            }
        }

        public void Selected()
        {
            selected = true;
            LoadProperties();
        }

        public void UnSelected()
        {
            // Passes false for the registry flag, so switching pages keeps edits in memory only;
            // the flag is cleared afterwards so the save still passes the selected check.
            SavePropertiesInternal(displaySettings, generalSettings, false);
            selected = false;
        }

        #endregion

        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }

        private void gridView_MouseUp(object sender, MouseEventArgs e)
        {
            GridView view = sender as GridView;
            // Only left-click and cursor state = Default
            if (view == null ||
                e.Button != MouseButtons.Left ||
                Cursor.Current != Cursors.Default)
                return;

            // This local info is the hit result and hides the dialog info field inside this
            // method.
            GridHitInfo info = view.CalcHitInfo(new System.Drawing.Point(e.X, e.Y));
            if (info.InColumn)
            {
                GridColumn column = info.Column;
                int refRow = view.FocusedRowHandle;
                // A handle of int.MinValue is treated as no focused row; new-item and group rows
                // have no element to copy from.
                if (refRow == int.MinValue || view.IsNewItemRow(refRow) || view.IsGroupRow(refRow))
                    return;
                HandleHeaderClicking(view, column, refRow);
            }
        }

        protected void HandleHeaderClicking(GridView view, GridColumn column, int refRow)
        {
            ConfigDisplayElement rowData = view.GetRow(refRow) as ConfigDisplayElement;
            if (rowData == null)
                return;
            object val;
            if (column == colEnabled)
            {
                val = rowData.Enabled;
            }
            else
            {
                return;
            }
        
            //Set the value into the property of rows below
            try
            {
                // Example: focused row 2 is Enabled = true and there are 6 data rows, so rows 3, 4
                // and 5 become true and rows 0 to 2 are left as they are.
                for (int i = refRow + 1; i < view.DataRowCount; i++)
                {
                    view.SetRowCellValue(i, column, val);
                }
            }
            catch (Exception)
            {
                // tried to write a value that not allowed in our column
            }
        }

        #region IApplyToPreferencesControl Members

        public void ApplyToPreferences()
        {
            // Writes into fresh settings objects for info.ViewMode and always requests the
            // registry save, so displaySettings and generalSettings stay untouched.
            SavePropertiesInternal(new ConfigDisplaySettings(info.ViewMode), new ConfigDisplayGeneralSettings(info.ViewMode), true);
        }

        public bool CanApplyToPreferences()
        {
            return true;
        }

        #endregion
    }
}
