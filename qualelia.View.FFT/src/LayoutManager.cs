using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.Utility;
using qualelia.View.Utility;
using System.Windows.Forms;
using System.Linq;

namespace qualelia.View.FFT
{
	#region LayoutManager

	/// <summary>
	/// The LayoutManager manages the layout of the chart area of the view. It has
	/// a dependency on the Manager and makes direct changes to the chart of the view.
	/// </summary>
	public class LayoutManager
	{
		public LayoutManager(Manager manager)
		{
			this.Manager = manager;
			this.Settings = new LayoutSettings(manager.View.Mode);
		}

		/// <summary>
		/// Releases the provider reference to the sorting signal, but only if one was added.
		/// </summary>
		public void Dispose()
		{
			if (sortingSignalChannelInfo != null)
			{
				string[] references = new string[] { Settings.SortingSignalId };
				Manager.View.Provider.RemoveReferences(references);
				sortingSignalChannelInfo = null;
				sortingSignalDataRetriever = null;
			}
		}

		#region Public Properties

		public LayoutSettings Settings { get; private set; }
		/// <summary>
		/// Creates an un-syncronized clone of the layout settings.
		/// </summary>
		/// <returns></returns>
		public LayoutSettings CreateSettings()
		{
			return Settings.Clone();
		}

		public Manager Manager { get; }

		/// <summary>
		/// The current layout mode.
		/// </summary>
		public LayoutMode LayoutMode => Settings.LayoutMode;

		/// <summary>
		/// The oldest or highest record in the buffer is shown on the top plane
		/// if true, otherwise the newest or lowest record is shown on the top
		/// plane.
		/// </summary>
		public bool OldestPlaneInFront => Settings.OldestPlaneInFront;

		public bool MainWindowInvisible
		{
			set { Settings.mainWindowInvisible = value; }
			get { return Settings.mainWindowInvisible; }
		}
		public bool ShowCloseButtons => Settings.showCloseButtons;

		public bool ApplyBaseAlignmentToValueAxis => LayoutMode == LayoutMode.Contour && Settings.bApplyBaseAlignmentToValueAxis;

		public Orientation BaseAlign => Settings.baseAlign;
		public Orientation ValueAlign => Settings.ValueAlign;
		public bool BaseFlipped => Settings.baseFlipped;
		public bool ValueFlipped => Settings.valueFlipped;
		public bool HorFlipped => BaseAlign == Orientation.Vertical ? Settings.valueFlipped : Settings.baseFlipped;
		public bool VerFlipped => BaseAlign == Orientation.Vertical ? Settings.baseFlipped : Settings.valueFlipped;

		/// <summary>
		/// The number of individual planes to be shown.
		/// </summary>
		public int PlaneCount
		{
			get
			{
				// A single plane in FFT mode or when the axis managers do not exist yet; the axis
				// managers are used further down.
				if (LayoutMode == LayoutMode.FFT || Manager.AtManager == null || Manager.WaterfallAxisManager == null)
					return 1;
				if (LayoutMode == LayoutMode.Waterfall)
					return Math.Max(2, Math.Min(Settings.planeCount, Manager.WaterfallAxisManager.GetNumberOfPlanes()));
				return PlaneCountSetting;
			}
		}
		/// <summary>
		/// The setting of the number of individual planes to be shown.
		/// </summary>
		public int PlaneCountSetting => Settings.planeCount;
		/// <summary>
		/// The number of the first record to be shown.
		/// </summary>
		public int FirstRecord
		{
			get
			{
				// In FFT mode only the newest record is shown, the one at index PlaneCountSetting
				// - 1.
				if (LayoutMode == LayoutMode.FFT || Manager.AtManager == null)
					return PlaneCountSetting - 1;
				// The visible planes are the last PlaneCount records of a buffer with
				// PlaneCountSetting records.
				return PlaneCountSetting - PlaneCount;
			}
		}
		/// <summary>
		/// The number of the last record to be shown.
		/// </summary>
		public int LastRecord => PlaneCountSetting - 1;

		public Size PlaneSize => planeSize;

		#endregion

		#region Auxiliary properties

		public bool Contour => LayoutMode == LayoutMode.Contour;
		public bool IsContourTimeAxisFlipped
		{
			get
			{
				// Contour time axis direction: the user flip setting reverses the direction
				// implied by the plane numbering.
				if (Settings.timeFlipped)
					return !ReversedVisiblePlanenumbers;
				else
					return ReversedVisiblePlanenumbers;
			}
		}
		/// <summary>
		/// A back plane centre in the upper half puts the perspective-dependent axes at the bottom
		/// or right; otherwise at the top or left.
		/// </summary>
		public Position PerspHorPos =>
			Settings.CurrentPerspective.FctBackPlaneCenterV < 0.5
				? Position.BottomRight
				: Position.TopLeft;
		public Position PerspVerPos =>
			Settings.CurrentPerspective.FctBackPlaneCenterH < 0.5
				? Position.BottomRight
				: Position.TopLeft;

		/// <summary>
		/// Gets the position of the base axis; the prefered position is ignored
		/// when plane count is bigger than 1.
		/// </summary>
		/// <param name="prefPos">The prefered position of the base axis.</param>
		/// <returns>The actual position of the base axis.</returns>
		public Position GetBasePos(Position prefPos)
		{
			if (PlaneCount <= 1 || LayoutMode == LayoutMode.Contour)
				return prefPos;
			if (BaseAlign == Orientation.Vertical)
				return PerspVerPos;
			else
				return PerspHorPos;
		}
		/// <summary>
		/// Gets the position of the value axis. The prefered position is ignored
		/// when plane count is bigger than 1.
		/// </summary>
		/// <param name="prefPos">The prefered position of the value axis.</param>
		/// <returns>The actual position of the value axis.</returns>
		public Position GetValuePos(Position prefPos)
		{
			if (PlaneCount <= 1 || LayoutMode == LayoutMode.Contour)
				return prefPos;
			if (BaseAlign == Orientation.Vertical)
				return PerspHorPos;
			else
				return PerspVerPos;
		}

