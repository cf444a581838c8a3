/*
 * Text box with Ctrl+A select-all whose file-system autocomplete is switched through the shell's
 * SHAutoComplete on Windows, or through SetManagedAutoComplete elsewhere; SuggestDirectories only
 * takes effect at the next Enable or Disable call.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace qualelia.DatCoordinator.Utilities.Forms
{
    public partial class AutoCompleteTextBox : TextBox
    {
        [DefaultValue(false)]
        public bool SuggestDirectories { get; set; }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == (Keys.Control | Keys.A))
            {
                SelectAll();
                return true; // suppress the default handling
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Chooses the completion source: directories only (32) or file-system paths (16).
        /// </summary>
        private SHAutoCompleteFlags GetFlagType()
        {
            if (SuggestDirectories)
            {
                return SHAutoCompleteFlags.SHACF_FILESYS_DIRS;
            }
            return SHAutoCompleteFlags.SHACF_FILESYS_ONLY;
        }

        public void EnableAutoComplete()
        {
            if (!OnWindows) { SetManagedAutoComplete(true); return; }
            SHAutoCompleteFlags t = GetFlagType();
            // Example: with SuggestDirectories false this gives 16 | 0x10000000 | 0x40000000 =
            // 0x50000010, so the suggestion list and inline append are both on.
            t |= SHAutoCompleteFlags.SHACF_AUTOSUGGEST_FORCE_ON;
            // Reading Handle creates the window if it does not exist yet; the returned HRESULT is
            // ignored.
            WindowsAPI.SHAutoComplete(Handle, t | SHAutoCompleteFlags.SHACF_AUTOAPPEND_FORCE_ON);
        }

        public void DisableAutoComplete()
        {
            if (!OnWindows) { SetManagedAutoComplete(false); return; }
            SHAutoCompleteFlags t = GetFlagType();
            t |= SHAutoCompleteFlags.SHACF_AUTOSUGGEST_FORCE_OFF;
            WindowsAPI.SHAutoComplete(Handle, t | SHAutoCompleteFlags.SHACF_AUTOAPPEND_FORCE_OFF);
        }
    }
}
