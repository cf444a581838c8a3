/*
 * Draws a rubber-band selection rectangle, plus an optional text box at its corner, on its own
 * overlay window created through an OverlayWindowManager. Callers move it with MoveTo, which
 * clamps the rectangle inside the window bounds and repaints only on change. OnPaint draws from
 * the stored rectangle, text, font and offsets. Disposing closes the window and releases the pens
 * and font.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace qualelia.Utility
{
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
			location = bounds.Location;
			window = windowManager.CreateOverlayWindow(bounds, OnPaint, zLevel);
			window.Visible = true;
			GC.KeepAlive(this);
		}

		private void DisposeManaged()
		{
			// pen doubles as the disposed flag: it is nulled here, and OnPaint returns early once
			// it is null.
			if (pen != null)
			{
				window.Close();
				if (pen != null)
				{
					pen.Dispose();
				}
				pen = null;
				if (textFont != null)
				{
					textFont.Dispose();
				}
				textFont = null;
				if (tooltipPen != null)
				{
					tooltipPen.Dispose();
				}
				tooltipPen = null;
			}
		}

		public void MoveTo(Rectangle newRect)
		{
			// The rectangle is shifted by the window's initial location, then clamped so each edge
			// stays at least one pixel inside the window bounds. For example, with bounds Left 0,
			// a left edge of -5 and width 20 gives overhang 6 and becomes X 1, width 14.
			newRect.Offset(location);
			Rectangle bounds = window.Bounds;
			if (newRect.Left < bounds.Left + 1)
			{
				int overhang = bounds.Left + (1 - newRect.Left);
				newRect.X += overhang;
				newRect.Width -= overhang;
			}
			if (newRect.Top < bounds.Top + 1)
			{
				int overhang = bounds.Top + (1 - newRect.Top);
				newRect.Y += overhang;
				newRect.Height -= overhang;
			}
			if (newRect.Right > bounds.Right - 1)
			{
				// For example, Right 110 against bounds Right 100 gives overhang 11, leaving Right
				// 99.
				int overhang = newRect.Right + (1 - bounds.Right);
				newRect.Width -= overhang;
			}
			if (newRect.Bottom > bounds.Bottom - 1)
			{
				int overhang = newRect.Bottom + (1 - bounds.Bottom);
				newRect.Height -= overhang;
			}
			// An unchanged rectangle skips invalidation and repainting.
			if (currentRect == newRect)
			{
				GC.KeepAlive(this);
				return;
			}
			// Old and new rectangles are invalidated with a 3-pixel margin, wider than the 2-pixel
			// pen. Empty rectangles are skipped.
			if (currentRect.Width > 0 && currentRect.Height > 0)
			{
				window.Invalidate(Rectangle.Inflate(currentRect, 3, 3));
			}
			if (newRect.Width > 0 && newRect.Height > 0)
			{
				window.Invalidate(Rectangle.Inflate(newRect, 3, 3));
			}
			currentRect = newRect;
			window.Invalidate();
			window.Update();
			GC.KeepAlive(this);
		}

		public void MoveTo(Point newPos)
		{
			// Normalizes the drag so width and height are never negative. For example, origin
			// (50,50) and point (20,80) give X 20, Y 50, width 30, height 30.
			MoveTo(Rectangle.FromLTRB(Math.Min(origin.X, newPos.X), Math.Min(origin.Y, newPos.Y), Math.Max(origin.X, newPos.X), Math.Max(origin.Y, newPos.Y)));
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
			textFont = new Font(font, fontSize, FontStyle.Bold);
			// The box behind the text is sized to four digits in this font, not to the text
			// itself.
			textSize = TextRenderer.MeasureText("0000", textFont);
			GC.KeepAlive(this);
		}

		public void ShowAdditionalValue([MarshalAs(UnmanagedType.U1)] bool show)
		{
			showAdditionalValue = show;
		}

		protected void OnPaint(object sender, PaintEventArgs e)
		{
			if (pen == null)
			{
				return;
			}
			if (!currentRect.IsEmpty)
			{
				e.Graphics.DrawRectangle(pen, currentRect);
			}
			if (showAdditionalValue)
			{
				// Defaults are created on the first paint that needs them: a gray box, Arial 10
				// bold and the four-digit size.
				if (tooltipPen == null)
				{
					tooltipPen = new Pen(Color.Gray);
				}
				if (textFont == null)
				{
					textFont = new Font("Arial", 10f, FontStyle.Bold);
				}
				if (textSize == Size.Empty)
				{
					textSize = TextRenderer.MeasureText("0000", textFont);
				}
				e.Graphics.FillRectangle(tooltipPen.Brush, xOffset + currentRect.X, yOffset + currentRect.Y, textSize.Width, textSize.Height);
				e.Graphics.DrawString(text, textFont, pen.Brush, (float)xOffset + (float)currentRect.X, (float)yOffset + (float)currentRect.Y);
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