		/// <summary>
		/// The horizontal tick list independently of the base alignment. For
		/// vertical base alignment the value axis is used as horizontal axis.
		/// </summary>
		public DoubleTickList HorTickList
			=> BaseAlign == Orientation.Horizontal
				? Manager.AbManager.TickList
				: GetFirstNotHiddenAxisValue().Layout.TickList;
		/// <summary>
		/// The vertical tick list independently of the base alignment. For
		/// vertical base alignment the value axis is used as vertical axis.
		/// </summary>
		public DoubleTickList VerTickList => BaseAlign == Orientation.Horizontal
			? GetFirstNotHiddenAxisValue().Layout.TickList
			: Manager.AbManager.TickList;

		/// <summary>
		/// Gets the first value axis that is not hidden.
		/// </summary>
		/// <returns>The first value axis that is not hidden.</returns>
		public AxisValue GetFirstNotHiddenAxisValue()
		{
			for (int i = 0; i < Manager.AcManager.ValueAxes.Count; ++i)
			{
				AxisValue axis = Manager.AcManager.ValueAxes[i];
				if (!axis.Hidden)
					return axis;
			}
			return null;
		}

		/// <summary>
		/// (Waterfall attributes)
		/// The Point that defines the back plane together with BackPlaneCenter.
		/// </summary>
		public Point BackPlaneOrigin => backPlaneOrigin;
		/// <summary>
		/// (Waterfall attributes)
		/// The Point that defines the back plane together with BackPlaneOrigin.
		/// </summary>
		public Point BackPlaneCenter => backPlaneCenter;

		/// <summary>
		/// The offset for the record number of the record to be displayed at
		/// the top plane.
		/// </summary>
		public Size GetPlaneOffset(int recordNumber)
		{
			if (PlaneCount <= 1 || Contour)
				return Size.Empty;
			if (recordNumber < FirstRecord || recordNumber > LastRecord)
				return Size.Empty;
			double fraction = Manager.WaterfallAxisManager.GetPlaneOffsetFraction(recordNumber);
			if (fraction < 0)
			{
				if (recordNumber == LastRecord)
					fraction = 1.0;
				else
					fraction = 0.0;
			}
			// Offset from the back plane origin, scaled by the record's fraction of the full
			// front-to-back distance, which is (PlaneCount - 1) steps.
			float xOff = (float)(planeOffset.Width  * (PlaneCount - 1) * fraction);
			float yOff = (float)(planeOffset.Height * (PlaneCount - 1) * fraction);
			return Size.Round(new SizeF(backPlaneOrigin.X + xOff, backPlaneOrigin.Y + yOff));
		}
		/// <summary>
		/// The offset for the record number of the foremost record to be
		/// displayed.
		/// </summary>
		public Size FrontPlaneOffset
		{
			get
			{
				if (LayoutMode == LayoutMode.FFT || Contour)
					return Size.Empty;
				return GetPlaneOffset(PlaneCountSetting - 1);
			}
		}
		/// <summary>
		/// The offset for the record number of the foremost record to be
		/// displayed.
		/// </summary>
		public SizeF GetPlaneOffset()
		{
			return planeOffset;
		}

		/// <summary>
		/// The bounds for the foremost record to be displayed.
		/// </summary>
		public Rectangle FrontPlaneBounds => new Rectangle(Point.Empty + FrontPlaneOffset, planeSize);

		#endregion

		#region Perspective

		static readonly Size MinPlanePixSize = new Size(20, 20);

		private qualelia.Client.Data.IChannelInfo2 sortingSignalChannelInfo;
		private IDataRetriever sortingSignalDataRetriever;

		private Size planeSize;
		private SizeF planeOffset;
		private Point backPlaneCenter;
		private Point backPlaneOrigin;

		public PerspectiveSettings CurrentPerspective => Settings.CurrentPerspective;
		public List<PerspectiveSettings> PerspectiveList => Settings.PerspectiveList;

		public static PerspectiveSettings GetDefaultPerspective(FFTView.ViewMode mode)
		{
			return new PerspectiveSettings(mode)
			{
				perspectiveType =PerspectiveType.Default
			};
		}
		public static PerspectiveSettings GetFrontPerspective(FFTView.ViewMode mode)
		{
			return new PerspectiveSettings(mode)
			{
				perspectiveType = PerspectiveType.Front,
				fctBackPlaneCenterH = 0.499999,
				FctBackPlaneCenterV = 0.499999
			};
		}

		#endregion

		#region Wireframe (SetBackPlaneCenter)

		public void SetBackPlaneCenter(Point pChart)
		{
			if (PlaneCount > 1)
			{
				Size chartSize = Manager.Chart.Size;
				// The centre is kept at least half the minimum plane size away from each edge, so
				// a plane stays at least 20x20 pixels.
				int minWidth  = MinPlanePixSize.Width  / 2;
				int minHeight = MinPlanePixSize.Height / 2;
				pChart.X = Math.Min(chartSize.Width  - minWidth,  Math.Max(minWidth,  pChart.X));
				pChart.Y = Math.Min(chartSize.Height - minHeight, Math.Max(minHeight, pChart.Y));
				// Stored as a fraction of the chart size, so the perspective carries over when the
				// chart is resized.
				Settings.CurrentPerspective.FctBackPlaneCenterH = (double)pChart.X / (double)chartSize.Width;
				Settings.CurrentPerspective.FctBackPlaneCenterV = (double)pChart.Y / (double)chartSize.Height;
				UpdateHorPlaneData(chartSize.Width);
				UpdateVertPlaneData(chartSize.Height);
				Manager.UpdateAxisPositions();
			}
		}

