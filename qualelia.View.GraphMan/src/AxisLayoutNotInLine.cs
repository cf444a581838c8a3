/*
 * An axis layout that draws ticks and labels next to the axis line, with positions along the Y
 * coordinate and labels aligned toward the near or far side. SetDrawingLimits sets pixelRange;
 * OnLayout measures the font, asks the scale for divisions within that range and blanks labels
 * that would crowd. OnPaint moves the origin to the target rectangle, fills it and calls
 * DrawNormalized, which draws the ticks, labels, axis line and zoom arrow. AxisControl uses Clone
 * to get a copy it can lay out and paint during interactive zoom.
 */
using qualelia.View.GraphMan.Common;
using qualelia.Logging;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace qualelia.View.GraphMan
{
	public class AxisLayoutNotInLine: AxisLayout
	{
		public AxisLayoutNotInLine(Axis axis, bool bVertical, bool bAlignLeftOrTop)
			: base(axis, bVertical, bAlignLeftOrTop)
		{
		}

		void DrawNormalized(Graphics gfx, Rectangle rect)
		{
			int len = rect.Width;
			// Minor ticks start two thirds of tickSize from the axis line and major ticks start a
			// full tickSize from it. With tickSize 4, a width of 40 and right alignment,
			// pStart.X=38, pMid.X=36 and pEnd.X=39.
			Point pStart = new Point(bAlignLeftOrTop ? tickSize * 2/3 : len - tickSize * 2/3, 0);
			Point pMid = new Point(bAlignLeftOrTop ? tickSize : len - tickSize, 0);
			Point pEnd = new Point(bAlignLeftOrTop ? 0 : len - 1, 0);

			Brush brush = gdi.brushText;
			// Y-axis labels use the custom colour if one is set, otherwise the first channel's
			// colour, otherwise the default text brush.
			if (axis is YAxis)
			{
				YAxis yAxis = (YAxis)axis;
				if (yAxis.Config.UseCustomColor)
				{
					brush = gdi.GetCustomBrush(yAxis.Config.CustomColor);
				}
				else if (yAxis.channelRefs.Count > 0)
				{
					brush = gdi.brushChannel[yAxis.channelRefs[0].ColorIndex];
				}
			}
			StringFormat frmt = new StringFormat();
			frmt.Alignment = bAlignLeftOrTop ? StringAlignment.Near : StringAlignment.Far;
			frmt.LineAlignment = StringAlignment.Center;

			Point tPoint = new Point(pMid.X, 0);

			int halfTxtHeight = (int)(gfx.MeasureString("0", gdi.fontAxis).Height/2);
			int tickHalf = (int)(tickSize/2f);

			foreach (Scale.Division div in divisions)
			{
				tPoint.Y = pEnd.Y = div.Pos;
				pMid.Y = pStart.Y = div.Pos;

				if (div.Text.Length > 0)
				{
					// A label that would extend past either end of the range by more than half a
					// tick is pinned to that end and aligned inward. With halfTxtHeight 6,
					// tickHalf 2 and pixelRange 100, a division at 98 gives 104>102, so the label
					// is drawn at 102 with Far alignment.
					if (tPoint.Y + halfTxtHeight > pixelRange + tickHalf)
					{
						tPoint.Y = pixelRange + tickHalf;
						frmt.LineAlignment = StringAlignment.Far;
					}
					else if (tPoint.Y - halfTxtHeight < -tickHalf)
					{
						tPoint.Y = -tickHalf;
						frmt.LineAlignment = StringAlignment.Near;
					}
					else
						frmt.LineAlignment = StringAlignment.Center;

					gfx.DrawString(div.Text, gdi.fontAxis, brush, tPoint, frmt);
					gfx.DrawLine(gdi.penAxis, pMid, pEnd);
				}
				else
				{
					// Unlabelled major divisions keep the full tick; minor ones get the shorter
					// tick.
					if (!div.Minor)
						gfx.DrawLine(gdi.penAxis, pMid, pEnd);
					else
						gfx.DrawLine(gdi.penAxis, pStart, pEnd);
				}
			}
			gfx.DrawLine(gdi.penAxis, pEnd.X, 0, pEnd.X, pixelRange);

			// A negative zoomArrowIndex means no arrow is drawn.
			if (this.zoomArrowIndex >= 0)
			{
				gfx.DrawImageUnscaled(GdiResources.zoomVertical.Images[zoomArrowIndex], 2, 2);
			}
		}

		public override void SetDrawingLimits(Rectangle rectOuter, Rectangle rectInner)
		{
			// One less than the inner extent, so positions run from 0 to the last pixel.
			if (bVertical)
				pixelRange = rectInner.Height - 1;
			else
				pixelRange = rectInner.Width - 1;
		}

		public override int OnLayout(Graphics gfx, Scale scale)
		{
			sizeFont = gfx.MeasureString("0", gdi.fontAxis).ToSize();
			tickSize = sizeFont.Width/2;

			int divCount;
			double gain;
			divisions = scale.CreateDivisions(axis, pixelRange, out divCount, out gain);

			float maxSize = sizeFont.Width * 2;
			List<SizeF> divSizes = CalculateWidth(gfx, ref maxSize);

			// The returned size is the widest label (at least two character widths, possibly
			// widened by CalculateWidth) plus the tick.
			int totalSize = (int)maxSize + tickSize;

			if (divisions.Length > 1)
			{
				if (scale.IsLinear)
				{
					// For linear scales, div is the label step: a font height of 15 gives 12 px,
					// and with pixDistance 5 that makes div=3, so every third label is kept.
					int pixDistance = (int)Math.Abs(pixelRange * gain);
					int div = (int)Math.Ceiling((sizeFont.Height * 0.8) / pixDistance);
					if (div > 1)
						foreach (Scale.Division division in divisions)
						{
							// divCount counts down one per division; a label stays only where the
							// remaining count is a multiple of div.
							if ((divCount--) % div != 0)
								division.Text = string.Empty;
						}
				}

				if (scale is ScaleLogDouble)
					HideOverlappingDivisionTexts(divSizes);
			}
			return totalSize;
		}

		protected override PointF[] GetDivisionRects(List<SizeF> divSizes)
		{
			PointF[] pointFs = new PointF[divisions.Length];

			for (int i = 0; i < divisions.Length; i++)
			{
				Scale.Division division = divisions[i];
				float halfSize = divSizes[i].Height/2;

				float start, end;
				// Each label's extent is stored as (start, end) in PointF X and Y, with start the
				// larger. The first and last labels are clamped inside the range, matching
				// DrawNormalized.
				if (i == 0 && division.Pos + halfSize > pixelRange)
				{
					start = pixelRange;
					end = pixelRange - halfSize*2;
				}
				else if (i == divisions.Length - 1 && division.Pos - halfSize < 0)
				{
					start = halfSize * 2;
					end = 0;
				}
				else
				{
					start = division.Pos + halfSize;
					end = division.Pos - halfSize;
				}

				pointFs[i] = new PointF(start, end);
			}

			return pointFs;
		}

		public override void OnPaint(Graphics gfx, Rectangle rect)
		{
			// Skips painting only when both width and height are zero.
			if (rect.Width == 0 && rect.Height == 0)
			{
                garroVik.DebugFormat("AxisLayoutNotInLine tried to paint empty rectangle {0}", rect);
				return;
			}

			try
			{
				Matrix oldMatrix = gfx.Transform;

				// Translates only for a nonzero offset; the old transform is restored afterwards.
				if (rect.Left != 0 || rect.Top != 0)
				{
					Matrix newMatrix = oldMatrix.Clone();
					newMatrix.Translate(rect.Left, rect.Top);
					gfx.Transform = newMatrix;
				}

				gfx.FillRectangle(gdi.brushBackground, 0, 0, rect.Width, rect.Height);
				DrawNormalized(gfx, rect);
				
                gfx.Transform = oldMatrix;
			}
			catch (Exception ex)
			{
                garroVik.DebugFormat("{0}: AxisLayoutNotInLine.OnPaint for rect {1} failed with error {2}", axis.Manager.Name, rect, ex);
			}
		}

		public override AxisLayout Clone()
		{
			// Divisions and tick sizes are not copied, so the clone needs OnLayout before it can
			// paint, as AxisControl does.
			AxisLayout clone = new AxisLayoutNotInLine(axis, bVertical, bAlignLeftOrTop);
			clone.drawingOffset = drawingOffset;
			clone.pixelRange = pixelRange;
			clone.zoomArrowIndex = zoomArrowIndex;
			return clone;
		}
	}
}
