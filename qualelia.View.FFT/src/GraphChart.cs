/*
 * Draws an FFT chart control that shows either one plane or a waterfall of planes inside a
 * perspective box, and turns mouse and keyboard input into perspective moves, rubber-band zooms,
 * marker drags and legend actions. DoPaint drives painting: CalcBoxPoints refreshes the box corner
 * fields, which FillChart, PaintGrid, FinishGrid and GetWaterfallAxisLocations then read.
 * PaintCurves draws every record through GDI+ and, unless GDI+-only mode is set, again through raw
 * GDI, then repaints the selected record and its label on top. Mouse-down picks a leftMouseMode
 * from the cursor that mouse-move chose beforehand, and later mouse-move and mouse-up calls act on
 * that mode. While the perspective is dragged, paintData stays false so curves are skipped, and a
 * 500 ms timer restarted on every move recalculates the data and repaints once movement pauses.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;
using qualelia.Utility;
using qualelia.View.Utility;
using qualelia.Client;
using qualelia.Logging;
using qualelia.View.FFT.Properties;
using TickList = qualelia.View.FFT.DoubleTickList;
using Tick = qualelia.View.FFT.DoubleTick;
using System.Diagnostics;

namespace qualelia.View.FFT
{
	public class GraphChart : ChartBase
	{
		/// <summary>
		/// One-shot debounce timer for perspective dragging: UpdateMovingPerspective restarts it on
		/// every move, and its Tick handler recalculates paint data and turns curve painting back
		/// on. Being a Windows Forms timer, its Tick runs on the UI thread.
		/// </summary>
		private Timer perspectiveTimer;

		/// <summary>
		/// Box corners in client pixels, recomputed by CalcBoxPoints at the start of each DoPaint
		/// while more than one plane is shown, and read by FillChart, FinishGrid and
		/// GetWaterfallAxisLocations; with a single plane they keep their previous values.
		/// </summary>
		private Point pBack;        //  <-Back---Far->
		private Point pBackLeft;    //  |\       |\
		private Point pBackRight;   //  | \      | \
		private Point pBackFar;     //  |  \     |  \
		private Point pFront;       //  |   *    |   \
		private Point pFrontLeft;   //  |   |    |   /
		private Point pFrontRight;  //   \  |     \  |
		private Point pFrontFar;    //    \ |      \ |
		private Point pFrontClose;  //     \|       \|

		/// <summary>
		/// Held for the whole of UpdateMovingPerspective so that a layout change started by a key
		/// event and one started by a mouse move do not interleave.
		/// </summary>
		private readonly object updateMovingPerspectiveLockObject = new object();

		/// <summary>
		/// False while the perspective is being dragged, so DoPaint draws only background, grid and
		/// box and skips the costly curve painting; set back to true by the timer tick or by
		/// mouse-up.
		/// </summary>
		private bool paintData = true;
		/// <summary>
		/// Remembers that Shift is already down, so auto-repeated KeyDown events for a held Shift
		/// key do not re-run the zoom mouse-move again and again; cleared in OnKeyUp.
		/// </summary>
		private bool shiftWasDown;
		#region Construction/Destruction
		public GraphChart(Manager manager)
			: base(manager)
		{
			// The timer is created disabled; nothing starts it until a perspective drag begins.
			this.perspectiveTimer = new Timer();
			this.perspectiveTimer.Interval = 500;
			this.perspectiveTimer.Enabled = false;
			this.perspectiveTimer.Tick += new EventHandler(perspectiveTimer_Tick);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.perspectiveTimer != null)
			{
				// A new delegate to the same instance method compares equal to the subscribed one,
				// so this removes the handler added in the constructor.
				this.perspectiveTimer.Tick -= new EventHandler(perspectiveTimer_Tick);
				this.perspectiveTimer.Dispose();
				this.perspectiveTimer = null;
			}

			base.Dispose(disposing);
		}
		#endregion

		#region Chart Painting

		#region Background

		/// <summary>
		/// Derives the nine corner points of the waterfall box from the layout's back plane origin,
		/// front plane offset and the two perspective positions; does nothing when only one plane
		/// is shown.
		/// </summary>
		private void CalcBoxPoints()
		{
			LayoutManager layoutManager = this.manager.LayoutManager;

			if (layoutManager.PlaneCount > 1)
			{
				// One pixel is taken off so corners land on the last drawn pixel: a 201x101 plane
				// gives size 200x100, and a back origin of (50,10) puts pBackRight at (250,10).
				Size size = layoutManager.PlaneSize - new Size(1, 1);
				this.pBack = layoutManager.BackPlaneOrigin;
				this.pFront = new Point(layoutManager.FrontPlaneOffset);

				// All corners start at their plane's origin and are then shifted by the full width
				// or height depending on the perspective positions below.
				this.pBackLeft = this.pBackFar = this.pBack;
				this.pFrontLeft = this.pFrontFar = this.pFrontClose = this.pFront;

				this.pBackRight = pBack + new Size(size.Width, 0);
				this.pFrontRight = pFront + new Size(size.Width, 0);

				// PerspVerPos decides the X side: Far moves both far corners to the right edge,
				// otherwise the close front corner goes to the right edge.
				if ((Position.Far == layoutManager.PerspVerPos))
				{
					this.pBackFar.X += size.Width;
					this.pFrontFar.X += size.Width;
				}
				else
				{
					this.pFrontClose.X += size.Width;
				}

				// PerspHorPos decides the Y side in the same way: Far moves the far corners down
				// to the bottom edge, otherwise the close corner moves down.
				if ((Position.Far == layoutManager.PerspHorPos))
				{
					this.pBackFar.Y += size.Height;
					this.pFrontFar.Y += size.Height;
				}
				else
				{
					this.pFrontClose.Y += size.Height;
				}

				// When both positions match, the far corner sits on the diagonal, so the left
				// corners drop to the bottom edge and the right corners stay on top; when they
				// differ, the right corners drop instead, keeping the six outline points of
				// FillChart in order around the silhouette.
				if (layoutManager.PerspHorPos == layoutManager.PerspVerPos)
				{
					this.pBackLeft.Y += size.Height;
					this.pFrontLeft.Y += size.Height;
				}

				if (layoutManager.PerspHorPos != layoutManager.PerspVerPos)
				{
					this.pBackRight.Y += size.Height;
					this.pFrontRight.Y += size.Height;
				}

				// Runs only after all corners are updated, so the waterfall axis is rebuilt from
				// the current box geometry.
				manager.WaterfallAxisManager.Update();
			}
		}

		/// <summary>
		/// Fills the chart background: in perspective mode only the six-corner silhouette of the
		/// box, leaving the rest of the control in the back color painted by OnPaintBackground;
		/// with one plane the whole plane rectangle.
		/// </summary>
		private void FillChart(Graphics gfx)
		{
			Brush bkgBrush = manager.ResourceManager.ManagedBrush(manager.Res.chartColor, false);
			if (manager.LayoutManager.PlaneCount > 1)
			{
				// Perspective

				gfx.FillPolygon(bkgBrush, new Point[] { // polygon for background of chart
													pBackLeft, pBackFar, pBackRight, pFrontRight, pFrontClose, pFrontLeft
													});
			}
			else
			{
				// simple rectangle
				gfx.FillRectangle(bkgBrush, new Rectangle(new Point(0, 0), manager.LayoutManager.PlaneSize));
			}
		}
		#endregion Background

		#region Grid
		/// <summary>
		/// Draws grid lines for each tick whose drawTick flag is set, either as lines running from
		/// front plane to back plane along the box walls or as plain horizontal and vertical lines
		/// across one plane.
		/// </summary>
		private void PaintGrid(Graphics gfx)
		{
			// check if light mode is needed to make curves visible
			if (this.manager.LayoutManager.LayoutMode == LayoutMode.Waterfall)
			{
				// In waterfall mode a single visible curve asking for better visibility without
				// fill is enough to switch to light mode: only the waterfall axis is painted and
				// all grid lines and the box rectangle are skipped.
				foreach (Curve curve in this.manager.AcManager.Curves)
				{
					if (!curve.Hidden && curve.CreateSettings().ImproveVisibilityOfCurvesIfNoFill)
					{
						PaintWaterfallAxis(gfx, true);
						return;
					}
				}
			}

			LayoutManager layoutManager = this.manager.LayoutManager;
			Pen gridPen = manager.ResourceManager.ManagedPen(manager.Res.gridColor);
			TickList hTickList = this.manager.LayoutManager.HorTickList;
			TickList vTickList = this.manager.LayoutManager.VerTickList;

			try
			{
				if (layoutManager.PlaneCount > 1)
				{
					// Perspective
					Size size = layoutManager.PlaneSize;
					// The names are crossed on purpose to match CalcBoxPoints, where PerspVerPos
					// moves X coordinates and PerspHorPos moves Y coordinates.
					Position verPos = layoutManager.PerspHorPos;
					Position horPos = layoutManager.PerspVerPos;

					// When the far corners are on the right edge, the wall lines for vertical
					// ticks run along the left edge X of each plane, otherwise along the right
					// edge; the same rule on Y places the wall lines for horizontal ticks.
					int backRight = (Position.Far == horPos ? pBack.X : pBack.X + size.Width);
					int backFar = (Position.Far == verPos ? pBack.Y : pBack.Y + size.Height);
					int frontRight = (Position.Far == horPos ? pFront.X : pFront.X + size.Width);
					int frontFar = (Position.Far == verPos ? pFront.Y : pFront.Y + size.Height);

					foreach (Tick tick in vTickList.ticks)
					{
						if (tick.drawTick)
						{
							// Each vertical tick becomes a line at the same tick offset on the
							// front and back plane, joining them across the side wall.
							gfx.DrawLine(gridPen, frontRight, pFront.Y + tick.pos, backRight, pBack.Y + tick.pos);
						}
					}
					foreach (Tick tick in hTickList.ticks)
					{
						if (tick.drawTick)
						{
							gfx.DrawLine(gridPen, pFront.X + tick.pos, frontFar, pBack.X + tick.pos, backFar);
						}
					}

					// The waterfall axis is drawn in full mode between the wall grid and the back
					// plane rectangle.
					PaintWaterfallAxis(gfx, false);

					// cube around record space
					gfx.DrawRectangle(gridPen, pBack.X, pBack.Y, size.Width - 1, size.Height - 1);
				}
				else
				{
					// simple rectangle
					foreach (Tick tick in vTickList.ticks)
					{
						if (tick.drawTick)
						{
							gfx.DrawLine(gridPen, 0, tick.pos, this.Width, tick.pos);
						}
					}
					foreach (Tick tick in hTickList.ticks)
					{
						if (tick.drawTick)
						{
							gfx.DrawLine(gridPen, tick.pos, 0, tick.pos, this.Height);
						}
					}
				}
			}
			catch (System.OverflowException ex)
			{
				// The exception is logged with both tick lists and swallowed here, so DoPaint
				// still goes on to paint curves, box lines and markers.
				garroVik.Log(Level.Debug, "FFTView: Chart.PaintGrid -> OverflowException");
				garroVik.Log(Level.Debug, "HorTickList:");
				garroVik.Log(Level.Debug, hTickList.ToString());
				garroVik.Log(Level.Debug, "VerTickList:");
				garroVik.Log(Level.Debug, vTickList.ToString());
				garroVik.Log(Level.Debug, ex.StackTrace);
			}
		}

		// lightMode to turn off some elements which look better with a transparent gradient
		private void PaintWaterfallAxis(Graphics gfx, bool lightMode = false)
		{
			// lightMode is passed through unchanged; PaintGrid uses true only in the early-return
			// case for curves without fill.
			manager.WaterfallAxisManager.Paint(gfx, lightMode);
		}
		#endregion Grid

		#region Box/Border
		/// <summary>
		/// Draws the box overlay after the curves so it lies on top: a small X handle at the back
		/// plane center and the edges that give the box its depth. Single-plane charts get nothing.
		/// </summary>
		private void FinishGrid(Graphics gfx)
		{
			LayoutManager layoutManager = this.manager.LayoutManager;

			if (layoutManager.PlaneCount > 1)
			{
				Point backPlaneCenter = manager.LayoutManager.BackPlaneCenter;

				// center
				Pen pen = manager.ResourceManager.ManagedPen(manager.Res.gridColor);
				// The two diagonals span 3 px each way, a 7x7 cross; the mouse handlers treat 10
				// px around this same center as the area for grabbing the perspective.
				gfx.DrawLine(pen, backPlaneCenter.X - 3, backPlaneCenter.Y - 3, backPlaneCenter.X + 3, backPlaneCenter.Y + 3);
				gfx.DrawLine(pen, backPlaneCenter.X + 3, backPlaneCenter.Y - 3, backPlaneCenter.X - 3, backPlaneCenter.Y + 3);

				// perspective lines
				Size size = layoutManager.PlaneSize - new Size(1, 1);

				pen = manager.ResourceManager.ManagedPen(manager.Res.foreColor);
				// Horizontal and vertical lines through the far corners on both planes, then the
				// three depth edges joining matching back and front corners.
				gfx.DrawLine(pen, pBack.X, pBackFar.Y, pBack.X + size.Width, pBackFar.Y);
				gfx.DrawLine(pen, pFront.X, pFrontFar.Y, pFront.X + size.Width, pFrontFar.Y);
				gfx.DrawLine(pen, pBackFar.X, pBack.Y, pBackFar.X, pBack.Y + size.Height);
				gfx.DrawLine(pen, pFrontFar.X, pFront.Y, pFrontFar.X, pFront.Y + size.Height);
				gfx.DrawLine(pen, pBackLeft, pFrontLeft);
				gfx.DrawLine(pen, pBackRight, pFrontRight);
				gfx.DrawLine(pen, pBackFar, pFrontFar);
			}
		}
		#endregion Box/Border

		#region Curves
		/// <summary>
		/// Paints every record from FirstRecord to LastRecord on its own plane offset, then
		/// repaints the selected record on top and labels it. The graphics transform and clip are
		/// saved at the start and restored at the end, since they change for every curve.
		/// </summary>
		private void PaintCurves(Graphics gfx)
		{
			IntPtr hDC;

			Region clippingRegion = gfx.Clip;
			Matrix unitDrawingMatrix = gfx.Transform;
			Size planeSize = manager.LayoutManager.PlaneSize;

			// The plane number that needs to be painted with full fill alpha, it is set after all curves are painted for the first pass
			int rewindRecordNumber = -1;
			
			for (int i = manager.LayoutManager.FirstRecord; i <= manager.LayoutManager.LastRecord; i++)
			{
				// if we don't exceed the start damping time, then the planes shouldn't be rendered at all, so we skip the whole rendering
				if (manager.WaterfallAxisManager.GetPlaneOffsetFraction(i) < 0.0) continue;

				Size offset = manager.LayoutManager.GetPlaneOffset(i);

				// mark last painted plane
				if (manager.LayoutManager.PlaneCount != 1 && manager.AcManager.SelectedRecord == i)
				{
					// the last selected plane will be painted twice with increased fill alpha in second pass
					rewindRecordNumber = i;
				}

				// A fresh clone per record, translated by that plane's offset, so each curve draws
				// in plane-local coordinates starting at (0,0).
				Matrix matrix = unitDrawingMatrix.Clone();
				matrix.Translate(offset.Width, offset.Height);

				foreach (Curve curve in manager.AcManager.Curves)
				{
					if (curve.HasPaintData(i))
					{
						bool thick = manager.Legend.ShouldPaintThick(curve.GetCurveId());

						gfx.Transform = matrix;

						// Clipping to the plane rectangle keeps curve parts from spilling outside
						// their own plane; the saved clip is put back right after.
						gfx.Clip = new Region(new Rectangle(new Point(0, 0), planeSize));
						curve.Paint(gfx, i, thick, false, false);
						gfx.Clip = clippingRegion;

						// Do the same with GDI
						gfx.Transform = unitDrawingMatrix;

						// Only the GDI drawing is skipped in GDI+-only mode; the GDI+ paint above
						// has already happened.
						if (Painter.GdiPlusOnly) continue;
						hDC = gfx.GetHdc();
						// SaveDC and the matching RestoreDC undo the graphics mode, world
						// transform and clip rectangle set here, so the device context goes back
						// to GDI+ unchanged on ReleaseHdc.
						int winId = Gdi32.SaveDC(hDC);
						Gdi32.SetGraphicsMode(hDC, Gdi32.GM_ADVANCED);
						Gdi32.SetWorldTransform(hDC, matrix.Elements);
						Gdi32.IntersectClipRect(hDC, 0, 0, planeSize.Width, planeSize.Height);

						//Draw onto bitmap
						curve.Paint(hDC, i, thick, false, false);

						Gdi32.RestoreDC(hDC, winId);
						gfx.ReleaseHdc(hDC);
					}
				}
			}

			// Runs after all records so the selected plane ends up drawn over every other plane,
			// thick and with the raised alpha flag.
			if (rewindRecordNumber >= 0)
			{
				Matrix matrix = unitDrawingMatrix.Clone();
				Size offset = manager.LayoutManager.GetPlaneOffset(rewindRecordNumber);
				matrix.Translate(offset.Width, offset.Height);

				foreach (Curve curve in manager.AcManager.Curves)
				{
					if (curve.HasPaintData(rewindRecordNumber))
					{
						// repaint curve thick and with increased alpha
						gfx.Transform = matrix;

						gfx.Clip = new Region(new Rectangle(new Point(0, 0), planeSize));
						// make curve visible if fill is none (for example only markers fill)
						curve.Paint(gfx, rewindRecordNumber, true, true, FillStyle.None == curve.GetFillStyle());
						gfx.Clip = clippingRegion;

						// Do the same with GDI
						gfx.Transform = unitDrawingMatrix;

						if (Painter.GdiPlusOnly) continue;
						hDC = gfx.GetHdc();
						int winId = Gdi32.SaveDC(hDC);
						Gdi32.SetGraphicsMode(hDC, Gdi32.GM_ADVANCED);
						Gdi32.SetWorldTransform(hDC, matrix.Elements);
						Gdi32.IntersectClipRect(hDC, 0, 0, planeSize.Width, planeSize.Height);

						//Draw onto bitmap
						// make curve visible if fill is none (for example only markers fill)
						curve.Paint(hDC, rewindRecordNumber, true, true, FillStyle.None == curve.GetFillStyle());

						Gdi32.RestoreDC(hDC, winId);
						gfx.ReleaseHdc(hDC);
					}
				}

				// The matrix is rebuilt for the label because the loop above may have left gfx
				// with the unit transform.
				matrix = unitDrawingMatrix.Clone();
				offset = manager.LayoutManager.GetPlaneOffset(rewindRecordNumber);
				matrix.Translate(offset.Width, offset.Height);

				// Now paint the plane number on the last selected record
				gfx.Transform = matrix;
				PaintRecordNumber(gfx, rewindRecordNumber);
				gfx.Transform = unitDrawingMatrix;
			}

			gfx.Transform = unitDrawingMatrix;
			gfx.Clip = clippingRegion;
		}


		/// <summary>
		/// Draws a boxed label with the plane number, and the time and sorting value when
		/// available, beside the selected record's curves. Each visible curve contributes its
		/// highest visible point; the label sits at the largest of those frequencies, halfway
		/// between the highest and lowest curve values, pushed outside the curves and kept inside
		/// the value axis range. Does nothing for a negative record or when no curve point lies
		/// inside the clip.
		/// </summary>
		public void PaintRecordNumber(Graphics gfx, int zeroBasedRecordNumber)
		{
			if (zeroBasedRecordNumber < 0)
				return;

			Region clip = gfx.Clip;

			Point pos = new Point();

			// Start values sit beyond any pixel or data value so the first accepted curve always
			// replaces them.
			double maxAbsX = -int.MaxValue;
			double maxAbsY = -int.MaxValue;
			double maxAbsY_x = -int.MaxValue;
			double minAbsY = int.MaxValue;
			double minAbsY_x = int.MaxValue;

			int visibleCurves = 0;

			foreach (Curve c in manager.AcManager.Curves)
			{
				if (c.Hidden) continue;
				double maxPx, maxPy;

				// Curves with no data, or whose visible part leaves the axes, are skipped and do
				// not count as visible.
				if (!GetHighestVisibleXAndY(c, zeroBasedRecordNumber, out maxPx, out maxPy))
					continue;

				double yPixel = manager.AcManager.GetValueAxis(c).CurrentScale.TransformToPixel(maxPy);
				double xPixel = manager.AbManager.BaseAxis.CurrentScale.TransformToPixel(maxPx);

				try
				{
					if (yPixel < 0 || xPixel < 0)
					{
						throw new Exception("Fault in paint record value implementation");
					}
				}
				catch (Exception ex)
				{
					garroVik.DebugFormat("Exception" + ex.StackTrace);
				}

				PointF draw = new PointF();
				// With a vertical base axis, frequency runs along Y and value along X, so the
				// pixel pair is swapped before the clip test.
				if (manager.LayoutManager.BaseAlign == System.Windows.Forms.Orientation.Horizontal)
				{
					draw.X = (int)xPixel;
					draw.Y = (int)yPixel;
				}
				else
				{
					draw.X = (int)yPixel;
					draw.Y = (int)xPixel;
				}

				// Points outside the current clip bounds are ignored, so only curves visible on
				// screen shape the label position.
				if (!clip.GetBounds(gfx).Contains(draw))
					continue;

				if (maxPx > maxAbsX)
				{
					maxAbsX = maxPx;
				}
				// maxAbsY_x and minAbsY_x keep the value-axis pixel of the curves with the highest
				// and lowest data value, not an X pixel despite their names.
				if (maxPy > maxAbsY)
				{
					maxAbsY_x = yPixel;
					maxAbsY = maxPy;
				}
				if (maxPy < minAbsY)
				{
					minAbsY = maxPy;
					minAbsY_x = yPixel;
				}

				visibleCurves++;
			}

			if (visibleCurves == 0)
				return;

			// The displayed number comes from the layout's visible plane numbering, not from the
			// zero-based record index.
			string plane = manager.LayoutManager.GetVisiblePlaneNumber(zeroBasedRecordNumber).ToString();

			Curve syncCurve = manager.AcManager.GetSynchronizationCurve();
			if (syncCurve != null)
			{
				CurveData data = syncCurve.GetCurveData(zeroBasedRecordNumber);
				if (data != null)
				{
					string time = WaterfallAxisManager.ConvertToTime(manager.View.ViewHost3.TimeSynchronizer, data.TimeRange.Begin);
					plane += ": " + time;

					// Add the hover time as well
					if (manager.LayoutManager.Settings.SortingBasedOnSignal)
					{
						double val = data.GetAveragedValue(manager.LayoutManager.Settings.SortingSignalId);
						// double.MinValue is treated as a missing average, in which case no
						// sorting value is appended.
						if (val != double.MinValue)
						{
							plane += "; " + ScaleDouble.FormatStandard(val, 6);
						}
					}
				}
			}

			// Base-axis pixel of the largest frequency among the counted curves; this is where the
			// label centers along the base direction.
			double y1 = manager.AbManager.BaseAxis.CurrentScale.TransformToPixel(maxAbsX);

			if (manager.LayoutManager.BaseAlign == System.Windows.Forms.Orientation.Horizontal)
			{
				// The label center lies midway between the value pixels, for example (40 + 120) /
				// 2 = 80 for curves at pixels 40 and 120.
				pos.X = (int)y1; pos.Y = (int)(maxAbsY_x + minAbsY_x) / 2;
			}
			else
			{
				pos.Y = (int)y1; pos.X = (int)(maxAbsY_x + minAbsY_x) / 2;
			}

			Font f = manager.Res.scaledFontAxis.ActualFont;
			SizeF sz = gfx.MeasureString(plane, f);
			// Rectangle centered on pos with the measured text size.
			RectangleF r = new RectangleF(pos.X - sz.Width / 2, pos.Y - sz.Height / 2, sz.Width, sz.Height);

			//adjust it to draw at curve
			double xLine = manager.AbManager.BaseAxis.CurrentScale.
				TransformToPixel(manager.AbManager.BaseAxis.CurrentScale.Max);
			// Half the label width plus a 3 px gap shifts the box so it no longer covers the curve
			// point; for a 40 px wide label that is 23 px.
			double outside = sz.Width / 2 + 3;
			// xLine is the pixel of the base axis maximum; the box is moved away from the curve by
			// outside pixels but never past xLine, in which case it is placed against xLine
			// instead.
			if (manager.LayoutManager.BaseAlign == System.Windows.Forms.Orientation.Horizontal)
			{
				if (manager.LayoutManager.HorFlipped)
				{
					//draw it on the right (outside of graph)
					
					if (r.Location.X - outside < xLine)
						r.X = (float)xLine;
					else
						r.X = (float)(r.X - outside);
				}
				else
				{
					//its on the left side, draw on the left (outside)
					if (r.Location.X + outside + sz.Width > xLine)
						r.X = (float)(xLine - sz.Width);
					else
						r.X = (float)(r.X + outside);
				}
			}
			else
			{
				if (manager.LayoutManager.VerFlipped)
				{
					//its on the left side, draw on the left (outside)
					if (r.Location.Y + outside + sz.Width > xLine)
						r.Y = (float)xLine - sz.Height;
					else
						r.Y = (float)(r.Location.Y + outside);
				}
				else
				{
					//draw it on the left (outside of graph)
					if (r.Location.Y - outside < xLine)
						r.Y = (float)xLine;
					else
						r.Y = (float)(r.Y - outside);
				}
			}

			// Only the first non-hidden value axis bounds the label, even when curves use other
			// axes; minYPixel is the pixel of its maximum and maxYPixel the pixel of its minimum.
			AxisValue axis = manager.AcManager.NotHiddenValueAxes[0];
			int minYPixel = axis.CurrentScale.TransformToPixel(axis.CurrentScale.Max);
			int maxYPixel = axis.CurrentScale.TransformToPixel(axis.CurrentScale.Min);

			//check the Yposition in plane
			if (manager.LayoutManager.BaseAlign == System.Windows.Forms.Orientation.Horizontal)
			{
				if (manager.LayoutManager.VerFlipped)
				{
					if (r.Bottom > minYPixel)
					{
						r.Y = minYPixel - r.Height;
					}
					if (r.Y < maxYPixel)
					{
						r.Y = (float)maxYPixel;
					}
				}
				else
				{
					if (r.Y < minYPixel)
					{
						r.Y = (float)minYPixel;
					}
					if (r.Bottom > maxYPixel)
					{
						r.Y = maxYPixel - r.Height;
					}
				}
			}
			else
			{
				if (manager.LayoutManager.HorFlipped)
				{
					if (r.X < minYPixel)
					{
						r.X = minYPixel;
					}
					if (r.Right > maxYPixel)
					{
						r.X = maxYPixel - r.Width;
					}
				}
				else
				{
					if (r.X < maxYPixel)
					{
						r.X = maxYPixel;
					}
					if (r.X + r.Width > minYPixel)
					{
						r.X = minYPixel - r.Width;
					}
				}
			}

			// With several curves the label cannot sit beside each of them, so dotted arrows point
			// from the label center to every curve's highest visible point.
			if (visibleCurves > 1)
			{
				//draw line from top to bottom
				// center of the box
				PointF center = new PointF(r.X + r.Width / 2, r.Y + r.Height / 2);
				foreach(Curve curve in manager.AcManager.Curves)
				{
					if (curve.Hidden) continue;

					int curveColorIndex = curve.ColorIndex;

					double freq;
					double value;

					if (!GetHighestVisibleXAndY(curve, zeroBasedRecordNumber, out freq, out value))
						continue;
					
					double y = manager.AcManager.GetValueAxis(curve).CurrentScale.TransformToPixel(value);
					double x = manager.AbManager.BaseAxis.CurrentScale.TransformToPixel(freq);

					PointF maxDraw2 = new PointF((float)x, (float)y);

					//draw line from outside until center of box, not across
					Color newColor = manager.Res.colorPool[curveColorIndex];

					//invert and make it opaque
					Color newColor2 = Color.FromArgb(255, newColor.R ^ 255, newColor.G ^ 255, newColor.B ^ 255);
					// The managed pen is cloned before its style and width are changed, and only
					// the clone is disposed.
					Pen tempPen = manager.GetResourceManager().ManagedPen(newColor2).Clone() as Pen;
					
					tempPen.DashStyle = DashStyle.Dot;
					tempPen.Width += 1.0f;
					tempPen.EndCap = LineCap.ArrowAnchor;

					// An arrow is drawn only when both the label center and the curve point lie
					// inside the clip bounds.
					if (clip.GetBounds(gfx).Contains(center) && clip.GetBounds(gfx).Contains(maxDraw2))
						gfx.DrawLine(tempPen, Point.Round(center), Point.Round(maxDraw2));

					tempPen.Dispose();
				}
			}
			// draw it on screen

			Brush brush = new SolidBrush(manager.Res.backColor);
			SolidBrush textBrush = new SolidBrush(manager.Res.foreColor);

			// The label box is filled in the back color and outlined in black, then the text is
			// drawn inside it in the fore color.
			gfx.FillRectangle(brush, r);
			gfx.DrawRectangle(manager.GetResourceManager().ManagedPen(System.Drawing.Color.Black), Rectangle.Round(r));
			
			brush.Dispose();

			brush = new SolidBrush(manager.Res.foreColor);
			gfx.DrawString(plane, f,brush, r);

			brush.Dispose();
			textBrush.Dispose();
		}

		/// <summary>
		/// Gets the highest visible frequency of a curve and the curve value there.
		/// </summary>
		/// <param name="c"></param>
		/// <param name="zeroBasedRecordNumber"></param>
		/// <param name="maxFreq"></param>
		/// <param name="curveValueAtMaxFreq"></param>
		/// <returns></returns>
		private bool GetHighestVisibleXAndY(Curve c, int zeroBasedRecordNumber, out double maxFreq, out double curveValueAtMaxFreq)
		{
			maxFreq = 0;
			curveValueAtMaxFreq = 0;
			CurveData data = c.GetCurveData(zeroBasedRecordNumber); // get data

			if (data == null)
				return false;

			// Only the length of this array is used below: it bounds the data frequency range and
			// the interpolation step.
			double[] freq = data.GetData(this.manager.BandSpectrum, c.BandCurveFunction, c.BandFunctionDifferenceConfig, c.EventMode, c.TeachReferenceForLimits);
			if (freq == null || freq.Length == 0) return false;
			
			double deltaFreq = data.GetDeltaBase();
			ScaleDouble baseScale = this.manager.AbManager.BaseAxis.CurrentScale;
			ScaleType scaleType = baseScale.Type;
			// the max freqeuency we have data for
			maxFreq = baseScale.Max;
			// Example: deltaFreq 10 with 51 points covers 0 to 500; with a base axis maximum of
			// 800 the search starts at 500 instead.
			if (deltaFreq * (freq.Length - 1) < maxFreq)
			{
				maxFreq = deltaFreq * (freq.Length - 1);
			}

			AxisValue valueAxis = manager.AcManager.GetValueAxis(c);
			double maxValue = valueAxis.CurrentScale.Max;
			double minValue = valueAxis.CurrentScale.Min;

			double visibleValue = c.VisibleValueAt(maxFreq, zeroBasedRecordNumber, scaleType);
			
			if (visibleValue > maxValue)
			{
				// calculate the maximum for the maximum value axis limit
				int topIdx = (int)Math.Floor(maxFreq / deltaFreq);

				// go up until cutted value
				while (visibleValue > maxValue)
				{
					// Reaching index -1 means every sample down to 0 was out of range, so the
					// curve has no visible point.
					if (topIdx < 0)
					{
						// we cant go any further due data limits
						maxFreq = double.NaN;
						curveValueAtMaxFreq = double.NaN;
						return false;
					}

					visibleValue = c.VisibleValueAt(topIdx * deltaFreq, zeroBasedRecordNumber, scaleType);
					// The index is decremented after each evaluation, so when the loop ends it is
					// one below the sample that was found in range.
					topIdx--;
				}
				// undo last go up
				topIdx++;
				maxFreq = deltaFreq * topIdx;

				// calculate the exact cut point of the value axis via linear interpolation, since we have data for that
				if (topIdx + 1 < freq.Length)
				{
					// Rise from the found sample to the next one; example: 8 at 470 and 12 at 480
					// gives 4.
					double valueStepFromTopIndex = c.VisibleValueAt(maxFreq + deltaFreq, zeroBasedRecordNumber, scaleType) - c.VisibleValueAt(maxFreq, zeroBasedRecordNumber, baseScale.Type);
					
					if (valueStepFromTopIndex > 0)
					{
						// only change things if its worth it. we need to avoid divide by zero
						double stepsFromTopIndex = (maxValue - visibleValue) * deltaFreq / (valueStepFromTopIndex);
						visibleValue = c.VisibleValueAt(maxFreq + stepsFromTopIndex, zeroBasedRecordNumber, scaleType);
						maxFreq = maxFreq + stepsFromTopIndex;
					}
					else
					{
						maxFreq = double.NaN;
						curveValueAtMaxFreq = double.NaN;
						return false;
					}
				}
			}
			
			// and now the same for the minimum
			if (visibleValue < minValue)
			{
				// Same walk for a curve below the axis minimum, starting from the frequency the
				// previous step may already have moved.
				int topIdx = (int)Math.Floor(maxFreq / deltaFreq);

				// go up until cutted value
				while (visibleValue < minValue)
				{
					if(topIdx < 0)
					{
						// we cant go any further due data limits
						maxFreq = double.NaN;
						curveValueAtMaxFreq = double.NaN;
						return false;
					}

					visibleValue = c.VisibleValueAt(topIdx * deltaFreq, zeroBasedRecordNumber, scaleType);
					topIdx--;
				}
				// undo last go up
				topIdx++;
				maxFreq = deltaFreq * topIdx;

				// if theres data in front. yes there could be infinity values // NaN's
				if (topIdx + 1 < freq.Length)
				{
					// Drop from the found sample to the next one; example: 3 at 470 and -1 at 480
					// gives 4.
					double valueStepFromTopIndex = c.VisibleValueAt(maxFreq, zeroBasedRecordNumber, scaleType) - c.VisibleValueAt(maxFreq + deltaFreq, zeroBasedRecordNumber, scaleType);

					if (valueStepFromTopIndex > 0)
					{
						// only change things if its worth it. we need to avoid devitation by zero
						double stepsFromTopIndex = (visibleValue - minValue) * deltaFreq / valueStepFromTopIndex;
						visibleValue = c.VisibleValueAt(maxFreq + stepsFromTopIndex, zeroBasedRecordNumber, scaleType);
						maxFreq = maxFreq + stepsFromTopIndex;
					}
					else
					{
						maxFreq = double.NaN;
						curveValueAtMaxFreq = double.NaN;
						return false;
					}
				}
			}

			// previous max below baseaxis-> no x & y
			if (Double.IsNaN(visibleValue) ||  maxFreq < baseScale.Min)
			{
				maxFreq = double.NaN;
				curveValueAtMaxFreq = double.NaN;
				return false;
			}
			else
			{
				//maxfrequency out of baseaxis-> max
				if(maxFreq > baseScale.Max)
				{
					maxFreq = baseScale.Max;
					visibleValue = c.VisibleValueAt(maxFreq, zeroBasedRecordNumber, scaleType);
				}
				
				// overcorrection
				if(visibleValue > maxValue)
				{
					visibleValue = maxValue;
				}
				else if(visibleValue < minValue)
				{
					// overcorrection
					visibleValue = minValue;
				}				
				
				curveValueAtMaxFreq = visibleValue;
				return true;
			}
		}
		#endregion Curves

		/// <summary>
		/// Paints in a fixed order: box points first because the fill, grid and box steps read
		/// them, then background, grid, curves over the grid, box lines over the curves, and
		/// markers last unless they live in an overlay window. Nothing but the restored state
		/// happens when there are no curves.
		/// </summary>
		public override void DoPaint(Graphics gfx)
		{
			GraphicsState state = gfx.Save();
			// Smoothing is off and compositing set to high speed for the whole paint; the saved
			// state puts back the caller's settings.
			gfx.SmoothingMode = SmoothingMode.None;
			gfx.CompositingQuality = CompositingQuality.HighSpeed;

			if (manager.AcManager.Curves.Count > 0)
			{
				try
				{
					CalcBoxPoints();

					FillChart(gfx); // fill the chart with background color

					if (manager.General.showGrid)
						PaintGrid(gfx); // paint the grid

					// Skipped while the perspective is dragged, so the box can follow the mouse
					// without repainting every curve.
					if (paintData)
						PaintCurves(gfx); // paint curves

					FinishGrid(gfx); // paint box lines for plane view

					MarkerManager markerManager = manager.MarkerManager;
					if (markerManager.Enabled && !markerManager.UseOverlay)
						markerManager.PaintMarkers(gfx);

					// Reached only when no OverflowException was thrown during the steps above.
					OnPaintingFinished();
				}
				catch (System.OverflowException ex)
				{
					// An overflow anywhere in the sequence stops the remaining steps for this
					// paint but is only logged.
					garroVik.Log(Level.Debug, "FFTView: Chart.DoPaint -> OverflowException");
					garroVik.Log(Level.Debug, ex.StackTrace);
				}
			}

			gfx.Restore(state);
		}
		#endregion Chart Painting
		
		#region Events

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// In perspective mode the area outside the box silhouette keeps the back color, while
			// FillChart paints only the box in the chart color; with one plane the whole control
			// uses the chart color.
			Color color = (manager.LayoutManager.PlaneCount > 1) ? manager.Res.backColor : manager.Res.chartColor;
			e.Graphics.FillRectangle(manager.ResourceManager.ManagedBrush(color, false), e.ClipRectangle);
		}

		/// <summary>
		/// Decides which operation the following moves and mouse-up carry out, mostly from the
		/// cursor chosen earlier by OnMouseMove. A drag-line drag in the view takes precedence and
		/// stops all handling here.
		/// </summary>
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDown(e);

			if (manager.View.IsDraggingDragLine())
				return;

			if (Control.ModifierKeys == Keys.ControlKey)
			{
				this.Cursor = Cursors.NoMove2D;
				leftMouseMode = MouseOperation.ChangingPerspective;
				this.perspectiveTimer.Start();
				paintData = false;
				this.Invalidate();
			}

			// Any earlier mode is reset so that only the branch chosen below can set a new one.
			if (e.Button == MouseButtons.Left)
			{
				leftMouseMode = MouseOperation.None;

				// move the record space around
				bool perspectiveChanging =
					manager.LayoutManager.LayoutMode == LayoutMode.Waterfall &&
					(this.Cursor == Cursors.NoMove2D || Control.ModifierKeys == Keys.Control);

				// A resize or split cursor means the pointer is over a marker, which wins over
				// moving the perspective even with Ctrl held.
				if (perspectiveChanging)
				{
					// don't let change the row positioning by accident
					perspectiveChanging =
						this.Cursor != Cursors.VSplit &&
						this.Cursor != Cursors.HSplit &&
						this.Cursor != Cursors.SizeWE &&
						this.Cursor != Cursors.SizeNS;
				}

				if (perspectiveChanging)
				{
					this.Cursor = Cursors.NoMove2D;
					leftMouseMode = MouseOperation.ChangingPerspective;
					// Markers and their popup are hidden during the drag and shown again on
					// mouse-up.
					manager.MarkerManager.HideTemporarily = true;
					manager.MarkerManager.TemporarilyHidePopup(true);
					this.perspectiveTimer.Start();
					paintData = false;
					this.Invalidate();

					// If we are painting in an overlay window, the overlay needs to be invalidated as well
					if (manager.MarkerManager.UseOverlay)
						manager.MarkerManager.InvalidateMarkersOverlayWindow();

					// UpdateMovingPerspective sets the back plane center to the pointer position,
					// so moving the pointer onto the current center first keeps the box from
					// jumping on the first move.
					Cursor.Position = this.PointToScreen(manager.LayoutManager.BackPlaneCenter);
					return;
				}
					
				else if (this.Cursor == QualeliaCursors.DragAnalog)
				{
					if (manager.Legend.WantsToHandleMouseDown(e))
					{
						leftMouseMode = MouseOperation.Legend;
						manager.Legend.LeftMouseDown(e);
						// have to set it to none, after the legend returns, cause we changed the mouse in its mouse down handling
						leftMouseMode = MouseOperation.None;
					}
				}
				else if (this.Cursor == Cursors.Arrow && manager.Legend.CanChangeVisiblity(e))
				{
					manager.Legend.ChangeVisiblity(e);
				}
				else if (this.Cursor == Cursors.SizeNS || this.Cursor == Cursors.SizeWE)
				{
					// movingMarker is set only by hovering a non-interactive marker, so a non-null
					// value here routes the resize cursor to the non-interactive marker drag.
					if (this.movingMarker == null)
						this.leftMouseMode = MouseOperation.DragInteractiveMarker;
					else
						this.leftMouseMode = MouseOperation.DragNonInteractiveMarker;
					// Saved so that mouse-up resumes the view only if it was running when the drag
					// began.
					this.bWasPausedBeforeDragging = manager.Paused;
				}
				else if (this.Cursor == Cursors.HSplit || this.Cursor == Cursors.VSplit)
				{
					this.leftMouseMode = MouseOperation.DragNonInteractiveMarker;
					// The pause state is saved before the drag pauses the view, so mouse-up
					// resumes only if the view was running when the drag began.
					this.bWasPausedBeforeDragging = manager.Paused;
				}
				else
				{
					// Kept in a field because mouse-move clips the rubber band to these bounds and
					// mouse-up uses their location as the zoom origin.
					frontPlaneBounds = manager.LayoutManager.FrontPlaneBounds;
					if (frontPlaneBounds.Contains(e.Location))
					{
						leftMouseMode = MouseOperation.Zooming;
						// A press outside the front plane leaves the mode at None, so no zoom
						// starts.
						pMouseDown = e.Location;
					}
				}
			}
		}

		/// <summary>
		/// Handles Ctrl and Shift changes while the mouse is still: Ctrl shows the perspective
		/// cursor in waterfall mode, and Shift re-runs the running perspective drag or zoom so its
		/// constraint takes effect without waiting for a mouse move.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			
			if (e.KeyCode == Keys.ControlKey)
			{
				// change back to no move2D indicator, if ctrl is pressed. (record space move)
				if (manager.LayoutManager.LayoutMode == LayoutMode.Waterfall && this.Cursor != Cursors.NoMove2D && leftMouseMode != MouseOperation.Zooming)
				{
					// don't let change the row positioning by accident
					if (this.Cursor != Cursors.VSplit && this.Cursor != Cursors.HSplit && this.Cursor != Cursors.SizeWE && this.Cursor != Cursors.SizeNS)
						this.Cursor = Cursors.NoMove2D;
				}
			}
			
			bool ctrlDown = (e.KeyCode == Keys.ControlKey);
			bool shiftDown = (e.KeyCode == Keys.ShiftKey);
			
			// Recall MouseMove (changing perspective)
			if ((ctrlDown && leftMouseMode == MouseOperation.ChangingPerspective) ||
			    (shiftDown && leftMouseMode == MouseOperation.ChangingPerspective | ctrlDown))
			{
				// Re-applies the perspective at the current pointer position so the Shift
				// one-direction rule is used at once.
				UpdateMovingPerspective(PointToClient(Cursor.Position));
			}

			// Only the first KeyDown of a held Shift key triggers the synthesized mouse move, so
			// key auto-repeat does not redraw the rubber band over and over.
			if (!shiftWasDown && shiftDown && leftMouseMode == MouseOperation.Zooming)
			{
				Point pos = PointToClient(Cursor.Position);
				MouseEventArgs me = new MouseEventArgs(MouseButtons.Left, 0, pos.X, pos.Y, 0);
				OnMouseMove(me);
			}
			
			if (shiftDown)
			{
				shiftWasDown = true;
			}
			
		}

		/// <summary>
		/// On Ctrl release outside a perspective drag, the cursor returns to BlackCross unless the
		/// pointer lies within 10 px of the back plane center. Shift release refreshes a running
		/// perspective drag or zoom the same way OnKeyDown does.
		/// </summary>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);

			if (e.KeyCode == Keys.ControlKey && this.leftMouseMode != MouseOperation.ChangingPerspective)
			{
				Point p = manager.LayoutManager.BackPlaneCenter;
				Point cP = this.PointToClient(Cursor.Position);
				// +- 10 px: NoMove2D as anchor to resize the graph for easier use
				if (p.X - 10 < cP.X && cP.X < p.X + 10 && p.Y - 10 < cP.Y && cP.Y < p.Y + 10)
				{
					this.Cursor = Cursors.NoMove2D;
				}
				else
				{
					this.Cursor = QualeliaCursors.BlackCross;
				}
			}

			if (e.KeyCode == Keys.ShiftKey && this.leftMouseMode == MouseOperation.ChangingPerspective)
			{
				UpdateMovingPerspective(PointToClient(Cursor.Position));
			}

			if(e.KeyCode == Keys.ShiftKey && this.leftMouseMode == MouseOperation.Zooming)
			{
				Point pos = PointToClient(Cursor.Position);
				MouseEventArgs me = new MouseEventArgs(MouseButtons.Left, 0, pos.X, pos.Y, 0);
				OnMouseMove(me);
			}
			
			if(e.KeyCode == Keys.ShiftKey)
			{
				shiftWasDown = false;
			}
		}

		/// <summary>
		/// Without a button pressed, picks the cursor for whatever lies under the pointer and keeps
		/// marker tooltips up to date; the first matching case in the chain wins. With the left
		/// button pressed, continues the operation chosen in OnMouseDown. The chosen cursor is
		/// handed back through newCursor rather than set directly.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e, ref Cursor newCursor)
		{
			if (manager.View.IsDraggingDragLine())
				return;

			bool updatedTooltipThisTime = false;
			bool updatedTooltipSidebandTooltipThisTime = false;

			if (e.Button == MouseButtons.None)
			{
				Cursor c = QualeliaCursors.BlackCross;
				bool highlightTooltipUpdated;
				bool highlightSidebandTooltipUpdated;
				if (!manager.MarkerManager.HideMarkerFrontLines && (manager.MarkerManager.MouseOverInteractiveMarker(e)))
				{
					c = (manager.LayoutManager.BaseAlign == Orientation.Horizontal) ? Cursors.SizeWE : Cursors.SizeNS;
				}
				else if (this.manager.MarkerManager.CanRotateLabelOfInteractiveMarker()
	                && this.manager.MarkerManager.MouseOverInteractiveMarkerLabel(e.Location))
				{
					c = Cursors.Arrow;
				}
				else if (manager.Legend.CanMoveLegendItem(e))
				{
					c = QualeliaCursors.DragAnalog;
				}
				else if (manager.Legend.CanChangeVisiblity(e))
				{
					c = Cursors.Arrow;
				}
				else if (manager.MarkerManager.EnableCollapsedMarkers &&
					manager.MarkerManager.UpdateHighlightedMarkers(e, out highlightTooltipUpdated, out highlightSidebandTooltipUpdated))
				{
					// Also reached from hovering collapsed markers, so a click will toggle their
					// collapsed state in OnMouseUp.
					c = Cursors.Arrow;

					Marker newTooltipMarker = null;
					List<Guid> highlightedMarkers = manager.MarkerManager.GetHighlightedMarkers();
					if (highlightedMarkers.Count > 0)
						// use the first highlighted marker for the tooltip
						newTooltipMarker = manager.MarkerManager.GetCurrentMarkerWithId(highlightedMarkers[0]);

					// test, if the mouse when moves from one marker to another. In this case we would also like to update the tooltip.
					if (newTooltipMarker != null && tooltipMarker != newTooltipMarker)
					{
						MarkerDefinition newTooltipMarkerDefinition =
							manager.MarkerManager.CreateSettings().AllCurrentEnabledMarkerDefinitions.Find(
							(x) =>
							{
								return (x.Id == newTooltipMarker.Id);
							});

						// point under the cursor
						Point pointUnderCursor = new Point(this.PointToClient(MousePosition).X,
							(int)(this.PointToClient(MousePosition).Y + 0.5 * Cursor.Size.Height));

						if(newTooltipMarkerDefinition != null)
							tooltipForMarker.Show(manager.MarkerManager.GetMarkerTooltip(newTooltipMarkerDefinition), this, pointUnderCursor);
					}

					tooltipMarker = newTooltipMarker;
					updatedTooltipThisTime = true;
				}
				else if (!manager.MarkerManager.HideMarkerFrontLines &&
					manager.MarkerManager.MouseOverNonInteractiveMovableMarker(e, out movingMarker) &&
					(movingMarker.MarkerType != MarkerType.TrackingMainMarker &&
					movingMarker.MarkerType != MarkerType.TrackingMainSubMarker &&
					movingMarker.MarkerType != MarkerType.TrackingFundamentalMarker &&
					movingMarker.MarkerType != MarkerType.TrackingFundamentalSubmarker))
				{
					/*
					 * this is the cursor, if mouse is over a non interactive moveable marker
					 * this also applies on sideband markers. Main sideband markers (main line) look like
					 * normal non-interactive moveable markers
					 */
					if (manager.LayoutManager.ValueAlign == Orientation.Vertical)
					{
						// A sideband marker gets a split cursor and a plain marker a resize
						// cursor; OnMouseDown relies on these cursors to pick the drag mode.
						c = movingMarker.IsSideBand ? Cursors.VSplit : Cursors.SizeWE;
					}
					else
					{
						c = movingMarker.IsSideBand ? Cursors.HSplit : Cursors.SizeNS;
					}

					UpdateSidebandTooltip(e.Location);

					updatedTooltipSidebandTooltipThisTime = true;
				}
				else if (manager.LayoutManager.LayoutMode == LayoutMode.Waterfall && Control.ModifierKeys == Keys.Control)
				{
					c = Cursors.NoMove2D;
				}
				else if (manager.LayoutManager.PlaneCount > 1)
				{
					Point backPlaneCenter = manager.LayoutManager.BackPlaneCenter;
					if (backPlaneCenter.X - 10 < e.X && e.X < backPlaneCenter.X + 10 &&
						backPlaneCenter.Y - 10 < e.Y && e.Y < backPlaneCenter.Y + 10)
					{
						c = Cursors.NoMove2D;
					}
				}

				if (c == QualeliaCursors.BlackCross)
				{
					// Value labels follow the pointer only when no other element claimed the
					// cursor.
					manager.MarkerManager.UpdateValueLabels();
				}

				if (manager.MarkerManager.EnableCollapsedMarkers && !updatedTooltipThisTime)
				{
					// remove the tooltip if the mouse is not over a marker
					tooltipMarker = null;				
				}

				// remove the tooltip if the mouse is not over a sideband
				if(!updatedTooltipSidebandTooltipThisTime)
				{
					// movingMarker stays set only while the pointer is over a movable
					// non-interactive marker, which OnMouseDown uses to choose the non-interactive
					// drag.
					movingMarker = null;
				}


				newCursor = c;
			}
			else if (e.Button == MouseButtons.Left)
			{
				if (leftMouseMode == MouseOperation.Legend)
				{
					manager.Legend.LeftMouseDrag(e.Location);
				}
				else if (leftMouseMode == MouseOperation.DragInteractiveMarker)
				{
					// An interactive marker drag only triggers an immediate update when the update
					// timer is idle, so overlapping updates are not started.
					if (!this.markersUpdateTimer.Enabled)
					{
						// set the interval, otherwise the timer does the first tick after 50ms. 
						// this could happen even with the specified interval of 10 seconds in the settings
						this.UpdateMarkerUpdateTimerInterval(-1);
						// update immediately
						this.markersUpdateTimer_Tick(null, null);
					}
				}
				else if (leftMouseMode == MouseOperation.DragNonInteractiveMarker)
				{
					// DateTime ticks are 100 ns units, so the marker moves at most once per
					// DeltaTicksForMarkerMovement; moves in between start the update timer
					// instead.
					if (nbTicksForMarkerMovement < DateTime.Now.Ticks - DeltaTicksForMarkerMovement)
					{
						this.markersUpdateTimer.Stop();

						if (movingMarker != null)
							manager.MarkerManager.MoveNonInteractiveMarker(e.Location, ref this.movingMarker);

						nbTicksForMarkerMovement = DateTime.Now.Ticks;

						manager.View.AllSlavesManager.FrequencyMarkerMoved(false);

						UpdateSidebandTooltip(e.Location);
					}
					else
					{
						// set the interval, otherwise the timer does the first tick after 50ms. 
						// this could happen even with the specified interval of 10 seconds in the settings
						this.UpdateMarkerUpdateTimerInterval(-1);
						this.markersUpdateTimer.Start();
					}

					// The view stays paused for the whole drag; mouse-up resumes it only if it was
					// running before.
					manager.Pause();
					manager.Legend.StallVisualUpdates(true);

				}
				else if (leftMouseMode == MouseOperation.ChangingPerspective)
				{
					this.UpdateMovingPerspective(e.Location);
				}
				else if (leftMouseMode == MouseOperation.Zooming)
				{
					Point nullP, p1;
					GetZoomPoints(out nullP, e, out p1, false);

					Rectangle rect = Rectangle.Empty;
					// Builds a normalized rectangle whatever the drag direction: from (50,50) to
					// (40,70) gives X 40, width 10, Y 50, height 20.
					if (p1.X < nullP.X)
					{
						rect.X = p1.X;
						rect.Width = nullP.X - p1.X;
					}
					else
					{
						rect.X = nullP.X;
						rect.Width = p1.X - nullP.X;
					}
					if (p1.Y < nullP.Y)
					{
						rect.Y = p1.Y;
						rect.Height = nullP.Y - p1.Y;
					}
					else
					{
						rect.Y = nullP.Y;
						rect.Height = p1.Y - nullP.Y;
					}
					rect.Intersect(frontPlaneBounds);
					// The rubber band appears only once the rectangle is wider or taller than 10
					// px, so a plain click never pauses the view; once it exists it follows even a
					// shrinking rectangle.
					if (rect.Width > 10 || rect.Height > 10 || this.zoomRubberBand != null)
					{
						if (this.zoomRubberBand == null)
						{
							// The pause state is saved before the zoom pauses the view, for
							// mouse-up to decide whether to resume.
							this.bWasPausedBeforeDragging = manager.Paused;
							manager.Pause();
							manager.Legend.StallVisualUpdates(true);
							Color chartBack = manager.Res.chartColor;
							// Black or white, whichever differs from the chart background, then
							// adjusted so it stays visible against that background.
							Color invColor = (chartBack.ToArgb() == Color.Black.ToArgb() ? Color.White : Color.Black);
							Color newColor = PrintHelper.EnsureVisibility(invColor, chartBack);
							zoomRubberBand = new RubberBand(manager.OlwManager, this.ClientRectangle, pMouseDown, newColor, 2);
						}
						zoomRubberBand.MoveTo(rect);
					}
				}
			}

			// Tooltips whose marker was cleared above are hidden here for every button state.
			if (tooltipMarker == null)
				tooltipForMarker.Hide(this);

			if (movingMarker == null)
				tooltipForSidebandMarker.Hide(this);
		}

		/// <summary>
		/// Moves the back plane center to the given point, freely or along one direction with
		/// Shift, lays the chart out again and repaints, with curve painting held off until the
		/// debounce timer fires.
		/// </summary>
		private void UpdateMovingPerspective(Point location)
		{
			lock (updateMovingPerspectiveLockObject)
			{
				paintData = false;
				// Stop followed by Start restarts the 500 ms countdown, so curves are recalculated
				// only after the pointer has rested that long.
				this.perspectiveTimer.Stop();
				this.perspectiveTimer.Start();

				Rectangle oldBounds = this.Bounds;
				if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
				{
					// only one degree of freedom
					if (manager.LayoutManager.BaseAlign == Orientation.Horizontal)
						manager.LayoutManager.SetBackPlaneCenterOneDegreeOfFreedom(location.Y);
					else
						manager.LayoutManager.SetBackPlaneCenterOneDegreeOfFreedom(location.X);
				}
				else
				{
					// if no modifierkey is pressed, it's free movement
					manager.LayoutManager.SetBackPlaneCenter(location);
				}

				HashSet<IGraphManager> invalidatedManagers = new HashSet<IGraphManager>();
				manager.LayoutManager.DoLayout(invalidatedManagers);
				// Layout can move this control; the pointer is moved by the same offset so it
				// stays at the same spot on the chart, and the axis controls are updated
				// synchronously to match.
				if (oldBounds != this.Bounds)
				{
					// correct cursor
					Cursor.Position += new Size(this.Bounds.Location.X - oldBounds.Location.X, this.Bounds.Location.Y - oldBounds.Location.Y);
					foreach (Axis axis in manager.AbManager.Axes)
						((Control)axis.Control).Update();
					foreach (AxisValue axis in manager.AcManager.ValueAxes)
						((Control)axis.Control).Update();
				}

				manager.Invalidate();
				manager.View.Invalidate(invalidatedManagers);
			}
		}

		/// <summary>
		/// Finishes the operation chosen in OnMouseDown: applies marker moves, ends a perspective
		/// drag, toggles markers on a plain click, or applies a rubber-band zoom to the base axis
		/// and, unless Shift is held, to all value axes.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			if (manager.View.IsDraggingDragLine())
				return;

			if (e.Button == MouseButtons.Left)
			{
				if (leftMouseMode == MouseOperation.Legend)
				{
					manager.Legend.LeftMouseUp();
					return;
				}

				if (leftMouseMode == MouseOperation.DragInteractiveMarker)
				{
					// The timer used during the drag is stopped before the final move is applied
					// at the release point.
					this.markersUpdateTimer.Stop();

					// if ctrl is down, it shouldn't push all the others, just change ActiveSource or the repeated frequency.
					// it also shouldn't push the frequency bandwith. so don't use InteractiveOrientedMarker
					this.manager.MarkerManager.MoveInteractiveMarker(e.Location, (Control.ModifierKeys & Keys.Control) == Keys.Control);

					manager.View.AllSlavesManager.FrequencyMarkerMoved(false);
				}
				else if (leftMouseMode == MouseOperation.DragNonInteractiveMarker)
				{
					markersUpdateTimer.Stop();

					if (movingMarker != null)
						manager.MarkerManager.MoveNonInteractiveMarker(e.Location, ref movingMarker);

					manager.View.AllSlavesManager.FrequencyMarkerMoved(false);

					UpdateSidebandTooltip(e.Location);

					if (!this.bWasPausedBeforeDragging)
					{
						manager.UnPause(false);
						manager.Legend.StallVisualUpdates(false);
					}
				}
				else if (leftMouseMode == MouseOperation.ChangingPerspective)
				{
					// If the debounce timer has not fired yet, it is stopped and the data
					// recalculated right away, so painting does not wait for the pending tick.
					if (!paintData)
					{
						this.perspectiveTimer.Stop();
						// stop it to avoid paintdata=false only
						this.paintData = true;
						manager.CalcPaintData(null, false);
					}
					this.manager.MarkerManager.HideTemporarily = false;
					this.manager.MarkerManager.TemporarilyHidePopup(false);
					this.manager.MarkerManager.Update();

					this.Invalidate();
					this.leftMouseMode = MouseOperation.None;
				}
				else if(leftMouseMode == MouseOperation.Zooming)
				{
					// Equal positions mean a click without drag: it advances the interactive
					// marker label state or toggles the collapsed state of the topmost hovered
					// marker.
					if (pMouseDown == e.Location)	//Only when the user does no rubberband selection
					{
						if (manager.MarkerManager.MouseOverInteractiveMarkerLabel(e.Location))
						{
							manager.MarkerManager.AdvanceInteractiveLabelState();
						}
						else if (manager.MarkerManager.EnableCollapsedMarkers)
						{
							List<Guid> markerId = new List<Guid>();
							manager.MarkerManager.GetHoveredMarkers(e.Location, markerId, true, true);

							if (markerId.Count > 0)
							{
								// Get the most uppper marker and enable / disable it.
								Guid selectedMarkerId = markerId[markerId.Count - 1];
								manager.MarkerManager.ChangeMarkerCollapsedState(selectedMarkerId);
							}
						}
					}

					if (zoomRubberBand != null)
					{
						zoomRubberBand.Dispose();
						zoomRubberBand = null;

						AxisBase baseAxis = manager.AbManager.BaseAxis;
						List<AxisValue> vertAxes = manager.AcManager.ValueAxes;
						Point p1;
						// The third out argument overwrites pMouseDown, and both points are then
						// used as pixel positions relative to the front plane origin.
						GetZoomPoints(out p1, e, out this.pMouseDown, false);
						Point offset = frontPlaneBounds.Location;

						// With a vertical base axis the base direction is Y, so points and offset
						// are swapped to let the code below treat X as base and Y as value.
						if (manager.LayoutManager.BaseAlign == Orientation.Vertical)
						{
							// swap x and y to get correct behavior
							p1 = new Point(p1.Y, p1.X);
							this.pMouseDown = new Point(this.pMouseDown.Y, this.pMouseDown.X);
							offset = new Point(offset.Y, offset.X);
						}

						if (!this.bWasPausedBeforeDragging)
						{
							manager.UnPause(false);
							manager.Legend.StallVisualUpdates(false);
						}

						using (Graphics gfx = CreateGraphics())
						{
							int pMoveDelta_X = pMouseDown.X - offset.X;
							// zoom might throw exception, if the delta is 0, so we make it -1 otherwise
							if (pMoveDelta_X == 0) pMoveDelta_X = -1;
							int p1Move_X = p1.X - offset.X;
							if (p1Move_X == 0) p1Move_X = -1;

							baseAxis.Zoom(pMoveDelta_X, p1Move_X, true);
							// update to prevent off-rounding errors
							manager.AbManager.CalcAxes(gfx);

							// With Shift held only the base axis is zoomed.
							if (Control.ModifierKeys != Keys.Shift)
							{
								// zoom all vertical axes
								foreach (AxisValue axis in vertAxes)
									axis.Zoom(pMouseDown.Y - offset.Y, p1.Y - offset.Y, true);
							}

							HashSet<IGraphManager> invalidatedManagers = new HashSet<IGraphManager>();
							manager.LayoutManager.DoLayout(gfx, invalidatedManagers);
							manager.MarkerManager.Update();

							// Paint data is recalculated for the new axis ranges before the charts
							// are invalidated.
							manager.CalcPaintData(null, false);

							manager.Invalidate();
							manager.View.Invalidate(invalidatedManagers);
						}

						manager.OnRectZoom();
					}

					((Control)manager.View).Invalidate(false);

					leftMouseMode = MouseOperation.None;
				}
			}
		}

		/// <summary>
		/// Extends the base context menu with the perspective menu (waterfall mode only), a Stop
		/// Tracking item that is enabled only while a tracking marker is on, and the properties
		/// items.
		/// </summary>
		protected override void ConfigureMenu(MouseEventArgs e)
		{
			base.ConfigureMenu(e);

			ConfigureMenu_Perspectives(e);

			menu.Items.Add(new ToolStripSeparator());

			ToolStripMenuItem mi = new ToolStripMenuItem(Resources.StopTracking, null, new EventHandler(StopTracking));
			mi.Enabled = manager.MarkerManager.TrackingMarkerEnabled;
			menu.Items.Add(mi);

			ConfigureMenu_Properties(e);
		}

		/// <summary>
		/// Builds the perspective submenu: default and front perspectives, then each saved one,
		/// each item carrying its PerspectiveSettings in Tag for OnChoosePerspective. Every item
		/// whose factors equal the current perspective is checked, so more than one can be checked.
		/// </summary>
		private void ConfigureMenu_Perspectives(MouseEventArgs e)
		{
			if (this.manager.LayoutManager.LayoutMode != LayoutMode.Waterfall)
				return;

			menu.Items.Add(new ToolStripSeparator());
			ToolStripMenuItem mi;

			mi = new ToolStripMenuItem(Resources.SavePerspective, null, new EventHandler(OnSavePerspectiveSettings));
			menu.Items.Add(mi);

			mi = new ToolStripMenuItem(Resources.Perspectives);
			menu.Items.Add(mi);

			ToolStripMenuItem subItem;

			subItem = new ToolStripMenuItem(Resources.DefaultPerspective, null,
				new EventHandler(OnChoosePerspective));
			PerspectiveSettings perspective = LayoutManager.GetDefaultPerspective(manager.View.Mode);
			subItem.Tag = perspective;
			mi.DropDownItems.Add(subItem);
			if (this.manager.LayoutManager.CurrentPerspective.HasEqualFactors(perspective))
				subItem.Checked = true;

			subItem = new ToolStripMenuItem(Resources.FrontPerspective, null, 
				new EventHandler(OnChoosePerspective));
			perspective = LayoutManager.GetFrontPerspective(manager.View.Mode);
			subItem.Tag = perspective;
			mi.DropDownItems.Add(subItem);
			if (this.manager.LayoutManager.CurrentPerspective.HasEqualFactors(perspective))
				subItem.Checked = true;

			foreach (PerspectiveSettings persp in this.manager.LayoutManager.PerspectiveList)
			{
				subItem = new ToolStripMenuItem(persp.ToString(), null, 
					new EventHandler(OnChoosePerspective));
				subItem.Tag = persp;
				if (this.manager.LayoutManager.CurrentPerspective.HasEqualFactors(persp))
					subItem.Checked = true;
				mi.DropDownItems.Add(subItem);
			}

			mi.DropDownItems.Add(new ToolStripSeparator());

			subItem = new ToolStripMenuItem(Resources.ManagePerspectives, null,
				new EventHandler(OnGoToPerspectiveSettings));
			mi.DropDownItems.Add(subItem);
		}
		#endregion Events

		#region Mouse Events
		/// <summary>
		/// Stops marker updates, clears highlights and tooltips, and ends the current mode, except
		/// during a legend drag, which must survive the pointer leaving the control.
		/// </summary>
		protected override void OnMouseLeave(EventArgs args)
		{
			markersUpdateTimer.Stop();
			this.manager.MarkerManager.ClearMarkersToHighlight();

			tooltipForMarker.Hide(this);
			tooltipForSidebandMarker.Hide(this);

			this.tooltipMarker = null;
			this.movingMarker = null;

			if (!manager.Legend.Dragging)
				leftMouseMode = MouseOperation.None;
			base.OnMouseLeave(args);
		}
		#endregion Mouse Events

		#region Perspective changed
		/// <summary>
		/// Applies the perspective stored in the clicked item's Tag through the layout settings; a
		/// click on the perspective already in use, or a sender without a PerspectiveSettings tag,
		/// changes nothing.
		/// </summary>
		void OnChoosePerspective(object sender, EventArgs e)
		{
			ToolStripMenuItem mi = sender as ToolStripMenuItem;
			if (mi == null) return;
			PerspectiveSettings perspective = mi.Tag as PerspectiveSettings;
			if (perspective == null) return;

			if (this.manager.LayoutManager.CurrentPerspective.HasEqualFactors(perspective))
				return;

			LayoutSettings settings = this.manager.LayoutManager.CreateSettings();
			settings.UpdateCurrentPerspective(perspective);

			// Applying the settings fills the actions structure, and PerformActions then carries
			// out whatever it requested.
			SettingsActions act = new SettingsActions(false, false);	// actions structure
			this.manager.LayoutManager.ApplySettings(settings, act, new ManagerUpdatedObject(false), true, false);
			manager.PerformActions(act);
		}

		void OnGoToPerspectiveSettings(object sender, EventArgs e)
		{
			this.manager.OnShowProperties(sender, EventArgs.Empty);
		}

		/// <summary>
		/// Saves a clone of the current perspective under the name entered in the dialog; an empty
		/// name saves nothing. With Overwrite set, the first saved perspective of that name is
		/// replaced; without it, a second entry with the same name is added.
		/// </summary>
		void OnSavePerspectiveSettings(object sender, EventArgs e)
		{
			PerspectiveSettings perspective = this.manager.LayoutManager.CurrentPerspective.Clone();
			using (Forms.PerspectiveNameForm namer = new Forms.PerspectiveNameForm(this.manager.LayoutManager))
			{
				namer.StartPosition = FormStartPosition.CenterParent;
				namer.ShowDialog(this);
				string name = namer.PerspectiveName;
				if (!String.IsNullOrEmpty(name))
				{
					perspective.Name = name;

					if (namer.Overwrite)
					{
						// remove previous perspective with same name
						PerspectiveSettings prev = this.manager.LayoutManager.PerspectiveList.Find((x) => { return x.name == name; });
						if (prev != null)
							this.manager.LayoutManager.PerspectiveList.Remove(prev);
					}

					// add new one
					this.manager.LayoutManager.PerspectiveList.Add(perspective);
				}
			}
		}
		#endregion Perspective changed

		private void perspectiveTimer_Tick(object sender, EventArgs e)
		{
			// Stopped first so the tick fires once per pause in movement.
			perspectiveTimer.Stop();

			manager.CalcPaintData(null, false);

			// Set after the data is recalculated so the following repaint draws the fresh curves.
			paintData = true;
			this.Invalidate();
		}
		
		/// <summary>
		/// Disables the first highlighted marker which is found if there are some.
		/// </summary>
		public bool DisableFirstHighlightedMarker()
		{
			// Returns false when collapsed markers are off or nothing is highlighted, and true
			// after disabling one marker.
			if (!manager.MarkerManager.EnableCollapsedMarkers)
				return false;

			List<Guid> highlightedMarkers = this.manager.MarkerManager.GetHighlightedMarkers();
			if (highlightedMarkers.Count == 0)
				return false;

			// Use the last element because that belongs to the highest marker. We would like to delete the highest one..
			Guid selectedMarkerId = highlightedMarkers[highlightedMarkers.Count - 1];
			this.manager.MarkerManager.ChangeMarkerEnabledState(selectedMarkerId, false);
			return true;
		}

		/// <summary>
		/// Returns the box edge used for the waterfall axis, from front corner to back corner, and
		/// the side it lies on. The right edge is used when the front right corner is at or left of
		/// the back right corner, otherwise the left edge; the side is Right only when the start X
		/// is smaller than the end X.
		/// </summary>
		public void GetWaterfallAxisLocations(out Point startPoint, out Point endPoint, out Side side)
		{
			if (pFrontRight.X <= pBackRight.X)
			{
				startPoint = pFrontRight;
				endPoint = pBackRight;
			}
			else
			{
				startPoint = pFrontLeft;
				endPoint = pBackLeft;
			}

			// Example: front right X 240 and back right X 250 give start 240, end 250 and side
			// Right; equal X values give Left.
			if (startPoint.X < endPoint.X)
			{
				side = Side.Right;
			}
			else
			{
				side = Side.Left;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// The legend is updated after the base class has handled the new size.
			manager.Legend.Update();
		}

		public override void OnDeleteDown()
		{
			// The delete key acts only while the pointer is over this control.
			if(this.ClientRectangle.Contains(PointToClient(Cursor.Position)))
				this.DisableFirstHighlightedMarker();
		}
	}
}