		/// <summary>
		/// Moves the back plane centre along the axis across the base direction only; the other
		/// factor is fixed at 0.5, which centres the planes on that axis.
		/// </summary>
		public void SetBackPlaneCenterOneDegreeOfFreedom(int value)
		{
			if (PlaneCount > 1)
			{
				Size chartSize = Manager.Chart.Size;
				int minWidth  = MinPlanePixSize.Width  / 2;
				int minHeight = MinPlanePixSize.Height / 2;
				if (BaseAlign == Orientation.Horizontal)
				{
					value = Math.Min(chartSize.Height - minHeight, Math.Max(minHeight, value));
					Settings.CurrentPerspective.FctBackPlaneCenterV = (double)value / (double)chartSize.Height;
					Settings.CurrentPerspective.FctBackPlaneCenterH = 0.5;
				}
				else
				{
					value = Math.Min(chartSize.Width - minWidth, Math.Max(minWidth, value));
					Settings.CurrentPerspective.FctBackPlaneCenterV = 0.5;
					Settings.CurrentPerspective.FctBackPlaneCenterH = (double)value / (double)chartSize.Width;
				}
				UpdateHorPlaneData(chartSize.Width);
				UpdateVertPlaneData(chartSize.Height);
				Manager.UpdateAxisPositions();
			}
		}

		/// <summary>
		/// Builds the largest plane that can be centred on the back plane centre and still fit in
		/// the width. Planes are spread evenly so the front plane reaches the opposite edge.
		/// Example: width 400, factor 0.25 gives centre 100, dist 100, plane width 200, origin 0
		/// and an offset of 200/(n-1) towards the right.
		/// </summary>
		private void UpdateHorPlaneData(int width)
		{
			if (PlaneCount > 1)
			{
				backPlaneCenter.X = (int)(width * Settings.CurrentPerspective.FctBackPlaneCenterH);
				int dist = Math.Min(backPlaneCenter.X, width - backPlaneCenter.X);
				backPlaneOrigin.X = backPlaneCenter.X - dist;
				planeSize.Width = dist * 2;
				// The sign points the offset away from the back plane centre: positive when the
				// centre lies in the left half. PlaneCount is above 1 here, so the division cannot
				// be by zero.
				planeOffset.Width = (float)(width - planeSize.Width) / (PlaneCount - 1) * (Settings.CurrentPerspective.FctBackPlaneCenterH < 0.5 ? 1 : -1);
			}
			else
			{
				planeSize.Width = width;
				planeOffset.Width = 0;
				backPlaneOrigin.X = 0;
			}
		}

		/// <summary>
		/// Same as the horizontal case for the height. Example: height 300, factor 0.8 gives centre
		/// 240, dist 60, plane height 120, origin 180 and a negative offset of 180/(n-1).
		/// </summary>
		private void UpdateVertPlaneData(int height)
		{
			if (PlaneCount > 1)
			{
				backPlaneCenter.Y = (int)(height * Settings.CurrentPerspective.FctBackPlaneCenterV);
				int dist = Math.Min(backPlaneCenter.Y, height - backPlaneCenter.Y);
				backPlaneOrigin.Y = backPlaneCenter.Y - dist;
				planeSize.Height = dist * 2;
				planeOffset.Height = (float)(height - planeSize.Height) / (PlaneCount - 1) * (Settings.CurrentPerspective.FctBackPlaneCenterV < 0.5 ? 1 : -1);
			}
			else
			{
				planeSize.Height = height;
				planeOffset.Height = 0;
				backPlaneOrigin.Y = 0;
			}
		}

		#endregion

		#region Layout

		private const int SideSpace = 2;

		private int oldTotalLeftWidth;

		/// <summary>
		/// This method should be called from a control's OnPaint event because
		/// it creates a Graphics object from the right control.
		/// </summary>
		public void DoLayoutNonRecursive()
		{
			using (Graphics gfx = Manager.View.CreateGraphics())
				InternalLayout(gfx, true, true, null);
		}

		/// <summary>
		/// This method should be called from a control's OnPaint event because
		/// it creates a Graphics object from the right control.
		/// </summary>
		/// <param name="iManagersAlsoHavingNewLayout">Output. The managers also having a new layout</param>
		public void DoLayout(HashSet<IGraphManager> iManagersAlsoHavingNewLayout)
		{
			using (Graphics gfx = Manager.View.CreateGraphics())
				InternalLayout(gfx, true, true, iManagersAlsoHavingNewLayout);
		}

		/// <summary>
		/// This method is used for onsize events of the view.
		/// <param name="iManagersAlsoHavingNewLayout">Output. The managers also having a new layout</param>
		/// </summary>
		public void DoLayout(Graphics gfx, HashSet<IGraphManager> iManagersAlsoHavingNewLayout)
		{
			InternalLayout(gfx, true, true, iManagersAlsoHavingNewLayout);
		}

		/// <summary>
		/// This method is used to scale the value axes vertically or horizontally.
		/// </summary>
		public void DoLayout(Graphics gfx, Orientation calcAlign,
			HashSet<IGraphManager> iManagersAlsoHavingNewLayout)
		{
			InternalLayout(gfx, calcAlign == Orientation.Horizontal,
				calcAlign == Orientation.Vertical, iManagersAlsoHavingNewLayout);
		}

