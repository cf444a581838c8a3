/*
 * Casts caller-supplied handle and pinned array addresses to native pointer types and forwards
 * them unchanged to the NativeMethods drawing routines.
 */
using System;

namespace qualelia.Utility
{
	public class FastGDI
	{
		public static unsafe void Rectangles(IntPtr hdc, IntPtr rectsPinned, int rCount)
		{
			NativeMethods.DrawRectangles((HDC__*)(void*)hdc, (tagRECT*)(void*)rectsPinned, rCount);
		}

		public static unsafe void Polyline(IntPtr hdc, IntPtr pointsPinned, int iStart, int pCount)
		{
			NativeMethods.DrawPolyline((HDC__*)(void*)hdc, (tagPOINT*)(void*)pointsPinned, iStart, pCount);
		}
	}
}
