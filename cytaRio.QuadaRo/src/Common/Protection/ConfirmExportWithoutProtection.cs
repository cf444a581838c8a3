/*
 * Asks the user, through the shared password dialog in export mode, to confirm a protection
 * scheme's password before its elements are exported. GetPasswordConfirmation stores the scheme in
 * a field only while the dialog is open, so that the CheckHashedPassword callback the dialog calls
 * can compare hashes against it. It then clears the field, disposes the form and returns the
 * dialog's result.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace cytaRio.QuadaRo.Common.Protection
{
    public class ConfirmExportWithoutProtection : IConfirmExportWithoutProtection
    {
        /// <summary>
        /// Holds a scheme only for the duration of a dialog and is null at all other times. While
        /// it is null, CheckHashedPassword accepts any password.
        /// </summary>
        private CProtectionScheme scheme;
        private readonly Control parentWindow;

        public ConfirmExportWithoutProtection(Control parentWindow)
        {
            this.parentWindow = parentWindow;
        }

        public DialogResult GetPasswordConfirmation(CProtectionScheme scheme, List<IProtectableElement> elements)
        {
            // Without a parent window, no dialog is shown and the caller gets Cancel, as if the
            // user had declined.
            if (parentWindow == null)
            {
                return DialogResult.Cancel;
            }
            this.scheme = scheme;
            var form = new ProtectionExportEnterPasswordForm(CheckHashedPassword, elements, scheme, false)
            {
                StartPosition = FormStartPosition.CenterParent
            };
            form.ShowDialog(parentWindow);
            var result = form.DialogResult;

            // Cleared so that the field holds a scheme only while its dialog is open.
            this.scheme = null;
            form.Dispose();
            return result;
        }

        public DialogResult GetPasswordConfirmation(CProtectionScheme scheme)
        {
            // An empty list leaves the dialog's element box blank.
            return GetPasswordConfirmation(scheme, new List<IProtectableElement>());
        }

        private ProtectionProblem CheckHashedPassword(byte[] hashedPassword)
        {
            if (scheme == null)
            {
                return ProtectionProblem.OK;
            }
            bool OK = scheme.ProtectionInfo.CheckPassword(hashedPassword);

            return OK ? ProtectionProblem.OK : ProtectionProblem.IncorrectPassword;       
        }
    }
}