		/// <summary>
		/// This method performs the layout.
		/// </summary>
		/// <param name="gfx">The graph object for layout.</param>
		/// <param name="calcHor">User decides about the horizontal calculation.</param>
		/// <param name="calcVert">User decides about the vertical calculation.</param>
		private void InternalLayout(Graphics gfx, bool calcHor, bool calcVert,
			HashSet<IGraphManager> iManagersAlsoHavingNewLayout)
		{
			if (Manager.LayoutManager.MainWindowInvisible)
				return;

			bool bReceivers = iManagersAlsoHavingNewLayout != null;

			Rectangle bounds = Manager.Bounds;
			int xTop = bounds.Top + SideSpace;
			int yBeg = bounds.Left + SideSpace;
			int yEnd = bounds.Right - SideSpace;
			int xBot = bounds.Bottom - SideSpace;

			List<Axis> topAxes = Manager.TopAxesNotHidden;
			List<Axis> leftAxes = Manager.LeftAxesNotHidden;
			List<Axis> rightAxes = Manager.RightAxesNotHidden;
			List<Axis> bottomAxes = Manager.BottomAxesNotHidden;

			// Layout horizontal axes
			int xPixTopAv = xTop;
			foreach (Axis axis in topAxes.FindAll(ax => ax.Control.Visible))
				xPixTopAv += Manager.HorAxisHeight(gfx, axis.Layout.GetAdditionalWidth());
			int xPixBottomAv = xBot;
			foreach (Axis axis in bottomAxes.FindAll(ax => ax.Control.Visible))
				xPixBottomAv -= Manager.HorAxisHeight(gfx, axis.Layout.GetAdditionalWidth());

			// The vertical plane data has to be computed before the axes are sized, because in
			// waterfall mode the axis span is cut down to a single plane's height.
			UpdateVertPlaneData(xPixBottomAv - xPixTopAv);
			if (PlaneCount > 1 && LayoutMode == LayoutMode.Waterfall)
			{
				// The back plane centre decides which end of the span the front plane sits at:
				// above the middle, the plane is pinned to the bottom edge; otherwise to the top
				// edge.
				if (Settings.CurrentPerspective.FctBackPlaneCenterV < 0.5)
					xPixTopAv = xPixBottomAv - planeSize.Height;
				else
					xPixBottomAv = xPixTopAv + planeSize.Height;
			}

			// Layout vertical axes
			if (BaseAlign == Orientation.Vertical && calcVert)
			{
				Axis axis = Manager.AbManager.TickAxis;
				axis.Control.Bounds = new Rectangle(
						axis.Control.Left, xPixTopAv, axis.Control.Width, xPixBottomAv - xPixTopAv);
				axis.CurrentScale.UpdatePixelRatio(axis.Control.PixelMin, axis.Control.PixelMax);
				Manager.AbManager.UpdateTickList();
			}

			foreach (Axis axis in leftAxes)
			{
				axis.Control.Height = xPixBottomAv - xPixTopAv;
				if (calcVert)
				{
					axis.CurrentScale.UpdatePixelRatio(axis.Control.PixelMin, axis.Control.PixelMax);
					axis.Layout.DoLayout(gfx);
				}
			}

			// now check if there is additionally required space at the left side
			int requiredLeftWidth = GetTotalRequiredLeftWidth();

			var otherSidesWidth = Manager.View.GetLeftWidthOfOtherManagers(Manager);

			// Starts at -Int32.MaxValue so that with no other graphs the maximum stays below any
			// real width and has no effect on totalLeftWidth.
			int sidesMaxWidth = -Int32.MaxValue;
			foreach (IGraphManager m in otherSidesWidth.Keys)
			{
				if (otherSidesWidth[m] > sidesMaxWidth)
					sidesMaxWidth = otherSidesWidth[m];
			}
			// With no other graphs this stays Int32.MaxValue, so the re-layout block below is
			// skipped.
			int sidesMinWidth = Int32.MaxValue;
			foreach (IGraphManager m in otherSidesWidth.Keys)
			{
				if (otherSidesWidth[m] < sidesMinWidth)
					sidesMinWidth = otherSidesWidth[m];
			}

			// The left width only grows here: it is the maximum of the previous layout, this
			// graph's own need and the widest other graph. ResetLeftWidth or
			// SetTotalLeftWidthInLastLayout are the only ways to shrink it again. Example: own
			// need 60, others 72 and 65, previous 70 gives 72 and an extra 12 pixels of left
			// padding.
			int totalLeftWidth = Math.Max(oldTotalLeftWidth, Math.Max(requiredLeftWidth, sidesMaxWidth));
			int leftAdditionalWidth = Math.Max(0, totalLeftWidth - requiredLeftWidth);

			yBeg += leftAdditionalWidth;

			foreach (Axis axis in leftAxes)
			{
				axis.Control.Location = new Point(yBeg, xPixTopAv);
				if (axis.Control.Visible)
					yBeg += axis.Control.Width;
			}
			foreach (Axis axis in rightAxes)
			{
				axis.Control.Top = xPixTopAv;
				axis.Control.Height = xPixBottomAv - xPixTopAv;
				if (calcVert)
				{
					axis.CurrentScale.UpdatePixelRatio(axis.Control.PixelMin, axis.Control.PixelMax);
					axis.Layout.DoLayout(gfx);
				}
				axis.Control.Left = yEnd - axis.Control.Width;
				if (axis.Control.Visible)
					yEnd -= axis.Control.Width;
			}

			// Layout horizontal axes
			int yPixLeftAv = yBeg;
			int yPixRightAv = yEnd;

			// The horizontal plane data uses the width that is left after the left and right axes
			// have been placed, so it has to come after them.
			UpdateHorPlaneData(yPixRightAv - yPixLeftAv);
			if (PlaneCount > 1 && LayoutMode == LayoutMode.Waterfall)
			{
				if (Settings.CurrentPerspective.FctBackPlaneCenterH < 0.5)
					yPixLeftAv = yPixRightAv - planeSize.Width;
				else
					yPixRightAv = yPixLeftAv + planeSize.Width;
			}

			// Layout horizontal axes
			if (BaseAlign == Orientation.Horizontal && calcHor)
			{
				Axis axis = Manager.AbManager.TickAxis;
				axis.Control.Bounds = new Rectangle(
					yPixLeftAv, axis.Control.Top, yPixRightAv - yPixLeftAv,
					axis.Control.Height);
				axis.CurrentScale.UpdatePixelRatio(axis.Control.PixelMin, axis.Control.PixelMax);
				Manager.AbManager.UpdateTickList();
			}
			foreach (Axis axis in topAxes)
			{
				axis.Control.Left = yPixLeftAv;
				axis.Control.Width = yPixRightAv - yPixLeftAv;
				if (calcHor)
				{
					axis.CurrentScale.UpdatePixelRatio(axis.Control.PixelMin, axis.Control.PixelMax);
					axis.Layout.DoLayout(gfx);
				}
				axis.Control.Top = xTop;
				if (axis.Control.Visible)
					xTop += axis.Control.Height;
			}
			foreach (Axis axis in bottomAxes)
			{
				axis.Control.Left = yPixLeftAv;
				axis.Control.Width = yPixRightAv - yPixLeftAv;
				if (calcHor)
				{
					axis.CurrentScale.UpdatePixelRatio(axis.Control.PixelMin, axis.Control.PixelMax);
					axis.Layout.DoLayout(gfx);
				}
				axis.Control.Top = xBot - axis.Control.Height;
				if (axis.Control.Visible)
					xBot -= axis.Control.Height;
			}

			// Layout chart using the remaining space.
			Manager.Chart.Bounds = new Rectangle(yBeg, xTop, yEnd - yBeg, xBot - xTop); ;

			Manager.MarkerManager.UpdateBounds(gfx);

			// The stack area follows only the front plane, whose bounds rely on the plane data
			// computed above.
			Manager.StackManager.Bounds = FrontPlaneBounds;

			// Stored before the neighbours are re-laid out so that they read this graph's new left
			// width.
			oldTotalLeftWidth = totalLeftWidth;

			// Other graphs only get re-laid out when this layout was called with a receiver set;
			// the non-recursive entry points pass null, which keeps the graphs from triggering
			// each other without end.
			if (sidesMinWidth < totalLeftWidth && bReceivers)
			{
				foreach (IGraphManager m in otherSidesWidth.Keys)
				{
					if (otherSidesWidth[m] < totalLeftWidth)
					{
						m.DoLayoutNonRecursive();
						iManagersAlsoHavingNewLayout.Add(m);
					}
				}

				// The other graphs may have widened while being re-laid out, so their widths are
				// read again before this graph and the rest are aligned a second time.
				var otherSidesWidthNew = Manager.View.GetLeftWidthOfOtherManagers(Manager);

				int sidesMaxWidthNew = -Int32.MaxValue;
				foreach (IGraphManager m in otherSidesWidthNew.Keys)
				{
					if (otherSidesWidthNew[m] > sidesMaxWidthNew)
						sidesMaxWidthNew = otherSidesWidthNew[m];
				}

				// Another graph now needs more room than this one used, so this graph is laid out
				// once more, non-recursively, to take on the wider left side.
				if (sidesMaxWidthNew > totalLeftWidth)
				{
					Manager.DoLayoutNonRecursive();
				}

				foreach (IGraphManager m in otherSidesWidthNew.Keys)
				{
					if (otherSidesWidthNew[m] < sidesMaxWidthNew)
					{
						m.DoLayoutNonRecursive();
						iManagersAlsoHavingNewLayout.Add(m);
					}
				}
			}
		}

