using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace qualelia.Utility
{
	// Native handle types of the C++/CLI original; used only as pointers.
	public struct HWND__ { public int unused; }
	public struct HBRUSH__ { public int unused; }
	internal struct HDC__ { public int unused; }
	internal struct tagRECT { public int left, top, right, bottom; }
	internal struct tagPOINT { public int x, y; }
	internal unsafe struct tagPAINTSTRUCT { public HDC__* hdc; public int fErase; public tagRECT rcPaint; public int fRestore, fIncUpdate; public fixed byte rgbReserved[32]; }

	/// <summary>
	/// The native helpers of the mixed-mode original: user32/gdi32 imports and the two drawing loops
	/// of FastGDI. Off Windows there is no user32/gdi32: the calls that are made before an overlay
	/// window exists answer "no window", so overlays stay on the managed path (OverlayWindowManager.ManagedPath.cs),
	/// and the drawing loops use GDI+ on the Graphics behind the HDC.
	/// </summary>
	internal static unsafe class NativeMethods
	{
		internal static readonly bool Windows = Environment.OSVersion.Platform == PlatformID.Win32NT;

		[DllImport("user32", EntryPoint = "IsWindow")] static extern int IsWindowNative(HWND__* hWnd);
		internal static int IsWindow(HWND__* hWnd) => Windows ? IsWindowNative(hWnd) : 0;

		[DllImport("user32", EntryPoint = "IsWindowVisible")] static extern int IsWindowVisibleNative(HWND__* hWnd);
		internal static int IsWindowVisible(HWND__* hWnd) => Windows ? IsWindowVisibleNative(hWnd) : (Control.FromHandle((IntPtr)hWnd)?.Visible == true ? 1 : 0);

		[DllImport("user32", EntryPoint = "GetAncestor")] static extern HWND__* GetAncestorNative(HWND__* hWnd, uint flags);
		internal static HWND__* GetAncestor(HWND__* hWnd, uint flags) => Windows ? GetAncestorNative(hWnd, flags) : null;

		[DllImport("user32", EntryPoint = "SetWindowPos")] static extern int SetWindowPosNative(HWND__* hWnd, HWND__* after, int x, int y, int cx, int cy, uint flags);
		internal static int SetWindowPos(HWND__* hWnd, HWND__* after, int x, int y, int cx, int cy, uint flags) => Windows ? SetWindowPosNative(hWnd, after, x, y, cx, cy, flags) : 0;

		[DllImport("user32", EntryPoint = "SetLayeredWindowAttributes")] static extern int SetLayeredWindowAttributesNative(HWND__* hWnd, uint colorKey, byte alpha, uint flags);
		internal static int SetLayeredWindowAttributes(HWND__* hWnd, uint colorKey, byte alpha, uint flags) => Windows ? SetLayeredWindowAttributesNative(hWnd, colorKey, alpha, flags) : 0;

		// Called only for an initialized (native) overlay window.
		[DllImport("user32")] internal static extern int InvalidateRect(HWND__* hWnd, tagRECT* rect, int erase);
		[DllImport("user32")] internal static extern int UpdateWindow(HWND__* hWnd);
		[DllImport("user32")] internal static extern int ShowWindow(HWND__* hWnd, int cmdShow);
		[DllImport("user32")] internal static extern int GetWindowLongW(HWND__* hWnd, int index);
		[DllImport("user32")] internal static extern int SetWindowLongW(HWND__* hWnd, int index, int value);
		[DllImport("user32")] internal static extern uint SetClassLongW(HWND__* hWnd, int index, HBRUSH__* value);
		[DllImport("user32")] internal static extern HDC__* BeginPaint(HWND__* hWnd, tagPAINTSTRUCT* ps);
		[DllImport("user32")] internal static extern int EndPaint(HWND__* hWnd, tagPAINTSTRUCT* ps);
		[DllImport("gdi32")] internal static extern HBRUSH__* CreateSolidBrush(uint color);
		[DllImport("gdi32")] internal static extern int DeleteObject(HBRUSH__* obj);
		[DllImport("gdi32")] static extern int Rectangle(HDC__* hdc, int left, int top, int right, int bottom);
		[DllImport("gdi32")] static extern int Polyline(HDC__* hdc, tagPOINT* points, int count);

		/// <summary>Draws each rectangle with the DC's pen and brush (off Windows: outlines in the default black pen).</summary>
		internal static void DrawRectangles(HDC__* hdc, tagRECT* rects, int count)
		{
			if (Windows)
			{
				for (int i = 0; i < count; i++)
					Rectangle(hdc, rects[i].left, rects[i].top, rects[i].right, rects[i].bottom);
				return;
			}
			using (Graphics g = Graphics.FromHdc((IntPtr)hdc))
				for (int i = 0; i < count; i++)
					g.DrawRectangle(Pens.Black, rects[i].left, rects[i].top, rects[i].right - rects[i].left - 1, rects[i].bottom - rects[i].top - 1);
		}

		/// <summary>Draws a polyline through count points from index start.</summary>
		internal static void DrawPolyline(HDC__* hdc, tagPOINT* points, int start, int count)
		{
			if (Windows)
			{
				Polyline(hdc, points + start, count);
				return;
			}
			if (count < 2)
				return;
			Point[] line = new Point[count];
			for (int i = 0; i < count; i++)
				line[i] = new Point(points[start + i].x, points[start + i].y);
			using (Graphics g = Graphics.FromHdc((IntPtr)hdc))
				g.DrawLines(Pens.Black, line);
		}
	}
}
