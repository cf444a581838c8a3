/*
 * Turns zone settings into live zones that supply current border values for drawing. VerticalZone
 * has one value, and DeltaZone spans center minus delta to center plus delta. Each zone reads
 * static values straight from its settings and channel values through DynValueRetriever objects,
 * which callers advance with Update, clear with ResetBuffers and release with Dispose. When a
 * DeltaZone's center settings are InspectraDynValueSettings it holds no retrievers and gets values
 * from band lookups on an InspectraBandValueRetriever. Both zone types keep a private clone of the
 * settings passed to ApplySettings, so later edits to the caller's object don't affect them.
 */
using qualelia.Utility;
using System;
using qualelia.Client.View;
using qualelia.View.Utility;
using Debug = System.Diagnostics.Debug;

namespace qualelia.View.FFT
{
    public class VerticalZone : IZone
    {
        VerticalZoneSettings settings;
        readonly DynValueRetriever dynVal;
        public VerticalZone(IZoneSettings settings, Manager manager, DelayProvider provider)
        {
            // The retriever is created with the incoming settings before ApplySettings
            // reconfigures it from the stored clone.
            dynVal = new DynValueRetriever(settings.DynSettings, provider,manager);
            ApplySettings(settings, provider);
        }

        public void ApplySettings(IZoneSettings newSettings, DelayProvider provider)
        {
            // Keeps its own copy, and SettingsClone hands out another copy, so the stored settings
            // are never shared.
            settings = newSettings.Clone() as VerticalZoneSettings;
            dynVal.ApplyConfiguration(settings.DynSettings, provider);
        }
        public IZoneSettings SettingsClone()
        {
            return settings.Clone();
        }
        public int Id { get { return settings.Id; } }
        public string ChannelId
        {
            get
            {
                return dynVal.ChannelId;
            }
        }
        public System.Drawing.Color Color { get { return settings.Color; } }

        /// <summary>
        /// A vertical zone is a single border, so its minimum is just the current value.
        /// </summary>
        public double GetMin(TimeRange timeRange)
        {
            return GetCurrentValue(timeRange);
        }
        public double GetMin(CurveData cd)
        {
            return GetCurrentValue(cd);
        }

        public double GetCurrentValue(TimeRange timeRange)
        {
            if (settings.DynSettings.IsStatic())
            {
                return settings.DynSettings.DefaultValue;
            }
            // double.MinValue is returned when the retriever has no averaged value for the range;
            // callers must read it as "no value" rather than as a border.
            double d = dynVal.GetAveragedValue(timeRange, out bool ok);
            if (ok)
            {
                return d;
            }
            return double.MinValue;
        }
        public double GetCurrentValue(CurveData cd)
        {
            if (settings.DynSettings.IsStatic())
            {
                return settings.DynSettings.DefaultValue;
            }
            // For a CurveData, channel values come from the data itself, not from the retriever.
            return cd.GetAveragedValue(settings.DynSettings.ChannelId);
        }

        /// <summary>
        /// A vertical zone has no delta; -1 stands for unavailable.
        /// </summary>
        public double GetCurrentValueDeltaIfAvailable(TimeRange timeRange)
        {
            return -1;
        }

        public void Update(AdvanceInfo[] advanceInfos)
        {
            dynVal.AdvanceTime(advanceInfos);
        }

        public void Update(long timeRef)
        {
            dynVal.AdvanceTime(timeRef);
        }

        public void Dispose(DelayProvider provider)
        {
            dynVal.Dispose(provider);
        }

        public void ResetBuffers()
        {
            dynVal?.Reset();
        }
    }

    /// <summary>
    /// Zone built from a center and a delta, each of which may come from a channel. It holds two
    /// retrievers, which are null when the center settings are InspectraDynValueSettings.
    /// </summary>
    class DeltaZone : IZoneWithMax, IDeltaZoneInspectra
    {
        DeltaZoneSettings settings;
        DynValueRetriever dynValCenter;
        DynValueRetriever dynValDelta;
        private readonly Manager manager;

