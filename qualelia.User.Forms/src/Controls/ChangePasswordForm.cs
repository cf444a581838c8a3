using System;
using System.Windows.Forms;
using qualelia.User.Forms.Properties;

namespace qualelia.User.Forms.Controls
{
    /// <summary>
    /// Asks a new password (typed twice) for a user and sets it through the user's provider.
    /// </summary>
    public class ChangePasswordForm : Form
    {
        private readonly IUser user;
        private readonly IUserProvider provider;
        private readonly TextBox tbPassword, tbConfirm;

        public ChangePasswordForm(IUser user, IUserProvider provider)
        {
            this.user = user;
            this.provider = provider;
            DialogLayout.Setup(this, string.Format(Resources.ChangePassword_Title, user.Name), 2);
            tbPassword = DialogLayout.AddField(this, Resources.Field_NewPassword, 0, true);
            tbConfirm = DialogLayout.AddField(this, Resources.Field_ConfirmPassword, 1, true);
        }

        public string Password
        {
            get { return tbPassword.Text; }
            set { tbPassword.Text = tbConfirm.Text = value; }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (DialogResult != DialogResult.OK)
                return;
            try
            {
                if (tbPassword.Text != tbConfirm.Text)
                    throw new Exception(Resources.Error_PasswordMismatch);
                provider.ChangeUserPassword(user, tbPassword.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                e.Cancel = true;
            }
        }
    }
}
