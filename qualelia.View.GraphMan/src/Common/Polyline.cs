/*
 * Collects points for one line, then draws it on a Graphics as an open polyline or as a filled
 * area down to a baseline. EndLine runs the pipeline: it optionally inserts step corners, draws
 * with GDI+ or raw GDI, and empties the point list so the next line starts fresh. Draw errors are
 * logged and not rethrown.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan.Common
{
	public class PolyLine
	{
		protected PointFList points;

		/// <summary>
		/// Baseline coordinate that filled lines close down to (Y when horizontal, X otherwise).
		/// </summary>
		protected float zeroValue;
		protected bool bFilled;
		protected bool bDrawSteps;
		/// <summary>
		/// True when the line advances along X; this sets the step direction, the baseline axis and
		/// the axis of the GDI end-point extension.
		/// </summary>
		protected bool bHorizontal;
		protected bool bUseGdi;

		public PolyLine(int expectedNrPoints, bool bHorizontal)
		{
			zeroValue = 0;
			bFilled = false;
			bDrawSteps = false;
			this.bHorizontal = bHorizontal;
			bUseGdi = false;

			points = new PointFList( expectedNrPoints );
		}

		public float ZeroValue
		{
			get {return zeroValue;}
			set
			{
				zeroValue = value;
				// Clamped to ±2147418112, so 3e9 becomes 2147418112.
				if (zeroValue < -2147418112f)
					zeroValue = -2147418112f;
				else if (zeroValue > 2147418112f)
					zeroValue = 2147418112f;
			}
		}

		public bool DrawSteps
		{
			get {return bDrawSteps;}
			set {bDrawSteps = value;}
		}

		public bool Filled
		{
			get {return bFilled;}
			set {bFilled = value;}
		}

		public bool UseGdi
		{
			get {return bUseGdi;}
			set { bUseGdi = value;}
		}

		public bool HasData
		{
			get
			{
				return points.Count > 0;
			}
		}

		/// <summary>
		/// Null when no points have been added.
		/// </summary>
		public PointF? LastPoint
		{
			get
			{
				int pointCount = points.Count;
				if (pointCount < 1)
					return null;

				return points[pointCount - 1];
			}
		}

		public void AddX(float x, float y)
		{
			points.Add( new PointF(x, y) );
		}

		/// <summary>
		/// Every point shares x and is appended in argument order, giving a vertical run at one
		/// position.
		/// </summary>
		public void AddX(float x, float y1, float y2 )
		{
			points.Add( new PointF( x, y1 ), new PointF(x, y2) );
		}

		public void AddX(float x, float y1, float y2, float y3 )
		{
			points.Add( new PointF( x, y1 ), new PointF(x, y2), new PointF(x, y3) );
		}

		public void AddX(float x, float y1, float y2, float y3, float y4 )
		{
			points.Add( new PointF( x, y1 ), new PointF(x, y2), new PointF(x, y3),new PointF(x, y4) );
		}

		public void AddY(float y, float x)
		{
			points.Add( new PointF(x, y) );
		}

		public void AddY( float y, float x1, float x2 )
		{
			points.Add( new PointF( x1, y ), new PointF(x2, y) );
		}

		public void AddY( float y, float x1, float x2, float x3 )
		{
			points.Add( new PointF( x1, y ), new PointF(x2, y), new PointF(x3, y) );
		}

		public void AddY( float y, float x1, float x2, float x3, float x4 )
		{
			points.Add( new PointF( x1, y ), new PointF(x2, y),new PointF(x3, y), new PointF(x4, y));
		}

		/// <summary>
		/// Inserts a corner before each point whose position differs from the previous one. When
		/// horizontal, (0,0),(10,5) becomes (0,0),(10,0),(10,5); equal Y values add no corner. With
		/// fewer than two points nothing changes. The lock is taken on the old list, which is then
		/// replaced.
		/// </summary>
		public void AddSteps()
		{
			if (points.Count < 2) return;
			lock(points)
			{
				PointFList list = new PointFList();
				
				list.Add( points[0] );
				
				for (int i = 1; i < points.Count; i++ )
				{
					PointF curPoint = points[i];
					PointF prevPoint = points[i-1];
				
					PointF newPoint = curPoint;

					if ( bHorizontal )
						newPoint.Y = prevPoint.Y;
					else
						newPoint.X = prevPoint.X;
			
					if(!newPoint.Equals(curPoint))
					{
						list.Add( newPoint );
					}
					list.Add( points[i] );
				}
				points = list;
			}
		}

		public void Clear()
		{
			points.Clear();
		}

		// Call EndLine when you are done adding points
		public void EndLine( Graphics g, Pen pen, Brush brush )
		{
			// Steps are added before either draw path. Calling EndFilledLine directly skips them.
			if (bDrawSteps) AddSteps();
			if (bFilled)
				EndFilledLine(g, pen, brush);
			else
				EndNonFilledLine(g, pen);
		}

		protected void EndNonFilledLine( Graphics g, Pen pen )
		{
			if ( points.Count > 1 )
			{
				try
				{
					PointF[] _points = points.ToArray();

					if ( bUseGdi )
					{
						POINT[] ps = new POINT[_points.Length];
						for(int i = 0; i < ps.Length; i++)
							ps[i] = (POINT)_points[i];

						if(ps.Length > 1)
						{
							// Extends the last vertex one pixel onward along the main axis (x 5→10
							// becomes 11), because GDI polylines leave out their final pixel.
							POINT last = ps[ps.Length - 1];
							POINT pLast = ps[ps.Length - 2];

							if (bHorizontal)
							{
								if (last.x > pLast.x)
									last.x++;
								else if (last.x < pLast.x)
									last.x--;
							}
							else
							{
								if (last.y > pLast.y)
									last.y++;
								else if (last.y < pLast.y)
									last.y--;
							}
							ps[ps.Length - 1] = last;
						}

						// The Graphics clip is applied to the device context. SaveDC/RestoreDC
						// undo that change before ReleaseHdc hands the handle back.
						RectangleF rc = g.ClipBounds;
						IntPtr hdc = g.GetHdc();
						int dc = Gdi32.SaveDC(hdc);
						Gdi32.IntersectClipRect(hdc, (int)rc.Left, (int)rc.Top, (int)rc.Right, (int)rc.Bottom); 

						Color c = pen.Color;
						// COLORREF layout with red in the low byte: (255,128,0) gives 0x0080FF.
						// Alpha is dropped.
						int pCol = c.R | (c.G << 8) | (c.B<<16);
						IntPtr newPen = Gdi32.CreatePen(Gdi32.PS_SOLID, (int)pen.Width, pCol);
						IntPtr hOld = Gdi32.SelectObject(hdc, newPen);

						Gdi32.Polyline(hdc, ps, ps.Length);

						// The old pen must be selected back before the new one is deleted.
						Gdi32.SelectObject (hdc, hOld);
						Gdi32.DeleteObject(newPen);
						Gdi32.RestoreDC(hdc, dc);
						g.ReleaseHdc(hdc);

					}
					else
					{
						pen.LineJoin = LineJoin.Round;
						g.DrawLines( pen, _points );
					}
				}
				catch(Exception e)
				{
					// Exceptions are logged, and the points are still cleared below.
					Logger.Log(true,"Error drawing points : {0}",e.ToString());
				}
			}
			else if ( points.Count == 1 )
			{
				try
				{
					// A lone point is drawn as a 1×1 ellipse.
					g.DrawEllipse(pen, points[0].X, points[0].Y, 1,1);
				}
				catch(Exception e)
				{
					Logger.Log(true,"Error drawing ellipse : {0}",e.ToString());
				}
			}
			Clear();
		}

		public void EndFilledLine( Graphics g, Pen pen, Brush brush )
		{
			if ( points.Count > 1 )
			{
				try
				{
					// Make a closed polygon out of the poly line: we join the outlier points to the zero axis
					if ( bHorizontal )
					{
						// Closes the shape to the baseline. Horizontal points (0,3),(10,7) with
						// zero 0 become the polygon (0,3),(10,7),(10,0),(0,0).
						points.Add( new PointF(points[points.Count - 1].X, zeroValue) );
						points.Add( new PointF(points[0].X, zeroValue) );
					}
					else
					{
						points.Add( new PointF(zeroValue,points[points.Count - 1].Y) );
						points.Add( new PointF(zeroValue,points[0].Y) );
					}

					PointF[] _points = points.ToArray();

					// draw the polygon
					g.FillPolygon( brush, _points );

					// The outline uses only the caller's points and leaves out the two closing
					// points.
					PointF[] _ppoints = new PointF[_points.Length-2];
					System.Array.Copy(_points, 0, _ppoints, 0, _ppoints.Length);
					pen.LineJoin = LineJoin.Round;
					g.DrawLines( pen, _ppoints );
			
					// draw the horizontal line at the zero value with small thickness
					Pen zpen = new Pen(brush,0);//thin line				
					// A thin line is drawn along the baseline between the two added closing
					// points.
					g.DrawLine (zpen, _points[_points.Length- 2], _points[_points.Length- 1]);
					zpen.Dispose();
				}
				catch(Exception e)
				{
					Logger.Log(true,"Error drawing points : {0}",e.ToString());
				}
			}
			else if ( points.Count == 1 )
			{
				try
				{
					g.DrawEllipse(pen, points[0].X, points[0].Y, 1,1);
				}
				catch(Exception e)
				{
					Logger.Log(true,"Error drawing ellipse : {0}",e.ToString());
				}
			}
			points.Clear();
		}
	}
}
