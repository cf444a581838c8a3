using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;

using qualelia.View.Orbit.Properties;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.Utility;
using qualelia.View.Utility.UserStrings.UI;

namespace qualelia.View.Orbit
{
    /// <summary>
    /// Represents a value axis.
    /// </summary>
    /// <remarks>Do not derive you class from this class as modifications are 
    /// very likely to break the class.</remarks>
    internal class AxisValue : AxisZoom
    {
        /// <summary>
        /// Constructs a new AxisValue.
        /// </summary>
        /// <param name="manager">The AxisManager to which this axis belongs.</param>
        /// <param name="colorIndex">The start index of the color list.</param>
        /// <param name="number">The number of the axis.</param>
        /// <param name="bMainAxis">True if this is the main axis; false if this is the value axis</param>
        public AxisValue(Manager manager, int colorIndex, int number, bool bMainAxis)
        {
            MainAxis = bMainAxis;
            this.manager = manager;
            control = new AxisValueControl(this);
            LayoutManager layoutManager = manager.LayoutManager;

            AxisValueSettings settings = new AxisValueSettings(number, bMainAxis, manager.View.Mode);

            this.Mode = settings.mode;
            this.prefPos = settings.prefPosition;
            this.Name = settings.name;
            this.bLabelZero = settings.bLabelZero;
            this.DecimalPlaces = settings.decimalPlaces;
            ColorStyle = settings.ColorStyle;
            CustomColorIndex = settings.CustomColorIndex;
            this.Flipped = settings.Flipped;
            this.bShowAxis = settings.ShowAxis;
            this.labelType = settings.LabelType;
            this.customLabel = settings.CustomLabel;
            this.dynamicZeroLabelSettings = settings.dynamicZeroLabel.Clone();
            this.dynamicZeroLabel = new DynValue();
            dynamicZeroLabel.ApplyConfiguration(dynamicZeroLabelSettings, manager.View.Provider, null);
            this.dynamicMinSettings = settings.dynamicMin.Clone();
            this.dynamicMin = new DynValue();
            dynamicMin.ApplyConfiguration(dynamicMinSettings, manager.View.Provider, null);
            this.dynamicMaxSettings = settings.dynamicMax.Clone();
            this.dynamicMax = new DynValue();
            dynamicMax.ApplyConfiguration(dynamicMaxSettings, manager.View.Provider, null);
            // The outer limits span the full double range, so only settings.min and settings.max
            // restrict the initial scale.
            this.scale = ScaleDouble.Create(ScaleType.Linear, double.MinValue, double.MaxValue,
                                         settings.min, settings.max);
            scale.Scaled += OnScaled;
            BaseAxisAutoscaleType = settings.BaseAxisAutoscaleType;
            this.bShowFullCircle = settings.ShowFullCircle;
            // The registry default is used here rather than the settings value; LoadFromXml and
            // ApplySettings overwrite it.
            this.MinCirclePercentage = AxisValueSettings.GetMinCirclePercentageDefault(manager.View.Mode);
            layout = new AxisValueLayout(this, layoutManager.ValueAlign, layoutManager.GetValuePos(this.prefPos), 
                Flipped, settings.notation, colorIndex);
        }
        /// <summary>
        /// Clean up any resources used.
        /// </summary>
        public override void Dispose()
        {
            // dynamicZeroLabel is null if constructor throws exception
            dynamicZeroLabel?.Remove(manager.View.Provider);
            // dynamicMin is null if constructor throws exception
            dynamicMin?.Remove(manager.View.Provider);
            // dynamicMax is null if constructor throws exception
            dynamicMax?.Remove(manager.View.Provider);
        }
        /// <summary>
        /// Returns a settings object reflecting the current state of this <see cref="AxisValue">AxisValue</see>.
        /// </summary>
        public AxisValueSettings CreateSettings()
        {
            return new AxisValueSettings(0, MainAxis, manager.View.Mode)
                       {
                           mode = Mode, 
                           prefPosition = layout.Position,
                           min = scale.Min, 
                           max = scale.Max, 
                           notation = layout.Notation,
                           name = Name,
                           bLabelZero = bLabelZero,
                           decimalPlaces = DecimalPlaces,
                           dynamicZeroLabel = dynamicZeroLabelSettings.Clone(),
                           dynamicMin = dynamicMinSettings.Clone(),
                           dynamicMax = dynamicMaxSettings.Clone(),
                           minCirclePercentage = MinCirclePercentage,
                           bShowMinMax = ShowMinMax,
                           ColorStyle = ColorStyle,
                           CustomColorIndex = CustomColorIndex,
                           LabelType = labelType,
                           CustomLabel = customLabel,
                           Flipped = Flipped,
                           ShowAxis = bShowAxis,
                           ShowFullCircle = bShowFullCircle,
                           BaseAxisAutoscaleType = BaseAxisAutoscaleType
                       };
        }
        /// <summary>
        /// Constructs a new AxisValue by using the information stored in an XML node.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="manager"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        public static AxisValue LoadFromXml(XmlNode node, Manager manager, int number)
        {
            AxisValueSettings settings = AxisValueSettings.LoadFromXml(node, manager.View.Mode, number);
            AxisValue axis = new AxisValue(manager, 0, number, settings.MainAxis);
            // The constructor already built a scale from registry defaults; it is replaced with
            // the XML range and the Scaled handler is reattached to the new instance.
            axis.scale = ScaleDouble.Create(ScaleType.Linear, double.MinValue, double.MaxValue,
                                         settings.min, settings.max);
            axis.scale.Scaled += axis.OnScaled;
            axis.Mode = settings.mode;
            if (settings.mode == ScalingMode.Manual)
                axis.firstDynScale = false;
            axis.layout.Notation = settings.notation;
            axis.layout.Position = settings.prefPosition;
            axis.Name = settings.name;
            // The loaded settings objects are stored without cloning, unlike in ApplySettings.
            axis.dynamicZeroLabelSettings = settings.dynamicZeroLabel;
            axis.dynamicZeroLabel.ApplyConfiguration(settings.dynamicZeroLabel, manager.View.Provider, null);
            axis.dynamicMinSettings = settings.dynamicMin;
            axis.dynamicMin.ApplyConfiguration(settings.dynamicMin, manager.View.Provider, null);
            axis.dynamicMaxSettings = settings.dynamicMax;
            axis.dynamicMax.ApplyConfiguration(settings.dynamicMax, manager.View.Provider, null);
            axis.bLabelZero = settings.bLabelZero;
            axis.DecimalPlaces = settings.decimalPlaces;
            axis.MinCirclePercentage = settings.minCirclePercentage;
            axis.ShowMinMax = settings.bShowMinMax;
            axis.ColorStyle = settings.ColorStyle;
            axis.CustomColorIndex = settings.CustomColorIndex;
            axis.labelType = settings.LabelType;
            axis.customLabel = settings.CustomLabel;
            axis.Flipped = settings.Flipped;
            axis.bShowAxis = settings.ShowAxis;
            axis.BaseAxisAutoscaleType = settings.BaseAxisAutoscaleType;
            axis.bShowFullCircle = settings.ShowFullCircle;
            return axis;
        }
        /// <summary>
        /// Writes the current settings of this axis to <paramref name="xmlOut"/>.
        /// </summary>
        /// <param name="xmlOut"></param>
        public void SaveToXml(XmlWriter xmlOut)
        {
            CreateSettings().SaveToXml(xmlOut);
        }
        /// <summary>
        /// Applies the settings from <paramref name="settings"/> to the axis.
        /// </summary>
        /// <param name="settings">The new settings to be applied.</param>
        /// <param name="actions">Indicates which actions need to be taken after changing the settings</param>
        /// <returns>True if the scaling of the axis changed.</returns>
        public bool ApplySettings(AxisValueSettings settings, SettingsActions actions)
        {
            bool bScaleChanged;
            bool bScalingSettingsChanged = BaseAxisAutoscaleType != settings.BaseAxisAutoscaleType ||
                bShowFullCircle != settings.ShowFullCircle ||
                MinCirclePercentage != settings.minCirclePercentage;
            if (settings.notation != layout.Notation)
            {
                layout.Notation = settings.notation;
                using (Graphics g = control.CreateGraphics())
                {
                    if (layout.DoLayout(g))
                    {
                        actions.FullLayout = true;
                    }
                    else
                        control.Invalidate();
                }
            }
            MainAxis = settings.MainAxis;
            Name = settings.name;
            bLabelZero = settings.bLabelZero;
            dynamicZeroLabelSettings = settings.dynamicZeroLabel.Clone();
            dynamicZeroLabel.ApplyConfiguration(dynamicZeroLabelSettings, manager.View.Provider, null);

            dynamicMinSettings = settings.dynamicMin.Clone();
            dynamicMin.ApplyConfiguration(dynamicMinSettings, manager.View.Provider, null);

            dynamicMaxSettings = settings.dynamicMax.Clone();
            dynamicMax.ApplyConfiguration(dynamicMaxSettings, manager.View.Provider, null);
            MinCirclePercentage = settings.minCirclePercentage;
            ShowMinMax = settings.bShowMinMax;
            DecimalPlaces = settings.decimalPlaces;
            labelZero = FormatZeroLabel(dynamicZeroLabel.CurrentValue);
            ColorStyle = settings.ColorStyle;
            CustomColorIndex = settings.CustomColorIndex;
            labelType = settings.LabelType;
            customLabel = settings.CustomLabel;
            Flipped = settings.Flipped;
            bShowAxis = settings.ShowAxis;
            layout.Flipped = Flipped;
            BaseAxisAutoscaleType = settings.BaseAxisAutoscaleType;
            bShowFullCircle = settings.ShowFullCircle;

            bScaleChanged = false;
            // Manual mode always rescales, because its dynamic limits may have changed; the other
            // modes rescale only when a scaling setting changed.
            if (Mode != settings.mode || settings.mode == ScalingMode.Manual ||
                bScalingSettingsChanged)
            {
                // The circle limits are reset to their sentinels so the next automatic pass does
                // not merge stale incremental limits.
                minCircleValue = double.MaxValue;
                maxCircleValue = double.MinValue;
                centerValue = 0;

                Mode = settings.mode;
                if (Mode == ScalingMode.Manual)
                    ManualScale();
                else
                    bScaleChanged = true;
                using (Graphics g = control.CreateGraphics())
                {
                    if (layout.DoLayout(g))
                    {
                        actions.FullLayout = true;
                    }
                    else
                        control.Invalidate();
                }
            }
            // Moving to another side requires a full relayout of all axes.
            if (prefPos != settings.prefPosition)
            {
                prefPos = settings.prefPosition;
                Manager.AcManager.UpdatePositions();
                actions.FullLayout = true;
            }
            manager.AdditionalLegend.UnitUpdated();
            return bScaleChanged;
        }
        /// <summary>
        /// Updates the label of the value axis with the unit property of a curve if 
        /// the label type is Unit.
        /// </summary>
        /// <returns>True if label has changed.</returns>
        public bool UpdateLabel()
        {
            string unit = string.Empty;
            if (labelType == AxisValueLabelType.Unit)
            {
                // The first curve found on this axis supplies the unit; without a curve the label
                // becomes empty.
                foreach (IItem item in manager.AcManager.GetItems(this))
                {
                    if (item is ItemCurve)
                    {
                        unit = ((ItemCurve)item).Unit;
                        break;
                    }
                }
            }
            else if (labelType == AxisValueLabelType.Custom)
            {
                unit = customLabel.Resolve(manager.View.Host);
            }
            string oldname = layout.Label;
            layout.Label = unit;
            return oldname != unit;
        }
        /// <summary>
        /// Gets the unit label of this axis.
        /// </summary>
        /// <returns></returns>
        public string GetLabel()
        {
            if (!string.IsNullOrEmpty(layout.Label))
                return layout.Label;
            return "";
        }
        /// <summary>
        /// Advances the time reference to the specified <paramref name="timeRef"/>.
        /// </summary>
        /// <param name="timeRef">Time reference in ticks.</param>
        public void AdvanceTime(long timeRef)
        {
            bool bNeedsUpdateViewer = false;
            if (bLabelZero)
            {
                dynamicZeroLabel.UpdateValue(timeRef);
                labelZero = FormatZeroLabel(dynamicZeroLabel.CurrentValue);
                // update notation with format setting
                scale.FormatWithPrecision(this, DecimalPlaces);
                bNeedsUpdateViewer = true;
            }

            if (Mode == ScalingMode.Manual)
            {
                dynamicMin.UpdateValue(timeRef);
                double min = dynamicMin.CurrentValue;
                dynamicMax.UpdateValue(timeRef);
                double max = dynamicMax.CurrentValue;

                // Rescaling and relayout happen only when a dynamic limit actually changed, not on
                // every time step.
                if (min != previousDynamicMin || max != previousDynamicMax)
                {
                    previousDynamicMin = min;
                    previousDynamicMax = max;
                    ManualScale();
                    bNeedsUpdateViewer = true;
                }
            }
            if (bNeedsUpdateViewer)
            {
                manager.LayoutManager.DoLayout();
                control.Invalidate();
            }
        }
        /// <summary>
        /// Formats the value that is used for displaying the zero label.
        /// </summary>
        /// <param name="value"></param>
        /// <returns>The formatted value.</returns>
        public string FormatZeroLabel(double value)
        {
            // A negative DecimalPlaces falls back to "f0", so no decimals are shown.
            return value.ToString("f" + (DecimalPlaces > -1 ? DecimalPlaces.ToString() : "0"));
        }
        /// <summary>
        /// Returns collected channels from axis.
        /// </summary>
        /// <returns></returns>
        public void GetChannels(List<string> channels)
        {
            if (!string.IsNullOrEmpty(dynamicZeroLabel.ChannelId))
                channels.Add(dynamicZeroLabel.ChannelId);
            if (!string.IsNullOrEmpty(dynamicMin.ChannelId))
                channels.Add(dynamicMin.ChannelId);
            if (!string.IsNullOrEmpty(dynamicMax.ChannelId))
                channels.Add(dynamicMax.ChannelId);
        }
        #region public properties

