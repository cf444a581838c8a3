using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
	/// <summary>
	/// A set of rectangles for graph with each a color.
	/// Usage:
	/// * In constructor, specify initial capacity for each color's rect list.
	///   (horizontal vs vertical chart should be stored in modificationType.)
	///   (capacity depends on chart size in pixels, or a bit more.)
	/// * Call Add to add rects by their assigned color. (if horisontal, x1 to x2 must be rising, if vertical, y1 to y2 must be rising.
	///   (Alternatively the caller could change its x's and y's, it's his choice.)
	///   Transparency is achieved by using a color that has an alpha value greater than zero.
	/// * Call FinishAdd(wantTransparantRects, forPrinting) once done to clean down the temporary holder.
	///    - (optional) call Add, Add, ..., FinishAdd to repeat the loop.
	/// * Call GetRects(color index) to get all rects for that color. (Gives the RECT data type.)
	/// * Call GetRectangles(color index) to get all rects of that color for that color. (Gives the Rectangle data type.)
	/// * Call Count to get number of colors.
	/// * Call GetColor(index) to get the color (index) colors).
	/// Internals:
	/// * The GDI and the GDI+ Graphics class use different-sized point and rectangles as input.
	///    One is for printing, one is for the software repaint buffer (normal paint).
	///    The GDI+ rectangles are only filled depending on the wantTransparantRects and forPrinting values.
	/// * Colors with a zero-width or zero-height would be invisible in some paint methods, so optionally forPrinting is used
	///    to switch to a paint method that can draw these invisible regions (usually when printing).  This converts
	///    a zero-width or zero-height into a +1/+1 width or height.
	/// * Don't call GetRects before FinishAdd has been called. One of the Get's will then have a valid array.  FinishAdd() also cleans down the
	///    temporary storage set.
	/// </summary>
	public class ColorRectSet
	{
		readonly int capacity;

		readonly bool horAlign;

		public Dictionary<Color, List<RECT>> calcDict;

		// (Runtime closing values.)
		Color[] colors;
		RECT[][] gdiRects;
		System.Drawing.Rectangle[][] plusRects;

		/// <param name="capacity">Estimated capacity (for each color).</param>
		public ColorRectSet(int capacity, Orientation align)
		{
			this.capacity = capacity;
			horAlign      = align == Orientation.Horizontal;

			this.calcDict = new Dictionary<Color, List<RECT>>();
		}

		public void Add(int x1, int y1, int x2, int y2, Color color)
		{
			// x2 <is expected to be > x1, at least for when using a horizontal align.(or vice-versa for when using vertical align, y2 == ...)
			if (x1 > x2)
			{
				int t = x1;
				x1 = x2;
				x2 = t;
			}
			if (y1 > y2)
			{
				int t = y1;
				y1 = y2;
				y2 = t;
			}

			// For vertical charts x and y are swapped, so stored rects are always in device
			// layout.
			RECT r = horAlign ? new RECT(x1, y1, x2, y2) : new RECT(y1, x1, y2, x2);

			if (calcDict.TryGetValue(color, out var lRect))
			{
				lRect.Add(r);
				return;
			}

			var lRect2 = new List<RECT>(capacity);
			calcDict.Add(color, lRect2);
			lRect2.Add(r);
		}

		/// <summary>
		/// Finish adding calls of ::Add(...).  May be re-populated with FinishAdd.
		/// </summary>
		public void FinishAdd(bool transparant, bool printing)
		{
			colors = new Color[calcDict.Keys.Count];
			gdiRects = new RECT[colors.Length][];
			plusRects = new System.Drawing.Rectangle[colors.Length][];

			int i = 0;
			foreach (var pair in calcDict)
			{
				colors[i] = pair.Key;
				gdiRects[i] = pair.Value.ToArray();

				// GDI+ rectangles are built only when they will be drawn, to save the copy.
				if (transparant || printing)
				{
					plusRects[i] = Array.ConvertAll(gdiRects[i], r => r.ToRectangle());
				}
				else
				{
					plusRects[i] = Array.Empty<Rectangle>();
				}

				if (printing)
				{
					for (int j = 0; j < plusRects[i].Length; j++)
                    {
						var r = plusRects[i][j];
						// Zero-size rects are widened to 1 so they still show when printed.
						if (r.Width == 0) r.Width = 1;
						if (r.Height == 0) r.Height = 1;
						plusRects[i][j] = r;
					}
				}

				++i;
			}
			// Clearing lets the same instance be filled again; the finished arrays stay valid
			// until the next FinishAdd.
			calcDict.Clear();
		}

		public int Count => colors.Length;

		public Color GetColor(int index)
		{
			return colors[index];
		}

		public RECT[] GetRects(int index)
		{
			return gdiRects[index];
		}

		public Rectangle[] GetRectangles(int index)
		{
			return plusRects[index];
		}

		public override string ToString()
		{
			StringBuilder rectsDup = new StringBuilder();
			foreach (var rectSet in plusRects)
				foreach (var r in rectSet)
				{
					rectsDup.Append("[" + r.X);
					rectsDup.Append("," + r.Y);
					rectsDup.Append("," + r.Width);
					rectsDup.AppendLine("," + r.Height + "]");
				}

			return rectsDup.ToString();
		}
	}
}
