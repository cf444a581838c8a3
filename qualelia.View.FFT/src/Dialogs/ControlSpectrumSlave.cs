/*
 * A property page for spectrum slave graphs that edits three settings objects handed in by the
 * constructor: graph and table visibility, the additional legend template and its enabled flag,
 * and automatic sorting of the band table. Selected loads the objects into the controls and
 * UnSelected copies the controls back, both gated by the selected flag, so edits survive switching
 * pages without touching the registry. Only SaveProperties and ApplyToPreferences reach the
 * registry, and from these objects they write only visibility and sorting. The sort combo holds
 * value and label pairs, so a column is mapped to and from a list index by searching.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using qualelia.Client.View;
using qualelia.View;
using qualelia.View.Utility;
using qualelia.View.FFT.Tables;
using SpectrumViewMode = qualelia.View.FFT.FFTView.ViewMode;

namespace qualelia.View.FFT.Dialogs
{
    internal class ControlSpectrumSlave : System.Windows.Forms.UserControl, IViewPropertyControl2, IApplyToPreferencesControl
    {
        /// <summary>
        /// Shared with the caller; ViewMode picks the legend help text and Preferences switches
        /// between dialog and preferences behaviour.
        /// </summary>
        private ControlDialogInfo info;
        private GraphSlaveGeneralSettings generalSettings;
        private SlaveAcSettings acSettings;
        private AdditonalLegendSettings alSettings;
        private SpectrumBandTableSettings tableSettings;


        /// <summary>
        /// True only between Selected and UnSelected; LoadProperties and SavePropertiesInternal
        /// return early while it is false.
        /// </summary>
        private bool selected;
        /// <summary>
        /// Set on the first load and never cleared, so SaveProperties in preferences mode can tell
        /// a page that was visited from one that was never opened.
        /// </summary>
        private bool loaded;
        private System.Windows.Forms.GroupBox gbAdditionalLegend;
        private System.Windows.Forms.CheckBox cbEnableAddLegend;
        private System.Windows.Forms.TextBox tbPlaceholders;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lbTextBox;
        private System.Windows.Forms.TextBox tbTTCustomString;
        private System.Windows.Forms.GroupBox gbVisiblity;
        private System.Windows.Forms.CheckBox cbShowTable;
        private System.Windows.Forms.CheckBox cbShowGraph;
        private System.Windows.Forms.ComboBox comboSortColumn;
        private System.Windows.Forms.CheckBox cbAutoSort;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RadioButton radioDescending;
        private System.Windows.Forms.RadioButton radioAscending;
        private CheckBox cbShowExpandCollapseIcon;
        private System.ComponentModel.IContainer components;

        public ControlSpectrumSlave(ControlDialogInfo info,
            SlaveAcSettings acSettings, AdditonalLegendSettings alSettings, GraphSlaveGeneralSettings gs,
            SpectrumBandTableSettings tableSettings)
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            this.acSettings = acSettings;
            this.alSettings = alSettings;
            this.generalSettings = gs;
            this.tableSettings = tableSettings;
            this.info = info;
            // In preferences mode the legend group is hidden, leaving only visibility and sorting
            // to edit there; its control values are still copied into alSettings on save.
            gbAdditionalLegend.Visible = !info.Preferences;

            // Filled before any load, because LoadProperties maps the stored column to an index in
            // this list.
            InitComboBox();

            AutoSelectionHelper.Register(Controls);
        }

        /// <summary>
        /// Each entry pairs a column value with its localized label; the list order is free, since
        /// GetComboIndex and GetSelectedColumn match entries by value.
        /// </summary>
        private void InitComboBox()
        {
            comboSortColumn.Items.Add(new EnumWithName<SpectrumBandTableColumn>(SpectrumBandTableColumn.BandNumber, Properties.Resources.BandNumber));
            comboSortColumn.Items.Add(new EnumWithName<SpectrumBandTableColumn>(SpectrumBandTableColumn.BandName, Properties.Resources.BandName));
            comboSortColumn.Items.Add(new EnumWithName<SpectrumBandTableColumn>(SpectrumBandTableColumn.Center, Properties.Resources.Center));
            comboSortColumn.Items.Add(new EnumWithName<SpectrumBandTableColumn>(SpectrumBandTableColumn.Delta, Properties.Resources.Delta));
            comboSortColumn.Items.Add(new EnumWithName<SpectrumBandTableColumn>(SpectrumBandTableColumn.Lower, Properties.Resources.Lower));
            comboSortColumn.Items.Add(new EnumWithName<SpectrumBandTableColumn>(SpectrumBandTableColumn.Upper, Properties.Resources.Upper));
            comboSortColumn.Items.Add(new EnumWithName<SpectrumBandTableColumn>(SpectrumBandTableColumn.Peak, Properties.Resources.Peak));
            comboSortColumn.Items.Add(new EnumWithName<SpectrumBandTableColumn>(SpectrumBandTableColumn.PeakFreq, Properties.Resources.PeakFreq));
            comboSortColumn.Items.Add(new EnumWithName<SpectrumBandTableColumn>(SpectrumBandTableColumn.RMS, Properties.Resources.RMS));
            comboSortColumn.Items.Add(new EnumWithName<SpectrumBandTableColumn>(SpectrumBandTableColumn.PeakAlarm, Properties.Resources.PeakAlarm));
            comboSortColumn.Items.Add(new EnumWithName<SpectrumBandTableColumn>(SpectrumBandTableColumn.PeakAlert, Properties.Resources.PeakAlert));
            comboSortColumn.Items.Add(new EnumWithName<SpectrumBandTableColumn>(SpectrumBandTableColumn.RMSAlarm, Properties.Resources.RMSAlarm));
            comboSortColumn.Items.Add(new EnumWithName<SpectrumBandTableColumn>(SpectrumBandTableColumn.RMSAlert, Properties.Resources.RMSAlert));
        }

        #region Legend placeholders
        /// <summary>
        /// Builds the read-only help text beside the legend template from two choices: the result
        /// of SlaveAcManager's check on the slave curve list picks the full six-part text or a
        /// short one of parts 1, 3 and 5, and the view mode picks the Order texts or the _Cycle
        /// variants for parts 1 to 4, while parts 5 and 6 are shared.
        /// </summary>
        private void UpdatePlaceholdersForLegend()
        {
            bool ok_ctrlIsPressed = SlaveAcManager.InspectraIsPresent(acSettings.slaveCurveSettingsList);

            if (tbTTCustomString != null)
            {
                string ttp;
                if (ok_ctrlIsPressed)
                {
                    if (info.ViewMode == SpectrumViewMode.Order)
                        ttp = Properties.Resources.AdditionalLegendTooltipSpectrumManager1 + "\r\n" +
                            Properties.Resources.AdditionalLegendTooltipSpectrumManager2 + "\r\n" +
                            Properties.Resources.AdditionalLegendTooltipSpectrumManager3 + "\r\n" + "\r\n" +
                            Properties.Resources.AdditionalLegendTooltipSpectrumManager4 + "\r\n" + "\r\n" +
                            Properties.Resources.AdditionalLegendTooltipSpectrumManager5 + "\r\n" + "\r\n" +
                            Properties.Resources.AdditionalLegendTooltipSpectrumManager6;
                    else //==SpectrumViewMode.Cycle
                        ttp = Properties.Resources.AdditionalLegendTooltipSpectrumManager1_Cycle + "\r\n" +
                            Properties.Resources.AdditionalLegendTooltipSpectrumManager2_Cycle + "\r\n" +
                            Properties.Resources.AdditionalLegendTooltipSpectrumManager3_Cycle + "\r\n" + "\r\n" +
                            Properties.Resources.AdditionalLegendTooltipSpectrumManager4_Cycle + "\r\n" + "\r\n" +
                            Properties.Resources.AdditionalLegendTooltipSpectrumManager5 + "\r\n" + "\r\n" +
                            Properties.Resources.AdditionalLegendTooltipSpectrumManager6;
                }
                else
                {
                    // Without the check result, parts 2, 4 and 6 are dropped and the remaining
                    // parts are separated by blank lines.
                    if (info.ViewMode == SpectrumViewMode.Order)
                        ttp = Properties.Resources.AdditionalLegendTooltipSpectrumManager1 + "\r\n" + "\r\n" +
                            Properties.Resources.AdditionalLegendTooltipSpectrumManager3 + "\r\n" + "\r\n" +
                            Properties.Resources.AdditionalLegendTooltipSpectrumManager5;
                    else //==SpectrumViewMode.Cycle
                        ttp = Properties.Resources.AdditionalLegendTooltipSpectrumManager1_Cycle + "\r\n" + "\r\n" +
                            Properties.Resources.AdditionalLegendTooltipSpectrumManager3_Cycle + "\r\n" + "\r\n" +
                            Properties.Resources.AdditionalLegendTooltipSpectrumManager5;
                }

                ChangePlaceholdersForLegend(ttp);
            }
        }

        private void ChangePlaceholdersForLegend(string tooltipText)
        {
            tbPlaceholders.Text = tooltipText;
        }
        #endregion

        #region IViewPropertyControl2 Members
        /// <summary>
        /// Marks the page shown before loading, because LoadProperties does nothing while selected
        /// is false.
        /// </summary>
        public void Selected()
        {
            selected = true;
            LoadProperties();
        }

        /// <summary>
        /// Copies the controls into the in-memory settings without writing the registry; it must
        /// run before selected is cleared, since SavePropertiesInternal returns at once when the
        /// page is not selected.
        /// </summary>
        public void UnSelected()
        {
            SavePropertiesInternal(generalSettings, alSettings, tableSettings, false);
            selected = false;
        }

        public void LoadProperties()
        {
            if (!selected)
                return;

            loaded = true;
            cbShowGraph.Checked = generalSettings.GraphVisible;
            cbShowTable.Checked = generalSettings.TableVisible;
            cbShowExpandCollapseIcon.Checked = generalSettings.ShowCollapseExpandIcon;

            tbTTCustomString.Text = alSettings.PlaceholderText;
            cbEnableAddLegend.Checked = alSettings.Enabled;

            // Setting Checked raises CheckedChanged only when the value changes, so
            // UpdateVisiblity is also called at the end to set the enabled state in every case.
            cbAutoSort.Checked = tableSettings.AutoSort;
            // A column missing from the list gives -1, which clears the selection; a later save
            // then stores BandNumber through GetSelectedColumn.
            comboSortColumn.SelectedIndex = GetComboIndex(tableSettings.AutoSortColumn);
            // An order other than Ascending or Descending leaves both radios unchecked, and a
            // later save stores Ascending because only radioDescending is tested.
            radioAscending.Checked = tableSettings.AutoSortOrder == SortOrder.Ascending;
            radioDescending.Checked = tableSettings.AutoSortOrder == SortOrder.Descending;

            UpdatePlaceholdersForLegend();
            UpdateVisiblity();
        }

        public void SaveProperties()
        {
            // In preferences mode a page that is not shown has nothing newer in its controls: if
            // it was visited, UnSelected already copied its values into the objects, so only the
            // registry write is left; if it was never loaded, nothing is written.
            if (!selected && info.Preferences)
            {
                if (loaded)
                {
                    generalSettings.SaveVisiblityToRegistry();
                    tableSettings.SaveSortingToRegistry();
                }
                return;
            }
            // Otherwise the controls are copied and written to the registry only in preferences
            // mode; when the page is not selected in dialog mode the call has no effect.
            SavePropertiesInternal(generalSettings, alSettings, tableSettings, info.Preferences);
        }

        private void SavePropertiesInternal(GraphSlaveGeneralSettings gs, AdditonalLegendSettings adds, SpectrumBandTableSettings ts, bool saveToRegistry)
        {
            // A page that is not shown may still hold its designer defaults,
            // so saving it would overwrite the real settings.
            if (!selected)
                return;

            gs.GraphVisible = cbShowGraph.Checked;
            gs.TableVisible = cbShowTable.Checked;
            gs.ShowCollapseExpandIcon = cbShowExpandCollapseIcon.Checked;

            adds.PlaceholderText = tbTTCustomString.Text;
            adds.Enabled = cbEnableAddLegend.Checked;

            ts.AutoSort = cbAutoSort.Checked;
            ts.AutoSortColumn = GetSelectedColumn();
            ts.AutoSortOrder = radioDescending.Checked ? SortOrder.Descending : SortOrder.Ascending;

            // Only visibility and sorting reach the registry; the legend values stay in the
            // objects.
            if (saveToRegistry)
            {
                gs.SaveVisiblityToRegistry();
                ts.SaveSortingToRegistry();
            }
        }

        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }
        #endregion

        /// <summary>
        /// Linear search by column value; returns -1 when no entry matches, which the SelectedIndex
        /// setter treats as no selection.
        /// </summary>
        private int GetComboIndex(SpectrumBandTableColumn col)
        {
            for (int i = 0; i < comboSortColumn.Items.Count; i++)
            {
                EnumWithName<SpectrumBandTableColumn> enWN = comboSortColumn.Items[i] as EnumWithName<SpectrumBandTableColumn>;
                if (enWN != null && enWN.Value == col)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Falls back to BandNumber when nothing is selected, for example after GetComboIndex
        /// returned -1.
        /// </summary>
        private SpectrumBandTableColumn GetSelectedColumn()
        {
            EnumWithName<SpectrumBandTableColumn> enWN = (comboSortColumn.SelectedItem as EnumWithName<SpectrumBandTableColumn>);
            if (enWN != null)
                return enWN.Value;

            return SpectrumBandTableColumn.BandNumber;
        }

        private void cbAutoSort_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdateVisiblity();
        }

        /// <summary>
        /// Enables the column and order choices only while auto sort is checked; their values are
        /// kept and still saved while disabled.
        /// </summary>
        private void UpdateVisiblity()
        {
            comboSortColumn.Enabled = cbAutoSort.Checked;
            radioAscending.Enabled = cbAutoSort.Checked;
            radioDescending.Enabled = cbAutoSort.Checked;
        }

        #region IApplyToPreferencesControl
        /// <summary>
        /// Copies the current controls into fresh settings objects for this view mode and writes
        /// their visibility and sorting to the registry, leaving the constructor's objects
        /// untouched; like the other saves it does nothing unless the page is selected.
        /// </summary>
        public void ApplyToPreferences()
        {
            //no combined settings
            SavePropertiesInternal(new GraphSlaveGeneralSettings(info.ViewMode, typeof(SpectrumManager)), new AdditonalLegendSettings(),
                new SpectrumBandTableSettings(info.ViewMode), true);
        }
        public bool CanApplyToPreferences()
        {
            return true;
        }
        #endregion

        #region Windows Form Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// cbAutoSort is the only control given an event handler here, which keeps the enabled
        /// state of the sort controls in step with the checkbox.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlSpectrumSlave));
            this.gbAdditionalLegend = new System.Windows.Forms.GroupBox();
            this.tbTTCustomString = new System.Windows.Forms.TextBox();
            this.tbPlaceholders = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lbTextBox = new System.Windows.Forms.Label();
            this.cbEnableAddLegend = new System.Windows.Forms.CheckBox();
            this.gbVisiblity = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.radioDescending = new System.Windows.Forms.RadioButton();
            this.radioAscending = new System.Windows.Forms.RadioButton();
            this.comboSortColumn = new System.Windows.Forms.ComboBox();
            this.cbShowTable = new System.Windows.Forms.CheckBox();
            this.cbAutoSort = new System.Windows.Forms.CheckBox();
            this.cbShowGraph = new System.Windows.Forms.CheckBox();
            this.cbShowExpandCollapseIcon = new System.Windows.Forms.CheckBox();
            this.gbAdditionalLegend.SuspendLayout();
            this.gbVisiblity.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbAdditionalLegend
            // 
            resources.ApplyResources(this.gbAdditionalLegend, "gbAdditionalLegend");
            this.gbAdditionalLegend.Controls.Add(this.tbTTCustomString);
            this.gbAdditionalLegend.Controls.Add(this.tbPlaceholders);
            this.gbAdditionalLegend.Controls.Add(this.label1);
            this.gbAdditionalLegend.Controls.Add(this.lbTextBox);
            this.gbAdditionalLegend.Controls.Add(this.cbEnableAddLegend);
            this.gbAdditionalLegend.Name = "gbAdditionalLegend";
            this.gbAdditionalLegend.TabStop = false;
            // 
            // tbTTCustomString
            // 
            this.tbTTCustomString.AcceptsReturn = true;
            resources.ApplyResources(this.tbTTCustomString, "tbTTCustomString");
            this.tbTTCustomString.Name = "tbTTCustomString";
            // 
            // tbPlaceholders
            // 
            this.tbPlaceholders.AcceptsReturn = true;
            resources.ApplyResources(this.tbPlaceholders, "tbPlaceholders");
            this.tbPlaceholders.Name = "tbPlaceholders";
            this.tbPlaceholders.ReadOnly = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lbTextBox
            // 
            resources.ApplyResources(this.lbTextBox, "lbTextBox");
            this.lbTextBox.Name = "lbTextBox";
            // 
            // cbEnableAddLegend
            // 
            resources.ApplyResources(this.cbEnableAddLegend, "cbEnableAddLegend");
            this.cbEnableAddLegend.Name = "cbEnableAddLegend";
            this.cbEnableAddLegend.UseVisualStyleBackColor = true;
            // 
            // gbVisiblity
            // 
            resources.ApplyResources(this.gbVisiblity, "gbVisiblity");
            this.gbVisiblity.Controls.Add(this.cbShowExpandCollapseIcon);
            this.gbVisiblity.Controls.Add(this.label2);
            this.gbVisiblity.Controls.Add(this.radioDescending);
            this.gbVisiblity.Controls.Add(this.radioAscending);
            this.gbVisiblity.Controls.Add(this.comboSortColumn);
            this.gbVisiblity.Controls.Add(this.cbShowTable);
            this.gbVisiblity.Controls.Add(this.cbAutoSort);
            this.gbVisiblity.Controls.Add(this.cbShowGraph);
            this.gbVisiblity.Name = "gbVisiblity";
            this.gbVisiblity.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // radioDescending
            // 
            resources.ApplyResources(this.radioDescending, "radioDescending");
            this.radioDescending.Name = "radioDescending";
            this.radioDescending.TabStop = true;
            this.radioDescending.UseVisualStyleBackColor = true;
            // 
            // radioAscending
            // 
            resources.ApplyResources(this.radioAscending, "radioAscending");
            this.radioAscending.Name = "radioAscending";
            this.radioAscending.TabStop = true;
            this.radioAscending.UseVisualStyleBackColor = true;
            // 
            // comboSortColumn
            // 
            this.comboSortColumn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboSortColumn.FormattingEnabled = true;
            resources.ApplyResources(this.comboSortColumn, "comboSortColumn");
            this.comboSortColumn.Name = "comboSortColumn";
            // 
            // cbShowTable
            // 
            resources.ApplyResources(this.cbShowTable, "cbShowTable");
            this.cbShowTable.Name = "cbShowTable";
            this.cbShowTable.UseVisualStyleBackColor = true;
            // 
            // cbAutoSort
            // 
            resources.ApplyResources(this.cbAutoSort, "cbAutoSort");
            this.cbAutoSort.Name = "cbAutoSort";
            this.cbAutoSort.UseVisualStyleBackColor = true;
            this.cbAutoSort.CheckedChanged += new System.EventHandler(this.cbAutoSort_CheckedChanged);
            // 
            // cbShowGraph
            // 
            resources.ApplyResources(this.cbShowGraph, "cbShowGraph");
            this.cbShowGraph.Name = "cbShowGraph";
            this.cbShowGraph.UseVisualStyleBackColor = true;
            // 
            // cbShowExpandCollapseIcon
            // 
            resources.ApplyResources(this.cbShowExpandCollapseIcon, "cbShowExpandCollapseIcon");
            this.cbShowExpandCollapseIcon.Name = "cbShowExpandCollapseIcon";
            this.cbShowExpandCollapseIcon.UseVisualStyleBackColor = true;
            // 
            // ControlSpectrumSlave
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbVisiblity);
            this.Controls.Add(this.gbAdditionalLegend);
            this.Name = "ControlSpectrumSlave";
            this.gbAdditionalLegend.ResumeLayout(false);
            this.gbAdditionalLegend.PerformLayout();
            this.gbVisiblity.ResumeLayout(false);
            this.gbVisiblity.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
