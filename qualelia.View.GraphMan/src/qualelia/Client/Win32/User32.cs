using System;
using System.Runtime.InteropServices;
using qualelia.View.Utility;

namespace qualelia.Client.Win32
{
    /// <summary>
    /// The user32 calls of the graph's scroll-by-blit path. Off Windows the pending update area
    /// can't be read, so GetUpdateRect reports one and the callers repaint instead of scrolling.
    /// </summary>
    internal static class User32
    {
        public const int WM_KEYDOWN = Win32Cons.WM_KEYDOWN;
        public const int WM_KEYUP = Win32Cons.WM_KEYUP;

        private static readonly bool isWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        [DllImport("user32.dll", EntryPoint = "GetUpdateRect")]
        private static extern bool NativeGetUpdateRect(IntPtr hWnd, ref RECT rect, bool erase);

        public static bool GetUpdateRect(IntPtr hWnd, ref RECT rect, bool erase)
        {
            return !isWindows || NativeGetUpdateRect(hWnd, ref rect, erase);
        }

        [DllImport("user32.dll")]
        public static extern RegionType ScrollWindowEx(IntPtr hWnd, int dx, int dy, ref RECT prcScroll, ref RECT prcClip, IntPtr hrgnUpdate, ref RECT prcUpdate, uint flags);
    }
}
