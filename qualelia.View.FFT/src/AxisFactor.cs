/*
 * Represents a factor axis whose factor and offset come either from static defaults or from
 * averaged channel values read through two DynValueRetriever instances. The retrievers are created
 * only when the manager is the concrete Manager. AdvanceTime, ResetBuffers and Dispose forward to
 * both retrievers. ApplySettings reconfigures a retriever whose settings changed and flags offline
 * data for clearing. The displayed unit is derived from ValueUnit and the base axis scale type
 * instead of being stored. The axis has no zoom of its own: CurrentScale is the owned scale, and
 * AutoScale does nothing.
 */
using qualelia.Client.View;
using qualelia.View.Utility;
using System;

namespace qualelia.View.FFT
{
    public class AxisFactor : Axis
    {
        private readonly IGraphManager manager;
        private Position prefPos;
        private ScaleDouble scale;
        private readonly AxisLayout layout;
        private readonly AxisBaseControl control;

        /// <summary>
        /// Both retrievers stay null when the manager is not a Manager; the ?. calls in this class
        /// allow for that.
        /// </summary>
        private readonly DynValueRetriever dynOffsetVal;
        private readonly DynValueRetriever dynVal;

        public AxisBaseType AxisType { get; private set; }
        public double Factor { get; set; }
        public double Offset { get; set; }

        public DynValueSettings DynSettings { get; private set; }
        public DynValueSettings DynOffsetSettings { get; private set; }
        public bool Visible { get; private set; }
        public Guid Id { get; private set; }

        public AxisBaseSettings CreateSettings()
        {
            // DisplayedUnit is written empty because this axis derives it; the dynamic settings go
            // through Clone, whereas ApplySettings stores incoming ones as given.
            return new AxisBaseSettings(manager.GetView().Mode, AxisType)
            {
                TickGenerator = (this == manager.GetTickAxis()),
                Notation = layout.Notation,
                Position = prefPos,
                ValueUnit = ValueUnit,
                DisplayedUnit = "",
                DynSettings = DynSettings.Clone(),
                DynOffsetSettings = DynOffsetSettings.Clone(),
                Visible = Visible,
                Id = Id
            };
        }

