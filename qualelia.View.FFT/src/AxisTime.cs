/*
 * Provides the time axis of a contour view, mapping plane numbers, timestamps or sorting-signal
 * values to pixels and back. Its ScaleDouble gets its extremes and visible window from the axis
 * type, the manual ranges and the layout's front-ordering flags. Settings come in through
 * ApplySettings or LoadFromXml and go out through CreateSettings and SaveToXml. When anything
 * scale-related changes, the scale is rebuilt, zoom is cleared, and AutoScale or ManualScale sets
 * the visible window. Each scale object gets OnScaled hooked to its Scaled event. Time conversions
 * are made relative to the front plane's center timestamp held by the Atmanager.
 */
using System;
using qualelia.View.Utility;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using qualelia.Client.View;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Hidden outside Contour layout mode; every pixel or value conversion below returns -1 or
    /// long.MinValue when the axis type or the curve data do not allow a mapping.
    /// </summary>
    public class AxisTime : AxisZoom
    {
        /// <summary>
        /// Source of the graph manager, its layout manager and the front plane's center timestamp.
        /// </summary>
        protected Atmanager atManager;

        /// <summary>
        /// Used only when manualNrPlanesAutomatic is false; otherwise ManualNrPlanesToUse follows
        /// the layout's plane count.
        /// </summary>
        protected int manualNrPlanes;
        protected bool manualNrPlanesAutomatic;
        /// <summary>
        /// Width in milliseconds of the visible window for TimeStamps; the scale extremes span six
        /// times this value.
        /// </summary>
        protected int manualTimeRangeMs;
        /// <summary>
        /// Width of the visible window for SortSignal, in sorting-signal units.
        /// </summary>
        protected double manualSignalRange;

        /// <summary>
        /// Chooses which of the three mappings every conversion method uses.
        /// </summary>
        protected AxisTimeType axisTimeType;

        protected ScaleDouble scale;
        /// <summary>
        /// When true, ApplySettings calls AutoScale instead of ManualScale after rebuilding the
        /// scale.
        /// </summary>
        protected bool dynamicAutoscale;

        protected AxisLayout layout;

        protected AxisTimeControl control;
        /// <summary>
        /// Preferred axis position; a change goes through atManager.UpdatePosition in
        /// ApplySettings.
        /// </summary>
        protected Position prefPos;

        /// <summary>
        /// Mode defaults supply the position, type and manual ranges; manualNrPlanesAutomatic and
        /// dynamicAutoscale stay false here and are set only by ApplySettings or LoadFromXml.
        /// </summary>
        public AxisTime(Atmanager atManager, int colorIndex)
        {
            this.atManager = atManager;

            CreateControl();

            AxisTimeSettings s = new AxisTimeSettings(atManager.Manager.View.Mode);

            prefPos = s.prefPosition;

            this.axisTimeType = s.axisTimeType;

            this.manualNrPlanes = s.manualNrPlanes;
            this.manualTimeRangeMs = s.manualTimeRangeMs;
            this.manualSignalRange = s.manualSortingSignalRange;

            // InitScale creates the scale object, so the Scaled handler can only be attached after
            // it.
            InitScale();
            scale.Scaled += OnScaled;

            CreateAxisTimeLayout(colorIndex);
        }

        /// <summary>
        /// Virtual so that a derived axis can supply its own control.
        /// </summary>
        protected virtual void CreateControl()
        {
            control = new AxisTimeControl(this);
        }

        /// <summary>
        /// Notation is taken from AxisValueSettings for the current mode, not from
        /// AxisTimeSettings; the flip flag and value alignment come from the layout manager.
        /// </summary>
        protected virtual void CreateAxisTimeLayout(int colorIndex)
        {
            AxisValueSettings s = new AxisValueSettings(atManager.Manager.GetView().Mode);
            layout = new AxisTimeLayout(
                this, atManager.Manager.GetValueAlign(), atManager.Manager.GetTimePos(prefPos), 
                atManager.Manager.LayoutManager.IsContourTimeAxisFlipped, s.notation, colorIndex );
        }

        public bool DynamicAutoscale { get { return dynamicAutoscale; } }

        /// <summary>
        /// Example: with automatic on and a plane count setting of 12, this returns 12 whatever
        /// manualNrPlanes holds.
        /// </summary>
        public int ManualNrPlanesToUse
        {
            get
            {
                if (manualNrPlanesAutomatic)
                    return atManager.Manager.LayoutManager.PlaneCountSetting;

                return manualNrPlanes;
            }
        }

        /// <summary>
        /// Builds the scale as (extreme min, extreme max, visible min, visible max), reading
        /// axisTimeType and the manual ranges, so these fields must be set before it runs. For an
        /// unknown axis type the current scale is kept.
        /// </summary>
        private void InitScale()
        {
            int p = atManager.Manager.LayoutManager.PlaneCountSetting;

            // afhankelijk van axis type de scale aanpassen
            if (axisTimeType == AxisTimeType.PlaneNumbers)
            {
                // With zero or one plane the axis is 0..1; otherwise it is 1..p, e.g. p = 10 gives
                // extremes and visible window 1..10.
                if (p <= 1)
                    scale = ScaleDouble.Create(ScaleType.Linear, 0, Math.Max(1, p), 0, Math.Max(1, p));
                else
                    scale = ScaleDouble.Create(ScaleType.Linear, 1, Math.Max(1, p), 1, Math.Max(1, p));

                return;
            }

            // Example with a range of 1000 ms: oldest in front gives extremes 0..6000, otherwise
            // -5000..1000; the visible window is 0..1000 in both cases.
            if (axisTimeType == AxisTimeType.TimeStamps)
            {
                if (atManager.Manager.LayoutManager.OldestPlaneInFront)
                    scale = ScaleDouble.Create(ScaleType.Linear, 0, 6 * manualTimeRangeMs, 0, manualTimeRangeMs);
                else
                    scale = ScaleDouble.Create(ScaleType.Linear, -5 * manualTimeRangeMs, manualTimeRangeMs, 0, manualTimeRangeMs);

                return;
            }

            // Mirrors the timestamp case with the condition reversed: highest plane in front
            // extends the extremes into negative values.
            if (axisTimeType == AxisTimeType.SortSignal)
            {
                if (atManager.Manager.LayoutManager.Settings.HighestPlaneInFront)
                    scale = ScaleDouble.Create(ScaleType.Linear, -5 * manualSignalRange, manualSignalRange, 0, manualSignalRange);
                else
                    scale = ScaleDouble.Create(ScaleType.Linear, 0, 6 * manualSignalRange, 0, manualSignalRange);

                return;
            }
        }

        /// <summary>
        /// Snapshot of the current state, also used by SaveToXml.
        /// </summary>
        public virtual AxisTimeSettings CreateSettings()
        {
            AxisTimeSettings s = new AxisTimeSettings(atManager.Manager.GetView().Mode);
            CreateSettingsInternal(s);
            return s;
        }

        /// <summary>
        /// Min and max come from the live scale, so a zoomed or autoscaled window is stored, not
        /// the InitScale defaults.
        /// </summary>
        protected virtual void CreateSettingsInternal(AxisTimeSettings s)
        {
            s.prefPosition = prefPos;
            s.min = scale.Min;
            s.max = scale.Max;
            s.manualNrPlanes = manualNrPlanes;
            s.manualNrPlanesAutomatic = manualNrPlanesAutomatic;
            s.manualTimeRangeMs = manualTimeRangeMs;
            s.manualSortingSignalRange = manualSignalRange;
            s.notation = layout.Notation;
            s.dynamicAutoscale = dynamicAutoscale;
            s.scaleType = this.CurrentScaleType;
            s.axisTimeType = axisTimeType;
        }

        /// <summary>
        /// Same path as ApplySettings but passes true for the blocking flag and a fresh
        /// SettingsActions whose result is discarded.
        /// </summary>
        public void ApplySettingsOnConstruction(AxisTimeSettings s)
        {
            ApplySettings(s, new SettingsActions(false, false), false, true);
        }

        public void ApplySettings(AxisTimeSettings s, SettingsActions actions, bool forceScaleUpdate=false)
        {
            ApplySettings(s, actions, forceScaleUpdate, false);
        }

        /// <summary>
        /// Besides direct setting changes, a rebuild is triggered when the current extremes no
        /// longer fit the layout: a plane count that differs from MaxExtreme, or a front-ordering
        /// flag that no longer matches whether MinExtreme is 0. Example: plane count grows from 10
        /// to 12 while MaxExtreme is 10, so the scale is rebuilt.
        /// </summary>
        public virtual void ApplySettings(AxisTimeSettings s, SettingsActions actions, bool forceScaleUpdate, bool bBlockRescaling)
        {
            int p = atManager.Manager.LayoutManager.PlaneCountSetting;
            ScaleType type = this.CurrentScaleType;
            // This local shadows the field and holds the type in effect before the new settings
            // are applied.
            AxisTimeType axisTimeType = this.CurrentAxisTimeType;

            // if anything relating to the scale and/or nr of planes has changed
            if (s.scaleType != type 
                || s.axisTimeType != axisTimeType
                || s.manualNrPlanesAutomatic != this.manualNrPlanesAutomatic
                || s.manualNrPlanes != this.manualNrPlanes
                || s.manualTimeRangeMs != this.manualTimeRangeMs
                || s.manualSortingSignalRange != this.manualSignalRange
                || ( 
                    (s.axisTimeType == AxisTimeType.PlaneNumbers && this.scale.MaxExtreme != p)
                   || (s.axisTimeType == AxisTimeType.TimeStamps && atManager.Manager.LayoutManager.OldestPlaneInFront && this.scale.MinExtreme != 0)
                   || (s.axisTimeType == AxisTimeType.TimeStamps && !atManager.Manager.LayoutManager.OldestPlaneInFront && this.scale.MinExtreme == 0)
                   || (s.axisTimeType == AxisTimeType.SortSignal && !atManager.Manager.LayoutManager.Settings.HighestPlaneInFront && this.scale.MinExtreme != 0)
                   || (s.axisTimeType == AxisTimeType.SortSignal && atManager.Manager.LayoutManager.Settings.HighestPlaneInFront && this.scale.MinExtreme == 0)
                   || s.dynamicAutoscale != this.dynamicAutoscale)
                || forceScaleUpdate)
            {
                // Fields are copied before InitScale because it reads them to build the new scale.
                this.axisTimeType = s.axisTimeType;
                this.manualTimeRangeMs = s.manualTimeRangeMs;
                this.manualSignalRange = s.manualSortingSignalRange;

                this.manualNrPlanes = s.manualNrPlanes;
                this.manualNrPlanesAutomatic = s.manualNrPlanesAutomatic;
                this.dynamicAutoscale = s.dynamicAutoscale;

                // The handler moves from the old scale to the new one, so the discarded scale no
                // longer triggers button updates.
                this.scale.Scaled -= OnScaled;
                InitScale();
                this.scale.Scaled += OnScaled;

                atManager.Manager.ZoomClear(false, false, true, true);

                // If AutoScale returns false (no synchronization curve or single-plane layout),
                // the window InitScale produced remains.
                if (this.dynamicAutoscale)
                    AutoScale();
                else
                    ManualScale();

                // Tells the caller a full relayout is needed, since the axis range may have
                // changed.
                actions.FullLayout = true;
            }

            // A notation change can alter label sizes; a true result from DoLayout escalates to a
            // full layout, otherwise only this control is repainted.
            if (s.notation != layout.Notation)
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

            // The Atmanager repositions the axis, and the whole view is laid out again.
            if (prefPos != s.prefPosition)
            {
                prefPos = s.prefPosition;
                atManager.UpdatePosition();
                actions.FullLayout = true;
            }
        }
        
        #region property overrides

        public override IGraphManager Manager { get { return atManager.Manager; } }

        public Atmanager AtManager { get { return atManager; } }

        public override ScaleDouble Scale
        {
            get { return scale; }
        }

        public override AxisLayout Layout
        {
            get { return layout; }
        }

        public override AxisControl Control
        {
            get { return control; }
        }

        public override Position PrefPos
        {
            get { return prefPos; }
        }

        #endregion

        /// <summary>
        /// Exposes the int field as a double.
        /// </summary>
        public double ManualTimeRangeMs { get { return manualTimeRangeMs; } }
        public double ManualSignalRange { get { return manualSignalRange; } }
        public bool ManualNrPlanesAutomatic { get { return manualNrPlanesAutomatic; } }
        public int ManualNrPlanes { get { return manualNrPlanes;}}

        public override bool IsAlone() { return false; }
        public override bool AllowMouseEvents() { return true; }
        public override ScaleType CurrentScaleType { get { return scale.Type; } }
        public AxisTimeType CurrentAxisTimeType { get { return axisTimeType; } }

        /// <summary>
        /// Returns true only when the visible window actually changed. The window is narrowed
        /// within the current extremes toward the rear plane of the synchronization curve.
        /// </summary>
        public override bool AutoScale()
        {
            // find out current sync plane
            Curve c = atManager.Manager.AcManager.GetSynchronizationCurve();
            if (null == c)
                return false;

            if (atManager.Manager.LayoutManager.LayoutMode == LayoutMode.SinglePlane)
                return false;

            ScaleDouble s = CurrentScale;

            double max = s.MaxExtreme;
            double min = s.MinExtreme;

            if (axisTimeType == AxisTimeType.PlaneNumbers)
            {
                // Shows the last NbVisualPlanes planes ending at MaxExtreme: with max 10 and 4
                // visual planes, min becomes max(1, 7) = 7, giving 7..10.
                min = Math.Max(min, max - c.NbVisualPlanes + 1);
            }
            else if (axisTimeType == AxisTimeType.TimeStamps)
            {
                CurveData d = c.GetRearCurveData();
                if (d != null)
                {
                    // The rear plane's axis time is clamped into [min, max] and becomes the far
                    // end: max when the oldest plane is in front, min otherwise.
                    double rt = GetAxisTimeByRealTime(d.CenterTime);

                    if (atManager.Manager.LayoutManager.OldestPlaneInFront)
                        max = Math.Min(max, Math.Max(min, rt));
                    else
                        min = Math.Max(min, Math.Min(max, rt));
                }
                else
                {
                    // Without rear data the window falls back to 0..1.
                    min = 0;
                    max = 1;
                }
            }
            else if (axisTimeType == AxisTimeType.SortSignal)
            {
                CurveData d = c.GetRearCurveData();
                if (d != null)
                {
                    // The rear plane's averaged sorting signal, converted to an axis value, bounds
                    // the window from below when the highest plane is in front and from above
                    // otherwise.
                    double sv = GetAxisValueBySignalValue(d.GetAveragedValue(atManager.Manager.LayoutManager.Settings.SortingSignalId));

                    if (atManager.Manager.LayoutManager.Settings.HighestPlaneInFront)
                        min = Math.Max(min, Math.Min(max, sv));
                    else
                        max = Math.Min(max, Math.Max(min, sv));
                }
                else
                {
                    min = 0;
                    max = 1;
                }
            }

            // Previous window kept so the return value can report a change.
            double oldMin = s.Min;
            double oldMax = s.Max;
            s.SetRange(min, max);
            s.UpdatePixelRatio(control.PixelMin, control.PixelMax);

            // SetRange has already been applied at this point; returning false only reports that
            // no usable rescale took place.
            if (double.IsInfinity(s.Ratio))
                return false;			// empty picture, bail

            return oldMin != s.Min || oldMax != s.Max;
        }

        /// <summary>
        /// Builds an axis through the constructor (mode defaults, colour index 0), then replaces
        /// the scale and fields with the stored settings. dynamicAutoscale is not taken from the
        /// stored settings.
        /// </summary>
        public static AxisTime LoadFromXml(XmlNode node, Manager manager)
        {
            AxisTimeSettings s = AxisTimeSettings.LoadFromXml(manager.View.Mode, node);

            AxisTime time = new AxisTime(manager.AtManager, 0);

            int p = manager.LayoutManager.PlaneCountSetting;

            if (s.axisTimeType == AxisTimeType.PlaneNumbers)
            {
                // Unlike InitScale, the visible window here shows the last n planes: p = 10 and n
                // = 4 gives extremes 1..10 and window 7..10.
                int n = s.manualNrPlanesAutomatic ? p : s.manualNrPlanes;

                if (p <= 1)
                    time.scale = ScaleDouble.Create(ScaleType.Linear, 0, 1, 0, 1);
                else
                    time.scale = ScaleDouble.Create(ScaleType.Linear, 1, p, Math.Max(1, p - n + 1), p);
            }
            else if (s.axisTimeType == AxisTimeType.TimeStamps)
            {
                if (time.atManager.Manager.LayoutManager.OldestPlaneInFront)
                    time.scale = ScaleDouble.Create(ScaleType.Linear, 0, 6 * s.manualTimeRangeMs, 0, s.manualTimeRangeMs);
                else
                    time.scale = ScaleDouble.Create(ScaleType.Linear, -5 * s.manualTimeRangeMs, s.manualTimeRangeMs, 0, s.manualTimeRangeMs);
            }
            else if (s.axisTimeType == AxisTimeType.SortSignal)
            {
                if (time.atManager.Manager.LayoutManager.Settings.HighestPlaneInFront)
                    time.scale = ScaleDouble.Create(ScaleType.Linear, -5 * s.manualSortingSignalRange, s.manualSortingSignalRange, 0, s.manualSortingSignalRange);
                else
                    time.scale = ScaleDouble.Create(ScaleType.Linear, 0, 6 * s.manualSortingSignalRange, 0, s.manualSortingSignalRange);
            }

            // The scale held now gets OnScaled attached so that range changes refresh the
            // manual-scale button.
            time.scale.Scaled += time.OnScaled;
            time.manualNrPlanes = s.manualNrPlanes;
            time.manualTimeRangeMs = s.manualTimeRangeMs;
            time.axisTimeType = s.axisTimeType;
            time.manualSignalRange = s.manualSortingSignalRange;
            time.manualNrPlanesAutomatic = s.manualNrPlanesAutomatic;

            // Position is also written to the layout directly, since no UpdatePosition call runs
            // here.
            time.layout.Notation = s.notation;
            time.layout.Position = s.prefPosition;

            time.prefPos = s.prefPosition;

            return time;
        }

        /// <summary>
        /// Writes the CreateSettings snapshot; LoadFromXml reads the same format back.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            AxisTimeSettings s = CreateSettings();
            s.SaveToXml(xmlOut);
        }

        public int ColorIndex
        {
            set { layout.ColorIndex = value; }
            get { return layout.ColorIndex; }
        }

        #region scale methoden

        /// <summary>
        /// Returns true only when the range changed. It returns false when the manager is not a
        /// concrete Manager, the target window is already shown, or the relevant manual value is
        /// NaN or infinite.
        /// </summary>
        public bool ManualScale()
        {
            if (!CanManualScale())
                return false;

            if (axisTimeType == AxisTimeType.PlaneNumbers && DoubleEx.IsNaNOrInfinity(ManualNrPlanesToUse))
                return false;
            if (axisTimeType == AxisTimeType.TimeStamps && DoubleEx.IsNaNOrInfinity(manualTimeRangeMs))
                return false;
            if (axisTimeType == AxisTimeType.SortSignal && DoubleEx.IsNaNOrInfinity(manualSignalRange))
                return false;

            double oldMin = CurrentScale.Min;
            double oldMax = CurrentScale.Max;
            double newMin = 0;
            double newMax = 0;

            if (GetMinMaxForManualScale(ref newMin, ref newMax))
            {
                CurrentScale.SetRange(newMin, newMax);

                return oldMin != CurrentScale.Min || oldMax != CurrentScale.Max;
            }

            return false;
        }


        /// <summary>
        /// Used to tell whether a manual rescale would change anything; both conditions must hold.
        /// </summary>
        public bool CanManualScale()
        {
            if (!(this.Manager is Manager))
                return false;

            double min = 0, max = 0;
            return GetMinMaxForManualScale(ref min, ref max)
                && (this.CurrentScale.Min != min || this.CurrentScale.Max != max);
        }

        /// <summary>
        /// Computes the manual window without touching the scale. For any other axis type the
        /// caller's values pass through unchanged and true is still returned.
        /// </summary>
        private bool GetMinMaxForManualScale(ref double min, ref double max)
        {
            Manager m = this.Manager as Manager;
            if (m == null)
                return false;

            if (axisTimeType == AxisTimeType.PlaneNumbers)
            {
                if (m.LayoutManager.PlaneCountSetting <= 1)
                {
                    min = 0;
                    max = 1;
                }
                else if (m.LayoutManager.ReversedVisiblePlanenumbers)
                {
                    min = 1;
                    max = Math.Min(ManualNrPlanesToUse, m.LayoutManager.PlaneCountSetting);
                }
                else
                {
                    // Normal numbering shows the last planes: n = 4 and 10 planes gives max(1, 7)
                    // = 7 up to 10.
                    min = Math.Max(1, m.LayoutManager.PlaneCountSetting - ManualNrPlanesToUse + 1);
                    max = m.LayoutManager.PlaneCountSetting;
                }
            }
            else if (axisTimeType == AxisTimeType.TimeStamps)
            {
                // Same 0..range window that InitScale sets as the visible part.
                min = 0;
                max = manualTimeRangeMs;
            }
            else if (axisTimeType == AxisTimeType.SortSignal)
            {
                min = 0;
                max = manualSignalRange;
            }

            return true;
        }

        /// <summary>
        /// Runs on every range change of the current scale.
        /// </summary>
        private void OnScaled(object obj, EventArgs e)
        {
            atManager.Manager.UpdateBtnManualScale();
        }

        #endregion

        public override bool Hidden { get 
        {
            return atManager.Manager.LayoutManager.LayoutMode != LayoutMode.Contour;
        }}

        /// <summary>
        /// Maps a record to a pixel through its plane number, center time or averaged sorting
        /// signal, depending on the axis type. A plane number below 1 is treated as not shown.
        /// </summary>
        public int GetPixelByRecord(int selectedRecord)
        {
            if (axisTimeType == AxisTimeType.PlaneNumbers)
            {
                int pn = atManager.Manager.LayoutManager.GetVisiblePlaneNumber(selectedRecord);
                if (pn >= 1)
                    return CurrentScale.TransformToPixel(pn);
            }
            else if (axisTimeType == AxisTimeType.TimeStamps)
            {
                Curve c = atManager.Manager.AcManager.GetSynchronizationCurve();
                if (c != null)
                {
                    CurveData d = c.GetCurveData(selectedRecord);
                    if (d != null)
                        return GetPixelByRealTime(d.CenterTime);
                }
            }
            else if (axisTimeType == AxisTimeType.SortSignal)
            {
                Curve c = atManager.Manager.AcManager.GetSynchronizationCurve();
                if (c != null)
                {
                    CurveData d = c.GetCurveData(selectedRecord);
                    if (d != null)
                    {
                        double sv = d.GetAveragedValue(atManager.Manager.LayoutManager.Settings.SortingSignalId);
                        // double.MinValue marks a record without an averaged sorting value.
                        if (sv == double.MinValue)
                            return -1;
                        return GetPixelBySignalValue(sv);
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Signal value to axis value (relative to the front plane), then to a pixel.
        /// </summary>
        public int GetPixelBySignalValue(double signalValue)
        {
            if (axisTimeType != AxisTimeType.SortSignal)
                return -1;

            double av = GetAxisValueBySignalValue(signalValue);

            return CurrentScale.TransformToPixel(av);
        }

        public int GetPixelByRealTime(long realTime)
        {
            if (axisTimeType != AxisTimeType.TimeStamps)
                return -1;

            double atm = GetAxisTimeByRealTime(realTime);

            return CurrentScale.TransformToPixel(atm);
        }

        /// <summary>
        /// Inverse of GetAxisTimeByRealTime, in ticks of 10,000 per millisecond; the cast drops
        /// fractions of a millisecond. Oldest in front: axis 250 gives front + 2,500,000 ticks.
        /// Otherwise the front sits at the range end: with range 1000, axis 250 gives front minus
        /// 750 ms.
        /// </summary>
        public long GetRealTimeByAxisTime(double axisValueMs)
        {
            long frontCenterTime = atManager.GetFrontCenterTimestamp();

            if (this.Manager.GetView().Manager.LayoutManager.OldestPlaneInFront)
            {
                long delta = (long)axisValueMs * TimeSpan.TicksPerMillisecond;
                return frontCenterTime + delta;
            }
            else
            {
                long manualRange = (long)this.ManualTimeRangeMs * TimeSpan.TicksPerMillisecond;
                long rightDelta = (long)axisValueMs * TimeSpan.TicksPerMillisecond;
                long leftDelta = frontCenterTime - (manualRange) + rightDelta;
                return leftDelta;
            }
        }

        /// <summary>
        /// The tick value is formatted through the view's time synchronizer.
        /// </summary>
        public string GetRealTimeStringByAxisTime(double axisValueMs)
        {
            long ts = GetRealTimeByAxisTime(axisValueMs);

            return WaterfallAxisManager.ConvertToTime(this.Manager.GetView().ViewHost3.TimeSynchronizer, ts);
        }

        /// <summary>
        /// Pixel to axis value through the current scale, then to a timestamp according to the axis
        /// type.
        /// </summary>
        public long RealTimeByPixel(int pixel)
        {
            double v = CurrentScale.TransformToScale(pixel);
            return GetRealTimeByValue(v);
        }

        /// <summary>
        /// Returns long.MinValue when no timestamp can be found.
        /// </summary>
        public long GetRealTimeByValue(double axisValue)
        {
            if (axisTimeType == AxisTimeType.PlaneNumbers)
            {
                Curve c = atManager.Manager.AcManager.GetSynchronizationCurve();
                if (null != c)
                    return c.GetTime(axisValue - 1);
            }
            else if (axisTimeType == AxisTimeType.TimeStamps)
            {
                return GetRealTimeByAxisTime(axisValue);
            }
            else if (axisTimeType == AxisTimeType.SortSignal)
            {
                Curve c = atManager.Manager.AcManager.GetSynchronizationCurve();

                // The signal-to-record lookup needs the curve's painter to be a ContourPainter.
                ContourPainter p = c != null ? c.painter as ContourPainter : null;
                if (p != null)
                    return c.GetTime(p.GetRecordBySignalValue(axisValue));
            }

            return long.MinValue;
        }

        /// <summary>
        /// Inverse of GetAxisValueBySignalValue. With a front signal of 50 and a range of 20:
        /// highest in front maps axis 20 to 50 and axis 0 to 30; otherwise axis 0 maps to 50 and
        /// axis 20 to 70.
        /// </summary>
        public double GetSignalValueByAxisValue(double axisValue)
        {
            if (axisTimeType != AxisTimeType.SortSignal)
                return -1;

            Curve c = atManager.Manager.AcManager.GetSynchronizationCurve();
            if (c == null)
                return -1;

            CurveData d = c.GetFrontCurveData();
            if (d == null)
                return -1;

            double currentSignalValue = d.GetAveragedValue(atManager.Manager.LayoutManager.Settings.SortingSignalId);
            if (currentSignalValue == double.MinValue)
                return -1;

            if (atManager.Manager.LayoutManager.Settings.HighestPlaneInFront)
                return axisValue - manualSignalRange + currentSignalValue;
            else
                return axisValue + currentSignalValue;
        }

        /// <summary>
        /// Returns -1 on failure. Check with front 50 and range 20, highest in front: 20 - 50 + 50
        /// gives 20, the top of the window, for the front plane's own value.
        /// </summary>
        public double GetAxisValueBySignalValue(double signalValue)
        {
            if (axisTimeType != AxisTimeType.SortSignal)
                return -1;

            Curve c = atManager.Manager.AcManager.GetSynchronizationCurve();
            if (c == null)
                return -1;

            CurveData d = c.GetFrontCurveData();
            if (d == null)
                return -1;

            double currentSignalValue = d.GetAveragedValue(atManager.Manager.LayoutManager.Settings.SortingSignalId);
            if (currentSignalValue == double.MinValue)
                return -1;

            if (atManager.Manager.LayoutManager.Settings.HighestPlaneInFront)
                return manualSignalRange - currentSignalValue + signalValue;
            else
                return signalValue - currentSignalValue;
        }

        /// <summary>
        /// Oldest in front: axis = (real - front) ms, with integer division truncating toward zero.
        /// Otherwise: axis = range - (front - real); with range 1000 and real 300 ms before the
        /// front, this gives 700.
        /// </summary>
        public double GetAxisTimeByRealTime(long realTime)
        {
            if (axisTimeType != AxisTimeType.TimeStamps)
                return -1;

            long frontCenterTime = atManager.GetFrontCenterTimestamp();

            if (atManager.Manager.LayoutManager.OldestPlaneInFront)
            {
                return (realTime - frontCenterTime) / TimeSpan.TicksPerMillisecond;
            }
            else
            {
                // The int range is multiplied by the long tick constant, so the product is
                // computed as long.
                long manualRange = manualTimeRangeMs * TimeSpan.TicksPerMillisecond;
                long midDelta = frontCenterTime - realTime;
                long leftDelta = (manualRange) - midDelta;
                return leftDelta / TimeSpan.TicksPerMillisecond;
            }
        }
    }
}
