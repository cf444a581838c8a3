using System.Drawing;
using System.Windows.Forms;

namespace qualelia.Utility
{
	/// <summary>
	/// The rest of OverlayWindowManager. Off Windows there are no layered windows: the manager takes
	/// the managed path and draws its visible overlays with GDI+ on the parent control each time
	/// the parent has painted (it hooks the parent's WindowTarget, so this works also for controls
	/// that override OnPaint without raising Paint).
	/// </summary>
	public partial class OverlayWindowManager : IWindowTarget
	{
		IWindowTarget parentTarget;

		/// <summary>
		/// The parent's window. Off Windows it is null until the parent has one: asking for it would
		/// create it before the parent's own parent has a window, and Mono then leaves it outside.
		/// </summary>
		unsafe HWND__* ParentHwnd => Module1.Windows || parent.IsHandleCreated ? (HWND__*)(void*)parent.Handle : null;

		/// <summary>The parent's client area on screen, clipped by the client areas of its ancestors.</summary>
		protected Rectangle GetVisibleRect()
		{
			Rectangle rect = parent.RectangleToScreen(parent.ClientRectangle);
			for (Control c = parent.Parent; c != null; c = c.Parent)
				rect.Intersect(c.RectangleToScreen(c.ClientRectangle));
			return rect;
		}

		void HookParent()
		{
			if (Module1.Windows)
				return;
			parentTarget = parent.WindowTarget;
			parent.WindowTarget = this;
		}

		/// <summary>Managed path: makes the parent repaint an overlay area (given in parent client coordinates).</summary>
		internal void InvalidateOverlay(Rectangle rect)
		{
			if (parentTarget != null && !parent.IsDisposed)
				parent.Invalidate(rect);
		}

		internal void UpdateOverlay()
		{
			if (parentTarget != null && !parent.IsDisposed)
				parent.Update();
		}

		void IWindowTarget.OnHandleChange(System.IntPtr newHandle)
		{
			parentTarget.OnHandleChange(newHandle);
		}

		void IWindowTarget.OnMessage(ref Message m)
		{
			parentTarget.OnMessage(ref m);
			if (m.Msg == 0x000F && bVisible && IsVisible() && !parent.IsDisposed) // WM_PAINT
			{
				using (Graphics g = parent.CreateGraphics())
					foreach (OverlayWindow window in windows)
						window.PaintManaged(g, parent.ClientRectangle);
			}
		}
	}
}