        public DeltaZone(IZoneSettings settings, Manager manager, DelayProvider provider)
        {
            // Placeholder retrievers. ApplySettings disposes them right away, because settings
            // starts null and the new settings can't equal null.
            this.dynValCenter = new DynValueRetriever(new DynValueSettings(0), provider, manager);
            this.dynValDelta = new DynValueRetriever(new DynValueSettings(0), provider, manager);
            this.manager = manager;
            ApplySettings(settings, provider);
        }

        public void ApplySettings(IZoneSettings newSettings, DelayProvider provider)
        {
            // Only DeltaZoneSettings are accepted; anything else throws ArgumentException.
            if (!(newSettings.Clone() is DeltaZoneSettings ns))
                throw new ArgumentException();
            // Settings equal to the current ones, Id included, leave the zone and its retrievers
            // untouched, so reapplying the same settings keeps buffered data.
            if (newSettings.EqualsNotOverride(settings))
                return;
            settings = ns;
            // The old retrievers are disposed before being replaced, so each ApplySettings with
            // new settings rebuilds them from scratch.
            dynValCenter?.Dispose(provider);
            dynValDelta?.Dispose(provider);
            // Inspectra centers get no retrievers because their values come from band lookups. The
            // null-conditional calls below then skip configuration.
            if (ns.DynSettings is InspectraDynValueSettings)
            {
                dynValCenter = null;
                dynValDelta = null;
            }
            else
            {
                dynValCenter = new DynValueRetriever(new DynValueSettings(0), provider, manager);
                dynValDelta = new DynValueRetriever(new DynValueSettings(0), provider, manager);
            }
            dynValCenter?.ApplyConfiguration(ns.DynSettings, provider);
            dynValDelta?.ApplyConfiguration(ns.DynSettingsDelta, provider);
        }

        public IZoneSettings SettingsClone()
        {
            return settings.Clone();
        }

        public bool Disabled => settings.Disabled;
        public int Id { get { return settings.Id; } }
        public string ChannelId
        {
            get
            {
                return settings.DynSettings.ChannelId;
            }
        }
        public System.Drawing.Color Color { get { return settings.Color; } }

        public bool IsInspectraZone => settings.DynSettingsDelta is InspectraDynValueSettings && settings.DynSettings is InspectraDynValueSettings;
        public InspectraDynValueSettings InspectraDynValueSettingsCenter => settings.DynSettings as InspectraDynValueSettings;
        public InspectraDynValueSettings InspectraDynValueSettingsDelta => settings.DynSettingsDelta as InspectraDynValueSettings;

        public double GetMin(InspectraBandValueRetriever bandValueRetriever)
        {
            return GetMaxMinHelp(bandValueRetriever, true);
        }
        public double GetMax(InspectraBandValueRetriever bandValueRetriever)
        {
            return GetMaxMinHelp(bandValueRetriever, false);
        }

        /// <summary>
        /// First looks for the curve that matches both the retriever's CurveId and the center's
        /// ChannelId as InspectraId, then for any curve with that InspectraId. It then asks the
        /// retriever for that curve's band value at the center's band number. Returns
        /// double.MinValue when there is no retriever, no curve or no valid value.
        /// </summary>
        private double GetMaxMinHelp(InspectraBandValueRetriever bandValueRetriever, bool minTrueMaxFalse)
        {
            if (bandValueRetriever != null)
            {
                var c = manager.AcManager.Curves.Find(x => x.GetCurveId() == bandValueRetriever.CurveId &&
                                                           x.InspectraId == InspectraDynValueSettingsCenter.ChannelId);
                if (c == null)
                {
                    c = manager.AcManager.Curves.Find(x => x.InspectraId == InspectraDynValueSettingsCenter.ChannelId);
                }

                if (c != null)
                {
                    double d = bandValueRetriever.GetBandValue(c.GetCurveId(), InspectraDynValueSettingsCenter.BandNumber, minTrueMaxFalse, out var ok);
                    if (ok)
                    {
                        return d;
                    }
                }
            }
            return double.MinValue;
        }