        /// <summary>
        /// Returns the current center value.
        /// </summary>
        public double CenterValue
        {
            get { return centerValue; }
        }
        /// <summary>
        /// Returns the current center value if it is to be used, otherwise zero.
        /// </summary>
        public double CenterValueToUse
        {
            get
            {
                if (EnableCenterValue)
                    return centerValue;
                else
                    return 0;
            }
        }
        /// <summary>
        /// Returns true if the center value is to be used, otherwise false.
        /// </summary>
        public bool EnableCenterValue
        {
            // The center value and circle limits apply only in circle view mode; elsewhere the
            // ToUse getters return 0.
            get { return manager.View.Mode == OrbitView.ViewMode.Circle; }
        }
        /// <summary>
        /// Returns the minimum percentage of the circle that is visible. A value between between 0 and 100.
        /// </summary>
        public double MinCirclePercentage
        {
            get;
            private set; // setter would influence this.minCircleValue
        }
        /// <summary>
        /// Returns the current minimum circle value if it is to be used, otherwise zero.
        /// </summary>
        public double MinCircleValueToUse
        {
            get
            {
                // MaxValue/MinValue mean not yet computed, and the getter then returns 0.
                if (EnableCenterValue && this.minCircleValue != double.MaxValue)
                    return minCircleValue;
                else
                    return 0;
            }
        }
        /// <summary>
        /// Returns the current maximum circle value if it is to be used, otherwise zero.
        /// </summary>
        public double MaxCircleValueToUse
        {
            get
            {
                if (EnableCenterValue && this.maxCircleValue != double.MinValue)
                    return maxCircleValue;
                else
                    return 0;
            }
        }
        /// <summary>
        /// Gets/Sets the number of decimal places used when the axis is automatically scaled.
        /// </summary>
        public int DecimalPlaces
        {
            get;
            private set;
        }
        /// <summary>
        /// Gets the factor with which the min and max value are multiplied (used in Circle view mode).
        /// </summary>
        protected double MarginFactor
        {
            get
            {
                if (manager.View.Mode == OrbitView.ViewMode.Circle)
                   return 1.1;
                else
                    return 1.4;
            }
        }
        /// <summary>
        /// Gets whether Min and max labels should be shown in ticks, zero and mean labels.
        /// This is determined by the ticks that are overlapping.
        /// </summary>
        public bool ShowMinMax
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets whether the axis should be autoscaled based on the base-axis.
        /// </summary>
        public BaseAxisAutoscaleType BaseAxisAutoscaleType
        {
            get;
            private set;
        }
        #endregion
        #region public overrides
        /// <summary>
        /// Returns the <see cref="Manager">AxisManager</see> that this axis is 
        /// associated with.
        /// </summary>
        public override Manager Manager
        {
            get { return manager; }
        }
        /// <summary>
        /// Gets the <see cref="AxisValue">AxisScaling</see> of this axis.
        /// </summary>
        public override ScaleDouble Scale
        {
            get { return scale; }
        }
        /// <summary>
        /// Gets the <see cref="AxisLayout">AxisStyle</see> of this axis.
        /// </summary>
        public override AxisLayout Layout
        {
            get { return layout; }
        }

