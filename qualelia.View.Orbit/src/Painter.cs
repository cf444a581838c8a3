/*
 * Draws circle-view curves in polar form. The abstract Painter gives subclasses the manager's
 * axes, scales, pens and colors, and computes how much older planes fade. CirclePainter keeps a
 * rolling list of paint infos, trimmed to the plane count on each Add. Paint maps a plane index
 * onto that list and draws optional min/max circles, the values, and limit curves on the newest
 * plane. Each value becomes a point whose radius is its distance from the axis center value and
 * whose angle is spread over the full turn, starting a quarter turn from the x axis and shifted by
 * the layout's offset angle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using qualelia.Logging;
using qualelia.View.Orbit.Dialogs;
using cytaRio.Shared.Inspectra;

namespace qualelia.View.Orbit
{
	abstract class Painter
	{
		protected ItemCurve curve;
		protected Manager manager;

		internal Painter(Manager manager, ItemCurve curve)
		{
			this.curve = curve;
			this.manager = manager;
		}

		protected int PlanecountSetting
		{
			get { return manager.LayoutManager.PlaneCount; }
		}

		protected AxisValue AxisValue
		{
			get { return manager.AcManager.MainAxis; }
		}

		protected AxisBase AxisBase
		{
			get { return manager.AbManager.MainAxis; }
		}

		protected ScaleDouble AxisValueScale
		{
			get { return manager.AcManager.MainAxis.CurrentScale; }
		}

		protected ScaleDouble AxisBaseScale
		{
			get { return manager.AbManager.MainAxis.CurrentScale; }
		}

		protected AxisControl BaseControl
		{
			get { return manager.AbManager.MainAxis.Control; }
		}

		protected AxisControl ValueControl
		{
			get { return manager.AcManager.MainAxis.Control; }
		}

		protected Pen MainPen
		{
			get { return manager.ResManager.ManagedPen(MainColor, MainPenWidth); }
		}

		/// <summary>
		/// Fades only when the color settings ask for it; DoFading leaves the newest plane at full
		/// color.
		/// </summary>
		protected Pen GetMainPen(int originalzIndex)
		{
			Color c = manager.ColorManager.Settings.FadeOutColorsForOldPlanes ? DoFading(MainColor, originalzIndex) : MainColor;
			return manager.ResManager.ManagedPen(c, MainPenWidth);
		}

		protected Brush GetChartBrush()
		{
			// Fills use the chart background color.
			var c = manager.Res.chartColor;
			return manager.ResManager.ManagedBrush(c, false);
		}

		protected Color MainColor
		{
			get
			{
				// A negative or out-of-range color index falls back to black instead of throwing.
				int index = curve.ColorIndex;
				if (curve.ColorIndex < 0 || index >= manager.Res.colorPool.Length)
					return Color.Black;
				return manager.Res.colorPool[index];
			}
		}

		protected int MainPenWidth
		{
			get { return curve.Settings.PenWidthOrbit; }
		}

		protected bool ShowOrbitOrCircle
		{
			get { return curve.Settings.ShowOrbitOrCircle; }
		}

		protected Pen CirclePen
		{
			get { return manager.ResManager.ManagedPen(Color.Black, 3); }
		}

		protected bool ImproveIsometricVisibility
		{
			get 
			{
				// Filling behind a curve happens only when more than one plane is shown and the
				// curve's settings ask for it.
				return manager.LayoutManager.PlaneCount > 1 && curve.Settings.ImproveVisibilityOfCurves;
			}
		}

		protected Color ChartColor
		{
			get { return manager.Res.chartColor; }
		}

		public abstract void Add(CurveData curveData);
		public abstract void Clear();
		public abstract void Paint(Graphics gfx, int zIndex);

		/// <summary>
		/// The lightening factor comes from the plane index i and plane count N: the newest plane
		/// (i = N-1) gets 0, and the others get 1 - (i+1)/N/2. With N = 4, index 0 gives 0.875 and
		/// index 2 gives 0.625.
		/// </summary>
		protected Color DoFading(Color c, int originalzIndex)
		{
			if (manager.ColorManager.Settings.FadeOutColorsForOldPlanes)
			{
				float factor;
				if (originalzIndex + 1 == manager.LayoutManager.PlaneCount)
					factor = 0f;
				else
					factor = (1f - (originalzIndex + 1f) / (float)manager.LayoutManager.PlaneCount / 2f);

				return ColorFading.Lighten(c, factor);
			}
			return c;
		}
	}

	class CirclePainter : Painter
	{
		/// <summary>
		/// Holds the oldest entry first and the newest last.
		/// </summary>
		protected List<CirclePaintInfo> paintInfos;

		public CirclePainter(Manager manager, ItemCurve curve) : base(manager, curve)
		{
			paintInfos = new List<CirclePaintInfo>();
		}

		public static CirclePainter Create(Manager manager, ItemCurve curve)
		{
			return new CirclePainter(manager, curve);
		}

		public bool ShowMinMax
		{
			get { return manager.AcManager.MainAxis.ShowMinMax; }
		}

		protected SpecificCircleSettings SpecificCircleSettings
		{
			get { return curve.Settings.SpecificSettings as SpecificCircleSettings; }
		}

		public override void Add(CurveData curveData)
		{
			// Drops the oldest entries until one more fits, so after the append the list holds at
			// most PlaneCount entries; for example, with PlaneCount 3 and 3 entries, one is
			// removed. A plane count of zero or less disables trimming.
			if (manager.LayoutManager.PlaneCount > 0)
			{
				while (paintInfos.Count >= manager.LayoutManager.PlaneCount)
					paintInfos.RemoveAt(0);
			}
			var c = curve as ItemCircleCurve;

			// Trimming has already happened, so a curve that is not a circle curve, or has no
			// cycle info, leaves the list shorter.
			if (c == null)
				return;

			var circleClientInfo = c.CircleClientInfo;
			if (circleClientInfo?.CycleInfo == null)
			{
				return;
			}

			// These counts set the angular spacing later, per sample or per band.
			int numberOfSamplesPerFullCycle = circleClientInfo.CycleInfo.CalculationProperties.RealNrSamplesPerCycle;
			int numberofBandPerFullCycle = circleClientInfo.CycleInfo.BandMetadata.Count;

			double[] result = c.GetCycleData(curveData);

			// The direction is read from the layout at add time, so each entry keeps the direction
			// that was in force when it was added.
			paintInfos.Add(CirclePaintInfo.Create(curveData, result, numberOfSamplesPerFullCycle, numberofBandPerFullCycle, manager.LayoutManager.PaintDirectionForCircleMode, ImproveIsometricVisibility));
		}

		public override void Clear()
		{
			paintInfos.Clear();
		}

		public override void Paint(Graphics gfx, int zIndex)
		{
			int originalzIndex = zIndex;
			// Aligns plane indices to the newest entries. With PlaneCount 4 and only 2 entries,
			// zIndex 2 and 3 map to entries 0 and 1, while zIndex 0 and 1 fall below zero and draw
			// nothing.
			zIndex += (paintInfos.Count - manager.LayoutManager.PlaneCount);

			if (curve.IsActive() &&
				zIndex >= 0 &&
				zIndex < paintInfos.Count)
			{
				try
				{
					Paint(gfx, paintInfos[zIndex], originalzIndex);
				}
				catch (OverflowException)
				{
					garroVik.Log(Level.Debug, "Orbit view: Painter.Paint -> OverflowException");
				}
			}
		}

		private void Paint(Graphics gfx, CirclePaintInfo info, int originalzIndex)
		{
			if (AxisValue == null || AxisBase == null)
				return;

			try
			{
				if (ShowOrbitOrCircle)
				{
					// The plane with index PlaneCount-1 is the newest. Min/max circles and limit
					// curves are drawn only on it, and the circles come before the values so their
					// white fill lies underneath.
					bool bLast = (manager.LayoutManager.PlaneCount - 1) == originalzIndex;

					if (ShowMinMax && bLast)
						PaintInnerOuterCircle(gfx);

					PaintValues(gfx, info, originalzIndex);

					if (bLast && ((curve.Settings.SpecificSettings as SpecificCircleSettings)).DisplayLimitCurves)
					{
						PaintLimitCurves(gfx, info);
					}
				}
			}
			catch (Exception te)
			{
				garroVik.DebugFormat("Exception during painting in the Circle View: {0}", te);
			}
		}

		private void PaintLimitCurves(Graphics gfx, CirclePaintInfo info)
		{
			var c = curve as ItemCircleCurve;

			if (c == null)
				return;

			// An empty value array draws no limits.
			if (info.ResampledValues.Length == 0)
				return;
			// The list is copied before sorting so the result's own list keeps its order. Sorting
			// by center puts the bands in order around the circle.
			var bandResults = new List<BandResult>(info.BandResults);
			bandResults.Sort(BandResult.CompareByCenter);

			IEnumerable<int> limits = c.GetEventNumbersForShowingLimitCurves(SpecificCircleSettings.BandCurveFunction);

			foreach (var eventNr in limits)
			{
				// Without band-difference display every limit event is drawn. With it, events at
				// or above the offset are skipped, and in NextEvent mode so are AlertWarningLower
				// events below it.
				if (!this.SpecificCircleSettings.DisplayBands ||
				    !this.SpecificCircleSettings.BandFunctionDifferenceConfig.Enable ||
				    (eventNr < TeachEventNumbers.GetLowerUpperEventNumberOffset(true) &&
				     (this.SpecificCircleSettings.BandFunctionDifferenceConfig.Reference !=
				      cytaRio.Shared.Inspectra.CurveData.DifferenceReference.NextEvent ||
				      TeachEventNumbers.GetEventType(true, eventNr) !=
				      BandEventType.AlertWarningLower)))
				{
					double[] angles = new double[bandResults.Count];
					double[] eventResults = new double[bandResults.Count];

					// A band with no result for this event keeps value 0 and angle 0 in both
					// arrays.
					for (int i = 0; i < bandResults.Count; i++)
					{
						BandResult bandResult = bandResults[i];
						EventResult eventResult = bandResult.GetEventResult(eventNr);
						if (eventResult != null)
						{
							double eventResultValue = eventResult.Limit;
							if (this.SpecificCircleSettings.DisplayBands)
							{
								var config = this.SpecificCircleSettings.BandFunctionDifferenceConfig;
								if (config.Enable)
								{
									// Subtracts the limit of event eventNr+1 in the same band. If
									// that event is missing, the band's slot stays at zero.
									if (config.Reference == cytaRio.Shared.Inspectra.CurveData.DifferenceReference.NextEvent)
									{
										var nextEventResult = bandResult.GetEventResult(eventNr + 1);
										if (nextEventResult == null)
											continue;
										eventResultValue -= nextEventResult.Limit;
									}
									else if (config.Reference == cytaRio.Shared.Inspectra.CurveData.DifferenceReference.Teach)
									{
										// In Teach mode the band's reference max or average is
										// subtracted, depending on the calculation's setting. This
										// happens only when the band carries that reference and it
										// is flagged active.
										var c1 = (curve.ClientInfo as CircleClientInfo)?.CycleInfo as ITeachCalculationInformation;
										if (c1 != null)
										{
											var b = bandResult as ITeachBandresult;
											switch (c1.ReferenceForLimits)
											{
												case InspectraTeachReferenceForLimits.Max:
													if (b != null && b.ReferenceMaxActive)
													{
														eventResultValue -= b.ReferenceMax;
													}
													break;
												case InspectraTeachReferenceForLimits.Avg:
													if (b != null && b.ReferenceAvgActive)
													{
														eventResultValue -= b.ReferenceAvg;
													}
													break;
											}
										}
									}
								}
							}

							eventResults[i] = eventResultValue;
							// In band mode points are spaced by index: with 8 bands, index 3 sits
							// at 3·2π/8 = 3π/4. Otherwise the angle follows the band center in
							// samples: center 90 of 360 samples gives π/2.
							if (this.SpecificCircleSettings.DisplayBands)
								angles[i] = 2 * System.Math.PI / info.NumberOfBandsPerFullCycle * i;
							else
								angles[i] = 2 * System.Math.PI * bandResult.Center / info.NumberOfSamplesPerFullCycle;
						}
					}

					Color limitColor = GetLimitCurveColor(eventNr);
					var pen = manager.ResManager.ManagedPen(limitColor, 3);

					PaintValuesInternal(gfx, eventResults, angles, info.Direction, pen, false);
				}
			}
		}

		/// <summary>
		/// Below the offset, event numbers are alert (even) or alarm (odd). At or above it, they
		/// are lower (even) or upper (odd).
		/// </summary>
		private static Color GetLimitCurveColor(int eventNumber)
		{
			int offset = TeachEventNumbers.GetLowerUpperEventNumberOffset(true);

			if (eventNumber < offset)
			{
				if (eventNumber % 2 == 0)
					return AlertColor;
				else
					return AlarmColor;
			}
			else
			{
				if (eventNumber % 2 == 0)
					return LowerColor;
				else
					return UpperColor;
			}
		}

		private static readonly Color AlertColor = Color.FromArgb(255, 255, 188, 0);
		private static readonly Color AlarmColor = Color.FromArgb(255, 255, 0, 0);
		private static readonly Color LowerColor = Color.Green;
		private static readonly Color UpperColor = Color.Blue;

		/// <summary>
		/// Paint a white filled inner and outer circle
		/// </summary>
		private void PaintInnerOuterCircle(Graphics gfx)
		{
			// Radii are measured from the center value, as in PaintValuesInternal. The inner
			// circle is filled white, and the outer one is only outlined.
			PaintCircle(gfx, manager.AcManager.MainAxis.MinCircleValueToUse - manager.AcManager.MainAxis.CenterValueToUse, true);
			PaintCircle(gfx, manager.AcManager.MainAxis.MaxCircleValueToUse - manager.AcManager.MainAxis.CenterValueToUse, false);
		}

		private void PaintCircle(Graphics gfx, double v, bool bFill)
		{
			bool vert = manager.LayoutManager.BaseAlign == System.Windows.Forms.Orientation.Vertical;
			// A radius of zero or less draws nothing.
			if (v > 0)
			{
				// outer circle: border = max value
				int xMax = AxisValueScale.TransformToPixel(AxisValue.Flipped == vert ? v : -v);
				int yMax = AxisBaseScale.TransformToPixel(AxisBase.Flipped == vert ? -v : v);

				int xSizeMax = (int)System.Math.Round(System.Math.Abs(AxisBaseScale.TransformToContinuousPixel(v) - AxisBaseScale.TransformToContinuousPixel(-v)));
				int ySizeMax = (int)System.Math.Round(System.Math.Abs(AxisValueScale.TransformToContinuousPixel(v) - AxisValueScale.TransformToContinuousPixel(-v)));

				// A vertical layout takes x and width from the value scale and y and height from
				// the base scale. A horizontal layout swaps them.
				if (manager.LayoutManager.BaseAlign == System.Windows.Forms.Orientation.Vertical)
				{
					var rectMax = new Rectangle(xMax, yMax, ySizeMax, xSizeMax);

					if (bFill)
						gfx.FillEllipse(manager.ResManager.ManagedBrush(Color.White, false), rectMax);
					gfx.DrawEllipse(CirclePen, rectMax);
				}
				else
				{
					var rectMax = new Rectangle(yMax, xMax, xSizeMax, ySizeMax);
					
					if (bFill)
						gfx.FillEllipse(manager.ResManager.ManagedBrush(Color.White, false), rectMax);
					gfx.DrawEllipse(CirclePen, rectMax);
				}
			}
		}

		private void PaintValues(Graphics gfx, CirclePaintInfo info, int originalzIndex)
		{
			// Band display spaces values by band count and otherwise by samples per cycle. A count
			// of zero or less returns before the division. With 360 samples each index advances
			// π/180, and values beyond one cycle wrap past 2π.
			int nrSamplesFull = this.SpecificCircleSettings.DisplayBands ?
				info.NumberOfBandsPerFullCycle :
				info.NumberOfSamplesPerFullCycle;
			if (nrSamplesFull <= 0)
				return;
			double fullCircle = 2 * System.Math.PI;
			double factor = fullCircle / nrSamplesFull;

			double[] rotations = new double[info.ResampledValues.Length];
			for (int i = 0; i < info.ResampledValues.Length; i++)
			{
				rotations[i] = i * factor;
			}

			var p = GetMainPen(originalzIndex);

			PaintValuesInternal(gfx, info.ResampledValues, rotations, info.Direction, p, ImproveIsometricVisibility);
		}

		private void PaintValuesInternal(Graphics gfx, double[] values, double[] angles, PaintDirection direction, Pen p,
			bool bImproveIsometricVisibility)
		{
			// Nothing is drawn unless both arrays are non-empty and of equal length.
			if (values.Length == 0)
				return;

			if (values.Length != angles.Length)
				return;

			var points = new PointF[values.Length];
			double centerValue = manager.AcManager.MainAxis.CenterValueToUse;
			
			// The offset angle is given in degrees. Clockwise adds it to the quarter-turn start
			// and counterclockwise subtracts it, and the per-point angle is negated too, so the
			// two directions mirror each other.
			double offsetAngle = manager.LayoutManager.OffsetAngle / 180 * System.Math.PI;
			double baseRotation;
			if (direction == PaintDirection.Clockwise)
				baseRotation = System.Math.PI / 2 + offsetAngle;
			else
				baseRotation = System.Math.PI / 2 - offsetAngle;
			
			for (int i = 0; i < values.Length; i++)
			{
				// axis values
				double r = System.Math.Abs(values[i] - centerValue);
				
				double a = direction == PaintDirection.Clockwise ? angles[i] : -angles[i];
				double rotation = baseRotation + a;

				double xr = r * System.Math.Cos(rotation);	// unrotated position
				double yr = r * System.Math.Sin(rotation);

				// The base scale gives x and the value scale gives y, truncated to whole pixels.
				int x = AxisBaseScale.TransformToPixel(xr);
				int y = AxisValueScale.TransformToPixel(yr);

				points[i] = new PointF(x, y);
			}

			if (points.Length == 0)
				return;

			// Filling with the chart color before stroking covers whatever planes lie behind the
			// curve.
			if (bImproveIsometricVisibility)
				gfx.FillPolygon(GetChartBrush(), points);

			// An open polyline: the last point is not joined back to the first.
			gfx.DrawLines(p, points);
		}
	}
}
