using System;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.Utility.TaskDialog
{
    public enum eSysIcons
    {
        Information,
        Question,
        Warning,
        Error
    }

    /// <summary>
    /// A message box with command buttons and a verification check box.
    /// </summary>
    public static class cTaskDialog
    {
        /// <summary>State of the verification check box of the last dialog.</summary>
        public static bool VerificationChecked { get; private set; }

        /// <summary>
        /// Shows the commands ('|' separated) as buttons; returns the index of the chosen one, -1 on cancel.
        /// </summary>
        public static int ShowCommandBox(IWin32Window owner, string title, string mainInstruction, string content, string expandedInfo,
            string footer, string verificationText, string commandButtons, bool showCancelButton, eSysIcons mainIcon, eSysIcons footerIcon)
        {
            using (var form = new Form { Text = title, FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink })
            {
                var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10), Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                panel.Controls.Add(new Label { Text = mainInstruction, AutoSize = true, MaximumSize = new Size(400, 0), Font = new Font(form.Font, FontStyle.Bold) });
                if (!string.IsNullOrEmpty(content))
                    panel.Controls.Add(new Label { Text = content, AutoSize = true, MaximumSize = new Size(400, 0) });
                int result = -1;
                var commands = (commandButtons ?? "").Split('|');
                for (int i = 0; i < commands.Length; i++)
                {
                    int index = i;
                    var b = new Button { Text = commands[i], AutoSize = true, MinimumSize = new Size(300, 0) };
                    b.Click += (s, e) => { result = index; form.DialogResult = DialogResult.OK; };
                    panel.Controls.Add(b);
                }
                var verify = new CheckBox { Text = verificationText, AutoSize = true, Visible = !string.IsNullOrEmpty(verificationText) };
                panel.Controls.Add(verify);
                if (showCancelButton)
                {
                    var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                    panel.Controls.Add(cancel);
                    form.CancelButton = cancel;
                }
                form.ShowDialog(owner);
                VerificationChecked = verify.Checked;
                return result;
            }
        }
    }
}
