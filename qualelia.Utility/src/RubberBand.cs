using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace qualelia.Utility
{
	/// <summary>
	/// A selection rectangle drawn on its own overlay window, clamped one pixel inside the window's
	/// bounds, with an optional value label.
	/// </summary>
	public class RubberBand : IDisposable
	{
		protected OverlayWindow window;

		protected Pen pen;

		protected Point location;

		protected Point origin;

		protected Rectangle currentRect;

		protected Pen tooltipPen;

		protected Size textSize;

		protected string text;

		protected Font textFont;

		protected int xOffset;

		protected int yOffset;

		protected bool showAdditionalValue;

		public RubberBand(OverlayWindowManager windowManager, Rectangle bounds, Point origin, Color color, int zLevel)
		{
			this.origin = origin;
			currentRect = Rectangle.Empty;
			pen = new Pen(color, 2f);
			// Points passed to MoveTo are relative to the starting bounds; this offset turns them
			// into overlay coordinates.
			location = bounds.Location;
			OverlayWindow overlayWindow = windowManager.CreateOverlayWindow(bounds, OnPaint, zLevel);
			window = overlayWindow;
			overlayWindow.Visible = true;
			GC.KeepAlive(this);
		}

		private void DisposeManaged()
		{
			// A non-null pen marks a live instance, so a second Dispose does nothing.
			if (pen != null)
			{
				window.Close();
				Pen obj = pen;
				if (obj != null)
				{
					obj.Dispose();
				}
				pen = null;
				Font obj2 = textFont;
				if (obj2 != null)
				{
					obj2.Dispose();
				}
				textFont = null;
				Pen obj3 = tooltipPen;
				if (obj3 != null)
				{
					obj3.Dispose();
				}
				tooltipPen = null;
			}
		}

		public void MoveTo(Rectangle newRect)
		{
			// Each overhanging side is trimmed so the rectangle stays at least one pixel inside
			// bounds; the opposite edge stays put, and a rectangle entirely outside ends with
			// non-positive size.
			newRect.Offset(location);
			Rectangle bounds = window.Bounds;
			if (newRect.Left < bounds.Left + 1)
			{
				int num = 1 - newRect.Left;
				int num2 = bounds.Left + num;
				newRect.X += num2;
				newRect.Width -= num2;
			}
			if (newRect.Top < bounds.Top + 1)
			{
				int num3 = 1 - newRect.Top;
				int num4 = bounds.Top + num3;
				newRect.Y += num4;
				newRect.Height -= num4;
			}
			if (newRect.Right > bounds.Right - 1)
			{
				int num5 = 1 - bounds.Right;
				int num6 = newRect.Right + num5;
				newRect.Width -= num6;
			}
			if (newRect.Bottom > bounds.Bottom - 1)
			{
				int num7 = 1 - bounds.Bottom;
				int num8 = newRect.Bottom + num7;
				newRect.Height -= num8;
			}
			if (currentRect == newRect)
			{
				GC.KeepAlive(this);
				return;
			}
			// The old and new areas are widened by 3 pixels to cover the 2-pixel pen stroke.
			if (currentRect.Width > 0 && currentRect.Height > 0)
			{
				Rectangle rectangle = Rectangle.Inflate(currentRect, 3, 3);
				window.Invalidate(rectangle);
			}
			if (newRect.Width > 0 && newRect.Height > 0)
			{
				Rectangle rectangle2 = Rectangle.Inflate(newRect, 3, 3);
				window.Invalidate(rectangle2);
			}
			currentRect = newRect;
			window.Invalidate();
			window.Update();
			GC.KeepAlive(this);
		}

		public void MoveTo(Point newPos)
		{
			// Normalizes the drag from origin, so dragging up or left still yields a positive-size
			// rectangle.
			Rectangle rectangle = Rectangle.FromLTRB(Math.Min(origin.X, newPos.X), Math.Min(origin.Y, newPos.Y), Math.Max(origin.X, newPos.X), Math.Max(origin.Y, newPos.Y));
			MoveTo(rectangle);
			GC.KeepAlive(this);
		}

		public void UpdateText(string text)
		{
			this.text = text;
		}

		public void SetOffset(int xOffset, int yOffset)
		{
			this.xOffset = xOffset;
			this.yOffset = yOffset;
		}

		public void SetFont(string font, float fontSize)
		{
			Font text = new Font(font, fontSize, FontStyle.Bold);
			textFont = text;
			// Label box size comes from measuring "0000", so longer text can spill past the gray
			// background.
			Size size = TextRenderer.MeasureText("0000", text);
			textSize = size;
			GC.KeepAlive(this);
		}

		public void ShowAdditionalValue([MarshalAs(UnmanagedType.U1)] bool show)
		{
			showAdditionalValue = show;
		}

		protected void OnPaint(object sender, PaintEventArgs e)
		{
			// After Dispose the pen is null and painting is skipped.
			if (pen == null)
			{
				return;
			}
			if (!currentRect.IsEmpty)
			{
				Graphics graphics = e.Graphics;
				Pen obj = pen;
				graphics.DrawRectangle(obj, currentRect);
			}
			if (showAdditionalValue)
			{
				if (tooltipPen == null)
				{
					Color color = Color.Gray;
					tooltipPen = new Pen(color);
				}
				if (textFont == null)
				{
					// Defaults are created lazily on first paint when no font or pen was set.
					textFont = new Font("Arial", 10f, FontStyle.Bold);
				}
				if (textSize == Size.Empty)
				{
					Size size = TextRenderer.MeasureText("0000", textFont);
					textSize = size;
				}
				// The label sits at the rectangle's top-left corner plus the SetOffset shift.
				int num = yOffset + currentRect.Y;
				int num2 = xOffset + currentRect.X;
				Graphics graphics2 = e.Graphics;
				Pen obj2 = tooltipPen;
				graphics2.FillRectangle(obj2.Brush, num2, num, textSize.Width, textSize.Height);
				float num3 = yOffset;
				float num4 = (float)currentRect.Y;
				float num5 = num3 + num4;
				float num6 = xOffset;
				float num7 = (float)currentRect.X;
				float x = num6 + num7;
				Graphics graphics3 = e.Graphics;
				string s = text;
				Font font = textFont;
				Pen obj3 = pen;
				graphics3.DrawString(s, font, obj3.Brush, x, num5);
			}
			GC.KeepAlive(this);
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
