using System.Drawing;
using System.Windows.Forms;

namespace qualelia.Utility
{
	/// <summary>
	/// The rest of OverlayWindowManager. Off Windows there are no layered windows: the manager takes
	/// the managed path and draws its visible overlays with GDI+ on the parent control each time
	/// the parent or one of its children has painted (it hooks their WindowTargets, so this works
	/// also for controls that override OnPaint without raising Paint).
	/// </summary>
	public partial class OverlayWindowManager : IWindowTarget
	{
		IWindowTarget parentTarget;

		/// <summary>
		/// The parent's window. Off Windows it is null until the parent has one: asking for it would
		/// create it before the parent's own parent has a window, and Mono then leaves it outside.
		/// </summary>
		unsafe HWND__* ParentHwnd => NativeMethods.Windows || parent.IsHandleCreated ? (HWND__*)(void*)parent.Handle : null;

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
			if (NativeMethods.Windows)
				return;
			parentTarget = parent.WindowTarget;
			parent.WindowTarget = this;
			foreach (Control child in parent.Controls)
				HookChild(child);
			parent.ControlAdded += (s, e) => HookChild(e.Control);
		}

		/// <summary>
		/// Child controls have windows of their own that cover the parent: the overlays are drawn on
		/// each child too, after it has painted.
		/// </summary>
		void HookChild(Control child)
		{
			if (!(child.WindowTarget is ChildTarget))
				child.WindowTarget = new ChildTarget(this, child);
		}

		/// <summary>Draws the visible overlays on the parent or one of its children.</summary>
		void PaintManaged(Control control)
		{
			if (!bVisible || !IsVisible() || parent.IsDisposed || control.IsDisposed)
				return;
			Point offset = control == parent ? Point.Empty : parent.PointToClient(control.PointToScreen(Point.Empty));
			using (Graphics g = control.CreateGraphics())
			{
				g.TranslateTransform(-offset.X, -offset.Y);
				foreach (OverlayWindow window in windows)
					window.PaintManaged(g, Rectangle.Intersect(parent.ClientRectangle, new Rectangle(offset, control.ClientSize)));
			}
		}

		class ChildTarget : IWindowTarget
		{
			readonly OverlayWindowManager manager;
			readonly Control child;
			readonly IWindowTarget target;

			internal ChildTarget(OverlayWindowManager manager, Control child)
			{
				this.manager = manager;
				this.child = child;
				target = child.WindowTarget;
			}

			public void OnHandleChange(System.IntPtr newHandle) => target.OnHandleChange(newHandle);

			public void OnMessage(ref Message m)
			{
				target.OnMessage(ref m);
				if (m.Msg == 0x000F) // WM_PAINT
					manager.PaintManaged(child);
			}
		}

		/// <summary>Managed path: makes the parent repaint an overlay area (given in parent client coordinates).</summary>
		internal void InvalidateOverlay(Rectangle rect)
		{
			if (parentTarget != null && !parent.IsDisposed)
				parent.Invalidate(rect, true);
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
			if (m.Msg == 0x000F) // WM_PAINT
				PaintManaged(parent);
		}
	}
}
