namespace qualelia.View.TimePeriodsTable.Dialogs
{
    partial class VisualsSettingsControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VisualsSettingsControl));
            this.gbGeneral = new System.Windows.Forms.GroupBox();
            this.cbSelectedRowDisplayStyleDummy = new System.Windows.Forms.ComboBox();
            this.lblSelectedRowDisplayStyle = new System.Windows.Forms.Label();
            this.btnForeColor = new qualelia.View.Utility.ButtonColorEdit();
            this.label1 = new System.Windows.Forms.Label();
            this.tbFont = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.btnGridColor = new qualelia.View.Utility.ButtonColorEdit();
            this.label4 = new System.Windows.Forms.Label();
            this.btnBackColor = new qualelia.View.Utility.ButtonColorEdit();
            this.label2 = new System.Windows.Forms.Label();
            this.gbRowStyles = new System.Windows.Forms.GroupBox();
            this.gridControl = new DevExpress.XtraGrid.GridControl();
            this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colRule = new DevExpress.XtraGrid.Columns.GridColumn();
            this.buttonEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.colBackground = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colorEdit = new qualelia.View.Utility.RepositoryItemButtonColorPickEdit();
            this.colForeground = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colBold = new DevExpress.XtraGrid.Columns.GridColumn();
            this.checkEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.colItalic = new DevExpress.XtraGrid.Columns.GridColumn();
            this.btnUp = new System.Windows.Forms.Button();
            this.btnDown = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.gbGeneral.SuspendLayout();
            this.gbRowStyles.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.colorEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit)).BeginInit();
            this.SuspendLayout();
            // 
            // gbGeneral
            // 
            resources.ApplyResources(this.gbGeneral, "gbGeneral");
            this.gbGeneral.Controls.Add(this.cbSelectedRowDisplayStyleDummy);
            this.gbGeneral.Controls.Add(this.lblSelectedRowDisplayStyle);
            this.gbGeneral.Controls.Add(this.btnForeColor);
            this.gbGeneral.Controls.Add(this.label1);
            this.gbGeneral.Controls.Add(this.tbFont);
            this.gbGeneral.Controls.Add(this.label7);
            this.gbGeneral.Controls.Add(this.btnGridColor);
            this.gbGeneral.Controls.Add(this.label4);
            this.gbGeneral.Controls.Add(this.btnBackColor);
            this.gbGeneral.Controls.Add(this.label2);
            this.gbGeneral.Name = "gbGeneral";
            this.gbGeneral.TabStop = false;
            // 
            // cbSelectedRowDisplayStyleDummy
            // 
            resources.ApplyResources(this.cbSelectedRowDisplayStyleDummy, "cbSelectedRowDisplayStyleDummy");
            this.cbSelectedRowDisplayStyleDummy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSelectedRowDisplayStyleDummy.FormattingEnabled = true;
            this.cbSelectedRowDisplayStyleDummy.Name = "cbSelectedRowDisplayStyleDummy";
            // 
            // lblSelectedRowDisplayStyle
            // 
            resources.ApplyResources(this.lblSelectedRowDisplayStyle, "lblSelectedRowDisplayStyle");
            this.lblSelectedRowDisplayStyle.Name = "lblSelectedRowDisplayStyle";
            // 
            // btnForeColor
            // 
            this.btnForeColor.AllowTransparant = false;
            this.btnForeColor.DifferentColors = false;
            resources.ApplyResources(this.btnForeColor, "btnForeColor");
            this.btnForeColor.Name = "btnForeColor";
            this.btnForeColor.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnForeColor.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tbFont
            // 
            resources.ApplyResources(this.tbFont, "tbFont");
            this.tbFont.Name = "tbFont";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // btnGridColor
            // 
            this.btnGridColor.AllowTransparant = false;
            this.btnGridColor.DifferentColors = false;
            resources.ApplyResources(this.btnGridColor, "btnGridColor");
            this.btnGridColor.Name = "btnGridColor";
            this.btnGridColor.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnGridColor.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // btnBackColor
            // 
            this.btnBackColor.AllowTransparant = false;
            this.btnBackColor.DifferentColors = false;
            resources.ApplyResources(this.btnBackColor, "btnBackColor");
            this.btnBackColor.Name = "btnBackColor";
            this.btnBackColor.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnBackColor.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // gbRowStyles
            // 
            resources.ApplyResources(this.gbRowStyles, "gbRowStyles");
            this.gbRowStyles.Controls.Add(this.gridControl);
            this.gbRowStyles.Controls.Add(this.btnUp);
            this.gbRowStyles.Controls.Add(this.btnDown);
            this.gbRowStyles.Controls.Add(this.btnRemove);
            this.gbRowStyles.Controls.Add(this.btnAdd);
            this.gbRowStyles.Name = "gbRowStyles";
            this.gbRowStyles.TabStop = false;
            // 
            // gridControl
            // 
            resources.ApplyResources(this.gridControl, "gridControl");
            this.gridControl.MainView = this.gridView;
            this.gridControl.Name = "gridControl";
            this.gridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.colorEdit,
            this.checkEdit,
            this.buttonEdit});
            this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});
            // 
            // gridView
            // 
            this.gridView.Appearance.FocusedCell.BackColor = System.Drawing.SystemColors.Highlight;
            this.gridView.Appearance.FocusedCell.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.gridView.Appearance.FocusedCell.Options.UseBackColor = true;
            this.gridView.Appearance.FocusedCell.Options.UseForeColor = true;
            this.gridView.Appearance.FocusedRow.BackColor = System.Drawing.SystemColors.Highlight;
            this.gridView.Appearance.FocusedRow.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.gridView.Appearance.FocusedRow.Options.UseBackColor = true;
            this.gridView.Appearance.FocusedRow.Options.UseForeColor = true;
            this.gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colRule,
            this.colBackground,
            this.colForeground,
            this.colBold,
            this.colItalic});
            this.gridView.GridControl = this.gridControl;
            this.gridView.Name = "gridView";
            this.gridView.OptionsCustomization.AllowColumnMoving = false;
            this.gridView.OptionsCustomization.AllowFilter = false;
            this.gridView.OptionsCustomization.AllowGroup = false;
            this.gridView.OptionsCustomization.AllowSort = false;
            this.gridView.OptionsDetail.EnableMasterViewMode = false;
            this.gridView.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gridView.OptionsFilter.AllowFilterEditor = false;
            this.gridView.OptionsFilter.AllowMRUFilterList = false;
            this.gridView.OptionsHint.ShowCellHints = false;
            this.gridView.OptionsMenu.EnableColumnMenu = false;
            this.gridView.OptionsMenu.EnableFooterMenu = false;
            this.gridView.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridView.OptionsSelection.EnableAppearanceHideSelection = false;
            this.gridView.OptionsSelection.UseIndicatorForSelection = false;
            this.gridView.OptionsView.ShowGroupPanel = false;
            this.gridView.OptionsView.ShowIndicator = false;
            this.gridView.CustomDrawEmptyForeground += new DevExpress.XtraGrid.Views.Base.CustomDrawEventHandler(this.gridView_CustomDrawEmptyForeground);
            this.gridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridView_FocusedRowChanged);
            // 
            // colRule
            // 
            resources.ApplyResources(this.colRule, "colRule");
            this.colRule.ColumnEdit = this.buttonEdit;
            this.colRule.FieldName = "DisplayName";
            this.colRule.Name = "colRule";
            // 
            // buttonEdit
            // 
            resources.ApplyResources(this.buttonEdit, "buttonEdit");
            this.buttonEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.buttonEdit.ButtonPressed += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.buttonEdit_ButtonPressed);
            this.buttonEdit.DoubleClick += new System.EventHandler(this.buttonEdit_DoubleClick);
            // 
            // colBackground
            // 
            resources.ApplyResources(this.colBackground, "colBackground");
            this.colBackground.ColumnEdit = this.colorEdit;
            this.colBackground.FieldName = "BackgroundColor";
            this.colBackground.Name = "colBackground";
            // 
            // colorEdit
            // 
            resources.ApplyResources(this.colorEdit, "colorEdit");
            this.colorEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.colorEdit.Name = "colorEdit";
            // 
            // colForeground
            // 
            resources.ApplyResources(this.colForeground, "colForeground");
            this.colForeground.ColumnEdit = this.colorEdit;
            this.colForeground.FieldName = "ForegroundColor";
            this.colForeground.Name = "colForeground";
            // 
            // colBold
            // 
            resources.ApplyResources(this.colBold, "colBold");
            this.colBold.ColumnEdit = this.checkEdit;
            this.colBold.FieldName = "Bold";
            this.colBold.Name = "colBold";
            // 
            // checkEdit
            // 
            resources.ApplyResources(this.checkEdit, "checkEdit");
            this.checkEdit.Name = "checkEdit";
            // 
            // colItalic
            // 
            resources.ApplyResources(this.colItalic, "colItalic");
            this.colItalic.ColumnEdit = this.checkEdit;
            this.colItalic.FieldName = "Italic";
            this.colItalic.Name = "colItalic";
            // 
            // btnUp
            // 
            resources.ApplyResources(this.btnUp, "btnUp");
            this.btnUp.Name = "btnUp";
            this.toolTip.SetToolTip(this.btnUp, resources.GetString("btnUp.ToolTip"));
            this.btnUp.UseVisualStyleBackColor = true;
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // btnDown
            // 
            resources.ApplyResources(this.btnDown, "btnDown");
            this.btnDown.Name = "btnDown";
            this.toolTip.SetToolTip(this.btnDown, resources.GetString("btnDown.ToolTip"));
            this.btnDown.UseVisualStyleBackColor = true;
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // btnRemove
            // 
            resources.ApplyResources(this.btnRemove, "btnRemove");
            this.btnRemove.Name = "btnRemove";
            this.toolTip.SetToolTip(this.btnRemove, resources.GetString("btnRemove.ToolTip"));
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnAdd
            // 
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.Name = "btnAdd";
            this.toolTip.SetToolTip(this.btnAdd, resources.GetString("btnAdd.ToolTip"));
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // VisualsSettingsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbRowStyles);
            this.Controls.Add(this.gbGeneral);
            this.Name = "VisualsSettingsControl";
            this.gbGeneral.ResumeLayout(false);
            this.gbGeneral.PerformLayout();
            this.gbRowStyles.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.colorEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gbGeneral;
        private View.Utility.ButtonColorEdit btnForeColor;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbFont;
        private System.Windows.Forms.Label label7;
        private View.Utility.ButtonColorEdit btnGridColor;
        private System.Windows.Forms.Label label4;
        private View.Utility.ButtonColorEdit btnBackColor;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox gbRowStyles;
        private System.Windows.Forms.Button btnUp;
        private System.Windows.Forms.Button btnDown;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.Button btnAdd;
        private DevExpress.XtraGrid.GridControl gridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView;
        private DevExpress.XtraGrid.Columns.GridColumn colRule;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit buttonEdit;
        private DevExpress.XtraGrid.Columns.GridColumn colBackground;
        private View.Utility.RepositoryItemButtonColorPickEdit colorEdit;
        private DevExpress.XtraGrid.Columns.GridColumn colForeground;
        private DevExpress.XtraGrid.Columns.GridColumn colBold;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit checkEdit;
        private DevExpress.XtraGrid.Columns.GridColumn colItalic;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ComboBox cbSelectedRowDisplayStyleDummy;
        private System.Windows.Forms.Label lblSelectedRowDisplayStyle;
    }
}
