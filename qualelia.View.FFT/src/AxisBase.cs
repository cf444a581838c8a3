/*
 * Represents an AxisZoom-based axis whose units, notation, position, visibility and id are copied
 * to and from AxisBaseSettings, while its scale type follows the manager rather than the settings.
 * CreateSettings and ApplySettings mirror each other. CreateSettings snapshots the current state.
 * ApplySettings compares each value, adopts any that differ and reports whether anything changed.
 * A change of scale type clears the manager's zoom and rebuilds the ScaleDouble, keeping its
 * extremes and range. AutoScale and ManualScale both move CurrentScale to a pair of extremes; they
 * differ in the checks they run first and in whether zoom listeners are told.
 */
using System;

namespace qualelia.View.FFT
{
    public class AxisBase : AxisZoom
    {
        #region private fields
        private readonly IGraphManager manager;
        /// <summary>
        /// Preferred position from the settings; the layout receives the manager's mapping of it
        /// only in the constructor.
        /// </summary>
        private Position prefPos;
        /// <summary>
        /// Replaced rather than changed when the scale type changes; its extremes are the range
        /// ManualScale restores.
        /// </summary>
        private ScaleDouble scale;
        private readonly AxisLayout layout;
        private readonly AxisBaseControl control;
        private AxisBaseType axisBaseType;
        #endregion

        public string ValueUnit { get; private set; }
        public string DisplayedUnit { get; private set; }
        public bool Visible { get; private set; }
        public Guid Id { get; private set; }

        public AxisBaseSettings CreateSettings()
        {
            // TickGenerator is true only when the manager reports this very instance as its tick
            // axis; DynSettings keep the constructor defaults.
            return new AxisBaseSettings(manager.GetView().Mode, axisBaseType)
            {
                TickGenerator = (this == manager.GetTickAxis()),
                Notation = layout.Notation,
                DisplayedUnit = DisplayedUnit,
                ValueUnit = ValueUnit,
                Position = prefPos,
                Visible = Visible,
                Id = Id
            };
        }

        public bool ApplySettings(AxisBaseSettings s, bool bShowUnits)
        {
            bool bChanges = false;
            if (axisBaseType != s.AxisType)
            {
                bChanges = true; axisBaseType = s.AxisType;
            }
            if (DisplayedUnit != s.DisplayedUnit)
            {
                bChanges = true; DisplayedUnit = s.DisplayedUnit;
            }
            if (ValueUnit != s.ValueUnit)
            {
                bChanges = true; ValueUnit = s.ValueUnit;
            }
            if (s.Notation != layout.Notation)
            {
                bChanges = true; layout.Notation = s.Notation;
            }
            if (prefPos != s.Position)
            {
                bChanges = true; prefPos = s.Position;
            }
            // The scale type comes from the manager, not from s, so this branch runs when the
            // manager's type differs from the one the scale was built with; the zoom is cleared,
            // then the scale is rebuilt with the same extremes and visible range.
            if (scale.Type != manager.GetAbScaleType())
            {
                bChanges = true;
                manager.ZoomClear(false);
                scale = ScaleDouble.Create(manager.GetAbScaleType(), scale.MinExtreme, scale.MaxExtreme, scale.Min, scale.Max);
            }

            if (Visible != s.Visible)
            {
                bChanges = true;
                Visible = s.Visible;
            }

            if (Id != s.Id)
            {
                bChanges = true;
                Id = s.Id;
            }

            // With units shown the label takes the incoming displayed unit; with units hidden an
            // already empty label counts as no change, so a repeated call with nothing else
            // different returns false.
            if (bShowUnits)
            {
                if (layout.Label != s.DisplayedUnit)
                {
                    layout.Label = s.DisplayedUnit;
                    bChanges = true;
                }
            }
            else if (!string.IsNullOrEmpty(layout.Label))
            {
                layout.Label = string.Empty;
                bChanges = true;
            }

            return bChanges;
        }

        /// <summary>
        /// Sets the label unconditionally and reports nothing, unlike ApplySettings.
        /// </summary>
        public void ApplyShowUnit(bool newShowUnit)
        {
            if (newShowUnit)
            {
                layout.Label = DisplayedUnit;
            }
            else
            {
                layout.Label = string.Empty;
            }
        }

