/*
 * Wraps one native window that draws part of an overlay above a parent control, placed and shown
 * by an OverlayWindowManager. Bounds are in the parent's client coordinates, and the manager
 * supplies the screen offset, the visible clip and overall visibility. The native window exists
 * only between Initialize, which the manager calls once it has an owner window, and Close. Until
 * then the property setters only record state and invalidate the manager, and UpdatePosition
 * applies that state once bInitialized is set.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace qualelia.Utility
{
	public partial class OverlayWindow : NativeWindow, IComparable<OverlayWindow>, IDisposable
	{
		/// <summary>
		/// Shared colour key: Lavender with its blue component lowered by 3. It fills each window's
		/// background brush and is passed to SetLayeredWindowAttributes as the key.
		/// </summary>
		public static Color TransparentColor;

		protected OverlayWindowManager manager;

		protected Rectangle bounds;

		protected Rectangle windowRect;

		protected PaintEventHandler paintHandler;

		protected bool bVisible;

		protected bool bInitialized;

		protected int zLevel;

		protected int alpha;

		protected unsafe HBRUSH__* hBackBrush;

		/// <summary>
		/// Shared class background brush. The static constructor sets it to -1, and the first
		/// Initialize call replaces it with a real brush and installs it on the window class.
		/// </summary>
		protected static unsafe HBRUSH__* hClassBackBrush;

		public unsafe OverlayWindow(OverlayWindowManager manager, Rectangle bounds, PaintEventHandler paintHandler, int zLevel)
		{
			this.manager = manager;
			this.bounds = bounds;
			this.paintHandler = paintHandler;
			this.zLevel = zLevel;
			alpha = 255;
			bVisible = false;
			bInitialized = false;
			hBackBrush = null;
		}

		private void DisposeManaged()
		{
			paintHandler = null;
		}

		public Rectangle Bounds
		{
			get
			{
				return bounds;
			}
			set
			{
				// The old and new rectangles are both invalidated in the manager. A move that
				// keeps the same size passes false to UpdatePosition, so the window is
				// repositioned without being invalidated.
				if (!(value == bounds))
				{
					bool sizeChanged = bounds.Width != value.Width || bounds.Height != value.Height;
					manager.InvalidateOverlay(bounds);
					bounds = value;
					manager.InvalidateOverlay(bounds);
					if (bInitialized)
					{
						UpdatePosition(sizeChanged);
					}
				}
			}
		}

		public bool Visible
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return bVisible;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (bVisible != value)
				{
					bVisible = value;
					manager.InvalidateOverlay(bounds);
					if (bInitialized)
					{
						UpdatePosition(true);
						if (bVisible)
						{
							Update();
						}
					}
				}
			}
		}

		public bool Initialized
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return bInitialized;
			}
		}

		public unsafe int Alpha
		{
			get
			{
				return alpha;
			}
			set
			{
				// Clamped to 0..255, so 300 becomes 255 and -5 becomes 0, keeping it within the
				// byte cast in UpdateLayeredWindowAttributes.
				value = Math.Max(0, Math.Min(255, value));
				if (value != alpha)
				{
					alpha = value;
					UpdateLayeredWindowAttributes((HWND__*)(void*)Handle);
					GC.KeepAlive(this);
				}
			}
		}

		public unsafe void Invalidate()
		{
			manager.InvalidateOverlay(bounds);
			if (!bInitialized)
			{
				return;
			}
			if (NativeMethods.IsWindow((HWND__*)(void*)Handle) == 0)
			{
				GC.KeepAlive(this);
			}
			else
			{
				NativeMethods.InvalidateRect((HWND__*)(void*)Handle, null, 1);
				GC.KeepAlive(this);
			}
		}

		public unsafe void Update()
		{
			manager.UpdateOverlay();
			if (bInitialized)
			{
				NativeMethods.UpdateWindow((HWND__*)(void*)Handle);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Orders by zLevel ascending, with null sorting first. The manager sorts its list with
		/// this before it restacks the windows.
		/// </summary>
		public virtual int CompareTo(OverlayWindow other)
		{
			if (other == null)
			{
				return 1;
			}
			return zLevel - other.zLevel;
		}

		/// <summary>
		/// bRemoveFromManager is false when the manager closes windows while enumerating its own
		/// list, because removing an item there would break the enumeration.
		/// </summary>
		internal unsafe void Close([MarshalAs(UnmanagedType.U1)] bool bRemoveFromManager)
		{
			manager.InvalidateOverlay(bounds);
			if (bInitialized)
			{
				bInitialized = false;
				NativeMethods.ShowWindow((HWND__*)(void*)Handle, 0);
				NativeMethods.DeleteObject(hBackBrush);
				DestroyHandle();
			}
			if (bRemoveFromManager)
			{
				manager.RemoveWindow(this);
			}
			Dispose();
			GC.KeepAlive(this);
		}

		public void Close()
		{
			Close(true);
		}

		internal unsafe void Initialize(void* owner)
		{
			// Packs the colour with red in the low byte, green in the next and blue above it, so
			// R=1, G=2, B=3 gives 0x030201.
			uint blueGreen = ((uint)TransparentColor.G | (uint)(TransparentColor.B << 8)) << 8;
			uint colorKey = (uint)TransparentColor.R | blueGreen;
			hBackBrush = NativeMethods.CreateSolidBrush(colorKey);
			CreateParams createParams = new CreateParams();
			createParams.X = bounds.X + manager.ScreenLocation.X;
			createParams.Y = bounds.Y + manager.ScreenLocation.Y;
			createParams.Width = bounds.Width;
			createParams.Height = bounds.Height;
			createParams.Parent = new IntPtr(owner);
			createParams.Style = int.MinValue;
			createParams.ExStyle = 134742048;
			CreateHandle(createParams);
			HWND__* hwnd = (HWND__*)(void*)Handle;
			// Only the first window to initialize creates the class brush. Later windows see a
			// real handle and skip this step.
			if ((nint)hClassBackBrush == -1)
			{
				hClassBackBrush = NativeMethods.CreateSolidBrush(colorKey);
				NativeMethods.SetClassLongW(hwnd, -10, hClassBackBrush);
			}
			UpdateLayeredWindowAttributes(hwnd);
			int style = NativeMethods.GetWindowLongW(hwnd, -16) & -12582913;
			NativeMethods.SetWindowLongW(hwnd, -16, style);
			NativeMethods.SetWindowPos(hwnd, null, 0, 0, 0, 0, 567u);
			// Must be set before UpdatePosition, which does nothing while bInitialized is false.
			bInitialized = true;
			UpdatePosition(true);
		}

		internal unsafe void UpdatePosition([MarshalAs(UnmanagedType.U1)] bool bRepaint)
		{
			if (bInitialized)
			{
				// The window covers only the part of bounds inside the manager's visible
				// rectangle. For example, bounds (10,10,100,50) clipped by (0,0,60,40) gives
				// (10,10,50,30), placed at ScreenLocation plus (10,10).
				windowRect = bounds;
				Rectangle visibleRect = manager.VisibleRect;
				windowRect.Intersect(visibleRect);
				bool show = manager.Visible && bVisible && !windowRect.IsEmpty;
				if (show)
				{
					NativeMethods.SetWindowPos((HWND__*)(void*)Handle, null, manager.ScreenLocation.X + windowRect.X, manager.ScreenLocation.Y + windowRect.Y, windowRect.Width, windowRect.Height, 540u);
					NativeMethods.SetWindowPos((HWND__*)(void*)Handle, (HWND__*)1, manager.ScreenLocation.X + windowRect.X, manager.ScreenLocation.Y + windowRect.Y, windowRect.Width, windowRect.Height, 596u);
					if (bRepaint)
					{
						Invalidate();
					}
				}
				else
				{
					NativeMethods.ShowWindow((HWND__*)(void*)Handle, 0);
				}
				GC.KeepAlive(this);
			}
		}

		internal unsafe void BringWindowToTop()
		{
			NativeMethods.SetWindowPos((HWND__*)(void*)Handle, null, 0, 0, 0, 0, 19u);
			GC.KeepAlive(this);
		}

		protected unsafe void UpdateLayeredWindowAttributes(HWND__* hwnd)
		{
			uint blueGreen = ((uint)TransparentColor.G | (uint)(TransparentColor.B << 8)) << 8;
			uint colorKey = (uint)TransparentColor.R | blueGreen;
			// Flags are 3 when alpha is below 255 and 1 otherwise. The colour key is sent in both
			// cases.
			uint flags = ((alpha != 255) ? 3u : 1u);
			NativeMethods.SetLayeredWindowAttributes(hwnd, colorKey, (byte)alpha, flags);
			GC.KeepAlive(this);
		}

		static unsafe OverlayWindow()
		{
			TransparentColor = Color.FromArgb(Color.Lavender.R, Color.Lavender.G, Color.Lavender.B - 3);
			hClassBackBrush = (HBRUSH__*)(-1);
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