        /// <summary>
        /// Returns the primary control associated with this axis.
        /// </summary>
        public override qualelia.View.Orbit.AxisControl Control
        {
            get { return control; }
        }

        /// <summary>
        /// Preferred position (left, right, top, bottom) 
        /// Could differ from actual position (e.g. if other axis has the same preferred position)
        /// </summary>
        public override Position PrefPos
        {
            get { return prefPos; }
        }

        /// <summary>
        /// Returns true if this axis is in a location where no other axis is.
        /// </summary>
        /// <returns></returns>
        public override bool IsAlone()
        {
            return manager.AcManager.IsAlone(this);
        }

        /// <summary>
        /// Gets true if this is the main axis; false if it is a value axis.
        /// </summary>
        public bool MainAxis { get; private set; }

        public ScalingMode ScalingMode
        {
            get { return Mode; }
        }
        #endregion
        #region protected overrides

        /// <summary>
        /// Determines whether mouse events are allowed to affect this axis. E.g. no mouse events can take place
        /// when the ScreenView is locked.
        /// </summary>
        /// <returns></returns>
        public override bool AllowMouseEvents()
        {
            return manager.View.AllowInteraction;
        }
        #endregion
        /// <summary>
        /// Automatically scales the axis to the optimal value range, making all curves visible in a circle
        /// and depending on the min circle percentage.
        /// </summary>
        /// <returns>False if axis range did not change.</returns>
        public override bool AutoScale()
        {
            double vMin, vMax; //min and max possible values
            GetMinMax(out vMin, out vMax);
            // No active curve gives +/- infinity from GetMinMax. The base axis is still realigned,
            // and true is reported even though the value scale is left unchanged.
            if (double.IsInfinity(vMin) || double.IsInfinity(vMax))
            {
                manager.LayoutManager.AdaptOrbitBaseScaleToValueScale();
                return true;
            }
            // When the spread is below a millionth of |min|, max is raised to min + 1e-6*|min|, so
            // a flat curve at 5000 gets the range 5000 to 5000.005 instead of a zero width.
            if ((vMax - vMin) * 1e6 < Math.Abs(vMin))
                vMax = vMin + 1e-6 * Math.Abs(vMin);
            // Absolute floor for values near zero: the range is never narrower than 1e-6, which
            // keeps the later divisions by width finite.
            if (vMax - vMin < 1e-6)
                vMax = vMin + 1e-6;

            double minWidth = MinCirclePercentage / 100;
            double width = vMax - vMin;

            if (MinCirclePercentage > 0)
            {

                // The inner part of the circle, minWidth of the radius, is reserved below vMin.
                // Example: data 10..20 with 25 percent gives width 10/0.75 = 13.33, so the center
                // becomes 6.67 and 10 lands at a quarter of the radius.
                double origMaxWidth = 1 - minWidth;
                //increase total with so that maxWidth is origMaxWidth
                width /= origMaxWidth;

                //recalc min
                vMin = vMax - width;
            }
            //curves are drawn between -width and width
            this.centerValue = vMin;
            // Width is recomputed from the shifted center so the scale below is symmetric around
            // it; the circle boundary values are stored as absolute data values.
            width = vMax - centerValue;
            this.minCircleValue = vMin + width * minWidth;
            this.maxCircleValue = vMax;

            //Calc min max; effectively making sure the centervalue stays constant
            width = vMax - centerValue;
            // The scale is centered on zero and spans plus or minus the radius times MarginFactor
            // (1.1 in circle mode, 1.4 otherwise), leaving room beyond the outermost curve.
            vMin = -width * MarginFactor;
            vMax = width * MarginFactor;

            if (MainAxis)
                UpdateMinMaxForMainBaseAxis(ref vMin, ref vMax);

            ScaleDouble s = CurrentScale;
            double prevMin = s.Min, prevMax = s.Max;

            if (MainAxis)
                s.SetExtremeRange(vMin, vMax); // this will effectively replace s.Min and s.Max when we call SetRange with
                                               // the described min and max (vMin and vMax)

            s.SetRange(vMin, vMax);
            // A second SetRange widens the range by 10 pixels on each side, so curves at the
            // extremes are not drawn on the control border.
            vMin = s.TransformToScale(control.PixelPastMin(10));
            vMax = s.TransformToScale(control.PixelPastMax(10));
            s.SetRange(vMin, vMax);
            
            // The base axis is adapted only when the value range really moved, which avoids
            // relayout on every call.
            bool bChanged = (prevMin != s.Min || prevMax != s.Max);
            if (bChanged)
                manager.LayoutManager.AdaptOrbitBaseScaleToValueScale();
            return bChanged;
        }
        /// <summary>
        /// Resets the main axis scaling of the main axis when Manual scaling mode enabled or Autoscaling mode enabled.
        /// </summary>
        public void ResetMainAxisScale()
        {
            if (Mode == ScalingMode.Manual)
                ManualScale();
            else // Auto Inc or Auto
                AutoScale();
        }