        /// <summary>
        /// Returns true only when the type differed and the scale was rebuilt; for example, Linear
        /// to Linear returns false and leaves the zoom untouched.
        /// </summary>
        public bool ApplyScaleType(ScaleType newScaleType)
        {
            if (scale.Type != newScaleType)
            {
                manager.ZoomClear(false);
                scale = ScaleDouble.Create(newScaleType, scale.MinExtreme, scale.MaxExtreme, scale.Min, scale.Max);
                return true;
            }

            return false;
        }

        public AxisBase(IGraphManager manager, AxisBaseType axisBaseType, ScaleType type, AxisBaseSettings s)
        {
            this.manager = manager;
            this.axisBaseType = axisBaseType;
            control = new AxisBaseControl(this);

            prefPos = s.Position;
            // Both extremes and the visible range start at DEF_MIN..DEF_MAX, that is 0 to 500.
            scale = ScaleDouble.Create(type, AxisBaseSettings.DEF_MIN, AxisBaseSettings.DEF_MAX, AxisBaseSettings.DEF_MIN, AxisBaseSettings.DEF_MAX);

            layout = new AxisBaseLayout(this, manager.GetBaseAlign(), manager.GetBasePos(prefPos), manager.IsBaseFlipped(), s.Notation, -1);

            ValueUnit = s.ValueUnit;
            DisplayedUnit = s.DisplayedUnit;
            Id = s.Id;
            Visible = s.Visible;

            // The label is set to the displayed unit whether or not units are shown; ApplyShowUnit
            // or ApplySettings clears it when needed.
            layout.Label = s.DisplayedUnit;
        }

        #region Axis override
        public override IGraphManager Manager => manager;
        public override ScaleDouble Scale => scale;

        /// <summary>Returns the axis layout that refers to the axis</summary>
        public override AxisLayout Layout => layout;

        /// <summary>Axis Control</summary>
        public override AxisControl Control => control;
        public override Position PrefPos => prefPos;
        public override bool AllowMouseEvents() => true;

        public override ScaleType CurrentScaleType => manager.GetAbScaleType();
        #endregion

        public override bool AutoScale() => AutoScale(true);

        /// <summary>
        /// Widens CurrentScale to its own extremes. For example, with extremes 0..500 and a view of
        /// 100..200, the view becomes 0..500 and the method returns true. A view already at 0..500
        /// returns false and sends no ZoomInformationAutoScale.
        /// </summary>
        public bool AutoScale(bool sendZoomInformation = true)
        {
            var currentScale = CurrentScale;
            double oldMin = currentScale.Min;
            double oldMax = currentScale.Max;
            currentScale.SetRange(currentScale.MinExtreme, currentScale.MaxExtreme);
            bool retval = (oldMin != currentScale.Min || oldMax != currentScale.Max);

            if (retval && sendZoomInformation)
            {
                var info = new ZoomInformationAutoScale();
                ZoomInformationHandler?.Invoke(info);
            }

            return retval;
        }

        /// <summary>
        /// True only when both ends differ from the extremes; a view zoomed at one end only, such
        /// as 0..200 out of 0..500, gives false.
        /// </summary>
        public bool CanDoAutoscale()
        {
            var currentScale = CurrentScale;
            return (currentScale.Min != currentScale.MinExtreme
                && currentScale.Max != currentScale.MaxExtreme);
        }

        public override bool IsAlone() => manager.IsAloneAb(this);

        public bool ManualScale(AbManager abManager)
        {
            if (!CanManualScale(abManager))
                return false;

            // Infinite or NaN extremes are rejected before they could become the visible range.
            if (double.IsInfinity(scale.MinExtreme) || double.IsInfinity(scale.MaxExtreme)
                || double.IsNaN(scale.MinExtreme) || double.IsNaN(scale.MaxExtreme))
                return false;

            var currentScale = CurrentScale;
            double oldMin = currentScale.Min;
            double oldMax = currentScale.Max;
            // Unlike AutoScale, this uses the extremes of the owned scale rather than those of
            // CurrentScale, and raises no ZoomInformationHandler event.
            currentScale.SetRange(scale.MinExtreme, scale.MaxExtreme);
            return (oldMin != currentScale.Min || oldMax != currentScale.Max);
        }

        public bool CanManualScale(AbManager abManager)
        {
            // Requires manual scaling to be on in abManager and the current view to differ from
            // the owned scale's extremes at either end.
            return abManager.IsManualScale && (scale.MinExtreme != CurrentScale.Min || scale.MaxExtreme != CurrentScale.Max);
        }
    }
}
