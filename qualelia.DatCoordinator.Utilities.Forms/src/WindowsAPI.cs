/*
 * Flag values and a P/Invoke binding for Shlwapi's SHAutoComplete, which the text box calls with
 * its window handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace qualelia.DatCoordinator.Utilities.Forms
{
    /// <summary>
    /// Backed by uint so 0x80000000 fits; the low bits pick sources and the high bits force suggest
    /// and append on or off.
    /// </summary>
    [Flags]
    internal enum SHAutoCompleteFlags : uint
    {
        SHACF_DEFAULT = 0,
        SHACF_FILESYSTEM = 1,
        SHACF_URLHISTORY = 2,
        SHACF_URLMRU = 4,
        SHACF_USETAB = 8,
        SHACF_FILESYS_ONLY = 16,
        SHACF_FILESYS_DIRS = 32,
        SHACF_URLALL = (SHACF_URLHISTORY | SHACF_URLMRU),

        SHACF_AUTOSUGGEST_FORCE_ON = 0x10000000,
        SHACF_AUTOSUGGEST_FORCE_OFF = 0x20000000,
        SHACF_AUTOAPPEND_FORCE_ON = 0x40000000,
        SHACF_AUTOAPPEND_FORCE_OFF = 0x80000000
    }

    internal static class WindowsAPI
    {
        /// <summary>
        /// Returns an HRESULT as int.
        /// </summary>
        [DllImport("Shlwapi.dll", EntryPoint = "SHAutoComplete")]
        public static extern int SHAutoComplete(IntPtr handle, SHAutoCompleteFlags flags);
    }
}
