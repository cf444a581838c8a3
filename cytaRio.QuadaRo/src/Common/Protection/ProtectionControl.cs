/*
 * Password panel laid over protected content. The user types a password and presses the unlock
 * button or Enter, and the text goes to the CheckPassword delegate given to the constructor. The
 * delegate decides whether to unlock and performs the unlock itself. This control only shows an
 * error box when the delegate returns IncorrectPassword.
 */
using System;
using System.Windows.Forms;

using qualelia.View.Utility;
using cytaRio.QuadaRo.Properties;

namespace cytaRio.QuadaRo.Common.Protection
{
    public partial class ProtectionControl : UserControl
    {
        private readonly CheckPassword checkPasswordHandler;
        private readonly PasswordEdit tbPassEdit;

        /// <summary>
        /// Without a handler, pressing the unlock button or Enter does nothing.
        /// </summary>
        public ProtectionControl()
        {
            InitializeComponent();

            // Swaps the designer's text box for a PasswordEdit, so this call must follow
            // InitializeComponent. Key handling is attached to the PasswordEdit's inner control.
            tbPassEdit = PasswordEdit.ReplaceControl(tbPass);

            tbPassEdit.MainControl.KeyPress += OnKeyPress;
        }

        public ProtectionControl(CheckPassword checkPasswordHandler)
        {
            InitializeComponent();

            tbPassEdit = PasswordEdit.ReplaceControl(tbPass);

            tbPassEdit.MainControl.KeyPress += OnKeyPress;

            this.checkPasswordHandler = checkPasswordHandler;
            Locked = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Set to false only in the handler constructor; nothing in this class sets it to true.
        /// </summary>
        public bool Locked
        {
            get;
            private set;
        }

        private void btnUnlock_Click(object sender, EventArgs e)
        {
            Unlock();
        }

        private void OnKeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                // Marked handled so that Enter is not processed further by the text box.
                e.Handled = true;
                Unlock();
            }
        }

        private void Unlock()
        {
            if (checkPasswordHandler != null)
            {                
                var problem = checkPasswordHandler(tbPassEdit.Password);
                // Other results, such as NoPassword, produce no message.
                if (problem == ProtectionProblem.IncorrectPassword)
                {
                    MessageBox.Show(this, Resources.ProtectionPasswordIncorrect, Resources.ProtectionIncorrectPassword, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        public void ClearPassword()
        {
            // Empties the field when the owner switches to another element.
            tbPassEdit.Password = String.Empty;
        }
    }
}
