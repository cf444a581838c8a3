using System.Runtime.InteropServices;

namespace qualelia.Utility.Win32
{
    /// <summary>Win32 POINT, as HD_HITTESTINFO holds it.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int x;
        public int y;
    }
}
