/*
 * Modal dialog that asks for a protection scheme's password, used for both export and import
 * depending on a constructor flag. It shows the scheme's id, version and name and a list of the
 * affected elements. It hashes the typed password with SHA256 and passes the hash to the caller's
 * CheckHashedPassword callback. The dialog ends with OK only after the callback returns OK.
 * Cancel, and in export mode Abort from the do-not-export button, end it without any check.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using qualelia.View.Utility;
using cytaRio.QuadaRo.Properties;

namespace cytaRio.QuadaRo.Common.Protection
{
    public partial class ProtectionExportEnterPasswordForm : Form
	{
        private readonly PasswordEdit tbPasswordEdit;
        private readonly CheckHashedPassword checkHashedPasswordHandler;
        private readonly List<IProtectableElement> elements;
        /// <summary>
        /// Keeps OnActivated from refocusing the password box every time the form is reactivated.
        /// </summary>
        private bool bAlreadyActivated;

        public ProtectionExportEnterPasswordForm(CheckHashedPassword checkHashedPasswordHandler,
            List<IProtectableElement> elements, CProtectionScheme scheme, bool bUseImportForm)
        {
            InitializeComponent();

            tbPasswordEdit = PasswordEdit.ReplaceControl(tbPassword);
            tbPasswordEdit.MainControl.KeyPress += OnKeyPress;

            this.checkHashedPasswordHandler = checkHashedPasswordHandler;
            this.elements = elements;

            // Import mode hides the do-not-export button and moves OK into its place, leaving only
            // OK and Cancel.
            if (bUseImportForm)
            {
                Text = Resources.RaiseProtectionForImport;
                btnDoNotExport.Visible = false;
                btnOk.Location = btnDoNotExport.Location;
            }
            else
            {
                Text = Resources.RaiseProtectionForExport;
                btnDoNotExport.Text = Resources.DoNotExport;
            }

            tbSchemeId.Text = scheme.Identifier.GetIdString();
            tbSchemeVersion.Text = scheme.Identifier.GetVersionString();
            tbSchemeName.Text = scheme.Name;

            InitElements();
        }

        protected override void OnActivated(EventArgs e)
        {
            // Only the first activation focuses the password box and selects its text. Later
            // activations, such as returning from the error box, leave the caret where the user
            // left it.
            if (!bAlreadyActivated)
            {
                tbPasswordEdit.MainControl.Focus();
                tbPasswordEdit.MainControl.SelectAll();
                bAlreadyActivated = true;
            }

            base.OnActivated(e);
        }

        private void InitElements()
        {
            var sb = new StringBuilder();
            // Writes one line per element: a dash, the element type's display text, a space, then
            // the name. For example, type text T and name N give "-T N". An empty list leaves the
            // box empty.
            foreach (var element in elements)
            {
                var type = EnumUtilityShared.GetStringByEnum(element.ProtectionType);
                sb.Append('-');
                sb.Append(type);
                sb.Append(' ');
                sb.AppendLine(element.Name);
            }
            tbElements.Text = sb.ToString();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void btnDoNotExport_Click(object sender, EventArgs e)
        {
            // The caller receives Abort for the do-not-export choice, which keeps it distinct from
            // Cancel.
            DialogResult = DialogResult.Abort;
            Close();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            ConfirmAndClose();
        }

        private void ConfirmAndClose()
        {
            var hasher = CPasswordHasher.GetHasher(ProtectionHashType.SHA256);
            byte[] hashedPassword = hasher.HashPassword(tbPasswordEdit.Password);

            var problem = checkHashedPasswordHandler(hashedPassword);
            // Any result other than OK, not only IncorrectPassword, shows the incorrect-password
            // message and keeps the dialog open for another try.
            if (problem !=  ProtectionProblem.OK)
            {
                MessageBox.Show(this, Resources.ProtectionPasswordIncorrect, Resources.ProtectionIncorrectPassword, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Setting DialogResult on a modal form closes it, so no Close call is needed.
            DialogResult = DialogResult.OK;
        }

        private void OnKeyPress(object sender, KeyPressEventArgs e)
        {
            // Pressing Enter in the password box or in any of the read-only scheme fields confirms
            // the dialog.
            if (e.KeyChar == '\r')
            {
                ConfirmAndClose();
                e.Handled = true;
            }
        }
    }
}
