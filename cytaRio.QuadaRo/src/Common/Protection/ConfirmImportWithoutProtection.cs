/*
 * Runs the same confirmation flow as for export, but for import: the shared dialog is opened with
 * its import flag, which hides the do-not-export button. The user can therefore only confirm with
 * the password or cancel. All four overloads funnel into the one that takes an owner. That
 * overload sets the scheme field for the CheckHashedPassword callback, shows the dialog modally,
 * then clears the field and disposes the form.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace cytaRio.QuadaRo.Common.Protection
{
    public class ConfirmImportWithoutProtection : IConfirmImportWithoutProtection
    {
        private CProtectionScheme scheme;
        private readonly Control parentWindow;

        public ConfirmImportWithoutProtection(Control parentWindow)
        {
            this.parentWindow = parentWindow;
        }

        /// <summary>
        /// Unlike the overloads that use parentWindow, this one shows the dialog for whatever owner
        /// is passed, without a null check.
        /// </summary>
        public DialogResult GetPasswordConfirmation(CProtectionScheme scheme, List<IProtectableElement> elements, IWin32Window owner)
        {
            this.scheme = scheme;
            var form = new ProtectionExportEnterPasswordForm(CheckHashedPassword, elements, scheme, true)
            {
                StartPosition = FormStartPosition.CenterParent
            };
            form.ShowDialog(owner);
            var result = form.DialogResult;

            this.scheme = null;
            form.Dispose();
            return result;
        }

        public DialogResult GetPasswordConfirmation(CProtectionScheme scheme, List<IProtectableElement> elements)
        {
            // Only the overloads that fall back to parentWindow return Cancel when it is null.
            if (parentWindow == null)
            {
                return DialogResult.Cancel;
            }

            return GetPasswordConfirmation(scheme, elements, parentWindow);
        }

        public DialogResult GetPasswordConfirmation(CProtectionScheme scheme)
        {
            return GetPasswordConfirmation(scheme, new List<IProtectableElement>());
        }

        public DialogResult GetPasswordConfirmation(CProtectionScheme scheme, IWin32Window owner)
        {
            return GetPasswordConfirmation(scheme, new List<IProtectableElement>(), owner);
        }

        private ProtectionProblem CheckHashedPassword(byte[] hashedPassword)
        {
            // With no stored scheme, the check passes.
            if (scheme == null)
            {
                return ProtectionProblem.OK;
            }
            bool OK = scheme.ProtectionInfo.CheckPassword(hashedPassword);

            return OK ? ProtectionProblem.OK : ProtectionProblem.IncorrectPassword;       
        }
    }
}
