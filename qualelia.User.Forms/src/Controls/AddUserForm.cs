using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia.User.Forms.Properties;

namespace qualelia.User.Forms.Controls
{
    /// <summary>
    /// Asks the name and password (typed twice) of a new local user.
    /// </summary>
    public class AddUserForm : Form
    {
        private readonly TextBox tbName, tbPassword, tbConfirm;

        public AddUserForm()
        {
            DialogLayout.Setup(this, Resources.AddUser_Title, 3);
            tbName = DialogLayout.AddField(this, Resources.Field_UserName, 0, false);
            tbPassword = DialogLayout.AddField(this, Resources.Field_Password, 1, true);
            tbConfirm = DialogLayout.AddField(this, Resources.Field_ConfirmPassword, 2, true);
        }

        public string UserName
        {
            get { return tbName.Text.Trim(); }
            set { tbName.Text = value; }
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
            string error = UserName.Length == 0 ? Resources.Error_UserNameEmpty
                : tbPassword.Text != tbConfirm.Text ? Resources.Error_PasswordMismatch : null;
            if (error != null)
            {
                MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                e.Cancel = true;
            }
        }
    }

    /// <summary>
    /// The layout the small user dialogs share: labelled rows, then OK and Cancel.
    /// </summary>
    internal static class DialogLayout
    {
        public static void Setup(Form form, string title, int rows)
        {
            form.Text = title;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterParent;
            form.MinimizeBox = form.MaximizeBox = form.ShowInTaskbar = false;
            form.ClientSize = new Size(340, 44 + rows * 28);
            Button ok = new Button { Text = Resources.Button_OK, DialogResult = DialogResult.OK, Location = new Point(172, 12 + rows * 28), Size = new Size(75, 23) };
            Button cancel = new Button { Text = Resources.Button_Cancel, DialogResult = DialogResult.Cancel, Location = new Point(253, 12 + rows * 28), Size = new Size(75, 23) };
            form.Controls.AddRange(new Control[] { ok, cancel });
            form.AcceptButton = ok;
            form.CancelButton = cancel;
        }

        public static TextBox AddField(Form form, string label, int row, bool password)
        {
            form.Controls.Add(new Label { Text = label, Location = new Point(12, 15 + row * 28), AutoSize = true });
            TextBox tb = new TextBox { Location = new Point(140, 12 + row * 28), Size = new Size(188, 20), UseSystemPasswordChar = password };
            form.Controls.Add(tb);
            return tb;
        }

        public static RadioButton AddOption(Form form, string text, int row)
        {
            RadioButton rb = new RadioButton { Text = text, Location = new Point(12, 12 + row * 28), Size = new Size(316, 22) };
            form.Controls.Add(rb);
            return rb;
        }
    }
}
