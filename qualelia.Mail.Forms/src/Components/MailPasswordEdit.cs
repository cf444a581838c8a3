using System.Windows.Forms;

namespace qualelia.Mail.Forms.Components
{
    /// <summary>
    /// A masked text box for a password; ReplaceControl puts it in place of a designer text box.
    /// </summary>
    public class MailPasswordEdit : TextBox
    {
        public MailPasswordEdit()
        {
            UseSystemPasswordChar = true;
        }

        public string Password
        {
            get { return Text; }
            set { Text = value ?? ""; }
        }

        public static MailPasswordEdit ReplaceControl(TextBox placeholder)
        {
            var edit = new MailPasswordEdit
            {
                Name = placeholder.Name,
                Location = placeholder.Location,
                Size = placeholder.Size,
                Anchor = placeholder.Anchor,
                TabIndex = placeholder.TabIndex,
                Enabled = placeholder.Enabled
            };
            Control parent = placeholder.Parent;
            if (parent != null)
            {
                int index = parent.Controls.GetChildIndex(placeholder);
                parent.Controls.Remove(placeholder);
                parent.Controls.Add(edit);
                parent.Controls.SetChildIndex(edit, index);
            }
            placeholder.Dispose();
            return edit;
        }
    }
}
