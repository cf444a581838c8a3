/*
 * Asks for an acknowledgement comment in a DevExpress combo box that takes the place of the
 * designer's text box and copies its list and settings from the given repository item. Enter, or
 * picking an entry from the open list, closes the dialog with OK. Clear readies the box before
 * each showing, and Comment or RawComment then read the result; RawComment escapes backslashes and
 * marks texts found in the given set.
 */
using qualelia.Client.View;
using qualelia.View.Utility;
using qualelia.View.Utility.Properties;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;



namespace qualelia.View.EventTable.Dialogs
{
    public partial class FormAckComment : DisablableViewForm
    {
        private readonly ComboBoxEdit edit;
        /// <summary>
        /// Texts that RawComment marks with a leading backslash and space; may be null, and then no
        /// text is marked.
        /// </summary>
        private readonly HashSet<string> set;

        public FormAckComment(IView v, RepositoryItemComboBox repo, HashSet<string> set)
            : base(v)
        {
            InitializeComponent();
            Icon = Resources.braces;

            this.set = set;

            this.edit = new ComboBoxEdit();
            this.edit.Properties.Assign(repo);
            this.edit.Size = tb.Size;
            this.edit.Location = tb.Location;
            this.edit.TabIndex = tb.TabIndex;
            this.edit.Anchor = tb.Anchor;

            this.edit.KeyDown += Edit_KeyDown;
            this.edit.SelectedValueChanged += Edit_SelectedValueChanged;

            this.Controls.Add(this.edit);
            // The text box only served as a layout template: once its size, location, tab order
            // and anchor are copied it is removed and disposed.
            this.Controls.Remove(this.tb);

            this.tb.Dispose();


            this.edit.Focus();
        }

        void Edit_KeyDown(object sender, KeyEventArgs e)
        {
            // While the list is open, Enter belongs to the list's own selection, so it must not
            // close the dialog here.
            if (this.edit.IsPopupOpen)
                return;

            if (e.KeyCode == Keys.Return && btnOk.Enabled)
                this.DialogResult = DialogResult.OK;
        }

        void Edit_SelectedValueChanged(object sender, System.EventArgs e)
        {
            // A value change while the list is open is taken as a pick from the list and closes
            // the dialog at once.
            if (this.edit.IsPopupOpen )
                this.DialogResult = DialogResult.OK;
        }

        public void Clear()
        {
            this.edit.Text = string.Empty;
            this.edit.EditValue = string.Empty;
            // The form is shown again for each comment: the box, not the button last pressed, takes what is typed.
            this.ActiveControl = this.edit;
        }

        public string Comment
        {
            get { return this.edit.Text; }
        }

        public string RawComment
        {
            get 
            {
                string s = string.Empty;
                // Example: text a\b not in the set gives a\\b; the same text in the set gives \
                // a\\b.
                if (set != null && set.Contains(this.edit.Text))
                    s += @"\ ";

                return s + this.edit.Text.Replace(@"\", @"\\"); 
            }
        }

        public override void EnableOrDisable(bool bEnable)
        {
            // Only OK follows the enable state; Cancel stays usable.
            btnOk.Enabled = bEnable;
        }
    }
}
