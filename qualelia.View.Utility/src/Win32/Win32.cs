using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace qualelia.View.Utility
{
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public RECT(int left, int top, int right, int bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

        public int Left => left;
        public int Top => top;
        public int Right => right;
        public int Bottom => bottom;
        public int Width => right - left;
        public int Height => bottom - top;

        public static RECT[] CopyFrom(RECT[] source)
        {
            return (RECT[])source?.Clone();
        }

        public Rectangle ToRectangle()
        {
            return Rectangle.FromLTRB(left, top, right, bottom);
        }

        public static implicit operator RECT(Rectangle r) => new RECT(r.Left, r.Top, r.Right, r.Bottom);

        public static implicit operator Rectangle(RECT r) => r.ToRectangle();
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int x;
        public int y;

        public POINT(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static POINT[] CopyFrom(POINT[] source)
        {
            return (POINT[])source?.Clone();
        }

        public static explicit operator POINT(PointF p) => new POINT((int)p.X, (int)p.Y);
    }

    public static class Win32Cons
    {
        public const int WM_PARENTNOTIFY = 0x0210;
        public const int WM_KEYDOWN = 0x0100;
        public const int WM_KEYUP = 0x0101;
        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_RBUTTONDOWN = 0x0204;
    }

    /// <summary>
    /// GDI calls of the fast drawing paths (Windows only).
    /// </summary>
    public static class Gdi32
    {
        public const int GM_ADVANCED = 2;
        public const int PS_SOLID = 0;

        public enum StockObject
        {
            WHITE_BRUSH = 0,
            BLACK_BRUSH = 4,
            NULL_BRUSH = 5,
            WHITE_PEN = 6,
            BLACK_PEN = 7,
            NULL_PEN = 8
        }

        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hObject);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll")]
        public static extern IntPtr GetStockObject(int fnObject);

        public static IntPtr GetStockObject(StockObject obj)
        {
            return GetStockObject((int)obj);
        }

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreatePen(int fnPenStyle, int nWidth, int crColor);

        public static IntPtr CreatePen(GraphicsExtension.PenStyleType style, int nWidth, int crColor)
        {
            return CreatePen((int)style, nWidth, crColor);
        }

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateSolidBrush(int crColor);

        [DllImport("gdi32.dll")]
        public static extern int SaveDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        public static extern bool RestoreDC(IntPtr hdc, int nSavedDC);

        [DllImport("gdi32.dll")]
        public static extern int SetGraphicsMode(IntPtr hdc, int iMode);

        [DllImport("gdi32.dll")]
        public static extern bool SetWorldTransform(IntPtr hdc, float[] xform);

        [DllImport("gdi32.dll")]
        public static extern int IntersectClipRect(IntPtr hdc, int left, int top, int right, int bottom);

        [DllImport("gdi32.dll")]
        public static extern bool Polygon(IntPtr hdc, POINT[] points, int count);

        [DllImport("gdi32.dll")]
        public static extern bool Polyline(IntPtr hdc, POINT[] points, int count);

        [DllImport("gdi32.dll")]
        public static extern int GetRegionData(IntPtr hRgn, int dwCount, IntPtr lpRgnData);
    }

    public static class User32
    {
        public const int WM_KEYDOWN = Win32Cons.WM_KEYDOWN;
        public const int WM_KEYUP = Win32Cons.WM_KEYUP;

        [DllImport("user32.dll")]
        public static extern bool GetUpdateRect(IntPtr hWnd, ref RECT rect, bool erase);

        [DllImport("user32.dll")]
        public static extern int ScrollWindowEx(IntPtr hWnd, int dx, int dy, IntPtr prcScroll, IntPtr prcClip, IntPtr hrgnUpdate, IntPtr prcUpdate, uint flags);
    }
}
