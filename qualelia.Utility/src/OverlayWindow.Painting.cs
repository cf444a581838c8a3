using System;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.Utility
{
	/// <summary>
	/// The rest of OverlayWindow: the paint message of the native window, the partial invalidation,
	/// and the managed-path paint. Paint handlers draw in the parent's client coordinates.
	/// </summary>
	public partial class OverlayWindow
	{
		/// <summary>Invalidates part of the overlay; rect is in the parent's client coordinates.</summary>
		public unsafe void Invalidate(Rectangle rect)
		{
			manager.InvalidateOverlay(rect);
			if (!bInitialized || NativeMethods.IsWindow((HWND__*)(void*)Handle) == 0)
			{
				return;
			}
			tagRECT r = new tagRECT { left = rect.Left - windowRect.X, top = rect.Top - windowRect.Y, right = rect.Right - windowRect.X, bottom = rect.Bottom - windowRect.Y };
			NativeMethods.InvalidateRect((HWND__*)(void*)Handle, &r, 1);
			GC.KeepAlive(this);
		}

		protected override unsafe void WndProc(ref Message m)
		{
			if (m.Msg != 0x000F || paintHandler == null) // WM_PAINT
			{
				base.WndProc(ref m);
				return;
			}
			tagPAINTSTRUCT ps;
			HWND__* hwnd = (HWND__*)(void*)Handle;
			HDC__* hdc = NativeMethods.BeginPaint(hwnd, &ps);
			using (Graphics g = Graphics.FromHdc((IntPtr)hdc))
			{
				g.TranslateTransform(-windowRect.X, -windowRect.Y);
				Rectangle clip = Rectangle.FromLTRB(ps.rcPaint.left, ps.rcPaint.top, ps.rcPaint.right, ps.rcPaint.bottom);
				clip.Offset(windowRect.Location);
				paintHandler(this, new PaintEventArgs(g, clip));
			}
			NativeMethods.EndPaint(hwnd, &ps);
		}

		/// <summary>Managed path: draws this overlay on the parent's Graphics, clipped to its bounds.</summary>
		internal void PaintManaged(Graphics g, Rectangle parentClient)
		{
			Rectangle clip = Rectangle.Intersect(bounds, parentClient);
			if (!bVisible || paintHandler == null || clip.IsEmpty)
			{
				return;
			}
			g.SetClip(clip);
			paintHandler(this, new PaintEventArgs(g, clip));
		}
	}
}
