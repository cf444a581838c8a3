using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using qualelia.Client.Data;

namespace qualelia.View.FFT
{
	/// <summary>
	/// Simple object used to hold tick info
	/// </summary>
	public class GenericTick
	{
		/// <summary>
		/// Location of the text, topleft
		/// </summary>
		public Point LabelLocation;
		/// <summary>
		/// Location of the true tick
		/// </summary>
		public Point TickLocation;
		/// <summary>
		/// Text of the label
		/// </summary>
		public string Text;
		/// <summary>
		/// If true only the grid lines will be drawn.
		/// The line to the label and the Text will not be drawn!
		/// </summary>
		public bool PaintGridHookOnly;
		/// <summary>
		/// The record number
		/// </summary>
		public int RecordNumber;
	}




	public class WaterfallAxisManager
	{
		/// <summary>
		/// Labels must be at least this many font heights apart vertically; closer ones are
		/// skipped.
		/// </summary>
		public const int VisiblityFactor = 2;
		private readonly AcManager acManager;
		private readonly LayoutManager layoutManager;
		private readonly Manager manager;
		private readonly List<GenericTick> ticks;
		private readonly ITimeSynchronizer timeSynchronizer;

		private Point startLocation;
		private Point endLocation;
		private Side side;
		private int planeWidth;
		private int planeHeight;
		public int CustomNumberOfPlanes;
        public double CustomTimeRangeMs;
        public double CustomSignalRange;

        public WaterfallAxisManager(Manager manager) {
			this.manager = manager;
			this.acManager = manager.AcManager;
			this.layoutManager = manager.LayoutManager;
			this.ticks = new List<GenericTick>();
			timeSynchronizer = this.manager.View.ViewHost3.TimeSynchronizer;
			// -1 means "no custom value", so the getters fall back to the configured manual
			// values.
			CustomNumberOfPlanes = -1;
			CustomTimeRangeMs = -1;
            CustomSignalRange = -1;
		}

		/// <summary>
		/// Reset the a manual scale
		/// </summary>
		/// <returns>True if a manual axis was ever set</returns>
		public bool ManualScale()
		{
			// Only the custom value of the current axis type is reset; the custom values of the
			// other types are kept.
			if (manager.AtManager.Axis.CurrentAxisTimeType == AxisTimeType.RecordNumber)
			{
				if (CustomNumberOfPlanes != -1)
				{
					CustomNumberOfPlanes = -1;
					return true;
				}
			}
			else if (manager.AtManager.Axis.CurrentAxisTimeType == AxisTimeType.TimeStamps)
			{
				if (CustomTimeRangeMs != -1)
				{
					CustomTimeRangeMs = -1;
					return true;
				}
			}
			else if(manager.AtManager.Axis.CurrentAxisTimeType == AxisTimeType.SortSignal)
			{
                if (CustomSignalRange != -1)
                {
                    CustomSignalRange = -1;
                    return true;
                }
            }

			return false;
		}

		/// <summary>
		/// True if we have a custom scale different from the specified number of planes
		/// </summary>
		public bool CanManualScale()
		{
			if (manager.AtManager.Axis.CurrentAxisTimeType == AxisTimeType.RecordNumber)
			{
				if (manager.AtManager.Axis.ManualNrPlanesAutomatic)
				{
					// A negative custom value means no custom scale is active, so the method
					// returns false.
					if (CustomNumberOfPlanes >= 0)
						return manager.LayoutManager.PlaneCountSetting != CustomNumberOfPlanes;
				}
				else
				{
					if (CustomNumberOfPlanes >= 0)
						return manager.AtManager.Axis.ManualNrPlanes != CustomNumberOfPlanes;
				}
			}
			else if (manager.AtManager.Axis.CurrentAxisTimeType == AxisTimeType.TimeStamps)
			{
				if (CustomTimeRangeMs >= 0)
					return CustomTimeRangeMs != manager.AtManager.Axis.ManualTimeRangeMs;
			}
			else if(manager.AtManager.Axis.CurrentAxisTimeType == AxisTimeType.SortSignal)
			{
                if (CustomSignalRange >= 0)
                    return CustomSignalRange != manager.AtManager.Axis.ManualSignalRange;
            }

			return false;
		}

