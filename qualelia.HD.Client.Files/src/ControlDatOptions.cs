/*
 * A wizard page that edits a DatFileWriterOptions object in place: the erase-overlap flag, a data
 * cap in MB/s, and a list of info fields, each mapped to a channel number and channel name. Update
 * binds an options object and fills the controls while m_bInit is set. After that, each control
 * event goes through ValueChanged, which writes the changed value straight back into the same
 * object. The grid is bound to options.Fields, so add, remove and cell edits change that list
 * directly, and TryNext has nothing left to commit. Update has to run before the add and remove
 * buttons or the key cells are used, because those handlers read m_options without a null check.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using qualelia.HD.Client.Forms.Help;

namespace qualelia.HD.Client.Files;

public class ControlDatOptions : UserControl, Forms.General.IStepWizardItem, IControlWithHelp
{
    #region event forwarding

    public event Action BeforeNext;

    public Control Ctrl => this;

    public string Caption => Properties.Resources.ExportDAT;

    public bool AllowNext => true;

    /// <summary>
    /// Always lets the wizard go on, as options are written while editing.
    /// </summary>
    public bool TryNext()
    {
        return true;
    }

    public void OnClosed()
    {
        // nothing to do
    }

    #endregion

    /// <summary>
    /// Without an argument, the erase-overlap group stays hidden.
    /// </summary>
    public ControlDatOptions() : this(false)
    {
    }

    /// <summary>
    /// showErase decides whether the erase-overlap group is shown.
    /// </summary>
    public ControlDatOptions(bool showErase)
    {
        m_options = null;
        m_bInit = false;
        InitializeComponent();
        InitImages();

        gbData.Visible = showErase;

        var imageCollection = new DevExpress.Utils.ImageCollection();
        // Only one image is added, so every key item uses index 0.
        imageCollection.AddImage(qualelia.Icons.Gui.Standard.Images.Info(16));
        comboEdit.SmallImages = imageCollection;
        comboEdit.LargeImages = imageCollection;

        // The designer leaves this box checked and its handler is already attached, so this line
        // runs ValueChanged. With m_options still null, that only disables and greys out the
        // info-field controls.
        cbInfoFields.Checked = false;

    }

    private void InitImages()
    {
        btnAdd.Image = qualelia.Icons.Gui.Standard.Images.Plus(16);
        btnRemove.Image = qualelia.Icons.Gui.Standard.Images.Delete(16);
    }


    /// <summary>
    /// True only while Update fills the controls; ValueChanged returns at once while it is set.
    /// </summary>
    private bool m_bInit;
    /// <summary>
    /// The options being edited, shared by reference with the caller, so every edit is visible to
    /// the caller at once. Null until Update runs.
    /// </summary>
    private DatFileWriterOptions m_options = null;

    /// <summary>
    /// Fills mask with new options.
    /// </summary>
    /// <param name="options">Dat options - see mask</param>
    /// <param name="infoKeys">List of avialable info fields - maybe null</param>
    public void Update(DatFileWriterOptions options, List<string> infoKeys = null)
    {
        // Blocks ValueChanged while controls are filled, so programmatic updates don't write back
        // into options or pop the erase warning.
        m_bInit = true;

        m_options = options;

        // general
        cbErase.Checked = options.EraseOverlap;

        // A cap of zero or less means no cap, so the spinner falls back to 1.5 MB/s for display
        // and the checkbox is cleared; the value is clamped into the spinner range, e.g. 500
        // becomes the maximum.
        udDataCap.Value = Math.Max(udDataCap.Minimum, Math.Min(udDataCap.Maximum, (decimal)(options.DataCap.Bps > 0 ? options.DataCap.MBps : 1.5f)));
        cbDataCap.Checked = options.DataCap.Bps > 0;

        // import fields
        cbInfoFields.Checked = options.ImportFields;
        tbInfoModName.Text = options.FieldsModuleName;
        // The value is clamped into the spinner range of 0 to 8190, so 9000 shows as 8190 and -1
        // shows as 0.
        udInfoModNr.Value = Math.Min(udInfoModNr.Maximum, Math.Max(udInfoModNr.Minimum, options.FieldsModuleNumber));

        if (infoKeys is { Count: > 0 })
        {
            // The list is copied so that filtering never changes the caller's infoKeys.
            var keys = new List<string>(infoKeys);
            // Holding Shift while the page is filled keeps internal keys in the list.
            if ((Control.ModifierKeys & Keys.Shift) == 0)
            {
                keys.RemoveAll(x => x.StartsWith("Module_name_") || x.StartsWith("Group_name_"));
                keys.RemoveAll(x => x == "PDAKeyInfo" || x == "PDAKeyInfo2" || x == "PDADongleId");
                keys.RemoveAll(x => x == "beginmodule" || x == "endmodule" || x == "name" || x == "type" || x == "signalCount" || x == "imageIndex");
            }

            comboEdit.Items.Clear();
            foreach (var key in keys)
                comboEdit.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem(key, 0));

            // remove unavailable field names
            options.Fields.RemoveAll(f => !keys.Contains(f.Key));
        }
        else
        {
            // use textbox to edit field names as infokeys aren't available
            colInfo.ColumnEdit = textEdit;
        }
        // The grid binds to the options list itself, so grid edits and add/remove act directly on
        // options.Fields.
        gridInfoFields.DataSource = options.Fields;
        viewInfoFields.RefreshData();

        m_bInit = false;
        // Run by hand once m_bInit is cleared, so the enabled state and colours match the loaded
        // ImportFields. It also writes that same value back.
        ValueChanged(cbInfoFields, EventArgs.Empty);
    }

    /// <summary>
    /// Shared handler for all option controls; m_options may be null until Update has run.
    /// </summary>
    private void ValueChanged(object sender, EventArgs e)
    {
        if (m_bInit)
            return;

        // The sender is matched by reference against each control.
        if (sender == cbErase)
        {
            // The warning appears on every user check, but never during Update, because of
            // m_bInit.
            if (cbErase.Checked)
                MessageBox.Show(this, Properties.Resources.EraseOverlaps, Properties.Resources.EraseOverlapsCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            if (m_options != null)
                m_options.EraseOverlap = cbErase.Checked;
        }
        else if (sender == cbDataCap)
        {
            if (m_options != null)
                m_options.DataCap.MBps = cbDataCap.Checked ? (float)udDataCap.Value : 0;
        }
        else if (sender == udDataCap)
        {
            // Changing the rate turns the cap on, and with it the rate is written to options.
            cbDataCap.Checked = true; // this is the idea: data cap is only set when supposed to
            // If the box was unchecked, setting it re-enters ValueChanged through the cbDataCap
            // branch, which writes the same rate before this line does.
            if (m_options != null)
                m_options.DataCap.MBps = (float)udDataCap.Value;
        }
        else if (sender == cbInfoFields)
        {
            var bCheck = cbInfoFields.Checked;

            udInfoModNr.Enabled = bCheck;
            tbInfoModName.Enabled = bCheck;
            gridInfoFields.Enabled = bCheck;
            btnAdd.Enabled = bCheck;
            // Remove stays disabled unless a row exists and is focused.
            btnRemove.Enabled = bCheck && viewInfoFields.RowCount > 0 && viewInfoFields.FocusedRowHandle >= 0;

            // The selected row and empty area turn to the control colour so a disabled grid looks
            // inactive.
            viewInfoFields.Appearance.SelectedRow.BackColor = bCheck ? SystemColors.Highlight : SystemColors.Control;
            var c = bCheck ? SystemColors.Window : SystemColors.Control;
            viewInfoFields.Appearance.Empty.BackColor = c;
            viewInfoFields.Appearance.Row.BackColor = c;
            gridInfoFields.Enabled = bCheck;
            if (m_options != null)
                m_options.ImportFields = bCheck;
        }
        else if (sender == tbInfoModName)
        {
            if (m_options != null)
                m_options.FieldsModuleName = tbInfoModName.Text;
        }
        else if (sender == udInfoModNr)
        {
            if (m_options != null)
                m_options.FieldsModuleNumber = decimal.ToInt32(udInfoModNr.Value);
        }
    }

    /// <summary>
    /// Runs before the key changes: a channel name equal to the old key counts as defaulted and is
    /// cleared.
    /// </summary>
    private void viewInfoFields_CellValueChanging(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
    {
        // Negative row handles are not data rows, and only edits to the key column are handled.
        if (e.RowHandle >= 0 && e.Column == colInfo)
        {
            // Grid rows are sorted by channel number, so the row handle is mapped to the list
            // index first.
            var field = m_options.Fields[viewInfoFields.GetDataSourceRowIndex(e.RowHandle)];
            if (field.Key == field.ChannelName)
                field.ChannelName = "";
        }
    }

    /// <summary>
    /// Runs after the key changes: a cleared name takes the new key, so names that followed the key
    /// keep following it, while custom names stay.
    /// </summary>
    private void viewInfoFields_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
    {
        if (e.RowHandle >= 0 && e.Column == colInfo)
        {
            var field = m_options.Fields[viewInfoFields.GetDataSourceRowIndex(e.RowHandle)];
            // Worked case: key "Speed" with name "Speed" is cleared in CellValueChanging, and when
            // the key becomes "Temp" the name becomes "Temp". A name "Front" stays "Front".
            if (field.ChannelName == "")
                field.ChannelName = field.Key;
        }
    }

    /// <summary>
    /// The new field gets one more than the highest channel number, starting at 0 when the list is
    /// empty.
    /// </summary>
    private void btnAdd_Click(object sender, EventArgs e)
    {
        // Starting at -1 gives 0 for an empty list. Channel numbers 0, 5 and 2 give 6. The 2047
        // cap of the spin editor is not applied here.
        int maxChannelNr = -1;
        foreach (var field in m_options.Fields)
            maxChannelNr = Math.Max(maxChannelNr, field.ChannelNumber);

        var newField = new DatFileInfoField();
        newField.ChannelNumber = ++maxChannelNr;
        m_options.Fields.Add(newField);

        viewInfoFields.RefreshData();
        btnRemove.Enabled = true;
        viewInfoFields.Focus();
        viewInfoFields.FocusedColumn = colInfo;
        // Focuses the last list item by its data index, since sorting can place it on any row.
        viewInfoFields.FocusedRowHandle = viewInfoFields.GetRowHandle(m_options.Fields.Count - 1);
        viewInfoFields.ShowEditor();

        // if there's a combo box, pop it up.
        if (viewInfoFields.ActiveEditor is not DevExpress.XtraEditors.ImageComboBoxEdit activeEditor)
            return;

        activeEditor.ShowPopup();
        activeEditor.ShowPopup();   
    }

    private void btnRemove_Click(object sender, EventArgs e)
    {
        // The focused handle is mapped to its list index before removal, because view order
        // differs from list order.
        int viewIndex = viewInfoFields.FocusedRowHandle;
        // With the grid sorted by channel number, view row 0 may hold list index 2, so removing by
        // the view index would drop the wrong field.
        int modelIndex = viewInfoFields.GetDataSourceRowIndex(viewIndex);
        m_options.Fields.RemoveAt(modelIndex);
        viewInfoFields.RefreshData();
        
        if (viewInfoFields.RowCount > 0)
        {
            // Keeps focus near the old position, clamped to the last row when the bottom row was
            // removed.
            viewInfoFields.FocusedRowHandle = Math.Max(0, Math.Min(viewInfoFields.RowCount - 1, viewIndex));
        }
        else
        {
            // With no rows left there is nothing to remove, so the button stays off until Add or
            // Update enables it again.
            btnRemove.Enabled = false;
        }
    }

    #region Help 

    public event EventHandler<CurrentHelpTopicChangedEventArgs> CurrentHelpTopicChanged;

    public string CurrentHelpTopic
    {
        get
        {
            // The topic is fixed, so a change notification always carries this same string.
            return "HdSv_Import_Options";
        }
    }
    
    private void NotifyHelpTopicChanged()
    {
        // Raises the event with the current topic; it does nothing when there are no subscribers.
        CurrentHelpTopicChanged?.Invoke(this, new CurrentHelpTopicChangedEventArgs(CurrentHelpTopic));
    }

    #endregion

    #region Component Designer generated code

    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Disposes the components container, which owns the tooltip, before the base control is
    /// disposed.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
            components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Each handler is attached after its control's initial value is set, so the designer's values
    /// do not reach ValueChanged. The view sorts ascending by channel number, which is why the
    /// handlers map row handles to list indices.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlDatOptions));
        this.gbInfo = new System.Windows.Forms.GroupBox();
        this.btnRemove = new System.Windows.Forms.Button();
        this.btnAdd = new System.Windows.Forms.Button();
        this.tbInfoModName = new System.Windows.Forms.TextBox();
        this.label2 = new System.Windows.Forms.Label();
        this.udInfoModNr = new System.Windows.Forms.NumericUpDown();
        this.label1 = new System.Windows.Forms.Label();
        this.cbInfoFields = new System.Windows.Forms.CheckBox();
        this.gridInfoFields = new DevExpress.XtraGrid.GridControl();
        this.viewInfoFields = new DevExpress.XtraGrid.Views.Grid.GridView();
        this.colChanNr = new DevExpress.XtraGrid.Columns.GridColumn();
        this.spinEdit = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
        this.colInfo = new DevExpress.XtraGrid.Columns.GridColumn();
        this.comboEdit = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
        this.colChanName = new DevExpress.XtraGrid.Columns.GridColumn();
        this.textEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
        this.cbErase = new System.Windows.Forms.CheckBox();
        this.toolTip = new System.Windows.Forms.ToolTip(this.components);
        this.gbDataCap = new System.Windows.Forms.GroupBox();
        this.lblMbps = new System.Windows.Forms.Label();
        this.udDataCap = new System.Windows.Forms.NumericUpDown();
        this.cbDataCap = new System.Windows.Forms.CheckBox();
        this.gbData = new System.Windows.Forms.GroupBox();
        this.gbInfo.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.udInfoModNr)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridInfoFields)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.viewInfoFields)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.spinEdit)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.comboEdit)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEdit)).BeginInit();
        this.gbDataCap.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.udDataCap)).BeginInit();
        this.gbData.SuspendLayout();
        this.SuspendLayout();
        // 
        // gbInfo
        // 
        this.gbInfo.Controls.Add(this.btnRemove);
        this.gbInfo.Controls.Add(this.btnAdd);
        this.gbInfo.Controls.Add(this.tbInfoModName);
        this.gbInfo.Controls.Add(this.label2);
        this.gbInfo.Controls.Add(this.udInfoModNr);
        this.gbInfo.Controls.Add(this.label1);
        this.gbInfo.Controls.Add(this.cbInfoFields);
        this.gbInfo.Controls.Add(this.gridInfoFields);
        resources.ApplyResources(this.gbInfo, "gbInfo");
        this.gbInfo.Name = "gbInfo";
        this.gbInfo.TabStop = false;
        // 
        // btnRemove
        // 
        resources.ApplyResources(this.btnRemove, "btnRemove");
        this.btnRemove.Name = "btnRemove";
        this.btnRemove.UseVisualStyleBackColor = true;
        this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
        // 
        // btnAdd
        // 
        resources.ApplyResources(this.btnAdd, "btnAdd");
        this.btnAdd.Name = "btnAdd";
        this.btnAdd.UseVisualStyleBackColor = true;
        this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
        // 
        // tbInfoModName
        // 
        resources.ApplyResources(this.tbInfoModName, "tbInfoModName");
        this.tbInfoModName.Name = "tbInfoModName";
        this.tbInfoModName.TextChanged += new System.EventHandler(this.ValueChanged);
        // 
        // label2
        // 
        resources.ApplyResources(this.label2, "label2");
        this.label2.Name = "label2";
        // 
        // udInfoModNr
        // 
        resources.ApplyResources(this.udInfoModNr, "udInfoModNr");
        this.udInfoModNr.Maximum = new decimal(new int[] { 8190, 0, 0, 0 });
        this.udInfoModNr.Name = "udInfoModNr";
        this.udInfoModNr.Value = new decimal(new int[] { 8190, 0, 0, 0 });
        this.udInfoModNr.ValueChanged += new System.EventHandler(this.ValueChanged);
        // 
        // label1
        // 
        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
        // 
        // cbInfoFields
        // 
        resources.ApplyResources(this.cbInfoFields, "cbInfoFields");
        this.cbInfoFields.Checked = true;
        this.cbInfoFields.CheckState = System.Windows.Forms.CheckState.Checked;
        this.cbInfoFields.Name = "cbInfoFields";
        this.cbInfoFields.UseVisualStyleBackColor = true;
        this.cbInfoFields.CheckedChanged += new System.EventHandler(this.ValueChanged);
        // 
        // gridInfoFields
        // 
        resources.ApplyResources(this.gridInfoFields, "gridInfoFields");
        this.gridInfoFields.MainView = this.viewInfoFields;
        this.gridInfoFields.Name = "gridInfoFields";
        this.gridInfoFields.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.textEdit,
            this.spinEdit,
            this.comboEdit});
        this.gridInfoFields.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewInfoFields});
        // 
        // viewInfoFields
        // 
        this.viewInfoFields.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colChanNr,
            this.colInfo,
            this.colChanName});
        this.viewInfoFields.GridControl = this.gridInfoFields;
        this.viewInfoFields.Name = "viewInfoFields";
        this.viewInfoFields.OptionsCustomization.AllowFilter = false;
        this.viewInfoFields.OptionsCustomization.AllowGroup = false;
        this.viewInfoFields.OptionsFilter.AllowColumnMRUFilterList = false;
        this.viewInfoFields.OptionsFilter.AllowFilterEditor = false;
        this.viewInfoFields.OptionsFilter.AllowMRUFilterList = false;
        this.viewInfoFields.OptionsMenu.EnableColumnMenu = false;
        this.viewInfoFields.OptionsMenu.EnableFooterMenu = false;
        this.viewInfoFields.OptionsMenu.EnableGroupPanelMenu = false;
        this.viewInfoFields.OptionsNavigation.AutoMoveRowFocus = false;
        this.viewInfoFields.OptionsNavigation.UseTabKey = false;
        this.viewInfoFields.OptionsSelection.EnableAppearanceHideSelection = false;
        this.viewInfoFields.OptionsSelection.UseIndicatorForSelection = false;
        this.viewInfoFields.OptionsView.ShowDetailButtons = false;
        this.viewInfoFields.OptionsView.ShowGroupPanel = false;
        this.viewInfoFields.OptionsView.ShowIndicator = false;
        this.viewInfoFields.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colChanNr, DevExpress.Data.ColumnSortOrder.Ascending)});
        this.viewInfoFields.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.viewInfoFields_CellValueChanged);
        this.viewInfoFields.CellValueChanging += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.viewInfoFields_CellValueChanging);
        // 
        // colChanNr
        // 
        resources.ApplyResources(this.colChanNr, "colChanNr");
        this.colChanNr.ColumnEdit = this.spinEdit;
        this.colChanNr.FieldName = "ChannelNumber";
        this.colChanNr.Name = "colChanNr";
        this.colChanNr.SortMode = DevExpress.XtraGrid.ColumnSortMode.Value;
        // 
        // spinEdit
        // 
        resources.ApplyResources(this.spinEdit, "spinEdit");
        this.spinEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
        this.spinEdit.IsFloatValue = false;
        this.spinEdit.Mask.EditMask = resources.GetString("spinEdit.Mask.EditMask");
        this.spinEdit.MaxValue = new decimal(new int[] { 2047, 0, 0, 0 });
        this.spinEdit.Name = "spinEdit";
        // 
        // colInfo
        // 
        resources.ApplyResources(this.colInfo, "colInfo");
        this.colInfo.ColumnEdit = this.comboEdit;
        this.colInfo.FieldName = "Key";
        this.colInfo.Name = "colInfo";
        // 
        // comboEdit
        // 
        resources.ApplyResources(this.comboEdit, "comboEdit");
        this.comboEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboEdit.Buttons"))))});
        this.comboEdit.Name = "comboEdit";
        // 
        // colChanName
        // 
        resources.ApplyResources(this.colChanName, "colChanName");
        this.colChanName.ColumnEdit = this.textEdit;
        this.colChanName.FieldName = "ChannelName";
        this.colChanName.Name = "colChanName";
        this.colChanName.SortMode = DevExpress.XtraGrid.ColumnSortMode.DisplayText;
        // 
        // textEdit
        // 
        resources.ApplyResources(this.textEdit, "textEdit");
        this.textEdit.Name = "textEdit";
        // 
        // cbErase
        // 
        resources.ApplyResources(this.cbErase, "cbErase");
        this.cbErase.Name = "cbErase";
        this.cbErase.UseVisualStyleBackColor = true;
        this.cbErase.CheckedChanged += new System.EventHandler(this.ValueChanged);
        // 
        // gbDataCap
        // 
        this.gbDataCap.Controls.Add(this.lblMbps);
        this.gbDataCap.Controls.Add(this.udDataCap);
        this.gbDataCap.Controls.Add(this.cbDataCap);
        resources.ApplyResources(this.gbDataCap, "gbDataCap");
        this.gbDataCap.Name = "gbDataCap";
        this.gbDataCap.TabStop = false;
        // 
        // lblMbps
        // 
        resources.ApplyResources(this.lblMbps, "lblMbps");
        this.lblMbps.Name = "lblMbps";
        // 
        // udDataCap
        // 
        this.udDataCap.DecimalPlaces = 1;
        resources.ApplyResources(this.udDataCap, "udDataCap");
        this.udDataCap.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
        this.udDataCap.Name = "udDataCap";
        this.udDataCap.Value = new decimal(new int[] { 1, 0, 0, 0 });
        this.udDataCap.ValueChanged += new System.EventHandler(this.ValueChanged);
        // 
        // cbDataCap
        // 
        resources.ApplyResources(this.cbDataCap, "cbDataCap");
        this.cbDataCap.Name = "cbDataCap";
        this.cbDataCap.UseVisualStyleBackColor = true;
        this.cbDataCap.CheckedChanged += new System.EventHandler(this.ValueChanged);
        // 
        // gbData
        // 
        this.gbData.Controls.Add(this.cbErase);
        resources.ApplyResources(this.gbData, "gbData");
        this.gbData.Name = "gbData";
        this.gbData.TabStop = false;
        // 
        // ControlDatOptions
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.gbInfo);
        this.Controls.Add(this.gbDataCap);
        this.Controls.Add(this.gbData);
        this.Name = "ControlDatOptions";
        this.gbInfo.ResumeLayout(false);
        this.gbInfo.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.udInfoModNr)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridInfoFields)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.viewInfoFields)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.spinEdit)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.comboEdit)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEdit)).EndInit();
        this.gbDataCap.ResumeLayout(false);
        this.gbDataCap.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.udDataCap)).EndInit();
        this.gbData.ResumeLayout(false);
        this.gbData.PerformLayout();
        this.ResumeLayout(false);
    }

    private System.Windows.Forms.GroupBox gbInfo;
    private System.Windows.Forms.NumericUpDown udInfoModNr;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.CheckBox cbInfoFields;
    private DevExpress.XtraGrid.GridControl gridInfoFields;
    private DevExpress.XtraGrid.Views.Grid.GridView viewInfoFields;
    private DevExpress.XtraGrid.Columns.GridColumn colChanNr;
    private DevExpress.XtraGrid.Columns.GridColumn colInfo;
    private DevExpress.XtraGrid.Columns.GridColumn colChanName;
    private System.Windows.Forms.TextBox tbInfoModName;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.CheckBox cbErase;
    private System.Windows.Forms.Button btnRemove;
    private System.Windows.Forms.Button btnAdd;
    /// <summary>
    /// The text editor serves channel names, and Update also puts it on the key column when no info
    /// keys are given.
    /// </summary>
    private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit textEdit;
    /// <summary>
    /// Limits edited channel numbers to whole values up to 2047.
    /// </summary>
    private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit spinEdit;
    /// <summary>
    /// Holds the filtered info keys that Update fills in, each item shown with the single info icon
    /// at index 0.
    /// </summary>
    private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox comboEdit;
    private System.Windows.Forms.ToolTip toolTip;
    private System.Windows.Forms.GroupBox gbDataCap;
    private System.Windows.Forms.Label lblMbps;
    /// <summary>
    /// Minimum is 0.1 MB/s with one decimal place. The maximum comes from resources, and Update
    /// clamps into that range.
    /// </summary>
    private System.Windows.Forms.NumericUpDown udDataCap;
    private System.Windows.Forms.CheckBox cbDataCap;
    private System.Windows.Forms.GroupBox gbData;

    #endregion
}
