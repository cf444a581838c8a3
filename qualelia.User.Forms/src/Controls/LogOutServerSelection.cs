using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using qualelia.User.Forms.Properties;

namespace qualelia.User.Forms.Controls
{
    /// <summary>
    /// Asks which providers to log out of: Selection 0 servers, 1 clients, 2 all, -1 none. All is
    /// preselected, so a caller that shows no dialog (one provider) logs out of it.
    /// </summary>
    public class LogOutServerSelection : Form
    {
        private readonly RadioButton[] options;

        public LogOutServerSelection(List<IUserProvider> providers)
        {
            DialogLayout.Setup(this, Resources.LogOut_Title, 3);
            options = new[]
            {
                DialogLayout.AddOption(this, Resources.LogOut_Servers, 0),
                DialogLayout.AddOption(this, Resources.LogOut_Clients, 1),
                DialogLayout.AddOption(this, Resources.LogOut_All, 2),
            };
            options[0].Enabled = providers.Any(p => p.ServerType == ServerType.Server);
            options[1].Enabled = providers.Any(p => p.ServerType == ServerType.Client);
            options[2].Checked = true;
        }

        public int Selection
        {
            get
            {
                for (int i = 0; i < options.Length; i++)
                    if (options[i].Checked)
                        return i;
                return -1;
            }
        }
    }
}
