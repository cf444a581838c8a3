/*
 * Lays out the orbit chart: it sizes a stack of perspective planes, positions the axis controls
 * around them, and caps the plane count by a memory budget. All options live in one LayoutSettings
 * object. Callers edit a copy from CreateSettings and hand it back through ApplySettings, which
 * only raises flags on the SettingsActions it is given. InternalLayout works in a fixed order:
 * vertical extent, then the left and right axes, then horizontal extent, then the top and bottom
 * axes, and finally the chart bounds. The back-plane centre is stored as fractions of the chart
 * size, and UpdateHorPlaneData/UpdateVertPlaneData turn those fractions into pixel plane data.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;

namespace qualelia.View.Orbit
{
	//--------------------------------------------------------------------------------
	//--------------------------------------------------------------------------------
	//
	//	LayoutManager
	//

	internal class LayoutManager
	{
		/// <summary>
		/// Pixel margin kept free inside each edge of the chart frame before any axis is placed.
		/// </summary>
		const int SideSpace = 2;

		LayoutSettings	settings;

		/// <summary>
		/// Smallest plane extent; SetBackPlaneCenter keeps the centre at least half of this (10 px)
		/// away from every chart edge.
		/// </summary>
		static Size MinPlanePixSize = new Size (20, 20);

		/// <summary>
		/// Plane geometry filled by UpdateHorPlaneData/UpdateVertPlaneData: the size shared by
		/// every plane, the signed per-plane shift, and the back plane's centre and top-left within
		/// the plane area.
		/// </summary>
		Size			planeSize;
		SizeF			planeOffset;
		Point			backPlaneCenter;
		Point			backPlaneOrigin;

        readonly Manager manager;

        /// <summary>
        /// One-shot autoscale request set by AdaptOrbitBaseScaleToValueScale; CheckBaseScale
        /// applies it during the next layout and then clears it.
        /// </summary>
        public AutoScaleOrbitBaseAxis AutoScaleBaseAxis;

		//
		//	c'tor
		//

		public LayoutManager (Manager manager)
		{
            this.manager = manager;
            settings = new LayoutSettings(
				manager.View.Mode,
				manager.View.PlrHost
				);
		}

		/// <summary>
		/// Returns a copy so callers can change values freely and pass the result to ApplySettings.
		/// </summary>
		public LayoutSettings CreateSettings ()
		{
			return settings.Clone();
		}

		//
		//	Accessors
		//

		public double OffsetAngle
		{
			get { return settings.offsetAngle; }
		}

		public bool ShowPlanes
		{
			get { return settings.showPlanes; }
			set	{ settings.showPlanes = value; }
		}

		public Orientation BaseAlign
		{
			get { return settings.baseAlign; }
		}

		public Orientation ValueAlign
		{
			get { return settings.ValueAlign; }
		}

		public ContentAlignment LegendPosition
		{
			get { return settings.LegendPosition; }
		}

		public PaintDirection PaintDirectionForCircleMode
		{
			get { return settings.paintDirection; }
		}

		public int PlaneCount
		{
			// With planes hidden the layout behaves as a single plane, whatever planeCount holds.
			get { return settings.showPlanes ? settings.planeCount : 1; }
		}

		public bool LockPerspective
		{
			get { return settings.LockPerspective; }
			set { settings.LockPerspective = value; }
		}

		public Size PlaneSize
		{
			get { return planeSize; }
		}

		public Position PerspHorPos
		{
			get { return ((settings.fctBackPlaneCenterV >= 0.5) ? Position.TopLeft : Position.BottomRight); }
		}

		public Position PerspVerPos
		{
			get { return ((settings.fctBackPlaneCenterH >= 0.5) ? Position.TopLeft : Position.BottomRight); }
		}


		/// <summary>
		/// With one plane the caller's preference wins; with several, the side follows the
		/// perspective direction of whichever orientation the base axis has.
		/// </summary>
		public Position GetBasePos (Position prefPos)
		{
			if( PlaneCount <= 1 ){
				return prefPos;
			}
			else if( settings.baseAlign == Orientation.Horizontal ){
				return PerspHorPos;
			}
			else{
				return PerspVerPos;
			}
		}

		public Position GetValuePos (Position prefPos)
		{
			if( PlaneCount <= 1 ){
				return prefPos;
			}
			else if( settings.baseAlign == Orientation.Horizontal ){
				return PerspVerPos;
			}
			else{
				return PerspHorPos;
			}
		}

		/// <summary>
		/// For a horizontal base, ticks of every base axis whose settings show it are gathered into
		/// a new list; otherwise the first value axis's own list object is returned.
		/// </summary>
		public DoubleTickList HorTickList
		{
			get
			{
				if( BaseAlign == Orientation.Horizontal ){
					DoubleTickList dtlist = new DoubleTickList();
					List<AxisBase> listcurves = manager.AbManager.Axes.FindAll(delegate(AxisBase p){ return p.CreateSettings().bShowAxis; } );
					foreach( AxisBase axb in listcurves){
						for (int i = 0; i < axb.Layout.TickList.ticks.Count; i++ ){
							dtlist.ticks.Add(axb.Layout.TickList.ticks[i]);
						}
					}
					return dtlist;
				}
				else{
					return manager.AcManager.ValueAxes[0].Layout.TickList;
				}
			}
		}

		public DoubleTickList VerTickList
		{
			get
			{
				if( BaseAlign == Orientation.Horizontal ){
					return manager.AcManager.ValueAxes[0].Layout.TickList;
				}
				else{
					DoubleTickList dtlist = new DoubleTickList();
					List<AxisBase> listcurves = manager.AbManager.Axes.FindAll(delegate(AxisBase p){ return p.CreateSettings().bShowAxis; } );
					foreach( AxisBase axb in listcurves){
						for (int i = 0; i < axb.Layout.TickList.ticks.Count; i++ ){
							dtlist.ticks.Add(axb.Layout.TickList.ticks[i]);
						}
					}
					return dtlist;
				}
			}
		}

		public Point BackPlaneOrigin
		{
			get { return backPlaneOrigin; }
		}

		public Point BackPlaneCenter
		{
			get { return backPlaneCenter; }
		}

		//
		//	Operations
		//

		public Size GetPlaneOffset (int iFromBack)
		{
			// iFromBack 0 is the back plane. Example: origin X 0, offset width 50, iFromBack 4
			// gives X 200; the fractional sum is rounded.
			if( PlaneCount <= 1 ){
				return Size.Empty;
			}
			else{
				return Size.Round(new SizeF(
					backPlaneOrigin.X + iFromBack * planeOffset.Width,
					backPlaneOrigin.Y + iFromBack * planeOffset.Height
					));
			}
		}

		public Size FrontPlaneOffset
		{
			get { return GetPlaneOffset(PlaneCount - 1); }
		}

		public Rectangle FrontPlaneBounds
		{
			get	{ return new Rectangle(new Point(GetPlaneOffset(PlaneCount - 1)), planeSize); }
		}

		/// <summary>
		/// Clamps the point into the chart and stores it as fractions of the chart size. Example:
		/// width 400, X 5 is clamped to 10, giving 0.025. It does nothing with a single plane.
		/// </summary>
		public void SetBackPlaneCenter (Point pChart)
		{
			if( PlaneCount > 1 ){
                Size size = manager.Chart.Size;
                int minX = MinPlanePixSize.Width / 2;
				int minY = MinPlanePixSize.Height / 2;
				pChart.X = Math.Min(size.Width - minX, Math.Max(minX, pChart.X));
				pChart.Y = Math.Min(size.Height - minY, Math.Max(minY, pChart.Y));
				settings.fctBackPlaneCenterH = (double)pChart.X / (double)size.Width;
				settings.fctBackPlaneCenterV = (double)pChart.Y / (double)size.Height;
				UpdateHorPlaneData(size.Width);
				UpdateVertPlaneData(size.Height);
				manager.UpdateAxisPositions();
			}
		}

		/// <summary>
		/// Only the coordinate across the base axis moves; the other fraction is pinned to the
		/// middle (0.5).
		/// </summary>
		public void SetBackPlaneCenterOneDegreeOfFreedom(int value)
		{
			if (PlaneCount > 1)
			{
				Size size = manager.Chart.Size;
				int minX = MinPlanePixSize.Width / 2;
				int minY = MinPlanePixSize.Height / 2;
				if (this.BaseAlign == Orientation.Horizontal) // slider is vertical
				{
					value = Math.Min(size.Height - minY, Math.Max(minY, value));
					settings.fctBackPlaneCenterV = (double)value / (double)size.Height;
					settings.fctBackPlaneCenterH = 0.5;
				}
				else // slider is horizontal
				{
					value = Math.Min(size.Width - minX, Math.Max(minX, value));
					settings.fctBackPlaneCenterV = 0.5;
					settings.fctBackPlaneCenterH = (double)value / (double)size.Width;
				}
				UpdateHorPlaneData(size.Width);
				UpdateVertPlaneData(size.Height);
				manager.UpdateAxisPositions();
			}
		}

		/// <summary>
		/// Centres the plane on the back-plane centre, as wide as twice the distance to the nearer
		/// edge, and spreads the remaining width over the planes. Example: width 400, fraction
		/// 0.25, 5 planes: centre 100, width 200, origin 0, offset +50, so the front plane spans
		/// 200–400.
		/// </summary>
		void UpdateHorPlaneData (int width)
		{
			if( PlaneCount > 1 ){
				backPlaneCenter.X = (int)(width * settings.fctBackPlaneCenterH);
				int nHowClose = Math.Min(backPlaneCenter.X, width - backPlaneCenter.X);
				backPlaneOrigin.X = backPlaneCenter.X - nHowClose;
				planeSize.Width = nHowClose * 2;
				// Below 0.5 the planes step right and above it they step left, so the front plane
				// always ends flush with the far edge.
				planeOffset.Width = (float)(width - planeSize.Width)/(float)(PlaneCount-1) * (settings.fctBackPlaneCenterH < 0.5 ? 1 : -1);
			}
			else{
				planeSize.Width = width;
				planeOffset.Width = 0f;
				backPlaneOrigin.X = 0;
			}
		}

		/// <summary>
		/// Same computation as UpdateHorPlaneData, applied to the vertical axis and fraction.
		/// </summary>
		void UpdateVertPlaneData (int height)
		{
			if( PlaneCount > 1 ){
				backPlaneCenter.Y = (int)(height * settings.fctBackPlaneCenterV);
				int nHowClose = Math.Min(backPlaneCenter.Y, height - backPlaneCenter.Y);
				backPlaneOrigin.Y = backPlaneCenter.Y - nHowClose;
				planeSize.Height = nHowClose * 2;
				planeOffset.Height = (float)(height - planeSize.Height)/(float)(PlaneCount-1) * (settings.fctBackPlaneCenterV < 0.5 ? 1 : -1);
			}
			else{
				planeSize.Height = height;
				planeOffset.Height = 0f;
				backPlaneOrigin.Y = 0;
			}
		}

		/// <summary>
		/// Creates a Graphics from the view for measuring and disposes it when layout ends.
		/// </summary>
		public void DoLayout ()
		{
			using (Graphics gfx = manager.View.CreateGraphics())
			{
				this.InternalLayout(gfx, true, true);
			}
		}

		public void DoLayout (Graphics gfx)
		{
			this.InternalLayout(gfx, true, true);
		}

		/// <summary>
		/// Only axes along calcAlign get their pixel ratio and tick layout recomputed; the other
		/// direction keeps its current layout.
		/// </summary>
		public void DoLayout (Graphics gfx, Orientation calcAlign)
		{
			InternalLayout(gfx, calcAlign == Orientation.Horizontal, calcAlign == Orientation.Vertical);
		}

        /// <summary>
        /// Records the main value axis's range against the current base scale so that the next
        /// layout can autoscale the base axis to match; without a main value scale nothing is
        /// recorded.
        /// </summary>
        internal void AdaptOrbitBaseScaleToValueScale()
        {
            var valueScale = manager.AcManager.MainAxis?.Scale;
            if (valueScale != null)
                manager.LayoutManager.AutoScaleBaseAxis =
                new AutoScaleOrbitBaseAxis(valueScale.Min, valueScale.Max, manager.AbManager.MainAxis.CurrentScale);
        }

		/// <summary>
		/// Vertical plane data must come first because the left and right axes take their height
		/// from it; the horizontal plane data needs their widths in turn.
		/// </summary>
		void InternalLayout (Graphics gfx, bool calcHor, bool calcVert)
		{
			// With no items there is nothing to lay out, and every control keeps its previous
			// bounds.
			if( manager.AcManager.Items.Count == 0 ){ return; }

			Rectangle frame = manager.BoundsForChart;

			int topPosH = frame.Top + SideSpace;
			int leftPosH = frame.Left + SideSpace;
			int rightPosH = frame.Right - SideSpace;
			int bottomPosH = frame.Bottom - SideSpace;

			List<Axis> topAxes = manager.TopAxes;
			List<Axis> leftAxes = manager.LeftAxes;
			List<Axis> rightAxes = manager.RightAxes;
			List<Axis> bottomAxes = manager.BottomAxes;

			int axisHeight = manager.HorAxisHeight(gfx);

			// Every visible top or bottom axis is assumed to take the same height, axisHeight.
			int planeTop = topPosH + topAxes.FindAll(delegate(Axis a){ return a.Control.Visible; } ).Count * axisHeight;
			int planeBottom = bottomPosH - bottomAxes.FindAll(delegate(Axis a){ return a.Control.Visible; } ).Count * axisHeight;

			UpdateVertPlaneData(planeBottom - planeTop);

			// The span shrinks to one plane's height on the side where the front plane lies, so
			// the vertical axes line up with the front plane. Example: V 0.25 keeps the bottom and
			// moves planeTop down.
			if( PlaneCount > 1 ){
				if( settings.fctBackPlaneCenterV < 0.5 ){
					planeTop = planeBottom - planeSize.Height;
				}
				else{
					planeBottom = planeTop + planeSize.Height;
				}
			}

			//	resize horizontal axis
			int planeLeft, planeRight;

			// A vertical base axis is fitted to the plane span first; only Axes[0] is resized
			// here.
			if( BaseAlign == Orientation.Vertical && calcVert ){
				Axis axis = manager.AbManager.Axes[0];
				axis.Control.Bounds = new Rectangle(axis.Control.Left, planeTop, axis.Control.Width, planeBottom - planeTop);
				axis.CurrentScale.UpdatePixelRatio(axis.Control.PixelMin, axis.Control.PixelMax);
			}

			// Left axes stack inward from the left margin, and invisible ones take no width.
			// CheckBaseScale runs before the pixel ratio so that any pending autoscale is already
			// in the scale.
			foreach( Axis axis in leftAxes ){
				axis.Control.Location = new Point(leftPosH, planeTop);
				axis.Control.Height = planeBottom - planeTop;
                CheckBaseScale(axis);
				if( calcVert ){
					axis.CurrentScale.UpdatePixelRatio(axis.Control.PixelMin, axis.Control.PixelMax);
					axis.Layout.DoLayout(gfx);
				}
				if( axis.Control.Visible ){
					leftPosH += axis.Control.Width;
				}
			}
			foreach( Axis axis in rightAxes ){
				axis.Control.Top = planeTop;
				axis.Control.Height = planeBottom - planeTop;
                CheckBaseScale(axis);
				if( calcVert ){
					axis.CurrentScale.UpdatePixelRatio(axis.Control.PixelMin, axis.Control.PixelMax);
					axis.Layout.DoLayout(gfx);
				}
				// Each right axis is placed against the current right edge only after its own
				// layout, and the edge then moves left by its width.
				axis.Control.Left = rightPosH - axis.Control.Width;
				if( axis.Control.Visible ){
					rightPosH -= axis.Control.Width;
				}
			}

			// The width left between the side axes becomes the plane area.
			planeLeft = leftPosH;
			planeRight = rightPosH;
			UpdateHorPlaneData(planeRight - planeLeft);

			// Same front-plane anchoring as for the height: with H below 0.5 the left edge moves
			// right.
			if( PlaneCount > 1 ){
				if( settings.fctBackPlaneCenterH < 0.5 ){
					planeLeft = planeRight - planeSize.Width;
				}
				else{
					planeRight = planeLeft + planeSize.Width;
				}
			}

			if( BaseAlign == Orientation.Horizontal && calcHor ){
				Axis axis = manager.AbManager.Axes[0];
				axis.Control.Bounds = new Rectangle(planeLeft, axis.Control.Top, planeRight - planeLeft, axis.Control.Height);
				axis.CurrentScale.UpdatePixelRatio(axis.Control.PixelMin, axis.Control.PixelMax);
			}

			foreach( Axis axis in topAxes ){
				axis.Control.Location = new Point(planeLeft, topPosH);
				axis.Control.Width = planeRight - planeLeft;
                CheckBaseScale(axis);
				if( calcHor ){
					axis.CurrentScale.UpdatePixelRatio(axis.Control.PixelMin, axis.Control.PixelMax);
					axis.Layout.DoLayout(gfx);
				}
				if( axis.Control.Visible ){
					topPosH += axis.Control.Height;
				}
			}
			foreach( Axis axis in bottomAxes ){
				// Bottom axes stack upward from the bottom margin, each one axisHeight tall.
				axis.Control.Location = new Point(planeLeft, bottomPosH - axisHeight);
				axis.Control.Width = planeRight - planeLeft;
                CheckBaseScale(axis);
                if (calcHor){
					axis.CurrentScale.UpdatePixelRatio(axis.Control.PixelMin, axis.Control.PixelMax);
					axis.Layout.DoLayout(gfx);
				}
				if( axis.Control.Visible ){
					bottomPosH -= axis.Control.Height;
				}
			}

			// The chart gets all the space inside the visible axes, not just the front-plane span.
			manager.Chart.Bounds = new Rectangle(leftPosH, topPosH, rightPosH - leftPosH, bottomPosH - topPosH);

			manager.MarkerManager.UpdateBounds();
        }

        /// <summary>
        /// Acts only on the main base axis, and only while a request is pending. Clearing the
        /// request afterwards means that later axes in the same pass, and later layouts, leave the
        /// scale alone.
        /// </summary>
        private void CheckBaseScale(Axis a)
        {
            AxisBase ab = a as AxisBase;
            if (ab == null)
                return;
            if (!ab.MainAxis)
                return;
            if (AutoScaleBaseAxis == null)
                return;
            bool keepRatio = manager.AcManager.MainAxis.BaseAxisAutoscaleType == BaseAxisAutoscaleType.KeepRatio;
            manager.AcManager.MainAxis.AutoScaleBaseAxis(keepRatio, AutoScaleBaseAxis.BaseScaleToUpdate,
                AutoScaleBaseAxis.ValueMin, AutoScaleBaseAxis.ValueMax);
            AutoScaleBaseAxis = null;
        }

		/// <summary>
		/// Takes newSettings by reference, so the caller should pass a copy from CreateSettings.
		/// Flags are only ever set on actions, never cleared, so flags raised earlier remain.
		/// </summary>
		public void ApplySettings (LayoutSettings newSettings, bool bCheckPlanecount, SettingsActions actions)
		{
			LayoutSettings oldSettings = settings;
			settings = newSettings;

			if( oldSettings.offsetAngle != settings.offsetAngle ){
				actions.calcPaintData = true;
			}

			// A new base orientation rewrites the alignment of every base and value axis and moves
			// the axes to new sides.
			if( oldSettings.baseAlign != settings.baseAlign ){
				actions.FullLayout = true;
				foreach( AxisBase axb in manager.AbManager.Axes ){
					axb.Layout.Align = settings.baseAlign;
				}
				foreach( AxisValue axv in manager.AcManager.ValueAxes ){
					axv.Layout.Align = settings.ValueAlign;
				}
				manager.UpdateAxisPositions();
			}

			if( oldSettings.showPlanes != settings.showPlanes ){
				actions.FullLayout = true;
				if(manager.View.OfflineHost){
					actions.calcPaintData = true;
				}
				manager.UpdateAxisPositions();
			}
			else if( settings.showPlanes && oldSettings.planeCount != settings.planeCount ){
				actions.FullLayout = true;
			}

			// The cap keeps the plane count within the memory-based limit of GetMaxPlanecount.
			if( bCheckPlanecount ){
				int maxPlanecount = GetMaxPlanecount();
				if( settings.planeCount > maxPlanecount ){
					settings.planeCount = maxPlanecount;
				}
			}

			if( manager.View.OfflineHost && oldSettings.planeCount < settings.planeCount ){
				actions.calcPaintData = true;
			}
			// Data held for planes beyond the new count is discarded.
			if( oldSettings.planeCount > settings.planeCount ){
				manager.AcManager.ThrowAwayUnnecessaryData(settings.planeCount);
			}

			// Keeps the view's toggle button in step with the showPlanes setting.
			manager.View.BtnIsometryChecked = newSettings.showPlanes;
		}

		public void SaveToXml (XmlWriter xmlOut)
		{
			settings.SaveToXml(xmlOut);
		}

		public int GetMaxPlanecount ()
		{
			// Trend mode uses a fixed ceiling of 500; other modes derive the limit from the memory
			// budget and the largest cycle length.
			if( manager.View.Mode == OrbitView.ViewMode.Trend )
				return 500;
            else
                return GetMaxPlanecount_Cycle(manager.AcManager.GetMaxNumberOfValues_Cycle(), 
                    manager.General.maxDataMemoryMegabytes, manager.View.OfflineHost);
		}


		/// <summary>
		/// Goes through ApplySettings with the cap check and runs the resulting actions right away.
		/// </summary>
		void UpdatePlaneCountHelp (int maxPlanecount)
		{
			LayoutSettings newSettings = this.CreateSettings();
			newSettings.planeCount = maxPlanecount;
			SettingsActions actions = new SettingsActions(false);
			this.ApplySettings(newSettings, true, actions);
			manager.PerformActions(actions);
		}

		/// <summary>
		/// Only lowers the plane count; it never raises it.
		/// </summary>
		public void TakeMaxNumberOfValuesIntoAccount_Cycle (int maxNumberOfValues)
		{
            int maxPlanecount = GetMaxPlanecount_Cycle(maxNumberOfValues, manager.General.maxDataMemoryMegabytes, manager.View.OfflineHost);
			if( settings.planeCount > maxPlanecount ){
				UpdatePlaneCountHelp(maxPlanecount);
			}
		}


		/// <summary>
		/// Counts 8 bytes per value. Example: 1,048,576 values give 8.0 MB.
		/// </summary>
		public static double ConvertFromNrValuesToMB(int nrValuesAllPlanes)
		{
			return (double)nrValuesAllPlanes * (double)sizeof(double) / 1024.0 / 1024.0;
		}

		/// <summary>
		/// Inverse of ConvertFromNrValuesToMB, truncated to an int. Example: 8 MB gives 1,048,576
		/// values.
		/// </summary>
		public static int ConvertFromMBToNrValues(double MB)
		{
			return (int)( MB * 1024.0 * 1024.0 / (double)sizeof(double));
		}

		/// <summary>
		/// Planes that fit in the budget, rounded up, then clamped. Example: 100 MB holds
		/// 13,107,200 numbers; at 100,000 values per plane that gives ceil(131.07) = 132. With zero
		/// or negative values the -1 becomes 2.
		/// </summary>
		public static int GetMaxPlanecount_Cycle(int maxNumberOfValues, int maxDataMemoryMB, bool qualeliaAnalyzerMode)
		{
			int maxNumberOfNumbersWeCanStore = ConvertFromMBToNrValues(maxDataMemoryMB);
			int maxPlaneCount = -1;

			if (maxNumberOfValues > 0)
			{
				maxPlaneCount = (int)Math.Ceiling((double)maxNumberOfNumbersWeCanStore / (double)maxNumberOfValues);
			}
			return LimitPlaneCount(maxPlaneCount);
		}


		/// <summary>
		/// Clamps the count to the range 2–500.
		/// </summary>
		static int LimitPlaneCount(int planecount)
		{
			if (planecount > 500)
				return 500;
			if (planecount < 2)
				return 2;
			else
				return planecount;
		}


		
		//
		//	Out methods, called on pointer interraction
		// 

		public void UpdateAngleOffsetWhileDragging (Point p)
		{
		    // Atan2 gives a result in (-270, 90] for counterclockwise and [-90, 270) for
		    // clockwise; adding 360 once brings both into [0, 360).
		    double result = GetAngleOffset(p);
			if (result < 0.0)
				result += 360.0;
			settings.offsetAngle = result;
		}

		/// <summary>
		/// Converts the pointer into scale units relative to the front plane's offset. The angle is
		/// measured from the positive value direction: (0,1) gives 0°, and (-1,0) gives 90°
		/// counterclockwise, while (1,0) gives 90° clockwise.
		/// </summary>
		public double GetAngleOffset (Point p)
		{
			Point m = new Point(this.FrontPlaneOffset);
			double valuesx = manager.AbManager.MainAxis.CurrentScale.TransformToScale(p.X - m.X);
			double valuesy = manager.AcManager.MainAxis.CurrentScale.TransformToScale(p.Y - m.Y);
			double res;

			if ( PaintDirectionForCircleMode == PaintDirection.Counterclockwise)
			{
				res = (Math.Atan2(valuesy, valuesx) - (Math.PI / 2)) * 180.0 / Math.PI;
			}
			else
			{
				res = ((Math.PI / 2) - Math.Atan2(valuesy, valuesx)) * 180.0 / Math.PI;
			}
			return res;
		}
	}
}