		#endregion

		#region Layout additional functions

		public int GetTotalRequiredLeftWidth()
		{
			List<Axis> leftAxes = Manager.LeftAxesNotHidden;
			int totalRequiredLeftWidth = 0;
			foreach (Axis axis in leftAxes)
				totalRequiredLeftWidth += axis.Control.Width;
			return totalRequiredLeftWidth;
		}

		public void ResetLeftWidth(bool setToRequiredLeftWidth)
		{
			oldTotalLeftWidth = setToRequiredLeftWidth ? GetTotalRequiredLeftWidth() : 0;
		}
		public void SetTotalLeftWidthInLastLayout(int value)
		{
			oldTotalLeftWidth = value;
		}
		public int GetTotalLeftWidthInLastLayout()
		{
			return oldTotalLeftWidth;
		}

		#endregion

		#region Load/Save

		/// <summary>
		/// Applies new layout settings and then performs the actions
		/// because the new settings may introduce changes that require
		/// some handling.
		/// </summary>
		public void ApplySettings(LayoutSettings newSettings, SettingsActions actions, ManagerUpdatedObject managerUpdatedObject,
			bool checkPlanecount = true, bool applyAfterXmlLoad = false)
		{
			LayoutSettings oldSettings = Settings;
			Settings = newSettings;

			#region new base aligment
			if (oldSettings.baseAlign != Settings.baseAlign || oldSettings.bApplyBaseAlignmentToValueAxis != Settings.bApplyBaseAlignmentToValueAxis)
			{
				actions.FullLayout = true;
				foreach (Axis axis in Manager.AbManager.Axes)
					axis.Layout.Align = Settings.baseAlign;
				foreach (AxisValue axis in Manager.AcManager.ValueAxes)
					axis.Layout.Align = Settings.ValueAlign;
				Manager.AtManager.Axis.Layout.Align = Settings.TimeAlign;
				Manager.UpdateAxisPositions();
			}
			#endregion

			#region base flipped
			if (oldSettings.baseFlipped != Settings.baseFlipped)
			{
				actions.FullLayout = true;
				foreach (Axis axis in Manager.AbManager.Axes)
					axis.Layout.Flipped = Settings.baseFlipped;
			}
			#endregion

			#region value flipped
			if (oldSettings.valueFlipped != Settings.valueFlipped)
			{
				actions.FullLayout = true;
				foreach (AxisValue axis in Manager.AcManager.ValueAxes)
					axis.Layout.Flipped = Settings.valueFlipped;
			}
			#endregion

			#region time flipped or reversed visible planenumbers
			if (Contour)
			{
				if (oldSettings.timeFlipped != Settings.timeFlipped
					|| oldSettings.SortingBasedOnSignal != Settings.SortingBasedOnSignal
					|| oldSettings.OldestPlaneInFront != Settings.OldestPlaneInFront || oldSettings.HighestPlaneInFront != Settings.HighestPlaneInFront)
				{
					actions.FullLayout = true;
					Manager.AtManager.Axis.Layout.Flipped = IsContourTimeAxisFlipped;
					Manager.AtManager.Axis.ManualScale();
				}
			}
			#endregion
			#region new sorting signal
			// Data gathered under another sorting order is dropped when sorting by signal is
			// switched on or the signal changes.
			if (Settings.SortingBasedOnSignal && !oldSettings.SortingBasedOnSignal ||
				Settings.SortingBasedOnSignal && oldSettings.SortingSignalId != Settings.SortingSignalId)
			{
				actions.clearAllData = true;
				actions.clearAllDataOffline = true;
			}
			if (oldSettings.SortingBasedOnSignal != Settings.SortingBasedOnSignal
				|| oldSettings.SortingSignalId != Settings.SortingSignalId)
			{
				// An empty id when sorting is off; the previous reference is released in either
				// case.
				UpdateSortingSignalChannelInfo(Settings.SortingBasedOnSignal ? Settings.SortingSignalId : "");
			}
			#endregion

			if (oldSettings.SortingBasedOnSignal != Settings.SortingBasedOnSignal
				|| oldSettings.SortingSignalId != Settings.SortingSignalId
				|| oldSettings.HighestPlaneInFront != Settings.HighestPlaneInFront
				|| oldSettings.OldestPlaneInFront != Settings.OldestPlaneInFront)
			{
				Manager.AcManager.OnSortingSettingsChanged(Settings);
				actions.calcPaintData = true;
			}

			#region sorting by perspectives
			// sort perspectives by name
			Settings.PerspectiveList.Sort((x, y) => x.Name.CompareTo(y.Name));
			#endregion

			#region layout mode
			// A mode change wins over perspective and plane count changes, whose actions are then
			// not set here.
			if (oldSettings.LayoutMode != Settings.LayoutMode)
			{
				actions.layoutModeChanged = true;
			}
			#endregion

			#region perspective
			else if (!oldSettings.CurrentPerspective.HasEqualFactors(Settings.CurrentPerspective))
			{
				actions.FullLayout = true;
				Manager.UpdateAxisPositions();
			}
			#endregion

			#region planecount
			else if (LayoutMode != LayoutMode.FFT && oldSettings.planeCount != Settings.planeCount)
			{
				actions.FullLayout = true;
				actions.planecountChanged = true;
			}
			#endregion

			#region close buttons
			if (oldSettings.showCloseButtons != Settings.showCloseButtons)
			{
				managerUpdatedObject.LayoutManager = true;
			}
			#endregion

			#region clear data if the planecount is bigger
			// More planes than the existing buffers hold, so all data is cleared.
			if (oldSettings.planeCount < Settings.planeCount)
			{
				actions.clearAllData = true;
				actions.clearAllDataOffline = true;
			}
			#endregion

			#region main window group
			// Skipped after loading from XML, when the window state is handled elsewhere.
			if (!applyAfterXmlLoad && oldSettings.mainWindowInvisible != Settings.mainWindowInvisible)
			{
				Manager.View.ShowHideMainWindow(!Settings.mainWindowInvisible, true);
			}
			#endregion

			// The clamp runs after the other changes, so the memory budget is always computed from
			// the new settings. The count always ends up at 2 or more, even when the budget would
			// allow fewer.
			if (checkPlanecount)
			{
				int MaxPlanecount = GetMaxPlanecount();
				if (Settings.planeCount > MaxPlanecount)
					Settings.planeCount = MaxPlanecount;
				if (Settings.planeCount < 2)
					Settings.planeCount = 2;
			}

			if (oldSettings.planeCount != Settings.planeCount)
				Manager.AcManager.PlaneCountUpdated(Settings.planeCount);

			Manager.View.UpdateIsometricButton();
		}

