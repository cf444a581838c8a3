/*
 * Draws an orbit or circle chart as a single plane or as a perspective box of stacked planes, and
 * turns mouse and key input into perspective moves, zoom rectangles, marker, legend and
 * angle-offset drags, and a context menu. A paint first computes the box corners, then fills the
 * chart, paints background and foreground items per plane, adds the circle-mode cross and
 * ellipses, and draws the box edges last. The integer leftMouseMode, set on mouse down, decides
 * what later moves and the release do. While the perspective is dragged, paintData is off and a
 * 500 ms timer turns it back on once movement stops. The angle-offset cross position stored during
 * painting is what the hover test later checks.
 */
using qualelia.Logging;
using qualelia.Utility;
using qualelia.View.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace qualelia.View.Orbit
{
	/// <summary>
	/// Owner-drawn child control for the plane area; it holds no chart data itself and reads
	/// layout, scales, items and resources through the manager on every paint and input event.
	/// </summary>
	[ToolboxItem(false)]
	internal class Chart : CustomPrintControlChild
	{
		//attributes
		private readonly Manager manager;
		/// <summary>
		/// Debounce timer: every perspective move restarts it, and its tick recomputes and repaints
		/// the data 500 ms after the last move.
		/// </summary>
		private Timer perspectiveTimer;
		/// <summary>
		/// Repeats while the angle-offset cross is dragged; each tick re-reads the cursor and
		/// applies the new angle.
		/// </summary>
		private Timer angleOffsetTimer;
		/// <summary>
		/// Polls the cursor every 125 ms while a marker is dragged, so marker updates are limited
		/// to that rate and not done on every mouse event.
		/// </summary>
		private Timer markersUpdateTimer;
		private  ContextMenuStrip menu;
		/// <summary>
		/// False while the perspective is being moved, so DoPaint redraws only the box and skips
		/// the curves, which keeps the drag responsive.
		/// </summary>
		private bool paintData = true;
		/// <summary>
		/// Box corners in client pixels, filled in by CalcBoxPoints. Left and Right are the two
		/// plane corners that do not depend on the far direction. Far is the corner pushed toward
		/// the perspective side. Close, on the front plane only, is the corner diagonally opposite
		/// Far.
		/// </summary>
		private Point pBack;
		private Point pBackLeft;
		private Point pBackRight;
		private Point pBackFar;
		private Point pFront;
		private Point pFrontLeft;
		private Point pFrontRight;
		private Point pFrontFar;
		private Point pFrontClose;
		/// <summary>
		/// Center of the last drawn angle-offset cross, used by the hover test. It is reset to
		/// Point.Empty whenever the cross is not drawn in circle mode.
		/// </summary>
		private Point angleOffsetHooverPoint;

		/// <summary>
		/// Paused state of the manager just before a zoom rubber band paused it, so release resumes
		/// playback only if it had been running.
		/// </summary>
		private bool bMouseDown;
		/// <summary>
		/// Press position of a zoom selection, in client pixels.
		/// </summary>
		private Point pMouseDown;
		/// <summary>
		/// Current left-button gesture: 0 none, 1 perspective move, 2 zoom selection, 3 legend
		/// drag, 4 marker drag, 5 set for the SizeNS/SizeWE cursors, 6 angle-offset drag, and -1
		/// after a perspective move ends.
		/// </summary>
		private int leftMouseMode;
		/// <summary>
		/// Front plane rectangle captured at mouse down; the zoom rectangle is clipped to it and
		/// the zoom pixels are measured from its origin.
		/// </summary>
		private Rectangle frontPlaneBounds;
		/// <summary>
		/// Created only once a zoom drag grows past 10 pixels; while it is non-null, a release
		/// performs the zoom.
		/// </summary>
		private RubberBand zoomRubberBand;

		/// <summary>
		/// Marker part grabbed at mouse down, passed to every drag update and reset to None on
		/// release.
		/// </summary>
		private MarkerDraggingType currentMarkerDraggingType;

		//construction / destruction
		public Chart(Manager manager)
			: base(manager.View)
		{
			//initialize
			AllowDrop = true;
			// The default cursor is also the "nothing special under the pointer" state that the
			// mouse handlers compare against.
			Cursor = QualeliaCursors.BlackCross;
			// Full owner drawing with double buffering; ResizeRedraw repaints the whole control on
			// resize, because the box geometry depends on its size.
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint 
							| ControlStyles.DoubleBuffer, true);

			this.manager = manager;

			//initialize perspective timer
			perspectiveTimer = new Timer();
			// The perspective timer is a one-shot delay: its tick stops it again.
			perspectiveTimer.Interval = 500; //ms
			perspectiveTimer.Enabled = false;
			perspectiveTimer.Tick += new EventHandler(perspectiveTimer_Tick);

			//initialize marker update timer
			markersUpdateTimer = new Timer();
			// Marker drag polling interval, in milliseconds.
			markersUpdateTimer.Interval =   125;//update timer 
			markersUpdateTimer.Enabled = false;
			markersUpdateTimer.Tick += new EventHandler(MarkersUpdateTimer_Tick);

			//initialize angleOffset timer
			angleOffsetTimer = new Timer();
			// Angle drag refresh interval, in milliseconds; its tick stops and restarts it around
			// the work.
			angleOffsetTimer.Interval = 500; //ms
			angleOffsetTimer.Enabled = false;
			angleOffsetTimer.Tick += new EventHandler(angleOffsetTimer_Tick);
		}

		/// <summary>
		/// Unhooks each timer's handler before disposing it and nulls the field, so a second
		/// Dispose skips objects that are already gone.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				//dispose of the context menu
                if (menu != null)
                {
                    menu.Dispose();
                    menu = null;
                }
				if(perspectiveTimer != null)
				{
					perspectiveTimer.Tick -= new EventHandler(perspectiveTimer_Tick);
					perspectiveTimer.Dispose();
					perspectiveTimer = null;
				}

				if(markersUpdateTimer != null)
				{
					markersUpdateTimer.Tick -= new EventHandler(MarkersUpdateTimer_Tick);
					markersUpdateTimer.Dispose();
					markersUpdateTimer=null;
				}

				if(angleOffsetTimer != null)
				{
					angleOffsetTimer.Tick -= new EventHandler(angleOffsetTimer_Tick);
					angleOffsetTimer.Dispose();
					angleOffsetTimer = null;
				}

			}
			base.Dispose(disposing);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// The legend floats inside the chart, so its location is recomputed after the
			// control's size changes.
			manager.Legend.UpdateLocation();
		}

		//private
		private void CalcBoxPoints()
		{
			// Computes the eight box corners from the layout manager. Only a multi-plane layout
			// changes them, and FillChart, FinishGrid and the circle-mode drawing read them
			// afterwards.
			LayoutManager lm = manager.LayoutManager;

			if (lm.PlaneCount > 1)
			{
				// One pixel less, so the corners fall on the last pixel inside a plane rather than
				// just outside it.
				Size size = lm.PlaneSize - new Size(1, 1);

				pBack = lm.BackPlaneOrigin;//upper left of back plane
				pFront = new Point(lm.FrontPlaneOffset);

				pBackLeft = pBackFar = pBack;
				pFrontLeft = pFrontFar = pFrontClose = pFront;

				pBackRight = pBack + new Size(size.Width, 0);//default assume is pFront + (width, 0) to the upper right plane
				pFrontRight = pFront + new Size(size.Width, 0);

				//correct horizontal direction
				if (lm.PerspVerPos == Position.Left)
				{		
					pBackFar.X += size.Width;
					pFrontFar.X += size.Width;
				}

				else
				{
					pFrontClose.X += size.Width;
				}

				//correct vertical direction
				if (lm.PerspHorPos == Position.Left)
				{
					pBackFar.Y += size.Height;
					pFrontFar.Y += size.Height;
				}

				else
				{
					pFrontClose.Y += size.Height;
				}

				//breaks default settings
				if (lm.PerspHorPos == lm.PerspVerPos)
				{
					pBackLeft.Y += size.Height;
					pFrontLeft.Y += size.Height;
				}

				//corrects  default settings
				if (lm.PerspHorPos != lm.PerspVerPos)
				{
					pBackRight.Y += size.Height;
					pFrontRight.Y += size.Height;
				}
			}
		}

		private void FillChart(Graphics gfx)
		{
			// The plane colour fills the outline of the whole box, so the areas between back and
			// front planes are coloured too.
			Brush chartBrush = manager.ResManager.ManagedBrush(manager.Res.chartColor, false);

				if (manager.LayoutManager.PlaneCount > 1)
				{
					// The six points trace the box silhouette: back plane corners on the far side,
					// then front plane corners on the near side.
					gfx.FillPolygon(chartBrush, new Point[] { pBackLeft, pBackFar, pBackRight, pFrontRight, pFrontClose, pFrontLeft });
				}

				else
				{
					// With one plane, the plane's rectangle from the client origin is filled.
					gfx.FillRectangle(chartBrush, new Rectangle(Point.Empty, manager.LayoutManager.PlaneSize));
				}
		}

		private void FinishGrid(Graphics gfx)
		{
			// Draws the box edges over the painted data, so curves never cover them. Nothing is
			// drawn for a single plane.
			LayoutManager lm = manager.LayoutManager;

			if (lm.PlaneCount > 1)
			{
				//start the perspective box
				Pen gridPen = manager.ResManager.ManagedPen(manager.Res.gridColor);

				//draw the point for locking the perspective
				if (!lm.LockPerspective)
				{
					// The small X at the back plane center is the perspective drag handle;
					// MouseMove and OnKeyUp hit-test a 10 pixel box around this same point.
					Point pointCenter = lm.BackPlaneCenter;
					gfx.DrawLine(gridPen, pointCenter.X - 3, pointCenter.Y - 3, pointCenter.X + 3, pointCenter.Y + 3);
					gfx.DrawLine(gridPen, pointCenter.X + 3, pointCenter.Y - 3, pointCenter.X - 3, pointCenter.Y + 3);
				}
				//end the perspective box
				Size size = lm.PlaneSize;
				size.Width--;
				size.Height--;

				//start the front plane
				gridPen = manager.ResManager.ManagedPen(manager.Res.foreColor);
				// The first four lines are the far-side horizontal and vertical edges of the back
				// and front planes. The last three connect matching back and front corners along
				// the depth.
				gfx.DrawLine(gridPen, pBack.X, pBackFar.Y, pBack.X + size.Width, pBackFar.Y);
				gfx.DrawLine(gridPen, pFront.X, pFrontFar.Y, pFront.X + size.Width, pFrontFar.Y);
				gfx.DrawLine(gridPen, pBackFar.X, pBack.Y, pBackFar.X, pBack.Y + size.Height);
				gfx.DrawLine(gridPen, pFrontFar.X, pFront.Y, pFrontFar.X, pFront.Y + size.Height);

				gfx.DrawLine(gridPen, pBackLeft, pFrontLeft);
				gfx.DrawLine(gridPen, pBackRight, pFrontRight);
				gfx.DrawLine(gridPen, pBackFar, pFrontFar);
			}
		}
		
		/// <summary>
		/// Paints items once per plane. Each pass shifts the transform by that plane's offset and
		/// clips to the plane size, so every item draws in plane-local coordinates and receives the
		/// plane index.
		/// </summary>
		private void PaintCurves(Graphics gfx, List<IItem> itemList)
		{
			//store the current clipping region
			Region cur_region = gfx.Clip;
			Matrix cur_matrix = gfx.Transform;

			// clip region 
			Size planeSize = manager.LayoutManager.PlaneSize;

			for (int counter = 0; counter < manager.LayoutManager.PlaneCount; counter++)
			{
				// A fresh clone per plane, so the translation from one plane does not add up
				// across planes.
				Matrix mat = cur_matrix.Clone();
				Size offset = manager.LayoutManager.GetPlaneOffset(counter);

				mat.Translate(offset.Width, offset.Height);

				foreach (IItem item in itemList)
				{	
					// Transform and clip are set again for every item because the previous item's
					// paint may have restored them.
					gfx.Transform = mat;
					//set clipping for curves to still only paint on the plane.
					gfx.Clip = new Region(new Rectangle(Point.Empty, planeSize));

					// region items are only painted when there is a single plane
					if (!(item is ItemRegion) ||  manager.LayoutManager.PlaneCount == 1) 
					{
						item.Paint(gfx, counter);
						gfx.Clip = cur_region;
						gfx.Transform = cur_matrix;
					}
				}
			}
			// Final restore, so later drawing in DoPaint uses the caller's clip and transform
			// again.
			gfx.Clip = cur_region;
			gfx.Transform = cur_matrix;
		}

		//public
		public void DoPaint(Graphics gfx)
		{
			// The saved state is restored at the end, also after the overflow handler ran, so the
			// smoothing and compositing changes do not leak to the caller.
			GraphicsState oldState = gfx.Save();
			gfx.SmoothingMode = SmoothingMode.None;
			gfx.CompositingQuality = CompositingQuality.HighSpeed;

			// With no items only the background from OnPaintBackground shows, and neither the box
			// nor the grid is drawn.
			if (manager.AcManager.Items.Count > 0)
			{
				try
				{
					// Items with a negative DrawPosition are painted first, so region fills lie
					// behind the other curves.
					List<IItem> backgroundItems;
					List<IItem> foregroundItems;

					//split them in background and foreground to make regions work
                    backgroundItems = manager.AcManager.Items.FindAll(
                        delegate (IItem a)
					    {
						    return (a.DrawPosition < 0);
					    });

				    foregroundItems = manager.AcManager.Items.FindAll(
                        delegate (IItem a)
					    { 
						    return (a.DrawPosition >= 0);
					    });

					// The corners must be computed before FillChart, the circle cross and
					// FinishGrid, because all three read them.
					CalcBoxPoints();
					FillChart(gfx);

                    // While the perspective is dragged, only the box is redrawn; the timer or the
                    // mouse release turns data painting back on.
                    if (paintData)
                    {
                        PaintCurves(gfx, backgroundItems);
                    }
                    if (paintData)
                    {
                        PaintCurves(gfx, foregroundItems);
                    }
					if (manager.View.Mode == OrbitView.ViewMode.Circle)
					{
						PaintCircleCrossForCircleMode(gfx);
					}
					// Drawn last so the edges lie on top of curves and the circle cross.
					FinishGrid(gfx);
				}
				catch(OverflowException overflowException)
				{
					//log exception
					garroVik.Log(Level.Debug, "FlexibleDiagramView: Chart.DoPaint -> OverflowException");
					// Only OverflowException is handled here; any other exception leaves the
					// paint.
					garroVik.Log(Level.Debug, overflowException.StackTrace);

					//reset all settings to initial values
					manager.ApplySettings(manager.CreateSettings());
				}
			}
			gfx.Restore(oldState);
		}
		

		private void PaintCircleCrossForCircleMode(Graphics gfx)
		{
			// Draws the zero cross, optionally concentric ellipses at tick radii, and the
			// angle-offset cross. It uses the box corners from CalcBoxPoints when there are
			// several planes.
			Chart chart = manager.Chart;
			LayoutManager lm = manager.LayoutManager;
			Pen pen = manager.ResManager.ManagedPen(manager.Res.gridColor);

			DoubleTickList hTickList = manager.LayoutManager.HorTickList;
			DoubleTickList vTickList = manager.LayoutManager.VerTickList;
			int pixelZeroOffsetAc = manager.AcManager.MainAxis.CurrentScale.TransformToPixel(0);
			int pixelZeroOffsetAb = manager.AbManager.MainAxis.CurrentScale.TransformToPixel(0);

			try
			{
				// Largest radius to draw: the configured maximum circle value measured from the
				// center value.
				double maxRadius = manager.AcManager.MainAxis.MaxCircleValueToUse - manager.AcManager.MainAxis.CenterValueToUse;

				List<double> values = new List<double>();
				DoubleTickList axisList;
				if (lm.ValueAlign == Orientation.Vertical)
				{
					axisList = vTickList;
				}
				else
				{
					axisList = hTickList;
				}

				// Each tick within (0, maxRadius] contributes its absolute distance, in tick-list
				// order. A tick at -3 and one at +3 both add 3.
				foreach (DoubleTick dT in axisList.ticks)
				{
					double radius = Math.Abs(dT.RelativePosition);
					if (radius > 0 && dT.RelativePosition != 0 && radius <= maxRadius)
					{
						values.Add(radius);
					}
				}

				bool hasAngleOffsetCross = false;
				// With two or more radii, the midpoint of the last two is added as a final entry,
				// for example 4 and 5 give 4.5. That entry is drawn as a direction arrow instead
				// of an ellipse and places the angle-offset cross.
				if (values.Count > 1)
				{
					double maxValue = values[values.Count - 1];
					double minValue = values[values.Count - 2];
					double maxAngleOffset = (maxValue + minValue) / 2;
					values.Add(maxAngleOffset);
					hasAngleOffsetCross = true;
				}

				if (lm.PlaneCount > 1)
				{
					Size planeSize = lm.PlaneSize;
					Position horPos = lm.PerspHorPos;
					// pxOffA is the front plane's left or right edge and pxOffB its top or bottom
					// edge, chosen by the perspective positions. The clip below is a plane-sized
					// rectangle with left edge pxOffA and bottom edge pxOffB, and it is restored
					// after the circles.
					int pxOffA = lm.PerspVerPos == Position.Left ? (pFront.X) : pFront.X + planeSize.Width;
					int pxOffB = horPos == Position.Left ? (pFront.Y) : (pFront.Y + planeSize.Height);
					Region oldRegion = gfx.Clip.Clone();
					gfx.IntersectClip(new Rectangle(pxOffA, pxOffB - planeSize.Height, planeSize.Width, planeSize.Height));

					// With vertical value alignment, the horizontal zero line comes from the Ac
					// axis and the vertical one from the Ab axis; horizontal alignment swaps the
					// two axes.
					if (lm.ValueAlign == Orientation.Vertical)
					{
						gfx.DrawLine(pen, pxOffA, pFront.Y + pixelZeroOffsetAc, pxOffA + planeSize.Width, pFront.Y + pixelZeroOffsetAc);
						gfx.DrawLine(pen, pxOffA + pixelZeroOffsetAb, pxOffB, pxOffA + pixelZeroOffsetAb, pxOffB - planeSize.Height);
					}
					else
					{
						gfx.DrawLine(pen, pxOffA, pFront.Y + pixelZeroOffsetAb, pxOffA + planeSize.Width, pFront.Y + pixelZeroOffsetAb);
						gfx.DrawLine(pen, pxOffA + pixelZeroOffsetAc, pxOffB, pxOffA + pixelZeroOffsetAc, pxOffB - planeSize.Height);
					}

					if (manager.General.showAllCircles)
					{
						for (int j = 0; j < values.Count; j++)
						{
							double value = values[j];
							// Vertical alignment negates the radius so the box corner lands on the
							// correct side of the inverted vertical scale.
							double relativeValue = lm.ValueAlign == Orientation.Vertical ? -value : value;
							// The bounding box runs from the pixel of one end of the radius to the
							// other on each axis. Example: if the Ab scale maps -5 to 40 and +5 to
							// 140, then pixelCircleC is 40 and pixelDeltaD is 100.
							int pixelCircleC = manager.AbManager.MainAxis.CurrentScale.TransformToPixel(relativeValue);
							int pixelCircleB = manager.AcManager.MainAxis.CurrentScale.TransformToPixel(-relativeValue);
							int pixelDeltaD = Math.Abs(manager.AbManager.MainAxis.CurrentScale.TransformToPixel(-relativeValue) -
																				pixelCircleC);
							int pixelDeltaC = Math.Abs(manager.AcManager.MainAxis.CurrentScale.TransformToPixel(relativeValue) -
																				pixelCircleB);
							try
							{
								// Every entry is an ellipse except the appended midpoint, which
								// becomes an arrow showing the circle paint direction.
								if (j != (values.Count - 1) || !hasAngleOffsetCross)
								{
									if (lm.ValueAlign == Orientation.Vertical)
									{
										gfx.DrawEllipse(pen, new Rectangle(pxOffA + pixelCircleC, pxOffB - planeSize.Height + pixelCircleB,
																				pixelDeltaD, pixelDeltaC));
									}
									else
									{
										gfx.DrawEllipse(pen, new Rectangle(pxOffA + pixelCircleB, pxOffB - planeSize.Height + pixelCircleC,
																				pixelDeltaC, pixelDeltaD));
									}
								}
								else
								{
									if (lm.ValueAlign == Orientation.Vertical)
									{
										ArrowPainter.PaintArrow(gfx, lm.PaintDirectionForCircleMode,
																		new Rectangle(pxOffA + pixelCircleC, pxOffB - planeSize.Height + pixelCircleB,
																				pixelDeltaD, pixelDeltaC), pen);
									}
									else
									{
										ArrowPainter.PaintArrow(gfx, lm.PaintDirectionForCircleMode,
																		new Rectangle(pxOffA + pixelCircleB, pxOffB - planeSize.Height + pixelCircleC,
																				pixelDeltaC, pixelDeltaD), pen);
									}
								}
							}
							catch (Exception)
							{
								//dont draw this arrow or ellipse, something went wrong.
							}
						}
					}
					gfx.Clip = oldRegion;
				}
				else
				{
					// A single plane covers the whole control, so the zero lines span the full
					// client width and height.
					if (lm.ValueAlign == Orientation.Vertical)
					{
						gfx.DrawLine(pen, 0, pixelZeroOffsetAc, chart.Width, pixelZeroOffsetAc);
						gfx.DrawLine(pen, pixelZeroOffsetAb, 0, pixelZeroOffsetAb, chart.Height);
					}
					else
					{
						gfx.DrawLine(pen, pixelZeroOffsetAc, 0, pixelZeroOffsetAc, chart.Height);
						gfx.DrawLine(pen, 0, pixelZeroOffsetAb, chart.Width, pixelZeroOffsetAb);
					}

					if (manager.General.showAllCircles)
					{
						for (int j = 0; j < values.Count; j++)
						{
							double value = values[j];
							double relativeValue = lm.ValueAlign == Orientation.Vertical ? -value : value;
							int pixelCircleC = manager.AbManager.MainAxis.CurrentScale.TransformToPixel(relativeValue);
							int pixelCircleB = manager.AcManager.MainAxis.CurrentScale.TransformToPixel(-relativeValue);
							int pixelDeltaD = Math.Abs(manager.AbManager.MainAxis.CurrentScale.TransformToPixel(-relativeValue) -
																				pixelCircleC);
							int pixelDeltaC = Math.Abs(manager.AcManager.MainAxis.CurrentScale.TransformToPixel(relativeValue) -
																				pixelCircleB);
							try
							{
								// Same choice as in the multi-plane branch: only the appended
								// midpoint entry becomes an arrow.
								if (j != (values.Count - 1) || (!hasAngleOffsetCross))
								{
									if (lm.ValueAlign == Orientation.Vertical)
									{
										gfx.DrawEllipse(pen, new Rectangle(pixelCircleC, pixelCircleB, pixelDeltaD, pixelDeltaC));
									}
									else
									{
										gfx.DrawEllipse(pen, new Rectangle(pixelCircleB, pixelCircleC, pixelDeltaC, pixelDeltaD));
									}
								}
								else
								{
									if (lm.ValueAlign == Orientation.Vertical)
									{
										ArrowPainter.PaintArrow(gfx, lm.PaintDirectionForCircleMode,
																			new Rectangle(pixelCircleC, pixelCircleB, pixelDeltaD, pixelDeltaC), pen);
									}
									else
									{
										ArrowPainter.PaintArrow(gfx, lm.PaintDirectionForCircleMode,
																new Rectangle(pixelCircleB, pixelCircleC, pixelDeltaC, pixelDeltaD), pen);
									}
								}
							}
							catch (Exception)
							{
								//dont draw this arrow or ellipse, something went wrong.
							}
						}
					}
				}

				// The cross uses the last radius, which is the midpoint entry when one was
				// appended. With no radius at all, no cross is drawn.
				if (values.Count > 0)
				{
					PaintAngleOffsetCross(gfx, values[values.Count - 1]);
				}
			}
			catch (OverflowException overflowException)
			{
				//log exception
				garroVik.Log(Level.Debug, "Orbit/circle view: Chart.PaintGrid -> OverflowException");
				// Both tick lists are logged because the radii come from them.
				garroVik.Log(Level.Debug, "HorTickList:");
				garroVik.Log(Level.Debug, hTickList.ToString());
				garroVik.Log(Level.Debug, "VerTickList:");
				garroVik.Log(Level.Debug, vTickList.ToString());
				garroVik.Log(Level.Debug, overflowException.StackTrace);

				//reset all settings to initial values
				manager.ApplySettings(manager.CreateSettings());
			}
		}

		protected void PaintAngleOffsetCross(Graphics gfx, double r)
		{
			// Cleared first, so the hover test finds no cross outside circle mode.
			angleOffsetHooverPoint = Point.Empty;

			if (manager.View.Mode != OrbitView.ViewMode.Circle)
			{
				return;
			}

			double c;
			if (manager.LayoutManager.ValueAlign == Orientation.Vertical)
			{
				// Same sign rule as the circles, so the cross lies on the ellipse drawn for the
				// same radius.
				c = -r;
			}
			else
			{
				c = r;
			}
			int pixelCircleC = manager.AbManager.MainAxis.CurrentScale.TransformToPixel(c);
			int pixelCircleB = manager.AcManager.MainAxis.CurrentScale.TransformToPixel(-c);
			int pixelDeltaD = Math.Abs(manager.AbManager.MainAxis.CurrentScale.TransformToPixel(-c) -
																pixelCircleC);
			int pixelDeltaC = Math.Abs(manager.AcManager.MainAxis.CurrentScale.TransformToPixel(c) -
																pixelCircleB);

			//calc position of the offsetCross
			double angle = (double)manager.LayoutManager.OffsetAngle / 180 * Math.PI;
			if (manager.LayoutManager.PaintDirectionForCircleMode == PaintDirection.Clockwise)
			{
				angle = -angle;
			}
			// The cross sits at center minus (sin·halfWidth, cos·halfHeight). Angle 0 puts it at
			// the top of the ellipse, counter-clockwise 90 at the left, and clockwise 90 at the
			// right.
			double cos = Math.Cos(angle);
			double sin = Math.Sin(angle);

			int x;
			int y;
			if (manager.LayoutManager.PlaneCount > 1)
			{
				Size planeSize = manager.LayoutManager.PlaneSize;
				Position horPos = manager.LayoutManager.PerspHorPos;
				int zeroX = manager.LayoutManager.PerspVerPos == Position.Left ? pFront.X : pFront.X + planeSize.Width;
				int zeroY = horPos == Position.Left ? (pFront.Y) : (pFront.Y + planeSize.Height);
				// With several planes, the center is shifted onto the front plane, using the same
				// corner choice as the circles.
				x = zeroX + manager.AbManager.MainAxis.CurrentScale.TransformToPixel(0) - (int)((double)sin * pixelDeltaD / 2);
				y = zeroY - manager.LayoutManager.PlaneSize.Height + manager.AcManager.MainAxis.CurrentScale.TransformToPixel(0) - (int)((double)cos * pixelDeltaC / 2);

			}
			else
			{
				x = manager.AbManager.MainAxis.CurrentScale.TransformToPixel(0) - (int)((double)sin * pixelDeltaD / 2);
				y = manager.AcManager.MainAxis.CurrentScale.TransformToPixel(0) - (int)((double)cos * pixelDeltaC / 2);
			}
			Pen pen = manager.ResManager.ManagedPen(manager.Res.gridColor);
			gfx.DrawLine(pen, x - 3, y - 3, x + 3, y + 3);
			gfx.DrawLine(pen, x + 3, y - 3, x - 3, y + 3);

			// Stored for MouseOverAngleOffsetHooverPoint; the 3 pixel tolerance there matches the
			// 7×7 pixel cross drawn here.
			angleOffsetHooverPoint = new Point(x, y);
		}

		protected bool MouseOverAngleOffsetHooverPoint(Point p)
		{
			// True inside a 7×7 pixel square around the cross center, for example any point from
			// (97,47) to (103,53) for a center at (100,50).
			return (Math.Abs(p.X - angleOffsetHooverPoint.X) <= 3 && Math.Abs(p.Y - angleOffsetHooverPoint.Y) <= 3);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			DoPaint(e.Graphics);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// With several planes the area outside the box shows the background colour. A single
			// plane fills the control, so the chart colour is used.
			Color color = (manager.LayoutManager.PlaneCount > 1) ? manager.Res.backColor : manager.Res.chartColor;
			e.Graphics.FillRectangle(manager.ResManager.ManagedBrush(color, false), e.ClipRectangle);
		}

		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			// Drag data inspection is left to the manager.
			manager.SetDragStrings(drgevent);
		}

		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			// The flag and the manager's timer are set before the dropped image is handled.
			manager.bDropCurve = true;
			manager.dropCurveTimer.Start();
			manager.DropImage(manager.droppedImagePath);
			
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			// Function keys are handled by the manager for every key release.
			manager.ProcessKeyUpFKeys(e);
			
			// Releasing Ctrl outside a perspective move restores the cursor: the move cursor stays
			// only while the pointer is within 10 pixels of the back plane center handle.
			if (e.KeyCode == Keys.ControlKey && leftMouseMode != 1)
			{
				Point pJustBack = manager.LayoutManager.BackPlaneCenter;
				Point pCur = PointToClient(Cursor.Position);
				if ((pJustBack.X - 10 < pCur.X && pCur.X < pJustBack.X + 10
					&& pJustBack.Y - 10 < pCur.Y && pCur.Y < pJustBack.Y + 10))
				{
					Cursor = System.Windows.Forms.Cursors.NoMove2D;
				}
				else
				{
					Cursor = QualeliaCursors.BlackCross;
				}
			}
			// Releasing Shift during a perspective move reapplies the current position with both
			// degrees of freedom.
			if (e.KeyCode == Keys.ShiftKey && leftMouseMode == 1)
			{
				UpdateMovingPerspective(PointToClient(Cursor.Position));
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			bool isControl = (e.KeyCode == Keys.ControlKey);
			bool isShift = (e.KeyCode == Keys.ShiftKey);
			// Pressing Ctrl shows the move cursor when planes are shown, unless a zoom selection
			// is running or a split cursor is active.
			if (isControl && manager.LayoutManager.ShowPlanes && Cursor != System.Windows.Forms.Cursors.NoMove2D && leftMouseMode != 2 && Cursor != System.Windows.Forms.Cursors.VSplit)
			{
				Cursor = System.Windows.Forms.Cursors.NoMove2D;
			}

			// without this, traveling down the q-side commences scaling because the cursor is stationary
			if ((isControl && leftMouseMode == 1) || (isShift && leftMouseMode == 1))
			{
				// UpdateMovingPerspective checks Shift itself, so calling it at the current cursor
				// switches modes without the mouse moving.
				UpdateMovingPerspective(PointToClient(Cursor.Position));
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (!Focused)
			{
				// Focus is taken so the key handlers receive Ctrl and Shift during drags.
				Focus();
			}

			if (!manager.View.AllowInteraction)
            {
				return;
            }

			if (Control.ModifierKeys == Keys.ControlKey)
			{
				Cursor = System.Windows.Forms.Cursors.NoMove2D;
				leftMouseMode = 1;
				perspectiveTimer.Start();
				paintData = false;
				Invalidate();
			}

			// The cursor picked by the last hover in OnMouseMove decides which gesture a left
			// press starts; the checks below run in priority order and each returns once a gesture
			// is chosen.
			if (e.Button == MouseButtons.Left)
			{
				leftMouseMode = 0;

				if (Cursor == QualeliaCursors.DragAnalog)
				{
                    // Mode 3 starts only if the legend accepts the press; otherwise the press does
                    // nothing.
                    if (manager.Legend.LeftMouseDown(e))
                    {
                        leftMouseMode = 3;
                        Cursor = System.Windows.Forms.Cursors.Arrow;
                        return;
                    }
					return;
				}

				if (Cursor == QualeliaCursors.AngleCursor)
				{
					leftMouseMode = 6;
					angleOffsetTimer.Start();
					// The first update runs right away instead of waiting 500 ms for the timer.
					angleOffsetTimer_Tick(null, null);
					return;
				}

				if (Cursor == System.Windows.Forms.Cursors.VSplit || Cursor == System.Windows.Forms.Cursors.HSplit ||
						Cursor == ResourceManager.CursorX1 || Cursor == ResourceManager.CursorX2 ||
						Cursor == System.Windows.Forms.Cursors.NoMove2D)
				{
					// The same split or move cursors serve both marker dragging and perspective
					// moving, so the marker manager decides which one applies at this point.
					currentMarkerDraggingType = manager.MarkerManager.IsDraggingPossible(e.Location);

					if (currentMarkerDraggingType == MarkerDraggingType.None)
					{
						Cursor = System.Windows.Forms.Cursors.NoMove2D;
						leftMouseMode = 1;
						perspectiveTimer.Start();
						paintData = false;
						Invalidate();
						// The cursor jumps to the back plane center so later moves set that center
						// directly.
						Cursor.Position = PointToScreen(manager.LayoutManager.BackPlaneCenter);
					}
					else
					{
						leftMouseMode = 4;
						if (!markersUpdateTimer.Enabled)
						{
							// The first marker update runs immediately; the timer then continues
							// every 125 ms.
							MarkersUpdateTimer_Tick(null, null);
							markersUpdateTimer.Start();
						}
					}

					return;
				}

				if (Cursor == System.Windows.Forms.Cursors.SizeNS || Cursor == System.Windows.Forms.Cursors.SizeWE)
				{
					leftMouseMode = 5;
					return;
				}

				// A zoom starts only when the press lies inside the front plane; otherwise the
				// mode stays 0 and moves are ignored.
				frontPlaneBounds = manager.LayoutManager.FrontPlaneBounds;
				if (frontPlaneBounds.Contains(e.Location))
				{
					leftMouseMode = 2;
					pMouseDown = e.Location;
				}				
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
            if (!manager.View.AllowInteraction)
            {
                return;
            }

			// Without a button, only the hover cursor is chosen, in this priority: legend, Ctrl
			// with several planes, angle cross, marker, back plane handle, default cross.
			if (e.Button == MouseButtons.None)
			{
				Cursor cur = QualeliaCursors.BlackCross;
				if (manager.Legend.MouseMove(e))
				{
					cur = QualeliaCursors.DragAnalog;
				}
				else if (manager.LayoutManager.PlaneCount > 1 && Control.ModifierKeys == Keys.Control)
				{
					cur = System.Windows.Forms.Cursors.NoMove2D;
				}
				else if (MouseOverAngleOffsetHooverPoint(e.Location))
				{
					cur = QualeliaCursors.AngleCursor;
				}
				else 
				{
					MarkerDraggingType draggingType = manager.MarkerManager.IsDraggingPossible(e.Location);
					if ( draggingType != MarkerDraggingType.None)
					{
						cur = manager.MarkerManager.Settings.GetTooltipCursor(draggingType);						
					}
					else if (!manager.LayoutManager.LockPerspective && manager.LayoutManager.PlaneCount > 1)
					{
						Point pJustBack = manager.LayoutManager.BackPlaneCenter;
						
						if (pJustBack.X - 10 < e.X && e.X < pJustBack.X + 10
							&& pJustBack.Y - 10 < e.Y && e.Y < pJustBack.Y + 10)
						{
							cur = System.Windows.Forms.Cursors.NoMove2D;
						}
					}
				}
			
				Cursor = cur;
			}

			else if (e.Button == MouseButtons.Left)
			{
				//handle legend drag
				if (leftMouseMode == 3)
				{
					manager.Legend.LeftMouseDrag(e);
					return;
				}
				// The tick restarts the timer itself, so this only catches up when the timer
				// happens to be stopped.
				if (leftMouseMode == 4)
				{
					if (!markersUpdateTimer.Enabled)
					{
						MarkersUpdateTimer_Tick(null, null);
					}
				}

				else if (leftMouseMode == 1)
				{
					UpdateMovingPerspective(e.Location);
				}

				//handle zoom select
				else if (leftMouseMode == 2)
				{				
					Point pMouseUp;

					// Shift keeps the selection in the main axis scale ratio: the larger of the
					// two drag distances decides the other. Example: ratio 2 and a 30 pixel
					// vertical drag give a 60 pixel wide rectangle. With vertical base alignment,
					// the selection extends to the front plane's right edge.
					if (Control.ModifierKeys == Keys.Shift)
					{
						if (Math.Abs(pMouseDown.X - e.X) < Math.Abs(pMouseDown.Y - e.Y))
						{
							int deltaY = (int)(Math.Abs(pMouseDown.Y - e.Y) * manager.GetMainAxisScaleRatio());
							if (manager.LayoutManager.BaseAlign == Orientation.Horizontal)
							{
								pMouseUp = new Point(pMouseDown.X + Math.Sign(e.X - pMouseDown.X) * deltaY, e.Y);
							}
							else
							{
								pMouseUp = new Point(frontPlaneBounds.Right, e.Y);
							}
						}
						else
						{
							int deltaX = (int)(Math.Abs(pMouseDown.X - e.X) / manager.GetMainAxisScaleRatio());
							if (manager.LayoutManager.BaseAlign == Orientation.Horizontal)
							{
								pMouseUp = new Point(e.X, pMouseDown.Y + Math.Sign(e.Y - pMouseDown.Y) * deltaX);
							}
							else
							{
								pMouseUp = new Point(frontPlaneBounds.Right, e.Y);
							}
						}
					}
					else
					{
						pMouseUp = e.Location;
					}

					Rectangle r = Rectangle.Empty;
					// The corners are ordered so the rectangle has a non-negative size whichever
					// way the drag goes.
					r.X = (pMouseDown.X < pMouseUp.X) ? (pMouseDown.X) : (pMouseUp.X);
					r.Y = (pMouseDown.Y < pMouseUp.Y) ? (pMouseDown.Y) : (pMouseUp.Y);
					r.Width = Math.Abs(pMouseUp.X - pMouseDown.X);
					r.Height = Math.Abs(pMouseUp.Y - pMouseDown.Y);

					//restrict to left plane
					r.Intersect(frontPlaneBounds);

					// The band appears only after either side exceeds 10 pixels; once it exists,
					// it keeps following even if the selection shrinks again.
					if (r.Height > 10 || r.Width > 10 || zoomRubberBand != null)
					{
						if(zoomRubberBand == null)
						{
							bMouseDown = manager.Paused;
							
							//stop timers
							manager.Paused = true;
							// Playback is paused and its buttons disabled for the duration of the
							// selection.
							manager.View.DisablePlayPauseButtons();							

							//calculate color
							Color back = manager.Res.chartColor;
							// Black stroke, or white on a black chart colour, then adjusted by
							// EnsureVisibility against the background.
							Color stroke = PrintHelper.EnsureVisibility(back.ToArgb() == Color.Black.ToArgb() ?
								Color.White : Color.Black, back);
							
							zoomRubberBand = new RubberBand(manager.OlwManager, ClientRectangle, pMouseDown, stroke, 2);
						}
						
						zoomRubberBand.MoveTo(r);
					}
				}
			}
		}

		private void UpdateMovingPerspective(Point location)
		{
			// Each move restarts the timer, so curves are recomputed 500 ms after the last move
			// rather than on every move.
			paintData = false;
			perspectiveTimer.Stop();
			perspectiveTimer.Start();

			//update the location of the window
			Rectangle oldLocation = Bounds;

			//move perspective
			if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
			{
				// travel down q side
				if (manager.LayoutManager.BaseAlign == Orientation.Horizontal)
				{
					// Shift limits the move to one coordinate: Y with horizontal base alignment, X
					// otherwise.
					manager.LayoutManager.SetBackPlaneCenterOneDegreeOfFreedom(location.Y);
				}
				else
				{
					manager.LayoutManager.SetBackPlaneCenterOneDegreeOfFreedom(location.X);
				}
			}
			else
			{
				// move back plane
				manager.LayoutManager.SetBackPlaneCenter(location);
			}

			// The new layout can shift the control itself, which is why Bounds is compared before
			// and after.
			manager.LayoutManager.DoLayout();

			// update perspective
			if (oldLocation != Bounds)
			{
				//recalculate mouse location
				Cursor.Position += new Size(Bounds.Location.X - oldLocation.Location.X,
					Bounds.Location.Y - oldLocation.Location.Y);

				//cause update events for axis and "unselect" them (refresh its style)
				foreach (AxisBase ab in manager.AbManager.Axes)
				{
					ab.Control.Update(); //do not invalidate !!!
				}
				foreach (AxisValue ac in manager.AcManager.ValueAxes)
				{
					ac.Control.Update(); //do not invalidate !!!
				}
			}
			// Repaint through the manager after the layout change.
			manager.Invalidate(); //this component (chart).
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (!manager.View.AllowInteraction)
			{
				return;
			}
			if (e.Button == MouseButtons.Left)
			{
				if (leftMouseMode == 3)
				{
					manager.Legend.LeftMouseUp();
					return;
				}

				// A final marker update at the release point, then the grabbed part is cleared.
				if (leftMouseMode == 4)
				{
					markersUpdateTimer.Stop();
					Point cra = PointToClient(Cursor.Position);
					manager.MarkerManager.UpdateMarkerWhileDragging(cra, currentMarkerDraggingType);
					currentMarkerDraggingType = MarkerDraggingType.None;
					return;
				}
				// A final angle update at the release point.
				if (leftMouseMode == 6)
				{
					angleOffsetTimer.Stop();
					Point cra = PointToClient(Cursor.Position);
					manager.LayoutManager.UpdateAngleOffsetWhileDragging(cra);
					return;
				}
				if (leftMouseMode == 1)
				{
					// Data painting comes back at once on release instead of waiting for the
					// timer.
					if (!paintData)
					{
						perspectiveTimer.Stop();
						paintData = true;
						manager.CalcPaintData(null);
						Invalidate();
					}

					leftMouseMode = -1;
					return;
				}

				if (leftMouseMode == 2)
				{					
					// Without a rubber band (a click or a drag under 10 pixels), no zoom happens
					// and only the view is repainted.
					if (zoomRubberBand != null)
					{
						zoomRubberBand.Dispose();
						zoomRubberBand = null;

						List<AxisValue> axisList = manager.AcManager.ValueAxes;
						Point pMouseUp;
						Point pFront = frontPlaneBounds.Location;

						// The Shift rule is repeated from OnMouseMove so the zoomed area matches
						// the band that was shown.
						if (Control.ModifierKeys == Keys.Shift)
						{
							if (Math.Abs(pMouseDown.X - e.X) < Math.Abs(pMouseDown.Y - e.Y))
							{
								int deltaY = (int)(Math.Abs(pMouseDown.Y - e.Y) * manager.GetMainAxisScaleRatio());
								if (manager.LayoutManager.BaseAlign == Orientation.Horizontal)
								{
									pMouseUp = new Point(pMouseDown.X + Math.Sign(e.X - pMouseDown.X) * deltaY, e.Y);
								}
								else
								{
									pMouseUp = new Point(frontPlaneBounds.Right, e.Y);
								}
							}
							else
							{
								int deltaX = (int)(Math.Abs(pMouseDown.X - e.X) / manager.GetMainAxisScaleRatio());
								if (manager.LayoutManager.BaseAlign == Orientation.Horizontal)
								{
									pMouseUp = new Point(e.X, pMouseDown.Y + Math.Sign(e.Y - pMouseDown.Y) * deltaX);
								}
								else
								{
									pMouseUp = new Point(frontPlaneBounds.Right, e.Y);
								}
							}
						}
						else
						{
							pMouseUp = e.Location;
						}


						// With vertical base alignment, X and Y are swapped so value axes always
						// zoom on the Y span and base axes on the X span, each measured from the
						// front plane origin.
						if (manager.LayoutManager.BaseAlign == Orientation.Vertical)
						{
							pMouseUp = new Point(pMouseUp.Y, pMouseUp.X);
							pMouseDown = new Point(pMouseDown.Y, pMouseDown.X);
							pFront = new Point(pFront.Y, pFront.X);
						}

						// Playback resumes only if it was running before the selection paused it.
						if (!bMouseDown)
							manager.UnPause(false);


						using (Graphics gfx = CreateGraphics())
						{
							foreach (AxisValue axis in axisList)
								axis.Zoom(pMouseDown.Y - pFront.Y, pMouseUp.Y - pFront.Y);
							foreach (AxisBase axis in manager.AbManager.Axes)
								axis.Zoom(pMouseDown.X - pFront.X, pMouseUp.X - pFront.X);

							// Layout and paint data are recomputed after all axes have zoomed,
							// using a graphics object from this control.
							manager.LayoutManager.DoLayout(gfx);
							manager.CalcPaintData(null);
							manager.Invalidate();
						}

						manager.View.OnRectZoom();
					}
                    manager.View.Invalidate(false);
					return;
				}
			}

			else if (e.Button == MouseButtons.Right)
			{
	            //create menu for right click
                if (menu == null)
                {
                    // One menu is reused for every right click and emptied before it is filled
                    // again.
                    menu = new ContextMenuStrip();
                }
				menu.Items.Clear();


				// Legend entries come first and may depend on the click position.
				manager.Legend.AddProperties(menu, e);

				//post menu with "Zoom Undo" and "Clear Zoom"
				ToolStripMenuItem item = new ToolStripMenuItem(qualelia.View.Orbit.Properties.Resources.ZoomUndoPopup, 
					ResourceSettings.ToolbarImages.Images[2], new EventHandler(manager.View.BtnZoomUndoClick));
				item.ShortcutKeyDisplayString = "F3";
				// Undo and clear make sense only while a zoom is active.
				item.Enabled = manager.IsZoomed();
				menu.Items.Add(item);

				item = new ToolStripMenuItem(qualelia.View.Orbit.Properties.Resources.ZoomClearPopup, 
					ResourceSettings.ToolbarImages.Images[3], new EventHandler(manager.View.BtnZoomClearClick));
				item.ShortcutKeyDisplayString = "F4";
				item.Enabled = manager.IsZoomed();
				menu.Items.Add(item);

				item = new ToolStripMenuItem(qualelia.View.Orbit.Properties.Resources.AutoscalePopup,
					qualelia.View.Utility.Properties.Resources.autoscale_16, new EventHandler(manager.View.BtnAutoScaleAllClick));
				item.ShortcutKeyDisplayString = "F5";
				menu.Items.Add(item);
				menu.Items.Add(new ToolStripSeparator());

				item = new ToolStripMenuItem(qualelia.View.Orbit.Properties.Resources.ShowToolbar, null, new EventHandler(ShowToolbarClick));
				item.Checked = manager.View.ShowToolbar;
				menu.Items.Add(item);

				item = new ToolStripMenuItem(qualelia.View.Orbit.Properties.Resources.ShowLegend, null, new EventHandler(ShowLegendClick));
				item.Checked = manager.Legend.Visible;
				menu.Items.Add(item);

				item = new ToolStripMenuItem(qualelia.View.Orbit.Properties.Resources.ShowAdditionalLegend, null, new EventHandler(ShowAdditionalLegendClick));
				item.Checked = manager.AdditionalLegend.Enabled;
				menu.Items.Add(item);

				menu.Items.Add(new ToolStripSeparator());

				item = new ToolStripMenuItem(qualelia.View.Orbit.Properties.Resources.ShowMarkers, null, new EventHandler(ShowMarkersClick));
				item.Checked = manager.MarkerManager.Settings.MarkerVisible;
				menu.Items.Add(item);

				// Perspective presets appear only when planes are shown.
				if (manager.LayoutManager.ShowPlanes)
				{
					ToolStripMenuItem submenu = new ToolStripMenuItem(qualelia.View.Orbit.Properties.Resources.Perspective);

					// submenu with "Perspective" submenu
					item = new ToolStripMenuItem(qualelia.View.Orbit.Properties.Resources.Default, null, new EventHandler(SetPerspectiveDefault));
					submenu.DropDownItems.Add(item);

					item = new ToolStripMenuItem(qualelia.View.Orbit.Properties.Resources.Front, null, new EventHandler(SetPerspectiveFront));
					submenu.DropDownItems.Add(item);

					item = new ToolStripMenuItem(qualelia.View.Orbit.Properties.Resources.Side, null, new EventHandler(SetPerspectiveSide));
					submenu.DropDownItems.Add(item);

					submenu.DropDownItems.Add(new ToolStripSeparator());

					item = new ToolStripMenuItem(qualelia.View.Orbit.Properties.Resources.Locked, null, new EventHandler(this.LockPerspective));
					item.Checked = manager.LayoutManager.LockPerspective;
					submenu.DropDownItems.Add(item);

					menu.Items.Add(submenu);
				}

				if (manager.AcManager.FirstCurve != null)
				{
					// The reset entry appears only when the first curve has orbit-specific
					// settings with speed steps enabled.
					if ((manager.AcManager.FirstCurve.Settings.SpecificSettings as SpecificOrbitSettings)?.EnableSpeedSteps ?? false)
					{
						menu.Items.Add(new ToolStripSeparator());

						item = new ToolStripMenuItem(qualelia.View.Orbit.Properties.Resources.ResetSpeedSteps, null, new EventHandler(ResetSpeedSteps));
						menu.Items.Add(item);
					}
				}

				menu.Items.Add(new ToolStripSeparator());

				item = new ToolStripMenuItem(qualelia.View.Orbit.Properties.Resources.Properties + "...",
					Icons.Gui.Standard.Images.Settings(16), new EventHandler(manager.View.OnShowProperties));
				// The legend returns the index of the item under the click, or a negative value.
				// The item is attached as the tag so the properties dialog can open on it.
				int result = manager.Legend.RightMouseUp(e);
				item.Tag = (result >= 0) ? manager.AcManager.Items[result] : null;
				// Properties cannot be edited while the view is locked.
				item.Enabled = !(manager.View.Locked);
				menu.Items.Add(item);

				menu.Show(PointToScreen(e.Location));
			}
		}

		void MarkersUpdateTimer_Tick(object sender, EventArgs e)
		{
			// The timer is stopped during the update and restarted afterwards, so a slow update
			// does not queue ticks. It is also called directly, with null arguments, from the
			// mouse handlers.
			markersUpdateTimer.Stop();

			Point cra = PointToClient(Cursor.Position);
			manager.MarkerManager.UpdateMarkerWhileDragging(cra, currentMarkerDraggingType);

			bool horizontalAlign = manager.LayoutManager.BaseAlign == Orientation.Horizontal;
			// The move cursor depends on the part being dragged and on the base alignment.
			Cursor = manager.MarkerManager.Settings.GetMoveCursor(currentMarkerDraggingType, horizontalAlign);
			
			markersUpdateTimer.Start();
		}

		private void ShowToolbarClick(object sender, EventArgs e)
		{
			manager.View.ShowToolbar = !manager.View.ShowToolbar;
		}

		private void ShowLegendClick(object sender, EventArgs e)
		{
			//show/hide legends
			manager.General.showLegend = !manager.General.showLegend;
			SettingsActions sa = new SettingsActions(false);
			manager.Legend.ApplySettings(sa);
			manager.PerformActions(sa);
		}

		private void ShowMarkersClick(object sender, EventArgs e)
		{
			// A copy of the current marker settings is flipped and applied, and the collected
			// actions are run.
			SettingsActions sa = new SettingsActions(false);
			MarkerSettings settings = manager.MarkerManager.CreateSettings();
			settings.MarkerVisible = !settings.MarkerVisible;
			manager.MarkerManager.ApplySettings(settings, sa);
			manager.PerformActions(sa);
		}

		private void ShowAdditionalLegendClick(object sender, EventArgs e)
		{
			// Same toggle pattern as for the markers, for the additional legend.
			SettingsActions sa = new SettingsActions(false);
			AdditionalLegendSettings settings = manager.AdditionalLegend.CreateSettings();
			settings.Enabled = !settings.Enabled;
			manager.AdditionalLegend.ApplySettings(settings, sa);
			manager.PerformActions(sa);
		}

		private void LockPerspective(object sender, EventArgs e)
		{
			manager.LayoutManager.LockPerspective = !manager.LayoutManager.LockPerspective;
			// Repaint so the back plane drag handle appears or disappears.
			Invalidate();
		}

		private void SetPerspectiveFront(object sender, EventArgs e)
		{
			// Back plane center at the control center gives a straight-on view.
			manager.LayoutManager.SetBackPlaneCenter(new Point(Bounds.Width / 2, Bounds.Height / 2));
			manager.LayoutManager.DoLayout();
			manager.Invalidate();
		}

		private void SetPerspectiveSide(object sender, EventArgs e)
		{
			// Back plane center at the right edge, middle height.
			manager.LayoutManager.SetBackPlaneCenter(new Point(Bounds.Width, Bounds.Height / 2));
			manager.LayoutManager.DoLayout();
			manager.Invalidate();
		}

		private void SetPerspectiveDefault(object sender, EventArgs e)
		{
			// Back plane center at three quarters of the width and one quarter of the height, for
			// example (600,150) for an 800×600 control.
			manager.LayoutManager.SetBackPlaneCenter(new Point((int)(Bounds.Width * 0.75), (int)(Bounds.Height * 0.25)));
			manager.LayoutManager.DoLayout();
			manager.Invalidate();
		}

		private void perspectiveTimer_Tick(object sender, EventArgs e)
		{
			// One-shot: stops itself, recomputes the data and turns curve painting back on.
			perspectiveTimer.Stop();
			manager.CalcPaintData(null);
            paintData = true;
			Invalidate();
		}

		private void angleOffsetTimer_Tick(object sender, EventArgs e)
		{		
			//update angleoffsettimer
			angleOffsetTimer.Stop();
			// Each tick applies the current cursor position as the angle offset, then refreshes
			// data, markers and the additional legend before restarting.
			Point cra = PointToClient(Cursor.Position);
			manager.LayoutManager.UpdateAngleOffsetWhileDragging(cra);
			manager.CalcPaintData(null);
			Invalidate();
			manager.MarkerManager.InvalidateMarkers();
			manager.AdditionalLegend.MarkersUpdated();
			angleOffsetTimer.Start();
		}
		
		private void ResetSpeedSteps(object sender, EventArgs e)
        {
			bool resetted = false;
			foreach (var item in manager.AcManager.AllOrbitCurves)
			{
				// |= instead of || means every curve is reset. A repaint happens only if at least
				// one curve reported a change.
				resetted |= item.ResetSpeedSteps();
			}
			if (resetted)
			{
				Invalidate();
			}
        }

	}
}
