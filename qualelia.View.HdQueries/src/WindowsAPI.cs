using System;
using System.Runtime.InteropServices;

namespace qualelia.Utility.Win32
{
    /// <summary>
    /// The user32 window style helper the grid calls. Off Windows there is no native window style to
    /// change, so nothing is done there.
    /// </summary>
    internal static class WindowsAPI
    {
        private const int GWL_EXSTYLE = -20;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Removes the remove bits, then adds the add bits to the extended style of the window.
        /// Returns false when the style was already so or can't be changed.
        /// </summary>
        public static bool ModifyStyleEx(IntPtr hWnd, int remove, int add)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return false;
            int style = GetWindowLong(hWnd, GWL_EXSTYLE);
            int newStyle = (style & ~remove) | add;
            if (style == newStyle)
                return false;
            SetWindowLong(hWnd, GWL_EXSTYLE, newStyle);
            return true;
        }
    }
}