		/// <summary>
		/// Releases the reference to the previous sorting signal before adding one for the new id;
		/// nothing happens when the id is unchanged. The retriever is only created when the
		/// provider gives back a channel info.
		/// </summary>
		private void UpdateSortingSignalChannelInfo(string id)
		{
			var provider = Manager.View.Provider;

			if (sortingSignalChannelInfo != null)
			{
				if (sortingSignalChannelInfo.Id == id)
				{
					// nothing to do
					return;
				}

				provider.RemoveReferences(new string[] { sortingSignalChannelInfo.Id });
				sortingSignalChannelInfo = null;
				sortingSignalDataRetriever = null;
			}

			provider.AddReferencesEx(new string[] { id }, out qualelia.Client.Data.IChannelInfo2[] channelInfos);
			if (channelInfos != null && channelInfos.Length >= 1)
			{
				sortingSignalChannelInfo = channelInfos[0];
				sortingSignalDataRetriever = channelInfos[0] != null ? Manager.View.CreateDataRetriever(channelInfos[0]) : null;
			}

		}

		public void SaveToXml(XmlWriter xmlOut)
		{
			Settings.SaveToXml(xmlOut);
		}
		#endregion
		#region planecount

		public int GetMaxPlanecount()
		{
			int maxPlanecount;
			if (Manager.View.Mode == FFTView.ViewMode.FFT)
			{
				maxPlanecount = GetMaxPlanecount_FFT(
					AcManager.GetMaxNumberOfSamples_FFT(Manager.AcManager.CreateSettings()),
					Manager.General.maxDataMemoryMegabytes, Manager.View.OfflineHost);
			}
			else
			{
				maxPlanecount = GetMaxPlanecount_Cycle(
					AcManager.GetMaxNumberOfValues_Cycle(Manager.AcManager.CreateSettings()),
					Manager.General.maxDataMemoryMegabytes, Manager.View.OfflineHost);
			}

			return maxPlanecount;
		}

