/*
 * Polls the parent control every 200 ms and keeps a list of overlay windows placed over the parent
 * and clipped to it. Native overlays are created only after a tick finds a visible root ancestor
 * of the parent, and that ancestor becomes the owner passed to each window's Initialize. If the
 * owner stops being a window, a later tick recreates every overlay under a new one. Otherwise each
 * tick compares the parent's screen rectangle, visible area and visibility with the stored values
 * and repositions all windows when any of them differs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace qualelia.Utility
{
	public partial class OverlayWindowManager : IDisposable
	{
		protected List<OverlayWindow> windows;

		protected bool bVisible;

		protected bool bParentVisible;

		protected Rectangle visibleRect;

		protected Rectangle overlayRect;

		/// <summary>
		/// Owner window for the overlays, or -1 while none has been found. IsWindow rejects -1, so
		/// the next tick searches again.
		/// </summary>
		protected unsafe void* topWnd;

		protected Timer timer;

		protected Control parent;

		public unsafe OverlayWindowManager(Control parent)
		{
			this.parent = parent;
			HookParent();
			windows = new List<OverlayWindow>();
			bVisible = true;
			bParentVisible = NativeMethods.IsWindowVisible(ParentHwnd) != 0;
			visibleRect = Rectangle.Empty;
			overlayRect = Rectangle.Empty;
			topWnd = (void*)(nint)(-1);
			timer = new Timer();
			timer.Interval = 200;
			timer.Tick += OnTimerTick;
			timer.Enabled = true;
			GC.KeepAlive(this);
		}

		private void DisposeManaged()
		{
			if (timer != null)
			{
				timer.Stop();
				timer.Dispose();
				timer = null;
			}
			using (List<OverlayWindow>.Enumerator enumerator = windows.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					// Passes false so Close does not remove the window from the list being
					// enumerated.
					enumerator.Current.Close(false);
				}
			}
			GC.KeepAlive(this);
		}

		public unsafe OverlayWindow CreateOverlayWindow(Rectangle bounds, PaintEventHandler paintHandler, int zLevel)
		{
			OverlayWindow overlayWindow = new OverlayWindow(this, bounds, paintHandler, zLevel);
			windows.Add(overlayWindow);
			void* owner = topWnd;
			// Without an owner the window stays uninitialized until a tick initializes all
			// windows.
			if (owner != (void*)(nint)(-1))
			{
				overlayWindow.Initialize(owner);
			}
			// Sorting by zLevel first means the windows are restacked in ascending zLevel order.
			windows.Sort();
			using (List<OverlayWindow>.Enumerator enumerator = windows.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					enumerator.Current.BringWindowToTop();
				}
			}
			GC.KeepAlive(this);
			return overlayWindow;
		}

		public OverlayWindow CreateOverlayWindow(Rectangle bounds, PaintEventHandler paintHandler)
		{
			return CreateOverlayWindow(bounds, paintHandler, 0);
		}

		public void UpdatePosition()
		{
			OnTimerTick(timer, EventArgs.Empty);
		}

		public unsafe bool Visible
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return bVisible && bParentVisible;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (bVisible == value)
				{
					return;
				}
				bVisible = value;
				InvalidateOverlay(parent.ClientRectangle);
				// When shown again under a different root ancestor, topWnd is reset and the tick
				// runs at once. This recreates every overlay under the new owner before positions
				// are updated.
				if (value && (nint)NativeMethods.GetAncestor(ParentHwnd, 2u) != (nint)topWnd)
				{
					topWnd = (void*)(nint)(-1);
					OnTimerTick(null, null);
				}
				using (List<OverlayWindow>.Enumerator enumerator = windows.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						enumerator.Current.UpdatePosition(false);
					}
				}
				GC.KeepAlive(this);
			}
		}

		internal void RemoveWindow(OverlayWindow window)
		{
			windows.Remove(window);
			GC.KeepAlive(this);
		}

		internal Point ScreenLocation
		{
			get
			{
				// Screen position of the parent's client origin; overlay bounds are offsets from
				// it.
				Point location = overlayRect.Location;
				GC.KeepAlive(this);
				return location;
			}
		}

		internal Rectangle VisibleRect
		{
			get
			{
				return visibleRect;
			}
		}

		protected unsafe void OnTimerTick(object sender, EventArgs e)
		{
			if (parent.IsDisposed)
			{
				GC.KeepAlive(this);
				return;
			}
			// With no valid owner, all windows are recreated under the parent's root ancestor, but
			// only once that ancestor exists and is visible. Otherwise the manager waits for a
			// later tick.
			if (NativeMethods.IsWindow((HWND__*)topWnd) == 0)
			{
				HWND__* ancestor;
				if ((ancestor = NativeMethods.GetAncestor(ParentHwnd, 2u)) != null && NativeMethods.IsWindowVisible(ancestor) != 0)
				{
					topWnd = ancestor;
					overlayRect = parent.RectangleToScreen(parent.ClientRectangle);
					visibleRect = parent.RectangleToClient(GetVisibleRect());
					using (List<OverlayWindow>.Enumerator enumerator = windows.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							OverlayWindow current = enumerator.Current;
							if (current.Initialized)
							{
								current.DestroyHandle();
							}
							current.Initialize(topWnd);
						}
					}
				}
			}
			else if (IsVisible())
			{
				bool parentVisible = NativeMethods.IsWindowVisible(ParentHwnd) != 0;
				Rectangle screenRect = parent.RectangleToScreen(parent.ClientRectangle);
				Rectangle clientVisibleRect = parent.RectangleToClient(GetVisibleRect());
				// Repositions and repaints only when the parent moved, its visible area changed or
				// its visibility flipped, so an idle tick costs only a few native queries.
				if (!(screenRect == overlayRect) || !(clientVisibleRect == visibleRect) || parentVisible != bParentVisible)
				{
					bParentVisible = parentVisible;
					overlayRect = screenRect;
					visibleRect = clientVisibleRect;
					using (List<OverlayWindow>.Enumerator enumerator = windows.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							enumerator.Current.UpdatePosition(true);
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Checks each overlay's own Visible flag. The per-tick change detection is skipped when
		/// none of them is visible.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool IsVisible()
		{
			using (List<OverlayWindow>.Enumerator enumerator = windows.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					if (enumerator.Current.Visible)
					{
						GC.KeepAlive(this);
						return true;
					}
				}
			}
			return false;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				DisposeManaged();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
}
