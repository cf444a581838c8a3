/*
 * Declares a user-name display mode (login, display or both) and a password-validation callback
 * that returns failure text through errorMessage.
 */
using System.ComponentModel;
using System.Windows.Forms;
using qualelia.User.Forms.Controls.ObjectPicker;

namespace qualelia.User.Forms.Controls
{
    #region Enumerations

    public enum ADUserNameMode { LoginName = 0, DisplayName, Both };

    #endregion

    #region Delegates

    public delegate bool ValidatePasswordDelegate(object sender, string password, out string errorMessage);

    #endregion
}