        /// <summary>
        /// Gets/Sets the name of the axis.
        /// </summary>
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets/Sets the current color style which is used to determine the colors of the axis.
        /// </summary>
        public AxisValueColorStyle ColorStyle { get; private set; }

        /// <summary>
        /// Gets/Sets the current custom color index.
        /// </summary>
        public int CustomColorIndex { get; private set; }
        /// <summary>
        /// Gets/Sets the mode in which the axis will be scaled.
        /// </summary>
        public ScalingMode Mode
        {
            get;
            private set;
        }
        /// <summary>
        /// Gets/Sets the current color index.
        /// </summary>
        public int ColorIndex
        {
            get { return layout.ColorIndex; }
            set { layout.ColorIndex = value; }
        }
        public bool DynAutoScale()
        {
            bool bAxisScaled;
            return DynAutoScale(out bAxisScaled);
        }
        /// <summary>
        /// Automatically scales the axis to the values that are visible, and makes
        /// sure all curves are visible in a circle.
        /// </summary>
        public bool DynAutoScale(out bool bTransformedScaleChanged)
        {
            bool bAxisScaled = false;
            // The previous circle values are captured before the try block, so the finally block
            // can report a change even on an early return.
            double previousCenterValue = this.centerValue;
            double previousMinCircleValue = this.minCircleValue;
            double previousMaxCircleValue = this.maxCircleValue;
            try {
                // Manual mode is driven by ManualScale through AdvanceTime, so dynamic scaling
                // does nothing here.
                if (Mode == ScalingMode.Manual)
                    return false;

                double min, max;
                GetMinMax(out min, out max);
                if (double.IsInfinity(min) || double.IsInfinity(max))
                    return false;
                if(double.IsNaN(min) || double.IsNaN(max))
                    return false;

                // In incremental mode the range only grows: it merges the last circle limits. On
                // the first call these are still MaxValue/MinValue, so they have no effect.
                if (Mode == ScalingMode.DynAutoInc)
                {
                    max = Math.Max(max, maxCircleValue);
                    min = Math.Min(min, minCircleValue);
                }

                if ((max - min) * 1e6 < Math.Abs(min))
                    max = min + 1e-6 * Math.Abs(min);
                if (max - min < 1e-6)
                    max = min + 1e-6;

                double maxWidthPercentage = MinCirclePercentage / 100;
                double width = max - min;
                if (MinCirclePercentage > 0)
                {
                    double origMaxWidth = 1 - maxWidthPercentage;
                    //increase total with so that maxWidth is origMaxWidth
                    width /= origMaxWidth;

                    //recalc min
                    min = max - width;
                }
                //curves are drawn between -width and width
                this.centerValue = min;
                width = max - centerValue;
                this.minCircleValue = min + width * maxWidthPercentage;
                this.maxCircleValue = max;

                width = max - centerValue;
                min = -width * MarginFactor;
                max = width * MarginFactor;

                if (MainAxis)
                    UpdateMinMaxForMainBaseAxis(ref min, ref max);

                // The first dynamic pass runs a full AutoScale once. LoadFromXml clears this flag
                // for manual axes.
                if (firstDynScale)
                {
                    firstDynScale = false;
                    bAxisScaled = AutoScale();
                }

                double prevMin = scale.Min, prevMax = scale.Max;
                if (MainAxis)
                    scale.SetExtremeRange(min, max); // this will effectively replace s.Min and s.Max when we call SetRange
                scale.SetRange(min, max);

                // alter scale so that curves are not drawn beyond monitor extremes
                min = scale.TransformToScale(control.PixelPastMin(10));
                max = scale.TransformToScale(control.PixelPastMax(10));
                // Incremental mode keeps the union with the previous scale range, so the visible
                // range never shrinks while data scrolls.
                if (Mode == ScalingMode.DynAutoInc)
                {
                    min = Math.Min(prevMin, min);
                    max = Math.Max(prevMax, max);
                    if (MainAxis)
                        scale.SetExtremeRange(min, max);
                    scale.SetRange(min, max);
                }
                else if (MainAxis)
                {
                    scale.SetExtremeRange(min, max);
                }

                // This ORs with the result of a first AutoScale, so a change made there is also
                // reported.
                bAxisScaled |= (scale.Min != prevMin || scale.Max != prevMax);

                // The base axis is rescaled lazily through LayoutManager with the new value range;
                // without a main base axis there is nothing to keep in ratio.
                if (manager.AbManager.MainAxis != null)
                    manager.LayoutManager.AutoScaleBaseAxis =
                    new AutoScaleOrbitBaseAxis(scale.Min, scale.Max, manager.AbManager.MainAxis.Scale);
            } finally
            {
                //check if axis changed
                bTransformedScaleChanged =
                    (centerValue != previousCenterValue ||
                    minCircleValue != previousMinCircleValue ||
                    maxCircleValue != previousMaxCircleValue);
            }
            return bAxisScaled;
        }
        /// <summary>
        /// Returns +infinity/-infinity when no active curve or XY pair belongs to this axis;
        /// callers test for that.
        /// </summary>
        private void GetMinMax(out double vMin, out double vMax)
        {
            vMin = double.PositiveInfinity; vMax = double.NegativeInfinity;
            foreach (IItem item in manager.AcManager.GetItems(this))
            {
                if ((item is ItemCurve) && item.IsActive())
                {
                    double min, max;
                    ((ItemCurve)item).GetVisibleExtremes(out min, out max);
                    vMin = Math.Min(vMin,min);
                    vMax = Math.Max(vMax,max);

                }
                else if ((item is ItemXYPair) && item.IsActive())
                {
                    double min, max;
                    ((ItemXYPair)item).GetVisibleExtremes(out min, out max);
                    vMin = Math.Min(vMin,min);
                    vMax = Math.Max(vMax,max);
                }
            }
        }

