/*
 * Import-only password dialog with the same layout and checking as the shared export/import
 * dialog. It has no do-not-export button and no mode flag, so its title comes from the designer
 * resources. It shows the scheme's id, version and name and the affected elements, and hashes the
 * typed password with SHA256. The dialog ends with OK only when the caller's CheckHashedPassword
 * callback returns OK. The Cancel button or Escape end it without a check.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using qualelia.View.Utility;
using cytaRio.QuadaRo.Properties;

namespace cytaRio.QuadaRo.Common.Protection
{
    public partial class ProtectionImportEnterPasswordForm : Form
    {
        private readonly PasswordEdit tbPasswordEdit;
        private readonly CheckHashedPassword checkHashedPasswordHandler;
        private readonly List<IProtectableElement> elements;
        /// <summary>
        /// Set on first activation so that the password box is focused and its text selected only
        /// once.
        /// </summary>
        private bool bAlreadyActivated;

        public ProtectionImportEnterPasswordForm(CheckHashedPassword checkHashedPasswordHandler,
            List<IProtectableElement> elements, CProtectionScheme scheme)
        {
            InitializeComponent();

            tbPasswordEdit = PasswordEdit.ReplaceControl(tbPassword);
            tbPasswordEdit.MainControl.KeyPress += OnKeyPress;

            this.checkHashedPasswordHandler = checkHashedPasswordHandler;
            this.elements = elements;

            tbSchemeId.Text = scheme.Identifier.GetIdString();
            tbSchemeVersion.Text = scheme.Identifier.GetVersionString();
            tbSchemeName.Text = scheme.Name;

            InitElements();
        }

        protected override void OnActivated(EventArgs e)
        {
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
            // Each line reads "-T N" for element type text T and name N; no elements give an empty
            // box.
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

        private void btnOk_Click(object sender, EventArgs e)
        {
            ConfirmAndClose();
        }

        private void ConfirmAndClose()
        {
            var hasher = CPasswordHasher.GetHasher(ProtectionHashType.SHA256);
            byte[] hashedPassword = hasher.HashPassword(tbPasswordEdit.Password);

            var problem = checkHashedPasswordHandler(hashedPassword);
            // Every result other than OK shows the same message and leaves the dialog open.
            if (problem != ProtectionProblem.OK)
            {
                MessageBox.Show(this, Resources.ProtectionPasswordIncorrect, Resources.ProtectionIncorrectPassword, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // On a modal form, this closes the dialog with OK.
            DialogResult = DialogResult.OK;
        }

        private void OnKeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                // Marked handled after confirming so that Enter is not passed on to the text box.
                ConfirmAndClose();
                e.Handled = true;
            }
        }
    }
}
