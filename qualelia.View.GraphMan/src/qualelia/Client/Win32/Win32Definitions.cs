/*
 * Mirrors Win32 values: GDI region result codes, the RGNDATA header layout with its bounding RECT,
 * and the special HWND_ z-order handles that SetWindowPos accepts.
 */
using System;
using qualelia.View.Utility;

namespace qualelia.Client.Win32
{
    public enum RegionType
    {
        ERROR = 0,
        NULLREGION = 1,
        SIMPLEREGION = 2,
        COMPLEXREGION = 3
    }

    public struct RGNDATAHEADER
    {
        public int dwSize;
        public int iType;
        public int nCount;
        public int nRgnSize;
        public RECT rcBound;
    }

    public struct RGNDATA
    {
        public RGNDATAHEADER rdh;
        public byte Buffer;
    }

    public enum SetWindowPosZOrder
    {
        HWND_TOP = 0,
        HWND_BOTTOM = 1,
        HWND_TOPMOST = -1,
        HWND_NOTOPMOST = -2
    }
}