        private void UpdateMinMaxForMainBaseAxis(ref double min, ref double max)
        {
            if (BaseAxisAutoscaleType == BaseAxisAutoscaleType.AutoScale)
                return;

            if (!bShowFullCircle)
                return;

            AxisBase baseAxis = manager.AbManager.MainAxis;
            if (baseAxis == null)
                return; 

            var valueAxisPixelRange = control.PixelRange;
            var orbitBaseAxisPixelRange = baseAxis.Control.PixelRange;
            if (orbitBaseAxisPixelRange == 0 || valueAxisPixelRange == 0)
                return;
            // The value range is only widened, never narrowed, so that a full circle fits the
            // shorter base axis. Example: value 400 px, base 200 px gives fact 2, and -1..1
            // becomes -2..2.
            if (orbitBaseAxisPixelRange < valueAxisPixelRange)
            {
                var fact = (double)valueAxisPixelRange / (double)orbitBaseAxisPixelRange;
                double centerV = (max + min) / 2;
                double deltaV = (max - min) / 2 * fact;
                min = centerV - deltaV;
                max = centerV + deltaV;
            }
        }

        /// <summary>
        /// Autoscales the orbit base axis taking into account the keepRatio state of the orbit base axis.
        /// </summary>
        /// <param name="bKeepRatio"></param>
        /// <param name="sc"></param>
        /// <param name="valueAxisMin"></param>
        /// <param name="valueAxisMax"></param>
        /// <returns>True if the min and max of <paramref name="sc"/> has changed, otherwise false.</returns>
        public bool AutoScaleBaseAxis(bool bKeepRatio, ScaleDouble sc, double valueAxisMin, double valueAxisMax)
        {
            AxisBase baseAxis = manager.AbManager.MainAxis;
            if (baseAxis == null)
                return false;

            // A layout pass is needed before reading PixelRange; a stale range would give a wrong
            // ratio.
            using (Graphics g = manager.Chart.CreateGraphics())
                baseAxis.Layout.DoLayout(g); //to set PixelRange correctly

            double newMin, newMax;
            if (bKeepRatio)
            {
                var orbitBaseAxisPixelRange = baseAxis.Control.PixelRange;
                var valueAxisPixelRange = control.PixelRange;
                if (orbitBaseAxisPixelRange == 0 || valueAxisPixelRange == 0)
                    return false;

                // Same units per pixel on both axes: base 600 px, value 300 px and value range
                // -1..1 give a base range of -2..2.
                var fact = (double)orbitBaseAxisPixelRange / (double)valueAxisPixelRange;
                double centerV = (valueAxisMax + valueAxisMin) / 2;
                double deltaV = (valueAxisMax - valueAxisMin) / 2 * fact;

                newMin = centerV - deltaV;
                newMax = centerV + deltaV;
            } else
            {
                newMin = valueAxisMin;
                newMax = valueAxisMax;
            }

            // Both flags are true when the values are unchanged; only when range and extremes both
            // already match is the scale left alone.
            bool bScaleChanged = (sc.Min == newMin && sc.Max == newMax);
            bool bExtremesChanged = (sc.MinExtreme == newMin && sc.MaxExtreme == newMax);
            if (bScaleChanged && bExtremesChanged)
                return false;

            sc.SetExtremeRange(newMin, newMax);
            sc.ZoomByValues(newMin, newMax);
            return true;
        }
        /// <inheritdoc />
        public bool ManualScale()
        {
            // Both dynamic limits start as NaN and are set only by AdvanceTime in manual mode, so
            // manual scaling is a no-op until then.
            if (DoubleEx.IsNaNOrInfinity(previousDynamicMin) || DoubleEx.IsNaNOrInfinity(previousDynamicMax))
                return false;

            if (!MainAxis)
            {
                CurrentScale.SetRange(previousDynamicMin, previousDynamicMax);
            } else
            {
                // Linear mode uses the dynamic limits directly and skips the circle geometry.
                if (manager.View.Mode == OrbitView.ViewMode.Linear)
                {
                    CurrentScale.SetExtremeRange(previousDynamicMin, previousDynamicMax);
                    CurrentScale.SetRange(previousDynamicMin, previousDynamicMax);
                    if (manager.AbManager.MainAxis != null)
                        manager.LayoutManager.AutoScaleBaseAxis =
                        new AutoScaleOrbitBaseAxis(previousDynamicMin, previousDynamicMax,
                        manager.AbManager.MainAxis.CurrentScale);

                    return true;
                }

                double max = previousDynamicMax; //max value curve displayed outside circle.
                double min = previousDynamicMin;

                double width = max - min;

                double minWidth = MinCirclePercentage / 100;
                if (MinCirclePercentage > 0)
                {
                    ////per definition the minimum width percentage takes up the minimum value not the whole circle
                    width /= (1d - minWidth);
                    min = max - width;
                }
                // The width never drops below 1e-6, so equal min and max still give a usable scale
                // of plus or minus 1e-6.
                width = Math.Max(1e-6, width);
                double deltaMax = -width;
                double deltMin = width;

                //curves are drawn between -width and width
                this.centerValue = min;
                minCircleValue = min + width * minWidth;
                maxCircleValue = max;

                CurrentScale.SetExtremeRange(deltaMax, deltMin);
                CurrentScale.SetRange(deltaMax, deltMin);

                if (manager.AbManager.MainAxis != null)
                    manager.LayoutManager.AutoScaleBaseAxis =
                    new AutoScaleOrbitBaseAxis(deltaMax, deltMin, manager.AbManager.MainAxis.CurrentScale);
            }
            return true;
        }
        public bool CanManualScale()
        {
            return Mode == ScalingMode.Manual;
        }

