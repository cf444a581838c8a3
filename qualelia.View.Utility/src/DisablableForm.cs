using System;
using System.Windows.Forms;

using qualelia.Client.View;

namespace qualelia.View.Utility
{
    /// <summary>
    /// A dialog whose input can be switched off while the data it edits is not to be changed.
    /// </summary>
    public class DisablableForm : Form
    {
        /// <summary>
        /// Switches the input on or off; derived dialogs keep their Cancel button usable.
        /// </summary>
        public virtual void EnableOrDisable(bool bEnable)
        {
            foreach (Control c in Controls)
                c.Enabled = bEnable;
        }
    }

    /// <summary>
    /// A dialog of a view: it is disabled while the view is locked.
    /// </summary>
    public class DisablableViewForm : DisablableForm
    {
        public DisablableViewForm()
        {
        }

        public DisablableViewForm(IView view)
        {
            View = view;
            StartPosition = FormStartPosition.CenterParent;
        }

        public IView View { get; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (View != null && View.Locked)
                EnableOrDisable(false);
        }
    }
}
