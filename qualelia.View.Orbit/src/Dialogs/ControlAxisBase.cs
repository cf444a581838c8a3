/*
 * Edits one entry of settings.abSettings.AxisSettingsList, chosen by the index passed to the
 * constructor, inside a property dialog. LoadProperties copies the entry into the controls, and
 * SavePropertiesInternal copies the controls back. Saving happens on UnSelected, on Leave, through
 * SaveProperties, and before the tick generator opens. The axis name is the exception: it is
 * written to the entry on every keystroke. For a main axis, the range and tick groups are hidden,
 * the grid buttons are read-only, and position cells cannot be edited.
 */
namespace qualelia.View.Orbit.Dialogs
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Drawing;

    using DevExpress.Utils;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraGrid;
    using DevExpress.XtraGrid.Columns;

    using qualelia.Client.View;
    using qualelia.View.Utility;
    using qualelia.View.Utility.UserStrings.UI;

    using qualelia.View.Orbit.Properties;
    partial class ControlAxisBase : UserControl, IViewPropertyControl2, IApplyToPreferencesControl
    {
        public const string MaskString = "0.";

        /// <summary>
        /// Row handle remembered by btDelete_Click so focus can be restored after the grid is
        /// rebound.
        /// </summary>
        private int focusedRow;

        /// <summary>
        /// Shared with the dialog: this control reads and writes the entry at index directly rather
        /// than a private copy.
        /// </summary>
        private readonly ManagerSettings settings;
        // when this variable is set to true, signals that the controlsstarts to construct or is loading so do not generate
        // events if you don't want any behaviour.
        private bool bConstructingOrLoading;

        /// <summary>
        /// The grid's MainView cast to GridView, fetched once in the constructor.
        /// </summary>
        private readonly GridView tickView;
        /// <summary>
        /// Created in AddButtons; LoadProperties makes it read-only for the main axis.
        /// </summary>
        private ButtonsForGridViewControl buttonsControl;
        /// <summary>
        /// Takes the place of tbLabel, so loading and saving the label go through this editor and
        /// not through tbLabel.Text.
        /// </summary>
        private readonly IUserStringControl labelEditor;
        private readonly UserStringRepositoryItem userStringRepositoryItem;
        /// <summary>
        /// Supplies Host, Offline, Preferences and ViewMode, which decide visibility, online lookup
        /// and the group title.
        /// </summary>
        private readonly ControlDialogInfo info;

        public int BaseAxisIndex
        {
            get { return index; }
        }

        /// <summary>
        /// Read live from the settings, so it reflects edits made in tbAxisName_TextChanged before
        /// any save.
        /// </summary>
        public string AxisName
        {
            get 
            {
                return settings.abSettings.AxisSettingsList[index].name;
            }
        }

        private bool IsMainAxis()
        {
            return settings.abSettings.AxisSettingsList[index].MainAxis;
        }

        /// <summary>
        /// Overwritten by the constructor once CheckIndex has accepted the argument.
        /// </summary>
        private readonly int index = -1;

        public ControlAxisBase(ControlDialogInfo info, ManagerSettings settings, int index)
        {
            InitializeComponent();

            // Runs on the parameters before the fields are assigned; with three axes, index 3 or
            // -1 throws.
            CheckIndex(settings, index);

            bConstructingOrLoading = true;

            tickView = gridControlTicks.MainView as GridView;
            this.info = info;

            this.repositoryItemSpinEdit1.Increment = (decimal)1.0;
            this.repositoryItemSpinEdit1.DisplayFormat.FormatType = FormatType.Numeric;

            userStringRepositoryItem = UserStringRepositoryItem.AttachRepositoryItem(this.tickView, this.colSignal, this.info.Host, !this.info.Offline);

            // The spinner bounds come from the entry's DEFmin and DEFmax; the constructor
            // parameter shadows the field here.
            this.numUDrangeMax.Maximum = (decimal)settings.abSettings.AxisSettingsList[index].DEFmax;
            this.numUDrangeMin.Maximum = (decimal)settings.abSettings.AxisSettingsList[index].DEFmax;
            this.numUDrangeMax.Minimum = (decimal)settings.abSettings.AxisSettingsList[index].DEFmin;
            this.numUDrangeMin.Minimum = (decimal)settings.abSettings.AxisSettingsList[index].DEFmin;
            // Validated keeps min <= max once the user leaves a spinner, while the ValueChanged
            // handlers only refresh the grid.
            this.numUDrangeMax.Validated += new System.EventHandler(this.numUDrangeMax_Validated);
            this.numUDrangeMin.Validated += new System.EventHandler(this.numUDrangeMin_Validated);

            tickView.ShowingEditor += new CancelEventHandler(this.gridView_ShowingEditor);
            tickView.Appearance.Row.BackColor = System.Drawing.SystemColors.Control;
            tickView.Appearance.Row.Options.UseBackColor = true;

            // IsMainAxis reads these fields, so UpdateOrbitVisiblity and the editor guard work
            // only after this point.
            this.settings = settings;
            this.index = index;

            gbTicks.Visible = !this.info.Preferences;

            // The two items are refilled to match the base orientation, and item order must match
            // the Position enum that LoadProperties and SavePropertiesInternal cast to and from.
            int oldIndex = this.cbPosition.SelectedIndex;
            this.cbPosition.Items.Clear();
            if (settings.layoutSettings.baseAlign == Orientation.Vertical)
            {
                this.cbPosition.Items.Add(Properties.Resources.Left);
                this.cbPosition.Items.Add(Properties.Resources.Right);
            }
            else
            {
                this.cbPosition.Items.Add(Properties.Resources.Top);
                this.cbPosition.Items.Add(Properties.Resources.Bottom);
            }
            this.cbPosition.SelectedIndex = oldIndex;

            labelEditor = tbLabel.ReplaceToUserStringControl(info.Host, !info.Offline );

            UpdateOrbitVisiblity();
            AddButtons();

            // Flip stays disabled, although its state is still loaded and saved.
            this.ckFlip.Enabled = false;

            bConstructingOrLoading = false;

            AutoSelectionHelper.Register(this.Controls);
        }

        /// <summary>
        /// The extra button opens the tick generator through btnFormGenerate_Click.
        /// </summary>
        private void AddButtons()
        {
            buttonsControl = ButtonsForGridViewControl.AddButtonsRightOfGrid(tickView);
            buttonsControl.ConfigureRowNames(Resources.TickSmall, Resources.TicksSmall);
            buttonsControl.AddSpecialButton("", Resources.TooltipButtonNewTicks,
                Utility.Properties.Resources.phasors_icon_16, btnFormGenerate_Click);
        }

        private static void CheckIndex(ManagerSettings settings, int index)
        {
            if (index < 0 || index >= settings.abSettings.AxisSettingsList.Count)
            {
                throw new Exception("Index is not correct");
            }
        }

        #region IViewControl Members

        /// <summary>
        /// Reloads from the shared settings each time the page is shown, discarding unsaved control
        /// state.
        /// </summary>
        public void Selected()
        {
            LoadProperties();
        }

        /// <summary>
        /// Writes back to the entry without touching the registry.
        /// </summary>
        public void UnSelected()
        {
            SavePropertiesInternal(settings.abSettings.AxisSettingsList[index], false);
        }
        #endregion


        /// <summary>
        /// Blocks editing of the position column for the main axis even if the grid becomes
        /// reachable.
        /// </summary>
        private void gridView_ShowingEditor(object sender, CancelEventArgs e)
        {
            GridView view = gridControlTicks.MainView as GridView;
            if (view != null)
            {
                if ((view.FocusedColumn == this.colPosition) && IsMainAxis())
                    e.Cancel = true;
            }
        }


        /// <summary>
        /// Only hides controls and never shows them, so the main-axis status at construction
        /// decides the layout for the control's lifetime.
        /// </summary>
        private void UpdateOrbitVisiblity()
        {
            if (IsMainAxis())
            {
                gbPosRange.Visible = false;
                gbTicks.Visible = false;
                if ((labelEditor as Control) != null)
                {
                    (labelEditor as Control).Visible = false;
                }
                this.cbShowLabel.Visible = false;
                this.lbLabel.Visible = false;
                GridView view = gridControlTicks.MainView as GridView;
                // Removes the new-item row so no ticks can be appended.
                if (view != null)
                    view.OptionsView.NewItemRowPosition = NewItemRowPosition.None;
            }
        }

        /// <summary>
        /// Title is the orbit, circle or plain axis text, plus the quoted name when one is set; a
        /// non-main axis named X1 gets the Axis text followed by 'X1'.
        /// </summary>
        private void UpdateGroupboxOverviewText()
        {
            // An index outside the list leaves the title unchanged.
            if (index < 0 || index >= settings.abSettings.AxisSettingsList.Count)
            {
                return;
            }
            if (IsMainAxis())
            {
                if (info.ViewMode == OrbitView.ViewMode.Orbit)
                {
                    this.gbOverview.Text = Properties.Resources.OrbitAxis;
                }
                else
                {
                    this.gbOverview.Text = Properties.Resources.CircleAxis;
                }           
            }
            else
            {
                this.gbOverview.Text = Properties.Resources.Axis;
            }

            string axisName = settings.abSettings.AxisSettingsList[index].name;
            if (!string.IsNullOrEmpty(axisName))
                this.gbOverview.Text += " '" + axisName + "'";
        }

        public void LoadProperties()
        {
            bConstructingOrLoading = true;
            if (index < 0 || index >= settings.abSettings.AxisSettingsList.Count)
            {
                return;
            }
            UpdateGroupboxOverviewText();
            // Setting the text raises tbAxisName_TextChanged, which writes the same name back and
            // refreshes the title and the parent's tree node.
            tbAxisName.Text = settings.abSettings.AxisSettingsList[index].name;
            labelEditor.UserString = new UserString( settings.abSettings.AxisSettingsList[index].Label );
            this.cbPosition.SelectedIndex = (int)settings.abSettings.AxisSettingsList[index].Position;

            // Binds the grid to the entry's tick list; btnSort_Click and btDelete_Click rebind the
            // same way after changing the list.
            this.gridControlTicks.DataSource = new BindingList<DoubleTick>(settings.abSettings.AxisSettingsList[index].TickList.ticks);

            ckFlip.Checked = settings.abSettings.AxisSettingsList[index].Flipped;

            // Each SetValue raises ValueChanged, which only refreshes the grid.
            numUDrangeMin.SetValue(settings.abSettings.AxisSettingsList[index].ManualMin);
            numUDrangeMax.SetValue(settings.abSettings.AxisSettingsList[index].ManualMax);

            this.cbShowAxis.Checked = settings.abSettings.AxisSettingsList[index].bShowAxis;
            this.cbShowLabel.Checked = settings.abSettings.AxisSettingsList[index].bShowLabel;

            this.tickView.LayoutChanged();
            this.gridControlTicks.RefreshDataSource();

            buttonsControl.ReadOnly = IsMainAxis();

            // In preferences mode there is no per-view name or label to edit.
            if ( info.Preferences )
            {
                this.lbName.Visible = false;
                this.tbAxisName.Visible = false;
                this.lbLabel.Visible = false;
                this.tbLabel.Visible = false;
                this.cbShowLabel.Visible = false;
            }

            bConstructingOrLoading = false;
        }

        public void SaveProperties()
        {
            // The registry is written only when the dialog edits preferences.
            SavePropertiesInternal(settings.abSettings.AxisSettingsList[index], info.Preferences);
        }

        /// <summary>
        /// Control values are copied into s; s.SaveToRegistry is called when saveToRegistry is
        /// true.
        /// </summary>
        private void SavePropertiesInternal(AxisBaseSettings s, bool saveToRegistry)
        {
            s.Label = labelEditor.UserString;
            s.Position = (Position)cbPosition.SelectedIndex;

            s.bShowLabel = cbShowLabel.Checked;
            s.bShowAxis = cbShowAxis.Checked;
            s.Flipped = ckFlip.Checked;

            // decimal.ToInt32 truncates toward zero, so 2.7 is stored as 2, and it throws
            // OverflowException outside the int range.
            s.ManualMin = decimal.ToInt32(numUDrangeMin.Value);
            // An inverted range is stored collapsed: min 5 and max 3 give ManualMin 5 and
            // ManualMax 5.
            if (numUDrangeMin.Value <= numUDrangeMax.Value)
                s.ManualMax = decimal.ToInt32(numUDrangeMax.Value);
            else
                s.ManualMax = decimal.ToInt32(numUDrangeMin.Value);

            // Ticks are taken from the grid only outside preferences mode, because the tick group
            // is hidden there.
            if ((!info.Preferences) && (gridControlTicks.DataSource != null))
            {
                s.TickList.ticks = new List<DoubleTick>(gridControlTicks.DataSource as IEnumerable<DoubleTick>);
            }

            if (saveToRegistry)
                s.SaveToRegistry();
        }

        /// <summary>
        /// Does nothing, so edits already written on Leave, UnSelected or name typing stay in the
        /// entry.
        /// </summary>
        public void CancelProperties()
        {
        }
        public void CloseProperties()
        {
        }

        private void ControlAxesBase_Leave(object sender, EventArgs e)
        {
            SavePropertiesInternal(settings.abSettings.AxisSettingsList[index], false);
        }

        /// <summary>
        /// Runs per keystroke and updates the tree node only when the host form is an
        /// FDPropertiesForm.
        /// </summary>
        private void tbAxisName_TextChanged(object sender, EventArgs e)
        {
            settings.abSettings.AxisSettingsList[index].name = tbAxisName.Text;
            UpdateGroupboxOverviewText();

            var parent = ParentForm as FDPropertiesForm;
            if (parent != null)
                parent.UpdateAxisNameOfSelectedNode();
        }

        private void numUDrangeMax_ValueChanged(object sender, EventArgs e)
        {
            this.gridControlTicks.RefreshDataSource();
        }
        /// <summary>
        /// Pulls min down to max: with min 10, entering max 4 sets min to 4.
        /// </summary>
        private void numUDrangeMax_Validated(object sender, EventArgs e)
        {
            if (numUDrangeMin.Value > numUDrangeMax.Value)
            {
                numUDrangeMin.SetValue(numUDrangeMax.Value);
            }
        }

        private void numUDrangeMin_ValueChanged(object sender, EventArgs e)
        {
            this.gridControlTicks.RefreshDataSource();
        }
        /// <summary>
        /// Raises max to min when min is left above it.
        /// </summary>
        private void numUDrangeMin_Validated(object sender, EventArgs e)
        {
            if (numUDrangeMax.Value < numUDrangeMin.Value)
            {
                numUDrangeMax.SetValue(numUDrangeMin.Value);
            }
        }

        /// <summary>
        /// Focuses the freshly added row so that editing starts there.
        /// </summary>
        private void gridViewTicks_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            tickView.FocusedRowHandle = e.RowHandle;
        }

        /// <summary>
        /// Copies the grid rows into the entry, removes the focused one, rebinds, and refocuses;
        /// with 3 ticks, deleting handle 2 leaves 2 ticks and focuses handle 1.
        /// </summary>
        private void btDelete_Click(object sender, EventArgs e)
        {
            // Nothing happens when no data row is focused, for example on the new-item row.
            if (tickView.GetRow(tickView.FocusedRowHandle) == null)
                return;

            focusedRow = tickView.FocusedRowHandle;

            settings.abSettings.AxisSettingsList[index].TickList.ticks = new List<DoubleTick>(gridControlTicks.DataSource as IEnumerable<DoubleTick>);

            tickView.CloseEditor();
            settings.abSettings.AxisSettingsList[index].TickList.ticks.RemoveAt(tickView.FocusedRowHandle);
            tickView.LayoutChanged();
            this.gridControlTicks.DataSource = new BindingList<DoubleTick>(settings.abSettings.AxisSettingsList[index].TickList.ticks);

            if (focusedRow >= settings.abSettings.AxisSettingsList[index].TickList.ticks.Count)
            {
                tickView.FocusedRowHandle = focusedRow - 1;
            }
            else
            {
                tickView.FocusedRowHandle = focusedRow;
            }
        }

        /// <summary>
        /// Parses with the current culture and float style; any text that fails to parse yields 0.
        /// </summary>
        public static double ToDouble(string In)
        {
            double val;
            if (!double.TryParse(In, NumberStyles.Float, CultureInfo.CurrentCulture, out val))
            {
                val = 0;
            }
            return val;
        }

        /// <summary>
        /// Bubble-sorts the grid's ticks ascending by RelativePosition and rebinds; positions 3, 1,
        /// 2 become 1, 2, 3.
        /// </summary>
        private void btnSort_Click(object sender, EventArgs e)
        {
            if (gridControlTicks.DataSource == null)
                return;

            settings.abSettings.AxisSettingsList[index].TickList.ticks = new List<DoubleTick>(gridControlTicks.DataSource as IEnumerable<DoubleTick>);

            // Each pass carries the largest of the first cou ticks to slot cou-1, and ticks that
            // compare equal are not swapped.
            for (int cou = settings.abSettings.AxisSettingsList[index].TickList.ticks.Count; cou > 1; cou--)
            {
                for (int i = 0; i < cou - 1; i++)
                {
                    if (settings.abSettings.AxisSettingsList[index].TickList.ticks[i].RelativePosition >
                        settings.abSettings.AxisSettingsList[index].TickList.ticks[i + 1].RelativePosition)
                    {
                        DoubleTick temp = settings.abSettings.AxisSettingsList[index].TickList.ticks[i];
                        settings.abSettings.AxisSettingsList[index].TickList.ticks[i] = settings.abSettings.AxisSettingsList[index].TickList.ticks[i + 1];
                        settings.abSettings.AxisSettingsList[index].TickList.ticks[i + 1] = temp;
                    }
                }
            }
            this.gridControlTicks.DataSource = new BindingList<DoubleTick>(settings.abSettings.AxisSettingsList[index].TickList.ticks);
            this.tickView.LayoutChanged();
            this.gridControlTicks.RefreshDataSource();
        }

        private void btnFormGenerate_Click(object sender, EventArgs e)
        {
            // Saves first so the generator starts from the current edits, and passes a clone so a
            // cancel leaves the entry unchanged.
            SavePropertiesInternal(settings.abSettings.AxisSettingsList[index], false);
            FormGenerateTicks form = new FormGenerateTicks(settings.abSettings.AxisSettingsList[index].Clone());
            Form parentForm = FindForm();
            if (parentForm != null)
                form.ShowDialog(parentForm);
            else
                form.ShowDialog();
            if (form.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                // On OK the whole entry is replaced by a clone of the generator's result, and
                // LoadProperties then redisplays it.
                settings.abSettings.AxisSettingsList[index] = form.newSettings.Clone();
            }
            (form as IDisposable).Dispose();
            LoadProperties();
        }

        /// <summary>
        /// Fills a fresh AxisBaseSettings with the same view mode and main-axis flag and saves it
        /// to the registry; the entry at index is not changed.
        /// </summary>
        public void ApplyToPreferences()
        {
            SavePropertiesInternal(new AxisBaseSettings(0, info.ViewMode, IsMainAxis() ), true);
        }

        public bool CanApplyToPreferences()
        {
            return true;
        }

        /// <summary>
        /// A click on the empty area below the rows commits the open editor and the current row.
        /// </summary>
        private void gridViewTicks_MouseDown(object sender, MouseEventArgs e)
        {
            GridView view = gridControlTicks.GetViewAt(e.Location) as GridView;
            if (view == null) return;

            if (view.CalcHitInfo(e.X, e.Y).HitTest != 
                DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitTest.EmptyRow) return;

            view.CloseEditor();
            view.UpdateCurrentRow();
        }

        /// <summary>
        /// Ignored while loading; otherwise it saves, recomputes the initial ticks through
        /// AbManager, and reloads the controls.
        /// </summary>
        private void cbPQUEquidistantTicks_CheckedChanged(object sender, EventArgs e)
        {
            if (bConstructingOrLoading)
            {
                return;
            }
            SaveProperties();
            AbManager.UpdateInitialTicks(settings.abSettings, settings.acSettings, info.Host);
            LoadProperties();
        }
    }
}