        /// <summary>
        /// Gets True if axis has isFlipped 180 degrees from standard orientation (Left = 0°,Top = 90°,Right = 180°,Bottom = 270°).
        /// </summary>
        public bool Flipped
        {
            get;
            private set;
        }

        /// <summary>
        /// Event handler called when the scale changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnScaled(object sender, EventArgs e)
        {
            manager.View.UpdateBtnManualScale();
        }

        private readonly Manager manager;

        private ScaleDouble scale;

        /// <summary>
        /// Stores the string that is always shown when the view operates in circle mode.
        /// It is the string that shows the value of the center of the circle.
        /// </summary>
        public string labelZero;
        /// <summary>
        /// Stores the type of the label.
        /// </summary>
        public AxisValueLabelType labelType;
        /// <summary>
        /// Gets/Sets the custom label that is displayed when the LabelType is set to Custom.
        /// </summary>
        public UserString customLabel = UserString.FromString(string.Empty);
        /// <summary>
        /// Determines whether the zero label should be displayed.
        /// </summary>
        private bool bLabelZero;

        private double previousDynamicMin = double.NaN;
        private double previousDynamicMax = double.NaN;

        private readonly AxisLayout layout;
        private readonly AxisValueControl control;
        private Position prefPos;

        private readonly DynValue dynamicZeroLabel;
        private DynValueSettings dynamicZeroLabelSettings;
        private readonly DynValue dynamicMin;
        private DynValueSettings dynamicMinSettings;
        private readonly DynValue dynamicMax;
        private DynValueSettings dynamicMaxSettings;

        /// <summary>
        /// Determines whether the axis should be shown.
        /// </summary>
        private bool bShowAxis;

        /// <summary>
        /// Determines whether the circle needs to be displayed completely.
        /// This is implemented by the aspect that when searching the point in the circle that was clicked by the user 
        /// the remaining part of the circle diameter is also searched.
        /// </summary>
        private bool bShowFullCircle;

        /// <summary>
        /// Stores the min value that is still inside the circle.
        /// </summary>
        private double minCircleValue = double.MaxValue;
        /// <summary>
        /// Stores the max value that is still inside the circle. Points beyond this value are drawn 
        /// outside of the circle.
        /// </summary>
        private double maxCircleValue = double.MinValue;
        /// <summary>
        /// The center value which determines the position of the zero value in the value view.
        /// </summary>
        private double centerValue;
        /// <summary>
        /// Determines whether the dynamic auto scale has been executed.
        /// The first time the auto dynamic function is called it will execute the Autoscale function.
        /// </summary>
        private bool firstDynScale = true;
    }
}