		/// <summary>
		/// Sets the custom values based upon the number of planes (rec nr)/timestamp
		/// </summary>
		/// <returns>True if the custom value has changed</returns>
		public bool AutoScalePlanes()
		{
			if (manager.AtManager.Axis.CurrentAxisTimeType == AxisTimeType.RecordNumber)
			{
				return this.AutoScaleNumberOfPlanes();
			}
			else if (manager.AtManager.Axis.CurrentAxisTimeType == AxisTimeType.TimeStamps)
			{
				return this.AutoScaleTimeStamps();
			}
			else if (manager.AtManager.Axis.CurrentAxisTimeType == AxisTimeType.SortSignal)
			{
				return this.AutoScaleSortSignal();
			}

			return false;
		}

		/// <summary>
		/// Sets the custom values based upon the last sorting signal (start-end)
		/// </summary>
		/// <returns>True if the custom value has changed</returns>
		public bool AutoScaleSortSignal()
		{
			Curve curve = manager.AcManager.GetSynchronizationCurve();
			if (curve == null)
				return false;
			CurveData firstCurveData = curve.GetFrontCurveData();
			if (firstCurveData == null)
				return false;

			double firstValue = firstCurveData.GetAveragedValue(manager.LayoutManager.Settings.SortingSignalId);
			if (firstValue == double.MinValue)
				return false;


			// search for the outermost sorting signal value
			double minimumSortSignal = manager.LayoutManager.Settings.HighestPlaneInFront ? long.MaxValue : long.MinValue;

			// compare with other curves
			foreach (Curve otherCurve in manager.AcManager.Curves)
			{
				CurveData curveData = otherCurve.GetRearCurveData();
				if (curveData != null)
				{
					double velue = curveData.GetAveragedValue(manager.LayoutManager.Settings.SortingSignalId);
					if (velue != double.MinValue)
					{
						if (manager.LayoutManager.Settings.HighestPlaneInFront)
							minimumSortSignal = Math.Min(minimumSortSignal, velue);
						else
							minimumSortSignal = Math.Max(minimumSortSignal, velue);
					}
				}
			}

			if(minimumSortSignal == long.MaxValue || minimumSortSignal == long.MinValue)
			{
				return false;
			}

			double range = Math.Abs(minimumSortSignal - firstValue);

			//if there is only one record -> set custom value to 1% of firstValue otherwise plane will not be displayed
			if(range == 0) {
				range = firstValue/100;
			}
			if (range != CustomSignalRange)
			{
				CustomSignalRange = range;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Sets the custom values based upon the last timestamp (start-end)
		/// </summary>
		/// <returns>True if the custom value has changed</returns>
		public bool AutoScaleTimeStamps()
		{
			Curve curve = manager.AcManager.GetSynchronizationCurve();
			if (curve == null)
				return false;
			CurveData firstCurveData = curve.GetFrontCurveData();
			if (firstCurveData == null)
				return false;

			long firstStartTime = firstCurveData.CenterTime;

			// search for the lowest start time
			long lowestStartTime = manager.LayoutManager.OldestPlaneInFront ? -1 : long.MaxValue;

			// compare with other curves
			foreach (Curve otherCurve in manager.AcManager.Curves)
			{
				CurveData curveData = otherCurve.GetRearCurveData();
				if (curveData != null)
				{
					if (manager.LayoutManager.OldestPlaneInFront)
						lowestStartTime = Math.Max(lowestStartTime, curveData.CenterTime);
					else
						lowestStartTime = Math.Min(lowestStartTime, curveData.CenterTime);
				}
			}

			if(lowestStartTime < 0 || lowestStartTime == long.MaxValue)
			{
				return false;
			}

			// The tick difference is divided as a double, so the range keeps sub-millisecond
			// parts; 25,000 ticks gives 2.5 ms.
			double timeRange = (double)Math.Abs(lowestStartTime - firstStartTime) / TimeSpan.TicksPerMillisecond;

			if (timeRange != CustomTimeRangeMs)
			{
				CustomTimeRangeMs = timeRange;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Sets the custom values based upon the last number of planes
		/// </summary>
		/// <returns>True if the custom value has changed</returns>
		public bool AutoScaleNumberOfPlanes()
		{
			// The minimum is 2, so the record axis always spans at least two planes.
			int max = 2;
			foreach (Curve c in manager.AcManager.Curves)
			{
				max = Math.Max(max, c.GetNumberOfPaintedPlanes());
			}

			if (this.CustomNumberOfPlanes != max)
			{
				CustomNumberOfPlanes = max;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// The number of planes, either the custom nr or the repsective value from the resource manager
		/// </summary>
		public int GetNumberOfPlanes()
		{
			// The custom plane count applies only on the record number axis; the other axis types
			// use the configured counts.
			if (this.CustomNumberOfPlanes < 0 || manager.AtManager.Axis.CurrentAxisTimeType != AxisTimeType.RecordNumber)
			{
				if (!manager.AtManager.Axis.ManualNrPlanesAutomatic && manager.AtManager.Axis.CurrentAxisTimeType == AxisTimeType.RecordNumber)
					return manager.AtManager.Axis.ManualNrPlanes;
				else
					return manager.LayoutManager.PlaneCountSetting;
			}
			else
			{
				return this.CustomNumberOfPlanes;
			}
		}

		/// <summary>
		/// The time range in ms, either the custom value or the manual time range
		/// </summary>
		private double GetTimeRange()
		{
			if (this.CustomTimeRangeMs < 0)
			{
				return manager.AtManager.ManualTimeRangeMs;
			}
			else
			{
				return this.CustomTimeRangeMs;
			}
		}

        /// <summary>
        /// The signal range, either the custom value or the manual signal range
        /// </summary>
        private double GetSignalRange()
        {
            if (this.CustomSignalRange < 0)
            {
                return manager.AtManager.Axis.ManualSignalRange;
            }
            else
            {
                return this.CustomSignalRange;
            }
        }

        /// <summary>
		/// The absolute difference between both y locations
		/// </summary>
		public int AvailableHeight { get { return Math.Abs(startLocation.Y - endLocation.Y); } }

		/// <summary>
		/// The absolute differnece between both x locations
		/// </summary>
		public int AvailableWidth { get { return Math.Abs(startLocation.X - endLocation.X); } }

		/// <summary>
		/// The distance in pixels between two planes
		/// </summary>
		public double VerticalDistanceBetweenPlanes { get { return Math.Abs(layoutManager.GetPlaneOffset().Height); } }

		/// <summary>
		/// True if the plane offset points upwards due to the perspective
		/// </summary>
		public bool SwapVerticalDueToPerspective { get { return layoutManager.GetPlaneOffset().Height < 0; } }

		/// <summary>
		/// The tangent of the axis
		/// </summary>
		public double Tan { get { var width = AvailableWidth ; return width == 0 ? 0 : (double)this.AvailableHeight / (double)width; } }

		/// <summary>
		/// Locations must be set before the ticks, because GetLocation interpolates between them.
		/// </summary>
		public void Update()
		{
			this.UpdateLocation();
			this.UpdateTicks();
		}

		/// <summary>
		/// Updates the two end locations from the chart
		/// </summary>
		public void UpdateLocation()
		{
			GraphChart chart = manager.Chart as GraphChart;
			if (chart == null)
				return;

			chart.GetWaterfallAxisLocations(out startLocation, out endLocation, out side);

			// sizes
			Size size = layoutManager.PlaneSize - new Size(1, 1);
			planeWidth = size.Width;
			planeHeight = size.Height;
		}

		/// <summary>
		/// Computes all the ticks
		/// </summary>
		public void UpdateTicks()
		{
			ticks.Clear();

			// must enough planes
			if (layoutManager.PlaneCount <= 1)
				return;

			// get a non null curve
			Curve syncCurve = acManager.GetSynchronizationCurve();
			if (syncCurve == null)
				return;


			int fontHeight = manager.GetResourceSettings().scaledFontAxis.ActualFont.Height;
			// With a 13 px font, labels closer than 26 px to the last kept label are skipped.
			double minimumFreeGraphSpace = VisiblityFactor * fontHeight;

			int selectedRecord = acManager.SelectedRecord;
			bool foundText = false;

			// keep track of consistency
			int lastY = -1;

			// iterate through all planes 
			// if too low/high ignore it
			Point labelPoint;
			Point tickPoint;
			// Planes are walked from the back to the front; the spacing check compares each label
			// with the last kept one, so earlier back planes take priority.
			for (int i = layoutManager.PlaneCountSetting - 1; i >= 0; i--)
			{
				// get location
				bool success = this.GetLocation(i, fontHeight, out labelPoint, out tickPoint);
				if (!success)
					continue;

				// check for overlap wrt min space
				if (lastY >= 0 && Math.Abs(lastY - labelPoint.Y) < minimumFreeGraphSpace)
					continue;

				// lastY is recorded before the data check, so a plane without data still blocks
				// its neighbours' labels.
				lastY = labelPoint.Y;

				// get the data
				CurveData curveData = syncCurve.GetCurveData(i);
				if (curveData == null)
				{
					continue;
				}

				GenericTick tick = new GenericTick();

				if (manager.LayoutManager.Settings.SortingBasedOnSignal)
				{
					double ss = curveData.GetAveragedValue(manager.LayoutManager.Settings.SortingSignalId);

					if (ss == double.MinValue)
					{
						tick.Text = string.Empty;
					}
					else
					{
						tick.Text = ScaleDouble.FormatStandard(ss, 6);
					}
				}
				else
				{
					long x = curveData.CenterTime;

					tick.Text = this.ConvertToTime(x);
				}

				tick.LabelLocation = labelPoint;
				tick.TickLocation = tickPoint;
				tick.RecordNumber = i;
				this.ticks.Add(tick);

				if (i == selectedRecord)
					foundText = true;
				continue;
			}

			// create an acknowledgement for a clipped tick of the current plane
			Point acTick;
			// If the selected plane got no label, because of spacing or a missing curve, it still
			// gets a grid hook so it stays marked.
			if (!foundText && this.GetLocation(selectedRecord, fontHeight, out acTick, out tickPoint))
			{
				GenericTick tick = new GenericTick();

				tick.TickLocation = tickPoint;
				tick.PaintGridHookOnly = true;
				tick.RecordNumber = selectedRecord;
				this.ticks.Add(tick);
			}
		}

		/// <summary>
		/// Get the location of a planes label and tick
		/// Returns false if not in range
		/// </summary>
		private bool GetLocation(int recordNumber, int fontHeight, out Point labelLocation, out Point tickLocation)
		{
			// A negative fraction means the plane lies outside the axis range.
			double fraction = GetPlaneOffsetFraction(recordNumber);
			if (fraction < 0)
			{
				labelLocation = Point.Empty;
				tickLocation = Point.Empty;
				return false;
			}

			// A fraction of 1 lands on startLocation and 0 on endLocation; 0.25 lies three
			// quarters of the way toward the start.
			double xEnd = startLocation.X * fraction + endLocation.X * (1 - fraction);
			double yEnd = startLocation.Y * fraction + endLocation.Y * (1 - fraction);

			tickLocation = new Point((int)Math.Round(xEnd), (int)Math.Round(yEnd));
			labelLocation = tickLocation;

			// A flat axis would divide by zero below; tickLocation is still set, but the plane is
			// reported as not placeable.
			if (Tan == 0)
				return false;

			// compute the offset for tick -> label
			int TanningOffset = (int)Math.Ceiling(fontHeight + fontHeight / Tan);
			if (side == Side.Right)
				labelLocation.X += TanningOffset;
			else
				labelLocation.X -= TanningOffset;

			if (!SwapVerticalDueToPerspective)
			{
				labelLocation.Y -= fontHeight;

				// if we are above the graph - move it back down with us
				if (labelLocation.Y < 0)
					labelLocation.Y = 0;
			}

			return true;
		}

		/// <summary>
		/// Converts a sample time to the time in seconds.
		/// </summary>
		private string ConvertToTime(long x) {
			return ConvertToTime(this.timeSynchronizer, x);
		}
		public static string ConvertToTime(ITimeSynchronizer timeSynchronizer, long x) {
			long ticks = timeSynchronizer.SampleToSystem(x);
			DateTime time;
			// DateTime throws on ticks outside its range, so those values fall back to tick 0 for
			// display.
			if (ticks >= DateTime.MinValue.Ticks && ticks <= DateTime.MaxValue.Ticks) {
				time = new DateTime(ticks);
			}
			else {
				//invalid tick count
				time = new DateTime(0, DateTimeKind.Unspecified);
			}
			return time.ToLongTimeString();
		}

		/// <summary>
		/// Tests whether we can draw the specified location
		/// </summary>
		private bool IsPaintable(SizeF measuredSize, Point labelLocation) {
			float width = measuredSize.Width;

			if (side == Side.Right)
			{
				int comparisonPoint = (int)Math.Round(labelLocation.X + width);
				if (comparisonPoint > this.endLocation.X)
					return false;
			}
			else
			{
				int comparisonPoint = (int)Math.Round(labelLocation.X - width);
				if (comparisonPoint < this.endLocation.X)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Paints the waterfall axis.
		/// </summary>
		public void Paint(Graphics gfx, bool lightMode)
		{
			if (ticks.Count == 0)
				return;

			ResourceManager manager = this.manager.GetResourceManager();
			ResourceSettings settings = this.manager.GetResourceSettings();

			Color foreColor = settings.foreColor;

			System.Drawing.Font font = settings.scaledFontAxis.ActualFont;
			Brush brush = manager.ManagedBrush(foreColor);
			Pen pen = manager.ManagedPen(foreColor);
			Pen gridPen = this.manager.ResourceManager.ManagedPen(this.manager.Res.gridColor);

			// All labels share the first tick's horizontal offset, which holds because GetLocation
			// gives the same offset for every label.
			int onlyHorizontalOffset = Math.Abs(ticks[0].LabelLocation.X - ticks[0].TickLocation.X);

			int selectedRecord = this.acManager.SelectedRecord;

			// paint all tick lines
			foreach (GenericTick tick in this.ticks)
			{
				Point tickStart = tick.TickLocation;
				Point tickEnd = tick.TickLocation;

				if (this.side == Side.Right)
					tickEnd.X -= this.planeWidth;
				else
					tickEnd.X += this.planeWidth;

				Point tickBackEnd = tickEnd;
				if (!SwapVerticalDueToPerspective)
					tickBackEnd.Y -= this.planeHeight;
				else
					tickBackEnd.Y += this.planeHeight;

				if (tick.RecordNumber == selectedRecord)
				{
					// The pen is shared and managed, so the widening must be undone below for
					// every tick that got it.
					gridPen.Width += 2;
				}

				if (!lightMode)
				{
					gfx.DrawLine(gridPen, tickEnd, tickBackEnd);
					gfx.DrawLine(gridPen, tickEnd, tickStart);
				}

				int x = onlyHorizontalOffset;

				Point tickLabelEnd=Point.Empty;
				if (side == Side.Right)
					tickLabelEnd = new Point(tick.TickLocation.X + x, tick.TickLocation.Y);
				else
					tickLabelEnd = new Point(tick.TickLocation.X - x, tick.TickLocation.Y);

				if (!tick.PaintGridHookOnly)
					gfx.DrawLine(gridPen, tick.TickLocation, tickLabelEnd);

				if (tick.RecordNumber == selectedRecord)
				{
					gridPen.Width -= 2;
				}
			}

			// paint all text
			foreach (GenericTick tick in ticks)
			{
				// skip ticks here
				if (tick.PaintGridHookOnly)
					continue;

				// measure the string
				SizeF measure = gfx.MeasureString(tick.Text, font);

				Point labelLocation = tick.LabelLocation;
				if (this.side == Side.Right)
					labelLocation.X -= (int)Math.Ceiling(measure.Width);

				// skip painting if we cant draw you
				if (!IsPaintable(measure, labelLocation))
					continue;

				gfx.DrawString(tick.Text, font, brush, labelLocation);
			}
			return;
		}

		/// <summary>
		/// The fraction t from 0 (first plane) to 1 (last plane)
		/// such that a plane B = t * LastPlaneInFront + (1 - t) * FirstPlaneInFront
		/// For nr of planes mode the fraction linearly decreases
		/// For timestamp mode it is a piecewise linear fraction that is put between [0, 1]
		/// </summary>
		public double GetPlaneOffsetFraction(int recordNumber)
		{
			// first obtain two curve data
			Curve syncCurve = acManager.GetSynchronizationCurve();
			if (syncCurve == null)
				return -1;

			CurveData curveDataBack = syncCurve.GetCurveData(recordNumber);
			if (curveDataBack == null)
				return -1;

			if (manager.AtManager.Axis.CurrentAxisTimeType == AxisTimeType.RecordNumber)
			{
				// On the record axis the fraction grows with the record number and may go past 1
				// or below 0. Negative values are treated as out of range.
				int diff = recordNumber - this.manager.LayoutManager.FirstRecord;
				if (this.manager.LayoutManager.PlaneCount <= 1)
					return 1;
				else
					return (double)diff / (manager.LayoutManager.PlaneCount - 1);
			}
			if (manager.AtManager.Axis.CurrentAxisTimeType == AxisTimeType.TimeStamps)
			{
				// the two times
				long commonStartTime = manager.AtManager.GetFrontCenterTimestamp();
				long incomingStartTime = curveDataBack.CenterTime;

				// input the times between 0 and this value
				long clippingRange = (long)(this.GetTimeRange() * TimeSpan.TicksPerMillisecond);

				if (clippingRange == 0)
					return -1;

				long fractionDifference;
				if (manager.LayoutManager.Settings.OldestPlaneInFront)
					fractionDifference = incomingStartTime - commonStartTime;
				else
					fractionDifference = commonStartTime - incomingStartTime;

				if (fractionDifference < 0)
					return -1;

				if (fractionDifference > clippingRange)
					return -1;

				// Front planes get 1 and planes at the edge of the range get 0; planes outside the
				// range are rejected.
				return 1 - (double)fractionDifference / clippingRange;
			}
			if (manager.AtManager.Axis.CurrentAxisTimeType == AxisTimeType.SortSignal)
			{

				// The front curve data is not checked for null here, unlike in
				// AutoScaleSortSignal.
				CurveData curveDataFront = syncCurve.GetFrontCurveData();
				string sortingSignal = manager.LayoutManager.Settings.SortingSignalId;

				double valueFront = curveDataFront.GetAveragedValue(sortingSignal);
				if (valueFront == double.MinValue)
					return -1;


				double valueIncoming = curveDataBack.GetAveragedValue(sortingSignal);
				if (valueIncoming == double.MinValue)
					return -1;

				double clippingRange = this.GetSignalRange();
				if (clippingRange == 0)
					return -1;

				double fractionDifference;
				if (manager.LayoutManager.Settings.HighestPlaneInFront)
					fractionDifference = valueFront - valueIncoming;
				else
					fractionDifference = valueIncoming - valueFront;

				if (fractionDifference < 0)
					return -1;

				if (fractionDifference > clippingRange)
					return -1;

				return 1 - fractionDifference / clippingRange;
			}
			return -1;
		}
	}
}
