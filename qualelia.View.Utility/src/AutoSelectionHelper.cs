using System;
using System.Windows.Forms;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Makes text boxes and numeric fields select their whole content when they get the focus.
    /// </summary>
    public static class AutoSelectionHelper
    {
        public static void Register(Control.ControlCollection controls)
        {
            foreach (Control c in controls)
            {
                if (c is TextBoxBase tb)
                    tb.Enter += (s, e) => tb.BeginInvokeIfCreated(tb.SelectAll);
                else if (c is NumericUpDown nud)
                    nud.Enter += (s, e) => nud.BeginInvokeIfCreated(() => nud.Select(0, nud.Text.Length));
                if (c.Controls.Count > 0)
                    Register(c.Controls);
            }
        }

        private static void BeginInvokeIfCreated(this Control c, Action a)
        {
            if (c.IsHandleCreated)
                c.BeginInvoke(a);
            else
                a();
        }
    }
}
