/*
 * Collects polygons grouped by fill color and then freezes them into indexed arrays for drawing.
 * Each polygon is built by StartPoly, any number of Add calls and ClosePoly, which files a copy of
 * its points under the current color; in vertical alignment x and y are swapped on every point.
 * FinishAdd turns the per-color dictionary into parallel arrays of colors, POINT polygons and,
 * optionally, System.Drawing.Point polygons, then empties the dictionary for another round. Count
 * and the getters read only those arrays.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
	public class ColorPolySet
	{
		readonly int capacity;

		readonly bool horAlign;

		private readonly Dictionary<Color, List<POINT[]>> calcDict;

		// (Per-poly adding values.)
		private Color curColor;
		/// <summary>
		/// Null until the first StartPoly, so Add or ClosePoly before it throw
		/// NullReferenceException; after ClosePoly it still refers to the finished list, and later
		/// Add calls do not change the copy already stored.
		/// </summary>
		private List<POINT> curPoly;

		// (Runtime closing values.)
		private Color[] colors;
		private POINT[][][] gdiPolys;
		private System.Drawing.Point[][][] plusPolys;

		/// <param name="capacity">Estimated capacity (for each color).</param>
		public ColorPolySet(int capacity, Orientation align)
		{
			this.capacity = capacity;
			horAlign      = align == Orientation.Horizontal;

			this.calcDict = new Dictionary<Color, List<POINT[]>>();
		}

		public void StartPoly(int pxX, int pxY, Color color)
		{
			curColor = color;
			curPoly = new List<POINT>(capacity);

			curPoly.Add(horAlign ? new POINT(pxX, pxY) : new POINT(pxY, pxX));
		}
		public void Add(int pxX, int pxY)
		{
			curPoly.Add(horAlign ? new POINT(pxX, pxY) : new POINT(pxY, pxX));
		}
		public void ClosePoly(int pxX, int pxY)
		{
			curPoly.Add(horAlign ? new POINT(pxX, pxY) : new POINT(pxY, pxX));

			// All polygons of one color share one list, so each color gets a single index after
			// FinishAdd.
			if (calcDict.TryGetValue(curColor, out var lPoly))
			{
				lPoly.Add(curPoly.ToArray());
				return;
			}

			var pol = new List<POINT[]>();
			calcDict.Add(curColor, pol);
			pol.Add(curPoly.ToArray());
		}

		/// <summary>
		/// Finish adding calls of ::Add(...).  May be re-populated with FinishAdd.
		/// </summary>
		public void FinishAdd(bool calcPlus)
		{
			colors = new Color[calcDict.Keys.Count];
			gdiPolys = new POINT[colors.Length][][];
			plusPolys = new System.Drawing.Point[colors.Length][][];

			int i = 0;
			foreach (var pair in calcDict)
			{
				colors[i] = pair.Key;
				gdiPolys[i] = pair.Value.ToArray();
				if (calcPlus)
				{
					plusPolys[i] = new System.Drawing.Point[gdiPolys[i].Length][];
					for (int j = 0; j < gdiPolys[i].Length; j++)
					{
						plusPolys[i][j] = Array.ConvertAll(gdiPolys[i][j], p => new System.Drawing.Point(p.x, p.y));
					}
				}
				else
				{
					// An empty array instead of null keeps GetPolygons and ToString working when
					// calcPlus is false.
					plusPolys[i] = Array.Empty<System.Drawing.Point[]>();
				}

				++i;
			}
			calcDict.Clear();
		}

		public int Count => colors.Length;

		public Color GetColor(int index)
		{
			return colors[index];
		}

		public POINT[][] GetPolys(int index)
		{
			return gdiPolys[index];
		}

		public Point[][] GetPolygons(int index)
		{
			return plusPolys[index];
		}

		public override string ToString()
		{
			StringBuilder polysDup = new StringBuilder();
			foreach (var polySet in plusPolys)
			{
				polysDup.AppendLine("[poly]");
				foreach (var poly in polySet)
				{
					foreach (var p in poly)
					{
						polysDup.Append("[" + p.X);
						polysDup.Append("," + p.Y + "]");
					}

					polysDup.AppendLine();
				}
			}

			return polysDup.ToString();
		}
	}
}
