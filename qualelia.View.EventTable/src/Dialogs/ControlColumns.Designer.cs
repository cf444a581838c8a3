namespace qualelia.View.EventTable.Dialogs
{
	partial class ControlColumns
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlColumns));
			this.textEditComment = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			this.repositoryItemTextEdit3 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			this.gbGeneral = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.udMinimumColumnWidth = new System.Windows.Forms.NumericUpDown();
			this.cbDisplayDate = new System.Windows.Forms.CheckBox();
			this.cbTwoDigitYears = new System.Windows.Forms.CheckBox();
			this.cbMilliSec = new System.Windows.Forms.CheckBox();
			this.gbStandard = new System.Windows.Forms.GroupBox();
			this.cbPath = new System.Windows.Forms.CheckBox();
			this.cbInfoUri = new System.Windows.Forms.CheckBox();
			this.cbMessage = new System.Windows.Forms.CheckBox();
			this.cbPriority = new System.Windows.Forms.CheckBox();
			this.cbStore = new System.Windows.Forms.CheckBox();
			this.cbFolder = new System.Windows.Forms.CheckBox();
			this.cbEvent = new System.Windows.Forms.CheckBox();
			this.cbStamp = new System.Windows.Forms.CheckBox();
			this.cbComment2 = new System.Windows.Forms.CheckBox();
			this.cbComment1 = new System.Windows.Forms.CheckBox();
			this.cbTrigger = new System.Windows.Forms.CheckBox();
			this.cbAck = new System.Windows.Forms.CheckBox();
			this.cbAckStamp = new System.Windows.Forms.CheckBox();
			this.cbAckOsUser = new System.Windows.Forms.CheckBox();
			this.cbAckHdUser = new System.Windows.Forms.CheckBox();
			this.cbAckClientUser = new System.Windows.Forms.CheckBox();
			this.cbAckComment = new System.Windows.Forms.CheckBox();
			this.gbAck = new System.Windows.Forms.GroupBox();
			this.gbNote = new System.Windows.Forms.GroupBox();
			this.cbNoteComment = new System.Windows.Forms.CheckBox();
			this.cbNoteFile = new System.Windows.Forms.CheckBox();
			this.gbFields = new System.Windows.Forms.GroupBox();
			this.cbFieldsDummy = new System.Windows.Forms.ComboBox();
			this.rbFieldsCustom = new System.Windows.Forms.RadioButton();
			this.rbFieldsAuto = new System.Windows.Forms.RadioButton();
			this.gbAckOptions = new System.Windows.Forms.GroupBox();
			this.cbAckAllow = new System.Windows.Forms.CheckBox();
			this.cbAckCommentInput = new System.Windows.Forms.CheckBox();
			this.lblAckComments = new System.Windows.Forms.Label();
			this.gridComment = new DevExpress.XtraGrid.GridControl();
			this.viewComment = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.colComment = new DevExpress.XtraGrid.Columns.GridColumn();
			this.pnlComment = new System.Windows.Forms.Panel();
			this.btnDown = new System.Windows.Forms.Button();
			this.btnUp = new System.Windows.Forms.Button();
			this.btnRemoveComment = new System.Windows.Forms.Button();
			this.cbAckCommentRequired = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.textEditComment)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit3)).BeginInit();
			this.gbGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udMinimumColumnWidth)).BeginInit();
			this.gbStandard.SuspendLayout();
			this.gbAck.SuspendLayout();
			this.gbNote.SuspendLayout();
			this.gbFields.SuspendLayout();
			this.gbAckOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridComment)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.viewComment)).BeginInit();
			this.pnlComment.SuspendLayout();
			this.SuspendLayout();
			// 
			// textEditComment
			// 
			resources.ApplyResources(this.textEditComment, "textEditComment");
			this.textEditComment.Name = "textEditComment";
			// 
			// repositoryItemTextEdit3
			// 
			resources.ApplyResources(this.repositoryItemTextEdit3, "repositoryItemTextEdit3");
			this.repositoryItemTextEdit3.Name = "repositoryItemTextEdit3";
			// 
			// gbGeneral
			// 
			this.gbGeneral.Controls.Add(this.label1);
			this.gbGeneral.Controls.Add(this.udMinimumColumnWidth);
			this.gbGeneral.Controls.Add(this.cbDisplayDate);
			this.gbGeneral.Controls.Add(this.cbTwoDigitYears);
			this.gbGeneral.Controls.Add(this.cbMilliSec);
			resources.ApplyResources(this.gbGeneral, "gbGeneral");
			this.gbGeneral.Name = "gbGeneral";
			this.gbGeneral.TabStop = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// udMinimumColumnWidth
			// 
			resources.ApplyResources(this.udMinimumColumnWidth, "udMinimumColumnWidth");
			this.udMinimumColumnWidth.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
			this.udMinimumColumnWidth.Minimum = new decimal(new int[] { 25, 0, 0, 0 });
			this.udMinimumColumnWidth.Name = "udMinimumColumnWidth";
			this.udMinimumColumnWidth.Value = new decimal(new int[] { 25, 0, 0, 0 });
			// 
			// cbDisplayDate
			// 
			resources.ApplyResources(this.cbDisplayDate, "cbDisplayDate");
			this.cbDisplayDate.Name = "cbDisplayDate";
			this.cbDisplayDate.UseVisualStyleBackColor = true;
			// 
			// cbTwoDigitYears
			// 
			resources.ApplyResources(this.cbTwoDigitYears, "cbTwoDigitYears");
			this.cbTwoDigitYears.Name = "cbTwoDigitYears";
			this.cbTwoDigitYears.UseVisualStyleBackColor = true;
			// 
			// cbMilliSec
			// 
			resources.ApplyResources(this.cbMilliSec, "cbMilliSec");
			this.cbMilliSec.Name = "cbMilliSec";
			this.cbMilliSec.UseVisualStyleBackColor = true;
			// 
			// gbStandard
			// 
			this.gbStandard.Controls.Add(this.cbPath);
			this.gbStandard.Controls.Add(this.cbInfoUri);
			this.gbStandard.Controls.Add(this.cbMessage);
			this.gbStandard.Controls.Add(this.cbPriority);
			this.gbStandard.Controls.Add(this.cbStore);
			this.gbStandard.Controls.Add(this.cbFolder);
			this.gbStandard.Controls.Add(this.cbEvent);
			this.gbStandard.Controls.Add(this.cbStamp);
			this.gbStandard.Controls.Add(this.cbComment2);
			this.gbStandard.Controls.Add(this.cbComment1);
			this.gbStandard.Controls.Add(this.cbTrigger);
			resources.ApplyResources(this.gbStandard, "gbStandard");
			this.gbStandard.Name = "gbStandard";
			this.gbStandard.TabStop = false;
			// 
			// cbPath
			// 
			resources.ApplyResources(this.cbPath, "cbPath");
			this.cbPath.Name = "cbPath";
			this.cbPath.UseVisualStyleBackColor = true;
			// 
			// cbInfoUri
			// 
			resources.ApplyResources(this.cbInfoUri, "cbInfoUri");
			this.cbInfoUri.Name = "cbInfoUri";
			this.cbInfoUri.UseVisualStyleBackColor = true;
			// 
			// cbMessage
			// 
			resources.ApplyResources(this.cbMessage, "cbMessage");
			this.cbMessage.Name = "cbMessage";
			this.cbMessage.UseVisualStyleBackColor = true;
			// 
			// cbPriority
			// 
			resources.ApplyResources(this.cbPriority, "cbPriority");
			this.cbPriority.Name = "cbPriority";
			this.cbPriority.UseVisualStyleBackColor = true;
			// 
			// cbStore
			// 
			resources.ApplyResources(this.cbStore, "cbStore");
			this.cbStore.Name = "cbStore";
			this.cbStore.UseVisualStyleBackColor = true;
			// 
			// cbFolder
			// 
			resources.ApplyResources(this.cbFolder, "cbFolder");
			this.cbFolder.Name = "cbFolder";
			this.cbFolder.UseVisualStyleBackColor = true;
			// 
			// cbEvent
			// 
			resources.ApplyResources(this.cbEvent, "cbEvent");
			this.cbEvent.Name = "cbEvent";
			this.cbEvent.UseVisualStyleBackColor = true;
			// 
			// cbStamp
			// 
			resources.ApplyResources(this.cbStamp, "cbStamp");
			this.cbStamp.Name = "cbStamp";
			this.cbStamp.UseVisualStyleBackColor = true;
			// 
			// cbComment2
			// 
			resources.ApplyResources(this.cbComment2, "cbComment2");
			this.cbComment2.Name = "cbComment2";
			this.cbComment2.UseVisualStyleBackColor = true;
			// 
			// cbComment1
			// 
			resources.ApplyResources(this.cbComment1, "cbComment1");
			this.cbComment1.Name = "cbComment1";
			this.cbComment1.UseVisualStyleBackColor = true;
			// 
			// cbTrigger
			// 
			resources.ApplyResources(this.cbTrigger, "cbTrigger");
			this.cbTrigger.Name = "cbTrigger";
			this.cbTrigger.UseVisualStyleBackColor = true;
			// 
			// cbAck
			// 
			resources.ApplyResources(this.cbAck, "cbAck");
			this.cbAck.Name = "cbAck";
			this.cbAck.UseVisualStyleBackColor = true;
			// 
			// cbAckStamp
			// 
			resources.ApplyResources(this.cbAckStamp, "cbAckStamp");
			this.cbAckStamp.Name = "cbAckStamp";
			this.cbAckStamp.UseVisualStyleBackColor = true;
			// 
			// cbAckOsUser
			// 
			resources.ApplyResources(this.cbAckOsUser, "cbAckOsUser");
			this.cbAckOsUser.Name = "cbAckOsUser";
			this.cbAckOsUser.UseVisualStyleBackColor = true;
			// 
			// cbAckHdUser
			// 
			resources.ApplyResources(this.cbAckHdUser, "cbAckHdUser");
			this.cbAckHdUser.Name = "cbAckHdUser";
			this.cbAckHdUser.UseVisualStyleBackColor = true;
			// 
			// cbAckClientUser
			// 
			resources.ApplyResources(this.cbAckClientUser, "cbAckClientUser");
			this.cbAckClientUser.Name = "cbAckClientUser";
			this.cbAckClientUser.UseVisualStyleBackColor = true;
			// 
			// cbAckComment
			// 
			resources.ApplyResources(this.cbAckComment, "cbAckComment");
			this.cbAckComment.Name = "cbAckComment";
			this.cbAckComment.UseVisualStyleBackColor = true;
			// 
			// gbAck
			// 
			this.gbAck.Controls.Add(this.cbAck);
			this.gbAck.Controls.Add(this.cbAckOsUser);
			this.gbAck.Controls.Add(this.cbAckHdUser);
			this.gbAck.Controls.Add(this.cbAckComment);
			this.gbAck.Controls.Add(this.cbAckClientUser);
			this.gbAck.Controls.Add(this.cbAckStamp);
			resources.ApplyResources(this.gbAck, "gbAck");
			this.gbAck.Name = "gbAck";
			this.gbAck.TabStop = false;
			// 
			// gbNote
			// 
			this.gbNote.Controls.Add(this.cbNoteComment);
			this.gbNote.Controls.Add(this.cbNoteFile);
			resources.ApplyResources(this.gbNote, "gbNote");
			this.gbNote.Name = "gbNote";
			this.gbNote.TabStop = false;
			// 
			// cbNoteComment
			// 
			resources.ApplyResources(this.cbNoteComment, "cbNoteComment");
			this.cbNoteComment.Name = "cbNoteComment";
			this.cbNoteComment.UseVisualStyleBackColor = true;
			// 
			// cbNoteFile
			// 
			resources.ApplyResources(this.cbNoteFile, "cbNoteFile");
			this.cbNoteFile.Name = "cbNoteFile";
			this.cbNoteFile.UseVisualStyleBackColor = true;
			// 
			// gbFields
			// 
			this.gbFields.Controls.Add(this.cbFieldsDummy);
			this.gbFields.Controls.Add(this.rbFieldsCustom);
			this.gbFields.Controls.Add(this.rbFieldsAuto);
			resources.ApplyResources(this.gbFields, "gbFields");
			this.gbFields.Name = "gbFields";
			this.gbFields.TabStop = false;
			// 
			// cbFieldsDummy
			// 
			resources.ApplyResources(this.cbFieldsDummy, "cbFieldsDummy");
			this.cbFieldsDummy.FormattingEnabled = true;
			this.cbFieldsDummy.Name = "cbFieldsDummy";
			// 
			// rbFieldsCustom
			// 
			resources.ApplyResources(this.rbFieldsCustom, "rbFieldsCustom");
			this.rbFieldsCustom.Name = "rbFieldsCustom";
			this.rbFieldsCustom.UseVisualStyleBackColor = true;
			this.rbFieldsCustom.CheckedChanged += new System.EventHandler(this.rbFields_CheckedChanged);
			// 
			// rbFieldsAuto
			// 
			resources.ApplyResources(this.rbFieldsAuto, "rbFieldsAuto");
			this.rbFieldsAuto.Checked = true;
			this.rbFieldsAuto.Name = "rbFieldsAuto";
			this.rbFieldsAuto.TabStop = true;
			this.rbFieldsAuto.UseVisualStyleBackColor = true;
			this.rbFieldsAuto.CheckedChanged += new System.EventHandler(this.rbFields_CheckedChanged);
			// 
			// gbAckOptions
			// 
			this.gbAckOptions.Controls.Add(this.cbAckAllow);
			this.gbAckOptions.Controls.Add(this.cbAckCommentInput);
			this.gbAckOptions.Controls.Add(this.lblAckComments);
			this.gbAckOptions.Controls.Add(this.gridComment);
			this.gbAckOptions.Controls.Add(this.pnlComment);
			this.gbAckOptions.Controls.Add(this.cbAckCommentRequired);
			resources.ApplyResources(this.gbAckOptions, "gbAckOptions");
			this.gbAckOptions.Name = "gbAckOptions";
			this.gbAckOptions.TabStop = false;
			// 
			// cbAckAllow
			// 
			resources.ApplyResources(this.cbAckAllow, "cbAckAllow");
			this.cbAckAllow.Checked = true;
			this.cbAckAllow.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbAckAllow.Name = "cbAckAllow";
			this.cbAckAllow.UseVisualStyleBackColor = true;
			this.cbAckAllow.CheckedChanged += new System.EventHandler(this.cbAckAllow_CheckedChanged);
			// 
			// cbAckCommentInput
			// 
			resources.ApplyResources(this.cbAckCommentInput, "cbAckCommentInput");
			this.cbAckCommentInput.Checked = true;
			this.cbAckCommentInput.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbAckCommentInput.Name = "cbAckCommentInput";
			this.cbAckCommentInput.UseVisualStyleBackColor = true;
			// 
			// lblAckComments
			// 
			resources.ApplyResources(this.lblAckComments, "lblAckComments");
			this.lblAckComments.Name = "lblAckComments";
			// 
			// gridComment
			// 
			resources.ApplyResources(this.gridComment, "gridComment");
			this.gridComment.MainView = this.viewComment;
			this.gridComment.Name = "gridComment";
			this.gridComment.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.viewComment });
			// 
			// viewComment
			// 
			this.viewComment.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { this.colComment });
			this.viewComment.GridControl = this.gridComment;
			this.viewComment.Name = "viewComment";
			this.viewComment.OptionsBehavior.AutoPopulateColumns = false;
			this.viewComment.OptionsCustomization.AllowColumnMoving = false;
			this.viewComment.OptionsCustomization.AllowFilter = false;
			this.viewComment.OptionsCustomization.AllowGroup = false;
			this.viewComment.OptionsCustomization.AllowSort = false;
			this.viewComment.OptionsDetail.AllowZoomDetail = false;
			this.viewComment.OptionsDetail.EnableMasterViewMode = false;
			this.viewComment.OptionsDetail.ShowDetailTabs = false;
			this.viewComment.OptionsDetail.SmartDetailExpand = false;
			this.viewComment.OptionsFilter.AllowColumnMRUFilterList = false;
			this.viewComment.OptionsFilter.AllowFilterEditor = false;
			this.viewComment.OptionsFilter.AllowMRUFilterList = false;
			this.viewComment.OptionsHint.ShowCellHints = false;
			this.viewComment.OptionsHint.ShowColumnHeaderHints = false;
			this.viewComment.OptionsMenu.EnableColumnMenu = false;
			this.viewComment.OptionsMenu.EnableFooterMenu = false;
			this.viewComment.OptionsMenu.EnableGroupPanelMenu = false;
			this.viewComment.OptionsNavigation.AutoFocusNewRow = true;
			this.viewComment.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.viewComment.OptionsSelection.EnableAppearanceFocusedRow = false;
			this.viewComment.OptionsSelection.EnableAppearanceHideSelection = false;
			this.viewComment.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
			this.viewComment.OptionsView.ShowColumnHeaders = false;
			this.viewComment.OptionsView.ShowGroupPanel = false;
			this.viewComment.OptionsView.ShowPreviewRowLines = DevExpress.Utils.DefaultBoolean.False;
			this.viewComment.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.view_FocusedRowChanged);
			this.viewComment.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.view_CellValueChanged);
			// 
			// colComment
			// 
			resources.ApplyResources(this.colComment, "colComment");
			this.colComment.ColumnEdit = this.textEditComment;
			this.colComment.FieldName = "Value";
			this.colComment.Name = "colComment";
			this.colComment.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
			// 
			// pnlComment
			// 
			resources.ApplyResources(this.pnlComment, "pnlComment");
			this.pnlComment.Controls.Add(this.btnDown);
			this.pnlComment.Controls.Add(this.btnUp);
			this.pnlComment.Controls.Add(this.btnRemoveComment);
			this.pnlComment.Name = "pnlComment";
			// 
			// btnDown
			// 
			resources.ApplyResources(this.btnDown, "btnDown");
			this.btnDown.Name = "btnDown";
			this.btnDown.UseVisualStyleBackColor = true;
			this.btnDown.Click += new System.EventHandler(this.btnUpDown_Click);
			// 
			// btnUp
			// 
			resources.ApplyResources(this.btnUp, "btnUp");
			this.btnUp.Name = "btnUp";
			this.btnUp.UseVisualStyleBackColor = true;
			this.btnUp.Click += new System.EventHandler(this.btnUpDown_Click);
			// 
			// btnRemoveComment
			// 
			resources.ApplyResources(this.btnRemoveComment, "btnRemoveComment");
			this.btnRemoveComment.Name = "btnRemoveComment";
			this.btnRemoveComment.UseVisualStyleBackColor = true;
			this.btnRemoveComment.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// cbAckCommentRequired
			// 
			resources.ApplyResources(this.cbAckCommentRequired, "cbAckCommentRequired");
			this.cbAckCommentRequired.Name = "cbAckCommentRequired";
			this.cbAckCommentRequired.UseVisualStyleBackColor = true;
			// 
			// ControlColumns
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.gbAckOptions);
			this.Controls.Add(this.gbFields);
			this.Controls.Add(this.gbNote);
			this.Controls.Add(this.gbAck);
			this.Controls.Add(this.gbStandard);
			this.Controls.Add(this.gbGeneral);
			this.Name = "ControlColumns";
			((System.ComponentModel.ISupportInitialize)(this.textEditComment)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit3)).EndInit();
			this.gbGeneral.ResumeLayout(false);
			this.gbGeneral.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udMinimumColumnWidth)).EndInit();
			this.gbStandard.ResumeLayout(false);
			this.gbStandard.PerformLayout();
			this.gbAck.ResumeLayout(false);
			this.gbAck.PerformLayout();
			this.gbNote.ResumeLayout(false);
			this.gbNote.PerformLayout();
			this.gbFields.ResumeLayout(false);
			this.gbFields.PerformLayout();
			this.gbAckOptions.ResumeLayout(false);
			this.gbAckOptions.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridComment)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.viewComment)).EndInit();
			this.pnlComment.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.GroupBox gbGeneral;
		private System.Windows.Forms.GroupBox gbStandard;
		private System.Windows.Forms.CheckBox cbMessage;
		private System.Windows.Forms.CheckBox cbPriority;
		private System.Windows.Forms.CheckBox cbStore;
		private System.Windows.Forms.CheckBox cbAck;
		private System.Windows.Forms.CheckBox cbFolder;
		private System.Windows.Forms.CheckBox cbEvent;
		private System.Windows.Forms.CheckBox cbStamp;
		private System.Windows.Forms.CheckBox cbComment2;
		private System.Windows.Forms.CheckBox cbComment1;
		private System.Windows.Forms.CheckBox cbTrigger;
		private System.Windows.Forms.CheckBox cbAckComment;
		private System.Windows.Forms.CheckBox cbAckClientUser;
		private System.Windows.Forms.CheckBox cbAckHdUser;
		private System.Windows.Forms.CheckBox cbAckOsUser;
		private System.Windows.Forms.CheckBox cbAckStamp;
		private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit3;
		private System.Windows.Forms.GroupBox gbAck;
		private System.Windows.Forms.GroupBox gbNote;
		private System.Windows.Forms.CheckBox cbNoteComment;
		private System.Windows.Forms.CheckBox cbNoteFile;
		private System.Windows.Forms.CheckBox cbDisplayDate;
		private System.Windows.Forms.CheckBox cbTwoDigitYears;
		private System.Windows.Forms.CheckBox cbMilliSec;
		private System.Windows.Forms.GroupBox gbFields;
		private System.Windows.Forms.ComboBox cbFieldsDummy;
		private System.Windows.Forms.RadioButton rbFieldsCustom;
		private System.Windows.Forms.RadioButton rbFieldsAuto;
		private System.Windows.Forms.GroupBox gbAckOptions;
		private System.Windows.Forms.CheckBox cbAckAllow;
		private System.Windows.Forms.CheckBox cbAckCommentInput;
		private System.Windows.Forms.Label lblAckComments;
		private DevExpress.XtraGrid.GridControl gridComment;
		private DevExpress.XtraGrid.Views.Grid.GridView viewComment;
		private DevExpress.XtraGrid.Columns.GridColumn colComment;
		private System.Windows.Forms.Panel pnlComment;
		private System.Windows.Forms.Button btnDown;
		private System.Windows.Forms.Button btnUp;
		private System.Windows.Forms.Button btnRemoveComment;
		private System.Windows.Forms.CheckBox cbAckCommentRequired;
		private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit textEditComment;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown udMinimumColumnWidth;
		private System.Windows.Forms.CheckBox cbInfoUri;
		private System.Windows.Forms.CheckBox cbPath;
	}
}