		/// <summary>
		/// Distance of the point from the back plane origin, expressed in plane offsets. Gives
		/// infinity or NaN when the offset is 0, as it is with a single plane.
		/// </summary>
		public double GetContinuousRecordNr(Point p)
		{
			bool bVerticalBaseAxis = BaseAlign == Orientation.Horizontal;
			int val = bVerticalBaseAxis ? p.Y : p.X;
			int backOrigin = bVerticalBaseAxis ? backPlaneOrigin.Y : backPlaneOrigin.X;
			double off = bVerticalBaseAxis ? planeOffset.Height : planeOffset.Width;

			return Math.Abs(backOrigin - val) / off;
		}

		/// <summary>
		/// Applies a cloned settings object with only the plane count changed, so that
		/// ApplySettings sees the difference and sets the matching actions.
		/// </summary>
		private void UpdatePlaneCountHelp(int maxPlanecount)
		{
			var settings = CreateSettings();
			settings.planeCount = maxPlanecount;

			SettingsActions actions = new SettingsActions(false, false);
			ApplySettings(settings, actions, new ManagerUpdatedObject(false));

			Manager.PerformActions(actions);
		}

		public void TakeMaxNumberOfSamplesIntoAccount_FFT(int maxNumberOfSamples)
		{
			int maxPlanecount = GetMaxPlanecount_FFT(maxNumberOfSamples,
				Manager.General.maxDataMemoryMegabytes, Manager.View.OfflineHost);

			if (Settings.planeCount > maxPlanecount)
				UpdatePlaneCountHelp(maxPlanecount);
		}

		public void TakeMaxNumberOfValuesIntoAccount_Cycle(int maxNumberOfValues)
		{
			int maxPlanecount = GetMaxPlanecount_Cycle(maxNumberOfValues,
				Manager.General.maxDataMemoryMegabytes, Manager.View.OfflineHost);

			if (Settings.planeCount > maxPlanecount)
				UpdatePlaneCountHelp(maxPlanecount);
		}

		/// <summary>
		/// 12 bytes are counted per FFT sample, rounded up to whole megabytes. Example: 1,048,576
		/// samples gives 12 MB.
		/// </summary>
		public static int GetMaxMB_FFT(int maxSamplesAllPlanes)
		{
			return (int)Math.Ceiling(maxSamplesAllPlanes * 12.0 / 1024.0/ 1024.0);
		}

		/// <summary>
		/// 8 bytes are counted per cycle value, rounded up to whole megabytes.
		/// </summary>
		public static int GetMaxMB_Cycle(int maxValuesAllPlanes)
		{
			return (int)Math.Ceiling(maxValuesAllPlanes * 8.0 / 1024.0 / 1024.0);
		}

		/// <summary>
		/// The inverse of GetMaxMB_FFT: 12 MB gives 1,048,576 samples. The MB to byte product is in
		/// int and overflows from 2048 MB on.
		/// </summary>
		public static int GetMaxSamplesAllPlanes_FFT(int maxDataMemoryMB)
		{
			return (int)(maxDataMemoryMB * 1024 * 1024 / 12.0);
		}
		public static int GetMaxValuesAllPlanes_Cycle(int maxDataMemoryMB)
		{
			return (int)(maxDataMemoryMB * 1024 * 1024 / 8.0);
		}

		/// <summary>
		/// Number of planes of maxNumberOfSamples that fit in the budget, rounded up and then
		/// clamped to 2..500. A non-positive sample count leaves -1, which the clamp raises to 2.
		/// </summary>
		public static int GetMaxPlanecount_FFT(int maxNumberOfSamples, int maxDataMemoryMB, bool qualeliaAnalyzerMode)
		{
			int maxSamplesAllPlanes = GetMaxSamplesAllPlanes_FFT(maxDataMemoryMB);
			int maxPlanecount = -1;
			if (maxNumberOfSamples > 0)
				   maxPlanecount = (int)Math.Ceiling(maxSamplesAllPlanes / (double)maxNumberOfSamples);

			maxPlanecount = LimitPlaneCount(maxPlanecount);
			return maxPlanecount;
		}

