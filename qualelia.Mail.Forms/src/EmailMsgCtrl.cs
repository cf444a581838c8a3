/*
 * Hosts the editor for one email message setting: recipients, subject, body, attachment, account,
 * dead time, retry times and trigger, plus a test-send button and a status log. LoadData copies an
 * EmailMessageSettings into the controls and SaveData writes them back into the same object, which
 * MessageSettings keeps. Every configured rich text box recolours bracketed field names such as
 * [NAME] on each text change, and fields can be inserted by drag-and-drop or by double-clicking
 * the optional fields tree. A test send hands this control to SendTestEmail; the sender reports
 * progress through Report and ends with Finished, while a second click sets Abort, which makes the
 * next Report call throw.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using qualelia.Logging;
using qualelia.Mail.Common;
using qualelia.Mail.Forms.Components;
using RichTextBox = System.Windows.Forms.RichTextBox;

namespace qualelia.Mail.Forms
{
    public partial class EmailMsgCtrl : UserControl, IGarroVikCallback
    {
        #region TestConnection-delegate

        /// <summary>
        /// SendTestEmail is invoked with this control as the callback, so the sender can write to
        /// the status log through Report and restore the button through Finished.
        /// </summary>
        public delegate void TestConnection(IGarroVikCallback callback);

        #endregion

        private System.Drawing.Font fontField;
        /// <summary>
        /// Source of the account list, default account and configured fields; UpdateTextbox does
        /// nothing while it is null.
        /// </summary>
        private IMailDataSource itf;
        private List<EmailAccountSettings> accountList;

        public TestConnection SendTestEmail;

        /// <summary>
        /// Both delegates stay null until SetTriggerSignalTree is called, and LoadData and SaveData
        /// skip the trigger while they are null.
        /// </summary>
        private Func<string> GetTriggerSignal;
        private Action<string> SetTriggerSignal;

        /// <summary>
        /// link to the fields list, it could be null
        /// </summary>
        private IEmailFieldsTreeCtrl fieldsTree;

        private RichTextBoxEx tbStatus;

        /// <summary>
        /// The last configured text box that lost focus; double-clicking a tree field inserts into
        /// it, because the tree takes focus on the click.
        /// </summary>
        private System.Windows.Forms.TextBoxBase lastFocusControl;
        private bool bTesting = false;
        /// <summary>
        /// True while LoadData fills the boxes, so rtbSubject_TextChanged does not raise
        /// SubjectChanged for programmatic text.
        /// </summary>
        private bool bIgnoreChanges = false;
        /// <summary>
        /// Set by HideAttachment once rtbAttachment is disposed; every later access to the
        /// attachment box checks it first.
        /// </summary>
        private bool bHideAttachment = false;

        public delegate bool IsFieldAllowedOnControlDelegate(EmailFieldConfig config, EmailProperty tag);

        #region P/Invoke Win32

        private const uint WM_SETREDRAW = 0xB;
        private const uint EM_GETSCROLLPOS = 0x04DD;
        private const uint EM_SETSCROLLPOS = 0x04DE;
        private static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT; // user32 only there

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, ref System.Drawing.Point lParam);

        #endregion

        #region IsFieldAllowed-Event

        /// <summary>
        /// When no handler is attached, every field is allowed in every box; handlers receive the
        /// EmailProperty stored in the box's Tag.
        /// </summary>
        public event IsFieldAllowedOnControlDelegate IsFieldAllowed;

        #endregion

        #region constructor

        public EmailMsgCtrl()
        {
            InitializeComponent();

            this.fieldsTree = null; // default

            // The designer's pnlStatus only marks the place: the status box takes its location and
            // size, then the panel is removed and disposed.
            this.tbStatus = new RichTextBoxEx();
            this.tbStatus.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tbStatus.ReadOnly = true;
            this.tbStatus.Location = this.pnlStatus.Location;
            this.tbStatus.Size = this.pnlStatus.Size;
            this.tbStatus.TabStop = false;
            this.mainContainer.Panel2.Controls.Remove(this.pnlStatus); // the pnlStatus is replaced by the status richtextbox
            this.mainContainer.Panel2.Controls.Add(this.tbStatus);
            this.pnlStatus.Dispose();

            this.btnTest.Text = Properties.Resources.EmailSendTestEmail;

            // Bold variant of the body font used by UpdateColor to mark recognised field names.
            this.fontField = new System.Drawing.Font(this.rtbBody.Font, System.Drawing.FontStyle.Bold);

            // The tag passed here is what IsFieldAllowed receives for each box, so each box that
            // takes fields needs one.
            ConfigureRichTextBox(rtbTo, false, false, EmailProperty.ToField);
            ConfigureRichTextBox(rtbCc, false, false, EmailProperty.CcField);
            ConfigureRichTextBox(rtbBcc, false, false, EmailProperty.BccField);
            ConfigureRichTextBox(rtbBody, true, true, EmailProperty.Body);
            ConfigureRichTextBox(rtbSubject, false, false, EmailProperty.Subject);
            ConfigureRichTextBox(rtbAttachment, true, false, EmailProperty.Attachment); // use the Tooltip from designer for Cue too

            this.lastFocusControl = null;

            //locations of retry time controls
            var left = Math.Max(Math.Max(label2.Right, label4.Right) + 10, rtbAttachment.Left);
            // Retry inputs are aligned 10 pixels right of the wider of their labels, but never
            // left of the attachment box; with label right edges 90 and 110 and attachment left
            // 100 this gives max(120, 100) = 120.
            sudRetryPeriod.Left = left;
            sudRetryTotal.Left = left;
        }
        #endregion

        public bool ShowFields
        {
            get { return !mainContainer.Panel1Collapsed; }
            set { mainContainer.Panel1Collapsed = !value; }
        }

        #region show trigger signals items (searching trigger signal)
        /// <summary>
        /// Puts the supplied control exactly where the placeholder text box was, copying layout and
        /// tab order, then disposes the placeholder; later calls have no placeholder to copy from.
        /// </summary>
        public void SetTriggerSignalTree(Control signalTree, Action<string> setTrigger, Func<string> getTrigger)
        {
            signalTree.Location = this.tbDummyTrigger.Location;
            signalTree.Size = this.tbDummyTrigger.Size;
            signalTree.TabIndex = this.tbDummyTrigger.TabIndex;
            signalTree.Anchor = this.tbDummyTrigger.Anchor;
            signalTree.Dock = this.tbDummyTrigger.Dock;
            Control parent = this.tbDummyTrigger.Parent;
            parent.Controls.Remove(this.tbDummyTrigger);
            parent.Controls.Add(signalTree);
            this.tbDummyTrigger.Dispose();
            this.SetTriggerSignal = setTrigger;
            this.GetTriggerSignal = getTrigger;
        }
        #endregion

        #region show email fields items

        /// <summary>
        /// Double-clicks on the tree are handled by TreeDoubleClick; only when the tree is a
        /// Control is it also docked into the fields panel.
        /// </summary>
        public void SetEmailFieldsTree(IEmailFieldsTreeCtrl emailFieldsTree)
        {
            this.fieldsTree = emailFieldsTree;
            emailFieldsTree.FieldDoubleClick += TreeDoubleClick;
            var control = emailFieldsTree as Control;
            if (control == null) return;
            control.Dock = DockStyle.Fill;
            pnlFields.Controls.Add(control);
        }
        #endregion

        string defaultSubject = "";

        public void SetDefaultSubject(string subject)
        {
            this.defaultSubject = subject;
        }

        #region MessageSettings property

        public EmailMessageSettings MessageSettings { get; private set; }
        #endregion

        /// <summary>
        /// Disposes the attachment box and stretches the body down to the attachment's bottom edge,
        /// so the body fills the freed space.
        /// </summary>
        public void HideAttachment()
        {
            bHideAttachment = true;
            rtbAttachment.Enabled = false;
            rtbAttachment.Dispose();
            label1.Visible = false;
            rtbBody.Size = new System.Drawing.Size(rtbBody.Width, rtbAttachment.Location.Y + rtbAttachment.Size.Height - rtbBody.Location.Y);
        }

        #region Configure RichTextBoxes

        /// <summary>
        /// Wires the shared text, drag, focus and paste handlers and stores the tag. The cue comes
        /// from the designer tooltip: with bUseCompleteTooltip all CRLFs are removed, otherwise
        /// only the text before the first CR is used, so "Files\r\nSeparate with ;" becomes
        /// "Files". A tooltip starting with CR is kept whole because idx must be above 0.
        /// </summary>
        private void ConfigureRichTextBox(RichTextBoxWithCue rtb,
                                          bool bShowCue, bool bUseCompleteTooltip, EmailProperty tag)
        {
            rtb.AllowDrop = true;
            rtb.TextChanged += ControlTextChanged;
            rtb.DragEnter += ControlDragEnter;
            rtb.DragOver += ControlDragEnter;
            rtb.DragDrop += ControlDragDrop;
            rtb.LostFocus += ControlLostFocus;
            rtb.KeyDown += ControlKeyDown;
            
            string tip = toolTip1.GetToolTip(rtb);
            if (bShowCue && !string.IsNullOrEmpty(tip))
            {
                if (bUseCompleteTooltip)
                    rtb.Cue = tip.Replace("\r\n", "");
                else
                {
                    int idx = tip.IndexOf('\r');
                    if (idx > 0)
                        tip = tip.Substring(0, idx);
                    rtb.Cue = tip;
                }
            }
            rtb.Tag = tag;
        }
        #endregion

        #region load
        /// <summary>
        /// With null settings the editor is cleared and disabled; with a null data source it is
        /// enabled but left unfilled.
        /// </summary>
        public void LoadData(IMailDataSource itf, EmailMessageSettings messageSettings)
        {
            bIgnoreChanges = true;

            FormEnabledState(messageSettings != null);

            if (messageSettings == null) return;

            this.itf = itf;

            if (itf == null) return;

            accountList = itf.AccountList;

            MessageSettings = messageSettings;

            // Setting DataSource to null first makes the combo rebind even when the same list
            // instance is assigned again.
            cbAccount.DataSource = null;
            cbAccount.DataSource = accountList;

            if (accountList.Count > 0)
            {
                // A known AccountID selects its account; an empty ID falls back to the data
                // source's default account; an unknown ID clears the selection, which later
                // disables the test button.
                var account = accountList.Find(set => set.GUID == messageSettings.AccountID);
                if (account != null)
                    cbAccount.SelectedItem = account;
                else if (messageSettings.AccountID == Guid.Empty)
                {
                    account = accountList.Find(set => set.GUID == itf.DefaultAccount);
                    if (account != null)
                        cbAccount.SelectedItem = account;
                }
                else
                {
                    cbAccount.SelectedIndex = -1;
                    cbAccount.SelectedItem = null;
                }
            }
            rtbTo.Text = messageSettings.ToField;
            rtbCc.Text = messageSettings.CcField;
            rtbBcc.Text = messageSettings.BccField;
            // An empty stored subject shows defaultSubject; SaveData reverses this by storing an
            // empty subject when the text still equals the default.
            rtbSubject.Text = string.IsNullOrEmpty(messageSettings.Subject) ? defaultSubject : messageSettings.Subject;
            rtbBody.Text = messageSettings.Body;
            if (!bHideAttachment)
                rtbAttachment.Text = messageSettings.Attachment;

            // Clamps the stored dead time into the control's range, because assigning an
            // out-of-range Value throws; 100000 becomes the designer Maximum of 86400.
            numDeadTime.Value = Math.Min(Math.Max(numDeadTime.Minimum, (decimal)messageSettings.DeadTime), numDeadTime.Maximum);
            sudRetryPeriod.TimeSpanValue = messageSettings.RetryPeriod;
            sudRetryTotal.TimeSpanValue = messageSettings.TotalRetryTime;
            ckMarkDelayed.Checked = messageSettings.MarkDelayed;

            if (SetTriggerSignal != null) SetTriggerSignal.Invoke(messageSettings.Trigger);
            this.tbStatus.Clear();
            bIgnoreChanges = false;

            // Text assigned while bIgnoreChanges was set still needs its field highlighting, so
            // the handlers are run once by hand, and the account handler refreshes the test
            // button.
            ControlTextChanged(rtbTo, EventArgs.Empty);
            ControlTextChanged(rtbCc, EventArgs.Empty);
            ControlTextChanged(rtbBcc, EventArgs.Empty);
            ControlTextChanged(rtbSubject, EventArgs.Empty);
            ControlTextChanged(rtbBody, EventArgs.Empty);
            if (!bHideAttachment)
                ControlTextChanged(rtbAttachment, EventArgs.Empty);
            SelectedAccountChanged(null, EventArgs.Empty);
        }
        #endregion

        #region save
        public void SaveData()
        {
            if (MessageSettings == null) return;

            // Without a selected account the previous AccountID is kept rather than cleared.
            this.MessageSettings.AccountID = (cbAccount.SelectedItem as EmailAccountSettings)?.GUID ?? this.MessageSettings.AccountID;
            this.MessageSettings.ToField = this.rtbTo.Text;
            this.MessageSettings.CcField = this.rtbCc.Text;
            this.MessageSettings.BccField = this.rtbBcc.Text;
            this.MessageSettings.Subject = this.rtbSubject.Text == defaultSubject ? string.Empty : this.rtbSubject.Text;
            this.MessageSettings.Body = this.rtbBody.Text;
            if (!bHideAttachment)
                this.MessageSettings.Attachment = this.rtbAttachment.Text;

            // decimal.ToInt32 truncates toward zero when converting the control's value.
            this.MessageSettings.DeadTime = decimal.ToInt32(numDeadTime.Value);
            this.MessageSettings.RetryPeriod = sudRetryPeriod.TimeSpanValue;
            this.MessageSettings.TotalRetryTime = sudRetryTotal.TimeSpanValue;
            this.MessageSettings.MarkDelayed = ckMarkDelayed.Checked;

            if (GetTriggerSignal != null) MessageSettings.Trigger = GetTriggerSignal.Invoke();
        }
        #endregion

        #region Finished
        /// <summary>
        /// Can be called from a worker thread: it re-enters itself on the UI thread through Invoke,
        /// then resets testing state, Abort and the button caption.
        /// </summary>
        public void Finished()
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke((MethodInvoker)Finished);
                    return;
                }
                this.bTesting = false;
                Abort = false;
                this.btnTest.Enabled = true;
                this.btnTest.Text = Properties.Resources.EmailSendTestEmail;
                this.Cursor = Cursors.Default;
                this.tbStatus.Cursor = Cursors.Default;
            }
            catch (Exception)
            {
                // The control can be already disposed and not updated yet
                // just ignore, it's not very important
            }
        }
        #endregion

        #region Report
        private delegate void ReportDelegate(Level type, string msg, bool bOverwrite);

        /// <summary>
        /// Checks Abort before marshalling, so the thrown exception reaches the caller's thread and
        /// stops the test; Abort is reset first so only one call throws per click.
        /// </summary>
        public void Report(qualelia.Logging.Level type, string msg, bool bOverwrite)
        {
            if (this.Abort)
            {
                this.Abort = false;
                throw new Exception("Aborted by user");
            }
            if (this.InvokeRequired)
            {
                // Re-invokes itself synchronously on the UI thread, so the caller waits until the
                // message is added to the status box.
                this.Invoke(new ReportDelegate(Report), new object[] { type, msg, bOverwrite });
                return;
            }
            tbStatus.AddMessage(type, msg, bOverwrite);
        }
        #endregion

        #region update editable fields
        /// <summary>
        /// Search is case-insensitive on an upper-cased copy of the text; for field "Value" and
        /// text "x [value] y" the match starts at 2 with length 7. Fields refused by IsFieldAllowed
        /// for this box stay unformatted.
        /// </summary>
        private void UpdateColor(EmailFieldConfig field, RichTextBox rtb)
        {
            if (string.IsNullOrEmpty(field.Name)) { return; }

            string text = rtb.Text.ToUpperInvariant();
            string fieldName = '[' + field.Name.ToUpperInvariant() + ']';

            int pos = text.IndexOf(fieldName);
            if (pos < 0) { return; }

            // check if field configured is correct
            if (IsFieldAllowed != null && !IsFieldAllowed(field, (EmailProperty)rtb.Tag)) { return; }

            while (pos >= 0)
            {
                rtb.Select(pos, fieldName.Length);
                rtb.SelectionFont = fontField;
                rtb.SelectionColor = System.Drawing.Color.Red;
                pos = text.IndexOf(fieldName, pos + fieldName.Length - 1); // setting font seems to delete a char => use -1
            }
        }
        #endregion

        #region set Subject / Body
        public void SetSubject(string subject)
        {
            rtbSubject.Text = subject;
        }

        public void SetBodyCue(string message)
        {
            rtbBody.Cue = message;
        }
        #endregion

        #region update RichTextbox
        /// <summary>
        /// Resets the whole text to the box's own font and colour, then highlights fields from the
        /// data source and the tree's additional fields. The caret and, on Windows, the scroll
        /// position are saved before and restored after, with redrawing suspended so the selection
        /// changes do not flicker.
        /// </summary>
        private void UpdateTextbox(RichTextBox rtb)
        {
            if (itf == null || rtb==null) return;

            //turn off redrawing
            if (IsWindows) SendMessage(rtb.Handle, WM_SETREDRAW, new IntPtr(0), new IntPtr(0));

            //Get scrollbar position
            System.Drawing.Point p = System.Drawing.Point.Empty;
            if (IsWindows) SendMessage(rtb.Handle, EM_GETSCROLLPOS, new IntPtr(0), ref p);

            int cursorPosition = rtb.SelectionStart;
            //set all text black and last selection white
            rtb.Select(0, rtb.Text.Length);
            rtb.SelectionFont = rtb.Font;
            rtb.SelectionColor = rtb.ForeColor;
            foreach (EmailFieldConfig field in itf.Fields)
                UpdateColor(field, rtb);

            // all additional fields
            if (fieldsTree != null)
                foreach (EmailFieldConfig field in fieldsTree.AdditionalFields)
                    UpdateColor(field, rtb);

            // clear last
            rtb.Select(rtb.Text.Length, 0);
            rtb.SelectionFont = rtb.Font;
            rtb.SelectionColor = rtb.ForeColor;
            rtb.Select(cursorPosition, 0);

            //Restore scroll
            if (IsWindows) SendMessage(rtb.Handle, EM_SETSCROLLPOS, new IntPtr(0), ref p);

            //turn on redrawing
            if (IsWindows) SendMessage(rtb.Handle, WM_SETREDRAW, new IntPtr(1), new IntPtr(0));
            rtb.Invalidate();
        }
        #endregion

        #region richtexbox event handlers

        private void ControlTextChanged(object sender, EventArgs e)
        {
            UpdateTextbox(sender as RichTextBox);
        }

        /// <summary>
        /// Also handles DragOver. Copy is offered only for EmailFieldDragObject data with at least
        /// one field allowed in the target box.
        /// </summary>
        private void ControlDragEnter(object sender, DragEventArgs e)
        {
            Control ctrl = sender as Control;
            if (ctrl == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            if (!e.Data.GetDataPresent(typeof(EmailFieldDragObject)))
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            var drag = e.Data.GetData(typeof(EmailFieldDragObject)) as EmailFieldDragObject;
            e.Effect = drag.Fields.Any(f => this.IsFieldAllowed == null || this.IsFieldAllowed(f, (EmailProperty)(ctrl.Tag)))
                ? DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>
        /// Only the allowed fields of a dropped set are inserted, each at the current caret in
        /// turn.
        /// </summary>
        private void ControlDragDrop(object sender, DragEventArgs e)
        {
            var drag = e.Data.GetData(typeof(EmailFieldDragObject)) as EmailFieldDragObject;
            if (drag == null) return;

            var tb = sender as System.Windows.Forms.TextBoxBase;
            if (tb == null) return;

            foreach (EmailFieldConfig f in drag.Fields)
            {
                if (IsFieldAllowed == null || IsFieldAllowed(f, (EmailProperty)tb.Tag))
                    InsertField(f.Name, tb);
            }
        }

        private void ControlLostFocus(object sender, EventArgs e)
        {
            this.lastFocusControl = sender as System.Windows.Forms.TextBoxBase;
        }

        /// <summary>
        /// Ctrl+V and Shift+Insert are intercepted: images and file lists are dropped, and RTF
        /// content is pasted as plain text so it cannot bring its own formatting.
        /// </summary>
        private void ControlKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Control && e.KeyCode == Keys.V)
                || (e.Shift && e.KeyCode == Keys.Insert))
            {
                // disallow formatting on rtf text
                if (Clipboard.ContainsImage() || Clipboard.ContainsFileDropList())
                {
                    e.Handled = true;
                }
                else if (Clipboard.ContainsData(DataFormats.Rtf))
                {
                    var rtb = sender as RichTextBox;
                    if (rtb != null)
                    {
                        rtb.Paste(DataFormats.GetFormat(DataFormats.Text));
                        e.Handled = true;
                    }
                }
            }
        }
        #endregion
        #region insert field into textbox

        /// <summary>
        /// Wraps the name in brackets and inserts it at the caret, clamped to the text length. In
        /// the attachment box a ';' separator is prepended unless the caret is at the start or
        /// already follows ';': "a.txt" with the caret at 5 and field "F" becomes "a.txt;[F]" with
        /// the caret at 9. Assigning Text raises TextChanged, which recolours the box.
        /// </summary>
        private void InsertField(string field, TextBoxBase tb)
        {
            string fieldToInsert = field;
            if (!string.IsNullOrEmpty(fieldToInsert))
            {
                int cursorPosition = tb.SelectionStart;
                if (cursorPosition >= tb.Text.Length)
                    cursorPosition = tb.Text.Length;

                string fieldText = '[' + fieldToInsert + ']';
                bool needSemicolon =
                    tb == (TextBoxBase)rtbAttachment   // this is the attachment
                    && tb.Text.Length > 0 // it's not emtpy
                    && cursorPosition > 0 // it's not at start of field
                    && (tb.Text[cursorPosition - 1] != ';'); // insert separator ';' for semicolon

                if (needSemicolon)  
                    fieldText = ';' + fieldText;

                tb.Text = tb.Text.Insert(cursorPosition, fieldText);

                tb.SelectionStart = cursorPosition + fieldText.Length;
                tb.SelectionLength = 0;
            }
        }

        /// <summary>
        /// The tree raises FieldDoubleClick with the field itself as sender; nothing is inserted
        /// before any configured box has lost focus.
        /// </summary>
        private void TreeDoubleClick(object sender, EventArgs e)
        {
            var f = sender as EmailFieldConfig;
            if (f == null) return;

            if (this.lastFocusControl != null)
            {
                if (IsFieldAllowed == null || IsFieldAllowed(f, (EmailProperty)this.lastFocusControl.Tag))
                    InsertField(f.Name, this.lastFocusControl);
            }
        }
        #endregion

        #region Abort

        /// <summary>
        /// Set by a second click on the test button; read and reset by Report, and cleared by
        /// Finished and by the start of a new test.
        /// </summary>
        public bool Abort
        {
            get;
            set;
        }
        #endregion

        #region button and account selection change

        /// <summary>
        /// The same button starts a test and, while one runs, requests an abort. Settings are saved
        /// first so the test uses what is on screen; with no SendTestEmail handler Finished
        /// restores the idle state at once.
        /// </summary>
        private void btnTest_Click(object sender, EventArgs e)
        {
            if (bTesting)
                Abort = true;
            else
            {
                this.SaveData();
                //clear log
                Abort = false;
                this.bTesting = true;
                this.btnTest.Enabled = true;
                this.btnTest.Text = Properties.Resources.EmailAbortTestEmail;
                tbStatus.Text = "";
                this.Cursor = Cursors.WaitCursor;
                tbStatus.Cursor = Cursors.WaitCursor;
                if (SendTestEmail != null)
                    SendTestEmail(this);
                else
                    Finished();
            }
        }

        private void SelectedAccountChanged(object sender, EventArgs e)
        {
            // The test button is usable only while an account is selected.
            btnTest.Enabled = cbAccount.SelectedIndex > -1;
        }
        #endregion
        #region splitter and position handling
        /// <summary>
        /// Moving focus off the tree makes the text box lose focus later on, so lastFocusControl is
        /// updated and double-click insertion targets a box again.
        /// </summary>
        private void OnSplitterMoved(object sender, SplitterEventArgs e)
        {
            // Move focus from fields treeview so double-clicking can access textboxes again.
            if (this.ContainsFocus)
                lbFields.Select();
        }

        private void rtbAttachment_MouseEnter(object sender, EventArgs e)
        {
            // Turning the tooltip off and on again resets its state each time the pointer enters
            // the attachment box.
            toolTip1.Active = false;
            toolTip1.Active = true;
        }
        #endregion

        #region Form Controls EnabledState
        /// <summary>
        /// Disabling clears every input and unbinds the account list, so nothing from a previous
        /// message stays visible; enabling leaves the contents for LoadData to fill.
        /// </summary>
        private void FormEnabledState(bool bEnable)
        {
            this.mainContainer.Panel2.Enabled = bEnable;

            if (bEnable == false)
            {
                if (!bHideAttachment)
                    this.rtbAttachment.Text = "";
                this.rtbBcc.Text = "";
                this.rtbBody.Text = "";
                this.rtbCc.Text = "";
                this.rtbSubject.Text = "";
                this.rtbTo.Text = "";
                this.cbAccount.DataSource = null;
                this.numDeadTime.Value = 0.0M;
                this.sudRetryPeriod.TimeSpanValue = default(TimeSpan);
                this.sudRetryTotal.TimeSpanValue = default(TimeSpan);
                this.ckMarkDelayed.Checked = false;
            }
        }
        #endregion

        /// <summary>
        /// Raised only for user edits of the subject, not for text set by LoadData.
        /// </summary>
        public event EventHandler SubjectChanged;

        private void rtbSubject_TextChanged(object sender, EventArgs e)
        {
            if (!this.bIgnoreChanges && SubjectChanged != null)
            {
                SubjectChanged(sender, e);
            }
        }

        /// <summary>
        /// Whether the dead time controls are enabled.
        /// </summary>
        public bool DeadTimeEnabled
        {
            // Only the numeric input is read; the setter keeps both labels in step with it.
            get
            {
                return this.numDeadTime.Enabled;
            }
            set
            {
                numDeadTime.Enabled = value;
                lbDeadTime.Enabled = value;
                lbDeadSeconds.Enabled = value;
            }
        }

        /// <summary>
        /// Accounts with Enabled false get the localised "disabled" text appended to their name in
        /// the list; other items and non-string conversions keep the default formatting.
        /// </summary>
        private void cbAccount_Format(object sender, ListControlConvertEventArgs e)
        {
            var who = e.ListItem as EmailAccountSettings;
            if (who == null) return;
            if (e.DesiredType != typeof(string)) return;
            if (who.Enabled)
                e.Value = who.AccountName;
            else
                e.Value = who.AccountName + " (" + Properties.Resources.Disabled + ")";
        }
    }
}