        public bool ApplySettings(AxisBaseSettings s, SettingsActions actions, bool bShowUnits)
        {
            bool bChanges = false;

            if (s.AxisType != AxisType) { bChanges = true; AxisType = s.AxisType; }
            if (s.ValueUnit != ValueUnit) { bChanges = true; ValueUnit = s.ValueUnit; }
            if (s.Notation != layout.Notation)
            {
                bChanges = true;
                layout.Notation = s.Notation;
            }
            if (prefPos != s.Position)
            {
                bChanges = true;
                prefPos = s.Position;
            }
            // Unlike AxisBase, a new manager scale type rebuilds the scale without clearing the
            // zoom; extremes and range carry over.
            if (scale.Type != manager.GetAbScaleType())
            {
                bChanges = true;
                scale = ScaleDouble.Create(manager.GetAbScaleType(), scale.MinExtreme, scale.MaxExtreme, scale.Min, scale.Max);
            }
            if (Visible != s.Visible)
            {
                bChanges = true;
                Visible = s.Visible;
            }
            // A change of either dynamic source reconfigures its retriever with the view's
            // provider and sets actions.clearAllDataOffline for the caller.
            if (!DynSettings.EqualsNotOverride(s.DynSettings))
            {
                bChanges = true;
                DynSettings = s.DynSettings;
                if(manager is Manager m)
                {
                    dynVal?.ApplyConfiguration(DynSettings, m.View.Provider);
                }
                actions.clearAllDataOffline = true;
            }
            if (!DynOffsetSettings.EqualsNotOverride(s.DynOffsetSettings))
            {
                bChanges = true;
                DynOffsetSettings = s.DynOffsetSettings;
                if (manager is Manager m)
                {
                    dynOffsetVal?.ApplyConfiguration(DynOffsetSettings, m.View.Provider);
                }
                actions.clearAllDataOffline = true;
            }

            if (Id != s.Id)
            {
                bChanges = true;
                Id = s.Id;
            }

            // The label uses the derived DisplayedUnit, not s.DisplayedUnit, so it reflects the
            // base axis scale type at the time of the call.
            if (bShowUnits)
            {
                if (layout.Label != DisplayedUnit)
                {
                    layout.Label = DisplayedUnit;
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

        public string ValueUnit { get; private set; }

        /// <summary>
        /// When the base axis scale type is inverted, a leading "1/" is added or removed: "Hz"
        /// shows as "1/Hz" and "1/s" shows as "s". With no base axis or a non-inverted type,
        /// ValueUnit is returned unchanged, and an empty unit stays empty.
        /// </summary>
        public string DisplayedUnit
        {
            get
            {
                AxisBase abAxis = manager.GetBaseAxis();
                if (abAxis != null && AbManager.IsInvertedScaleType(abAxis.CurrentScaleType))
                {
                    if (string.IsNullOrEmpty(ValueUnit))
                        return string.Empty;

                    if (ValueUnit.StartsWith("1/"))
                        return ValueUnit.Substring(2, ValueUnit.Length - 2);
                    return @"1/" + ValueUnit;
                }
                return ValueUnit;
            }
        }

        public AxisFactor(IGraphManager manager, ScaleType type, AxisBaseSettings s)
        {
            this.manager = manager;
            
            control = new AxisBaseControl(this);

            prefPos = s.Position;
            // Only the extremes are given here, 0 to 500 from AxisBaseSettings, without the
            // separate visible range that AxisBase passes.
            scale = ScaleDouble.Create(type, AxisBaseSettings.DEF_MIN, AxisBaseSettings.DEF_MAX);

            layout = new AxisFactorLayout(this, manager.GetBaseAlign(), manager.GetBasePos(prefPos), manager.IsBaseFlipped(), s.Notation, -1);

            ValueUnit = s.ValueUnit;
            // Must come after ValueUnit is assigned, because DisplayedUnit is computed from it.
            layout.Label = DisplayedUnit;

            Id = s.Id;
            Visible = s.Visible;

            AxisType = s.AxisType;
            DynSettings = s.DynSettings;
            DynOffsetSettings = s.DynOffsetSettings;

            if(manager is Manager m)
            {
                // Each retriever is built from its settings and then configured with the view's
                // provider.
                dynVal = new DynValueRetriever(s.DynSettings, m.View.Provider, m);
                dynVal.ApplyConfiguration(s.DynSettings, m.View.Provider);
                dynOffsetVal = new DynValueRetriever(s.DynOffsetSettings, m.View.Provider, m);
                dynOffsetVal.ApplyConfiguration(s.DynOffsetSettings, m.View.Provider);
            }
        }

        /// <summary>
        /// Releases both retrievers through the given provider; does nothing unless the manager is
        /// a Manager.
        /// </summary>
        public void Dispose(DelayProvider provider)
        {
            if (manager is Manager)
            {
                dynVal?.Dispose(provider);
                dynOffsetVal?.Dispose(provider);
            }
        }

        #region Axis override
        public override IGraphManager Manager => manager;
        public override ScaleDouble Scale => scale;
        public override ScaleDouble CurrentScale => scale;

        /// <summary>Returns the axis layout that refers to the axis</summary>
        public override AxisLayout Layout => layout;

        /// <summary>Axis Control</summary>
        public override AxisControl Control => control;
        public override Position PrefPos => prefPos;

        /// <summary>
        /// This axis never rescales itself and always reports no change.
        /// </summary>
        public override bool AutoScale()
        {
            return false;
        }
        public override bool AllowMouseEvents() => true;

        public override ScaleType CurrentScaleType => manager.GetAbScaleType();
        #endregion

        public override bool IsAlone() => manager.IsAloneAb(this);

        public void ResetBuffers()
        {
            dynVal?.Reset();
            dynOffsetVal?.Reset();
        }

        public double GetCurrentFactorValue(CurveData cd)
        {
            // Static settings give the default value; otherwise the curve data's averaged value
            // for the configured channel is returned.
            return DynSettings.IsStatic() ? DynSettings.DefaultValue : cd.GetAveragedValue(DynSettings.ChannelId);
        }

        public double GetCurrentFactorValue(TimeRange timeRange)
        {
            if (DynSettings.IsStatic())
                return DynSettings.DefaultValue;

            // A failed average is returned as double.MinValue, so callers see that value instead
            // of a factor.
            var value = dynVal.GetAveragedValue(timeRange, out var ok);
            return ok ? value : double.MinValue;
        }

        public double GetCurrentOffsetValue(CurveData cd)
        {
            return DynOffsetSettings.IsStatic() ? DynOffsetSettings.DefaultValue : cd.GetAveragedValue(DynOffsetSettings.ChannelId);
        }

        public double GetCurrentOffsetValue(TimeRange timeRange)
        {
            if (DynOffsetSettings.IsStatic())
                return DynOffsetSettings.DefaultValue;
            
            // Follows the same rule as GetCurrentFactorValue: double.MinValue when no average is
            // available.
            var value = dynOffsetVal.GetAveragedValue(timeRange, out var ok);
            return ok ? value : double.MinValue;

        }

        /// <summary>
        /// Forwards time progress to both retrievers, as advance infos here or as a single time
        /// reference in the overload below.
        /// </summary>
        public void AdvanceTime(AdvanceInfo[] advanceInfos)
        {
            dynVal?.AdvanceTime(advanceInfos);
            dynOffsetVal?.AdvanceTime(advanceInfos);
        }

        public void AdvanceTime(long timeRef)
        {
            dynVal?.AdvanceTime(timeRef);
            dynOffsetVal?.AdvanceTime(timeRef);
        }
    }
}