        public double GetCurrentValue(TimeRange timeRange)
        {
            // The assert expects the center retriever to be null exactly for Inspectra zones. The
            // static check comes first, so a static center never touches the retriever.
            Debug.Assert(IsInspectraZone == (dynValCenter == null));
            if (settings.DynSettings.IsStatic())
            {
                return settings.DynSettings.DefaultValue;
            }
            double d = dynValCenter.GetAveragedValue(timeRange, out bool ok);
            if (ok)
            {
                return d;
            }
            return double.MinValue;
        }
        public double GetCurrentDeltaValue(TimeRange timeRange)
        {
            Debug.Assert(IsInspectraZone == (dynValDelta == null));
            if (settings.DynSettingsDelta.IsStatic())
            {
                return settings.DynSettingsDelta.DefaultValue;
            }
            double d = dynValDelta.GetAveragedValue(timeRange, out bool ok);
            if (ok)
            {
                return d;
            }
            return double.MinValue;
        }

        public double GetCurrentValue(CurveData cd)
        {
            if (settings.DynSettings.IsStatic())
            {
                return settings.DynSettings.DefaultValue;
            }
            return cd.GetAveragedValue(settings.DynSettings.ChannelId);
        }
        public double GetCurrentDeltaValue(CurveData cd)
        {
            if (settings.DynSettingsDelta.IsStatic())
            {
                return settings.DynSettingsDelta.DefaultValue;
            }
            return cd.GetAveragedValue(settings.DynSettingsDelta.ChannelId);
        }
        /// <summary>
        /// The zone spans center ± delta; for example, center 50 and delta 10 give min 40 and max
        /// 60. The asserts expect a non-band zone, since band zones use the GetMin/GetMax overloads
        /// that take an InspectraBandValueRetriever.
        /// </summary>
        public double GetMin(CurveData cd)
        {
            Debug.Assert(BandNumber < 0);
            return GetCurrentValue(cd) - GetCurrentDeltaValue(cd);
        }
        public double GetMin(TimeRange timeRange)
        {
            Debug.Assert(BandNumber < 0);
            return GetCurrentValue(timeRange) - GetCurrentDeltaValue(timeRange);
        }
        public double GetMax(TimeRange timeRange)
        {
            Debug.Assert(BandNumber < 0);
            return GetCurrentValue(timeRange) + GetCurrentDeltaValue(timeRange);
        }
        public double GetMax(CurveData cd)
        {
            Debug.Assert(BandNumber < 0);
            return GetCurrentValue(cd) + GetCurrentDeltaValue(cd);
        }

        public int BandNumber => settings.BandNumber;
        public Guid CurveChannelId => settings.CurveChannelId;

        /// <summary>
        /// Unlike VerticalZone, a DeltaZone always has a delta to return.
        /// </summary>
        public double GetCurrentValueDeltaIfAvailable(TimeRange timeRange)
        {
            return GetCurrentDeltaValue(timeRange);
        }

        public void Update(AdvanceInfo[] advanceInfos)
        {
            // Band zones are not advanced; only non-band zones move their two retrievers forward
            // in time.
            if (BandNumber < 0)
            {
                Debug.Assert(IsInspectraZone == (dynValCenter == null));
                Debug.Assert((dynValDelta == null) == IsInspectraZone);
                dynValCenter.AdvanceTime(advanceInfos);
                dynValDelta.AdvanceTime(advanceInfos);
            }
        }

        public void Update(long timeRef)
        {
            if (BandNumber < 0)
            {
                Debug.Assert(IsInspectraZone == (dynValCenter == null));
                Debug.Assert((dynValDelta == null) == IsInspectraZone);
                dynValCenter.AdvanceTime(timeRef);
                dynValDelta.AdvanceTime(timeRef);
            }
        }

        /// <summary>
        /// Null-conditional because Inspectra zones have no retrievers.
        /// </summary>
        public void Dispose(DelayProvider provider)
        {
            dynValCenter?.Dispose(provider);
            dynValDelta?.Dispose(provider);
        }

        public void ResetBuffers()
        {
            dynValCenter?.Reset();
            dynValDelta?.Reset();
        }
    }
}
