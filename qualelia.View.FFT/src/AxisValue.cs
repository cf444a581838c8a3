/*
 * Manages the value axis of a graph. It keeps a ScaleDouble whose range is set in one of these
 * ways: from manual limits, by autoscaling from the visible extremes of the axis's curves, or by
 * copying the main window's synchronization axis. Settings objects drive it: the constructor and
 * LoadFromXml build the initial state, the ApplySettings family changes the scale type, mode,
 * layout and amplitude scaling and reports needed work through SettingsActions, and CreateSettings
 * captures the state for saving. Periodic callers use DynAutoScale and Advance to follow live
 * data. GetAmplitudeScalingFactor turns the chosen amplitude scaling into a multiplier, and
 * UpdateColorRange and GetColor serve contour color painting.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using qualelia.Client.View;
using System.Windows.Forms;
using System.Linq;
using qualelia.Utility;
using qualelia.View.Utility;
using System.Diagnostics;
using cytaRio.Shared.Inspectra;
using qualelia.Logging;
using qualelia.Client;
using cytaRio.Shared;

namespace qualelia.View.FFT
{
	public class AxisValue : AxisZoom, IAxisMinMaxInfoValue
	{
		/// <summary>
		/// Owner of the axis; it supplies the curves, view, layout mode and zoom actions used
		/// throughout.
		/// </summary>
		protected IGraphManager manager;
		/// <summary>
		/// Current value scale. Whenever it is replaced, OnScaled is moved from the old instance to
		/// the new one, so the manual-scale button keeps tracking the live scale.
		/// </summary>
		protected ScaleDouble scale;

		// adjustments for autoscaling
		// additional space for zooming related to the min and max... extra bottom and extra top depends
		// if the min or max is moved while dragging
		private const double additionalAutoScalePercentage = 0.2;
		/// <summary>
		/// Smallest allowed span of the autoscaled range, and the floor for max when min is clamped
		/// to zero.
		/// </summary>
		private const double LOWER_RANGE = 0.000001;

		protected AxisLayout layout;
		protected AxisValueControl control;
		public AxisMinMaxValue ManualMinMax;

		protected ScalingMode mode;
		protected Position prefPos;

		/// <summary>
		/// While true, the next DynAutoScale that finds finite data does a full AutoScale instead
		/// of the mode-specific update; it is set back to true when no curve has data.
		/// </summary>
		private bool firstDynScale = true;

		protected bool hidden;
		private SlideCalc slider; 

        protected InspectraAmplitudeScaling amplitudeScaling;
        protected qualelia.View.Utility.DynValueSettings referenceForSignalDynSettings;
        protected DynValueRetriever referenceForSignalRetriever;
        /// <summary>
        /// Band whose peak is used as the 100 % reference for UPPER_PART_MAX_CYCLE scaling.
        /// </summary>
        protected int bandNumberForBandPeak;
        
		/// <summary>
		/// False until the first ApplySettings or slave apply has run; the first apply always
		/// rescales and relays out.
		/// </summary>
		protected bool firstApplyDone;

		/// <summary>
		/// Defaults are read from AxisValueSettings for the view mode. The slider and control are
		/// created first, and the layout is created last, after the scale exists.
		/// </summary>
		public AxisValue(IGraphManager manager, int colorIndex)
		{
			this.manager = manager;
			this.InitSlider();
			CreateControl();
			AxisValueSettings s = new AxisValueSettings(manager.GetView().Mode);

			this.mode = s.scalingMode;
			this.prefPos = s.prefPosition;
			this.ManualMinMax = new AxisMinMaxValue(this, manager);
            this.ManualMinMax.Update(s.minManual, s.maxManual);

            this.amplitudeScaling = s.amplitudeScaling;
            this.referenceForSignalDynSettings = new qualelia.View.Utility.DynValueSettings(s.referenceForPercentage.DefaultValue);
            this.referenceForSignalRetriever = null;
            this.bandNumberForBandPeak = s.bandNumberForBandPeak;

            this.firstApplyDone = false;
			// In manual mode the initial range comes from the manual limits' defaults, otherwise
			// from the stored autoscale min and max.
			if (this.mode == ScalingMode.Manual)
				this.scale = ScaleDouble.Create(s.scaleType, double.MinValue, double.MaxValue, ManualMinMax.DefaultMin, ManualMinMax.DefaultMax);
			else
				this.scale = ScaleDouble.Create(s.scaleType, double.MinValue, double.MaxValue, s.min, s.max);
			this.scale.Scaled += this.OnScaled;
			CreateAxisValueLayout(colorIndex);
		}

		public void DisposeChannelInfos()
		{
			ManualMinMax?.Dispose();
            // The retriever is released with the view's provider that it was built with in
            // ApplySettings.
            referenceForSignalRetriever?.Dispose(manager.GetView().Provider);
		}

		protected void InitSlider()
		{
			// The slider gets 0 as its argument when the view has an offline host, and 1000
			// otherwise.
			this.slider = new SlideCalc(manager.GetView().OfflineHost ? 0 : 1000);
		}

		protected virtual void CreateControl()
		{
			// Contour layout gets the color-bar control; any other layout gets the plain value
			// control.
			if (ColorMode)
				this.control = new AxisColorControl(this);
			else
				this.control = new AxisValueControl(this);
		}

		protected virtual void CreateAxisValueLayout(int colorIndex)
		{
			AxisValueSettings s = new AxisValueSettings(manager.GetView().Mode);
			if (!ColorMode)
				this.layout = new AxisValueLayout(this, manager.GetValueAlign(), manager.GetValuePos(prefPos), manager.IsValueFlipped(), s.notation, colorIndex);
			else
				this.layout = new AxisColorLayout(this, manager.GetValueAlign(), manager.GetValuePos(prefPos), manager.IsValueFlipped(), s.notation, colorIndex);
		}

		public virtual AxisValueSettings CreateSettings()
		{
			var ret = new AxisValueSettings(manager.GetView().Mode);
			CreateSettingsInternal(ret);
			return ret;

		}
		/// <summary>
		/// Takes Clone() of the manual limits and of the reference settings rather than handing out
		/// the axis's own instances.
		/// </summary>
		protected virtual void CreateSettingsInternal(AxisValueSettings s)
		{
			s.scalingMode = this.mode;
			s.prefPosition = this.prefPos;
			s.min = this.scale.Min;
			s.max = this.scale.Max;
			s.minManual = ManualMinMax.ManualMin.Clone();
			s.maxManual = ManualMinMax.ManualMax.Clone();
			s.amplitudeScaling = amplitudeScaling;
			s.referenceForPercentage = referenceForSignalDynSettings.Clone();
			s.notation = layout.Notation;
			s.hidden = hidden;
			s.scaleType = CurrentScaleType;
			s.bandNumberForBandPeak = bandNumberForBandPeak;
		}

		public void ApplySettingsOnConstruction(AxisValueSettings s)
		{
			// Runs with bBlockRescaling set, so an autoscaling mode does not call DynAutoScale
			// while the axis is being built.
			this.ApplySettings(s, new SettingsActions(false, false), false, true);
		}

		public void ApplySettings(AxisValueSettings s, SettingsActions actions, bool forceScaleUpdate = false)
		{
			ApplySettings(s, actions, forceScaleUpdate, false);
		}

        /// <summary>
        /// Steps run in this order: rebuild the scale on a type change, re-layout on a notation
        /// change, update mode and manual limits, refresh the reference retriever, rescale, then
        /// apply position, visibility, amplitude scaling and band changes. Flags on actions tell
        /// the caller whether a full layout or a data clear is needed.
        /// </summary>
        public virtual void ApplySettings(AxisValueSettings s, SettingsActions actions, bool forceScaleUpdate, bool bBlockRescaling)
        {
            ScaleType currentScaleType = this.CurrentScaleType;
            if (s.scaleType != currentScaleType || forceScaleUpdate)
            {
                // Replacing the scale clears the zoom first, and the handler is moved to the new
                // scale.
                manager.ZoomClear(false);
                this.scale.Scaled -= this.OnScaled;
                // Manual limits that are not static have no fixed value yet, so -1 and 1 are used
                // as provisional bounds.
                if (s.scalingMode == ScalingMode.Manual)
                    this.scale = ScaleDouble.Create(s.scaleType, double.MinValue, double.MaxValue, s.minManual.IsStatic() ? s.minManual.DefaultValue : -1.0, s.maxManual.IsStatic() ? s.maxManual.DefaultValue : 1.0);
                else
                    this.scale = ScaleDouble.Create(s.scaleType, double.MinValue, double.MaxValue, s.min, s.max);
                this.scale.Scaled += this.OnScaled;
                actions.FullLayout = true;
            }
            if (this.layout.Notation != s.notation)
            {
                this.layout.Notation = s.notation;
                using (Graphics g = this.control.CreateGraphics())
                {
                    if (layout.DoLayout(g))
                        actions.FullLayout = true;
                    else
                        this.control.Invalidate();
                }
            }

            // The old mode and last manual limits are captured before ManualMinMax.Update so that
            // a change in either can be detected below.
            bool wasManual = this.mode == ScalingMode.Manual;
            ScalingMode oldMode = this.mode;
            double oldManualMin = ManualMinMax.LastManualMin;
            double oldManualMax = ManualMinMax.LastManualMax;
            this.mode = s.scalingMode;
            ManualMinMax.Update(s.minManual, s.maxManual);
            // The reference retriever only exists when the manager is a Manager. It is rebuilt
            // when the reference settings differ, or when constant-percentage scaling is active
            // without one. The old retriever is disposed first, and the current one is reset in
            // every case.
            if (manager as Manager != null)
            {
                if (!referenceForSignalDynSettings.EqualsNotOverride(s.referenceForPercentage)
                    || (amplitudeScaling == InspectraAmplitudeScaling.CONSTANT_PERCENTAGE && referenceForSignalRetriever == null))
                {
                    referenceForSignalDynSettings = s.referenceForPercentage.Clone();
                    referenceForSignalRetriever?.Dispose(manager.GetView().Provider);
                    referenceForSignalRetriever = new DynValueRetriever(referenceForSignalDynSettings, manager.GetView().Provider, manager as Manager);
                    referenceForSignalRetriever.ApplyConfiguration(referenceForSignalDynSettings, manager.GetView().Provider);
                }
                referenceForSignalRetriever?.Reset();
            }

            // amplitudeScaling still holds the old value here, because it is only assigned further
            // down, so this test sees a real change. The block runs on the first apply, on every
            // manual apply, and on a mode change.
            if (!firstApplyDone || s.scalingMode == ScalingMode.Manual || mode != oldMode || amplitudeScaling != s.amplitudeScaling)
            {
                if (mode == ScalingMode.Manual)
                {
                    // The manual range is only reapplied when switching into manual mode or when
                    // either manual limit moved.
                    if (!wasManual || oldManualMin != ManualMinMax.LastManualMin || oldManualMax != ManualMinMax.LastManualMax)
                    {
                        ZoomClear(true);
                        this.scale.SetRange(ManualMinMax.LastManualMin, ManualMinMax.LastManualMax);
                        actions.FullLayout = true;

                        //max is used in multi
                        ZoomInformationChangeScale zc = new ZoomInformationChangeScale(this.scale.Min, s.max);

                        if (ZoomInformationHandler != null)
                            ZoomInformationHandler(zc);
                    }
                }
                else
                {
                    ResetAutoScalingHistory();
                    // Rescaling is skipped only for the construction-time apply.
                    if (!bBlockRescaling)
                    {
                        if (DynAutoScale(DateTime.Now.Ticks))
                            actions.FullLayout = true;
                    }
                }

                try
                {
                    using (Graphics g = this.control.CreateGraphics())
                    {
                        if (this.layout.DoLayout(g))
                            actions.FullLayout = true;
                        else
                            this.control.Invalidate();
                    }
                }
                catch (Exception ex)
                {
                    // A layout failure is logged and does not stop the rest of the settings from
                    // being applied.
                    garroVik.DebugFormat(ex.StackTrace);
                }
            }

            if (this.prefPos != s.prefPosition)
            {
                this.prefPos = s.prefPosition;
                manager.UpdatePositions();
                actions.FullLayout = true;
            }
            if (hidden != s.hidden)
            {
                hidden = s.hidden;
                actions.FullLayout = true;
            }
            // A different amplitude scaling or peak band changes the computed values, so both live
            // and offline data must be cleared.
            if (amplitudeScaling != s.amplitudeScaling)
            {
                amplitudeScaling = s.amplitudeScaling;
                actions.clearAllData = true;
                actions.clearAllDataOffline = true;
            }
            if (bandNumberForBandPeak != s.bandNumberForBandPeak)
            {
                bandNumberForBandPeak = s.bandNumberForBandPeak;
                actions.clearAllData = true;
                actions.clearAllDataOffline = true;
            }
            this.firstApplyDone = true;
        }

        /// <summary>
        /// Shared by the spectrum, time and slice slave paths. It is like ApplySettings without the
        /// scale-type, reference, visibility and amplitude parts, and it adds the BasedOnMainWindow
        /// mode.
        /// </summary>
        public void ApplySpectrumSlaveSettingsHelp(AxisValueSettings s, SettingsActions actions)
        {
            if (this.layout.Notation != s.notation)
            {
                layout.Notation = s.notation;
                using (Graphics g = control.CreateGraphics())
                {
                    if (layout.DoLayout(g))
                        actions.FullLayout = true;
                    else
                        control.Invalidate();
                }
            }

            bool wasManual = this.mode == ScalingMode.Manual;
            ScalingMode oldMode = this.mode;
            double oldManualMin = ManualMinMax.LastManualMin;
            double oldManualMax = ManualMinMax.LastManualMax;
            this.mode = s.scalingMode;
            ManualMinMax.Update(s.minManual, s.maxManual);
            // Unlike ApplySettings, firstApplyDone is only set inside this block.
            if (!firstApplyDone || oldMode != this.mode || s.scalingMode == ScalingMode.Manual)
            {
                this.mode = s.scalingMode;
                ManualMinMax.OnManualScaleUpdated();
                if (mode == ScalingMode.Manual)
                {
                    if (!wasManual || oldManualMin != ManualMinMax.LastManualMin || oldManualMax != ManualMinMax.LastManualMax)
                    {
                        ZoomClear(false);
                        this.scale.SetRange(ManualMinMax.LastManualMin, ManualMinMax.LastManualMax);
                        actions.FullLayout = true;
                    }
                }
                else if (mode == ScalingMode.BasedOnMainWindow)
                {
                    // Copies the full range of the main window's synchronization-curve axis, then
                    // replays that axis's zoom stack in order so this axis ends at the same zoom
                    // depth. For example, stacked zooms to 0..50 then 10..20 are applied as two
                    // nested ZoomByValues calls.
                    AcManager mainAcmanager = manager.GetView().Manager.AcManager;
                    AxisValue synAx = mainAcmanager.GetValueAxis(mainAcmanager.GetSynchronizationCurve());
                    ZoomClear(false);
                    this.scale.SetRange(synAx.scale.Min, synAx.scale.Max);
                    foreach (ScaleDouble scaleDouble in synAx.zoomStack)
                    {
                        ZoomByValues(scaleDouble.Min, scaleDouble.Max, true);
                    }
                    actions.FullLayout = true;
                }
                else
                {
                    // The slider history is reset before autoscaling so that earlier extremes do
                    // not widen the new range.
                    ResetAutoScalingHistory();
                    ZoomClear(false);
                    if (DynAutoScale(DateTime.Now.Ticks))
                        actions.FullLayout = true;
                }

                try
                {
                    using (Graphics g = control.CreateGraphics())
                    {
                        if (layout.DoLayout(g))
                            actions.FullLayout = true;
                        else
                            control.Invalidate();
                    }
                }
                catch (Exception ex)
                {
                    garroVik.DebugFormat(ex.StackTrace);
                }
                firstApplyDone = true;
            }

            if (prefPos != s.prefPosition)
            {
                prefPos = s.prefPosition;
                manager.UpdatePositions();
                actions.FullLayout = true;
            }
        }
        /// <summary>
        /// Only the spectrum slave path rebuilds the scale on a scale-type change; the time and
        /// slice paths keep the current scale type.
        /// </summary>
        public void ApplySpectrumSlaveSettings(AxisValueSettings s, SettingsActions actions)
        {
            ScaleType type = this.CurrentScaleType;
            if (s.scaleType != type)
            {
                manager.ZoomClear(false);
                this.scale.Scaled -= this.OnScaled;
                if (s.scalingMode == ScalingMode.Manual)
                    this.scale = ScaleDouble.Create(s.scaleType, double.MinValue, double.MaxValue, s.minManual.IsStatic() ? s.minManual.DefaultValue : -1.0, s.maxManual.IsStatic() ? s.maxManual.DefaultValue : 1.0);
                else
                    this.scale = ScaleDouble.Create(s.scaleType, double.MinValue, double.MaxValue, s.min, s.max);
                this.scale.Scaled += this.OnScaled;
                actions.FullLayout = true;
            }

            ApplySpectrumSlaveSettingsHelp(s, actions);
        }

        public void ApplyTimeSlaveSettings(AxisValueSettings s, SettingsActions actions)
        {
            ApplySpectrumSlaveSettingsHelp(s, actions);
        }

        public void ApplySliceSlaveSettings(AxisValueSettings s, SettingsActions actions)
        {
            ApplySpectrumSlaveSettingsHelp(s, actions);
        }

        public bool IsManualScale
        {
            get
            {
                return mode == ScalingMode.Manual;
            }
        }

		public override IGraphManager Manager
		{
			get
			{
				return manager;
			}
		}

		public override ScaleDouble Scale
		{
			get
			{
				return scale;
			}
		}

        /// <summary>
        /// In the waterfall, the colors of the subplots are based on the axis value scale. This scale property visible range when: 
        ///     1. ScalingMode: AutoZoom, DynAutoInc, DynAuto, BasedOnMainWindow
        ///     2. There is no zoom active
        /// this property returns the visible Min and Max instead of the scale. In the waterfall you want to see the colors changing,
        /// also when there is no zoom active. Thus using the min and max of the visible range for painting colors makes mush more sense in these cases.
        /// Manual: there is no change in behaviour: we return the overall scale
        /// When there is a zoom in a non Manual mode: we also return the overall scale
        /// </summary>
        public ScaleDouble ScaleForPaintingColorsInWaterfall
        {
            get
            {
                // Manual ranges are always used as they are for colors.
                if (mode == ScalingMode.Manual)
                    return scale;

                double visMin, visMax;
                // If no visible curve reports extremes, or the merged values are infinite, the
                // overall scale is used.
                if (GetVisibleExtremes(out visMin, out visMax) && !(double.IsInfinity(visMin) || double.IsInfinity(visMax)))
                {
                    ScaleDouble scaleForColors = ScaleDouble.Create(scale.Type, visMin, visMax);
                    return scaleForColors;
                }
                else
                    return scale;
            }
        }

		public override AxisLayout Layout
		{
			get
			{
				return layout;
			}
		}

		public override AxisControl Control
		{
			get
			{
				return control;
			}
		}

		public override Position PrefPos
		{
			get
			{
				return prefPos;
			}
		}

		public override bool IsAlone()
		{
			return manager.IsAloneAc(this);
		}

		public override bool AllowMouseEvents()
		{
			return true;
		}

		public override bool Hidden
		{
			get
			{
				return hidden;
			}
			set
			{
				hidden = value;
			}
		}

		public override ScaleType CurrentScaleType
		{
			get
			{
				return scale.Type;
			}
		}

        // Extends the range found when autoscaling or when dragging the axis, and makes sure
        // the resulting range is not too small.
        // additionalAutoScalePercentage = 0.2 !! see top of this file (no extra space in contour layout)

        private double ActualAddAutoScalePerc
        {
            get
            {
                Manager man = manager as Manager;
                if (man != null && man.LayoutManager.LayoutMode == LayoutMode.Contour)
                    return 0.0;
                else
                    return additionalAutoScalePercentage;
            }
        }

		/// <summary>
		/// Pads the raw range and enforces a minimum span and a ±1E+35 bound. Example with linear
		/// 0..10: diff 10, max becomes 11 and min becomes -1, or 0 when negatives are avoided. The
		/// span of 11 exceeds the minimum, so 0..11 or -1..11 is kept, unless the manager's forced
		/// visible values extend it.
		/// </summary>
		protected void ExtendMinMaxAutoScale(ref double min, ref double max)
		{
			double inputMin = min;

				double diff = Math.Abs(max - min);
				max = max + (ActualAddAutoScalePerc/ 2.0) * diff;
				// Log and dB scales keep the input min and are only padded upward.
				if (CurrentScaleType == ScaleType.DecibelAmpl || CurrentScaleType == ScaleType.Logarithmic)
				{
					min = inputMin;
				}
				else
				{	//extend down automatic scaling
					min = min - ((ActualAddAutoScalePerc / 2.0) * diff);
					// When min is clamped to zero, max is raised to at least LOWER_RANGE so the
					// range never collapses to 0..0.
					if ((min < 0) && this.AvoidNegativeValues())
					{
						min = 0;
						if (max < LOWER_RANGE)
							max = LOWER_RANGE;
					}
				}


		
			// The manager can force values to stay visible; the range is only widened to include
			// them, never narrowed.
			double tempUpperY = this.manager.GetForcedUpperVisibleYValue();
			if (tempUpperY > max)
			{
				max = tempUpperY;
			}

			double tempLowerY = this.manager.GetForcedLowerVisibleYValue();
			if (tempLowerY < min)
			{
				min = tempLowerY;
			}
			double minForResultingMinMax = LOWER_RANGE;
			double centerMinMax = (min + max) / 2.0;
			// For a flat range the minimum span is the larger of 1 and 1 % of the center. For
			// example, 5..5 gets a span of 1 and becomes 4.5..5.5.
			if (min == max)
			{
				minForResultingMinMax = Math.Max(1, Math.Abs(centerMinMax) / 100.0);
			}
			else
			{
				//if LOWER_RANGE >= limit, we never enter the loop, but we could still have a difference < Double.Epsilon...
				//=> this gives us a ratio pixelMax/ratio > 100 which raises an exception in ScaleDouble.UpdatePixel.
				minForResultingMinMax = Math.Max(minForResultingMinMax, Math.Abs(centerMinMax) < 1E-30 ? 1E-30 : Math.Abs(centerMinMax) / 100000.0);
			}
			double deltaMinMax = Math.Abs(min - max);
			// The range is re-centred on its midpoint with at least the minimum span. It is
			// shifted to lie inside ±1E+35 if it would cross either bound, and is otherwise
			// changed only when it is too narrow.
			double resultingMinMaxRange = Math.Max(deltaMinMax, minForResultingMinMax);
			double candidateMin = centerMinMax - resultingMinMaxRange / 2.0;
			double candidateMax = centerMinMax + resultingMinMaxRange / 2.0;
			if (candidateMin < -1E+35)
			{
				min = -1E+35;
				max = candidateMin + resultingMinMaxRange;
			}
			else if (candidateMax > 1E+35)
			{
				max = 1E+35;
				min = max - resultingMinMaxRange;
			}
			else if (deltaMinMax < minForResultingMinMax)
			{
				// Keeps the original direction: an inverted input (min > max) stays inverted after
				// widening.
				if (min <= max)
				{
					min = candidateMin;
					max = candidateMax;
				}
				else
				{
					min = candidateMax;
					max = candidateMin;
				}
			}
		}

		/// <summary>
		/// True only in the FFT view mode, for a manager that is not a TimeManager, when none of
		/// the axis's curves has its calculation properties' IsCep flag set.
		/// </summary>
		public bool AvoidNegativeValues()
		{
			if (manager.GetView().Mode != FFTView.ViewMode.FFT)
				return false;
			if (manager is TimeManager)
				return false;

			foreach (ICurve curve in manager.GetCurves(this))
			{
				Curve faCurve = manager.GetView().Manager.AcManager.GetCurveWithCurveId(curve.GetCurveId());
				if (faCurve != null)
				{
					var props = faCurve.SpectrumCalculationInfo?.CalculationProperties;
					if (props != null && props.IsCep)
						return false; //cep values can be negative!
				}
			}

			return true; //for Logs : hide negative values.
		}

		public void ResetAutoScalingHistory()
		{
			this.slider.Reset();
		}

        public void ResetAmplitudeScalingHistory()
        {
            referenceForSignalRetriever?.Reset();
        }

		/// <summary>
		/// Forces a scale rebuild with autoscale bounds of -1..1. In manual mode the manual limits
		/// take precedence. The resulting actions are either handed to the manager or, when
		/// performActions is false, replaced by a layout pass only.
		/// </summary>
		public void ResetMinAndMax(bool performActions)
		{
			ResetAutoScalingHistory();
			AxisValueSettings s = CreateSettings();
			s.min = -1;
			s.max = 1;
			SettingsActions ac = new SettingsActions(false, false);
			ApplySettings(s, ac, true);
			if (performActions)
				manager.PerformActions(ac);
			else
			{
				using (Graphics g = this.Control.CreateGraphics())
				{
					this.layout.DoLayout(g);
				}
			}
		}

		public override bool AutoScale()
		{
			return AutoScale(true);
		}

		/// <summary>
		/// Sets the scale to the padded visible extremes and returns whether min or max changed;
		/// only then are zoom listeners told.
		/// </summary>
		public bool AutoScale(bool bSendZoomInformation = true)
		{
			ResetAutoScalingHistory();

			double visY1, visY2;
			GetVisibleExtremes(out visY1, out visY2);
			// GetVisibleExtremes leaves +/-Infinity when no curve reports data, so this also
			// covers the no-data case.
			if (Double.IsInfinity(visY1) || Double.IsInfinity(visY2))
			{
				return false;
			}

			ExtendMinMaxAutoScale(ref visY1, ref visY2);

			// update scale but only to compare it
			ScaleDouble currentScale = this.CurrentScale;

			// old min and max
			double oldMin = currentScale.Min;
			double oldMax = currentScale.Max;

			// scale to extreme values as (min,max)
			currentScale.SetRange(visY1, visY2);
			// The pixel ratio is computed for the new range; an infinite ratio means the range
			// cannot be mapped to pixels, so the method stops there.
			currentScale.UpdatePixelRatio(this.control.PixelMin, this.control.PixelMax);

			// when its NaN -> no scaling required
			if (Double.IsInfinity(currentScale.Ratio))
			{
				return false;
			}

			currentScale.SetRange(visY1, visY2);
            bool scaleChange = oldMin != currentScale.Min || oldMax != currentScale.Max;
			if (scaleChange && bSendZoomInformation)
			{
				ZoomInformationChangeScale zc = new ZoomInformationChangeScale(currentScale.Min, currentScale.Max);
				if (ZoomInformationHandler != null)
					ZoomInformationHandler(zc);
            }
            return scaleChange;
		}

		/// <summary>
		/// The constructor's scale is replaced by one built from the loaded settings. DecibelAmpl
		/// and Logarithmic are kept and every other type becomes Linear. Manual mode uses static
		/// manual limits, or -1 and 1 if they are not static.
		/// </summary>
		public static AxisValue LoadFromXml(XmlNode node, IGraphManager manager)
		{
			AxisValueSettings s = AxisValueSettings.LoadFromXml(manager.GetView().Mode, node);

			AxisValue axis = new AxisValue(manager, 0);

			axis.scale = s.scaleType == ScaleType.DecibelAmpl ?
				ScaleDouble.Create(ScaleType.DecibelAmpl, Double.MinValue, Double.MaxValue, s.scalingMode == ScalingMode.Manual ? (s.minManual.IsStatic() ? s.minManual.DefaultValue	: -1) : s.min, s.scalingMode == ScalingMode.Manual ? (s.maxManual.IsStatic() ? s.maxManual.DefaultValue : 1) : s.max) :
				s.scaleType == ScaleType.Logarithmic ?
				ScaleDouble.Create(ScaleType.Logarithmic, Double.MinValue, Double.MaxValue, s.scalingMode == ScalingMode.Manual ? (s.minManual.IsStatic() ? s.minManual.DefaultValue : -1) : s.min, s.scalingMode == ScalingMode.Manual ? (s.maxManual.IsStatic() ? s.maxManual.DefaultValue : 1) : s.max)
					: ScaleDouble.Create(ScaleType.Linear, Double.MinValue, Double.MaxValue, s.scalingMode == ScalingMode.Manual ? (s.minManual.IsStatic() ? s.minManual.DefaultValue : -1) : s.min, s.scalingMode == ScalingMode.Manual ? (s.maxManual.IsStatic() ? s.maxManual.DefaultValue : 1) : s.max);

			// The handler is attached to the new scale so OnScaled keeps firing after the
			// replacement.
			axis.scale.Scaled += axis.OnScaled;
			axis.mode = s.scalingMode;
			axis.ManualMinMax.Update(s.minManual, s.maxManual);
			if (s.scalingMode == ScalingMode.Manual)
			{
				// A manual axis does not do the first-time full autoscale.
				axis.firstDynScale = false;
			}

			axis.layout.Notation = s.notation;
			axis.layout.Position = s.prefPosition;
			axis.prefPos = s.prefPosition;
			axis.hidden = s.hidden;

            axis.amplitudeScaling = s.amplitudeScaling;
            axis.referenceForSignalDynSettings = s.referenceForPercentage.Clone();
            axis.bandNumberForBandPeak = s.bandNumberForBandPeak;

            return axis;
		}

		public void SaveToXml(XmlWriter xmlOut)
		{
			CreateSettings().SaveToXml(xmlOut);
		}

		public void GetChannels(List<string> channels)
		{
			ManualMinMax.GetChannels(channels);
		}

		public ScalingMode Mode
		{
			get { return mode; }
		}

		public int ColorIndex
		{
			get
			{
				return this.layout.ColorIndex;
			}
			set
			{
				this.layout.ColorIndex = value;
			}
		}

        private InspectraAmplitudeScaling AmplitudeScaling
        {
            get
            {
                return this.amplitudeScaling;
            }
            set
            {
                this.amplitudeScaling = value;
            }
        }

        /// <summary>
        /// True if any curve on this axis maps to a main-window curve whose CycleCurveSettings has
        /// LiveUpdates on. Missing curves or other settings types count as false.
        /// </summary>
        public bool LiveUpdates
        {
            get
            {
                AcManager mainAcmanager = manager.GetView().Manager.AcManager;
                return manager.GetCurves(this)
                    .Any(x => (mainAcmanager?.GetCurveWithCurveId(x.GetCurveId())?.Settings as CycleCurveSettings)?.LiveUpdates == true);
            }
        }

        public InspectraAmplitudeScaling AmplitudeScalingToUse => GetAmplitudeScalingToUse(this.amplitudeScaling, this.LiveUpdates);

        /// <summary>
        /// UPPER_PART_MAX_CYCLE becomes DFFT while live updates are on; every other value passes
        /// through unchanged.
        /// </summary>
        public static InspectraAmplitudeScaling GetAmplitudeScalingToUse(InspectraAmplitudeScaling amplitudeScaling, bool bLiveUpdates)
        {
            if (amplitudeScaling == InspectraAmplitudeScaling.UPPER_PART_MAX_CYCLE)
            {
                if (bLiveUpdates)
                    return InspectraAmplitudeScaling.DFFT;
                else
                    return amplitudeScaling;
            }

            return amplitudeScaling;
        }

		/// <summary>
		/// Merges the extremes of all non-hidden curves on this axis; for example, curves reporting
		/// 0..4 and -2..3 give -2..4. Returns false if none reported a value, leaving +Infinity and
		/// -Infinity in the outputs.
		/// </summary>
		private bool GetVisibleExtremes(out double vMin, out double vMax)
		{
			vMin = Double.PositiveInfinity;
			vMax = Double.NegativeInfinity;

			bool hasAValue = false;
			foreach (ICurve curve in manager.GetCurves(this))
			{
				if (!curve.IsHidden())
				{
					double min, max;
					bool res = curve.GetVisibleExtremes(out min, out max);
					if (res)
					{
						vMin = Math.Min(vMin, min);
						vMax = Math.Max(vMax, max);
					}
					hasAValue |= res;
				}
			}
			return hasAValue;
		}

		/// <summary>
		/// Called with a time reference. Returns whether the range changed, and notifies zoom
		/// listeners if it did. Manual and BasedOnMainWindow axes are never changed here.
		/// </summary>
		public bool DynAutoScale(long localTimeRef)
		{
			if (mode == ScalingMode.Manual)
			{
				return false;
			}

            if (mode == ScalingMode.BasedOnMainWindow)
            {
                return false;
            }

            double visY1, visY2;
			bool hasAValue = GetVisibleExtremes(out visY1, out visY2);

			// With no data the range falls back to -1..1 and the next data triggers a full
			// AutoScale again.
			if (!hasAValue)
			{
				if (scale.Min != -1 || scale.Max != 1)
				{
					scale.SetRange(-1, 1);
					firstDynScale = true;
					return true;
				}
				else
					return false;
			}

			if (Double.IsInfinity(visY1) || Double.IsInfinity(visY2))
			{
				return false;
			}

			ExtendMinMaxAutoScale(ref visY1, ref visY2);

			// AutoScale reads the extremes and pads them itself, so the values padded above are
			// not used on this path.
			if (firstDynScale)
			{
				firstDynScale = false;
				return AutoScale();
			}

			// update scale but only to compare it
			double oldMin = scale.Min;
			double oldMax = scale.Max;

			// scale to extreme values as (min,max)
			scale.SetRange(visY1, visY2);
			scale.UpdatePixelRatio(control.PixelMin, control.PixelMax);
			// when its NaN -> no scaling required
			if (Double.IsInfinity(scale.Ratio))
			{
				return false;
			}

			// DynAutoInc only grows: with an old range -1..1 and new padded extremes 0..5, the
			// result is -1..5. Other autoscaling modes keep the padded extremes set above.
			if (mode == ScalingMode.DynAutoInc)
			{
				visY1 = Math.Min(oldMin, visY1);
				visY2 = Math.Max(oldMax, visY2);
				scale.SetRange(visY1, visY2);
			}
			else if (mode == ScalingMode.DynAuto)
			{
				//first autoscaling was slower than the others : timerInterval = rand(1000)
				slider.Add(visY1, visY2, localTimeRef);
				scale.SetRange(slider.MinMin, slider.MaxMax);
			}

			bool scaleChange = scale.Min != oldMin || scale.Max != oldMax;

			if (scaleChange)
			{
				ZoomInformationChangeScale zc = new ZoomInformationChangeScale(scale.Min, scale.Max);
				if (ZoomInformationHandler != null)
					ZoomInformationHandler(zc);
			}

			return scaleChange;
		}

        /// <summary>
        /// Lets ManualMinMax compute the manual range, and notifies zoom listeners with the new
        /// limits only when it reports a change.
        /// </summary>
        public bool ManualScale(bool bSendZoomInformation)
        {
            bool res = ManualMinMax.ManualScale();
            if (res && bSendZoomInformation)
            {
                ZoomInformationChangeScale zc = new ZoomInformationChangeScale(ManualMinMax.LastManualMin, ManualMinMax.LastManualMax);
                if (ZoomInformationHandler != null)
                    ZoomInformationHandler(zc);
            }
            return res;
        }

        public bool CanManualScale()
        {
            return ManualMinMax.CanManualScale();
        }

		void OnScaled(object obj, EventArgs e)
		{
			manager.UpdateBtnManualScale();
		}

		/// <summary>
		/// Returns the multiplier applied to values for the current amplitude scaling: 1 for DFFT,
		/// 2 for SINE and 1/√2 for RMS. Band peak and reference give a percentage; for example, a
		/// reference average of 50 yields 2, so 50 maps to 100.
		/// </summary>
		public double GetAmplitudeScalingFactor(TimeRange timeRange, List<BandResult> bandResults)
		{
            if (this.amplitudeScaling == InspectraAmplitudeScaling.DFFT)
                return 1.0;
            if (this.amplitudeScaling == InspectraAmplitudeScaling.SINE)
                return 2.0;
            if (this.amplitudeScaling == InspectraAmplitudeScaling.RMS)
                return 1 / Math.Sqrt(2.0);
            if (this.amplitudeScaling == InspectraAmplitudeScaling.UPPER_PART_MAX_CYCLE)
            {
                BandResult bandResult = bandResults?.Find(x => x.BandNumber == this.bandNumberForBandPeak);
                // Without the chosen band or an active peak, the method falls through to 1.
                if (bandResult != null && bandResult.PeakActive)
                    return 100.0 / bandResult.Peak;
            }
            else if (this.amplitudeScaling == InspectraAmplitudeScaling.CONSTANT_PERCENTAGE)
            {
                if (referenceForSignalRetriever != null)
                {
                    bool bRetrieved;
                    double referenceValueForPercentage = referenceForSignalRetriever.GetAveragedValue(timeRange, out bRetrieved);
                    // An unavailable or non-positive reference gives 0 instead of a division by
                    // zero or a negative factor.
                    if (!bRetrieved) return 0.0;
                    if (referenceValueForPercentage <= 0.0) return 0.0;
                    return 100.0 / referenceValueForPercentage;
                }
            }

            return 1.0;
		}

		/// <summary>
		/// Manual limits are only advanced while the axis is in manual mode; the reference
		/// retriever is advanced in every mode.
		/// </summary>
		public void Advance(AdvanceInfo[] advanceInfos)
		{
			if (Mode == ScalingMode.Manual)
				ManualMinMax.Advance(advanceInfos);

			referenceForSignalRetriever?.AdvanceTime(advanceInfos);
		}

		public void Advance(long x)
		{
			if (Mode == ScalingMode.Manual)
				ManualMinMax.Advance(x);

			referenceForSignalRetriever?.AdvanceTime(x);
		}

		public bool ColorMode
		{
			get
			{
				var man = manager as Manager;
				if (man != null &&
					man.LayoutManager.LayoutMode == LayoutMode.Contour)
					return true;
				return false;
			}
		}

		/// <summary>
		/// Called twice around a layout-mode switch. Before layout, the layout and control are
		/// swapped if their color type no longer matches ColorMode, and the scale's pixel ratio is
		/// refreshed. After layout, the axis rescales and lays out again.
		/// </summary>
		public void OnLayoutModeChanged(bool bBeforeLayout)
		{
			if (bBeforeLayout)
			{
				if (ColorMode != (layout is AxisColorLayout))
				{
					// The new layout keeps the old color index. The old control is removed from
					// its parent before disposal, and the new one is added at the same parent.
					CreateAxisValueLayout(layout.ColorIndex);
					var parent = ((Control)control).Parent;
					if (parent != null)
						parent.Controls.Remove(control);
					control.Dispose();
					CreateControl();
					if (parent != null)
						parent.Controls.Add(control);
				}

				control.PerformLayout();
				scale.UpdatePixelRatio(control.PixelMin, control.PixelMax);
			}
			else
			{
				//update all layouting after layout..
				ResetAutoScalingHistory();
				using (Graphics g = manager.GetView().CreateGraphics())
				{
					DynAutoScale(DateTime.Now.Ticks);
					layout.DoLayout(g);
				}
			}
		}

		/// <summary>
		/// ARGB colors sampled along the axis, filled by UpdateColorRange and read by GetColor.
		/// </summary>
		int[] colorRange;

		/// <summary>
		/// Maps a 0..1 fraction to a color, clamping outside values. With 1000 entries, 0.25 gives
		/// index 250, -0.1 gives the first entry and 1.2 gives the last.
		/// </summary>
		public int GetColor(double percentage)
		{
			int index = (int)(percentage * colorRange.Length);
			if (index < 0)
				return colorRange[0];

			if (index >= colorRange.Length)
				return colorRange[colorRange.Length - 1];

			return colorRange[index];
		}

		/// <summary>
		/// Returns 1 before any color range has been built.
		/// </summary>
		public int GetNrColors()
		{
			if (colorRange == null)
				return 1;
			return colorRange.Length;
		}

		protected void UpdateColorRange()
		{
			Manager man = manager as Manager;
			// At least 1000 samples are taken; for example, a pixel range of 400 still gives 1000
			// colors.
			int nrColors = Math.Max(control.PixelRange, 1000);

			if ((colorRange == null) || (nrColors != colorRange.Length))
				colorRange = new int[nrColors];

			qualelia.View.Utility.ColorList cl = man.ColorManager.ColorList;


			// In manual mode, sample i maps to the value min + i/n·(max - min). For -10..10 with
			// 1000 samples, entry 500 is the color at 0. The color list's own stops are then
			// written at their exact entries, so 5 lands at entry 750, and a stop exactly at max
			// goes into the last entry.
			if (mode == ScalingMode.Manual)
			{
				double range = CurrentScale.Min;
				double delta = CurrentScale.Max - CurrentScale.Min;
				for (int i = 0; i < colorRange.Length; i++)
				{
					colorRange[i] = cl.GetColor((double)i / (double)nrColors * delta + range).ToArgb();
				}
				for (int i = 0; i < cl.Positions.Count; i++)
				{
					int idx = (int)(((double)cl.Positions[i] - range) / delta * (double)colorRange.Length);
					if (idx >= 0 && idx < colorRange.Length)
					{
						colorRange[idx] = cl.Colors[i].ToArgb();
					}
					else if (idx == colorRange.Length)
					{
						colorRange[colorRange.Length - 1] = cl.Colors[i].ToArgb();
					}
				}
			}
			else
			{
				// In other modes the color list is sampled over 0..1 without reference to the axis
				// values.
				for (int i = 0; i < colorRange.Length; i++)
				{
					colorRange[i] = cl.GetColor((double)i / (double)nrColors).ToArgb();
				}
			}
		}
	}
}