		public static int GetMaxPlanecount_Cycle(int maxNumberOfValues, int maxDataMemoryMB, bool qualeliaAnalyzerMode)
		{
			int maxValuesAllPlanes = GetMaxValuesAllPlanes_Cycle(maxDataMemoryMB);
			int maxPlanecount = -1;
			if (maxNumberOfValues > 0)
				   maxPlanecount = (int)Math.Ceiling(maxValuesAllPlanes / (double)maxNumberOfValues);

			maxPlanecount = LimitPlaneCount(maxPlanecount);
			return maxPlanecount;
		}

		/// <summary>
		/// Keeps the count within 2..500.
		/// </summary>
		private static int LimitPlaneCount(int planecount)
		{
			if (planecount > 500) //limit plane count (UI limitation)
				return 500;

			if (planecount < 2)
				return 2;

			return planecount;
		}

		#endregion

		#region layout mode and buffer handling

		/// <summary>
		/// Changes the layout mode of the Manager & the view.
		/// </summary>
		/// <param name="newLayoutMode">the new layout mode</param>
		/// <param name="bBlockLayoutUpdate">true, if layout update will be made later.</param>
		public void ChangeLayoutMode(LayoutMode newLayoutMode, bool bBlockLayoutUpdate)
		{
			// The selected record is set to the newest one before switching to FFT mode, which
			// shows only that record.
			if (newLayoutMode == LayoutMode.FFT)
				Manager.AcManager.SelectedRecord = Manager.LayoutManager.PlaneCountSetting - 1;
			Settings.LayoutMode = newLayoutMode;
			if (!bBlockLayoutUpdate)
				UpdateLayoutOnNewLayoutMode();
		}

		/// <summary>
		/// Updates the layout based on the current LayoutMode, Axes etc. The caller
		/// must handle View.Invalidate() on its own, to reduce the number of
		/// flickers, due to multiple updates in a row.
		/// </summary>
		public void UpdateLayoutOnNewLayoutMode()
		{
			Manager.ConfigureChart();
			Manager.AcManager.OnLayoutModeChanged(true);
			Manager.AtManager.OnLayoutModeChanged();

			Manager.UpdateAxisPositions();

			// Collects the graphs that were laid out again along with this one, so they are
			// invalidated too.
			HashSet<IGraphManager> iManProcessed = new HashSet<IGraphManager>();
			DoLayout(iManProcessed);
			Manager.View.Invalidate(iManProcessed);
			Manager.AcManager.OnLayoutModeChanged(false);
			Manager.MarkerManager.Update();
			Manager.View.AllSlavesManager.FrequencyMarkerMoved(false);
			Manager.CalcPaintData(null, false);
			Manager.Invalidate();
		}

		public void ResetBuffer()
		{
			//cancel data acquisition
			if (!Manager.View.OfflineHost)
			{
				(sortingSignalDataRetriever as OnlineDataRetriever)?.Reset();
			}
		}

		/// <summary>
		/// Advance time of buffer
		/// </summary>
		/// <param name="advanceInfos">provider dependent advancetimes of buffer</param>
		public void AdvanceTime(AdvanceInfo[] advanceInfos)
		{
			// Only a retriever that also buffers data is advanced. The index into advanceInfos is
			// the provider id of the sorting channel.
			var dataBuffer = sortingSignalDataRetriever as IDataBuffer;
			if (dataBuffer != null)
			{
				var channelInfo = sortingSignalChannelInfo;
				if (channelInfo != null)
					dataBuffer.Advance(advanceInfos[(int)channelInfo.ProviderId].AdvanceTime);
			}
		}
		#endregion

		#region visible plane numbering

		/// <summary>
		/// The numbering runs backward when sorting by signal without the highest plane in front,
		/// or when sorting by time with the oldest plane in front.
		/// </summary>
		public bool ReversedVisiblePlanenumbers
		{
			get
			{
				if (Settings.SortingBasedOnSignal)
				{
					if (!Settings.HighestPlaneInFront)
						return true;
				}
				else
				{
					if (Settings.OldestPlaneInFront)
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Maps a 0-based record index to a 1-based plane number. Example: with 10 planes, record 0
		/// is plane 10 when reversed and plane 1 otherwise. GetRecordNumber is the inverse.
		/// </summary>
		public int GetVisiblePlaneNumber(int recordNumber)
		{
			int visiblePlaneNumber;
			if (ReversedVisiblePlanenumbers)
				visiblePlaneNumber = Manager.LayoutManager.PlaneCountSetting - recordNumber;
			else
				visiblePlaneNumber = recordNumber + 1;
			return visiblePlaneNumber;
		}

		public double GetRecordNumber(double visiblePlaneNumber)
		{
			double recordNumber;
			if (ReversedVisiblePlanenumbers)
				recordNumber = Manager.LayoutManager.PlaneCountSetting - visiblePlaneNumber;
			else
				recordNumber = visiblePlaneNumber - 1;
			return recordNumber;
		}

		#endregion

		public void GetSynchronizedSignals(TimeRange timeRange, List<string> idList, List<bool> validList, List<double> valueList)
		{
			if (sortingSignalDataRetriever != null)
			{
				double avg;
				bool ok;
				// The average is rounded to 7 decimals and is only added when the retriever
				// reports it as valid.
				avg = Math.Round(sortingSignalDataRetriever.GetAverage(timeRange.Begin, timeRange.End, out ok), 7);
				if (ok)
				{
					idList.Add(sortingSignalChannelInfo.Id);
					validList.Add(true);
					valueList.Add(avg);
				}
			}
		}

		public void GetChannels(List<string> channels)
		{
			if (sortingSignalChannelInfo != null)
			{
				channels.Add(sortingSignalChannelInfo.Id);
			}
		}
	}
	#endregion
}
