/*
 * Edits a list of outgoing mail accounts in WinForms. A DevExpress grid lists the accounts from an
 * IMailDataSource, and the panel beside it edits the focused account. LoadDataSource binds the
 * source's account list and focuses its default account. On each focus change, the form's values
 * are first written back into previousSettings and the newly focused account is then loaded, so
 * the form edits one account object at a time. SaveDataSource flushes the last edits and repairs
 * the default account. The credential test goes out to the host through events, and Finished and
 * Report bring results back, marshalling to the UI thread when needed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.Base;
using qualelia.Logging;
using qualelia.Mail.Common;
using qualelia.Mail.Forms.Components;
using Icons.Gui.Standard;

namespace qualelia.Mail.Forms
{
    public class EmailAccountsCtrl : System.Windows.Forms.UserControl, IGarroVikCallback
    {
        // empty constructor needed for Visual Studio designer
        public EmailAccountsCtrl()
        {
            // Must run first: every control used below, including tbServerPassDummy and
            // colAccountName, is created here.
            InitializeComponent();
            InitializeControlIcons();

            //inflate comboboxes, which couldn't be done in Designer because of MultiLanguage
            cbConnSecurity.Items.AddRange(new object[] {
                Properties.Resources.None, 
                "STARTTLS", 
                "TLS" });
            cbAuthMethod.Items.AddRange(new object[] {
                Properties.Resources.None,
                Properties.Resources.strAuto,
                Properties.Resources.strRequired });
            cbProvider.Items.AddRange(new object[]
            {
                Properties.Resources.ProviderOther,
                "Microsoft Exchange Online"
            });

            // Copy and Remove stay disabled until FocusedAccountChanged sees a focused row.
            btnCopy.Enabled = false;
            btnRemove.Enabled = false;

            // Swaps the designer's plain text box for a MailPasswordEdit; all password reads and
            // writes go through tbServerPass, never the dummy.
            tbServerPass = MailPasswordEdit.ReplaceControl(tbServerPassDummy);       
            // Bold variant of the name column's font, used by gvAccounts_CustomDrawCell for the
            // default account; owned by this control and released in Dispose.
            boldFont = new Font(colAccountName.AppearanceCell.Font, System.Drawing.FontStyle.Bold);
            // Keeps the localized caption so Finished can restore it after the button has shown
            // the abort text during a test.
            btTestSmtpServerCredentialsText = btTestSmtpServerCredentials.Text;
        }

        #region Variables

        private readonly MailPasswordEdit tbServerPass;
        public qualelia.Mail.Common.IMailDataSource AccountSettings => itf;

        public event EventHandler<RemovingAccountEventArgs> RemovingAccount;

        private System.Windows.Forms.Label lbAccName;
        private System.Windows.Forms.Label lbSenderAddress;
        private System.Windows.Forms.Label lbSenderName;

        /// <summary>
        /// Gets or sets a value indicating whether [default account checkbox visible].
        /// </summary>
        /// <value><c>true</c> if [default account checkbox visible]; otherwise, <c>false</c>.</value>
        public bool DefaultAccountCheckboxVisible
        {
            get { return this.ckDefault.Visible; }
            set { this.ckDefault.Visible = value; }
        }


        private System.Windows.Forms.TextBox tbSenderName;
        /// <summary>
        /// BindingList wrapped around itf.AccountList, so rows added or removed through the grid
        /// buttons change that list directly.
        /// </summary>
        private System.ComponentModel.BindingList<EmailAccountSettings> settingsList;
        private System.Windows.Forms.GroupBox gbServer;
        private System.Windows.Forms.TextBox tbServerPassDummy;
        private System.Windows.Forms.NumericUpDown numServerPort;
        private System.Windows.Forms.Label lbUsername;
        private System.Windows.Forms.Label lbPassword;
        private System.Windows.Forms.TextBox tbServerUser;
        private System.Windows.Forms.Label lbHostname;
        private System.Windows.Forms.Label lbPort;
        private System.Windows.Forms.TextBox tbServerName;
        private System.Windows.Forms.TextBox tbAccountName;
        private System.Windows.Forms.GroupBox gbSender;
        private System.Windows.Forms.TextBox tbSenderEmail;
        private System.Windows.Forms.Label lbAccountList;
        private System.Windows.Forms.Button btnCopy;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.CheckBox ckDefault;
        private System.Windows.Forms.Label lbSeconds;
        private System.Windows.Forms.NumericUpDown numTimeOut;
        private System.Windows.Forms.Label lbTimeOut;
        private System.Windows.Forms.SplitContainer accountsContainer;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cbConnSecurity;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cbAuthMethod;
        /// <summary>
        /// The account whose values the form currently shows; it is the target that
        /// SaveCurrentSettings writes into when focus moves or data is saved.
        /// </summary>
        private EmailAccountSettings previousSettings = null;
        /// <summary>
        /// Set while fields are filled from code so that change handlers guarded by it do not react
        /// to those assignments.
        /// </summary>
        private bool ignoreChange = false;
        protected IMailDataSource itf = null;
        private System.Windows.Forms.CheckBox ckProtocolLogging;
        private System.Windows.Forms.Button btOpenLog;
        private Font boldFont;
        private System.Windows.Forms.CheckBox ckDisableCertRevocCheck;
        private System.Windows.Forms.Button btTestSmtpServerCredentials;
        private RichTextBoxEx tbStatus;
        private System.Windows.Forms.Label lbProvider;
        private System.Windows.Forms.ComboBox cbProvider;
        private DevExpress.XtraGrid.GridControl gcAccounts;
        private DevExpress.XtraGrid.Views.Grid.GridView gvAccounts;
        private DevExpress.XtraGrid.Columns.GridColumn colEnabled;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private DevExpress.XtraGrid.Columns.GridColumn colAccountName;
        /// <summary>
        /// True from the click that starts a credential test until Finished runs; while true, the
        /// test button acts as a cancel button.
        /// </summary>
        private bool testingSmtpServerCredentials;
        private readonly string btTestSmtpServerCredentialsText;

        #endregion


        private void InitializeControlIcons()
        {
            btnAdd.Image = Images.Plus(16);
            btnCopy.Image = Images.Copy(16);
            btnRemove.Image = Images.Delete(16);
        }

        /// <summary>
        /// Builds the controls and wires their handlers; texts and layout come from resources, the
        /// timeout spinner allows 1 to 30 seconds (starting at 10), and the port spinner allows 1
        /// to 65535 (starting at 25).
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(qualelia.Mail.Forms.EmailAccountsCtrl));
            this.accountsContainer = new System.Windows.Forms.SplitContainer();
            this.gcAccounts = new DevExpress.XtraGrid.GridControl();
            this.gvAccounts = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colEnabled = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.colAccountName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.lbAccountList = new System.Windows.Forms.Label();
            this.btnCopy = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.ckDisableCertRevocCheck = new System.Windows.Forms.CheckBox();
            this.tbStatus = new qualelia.Mail.Forms.Components.RichTextBoxEx();
            this.btOpenLog = new System.Windows.Forms.Button();
            this.ckProtocolLogging = new System.Windows.Forms.CheckBox();
            this.gbServer = new System.Windows.Forms.GroupBox();
            this.cbProvider = new System.Windows.Forms.ComboBox();
            this.lbProvider = new System.Windows.Forms.Label();
            this.btTestSmtpServerCredentials = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.cbAuthMethod = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbConnSecurity = new System.Windows.Forms.ComboBox();
            this.lbSeconds = new System.Windows.Forms.Label();
            this.numTimeOut = new System.Windows.Forms.NumericUpDown();
            this.lbTimeOut = new System.Windows.Forms.Label();
            this.numServerPort = new System.Windows.Forms.NumericUpDown();
            this.tbServerPassDummy = new System.Windows.Forms.TextBox();
            this.lbUsername = new System.Windows.Forms.Label();
            this.lbPassword = new System.Windows.Forms.Label();
            this.tbServerUser = new System.Windows.Forms.TextBox();
            this.lbHostname = new System.Windows.Forms.Label();
            this.lbPort = new System.Windows.Forms.Label();
            this.tbServerName = new System.Windows.Forms.TextBox();
            this.ckDefault = new System.Windows.Forms.CheckBox();
            this.lbAccName = new System.Windows.Forms.Label();
            this.gbSender = new System.Windows.Forms.GroupBox();
            this.tbSenderEmail = new System.Windows.Forms.TextBox();
            this.lbSenderName = new System.Windows.Forms.Label();
            this.lbSenderAddress = new System.Windows.Forms.Label();
            this.tbSenderName = new System.Windows.Forms.TextBox();
            this.tbAccountName = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.accountsContainer)).BeginInit();
            this.accountsContainer.Panel1.SuspendLayout();
            this.accountsContainer.Panel2.SuspendLayout();
            this.accountsContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gcAccounts)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvAccounts)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            this.gbServer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numTimeOut)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numServerPort)).BeginInit();
            this.gbSender.SuspendLayout();
            this.SuspendLayout();
            // 
            // accountsContainer
            // 
            resources.ApplyResources(this.accountsContainer, "accountsContainer");
            this.accountsContainer.Name = "accountsContainer";
            // 
            // accountsContainer.Panel1
            // 
            this.accountsContainer.Panel1.Controls.Add(this.gcAccounts);
            this.accountsContainer.Panel1.Controls.Add(this.lbAccountList);
            this.accountsContainer.Panel1.Controls.Add(this.btnCopy);
            this.accountsContainer.Panel1.Controls.Add(this.btnAdd);
            this.accountsContainer.Panel1.Controls.Add(this.btnRemove);
            // 
            // accountsContainer.Panel2
            // 
            this.accountsContainer.Panel2.Controls.Add(this.ckDisableCertRevocCheck);
            this.accountsContainer.Panel2.Controls.Add(this.tbStatus);
            this.accountsContainer.Panel2.Controls.Add(this.btOpenLog);
            this.accountsContainer.Panel2.Controls.Add(this.ckProtocolLogging);
            this.accountsContainer.Panel2.Controls.Add(this.gbServer);
            this.accountsContainer.Panel2.Controls.Add(this.ckDefault);
            this.accountsContainer.Panel2.Controls.Add(this.lbAccName);
            this.accountsContainer.Panel2.Controls.Add(this.gbSender);
            this.accountsContainer.Panel2.Controls.Add(this.tbAccountName);
            // 
            // gcAccounts
            // 
            resources.ApplyResources(this.gcAccounts, "gcAccounts");
            this.gcAccounts.MainView = this.gvAccounts;
            this.gcAccounts.Name = "gcAccounts";
            this.gcAccounts.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemCheckEdit1});
            this.gcAccounts.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvAccounts});
            // 
            // gvAccounts
            // 
            this.gvAccounts.Appearance.FocusedRow.BackColor = System.Drawing.SystemColors.Highlight;
            this.gvAccounts.Appearance.FocusedRow.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.gvAccounts.Appearance.FocusedRow.Options.UseBackColor = true;
            this.gvAccounts.Appearance.FocusedRow.Options.UseForeColor = true;
            this.gvAccounts.Appearance.SelectedRow.BackColor = System.Drawing.SystemColors.Highlight;
            this.gvAccounts.Appearance.SelectedRow.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.gvAccounts.Appearance.SelectedRow.Options.UseBackColor = true;
            this.gvAccounts.Appearance.SelectedRow.Options.UseForeColor = true;
            this.gvAccounts.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colEnabled,
            this.colAccountName});
            this.gvAccounts.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gvAccounts.GridControl = this.gcAccounts;
            this.gvAccounts.Name = "gvAccounts";
            this.gvAccounts.OptionsCustomization.AllowFilter = false;
            this.gvAccounts.OptionsCustomization.AllowGroup = false;
            this.gvAccounts.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gvAccounts.OptionsFilter.AllowFilterEditor = false;
            this.gvAccounts.OptionsFilter.AllowMRUFilterList = false;
            this.gvAccounts.OptionsMenu.EnableColumnMenu = false;
            this.gvAccounts.OptionsMenu.EnableFooterMenu = false;
            this.gvAccounts.OptionsMenu.EnableGroupPanelMenu = false;
            this.gvAccounts.OptionsNavigation.AutoMoveRowFocus = false;
            this.gvAccounts.OptionsNavigation.UseTabKey = false;
            this.gvAccounts.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gvAccounts.OptionsSelection.EnableAppearanceHideSelection = false;
            this.gvAccounts.OptionsSelection.UseIndicatorForSelection = false;
            this.gvAccounts.OptionsView.ShowColumnHeaders = false;
            this.gvAccounts.OptionsView.ShowDetailButtons = false;
            this.gvAccounts.OptionsView.ShowErrorPanel = DevExpress.Utils.DefaultBoolean.True;
            this.gvAccounts.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            this.gvAccounts.OptionsView.ShowGroupExpandCollapseButtons = false;
            this.gvAccounts.OptionsView.ShowGroupPanel = false;
            this.gvAccounts.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.True;
            this.gvAccounts.OptionsView.ShowIndicator = false;
            this.gvAccounts.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.True;
            this.gvAccounts.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.gvAccounts_CustomDrawCell);
            this.gvAccounts.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gvAccounts_FocusedRowChanged);
            // 
            // colEnabled
            // 
            resources.ApplyResources(this.colEnabled, "colEnabled");
            this.colEnabled.ColumnEdit = this.repositoryItemCheckEdit1;
            this.colEnabled.FieldName = "Enabled";
            this.colEnabled.MaxWidth = 20;
            this.colEnabled.Name = "colEnabled";
            // 
            // repositoryItemCheckEdit1
            // 
            resources.ApplyResources(this.repositoryItemCheckEdit1, "repositoryItemCheckEdit1");
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            // 
            // colAccountName
            // 
            resources.ApplyResources(this.colAccountName, "colAccountName");
            this.colAccountName.FieldName = "AccountName";
            this.colAccountName.Name = "colAccountName";
            this.colAccountName.OptionsColumn.AllowEdit = false;
            // 
            // lbAccountList
            // 
            resources.ApplyResources(this.lbAccountList, "lbAccountList");
            this.lbAccountList.Name = "lbAccountList";
            // 
            // btnCopy
            // 
            resources.ApplyResources(this.btnCopy, "btnCopy");
            this.btnCopy.Name = "btnCopy";
            this.btnCopy.UseVisualStyleBackColor = true;
            this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
            // 
            // btnAdd
            // 
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnRemove
            // 
            resources.ApplyResources(this.btnRemove, "btnRemove");
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // ckDisableCertRevocCheck
            // 
            resources.ApplyResources(this.ckDisableCertRevocCheck, "ckDisableCertRevocCheck");
            this.ckDisableCertRevocCheck.Name = "ckDisableCertRevocCheck";
            this.ckDisableCertRevocCheck.UseVisualStyleBackColor = true;
            this.ckDisableCertRevocCheck.CheckedChanged += new System.EventHandler(this.ckDisableCertRevocCheck_CheckedChanged);
            // 
            // tbStatus
            // 
            resources.ApplyResources(this.tbStatus, "tbStatus");
            this.tbStatus.DetectUrls = false;
            this.tbStatus.Name = "tbStatus";
            this.tbStatus.ReadOnly = true;
            // 
            // btOpenLog
            // 
            resources.ApplyResources(this.btOpenLog, "btOpenLog");
            this.btOpenLog.Name = "btOpenLog";
            this.btOpenLog.Click += new System.EventHandler(this.btOpenLog_Click);
            // 
            // ckProtocolLogging
            // 
            resources.ApplyResources(this.ckProtocolLogging, "ckProtocolLogging");
            this.ckProtocolLogging.Name = "ckProtocolLogging";
            this.ckProtocolLogging.UseVisualStyleBackColor = true;
            // 
            // gbServer
            // 
            resources.ApplyResources(this.gbServer, "gbServer");
            this.gbServer.Controls.Add(this.cbProvider);
            this.gbServer.Controls.Add(this.lbProvider);
            this.gbServer.Controls.Add(this.btTestSmtpServerCredentials);
            this.gbServer.Controls.Add(this.label2);
            this.gbServer.Controls.Add(this.cbAuthMethod);
            this.gbServer.Controls.Add(this.label1);
            this.gbServer.Controls.Add(this.cbConnSecurity);
            this.gbServer.Controls.Add(this.lbSeconds);
            this.gbServer.Controls.Add(this.numTimeOut);
            this.gbServer.Controls.Add(this.lbTimeOut);
            this.gbServer.Controls.Add(this.numServerPort);
            this.gbServer.Controls.Add(this.tbServerPassDummy);
            this.gbServer.Controls.Add(this.lbUsername);
            this.gbServer.Controls.Add(this.lbPassword);
            this.gbServer.Controls.Add(this.tbServerUser);
            this.gbServer.Controls.Add(this.lbHostname);
            this.gbServer.Controls.Add(this.lbPort);
            this.gbServer.Controls.Add(this.tbServerName);
            this.gbServer.Name = "gbServer";
            this.gbServer.TabStop = false;
            // 
            // cbProvider
            // 
            resources.ApplyResources(this.cbProvider, "cbProvider");
            this.cbProvider.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbProvider.FormattingEnabled = true;
            this.cbProvider.Name = "cbProvider";
            this.cbProvider.SelectedIndexChanged += new System.EventHandler(this.OnProviderSelectedIndexChanged);
            // 
            // lbProvider
            // 
            resources.ApplyResources(this.lbProvider, "lbProvider");
            this.lbProvider.Name = "lbProvider";
            // 
            // btTestSmtpServerCredentials
            // 
            resources.ApplyResources(this.btTestSmtpServerCredentials, "btTestSmtpServerCredentials");
            this.btTestSmtpServerCredentials.Name = "btTestSmtpServerCredentials";
            this.btTestSmtpServerCredentials.Click += new System.EventHandler(this.OnTestSmtpServerCredentials);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // cbAuthMethod
            // 
            this.cbAuthMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbAuthMethod.FormattingEnabled = true;
            resources.ApplyResources(this.cbAuthMethod, "cbAuthMethod");
            this.cbAuthMethod.Name = "cbAuthMethod";
            this.cbAuthMethod.SelectedIndexChanged += new System.EventHandler(this.OnAuthMethodChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cbConnSecurity
            // 
            this.cbConnSecurity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbConnSecurity.FormattingEnabled = true;
            resources.ApplyResources(this.cbConnSecurity, "cbConnSecurity");
            this.cbConnSecurity.Name = "cbConnSecurity";
            this.cbConnSecurity.SelectedIndexChanged += new System.EventHandler(this.OnConnSecurityChanged);
            // 
            // lbSeconds
            // 
            resources.ApplyResources(this.lbSeconds, "lbSeconds");
            this.lbSeconds.Name = "lbSeconds";
            // 
            // numTimeOut
            // 
            resources.ApplyResources(this.numTimeOut, "numTimeOut");
            this.numTimeOut.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.numTimeOut.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numTimeOut.Name = "numTimeOut";
            this.numTimeOut.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // lbTimeOut
            // 
            resources.ApplyResources(this.lbTimeOut, "lbTimeOut");
            this.lbTimeOut.Name = "lbTimeOut";
            // 
            // numServerPort
            // 
            resources.ApplyResources(this.numServerPort, "numServerPort");
            this.numServerPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.numServerPort.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numServerPort.Name = "numServerPort";
            this.numServerPort.Value = new decimal(new int[] {
            25,
            0,
            0,
            0});
            // 
            // tbServerPassDummy
            // 
            resources.ApplyResources(this.tbServerPassDummy, "tbServerPassDummy");
            this.tbServerPassDummy.Name = "tbServerPassDummy";
            // 
            // lbUsername
            // 
            resources.ApplyResources(this.lbUsername, "lbUsername");
            this.lbUsername.Name = "lbUsername";
            // 
            // lbPassword
            // 
            resources.ApplyResources(this.lbPassword, "lbPassword");
            this.lbPassword.Name = "lbPassword";
            // 
            // tbServerUser
            // 
            resources.ApplyResources(this.tbServerUser, "tbServerUser");
            this.tbServerUser.Name = "tbServerUser";
            // 
            // lbHostname
            // 
            resources.ApplyResources(this.lbHostname, "lbHostname");
            this.lbHostname.Name = "lbHostname";
            // 
            // lbPort
            // 
            resources.ApplyResources(this.lbPort, "lbPort");
            this.lbPort.Name = "lbPort";
            // 
            // tbServerName
            // 
            resources.ApplyResources(this.tbServerName, "tbServerName");
            this.tbServerName.Name = "tbServerName";
            // 
            // ckDefault
            // 
            resources.ApplyResources(this.ckDefault, "ckDefault");
            this.ckDefault.Name = "ckDefault";
            this.ckDefault.UseVisualStyleBackColor = true;
            this.ckDefault.CheckedChanged += new System.EventHandler(this.ckDefault_CheckedChanged);
            // 
            // lbAccName
            // 
            resources.ApplyResources(this.lbAccName, "lbAccName");
            this.lbAccName.Name = "lbAccName";
            // 
            // gbSender
            // 
            resources.ApplyResources(this.gbSender, "gbSender");
            this.gbSender.Controls.Add(this.tbSenderEmail);
            this.gbSender.Controls.Add(this.lbSenderName);
            this.gbSender.Controls.Add(this.lbSenderAddress);
            this.gbSender.Controls.Add(this.tbSenderName);
            this.gbSender.Name = "gbSender";
            this.gbSender.TabStop = false;
            // 
            // tbSenderEmail
            // 
            resources.ApplyResources(this.tbSenderEmail, "tbSenderEmail");
            this.tbSenderEmail.Name = "tbSenderEmail";
            // 
            // lbSenderName
            // 
            resources.ApplyResources(this.lbSenderName, "lbSenderName");
            this.lbSenderName.Name = "lbSenderName";
            // 
            // lbSenderAddress
            // 
            resources.ApplyResources(this.lbSenderAddress, "lbSenderAddress");
            this.lbSenderAddress.Name = "lbSenderAddress";
            // 
            // tbSenderName
            // 
            resources.ApplyResources(this.tbSenderName, "tbSenderName");
            this.tbSenderName.Name = "tbSenderName";
            // 
            // tbAccountName
            // 
            resources.ApplyResources(this.tbAccountName, "tbAccountName");
            this.tbAccountName.Name = "tbAccountName";
            this.tbAccountName.TextChanged += new System.EventHandler(this.tbAccountName_TextChanged);
            // 
            // EmailAccountsCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.accountsContainer);
            this.Name = "EmailAccountsCtrl";
            this.accountsContainer.Panel1.ResumeLayout(false);
            this.accountsContainer.Panel1.PerformLayout();
            this.accountsContainer.Panel2.ResumeLayout(false);
            this.accountsContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.accountsContainer)).EndInit();
            this.accountsContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gcAccounts)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvAccounts)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            this.gbServer.ResumeLayout(false);
            this.gbServer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numTimeOut)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numServerPort)).EndInit();
            this.gbSender.ResumeLayout(false);
            this.gbSender.PerformLayout();
            this.ResumeLayout(false);

        }

        public virtual void SaveDataSource()
        {
            // Nothing has been loaded yet, so there is no form state or list to save.
            if (settingsList == null)
            {
                return;
            }
            SaveDefaultAccount();
        }

        /// <summary>
        /// Writes the form into the account being edited, then makes sure the data source's default
        /// account still exists in the list.
        /// </summary>
        private void SaveDefaultAccount()
        {
            // Save the current settings to the previously selected account.
            if (previousSettings != null)
                SaveCurrentSettings(previousSettings);

            // With the default checkbox hidden, the default account is left as it is, even if it
            // no longer matches any account.
            if (! DefaultAccountCheckboxVisible)
            {
                return;
            }

            //default account
            bool bExists = false;
            foreach (EmailAccountSettings s in settingsList)
            {
                if (s.GUID == itf.DefaultAccount)
                {
                    bExists = true;
                    break;
                }
            }

            // If the default account was removed, the first account becomes the default; with an
            // empty list, DefaultAccount keeps its old value.
            if (settingsList.Count > 0 && !bExists)
                itf.DefaultAccount = settingsList[0].GUID;
        }

        public virtual void LoadDataSource(IMailDataSource dataSource)
        {
            // Cleared first so the form's current contents are not written into an account when
            // the new source is bound.
            previousSettings = null;
            itf = dataSource;

            settingsList = new System.ComponentModel.BindingList<EmailAccountSettings>(itf.AccountList);
            gcAccounts.DataSource = settingsList;

            this.FormEnabledState(settingsList.Count > 0);

            // FindIndex returns -1 when no account matches DefaultAccount, which leaves no row
            // focused.
            gvAccounts.FocusedRowHandle = itf.AccountList.FindIndex((EmailAccountSettings ac) => { return ac.GUID == itf.DefaultAccount; });
            // Called explicitly so the form is loaded even when setting the handle raises no focus
            // change event.
            FocusedAccountChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (boldFont != null)
            {
                boldFont.Dispose();
                boldFont = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only fills in empty fields; the user's own entries are never overwritten.
        /// </summary>
        private void ValidateInput()
        {
            if (String.IsNullOrWhiteSpace(tbServerName.Text))
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(this.tbSenderEmail.Text))
            {
                // Derives the sender domain from the last two host labels: for example,
                // "smtp.mail.example.org" yields SenderApplicationName + "@example.org"; a
                // two-label host such as "example.org" is left alone.
                var hostParts = this.tbServerName.Text.Split(new char[] { '.' });
                if (hostParts.Length > 2)
                {
                    this.tbSenderEmail.Text = itf.SenderApplicationName + "@" + hostParts[hostParts.Length - 2] + "." + hostParts[hostParts.Length - 1];
                }
            }
            if (String.IsNullOrWhiteSpace(this.tbAccountName.Text))
            {
                // For example, host "smtp.example.org" with port 587 gives the account name
                // "smtp.example.org:587".
                this.tbAccountName.Text = this.tbServerName.Text + ":" + Decimal.ToInt32(this.numServerPort.Value);
            }
        }

        private void SaveCurrentSettings(EmailAccountSettings settings)
        {
            // Save the current fields to the 'settings' instance.
            if (settings == null)
            {
                return;
            }
            // Runs before reading the form so that auto-filled sender and account names are part
            // of what gets saved.
            this.ValidateInput();
            // Save gui settings to account settings
            EmailAccountSettings s = GetConfigFromForm();
            // Fields are copied one by one into the existing object so it keeps its GUID and
            // Enabled flag and stays the same grid row.
            settings.AccountName = s.AccountName;
            settings.FullName = s.FullName;
            settings.EmailAddress = s.EmailAddress;
            settings.Hostname = s.Hostname;
            settings.Port = s.Port;
            settings.TimeOut = s.TimeOut;

            settings.SecurityMode = s.SecurityMode;
            settings.AuthenticationMethod = s.AuthenticationMethod;
            settings.Username = s.Username;
            settings.Password = s.Password;
            settings.ProtocolLogging = s.ProtocolLogging;
            settings.CheckCertificateRevocation = s.CheckCertificateRevocation;
            settings.Provider = s.Provider;

            // Checking the box makes this account the default; clearing it does not remove an
            // existing default.
            if (ckDefault.Checked)
            {
                itf.DefaultAccount = settings.GUID;
            }
        }

        public EmailAccountSettings GetConfigFromForm()
        {
            EmailAccountSettings setting = new EmailAccountSettings(tbAccountName.Text);
            if (this.InvokeRequired)
            {
                // Reads the controls on the UI thread and returns the copy built there.
                this.Invoke((Action) (() => { setting = this.GetConfigFromForm(); }));
                return setting;
            }
            setting.FullName = this.tbSenderName.Text;
            setting.EmailAddress = this.tbSenderEmail.Text;
            setting.Hostname = this.tbServerName.Text;
            setting.Port = Decimal.ToInt32(this.numServerPort.Value);
            // The spinner is in seconds but the setting is stored in milliseconds: 10 becomes
            // 10000.
            setting.TimeOut = Decimal.ToInt32(this.numTimeOut.Value) * 1000;

            // Combo indexes are cast straight to the enums, so the item order set in the
            // constructor has to match the enum values; no selection gives -1.
            setting.SecurityMode = (EmailConnSecurity)this.cbConnSecurity.SelectedIndex;
            setting.AuthenticationMethod = (EmailAuthMethod)this.cbAuthMethod.SelectedIndex;
            setting.Username = this.tbServerUser.Text;
            setting.Password = this.tbServerPass.Password;
            setting.Provider = (EmailProvider) this.cbProvider.SelectedIndex;

            setting.ProtocolLogging = this.ckProtocolLogging.Checked;
            // The checkbox is phrased as disabling the check, so its value is inverted.
            setting.CheckCertificateRevocation = !this.ckDisableCertRevocCheck.Checked;

            return setting;
        }

        private void FormEnabledState(bool bEnable)
        {
            this.ckDefault.Enabled = bEnable;
            this.ckProtocolLogging.Enabled = bEnable;
            this.ckDisableCertRevocCheck.Enabled = bEnable;
            this.lbAccName.Enabled = bEnable;
            this.tbAccountName.Enabled = bEnable;
            this.gbSender.Enabled = bEnable;
            this.gbServer.Enabled = bEnable;

            // Disabling clears the text fields only; spinners, combos and checkboxes keep their
            // last values.
            if (!bEnable)
            {
                tbAccountName.Text = "";
                tbSenderEmail.Text = "";
                tbSenderName.Text = "";
                tbServerName.Text = "";
                tbServerPass.Password = "";
                tbServerUser.Text = "";
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // Default name is a resource format given the new 1-based count: with two accounts it
            // receives 3.
            settingsList.Add(new EmailAccountSettings(string.Format(Properties.Resources.EmailAccount, settingsList.Count + 1)));
            if (settingsList.Count > 0)
            {
                FormEnabledState(true);
            }
            // Focusing the new last row raises FocusedRowChanged, which saves the previous account
            // and loads the new one.
            gvAccounts.FocusedRowHandle = settingsList.Count - 1;
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            int i = gvAccounts.FocusedRowHandle;
            if (i >= 0)
            {
                // Subscribers get the account's GUID and can set Cancel to keep it.
                var args = new RemovingAccountEventArgs(settingsList[i].GUID);
                RemovingAccount?.Invoke(this, args);
                if (args.Cancel)
                {
                    return;
                }
                settingsList.RemoveAt(i);
            }
            if (settingsList.Count == 0)
            {
                FormEnabledState(false);
            }
            FocusedAccountChanged();
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            int i = gvAccounts.FocusedRowHandle;
            if (i >= 0)
            {
                // The clone is appended without moving focus, so the form keeps editing the
                // original.
                settingsList.Add(settingsList[i].Clone());
            }
        }

        /// <summary>
        /// Renames the account being edited live and redraws the grid. This is not guarded by
        /// ignoreChange, so loading an account writes its own name back into it.
        /// </summary>
        private void tbAccountName_TextChanged(object sender, EventArgs e)
        {
            EmailAccountSettings current = previousSettings;
            if (current != null)
            {
                current.AccountName = tbAccountName.Text;
                gcAccounts.Refresh();
            }
        }


        private void LoadAccountSettings(EmailAccountSettings settings)
        {
            if (settings == null)
            {
                return;
            }

            // Mutes the security, default and revocation handlers while values are pushed in; the
            // provider and auth handlers still run.
            ignoreChange = true;

            this.tbAccountName.Text = settings.AccountName;
            tbSenderName.Text = settings.FullName;
            tbSenderEmail.Text = settings.EmailAddress;
            tbServerName.Text = settings.Hostname;
            // Clamps stored values into the spinner ranges, since assigning an out-of-range Value
            // would throw: port 0 shows as 1, and a timeout of 45000 ms shows as 30 seconds.
            numServerPort.Value = Math.Max(numServerPort.Minimum, Math.Min(numServerPort.Maximum, settings.Port));
            numTimeOut.Value = Math.Max(numTimeOut.Minimum, Math.Min(numTimeOut.Maximum, settings.TimeOut / 1000));

            TrySelectIndex(cbConnSecurity, (int) settings.SecurityMode);
            // Remembered so the next user change of security mode can tell whether the port still
            // holds that mode's default.
            prevSecurityMethod = cbConnSecurity.SelectedIndex;

            TrySelectIndex(cbAuthMethod, (int) settings.AuthenticationMethod);
            // Selected after security and auth so that the provider handler can override them and
            // lock those fields for index 1.
            TrySelectIndex(cbProvider, (int) settings.Provider);

            tbServerUser.Text = settings.Username;
            tbServerPass.Password = settings.Password;
            ckDefault.Checked = itf.DefaultAccount == settings.GUID;
            ckProtocolLogging.Checked = settings.ProtocolLogging;
            ckDisableCertRevocCheck.Checked = !settings.CheckCertificateRevocation;

            ignoreChange = false;
            tbStatus.Clear();
        }

        private void gvAccounts_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            FocusedAccountChanged();
        }

        private void FocusedAccountChanged()
        {
            // A handle of -1 or less means no row is focused.
            var handle = gvAccounts.FocusedRowHandle;
            var hasRows = handle > -1;
            btnCopy.Enabled = hasRows;
            btnRemove.Enabled = hasRows;
            if (settingsList.Count == 0)
            {
                previousSettings = null;
                return;
            }

            // The order matters: the old account must receive the form's values before the form is
            // overwritten with the new one.
            SaveCurrentSettings(previousSettings);

            // Stays null if the handle does not resolve to an account, leaving the form unchanged.
            previousSettings = gvAccounts.GetRow(handle) as EmailAccountSettings;
            if (previousSettings == null)
            {
                return;
            }

            LoadAccountSettings(previousSettings);
            btnCopy.Enabled = btnRemove.Enabled = handle > -1;
            tbStatus.Clear();
        }

        private void gvAccounts_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            // make default account name bold
            if (e.Column != colAccountName)
            {
                return;
            }
            if (gvAccounts.GetRow(e.RowHandle) is EmailAccountSettings rowData)
            {
                // Default account in bold; disabled accounts are greyed unless focused, where the
                // highlight colours apply.
                e.Appearance.Font = rowData.GUID == itf.DefaultAccount ? boldFont : colAccountName.AppearanceCell.Font;
                if (rowData.Enabled == false && e.RowHandle != gvAccounts.FocusedRowHandle)
                {
                    e.Appearance.ForeColor = Color.DarkGray;
                }
            }
        }
        
        /// <summary>
        /// Out-of-range values, such as an unknown enum value, clear the selection instead of
        /// throwing.
        /// </summary>
        private static void TrySelectIndex(ComboBox cb, int index)
        {
            if (index >= 0 && index < cb.Items.Count)
            {
                cb.SelectedIndex = index;
            }
            else
            {
                cb.SelectedIndex = -1;
            }
        }

        private void OnProviderSelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 1 is the "Microsoft Exchange Online" entry: fields are relabelled and port,
            // security (STARTTLS) and auth (index 2) are forced and locked.
            if (cbProvider.SelectedIndex == 1)
            {
                lbPassword.Text = "Client secret:";
                lbUsername.Text = "Client ID:";
                lbHostname.Text = "Tenant:";
                numServerPort.Enabled = false;
                numServerPort.Value = EmailAccountSettings.SmtpStartTLSPort;
                cbConnSecurity.Enabled = false;
                cbConnSecurity.SelectedIndex = 1;
                cbAuthMethod.Enabled = false;
                cbAuthMethod.SelectedIndex = 2;
            }
            else
            {
                // Other providers get their labels back and the fields unlocked, but the forced
                // values remain until the user changes them.
                lbPassword.Text = Mail.Forms.Properties.Resources.Password;
                lbUsername.Text = Mail.Forms.Properties.Resources.Username;
                lbHostname.Text = Mail.Forms.Properties.Resources.Hostname;
                numServerPort.Enabled = true;
                cbAuthMethod.Enabled = true;
                cbConnSecurity.Enabled = true;
            }
        }

        /// <summary>
        /// -1 hits the default case below, so the first change always sets the port.
        /// </summary>
        private int prevSecurityMethod = -1;
        private void OnConnSecurityChanged(object sender, EventArgs e)
        {
            if (ignoreChange)
            {
                return;
            }
            // The port follows the new mode only if it still equals the previous mode's default.
            // For example, switching from STARTTLS while the port holds SmtpStartTLSPort moves it
            // to SmtpTLSPort, while a custom port stays.
            bool bChange = true;
            switch (prevSecurityMethod)
            {
                case 0: //none
                    bChange = this.numServerPort.Value == EmailAccountSettings.SmtpDefaultPort;
                    break;
                case 1: //STARTTLS
                    bChange = this.numServerPort.Value == EmailAccountSettings.SmtpStartTLSPort;
                    break;
                case 2: //TLS
                    bChange = this.numServerPort.Value == EmailAccountSettings.SmtpTLSPort;
                    break;
                default:
                    break;
            }
            prevSecurityMethod = cbConnSecurity.SelectedIndex;

            if (!bChange)
            {
                return;
            }
            switch (this.cbConnSecurity.SelectedIndex)
            {
                case 0: //none
                    this.numServerPort.Value = EmailAccountSettings.SmtpDefaultPort;
                    break;
                case 1: //STARTTLS
                    this.numServerPort.Value = EmailAccountSettings.SmtpStartTLSPort;
                    break;
                case 2: //TLS
                    this.numServerPort.Value = EmailAccountSettings.SmtpTLSPort;
                    break;
                default:
                    break;
            }
        }

        private void OnAuthMethodChanged(object sender, EventArgs e)
        {
            // Index 0 is None, which needs no credentials, so user and password are greyed out.
            bool bEnable = this.cbAuthMethod.SelectedIndex != 0;

            lbUsername.Enabled = bEnable;
            lbPassword.Enabled = bEnable;
            tbServerUser.Enabled = bEnable;
            tbServerPass.Enabled = bEnable;
        }

        private void ckDefault_CheckedChanged(object sender, EventArgs e)
        {
            if (ignoreChange)
            {
                return;
            }
            // Saves the form, which sets this account as default when the box is checked, then
            // redraws to move the bold marker.
            SaveDefaultAccount();
            gcAccounts.Refresh();
        }

        public event EventHandler OpenLog;

        private void btOpenLog_Click(object sender, EventArgs e)
        {
            OpenLog?.Invoke(this, null);
        }

        private void ckDisableCertRevocCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (ignoreChange)
            {
                return;
            }
            if (this.ckDisableCertRevocCheck.Checked)
            {
                // No is the default button; declining reverts the box under ignoreChange so this
                // handler does not run again.
                if (MessageBox.Show(this.Parent, Properties.Resources.DisableRevocCheckWarning, Properties.Resources.SecurityWarning, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != System.Windows.Forms.DialogResult.Yes)
                {
                    this.ignoreChange = true;
                    this.ckDisableCertRevocCheck.Checked = false;
                    this.ignoreChange = false;
                }
            }
        }

        public bool BtnOpenLogVisible
        {
            get { return btOpenLog.Visible; }
            set { btOpenLog.Visible = value; }
        }

        public void ClearTbStatus()
        {
            tbStatus.Clear();
        }

        /// <summary>
        /// Test SMTP server credentials was clicked.
        /// </summary>
        [System.ComponentModel.Category("qualelia"), System.ComponentModel.Description("The button for testing SMTP server credentials was clicked")]
        public event EventHandler TestSmtpServerCredentials;

        /// <summary>
        /// Test SMTP server credentials was canceled.
        /// </summary>
        [System.ComponentModel.Category("qualelia"), System.ComponentModel.Description("The button for canceling testing SMTP server credentials was clicked")]
        public event EventHandler CancelTestSmtpServerCredentials;

        private void OnTestSmtpServerCredentials(object sender, EventArgs e)
        {
            // Both events need subscribers, since the button both starts and cancels a test.
            if (TestSmtpServerCredentials == null || CancelTestSmtpServerCredentials == null)
                throw new NotImplementedException();

            // A second click while a test is running cancels it; the button returns to normal only
            // when the host calls Finished.
            if (testingSmtpServerCredentials)
            {
                CancelTestSmtpServerCredentials(this, EventArgs.Empty);
            }
            else
            {
                testingSmtpServerCredentials = true;
                btTestSmtpServerCredentials.Text = Properties.Resources.Abort;
                btTestSmtpServerCredentials.Cursor = Cursors.WaitCursor;
                tbStatus.Clear();

                TestSmtpServerCredentials(this, EventArgs.Empty);
            }
        }

        public void Finished()
        {
            try
            {
                if (InvokeRequired)
                {
                    // Re-enters on the UI thread, where the button state is reset.
                    Invoke(new MethodInvoker(this.Finished));
                }
                else
                {
                    testingSmtpServerCredentials = false;
                    btTestSmtpServerCredentials.Text = btTestSmtpServerCredentialsText;
                    btTestSmtpServerCredentials.Cursor = Cursors.Default;
                }
            }
            catch (Exception ex)
            {
                // Failures, for example when the control is already disposed, are shown in the
                // status box instead of being rethrown.
                tbStatus.AddMessage(Level.Exception, ex.Message, false);
            }
        }

        public void Report(Level type, string msg, bool overwrite)
        {
            if (InvokeRequired)
            {
                // Marshals to the UI thread; overwrite is passed through to the status box
                // unchanged.
                Invoke(new MethodInvoker(() => this.Report(type, msg, overwrite)));
            }
            else
            {
                tbStatus.AddMessage(type, msg, overwrite);
            }
        }
    }
}
