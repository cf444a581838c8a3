/*
 * Manages the horizontal base axes of an orbit view: it creates, removes and disposes their
 * controls, and maps each displayed item to the axis it belongs to, in both directions. The first
 * axis in the list is the base axis. Pan, zoom and autoscale act only on it, and CalcAxes then
 * copies its visible range proportionally onto every other axis before laying them all out.
 * Settings flow in through LoadFromXml or ApplySettings, which rebuilds every axis from scratch,
 * and flow out through CreateSettings or SaveToXml. The main axis carries three ticks that mark a
 * clearance circle, and the tick methods keep those ticks in step with the newest clearance
 * diameter of the first orbit curve.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.View;

namespace qualelia.View.Orbit
{
    internal class AbManager
    {
        private readonly Manager manager;

        private readonly List<AxisBase> axes;

        private readonly List<Axis> topLeftAxes;

        private readonly List<Axis> bottomRightAxes;

        /// <summary>
        /// Lookup from an item to its axis; GetBaseAxis and HandleItemRemove index it directly, so
        /// an item missing from it throws KeyNotFoundException.
        /// </summary>
        public Dictionary<IItem, AxisBase> ItemToAxis;
        /// <summary>
        /// Every axis in the list has an entry here, even when it has no items, because Remove and
        /// HandleItemRemove index it directly.
        /// </summary>
        public Dictionary<AxisBase, List<IItem>> AxisToItems;

        /// <summary>
        /// Starts with one hidden default axis, so BaseAxis and CalcAxes have an axis to work on
        /// before any settings are applied.
        /// </summary>
        public AbManager(Manager manager)
        {
            this.manager = manager;
            var s = new AxisBaseSettings(1, manager.View.Mode, true);
            var b = new AxisBase(manager, ScaleType.Linear, s);
            b.Control.Visible = false;
            manager.View.Controls.Add(b.Control);

            axes = new List<AxisBase>();
            topLeftAxes = new List<Axis>();
            bottomRightAxes = new List<Axis>();
            axes.Add(b);

            ItemToAxis = new Dictionary<IItem, AxisBase>();
            AxisToItems = new Dictionary<AxisBase, List<IItem>>();
            AxisToItems.Add(b, new List<IItem>());
        }

        public List<AxisBase> Axes
        {
            get { return axes; }
        }

        /// <summary>
        /// Built fresh on each call by walking the axes in reverse order and keeping those whose
        /// layout position maps to base position 0.
        /// </summary>
        public List<Axis> TopLeftAxes
        {
            get
            {
                var tla = new List<Axis>();

                var layMgr = manager.LayoutManager;
                for (int i = axes.Count - 1; i >= 0; i--)
                {
                    if (layMgr.GetBasePos(axes[i].Layout.Position) == 0)
                        tla.Add(axes[i]);
                }

                return tla;
            }
        }

        public List<Axis> BottomRightAxes
        {
            get
            {
                var brAxes = new List<Axis>();

                var layMgr = manager.LayoutManager;
                for (int i = axes.Count - 1; i >= 0; i--)
                {
                    if (layMgr.GetBasePos(axes[i].Layout.Position) != 0)
                        brAxes.Add(axes[i]);
                }

                return brAxes;
            }
        }

        public AxisBase MainAxis
        {
            get
            {
                return axes.Find(x => x.MainAxis);
            }
        }

        /// <summary>
        /// Picks a side from the raw Layout.Position and returns true only when exactly one axis on
        /// that side is visible; zero or several visible axes give false.
        /// </summary>
        public bool IsAlone(Axis axis)
        {
            var a2 = axis.Layout.Position == 0 ? TopLeftAxes : BottomRightAxes;

            var count = 0;
            foreach (var a in a2)
                if (a.Control.Visible)
                    count++;

            return count == 1;
        }

        public AxisBase GetBaseAxis(IItem item)
        {
            return ItemToAxis[item];
        }

        public List<IItem> GetItems(AxisBase bAxis)
        {
            return AxisToItems[bAxis];
        }

        /// <summary>
        /// Empties each axis's item list but keeps the axes and their keys, so later lookups by
        /// axis still succeed.
        /// </summary>
        public void ClearItems()
        {
            foreach (var bAxis in AxisToItems)
                bAxis.Value.Clear();

            ItemToAxis.Clear();
        }

        public AbSettings CreateSettings()
        {
            var abSettings = new AbSettings(manager.View.Mode);
            foreach (var axis in axes)
                abSettings.AxisSettingsList.Add(axis.CreateSettings());
            return abSettings;
        }
        /// <summary>
        /// Returns without any change when the current settings already match, so no controls are
        /// rebuilt needlessly; otherwise every axis is discarded along with the item mappings and
        /// rebuilt in list order, and the caller learns through the action flags that a full layout
        /// and new paint data are needed.
        /// </summary>
        public void ApplySettings(AbSettings settings, SettingsActions actions)
        {
            if (CreateSettings().EqualsNotOverride(settings))
                return;

            Clear();

            for (var i = 0; i < settings.AxisSettingsList.Count; i++)
            {
                var aSettings = settings.AxisSettingsList[i];
                AddDefaultTicks(aSettings);

                var axis = new AxisBase(manager, ScaleType.Linear, aSettings);
                axes.Add(axis);
                axis.ApplySettings(aSettings);
                axis.Control.Visible = aSettings.bShowAxis;
                AxisToItems.Add(axis, new List<IItem>());
                manager.View.Controls.Add(axis.Control);
            }
            using (var gfx = manager.View.CreateGraphics())
                CalcAxes(gfx);
            UpdatePositions();

            actions.FullLayout = true;
            actions.calcPaintData = true;
        }

        /// <summary>
        /// A non-main axis with no ticks gets the three defaults; a main axis with any tick count
        /// other than exactly three has its ticks replaced by the defaults; a main axis that
        /// already has three ticks is left as it is.
        /// </summary>
        public static void AddDefaultTicks(AxisBaseSettings s)
        {
            if (!s.MainAxis && s.TickList.ticks.Count == 0)
            {
                s.TickList.ticks.AddRange(CreateDefaultTicks(false));
            }
            else if (s.MainAxis && s.TickList.ticks.Count != 3)
            {
                s.TickList.ticks.Clear();
                s.TickList.ticks.AddRange(CreateDefaultTicks(true));
            }
        }

        private static List<DoubleTick> CreateDefaultTicks(bool bMainAxis)
        {
            // The clearance circle's edges and its center, for the default clearance diameter,
            // labelled with their values; UpdateTicksForOrbit moves and relabels them.
            double r = cytaRio.Shared.Inspectra.OrbitCalculationProperties.DefaultClearanceDiameter / 2;
            var doubleTicks = new List<DoubleTick>();
            foreach (double value in new[] { -r, 0, r })
                doubleTicks.Add(new DoubleTick(0, value, value.ToString()));
            return doubleTicks;
        }

        /// <summary>
        /// Must run after axes are added or their preferred positions change, because TopLeftAxes,
        /// BottomRightAxes and IsAlone all read Layout.Position.
        /// </summary>
        public void UpdatePositions()
        {
            foreach (Axis axis in axes)
                axis.Layout.Position = manager.LayoutManager.GetBasePos(axis.PrefPos);
        }

        /// <summary>
        /// Iterates over a copy of the axis's item list, so the loop stays valid if that list
        /// changes while items are removed; the Begin/End calls bracket the whole batch of
        /// removals.
        /// </summary>
        public void Remove(AxisBase axis)
        {
            if (axis == null)
                return;
            var iar = AxisToItems[axis];
            var ia = new IItem[iar.Count];
            iar.CopyTo(ia);
            manager.View.Provider.BeginRemoveReferences();
            for (var i = 0; i < ia.Length; i++)
                manager.AcManager.Remove(ia[i]);
            manager.View.Provider.EndRemoveReferences();
        }

        /// <summary>
        /// Drops the axis only when it has no items left and it is not the last axis, which keeps
        /// axes[0] available.
        /// </summary>
        public void HandleItemRemove(AxisBase bAxis)
        {
            if (AxisToItems[bAxis].Count <= 0 && axes.Count > 1)
            {
                axes.Remove(bAxis);
                AxisToItems.Remove(bAxis);
                manager.View.Controls.Remove(bAxis.Control);
                bAxis.Control.Dispose();
                // Axis indices shift after the removal, so every item with a non-negative XAxis is
                // renumbered to its axis's new position; for example, with axes A, B, C, removing
                // B moves an item on C from 2 to 1.
                foreach (var item in manager.AcManager.Items)
                    if (item.XAxis >= 0)
                    {
                        var xa = manager.AbManager.ItemToAxis[item];
                        item.XAxis = manager.AbManager.Axes.IndexOf(xa);
                    }
            }
        }
        /// <summary>
        /// Leaves no axes at all, so BaseAxis and CalcAxes cannot be used until axes are added
        /// again.
        /// </summary>
        public void Clear()
        {
            foreach (var bAxis in axes)
            {
                manager.View.Controls.Remove(bAxis.Control);
                bAxis.Control.Dispose();
            }
            axes.Clear();
            topLeftAxes.Clear();
            bottomRightAxes.Clear();
            ItemToAxis.Clear();
            AxisToItems.Clear();
        }

        /// <summary>
        /// Returns true when any axis asks for a full layout; the |= keeps laying out and
        /// invalidating every axis even after one has asked.
        /// </summary>
        public bool CalcAxes(Graphics gfx)
        {
            var newBaseXMin = BaseAxis.CurrentScale.Min;
            var newBaseXMax = BaseAxis.CurrentScale.Max;

            for (var i = 1; i < axes.Count; i++)
                axes[i].CurrentScale.SetRange(ConvertBaseValue(axes[i], newBaseXMin), ConvertBaseValue(axes[i], newBaseXMax));

            var layReq = false;
            foreach (var t in axes)
            {
                layReq |= t.Layout.DoLayout(gfx);
                t.Control.Invalidate();
            }
            return layReq;
        }

        /// <summary>
        /// Maps a value linearly from the base axis's extreme range to the target's extreme range;
        /// for example, base extremes 0..100 and target -50..50 turn 25 into -50 + 25·(100/100) =
        /// -25. If either range is zero or negative, the value is returned unchanged.
        /// </summary>
        private double ConvertBaseValue(AxisBase targetAxis, double value)
        {
            if (axes[0] == targetAxis)
                return value;
            var a2Range = targetAxis.CurrentScale.MaxExtreme - targetAxis.CurrentScale.MinExtreme;
            var baseRange = axes[0].CurrentScale.MaxExtreme - axes[0].CurrentScale.MinExtreme;
            if (a2Range <= 0 || baseRange <= 0)
                return value;

            return targetAxis.CurrentScale.MinExtreme + (value - axes[0].CurrentScale.MinExtreme) * (a2Range / baseRange);
        }

        public bool IsZoomed()
        {
            return BaseAxis.IsZoomed();
        }

        public bool IsPanning()
        {
            foreach (var bAxis in axes)
                if (bAxis.Control.IsPanning())
                    return true;
            return false;
        }

        public bool AutoScale(Graphics gfx, ref bool fullLayReq)
        {
            if (BaseAxis.AutoScale())
            {
                // CalcAxes is placed first in the || so that it always runs, and a full layout
                // request that is already set stays set.
                fullLayReq = CalcAxes(gfx) || fullLayReq;
                return true;
            }
            return false;
        }

        public bool Pan(int pixFrom, int pixTo, Graphics gfx, ref bool fullLayReq)
        {
            if (BaseAxis.PanCurrentScale(pixFrom, pixTo, true))
            {
                fullLayReq = CalcAxes(gfx) || fullLayReq;
                return true;
            }
            return false;
        }

        public bool Zoom(double fctZoomCenter, float fctZoom, Graphics gfx, ref bool fullLayReq)
        {
            if (BaseAxis.ZoomCurrentScale(fctZoomCenter, fctZoom, true))
            {
                fullLayReq = CalcAxes(gfx) || fullLayReq;
                return true;
            }
            return false;
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("AbManager");
            foreach (var axis in axes)
            {
                //Saving List<IItem> not necessary as it is derived and filled during item serialization
                xmlOut.WriteStartElement("AxisBase");
                axis.SaveToXml(xmlOut);
                xmlOut.WriteEndElement(); 
            }
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Only builds settings, except when AbManager has no AxisBase children; then a hidden
        /// default axis is created, registered and added to the view at once. If the AbManager
        /// element is missing, the settings come back with no axes.
        /// </summary>
        public AbSettings LoadFromXml(XmlNode xmlIn)
        {
            var settings = new AbSettings(manager.View.Mode);

            xmlIn = xmlIn["AbManager"];
            if (xmlIn == null) return settings;

            var nl = xmlIn.SelectNodes("child::AxisBase");
            if (nl.Count == 0)
            {
                var axis = new AxisBase(manager, ScaleType.Linear, new AxisBaseSettings(1, manager.View.Mode, true));
                axis.Control.Visible = false;
                manager.View.Controls.Add(axis.Control);
                AxisToItems.Add(axis, new List<IItem>());
                settings.AxisSettingsList.Add(axis.CreateSettings());
                axes.Add(axis);
            }
            else
            {
                var i = 1;
                foreach (XmlNode n in nl)
                {
                    // Axes are numbered from 1 in document order.
                    var aSettings = AxisBaseSettings.LoadFromXml(n, manager.View.Mode, i++);
                    settings.AxisSettingsList.Add(aSettings);
                }
            }
            return settings;
        }

        /// <summary>
        /// The host argument is ignored; this forwards to the two-argument overload.
        /// </summary>
        public static void UpdateInitialTicks(AbSettings abSettings, AcSettings acSettings, IViewHost3 host)
        {
            UpdateInitialTicks(abSettings, acSettings);
        }
        public static void UpdateInitialTicks(AbSettings abSettings, AcSettings acSettings)
        {

            var mainAxisSettings = abSettings.AxisSettingsList.Find(x => x.MainAxis);
            if (mainAxisSettings == null)
                return;

            // Replaces whatever ticks the main axis had with the three default clearance ticks;
            // without a main axis nothing changes.
            mainAxisSettings.TickList.ticks = CreateDefaultTicks(true);
        }

        public bool UpdateTicksForMainCurve()
        {
            // Returns false when the first curve is not an orbit curve.
            var cu = manager.AcManager.FirstCurve as ItemOrbitCurve;
            if (cu == null)
                return false;
            var clearanceDiameter = cu.GetNewestClearanceDiameter();
            return UpdateTicksForOrbit(clearanceDiameter);
        }

        /// <summary>
        /// Sets ticks 0, 1 and 2 to -d/2, 0 and +d/2 and leaves any later ticks alone; for example,
        /// d = 80 gives -40, 0, 40, each relabelled with its own value. The edited settings are
        /// applied back only when some position changed, and the return value reports whether one
        /// did.
        /// </summary>
        public bool UpdateTicksForOrbit(double clearanceDiameter)
        {
            if (clearanceDiameter <= 0)
                return false;

            var mainAxis = MainAxis;
            var a = mainAxis.CreateSettings();
            var ticksChanged = false;
            for (var i = 0; i < a.TickList.ticks.Count; i++)
            {
                var oldPos = a.TickList.ticks[i].RelativePosition;
                if (i == 0)
                {
                    a.TickList.ticks[i].RelativePosition = -clearanceDiameter / 2;
                }
                else if (i == 1)
                {
                    a.TickList.ticks[i].RelativePosition = 0;
                }
                else if (i == 2)
                {
                    a.TickList.ticks[i].RelativePosition = clearanceDiameter / 2;
                }
                if (oldPos != a.TickList.ticks[i].RelativePosition)
                {
                    ticksChanged = true;
                    a.TickList.ticks[i].UpdateFixedLabel(a.TickList.ticks[i].RelativePosition.ToString());
                }
            }
            if (ticksChanged)
            {
                mainAxis.ApplySettings(a);
            }
            return ticksChanged;
        }

        /// <summary>
        /// Throws when the list is empty, for example right after Clear.
        /// </summary>
        public AxisBase BaseAxis { get { return axes[0]; } }

        /// <summary>
        /// After the zoom reaches the main axis, the other axes are recomputed and repositioned, a
        /// layout and paint-data pass runs, and the scale buttons are refreshed after the graphics
        /// object has been released.
        /// </summary>
        public void PassZoomOperation(ZoomInformation zoomInformation)
        {
            if (MainAxis == null)
                return;

            ZoomInformation.PassOrbitZoomOperation(zoomInformation, MainAxis);
            using (var gfx = manager.View.CreateGraphics())
            {
                CalcAxes(gfx);
                UpdatePositions();
                var actions1 = new SettingsActions(false);
                actions1.layout = true;
                actions1.calcPaintData = true;
                manager.PerformActions(actions1);
                manager.Invalidate();
            }
            manager.View.UpdateScaleButtons();
        }
    }
}
