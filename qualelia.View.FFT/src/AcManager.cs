/*
 * Keeps the spectrum or cycle curves shown by an FFT-style view and groups them under value axes.
 * The axis list is the reference order, and two dictionaries (curve to axis, and axis to its
 * ordered curves) are updated alongside it. Adding, removing, hiding and reordering curves all go
 * through this class. Each such change ends by recomputing which axis controls sit on the view and
 * which colour they carry, then notifying the owning manager. A synchronization curve id picks the
 * curve whose axis shares zoom with the other side and whose settings are applied first; when the
 * stored id matches no curve, the first curve is used. Settings snapshots, XML load and save,
 * server events and the selected record (plane) index also pass through here, with XML pairs
 * written and read back in axis order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;
using qualelia.FFT.Managed;
using qualelia.View.FFT.Properties;
using qualelia.View.Utility;
using qualelia.Logging;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using qualelia.Client.Data;
using qualelia.Client.View;
using cytaRio.Shared;
using cytaRio.Shared.Inspectra;
using FFTCalcType = qualelia.FFT.Managed.FFTComponent;
using ValuePosition = qualelia.View.FFT.Position;

namespace qualelia.View.FFT
{
    public class AcManager
    {
        /// <summary>
        /// Owning manager, used throughout to reach the view, the layout, zone and marker managers,
        /// and the colour pool.
        /// </summary>
        readonly Manager manager;
        /// <summary>
        /// Set whenever axisToCurves changes in a way that can reorder curves. The Curves getter
        /// then rebuilds the flat list in axis order before returning it.
        /// </summary>
        bool curvesChanged;
        /// <summary>
        /// Flat list of all curves. Code that reads this field directly, rather than through
        /// Curves, sees it without the axis-order rebuild, so its order can lag behind the axis
        /// grouping.
        /// </summary>
        readonly List<Curve> curves;
        /// <summary>
        /// Value axes in list order. Swap moves an axis to the end of this list to bring it and its
        /// curves to the front, and CreateSettings and SaveToXml write axes in this order.
        /// </summary>
        readonly List<AxisValue> axes;
        /// <summary>
        /// Rebuilt from axes on every read of TopLeftAxes or BottomRightAxes. Apart from that, only
        /// Clear touches it.
        /// </summary>
        readonly List<Axis> topLeftAxes;
        readonly List<Axis> bottomRightAxes;
        /// <summary>
        /// Inverse of axisToCurves. A curve mapped here to an axis is also expected in that axis's
        /// list, and the add, remove and swap paths update both maps together.
        /// </summary>
        readonly Dictionary<Curve, AxisValue> curveToAxis;
        /// <summary>
        /// Ordered curves per axis. When no curve on an axis is visible, the first entry decides
        /// the axis colour.
        /// </summary>
        readonly Dictionary<AxisValue, List<Curve>> axisToCurves;
        /// <summary>
        /// Guid.Empty means no id is set. GetSynchronizationCurve then falls back to the first
        /// curve.
        /// </summary>
        Guid synchronizationCurveId = Guid.Empty;

        /// <summary>
        /// Also exposed through the read-only property below. ApplySettings replaces it with a
        /// clone of the incoming settings, so holders of the old instance stop seeing updates.
        /// </summary>
        public BandsAndEventsSettings bandsAndEventsSettings;
        /// <summary>
        /// The other zoom synchronization side. Will be for example the TransferFunctionViewManager or DetailsOverviewManager when this is the AcManager.
        /// </summary>
        public IOtherZoomSynchronizationSide OtherZoomSynchronizationSide; // Want to set this in the Manager.

        /// <summary>
        /// Initializes a new instance of the <see cref="AcManager"/> class.
        /// </summary>
        /// <param name="manager">The manager.</param>
        public AcManager(Manager manager)
        {
            this.manager = manager;
            curves = new List<Curve>();
            axes = new List<AxisValue>();
            topLeftAxes = new List<Axis>();
            bottomRightAxes = new List<Axis>();
            curveToAxis = new Dictionary<Curve, AxisValue>();
            axisToCurves = new Dictionary<AxisValue, List<Curve>>();
            // Starts on the last plane. For example, a plane count setting of 10 selects record 9.
            SelectedRecord = manager.LayoutManager.PlaneCountSetting - 1;
            this.bandsAndEventsSettings = new BandsAndEventsSettings(manager.View.Mode);
        }

        /// <summary>
        /// Disposes every curve and every axis's channel infos. An axis control is disposed here
        /// only when the view no longer hosts it and it is not already disposed, so a control still
        /// on the view is not disposed by this method.
        /// </summary>
        public void Dispose()
        {
            foreach (Curve c in curves)
                c.Dispose();

            foreach (AxisValue av in axes)
            {
                av.DisposeChannelInfos();
                if (!manager.GetView().Controls.Contains(av.Control) && !av.Control.IsDisposed)
                    av.Control.Dispose();
            }
        }

        public BandsAndEventsSettings BandsAndEventsSettings
        {
            get { return bandsAndEventsSettings; }
        }

        /// <summary>
        /// Rebuilds lazily. With axes [A1, A2] holding [c1] and [c2, c3], the list becomes c1, c2,
        /// c3. CreateSettings and GetCurvesIndices record indices into this same order.
        /// </summary>
        public List<Curve> Curves
        {
            get
            {
                if (curvesChanged)
                {
                    curves.Clear();
                    foreach (AxisValue av in axes)
                        curves.AddRange(axisToCurves[av]);
                    curvesChanged = false;
                }
                return curves;
            }
        }

        public Guid SynchronizationCurveId
        {
            get { return synchronizationCurveId; }
        }

        /// <summary>
        /// Returns the first curve when no id is set and curves exist. Otherwise it looks the id
        /// up, so the result is null when no curve carries the id or when there are no curves at
        /// all.
        /// </summary>
        public Curve GetSynchronizationCurve()
        {
            if (synchronizationCurveId == Guid.Empty && curves.Count > 0)
                return curves[0];
            return GetCurveWithCurveId(synchronizationCurveId);
        }

        /// <summary>
        /// Walks the axes from last to first, so both lists hold axes in reverse list order. Any
        /// axis that the layout manager does not map to TopLeft goes to the bottom/right list.
        /// </summary>
        void UpdateTopBottomAxes()
        {
            topLeftAxes.Clear();
            bottomRightAxes.Clear();
            var layoutManager = manager.LayoutManager;
            for (int i = axes.Count - 1; i >= 0; i--)
            {
                if (layoutManager.GetValuePos(axes[i].Layout.Position) == ValuePosition.TopLeft)
                    topLeftAxes.Add(axes[i]);
                else
                    bottomRightAxes.Add(axes[i]);
            }
        }

        /// <summary>
        /// Recomputed on every read. The returned list is the shared field itself, so the next read
        /// of either property rewrites it.
        /// </summary>
        public List<Axis> TopLeftAxes
        {
            get
            {
                UpdateTopBottomAxes();
                return topLeftAxes;
            }
        }

        public List<Axis> BottomRightAxes
        {
            get
            {
                UpdateTopBottomAxes();
                return bottomRightAxes;
            }
        }

        public List<AxisValue> ValueAxes
        {
            get { return axes; }
        }

        /// <summary>
        /// Builds a new list on each call, in the order of the axes.
        /// </summary>
        public List<AxisValue> NotHiddenValueAxes
        {
            get
            {
                var list = new List<AxisValue>();
                foreach (AxisValue av in axes)
                {
                    if (!av.Hidden)
                        list.Add(av);
                }
                return list;
            }
        }

        /// <summary>
        /// Compares the axis's stored layout position with TopLeft and counts the axes on that
        /// side. Any other position is counted against the bottom/right list.
        /// </summary>
        public bool IsAlone(AxisValue vAxis)
        {
            if (vAxis.Layout.Position == ValuePosition.TopLeft)
                return TopLeftAxes.Count == 1;
            return BottomRightAxes.Count == 1;
        }

        /// <summary>
        /// True only when vAxis is registered and c sits at index 0 of that axis's curve list.
        /// </summary>
        public bool IsFirst(Curve c, AxisValue vAxis)
        {
            List<Curve> cs;
            return axisToCurves.TryGetValue(vAxis, out cs) &&
                   cs != null && cs.IndexOf(c) == 0;
        }

        /// <summary>
        /// Returns null for a null curve and for a curve that is not registered with any axis.
        /// </summary>
        public AxisValue GetValueAxis(Curve curve)
        {
            if (curve == null)
                return null;
            AxisValue a;
            if (curveToAxis.TryGetValue(curve, out a))
                return a;
            return null;
        }

        public int SelectedRecord { get; set; }

        /// <summary>
        /// A null axis returns the field list as it stands, without the lazy rebuild. An axis
        /// missing from axisToCurves throws KeyNotFoundException from the dictionary indexer.
        /// </summary>
        public List<Curve> GetCurves(AxisValue vAxis)
        {
            if (vAxis == null)
                return curves;
            return axisToCurves[vAxis];
        }

        /// <summary>
        /// Maps an axis's curves to their positions in the rebuilt Curves list. For example, an
        /// axis holding [X, Y] while Curves is [W, X, Y] gives [1, 2]. CreateSettings stores this
        /// list as the axis's order entry.
        /// </summary>
        public List<int> GetCurvesIndices(AxisValue vAxis)
        {
            var curvesInAxis = axisToCurves[vAxis];
            var curvesIndices = new List<int>(curvesInAxis.Count);
            foreach (Curve c in curvesInAxis)
                curvesIndices.Add(this.Curves.IndexOf(c));
            return curvesIndices;
        }

        public Curve GetFirstCurve()
        {
            if (Curves.Count > 0)
                return Curves[0];
            return null;
        }

        /// <summary>
        /// Appends to the caller's list without clearing it or removing duplicates. It adds each
        /// curve's data id, adds the advance id unless the curve's input mode is Direct, then adds
        /// whatever each axis contributes.
        /// </summary>
        public void GetChannels(List<string> channels)
        {
            foreach (Curve c in curves)
            {
                channels.Add(c.DataId);
                if (c.InputMode != FFTInputMode.Direct)
                    channels.Add(c.AdvanceId);
            }

            foreach (AxisValue av in axes)
               av.GetChannels(channels);
        }

        /// <summary>
        /// Linear search by curve id that returns the first match, or null when none matches.
        /// </summary>
        public Curve GetCurveWithCurveId(Guid id)
        {
            foreach (Curve c in curves)
            {
                if (c.GetCurveId().Equals(id))
                    return c;
            }
            return null;
        }

        /// <summary>
        /// Ids come back in the field's current order, not necessarily the rebuilt axis order.
        /// </summary>
        public List<Guid> GetAllCurveIds()
        {
            var curveIds = new List<Guid>();
            foreach (Curve c in curves)
                curveIds.Add(c.GetCurveId());
            return curveIds;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "There are a lot of settings combinations. The main purpose is reached.")]
        public static string GetAdvanceSignalUnit(AcSettings acSettings, IViewHost3 host)
        {
            // Finds the synchronization curve's entry in the snapshot. If it is missing or is not
            // FFT settings, the unit is empty; otherwise the host is asked for the unit of its
            // advance channel.
            if (!(acSettings.curveSettingsList.Find(x => x.CurveId == acSettings.SynchronizationCurveId) is FFTCurveSettings fftCurveSettings))
                return string.Empty;
            return Curve.GetUnit(fftCurveSettings.AdvanceId, host);
        }

        /// <summary>
        /// One entry per curve, so a colour shared by two curves appears twice.
        /// </summary>
        List<int> UsedColorIndices
        {
            get
            {
                var used = new List<int>();
                foreach (Curve c in curves)
                    used.Add(c.ColorIndex);
                return used;
            }
        }

        /// <summary>
        /// Returns the lowest pool index that no curve uses. For example, with a pool of 8 and used
        /// {0, 1, 3}, the result is 2. When every index is taken, it returns 0.
        /// </summary>
        public int UnusedColorIndex()
        {
            var used = UsedColorIndices;
            Color[] pool = manager.Res.colorPool;
            for (int i = 0; i < pool.Length; i++)
            {
                if (!used.Contains(i))
                    return i;
            }
            return 0;
        }

        /// <summary>
        /// Assigns colours by position in Curves, wrapping around the pool. With a pool of 8 and 10
        /// curves, curve 8 gets 0 and curve 9 gets 1. Each axis then takes its first curve's
        /// colour, whether or not that curve is visible.
        /// </summary>
        public void AutoColor()
        {
            var pool = manager.Res.colorPool;
            for (int i = 0; i < Curves.Count; i++)
                Curves[i].ColorIndex = i % pool.Length;

            foreach (AxisValue av in axes)
                av.ColorIndex = axisToCurves[av][0].ColorIndex;
        }

        /// <summary>
        /// Recomputes every axis position from its preferred position through the layout manager.
        /// </summary>
        public void UpdatePositions()
        {
            foreach (Axis a in axes)
                a.Layout.Position = manager.LayoutManager.GetValuePos(a.PrefPos);
        }

        /// <summary>
        /// Used when no target axis is given, so every curve added this way gets its own new axis.
        /// Registry defaults are loaded first. With an inspectra id the server is asked instead,
        /// reusing the defaults' colour, styles, hidden flag, curve id and difference config; a
        /// null server result falls back to a fresh registry load with a new Guid.
        /// </summary>
        Curve AddCurve(string dataId, string advanceId, string inspectraId)
        {
            int colorIndex = UnusedColorIndex();
            CurveSettings defaultCurveSettings;
            if (manager.View.Mode == FFTView.ViewMode.FFT)
                defaultCurveSettings = FFTCurveSettings.LoadFromRegistry(manager.MainInputMode, colorIndex, dataId, advanceId, false, Guid.NewGuid());
            else
                defaultCurveSettings = CycleCurveSettings.LoadFromRegistry(colorIndex, dataId, false, Guid.NewGuid());

            CurveSettings settings;
            if (string.IsNullOrEmpty(inspectraId))
                settings = defaultCurveSettings;
            else if (manager.View.Mode == FFTView.ViewMode.FFT)
            {
                settings = FFTCurveSettings.LoadFromServer(manager.View.ViewHost3, manager.ZoneManager.GetColorOfBand,
                        dataId, inspectraId, InspectraAnalogSignalFunction.Spectrum, defaultCurveSettings.ColorIndex,
                        defaultCurveSettings.CurveStyle, defaultCurveSettings.FillStyle, defaultCurveSettings.ImproveVisibilityOfCurvesIfNoFill, defaultCurveSettings.Hidden,
                        defaultCurveSettings.CurveId, new List<ViewBandMetadata>(), defaultCurveSettings.BandFunctionDifferenceConfig);
                if (settings == null) // getting the settings from the server failed.
                    settings = FFTCurveSettings.LoadFromRegistry(manager.MainInputMode, colorIndex, dataId, advanceId, false, Guid.NewGuid());
            }
            else
            {
                settings = CycleCurveSettings.LoadFromServer(manager.View.ViewHost3, manager.View.GetColorOfBand,
                        dataId, inspectraId, InspectraAnalogSignalFunction.CycleSignal, defaultCurveSettings.ColorIndex,
                        defaultCurveSettings.CurveStyle, defaultCurveSettings.FillStyle, defaultCurveSettings.ImproveVisibilityOfCurvesIfNoFill, defaultCurveSettings.Hidden,
                        defaultCurveSettings.CurveId, new List<ViewBandMetadata>(), defaultCurveSettings.BandFunctionDifferenceConfig);
                if (settings == null) // getting the settings from the server failed.
                    settings = CycleCurveSettings.LoadFromRegistry(colorIndex, dataId, false, Guid.NewGuid());
            }

            // The new axis starts hidden. CorrectColorIndicesAndVisibilityOfValuesAxes below shows
            // it, and puts its control on the view, when the curve itself is visible.
            var c = new Curve(manager, settings, true);
            curves.Add(c);

            var axis = CreateAxis(colorIndex);
            axis.Hidden = true;
            axes.Add(axis);

            // The curve must be in both maps before the visibility and colour passes below,
            // because those read axisToCurves and curveToAxis.
            curveToAxis.Add(c, axis);
            axisToCurves.Add(axis, new List<Curve> {c});

            // The order matters: a visible curve is ensured first, then axes are recoloured and
            // shown, and only after that is the manager notified and the left width reset.
            MakeSureOneCurveIsNotHidden();

            CorrectColorIndicesAndVisibilityOfValuesAxes();

            manager.OnCurveAdded(true);
            manager.View.ResetLeftWidth();

            // For server-loaded settings, band zones are refreshed, bands are synced with the
            // server, and bands of a curve in teach state are hidden locally.
            if (settings != null && !string.IsNullOrEmpty(inspectraId))
            {
                // the settings came from inspectra, so refresh bands
                manager.ZoneManager.UpdateBandZones(true, c.IsTeach);
                CurveSettings.SyncBandsWithServer(settings, manager.View);
                HideBandsInCaseOfTeach(c);
            }

            return c;
        }

        /// <summary>
        /// Adds a curve into an existing axis; a null axis delegates to the private overload, which
        /// creates a new axis. Without an inspectra id only registry settings are used. Server
        /// loads here start from fixed defaults (plain curve, no fill, no visibility tweak, new id,
        /// empty band list) rather than registry values, and UnusedColorIndex is evaluated
        /// separately in each branch.
        /// </summary>
        public Curve AddCurve(string dataId, string advanceId, string inspectraId, bool hidden, AxisValue vAxis, int index)
        {
            if (vAxis == null)
                return AddCurve(dataId, advanceId, inspectraId);

            CurveSettings settings;
            if (string.IsNullOrEmpty(inspectraId))
            {
                if (manager.View.Mode == FFTView.ViewMode.FFT)
                    settings = FFTCurveSettings.LoadFromRegistry(manager.MainInputMode, UnusedColorIndex(), dataId, advanceId, hidden, Guid.NewGuid());
                else
                    settings = CycleCurveSettings.LoadFromRegistry(UnusedColorIndex(), dataId, hidden, Guid.NewGuid());
            }
            else if (manager.View.Mode == FFTView.ViewMode.FFT)
            {
                settings = FFTCurveSettings.LoadFromServer(manager.View.ViewHost3, manager.ZoneManager.GetColorOfBand, dataId, inspectraId,
                        InspectraAnalogSignalFunction.Spectrum, UnusedColorIndex(),
                        CurveStyle.Curve, FillStyle.None, false, hidden, Guid.NewGuid(), new List<ViewBandMetadata>(), new cytaRio.Shared.Inspectra.CurveData.DifferenceConfig());
                if (settings == null) // getting the settings from the server failed.
                    settings = FFTCurveSettings.LoadFromRegistry(manager.MainInputMode, UnusedColorIndex(), dataId, advanceId, hidden, Guid.NewGuid());
            }
            else
            {
                // As in the overload above, a failed server load falls back to the registry
                // settings.
                settings = CycleCurveSettings.LoadFromServer(manager.View.ViewHost3, manager.View.GetColorOfBand, dataId, inspectraId,
                        InspectraAnalogSignalFunction.CycleSignal, UnusedColorIndex(),
                        CurveStyle.Curve, FillStyle.None, false, hidden, Guid.NewGuid(), new List<ViewBandMetadata>(), new cytaRio.Shared.Inspectra.CurveData.DifferenceConfig());
                if (settings == null) // getting the settings from the server failed.
                    settings = CycleCurveSettings.LoadFromRegistry(UnusedColorIndex(), dataId, hidden, Guid.NewGuid());
            }

            var c = new Curve(manager, settings, true);
            curves.Add(c);

            curveToAxis.Add(c, vAxis);
            var cs = axisToCurves[vAxis];
            // Only an index inside 0..Count-1 inserts. For an axis holding 2 curves, index 1
            // inserts between them, while -1 or 2 appends at the end.
            if (index >= 0 && index < cs.Count)
                cs.Insert(index, c); // Insert where we dragged.
            else
                cs.Add(c); // Original behaviour.
            // Inserting into an existing axis changes the axis-ordered flat order, so Curves must
            // be rebuilt on its next read.
            curvesChanged = true;

            // On this path the manager is notified, with false, before the visibility check,
            // unlike the new-axis overload.
            manager.OnCurveAdded(false);
            MakeSureOneCurveIsNotHidden();
            manager.View.ResetLeftWidth();

            CorrectColorIndicesAndVisibilityOfValuesAxes();

            if (!string.IsNullOrEmpty(inspectraId))
            {
                // the settings came from inspectra, so refresh bands
                manager.ZoneManager.UpdateBandZones(true, c.IsTeach);
                CurveSettings.SyncBandsWithServer(settings, manager.View);
                HideBandsInCaseOfTeach(c);
            }

            return c;
        }

        /// <summary>
        /// Changes only the curve's local band metadata; as the existing comment notes, nothing is
        /// written back to the service.
        /// </summary>
        static void HideBandsInCaseOfTeach(Curve c)
        {
            if (c.IsTeach)
            {
                // hide the bands which are in teach status. However not saved to the inspectra service.
                foreach (var bandMetadata in c.Settings.BandMetadata)
                {
                    bandMetadata.ShowBand = false;
                }
            }
        }

        /// <summary>
        /// On an offline host the curve is not removed directly. Its input is removed through the
        /// host's IOfflineInputs service, when one is available, keyed by the curve's inspectra id.
        /// Otherwise the curve is removed here.
        /// </summary>
        public void Remove(Curve curve)
        {
            if (manager.View.OfflineHost)
            {
                var res = manager.View.ViewHost3.GetService(typeof(IOfflineInputs)) as IOfflineInputs;
                res?.RemoveInput(curve.InspectraId);
            }
            else
            {
                RemoveInternal(curve);
            }
        }

        /// <summary>
        /// Null is ignored, and a curve missing from curveToAxis throws from the dictionary
        /// indexer. When the curve was the last one on its axis, the whole axis goes through
        /// Remove(vAxis); otherwise only the curve's entries are dropped and the manager is
        /// notified.
        /// </summary>
        void RemoveInternal(Curve curve)
        {
            if (curve == null)
                return;

            var vAxis = curveToAxis[curve];
            var vCurves = axisToCurves[vAxis];

            // The curve is disposed before it is taken out of the lists, so the lookups above must
            // happen first.
            curve.Dispose();

            curves.Remove(curve);
            vCurves.Remove(curve);

            if (vCurves.Count == 0)
                Remove(vAxis);
            else
            {
                curvesChanged = true;
                curveToAxis.Remove(curve);
                MakeSureOneCurveIsNotHidden();
                manager.OnCurveRemoved(true);
                manager.View.ResetLeftWidth();
            }

            // Colours and band zones are recomputed in both branches, even after Remove(vAxis) has
            // already done the same.
            CorrectColorIndicesAndVisibilityOfValuesAxes();
            manager.ZoneManager.UpdateBandZones(true);
        }

        /// <summary>
        /// Removes an axis together with all its curves. The curves are disposed inside a
        /// BeginRemoveReferences/EndRemoveReferences bracket on the view's provider. The axis
        /// control is then taken off the view and disposed. An axis unknown to axisToCurves throws
        /// KeyNotFoundException, and a null axis is ignored.
        /// </summary>
        public void Remove(AxisValue vAxis)
        {
            if (vAxis == null)
                return;
            var vCurves = axisToCurves[vAxis];
            manager.View.Provider.BeginRemoveReferences();
            foreach (Curve c in vCurves)
            {
                c.Dispose();
                curves.Remove(c);
            }
            manager.View.Provider.EndRemoveReferences();
            axes.Remove(vAxis);
            axisToCurves.Remove(vAxis);
            curvesChanged = true;
            // vCurves still refers to the removed list, so its curves can be unmapped after the
            // axis entry has gone.
            foreach (Curve c in vCurves)
                curveToAxis.Remove(c);

            if (manager.View.Controls.Contains(vAxis.Control))
                manager.View.Controls.Remove(vAxis.Control);
            vAxis.Control.Dispose();

            MakeSureOneCurveIsNotHidden();
            manager.OnCurveRemoved(true);
            manager.View.ResetLeftWidth();

            CorrectColorIndicesAndVisibilityOfValuesAxes();
            manager.ZoneManager.UpdateBandZones(true);
        }

        /// <summary>
        /// Disposes everything and empties all six collections. curvesChanged is reset because the
        /// flat list is already empty and needs no rebuild. Unlike the remove paths, this calls
        /// ClearLeftWidth and updates band zones with false.
        /// </summary>
        public void Clear()
        {
            foreach (Curve c in curves)
                c.Dispose();

            foreach (AxisValue av in axes)
            {
                if (manager.View.Controls.Contains(av.Control))
                    manager.View.Controls.Remove(av.Control);
                av.Control.Dispose();
            }

            axes.Clear();
            curves.Clear();
            topLeftAxes.Clear();
            bottomRightAxes.Clear();
            curveToAxis.Clear();
            axisToCurves.Clear();

            curvesChanged = false;

            manager.OnCurveRemoved(true);
            manager.View.ClearLeftWidth();
            manager.ZoneManager.UpdateBandZones(false);
        }

        /// <summary>
        /// Clears each curve's paint data like ResetPaintData, but does not recheck the selected
        /// record afterwards.
        /// </summary>
        public void ClearPaintHistory()
        {
            foreach (Curve c in curves)
                c.ClearPaintData();
        }

        /// <summary>
        /// If every curve is hidden, toggles the first of them back to visible. With no curves, or
        /// with at least one visible curve, nothing happens.
        /// </summary>
        public void MakeSureOneCurveIsNotHidden()
        {
            if (Curves.Count == 0)
                return;

            if (Curves.FindAll(cu => !cu.Hidden).Count == 0)
            {
                var hidden = Curves.FindAll(cu => cu.Hidden);
                if (hidden.Count > 0)
                    HideOrVisualizeCurve(hidden[0]);
            }
        }

        /// <summary>
        /// Toggles a curve's hidden flag by applying a modified copy of its settings. A curve that
        /// is visible and is the only curve stays visible. If hiding it leaves no visible curve,
        /// the first other hidden curve is made visible through a recursive call, so one curve
        /// stays shown when others exist. Curves not managed here are ignored.
        /// </summary>
        public void HideOrVisualizeCurve(Curve c)
        {
            if (!curves.Contains(c))
                return;

            CurveSettings newSettings = c.CreateSettings();
            if (!c.Hidden && Curves.Count <= 1) // No action needed.
                return;
            newSettings.Hidden = !newSettings.Hidden;
            c.ApplySettings(newSettings, new SettingsActions(false, false), false);
            // ReSharper disable once UnusedVariable
            var av = curveToAxis[c];
            if (Curves.FindAll(cu => !cu.Hidden).Count == 0)
            {
                var hidden = Curves.FindAll(cu => cu.Hidden && cu != c);
                if (hidden.Count > 0)
                    HideOrVisualizeCurve(hidden[0]);
            }

            // Axis visibility follows the new hidden state before the manager is told the curve
            // was removed or added, with the second argument true.
            CorrectColorIndicesAndVisibilityOfValuesAxes();

            if (c.Hidden)
                manager.OnCurveRemoved(true, true);
            else
                manager.OnCurveAdded(true, true);
            manager.View.ResetLeftWidth();
        }

        /// <summary>
        /// Takes the control off the view rather than disposing it, so AssureAxisControlIsNotHidden
        /// can put the same control back later.
        /// </summary>
        private void AssureAxisControlIsHidden(AxisValue axisValue)
        {
            // Assure it's not on the manager anymore (Temporarily view only the values axes of curves which are not hidden).
            if (manager.View.Controls.Contains(axisValue.Control))
                manager.View.Controls.Remove(axisValue.Control);
            axisValue.Hidden = true;
        }

        /// <summary>
        /// Adds the control only when it is missing, so repeated calls never add it twice.
        /// </summary>
        private void AssureAxisControlIsNotHidden(AxisValue axisValue)
        {
            if (!manager.View.Controls.Contains(axisValue.Control))
                manager.View.Controls.Add(axisValue.Control);
            axisValue.Hidden = false;
        }

        /// <summary>
        /// Shows c first, so hiding the other visible curves one at a time never leaves all curves
        /// hidden and never triggers the fallback inside HideOrVisualizeCurve.
        /// </summary>
        public void VisualizeOnly(Curve c)
        {
            if (!curves.Contains(c))
                return;
            if (c.Hidden)
                HideOrVisualizeCurve(c);
            foreach (Curve cu in curves.FindAll(cu => !cu.Hidden && cu != c))
                HideOrVisualizeCurve(cu);
        }

        /// <summary>
        /// Forwards the layout sorting settings to every curve; axes are not involved.
        /// </summary>
        public void OnSortingSettingsChanged(LayoutSettings ls)
        {
            foreach (Curve c in curves)
                c.OnSortingSettingsChanged(ls);
        }

        /// <summary>
        /// Clearing paint data may leave the selected record without data, so CheckSelectedRecord
        /// runs straight afterwards.
        /// </summary>
        public void ResetPaintData()
        {
            foreach (Curve c in curves)
                c.ClearPaintData();
            CheckSelectedRecord();
        }

        /// <summary>
        /// Matches the curve count to nrInputs offline inputs. With 4 curves and nrInputs 2, curves
        /// 3 and then 2 are removed from the end. With 2 curves and nrInputs 4, existing ids are
        /// renumbered, then curves are added with ids for modules 2 and 3.
        /// </summary>
        internal void UpdateOfflineInspectraInputs(int nrInputs)
        {
            if (nrInputs < Curves.Count) // some curves are been deleted
            {
                for (int i = curves.Count - 1; i >= nrInputs; i--)
                {
                    RemoveInternal(curves[i]);
                }
            }
            else
            {
                // Renumbering first makes curve i carry the id of module i, so the new ids can
                // continue from the current count.
                CheckInspectraIds();
                // Without Shift, av stays null and each new curve gets its own axis. With Shift,
                // the first new curve joins axes[curves.Count - 1] when that index exists.
                bool useshift = Control.ModifierKeys == Keys.Shift;
                int index = curves.Count - 1;
                // Skip first append operation when shift-dragging so the first input will be placed in the correct axis.
                AxisValue av = (useshift && index >= 0 && index < axes.Count) ? axes[index] : null;
                for (int i = curves.Count; i < nrInputs; i++)
                {
                    string dataId = manager.View.RetrieveInfoFromInspectraId(CreateInspectraId(i), out var _);
                    AddCurve(dataId, string.Empty, CreateInspectraId(i), false, av, -1);
                    if (useshift)
                        av = axes[axes.Count - 1];
                }
            }
        }

        /// <summary>
        /// Applies new settings only to curves whose id differs from CreateInspectraId(i). Curves
        /// that already match are left untouched.
        /// </summary>
        private void CheckInspectraIds()
        {
            // due to removal of inputs, all inspectra ids must be updated
            for (int i = 0; i < Curves.Count; i++)
            {
                if (Curves[i].InspectraId != CreateInspectraId(i))
                {
                    CurveSettings tempSettings = Curves[i].CreateSettings();
                    tempSettings.InspectraId = CreateInspectraId(i);
                    Curves[i].ApplySettings(tempSettings, new SettingsActions(false, false), false);
                }
            }
        }

        private static string CreateInspectraId(int moduleNr)
        {
            return PdaId.CreateInspectraId(moduleNr);
        }

        /// <summary>
        /// Moves startCurve relative to endCurve after a drag. A null startCurve does nothing, and
        /// a null endCurve means the curve was dropped on no other curve.
        /// </summary>
        public void Swap(Curve startCurve, Curve endCurve, bool moveInFront)
        {
            if (startCurve == null)
                return;

            var av = curveToAxis[startCurve];
            var acs = axisToCurves[av];
            var invalidateAfterDataUpdated = new HashSet<IGraphManager>();

            if (endCurve == null)
            {
                // If there are at least two spectra or cycle curves in an axis pair
                // move the curve to a new axis pair after the current one.
                // Otherwise move the spectrum curve to the end of the axis list
                // (This is handled by the LayoutManager.DoLayout call).
                if (acs.Count > 1)
                {
                    // When the leaving curve is first on its axis, the axis takes the next curve's
                    // colour before the split.
                    if (acs.IndexOf(startCurve) == 0)
                    {
                        av.ColorIndex = acs[1].ColorIndex; // If the first curve is hidden. 
                        av.Control.Invalidate();
                    }
                    acs.Remove(startCurve);
                    // The new axis gets the moved curve's colour. Its control is added to the view
                    // only after DoLayout has run.
                    var nav = CreateAxis(startCurve.ColorIndex);
                    axes.Add(nav);
                    curveToAxis[startCurve] = nav;
                    axisToCurves.Add(nav, new List<Curve> { startCurve });
                    curvesChanged = true;
                    manager.LayoutManager.DoLayout(invalidateAfterDataUpdated);
                    manager.View.Controls.Add(nav.Control);
                }
                else
                {
                    axes.Remove(av);
                    axes.Add(av); // Add it again so the axis and curve are moved to the front (last in the list so first to paint).
                    curvesChanged = true;

                    manager.LayoutManager.DoLayout(invalidateAfterDataUpdated);
                }
            }
            else if (startCurve != endCurve)
            {
                var av2 = curveToAxis[endCurve];
                var acs2 = axisToCurves[av2];

                // Each curve's position within its own axis list, read before anything is moved.
                int ps = acs.IndexOf(startCurve);
                int pe = acs2.IndexOf(endCurve);

                // Same axis: removing startCurve first shifts later positions down, so pe is
                // corrected. For example, with [A, B, C], start A (ps 0) and end C (pe 2), removal
                // gives [B, C] and pe becomes 1. moveInFront then gives [B, A, C], otherwise [B,
                // C, A].
                if (av.Equals(av2))
                {
                    acs2.Remove(startCurve);
                    if (ps < pe)
                        --pe;
                    if (moveInFront)
                        acs2.Insert(pe, startCurve);
                    else
                    {
                        if (pe == (acs2.Count - 1))
                            acs2.Add(startCurve);
                        else
                            acs2.Insert(pe + 1, startCurve);
                    }
                    curvesChanged = true;
                }
                else
                {
                    // Across axes no index correction is needed because startCurve leaves a
                    // different list. For a target of [D, E] with pe 0, moveInFront gives [S, D,
                    // E], otherwise [D, S, E].
                    curveToAxis[startCurve] = av2;
                    acs.Remove(startCurve);
                    if (moveInFront)
                        acs2.Insert(pe, startCurve);
                    else
                    {
                        if (pe == (acs2.Count - 1))
                            acs2.Add(startCurve);
                        else
                            acs2.Insert(pe + 1, startCurve);
                    }
                    // acs may be empty, so allow this. We need to invalidate everything anyway.
                    if (acs.Count == 0)
                    {
                        // acs is already empty here, so Remove(av) disposes no curve. It drops the
                        // axis and its control, rebuilds, and notifies the manager.
                        Remove(av);
                    }
                    else
                    {
                        curvesChanged = true;
                    }
                }
            }

            // Runs on every branch, including startCurve equal to endCurve, where nothing was
            // moved.
            manager.View.Invalidate(invalidateAfterDataUpdated);
            manager.OnCurveChange(false);
            CorrectColorIndicesAndVisibilityOfValuesAxes();
            manager.LayoutManager.GetFirstNotHiddenAxisValue();
        }

        /// <summary>
        /// Corrects the color indices and visibility of values axes.
        /// </summary>
        void CorrectColorIndicesAndVisibilityOfValuesAxes()
        {
            // Check if something needs to be done.
            if (manager.LayoutManager.Contour) // In Contour layout mode only one values axes is shown.
            {
                // In contour mode only the synchronization curve's axis stays on the view,
                // coloured like that curve; all other axis controls are removed from the view.
                // Nothing changes when there is no synchronization curve.
                var curveOwningTheAxisValue = GetSynchronizationCurve();
                if (curveOwningTheAxisValue != null)
                {
                    var av = GetValueAxis(curveOwningTheAxisValue);
                    if (av.ColorIndex != curveOwningTheAxisValue.ColorIndex)
                    {
                        av.ColorIndex = curveOwningTheAxisValue.ColorIndex;
                        av.Control.Invalidate();
                    }
                    AssureAxisControlIsNotHidden(av);
                    // Hide all axis values controles (Except for that one).
                    foreach (AxisValue axisValue in ValueAxes)
                    {
                        if (axisValue == av) continue;
                        AssureAxisControlIsHidden(axisValue);
                    }
                }
            }
            else
            {
                // Otherwise each axis takes the colour of its first visible curve and is shown.
                // For example, curves [hidden red, visible blue] give a blue, shown axis. With all
                // curves hidden it takes the first curve's colour and is hidden, and an axis with
                // no curves is hidden.
                foreach (AxisValue axisValue in ValueAxes)
                {
                    var shouldInvalidate = false;
                    var childCurves = axisToCurves[axisValue];
                    if (childCurves.Count > 0)
                    {
                        var atLeastOneNotHidden = false;
                        foreach (var curve in childCurves)
                        {
                            if (!curve.Hidden) // usually we only have 2 curves
                            {
                                atLeastOneNotHidden = true;
                                if (axisValue.ColorIndex != curve.ColorIndex)
                                {
                                    axisValue.ColorIndex = curve.ColorIndex;
                                    shouldInvalidate = true;
                                }

                                AssureAxisControlIsNotHidden(axisValue);
                                break;
                            }
                        }

                        // No not hidden curves for this axisValue => hide the axisvalue.
                        if (!atLeastOneNotHidden)
                        {
                            if (axisValue.ColorIndex != childCurves[0].ColorIndex)
                            {
                                // The first curve's color index needs to be taken to make sure that hidden values axes don't mix up
                                // the color index of a curve which is not hidden.
                                axisValue.ColorIndex = childCurves[0].ColorIndex;
                                shouldInvalidate = true;
                            }
                            AssureAxisControlIsHidden(axisValue);
                        }
                    }
                    else
                    {
                        AssureAxisControlIsHidden(axisValue);
                    }
                    // Repaints only when the colour changed. Showing and hiding go through the
                    // view's control list instead.
                    if (shouldInvalidate)
                    {
                        axisValue.Control.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// The snapshot is positional. curveSettingsList follows Curves, axisSettingsList follows
        /// ValueAxes, and order[k] lists the Curves indices of axis k's curves. ApplySettings
        /// relies on these positions when it applies settings by index.
        /// </summary>
        public AcSettings CreateSettings()
        {
            var s = new AcSettings(manager.View.Mode);
            s.order = new List<int>[ValueAxes.Count];

            foreach (var c in Curves)
                s.curveSettingsList.Add(c.CreateSettings());

            int index = 0;
            foreach (var axis in ValueAxes)
            {
                s.axisSettingsList.Add(axis.CreateSettings());
                s.order[index++] = GetCurvesIndices(axis); // the Curves index in the axisToCurves
            }
            s.SynchronizationCurveId = synchronizationCurveId;
            // A clone is stored, so later edits to this manager's band settings do not change the
            // snapshot.
            s.bandsAndEventsSettings = bandsAndEventsSettings.Clone();

            return s;
        }

        /// <summary>
        /// Keeps the id pointing at an existing curve. An unknown id, including Guid.Empty, becomes
        /// the first curve's id, or Empty when there are no curves. Paint data is reset only if the
        /// id actually changed.
        /// </summary>
        public void UpdateSynchronizationCurve()
        {
            var originalSynchronizationCurveId = synchronizationCurveId;
            var curveWithCurveId = GetCurveWithCurveId(synchronizationCurveId);
            if (curveWithCurveId == null)
            {
                // Fix it so that the id always points to a curve.
                var firstCurve = GetFirstCurve();
                if (firstCurve != null)
                    synchronizationCurveId = firstCurve.GetCurveId();
                else
                    synchronizationCurveId = Guid.Empty;
            }
            if (synchronizationCurveId != originalSynchronizationCurveId)
                ResetPaintData(); // All curves change when the sync curve changes.
        }

        /// <summary>
        /// Checks a requested id against curveSettings rather than the live curves. The id is kept
        /// only if some settings carry it; otherwise the first settings' id is used, or Empty for
        /// an empty list.
        /// </summary>
        public void ApplySynchronizationCurve(Guid synchronizationCurveId, List<CurveSettings> curveSettings, SettingsActions actions)
        {
            var originalSynchronizationCurveId = this.synchronizationCurveId;
            this.synchronizationCurveId = Guid.Empty; // This makes it the same as the synchronizationCurveId variable below in all cases except where the setting has to be ignored (assume that there were no other syncronization curves).
            foreach (CurveSettings settings in curveSettings)
            {
                if (settings.CurveId == synchronizationCurveId)
                {
                    this.synchronizationCurveId = synchronizationCurveId;
                }
            }
            // If the SynchronizationCurveId was saved wrong.
            if (this.synchronizationCurveId == Guid.Empty && curveSettings.Count > 0)
            {
                // Fix it so that the id always points to a curve.
                this.synchronizationCurveId = curveSettings[0].CurveId;
            }

            // Compares the requested id with the previous value. When they differ, paint data is
            // reset and offline data is flagged for clearing through actions.
            if (synchronizationCurveId != originalSynchronizationCurveId)
            {
                ResetPaintData(); // All curves change when the sync curve changes.
                actions.clearAllDataOffline = true;
            }
        }

        /// <summary>
        /// Applies a snapshot by position: curve settings at index i go to Curves[i] and axis
        /// settings at index i go to ValueAxes[i]. The snapshot must therefore match the current
        /// curve and axis counts. Any exception, such as an index out of range or a failed cast
        /// below, ends the method early and is only logged with its stack trace.
        /// </summary>
        public void ApplySettings(AcSettings settings, SettingsActions actions, ManagerUpdatedObject managerUpdatedObject = null, bool checkPlanecount = true)
        {
            try
            {
                var syncCurveSettings = settings.curveSettingsList.Find(x => x.CurveId == settings.SynchronizationCurveId); // No need to call ApplySettings twice
                // The synchronization curve's settings are applied before all others, so the
                // remaining curves are configured after it.
                if (syncCurveSettings != null)
                {
                    // Use clone: otherwise shared XAxisQuery is applied twice for the synchronization curve and XAxisQueryType enum processed twice resulting in SyncZoomAndReferenceTime being true if the calc norm was set to order or angle.
                    Curves[settings.curveSettingsList.IndexOf(syncCurveSettings)].ApplySettings(syncCurveSettings.Clone(), actions, false);
                }
                for (int index = 0; index < settings.curveSettingsList.Count; index++)
                {
                    CurveSettings csSettings = settings.curveSettingsList[index];
                    if (csSettings != syncCurveSettings) // For the synchronization curve, the settings were handled above for correct XAxisReferenceTime initialisation
                    {
                        // Use clone: otherwise shared XAxisQuery is applied for all curves and XAxisQueryType enum processed for all curves resulting in SyncZoomAndReferenceTime being true if the calc norm was set to order or angle.
                        Curves[index].ApplySettings(csSettings.Clone(), actions, false);
                    }
                }
                for (int index = 0; index < settings.axisSettingsList.Count; index++)
                    ValueAxes[index].ApplySettings(settings.axisSettingsList[index], actions, false);

                this.bandsAndEventsSettings = settings.bandsAndEventsSettings.Clone();

                // Passes the largest sample or value count to the layout manager. For example, FFT
                // curves with ResData 512 and 1024 pass 1024. Each foreach casts every entry to
                // the mode's settings type, so a mismatched entry throws and lands in the catch
                // below.
                if (checkPlanecount)
                {
                    int nrOfResolutionLines = 0;
                    if (manager.View.Mode == FFTView.ViewMode.FFT)
                    {
                        foreach (FFTCurveSettings curveSettings in settings.curveSettingsList)
                            nrOfResolutionLines = Math.Max(curveSettings.CalcSettings.ResData, nrOfResolutionLines);
                        manager.LayoutManager.TakeMaxNumberOfSamplesIntoAccount_FFT(nrOfResolutionLines);
                    }
                    else
                    {
                        foreach (CycleCurveSettings curveSettings in settings.curveSettingsList)
                            nrOfResolutionLines = Math.Max(curveSettings.ValueLength, nrOfResolutionLines);
                        manager.LayoutManager.TakeMaxNumberOfValuesIntoAccount_Cycle(nrOfResolutionLines);
                    }
                }

                // Marks both this manager and AbManager as updated on the caller's tracking
                // object, when one is supplied.
                if (managerUpdatedObject != null)
                {
                    managerUpdatedObject.AcManager = true;
                    managerUpdatedObject.AbManager = true;
                }
                manager.ZoneManager.UpdateBandZones(false);

                // The id is taken from the snapshot, then corrected by UpdateSynchronizationCurve.
                // Only if the final id differs from the previous one are the markers checked and a
                // full clear, layout and invalidate requested.
                var originalSynchronizationCurveId = synchronizationCurveId;
                synchronizationCurveId = settings.SynchronizationCurveId;
                CorrectColorIndicesAndVisibilityOfValuesAxes();
                UpdateSynchronizationCurve();
                if (originalSynchronizationCurveId != synchronizationCurveId)
                {
                    if (settings.curveSettingsList.Find(x => x.CurveId == synchronizationCurveId) is FFTCurveSettings syncFftCurveSettings)
                    {
                        var markerSettings = manager.MarkerManager.CreateSettings();
                        // Marker order and units are specific to the FFT curve settings, so check if we need to change the marker settings.
                        if (MarkerManager.CheckMarkerOrderUnits(syncFftCurveSettings, syncFftCurveSettings.CalcSettings.InputMode, markerSettings))
                            manager.MarkerManager.ApplySettings(markerSettings, actions, managerUpdatedObject);
                    }
                    actions.clearAllData = true;
                    actions.FullLayout = true;
                    actions.InvalidateAll = true;
                }

                // Only the synchronization curve's axis gets a zoom handler, and every other axis
                // is set to null, so zoom passes to the other side from at most one axis. Nothing
                // is assigned when there is no synchronization curve or it has no axis.
                var synchronizeZoomForAxisValues = GetValueAxis(GetSynchronizationCurve());
                if (synchronizeZoomForAxisValues != null)
                {
                    foreach (var axisValue in ValueAxes)
                    {
                        // the zoom information has to be synchronized between the FFT view and Aggregated Order/Cycle View. 
                        axisValue.ZoomInformationHandler = axisValue == synchronizeZoomForAxisValues ? new ZoomInformationHandler(HandleZoomInformation) : null;
                    }
                }
            }
            catch (Exception exc)
            {
                garroVik.DebugFormat(exc.StackTrace);
            }
        }

        /// <summary>
        /// Handles the zoom information, be it from this side to another or come back or be handled without passing it through to another side.
        /// </summary>
        /// <param name="zoomInformation">The zoom information.</param>
        public void HandleZoomInformation(ZoomInformation zoomInformation)
        {
            OtherZoomSynchronizationSide?.PassZoomOperation(zoomInformation); // no need to handle it because it comes back from the other side as DoOperation.
        }

        /// <summary>
        /// Builds a full settings snapshot only to read the maximum from it.
        /// </summary>
        public int GetMaxNumberOfSamples_FFT()
        {
            return GetMaxNumberOfSamples_FFT(CreateSettings());
        }

        /// <summary>
        /// Returns the maximum ResData over all curve settings, or 0 for an empty list. Each entry
        /// is cast with as, so every entry must be FFT settings.
        /// </summary>
        public static int GetMaxNumberOfSamples_FFT(AcSettings acSettings)
        {
            int nrOfResolutionLines = 0;
            for (int i = 0; i < acSettings.curveSettingsList.Count; i++)
                nrOfResolutionLines = Math.Max((acSettings.curveSettingsList[i] as FFTCurveSettings).CalcSettings.ResData, nrOfResolutionLines);
            return nrOfResolutionLines;
        }

        /// <summary>
        /// Builds a full snapshot only to read the maximum value length.
        /// </summary>
        public int GetMaxNumberOfValues_Cycle()
        {
            return GetMaxNumberOfValues_Cycle(CreateSettings());
        }

        /// <summary>
        /// Returns the maximum ValueLength over all curve settings, or 0 for an empty list.
        /// </summary>
        public static int GetMaxNumberOfValues_Cycle(AcSettings acSettings)
        {
            int nrOfValues = 0;
            for (int i = 0; i < acSettings.curveSettingsList.Count; i++)
                nrOfValues = Math.Max(acSettings.curveSettingsList[i].ValueLength, nrOfValues);
            return nrOfValues;
        }

        /// <summary>
        /// Returns true as soon as one entry has a non-empty inspectra id, and false for an empty
        /// list.
        /// </summary>
        public static bool InspectraIsPresent(List<CurveSettings> curveSettings)
        {
            foreach (var cs in curveSettings)
            {
                if (!string.IsNullOrEmpty(cs.InspectraId))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True only when the stored component element equals the Amplitude component value.
        /// </summary>
        private static bool DecibelIsWanted(XmlNode curveNode)
        {
            if (XmlHelper.LoadElementInt(curveNode, "component") == (int)FFTCalcType.Amplitude) // if amplitude: select decibel amplitude
            {
                return true;
            }
            return false;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "")]
        public AcSettings LoadFromXml(XmlNode node, GeneralSettings gs)
        {
            // Appends axes and curves read from XML to the current collections without clearing
            // them first, and marks the flat list for rebuild.
            curvesChanged = true;
            XmlNode generalNode = node["General"];
            bool correctValid = true;
            bool shouldSetDecibelAmpl = false;
            bool isTimeBased = false;
            // When LoadOldInputModeFromXml returns true, every curve in this load goes to
            // Curve.LoadOldFromXml with the decibel and time-based flags it reported.
            if (generalNode != null && GeneralSettings.LoadOldInputModeFromXml(generalNode, out isTimeBased, out shouldSetDecibelAmpl))
                correctValid = false;

            node = node["AcManager"];
            foreach (XmlNode acNode in node.SelectNodes("child::AcPair"))
            {
                List<Curve> curveList = new List<Curve>();
                XmlNodeList curveNodeList = acNode.SelectNodes("child::Curve");
                foreach (XmlNode cNode in curveNodeList)
                {
                    if (!correctValid)
                        curveList.Add(Curve.LoadOldFromXml(manager, cNode, shouldSetDecibelAmpl, isTimeBased));
                    else
                        curveList.Add(Curve.LoadFromXml(manager, cNode));
                }

                AxisValue av = AxisValue.LoadFromXml(acNode, manager);
                // Only the first curve of a pair decides whether its axis switches to a decibel
                // amplitude scale.
                if (curveNodeList.Count > 0 && DecibelIsWanted(curveNodeList[0]))
                {
                    var avSettings = av.CreateSettings();
                    avSettings.scaleType = ScaleType.DecibelAmpl;
                    av.ApplySettings(avSettings, new SettingsActions(false, false), false);
                }
                // The axis takes its first curve's colour. An empty pair keeps whatever colour the
                // axis loaded with.
                if (curveList.Count > 0)
                    av.ColorIndex = curveList[0].ColorIndex;
                axes.Add(av);
                // Curve objects are newly created, so these dictionary adds cannot hit an existing
                // key.
                foreach (Curve c in curveList)
                    curveToAxis.Add(c, av);
                curves.AddRange(curveList);
                axisToCurves.Add(av, curveList);
            }
            var dataNames = new List<string>();
            var adNames = new List<string>();
            var inNames = new List<string>();
            foreach (Curve c in curves)
            {
                dataNames.Add(c.DataId);
                adNames.Add(c.AdvanceId);
                inNames.Add(c.InspectraId);
            }
            // Channel references are registered with one call per id list. Results are matched to
            // curves by index, stopping at the shorter of the two arrays.
            manager.View.Provider.AddReferencesEx(dataNames.ToArray(), out IChannelInfo2[] ci);
            for (int at = 0; at < dataNames.Count && at < ci.Length; ++at)
                curves[at].DataChannel = ci[at];
            // Online, inspectra channels are registered. Offline, only the ids are put back on the
            // curves.
            if (!manager.View.OfflineHost)
            {
                IChannelInfo2[] inInfos;
                manager.View.Provider.AddReferencesEx(inNames.ToArray(), out inInfos);
                for (int at = 0; at < inNames.Count && at < inInfos.Length; ++at)
                    curves[at].InspectraChannel = inInfos[at];
            }
            else
            {
                for (int at = 0; at < inNames.Count; ++at)
                    curves[at].InspectraId = inNames[at];
            }
            // Advance channels are registered only when the main input mode is not Direct.
            if (manager.MainInputMode != FFTInputMode.Direct)
            {
                manager.View.Provider.AddReferencesEx(adNames.ToArray(), out ci);
                for (int at = 0; at < adNames.Count && at < ci.Length; ++at)
                    curves[at].AdvanceChannel = ci[at];
            }
            // Every loaded axis control is put on the view here, whether or not its curves are
            // hidden.
            foreach (AxisValue av in axes)
                manager.View.Controls.Add(av.Control);
            // Read from the AcManager element, which SaveToXml writes as selectedRecord.
            SelectedRecord = XmlHelper.LoadElementInt(node, "selectedRecord");

            // Synchronization curve id may be saved in legacy setting at MarkerManager (Which in the case of loaded files is empty).
            var synchronizationCurveIdString = XmlHelper.LoadElementString(node, "synchronizationCurveId", string.Empty);
            if (string.IsNullOrEmpty(synchronizationCurveIdString))
            {
                var markers = node.ParentNode.SelectSingleNode("child::Markers");
                if (markers != null)
                    synchronizationCurveIdString = XmlHelper.LoadElementString(markers, "curveIdForCursoring", string.Empty);
            }

            // An empty or unparsable string leaves Guid.Empty, which GetSynchronizationCurve
            // treats as the first curve.
            Guid.TryParse(synchronizationCurveIdString, out var synchronizationGuid);
            synchronizationCurveId = synchronizationGuid;

            qualelia.View.FFT.BandsAndEventsSettings.LoadFromXml(this.bandsAndEventsSettings, node);

            // Returns a snapshot of the state just built, in the same positional form as
            // CreateSettings.
            return CreateSettings();
        }

        /// <summary>
        /// Writes one AcPair per axis in list order: the axis settings, then its curves in their
        /// axis order. LoadFromXml reads the same element names, so the grouping survives a round
        /// trip, followed by the synchronization id, selected record and band settings.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("AcManager");
            {
                foreach (AxisValue av in axes)
                {
                    xmlOut.WriteStartElement("AcPair");
                    av.SaveToXml(xmlOut);
                    foreach (Curve c in axisToCurves[av])
                    {
                        xmlOut.WriteStartElement("Curve");
                        c.SaveToXml(xmlOut);
                        xmlOut.WriteEndElement();
                    }
                    xmlOut.WriteEndElement();
                }
                XmlHelper.AddElement(xmlOut, "synchronizationCurveId", synchronizationCurveId.ToString());
                XmlHelper.AddElement(xmlOut, "selectedRecord", SelectedRecord);
                this.BandsAndEventsSettings.SaveToXml(xmlOut);

            }
            xmlOut.WriteEndElement(); // Close AcManager
        }

        /// <summary>
        /// Scans a saved view statically and reads only the first Curve element of each AcPair. The
        /// channel id is looked for in this order: Inspectra/ChannelId,
        /// Inspectra/ChannelIdThatMustNotBeLoaded, then the curve's own ChannelId and
        /// ChannelIdThatMustNotBeLoaded.
        /// </summary>
        public static Dictionary<string, Guid> GetIdToCurveGuidDictionary(XmlNode fftViewNode)
        {
            var defaultCurvePropertiesDictionary = new Dictionary<string, Guid>();
            foreach (XmlNode acNode in fftViewNode["AcManager"].SelectNodes("child::AcPair"))
            {
                string inpDataChannel = string.Empty;
                XmlNode curveNode = acNode["Curve"];
                if (curveNode != null)
                {
                    // FFT Curve settings
                    XmlNode inspectraNode = curveNode["Inspectra"];
                    if (inspectraNode != null)
                    {
                        XmlNode inspGdpNode = inspectraNode["ChannelId"];
                        if (inspGdpNode == null)
                            inspGdpNode = inspectraNode["ChannelIdThatMustNotBeLoaded"];
                        // the loadMode is not important for this case
                        if (inspGdpNode != null)
                            inpDataChannel = inspGdpNode.InnerText;
                    }
                    if (string.IsNullOrEmpty(inpDataChannel))
                    {
                        XmlNode gdpNode = curveNode["ChannelId"];
                        if (gdpNode == null)
                            gdpNode = curveNode["ChannelIdThatMustNotBeLoaded"];
                        // the loadMode is not important for this case
                        if (gdpNode != null)
                            inpDataChannel = gdpNode.InnerText;
                    }

                    // An entry needs a parsable id and a non-empty channel. When two pairs share a
                    // channel, the first one seen wins.
                    if (curveNode["id"] != null
                        && Guid.TryParse(curveNode["id"].InnerText, out var curveGuid)
                        && !string.IsNullOrEmpty(inpDataChannel)
                        && !defaultCurvePropertiesDictionary.ContainsKey(inpDataChannel))
                    {
                        defaultCurvePropertiesDictionary.Add(inpDataChannel, curveGuid);
                    }
                }
            }

            return defaultCurvePropertiesDictionary;
        }

        /// <summary>
        /// Returns true when there is a curve which is active.
        /// </summary>
        /// <returns></returns>
        public bool AtLeastOneCurveIsActive()
        {
            // Checks every curve without stopping early. The result is true if any curve reports
            // active, and false with no curves.
            var activeCurve = false;
            foreach (var c in curves)
            {
                if (c.IsActive())
                    activeCurve = true;
            }
            return activeCurve;
        }

        /// <summary>
        /// A connection with the PDA server has been made. This function is not called when the 'OpenFile' method is called.
        /// </summary>
        public void OnServerConnected(IViewHost3 host)
        {
            // Inspectra settings are reloaded first, then every curve re-reads server information,
            // so inspectra curves call InitInformationFromServer twice.
            UpdateInspectraCurveSettings(host);
            foreach (var c in curves)
            {
                c.InitInformationFromServer();
            }
        }

        /// <summary>
        /// A connection with the PDA server has been destroyed. This function is not called when the 'OpenFile' method is called.
        /// </summary>
        public void OnServerDisconnected(IViewHost3 host)
        {
        }

        /// <summary>
        /// The PDA server has started running.
        /// </summary>
        public void OnServerStartedRunning(IViewHost3 host)
        {
            // Reloads inspectra settings before forwarding the start to each curve in Curves
            // order.
            UpdateInspectraCurveSettings(host);
            foreach (var c in Curves)
            {
                c.OnServerStartedRunning(host);
            }
        }

        /// <summary>
        /// The PDA server has stopped running.
        /// </summary>
        public void OnServerStoppedRunning(IViewHost3 host)
        {
        }

        /// <summary>
        /// Updates the inspectra curve settings, normally after a connect to a spectra server where there is a new spectra server.
        /// </summary>
        private void UpdateInspectraCurveSettings(IViewHost3 host)
        {
            // For each inspectra curve, settings are reloaded from the host, keeping the curve's
            // own colour, styles, hidden flag, id, band metadata and difference config. A null
            // result leaves the curve as it is. Bands are synced with the server only in FFT mode.
            foreach (var c in curves)
            {
                if (c.IsInspectraCurve)
                {
                    //get frequeny unit and amplitude unit.
                    c.InitInformationFromServer();
                    bool improveVisibilityOfCurvesIfNoFill = c.GetImproveVisibilityOfCurvesIfNoFill();
                    CurveSettings settings;
                    if (manager.View.Mode == FFTView.ViewMode.FFT)
                    {
                        settings = FFTCurveSettings.LoadFromServer(host, manager.ZoneManager.GetColorOfBand, c.InspectraId, c.BandCurveFunction, c.ColorIndex,
                            c.CurveStyle, c.FillStyle, improveVisibilityOfCurvesIfNoFill, c.Hidden, c.GetCurveId(), c.ViewBandMetadata, c.BandFunctionDifferenceConfig);
                        if (settings != null)
                            CurveSettings.SyncBandsWithServer(settings as FFTCurveSettings, manager.View);
                    }
                    else
                        settings = CycleCurveSettings.LoadFromServer(host, manager.View.GetColorOfBand, c.InspectraId, c.BandCurveFunction, c.ColorIndex,
                            c.CurveStyle, c.FillStyle, improveVisibilityOfCurvesIfNoFill, c.Hidden, c.GetCurveId(), c.ViewBandMetadata, c.BandFunctionDifferenceConfig);
                    if (settings != null)
                        c.ApplySettings(settings, new SettingsActions(false, false), false);
                }
            }
        }

        public string GetTimeUnitForSlave()
        {
            return GetTimeUnitForSlave(this.manager.MainInputMode);
        }

        /// <summary>
        /// Direct input gives the seconds abbreviation; any other input mode gives the number
        /// abbreviation.
        /// </summary>
        public static string GetTimeUnitForSlave(FFTInputMode fftInputMode)
        {
            if (fftInputMode == FFTInputMode.Direct)
                return Resources.SecondsAbbreviation;
            return Resources.NumberAbbreviation;
        }

        public List<CurveMetadata> GetCurvesMetadata()
        {
            // This local list shadows the curves field. Index is the position in Curves, and
            // NumberOfSamples is the FFT ResData, or -1 for non-FFT settings.
            List<CurveMetadata> curves = new List<CurveMetadata>();
            for (int i = 0; i < Curves.Count; i++)
            {
                CurveSettings settings = Curves[i].Settings;
                CurveMetadata curveMetadata = new CurveMetadata()
                {
                    Index = i,
                    CurveId = Curves[i].GetCurveId(),
                    Description = Curves[i].GetDescription(),
                    ColorIndex = Curves[i].ColorIndex,
                    SignalText = Curves[i].GetSignalText(),
                    SignalName = Curves[i].GetSignalName(),
                    Comment1 = Curves[i].GetSignalComment1(),
                    Comment2 = Curves[i].GetSignalComment2(),
                    InSpectraModuleName = Curves[i].GetInSpectraModuleName(),
                    TimeBaseData = settings.TbData,
                    NumberOfSamples = settings is FFTCurveSettings fftCurveSettings ? fftCurveSettings.CalcSettings.ResData : -1,
                    SpectrumUnit = Curves[i].GetSpectrumUnit()
                };
                Curves[i].GetInputUnit(out string inputUnit);
                curveMetadata.InputUnit = inputUnit;
                curves.Add(curveMetadata);
            }
            return curves;
        }

        /// <summary>
        /// Checks that the selected record is valid for all curves and if not, this function changes it to the maximum option which is valid for all options.
        /// </summary>
        public void CheckSelectedRecord()
        {
            // For example, with 10 planes and 4 with data, diff is min(6, 9) = 6, so a selected
            // record of 3 moves to 6. With no data, diff is min(10, 9) = 9. When more planes have
            // data than the setting allows, diff is negative and nothing changes.
            int maxNumberWithPlanesAvailable = GetNbOfNotHiddenRecordsWithData();
            int maxNumberAllPlanesRecalculated = manager.LayoutManager.PlaneCountSetting;
            // This calculation is greater than zero for only one case: the max number with planes available is 0 but there is an inspectra curve.
            int diff = Math.Min(maxNumberAllPlanesRecalculated - maxNumberWithPlanesAvailable, maxNumberAllPlanesRecalculated - 1);
            if (diff < 0) return; 

            // ChangeSelectedRecord may still refuse the move when record diff is not the last
            // plane and has no visible data.
            if (SelectedRecord < diff)
                ChangeSelectedRecord(diff, null);
        }

        /// <summary>
        /// Trims each curve's data to the new plane count and selects the last plane; for example,
        /// 8 planes select record 7. Paint listeners and slaves are notified even when the record
        /// did not change.
        /// </summary>
        public void PlaneCountUpdated(int numberOfPlanes)
        {
            foreach (Curve curve in Curves)
                curve.LimitDataBaseOnNewNumberOfPlanes(numberOfPlanes);
            SelectedRecord = numberOfPlanes - 1;
            manager.View.MainPaintDataUpdated(GetAllCurveIds(), false, true, true);
            // invalidate the main view and the details overview manager.
            SelectedRecordChanged(null);
        }

        /// <summary>
        /// Decreases the index of the current record displayed by the AC view with the specified amount.
        /// </summary>
        /// <param name="amount">The amount (bigger than 0).</param>
        public void DecreaseSelectedRecord(int amount = 1)
        {
            // A non-positive amount is ignored.
            if (amount <= 0) return; 

            while (!SomeNotHiddenCurveHasRecordData(SelectedRecord - amount) && amount > 0) amount--;
            // The loop shrinks amount until the target record has data in a visible curve. For
            // example, from record 5 with amount 3, if record 2 is empty but record 3 has data,
            // the move goes to 3. With no such record, amount reaches 0 and nothing happens; a
            // negative target is also refused.
            if (amount == 0 || SelectedRecord - amount < 0)
                return;

            SelectedRecord -= amount;

            manager.View.MainPaintDataUpdated(GetAllCurveIds(), false, true, true);
            // invalidate the main view and the details overview manager.
            SelectedRecordChanged(null);
        }

        /// <summary>
        /// Increases the index of the current record displayed by the AC view with the specified amount.
        /// </summary>
        /// <param name="amount">The amount (bigger than 0).</param>
        public void IncreaseSelectedRecord(int amount = 1)
        {
            // A non-positive amount is ignored.
            if (amount <= 0) return;

            while (!SomeNotHiddenCurveHasRecordData(SelectedRecord + amount) && amount > 0) amount--;
            // Same search as DecreaseSelectedRecord, upward. The move is refused when amount falls
            // to 0 or the target passes the last plane, PlaneCountSetting - 1.
            if (amount == 0 || SelectedRecord + amount > manager.LayoutManager.PlaneCountSetting - 1)
                return;

            SelectedRecord += amount;

            manager.View.MainPaintDataUpdated(GetAllCurveIds(), false, true, true);
            // invalidate the main view and the details overview manager.
            SelectedRecordChanged(null);
        }

        /// <summary>
        /// Changes the collapsed state of a record, which must be updated for all records and graphmanagers.
        /// </summary>
        public void ChangeSelectedRecord(int selectedRecord, SlaveGraphManager sourceSlaveManager = null)
        {
            // The last plane is always accepted; any other record needs data in a visible curve.
            // Selecting the record that is already selected does nothing, so no notifications are
            // sent.
            if (selectedRecord != manager.LayoutManager.PlaneCountSetting - 1 && !SomeNotHiddenCurveHasRecordData(selectedRecord)) // the index record specified does not belong to a non-empty collapsed record.
                return;
            if (SelectedRecord == selectedRecord)
                return;

            SelectedRecord = selectedRecord;

            SelectedRecordChanged(sourceSlaveManager);
        }

        /// <summary>
        /// Called when the SelectedRecordChanged is changed to perform the common tasks.
        /// </summary>
        private void SelectedRecordChanged(SlaveGraphManager sourceSlaveManager)
        {
            // update the routine called when selected record changed.
            manager.View.AllSlavesManager.SelectedRecordChanged(manager.MarkerManager.SomeMarkerDependsOnSpeedOrDynamicSidebandOffset, sourceSlaveManager);
            // invalidate the main view and the details overview manager.
            manager.AdditionalLegend.SelectedPlaneUpdated();
            // Markers are updated only in contour layout.
            if (manager.LayoutManager.LayoutMode == LayoutMode.Contour)
                manager.MarkerManager.Update();
        }

        /// <summary>
        /// Checks whether some of the not hidden curves has recordData for the record specified.
        /// </summary>
        public bool SomeNotHiddenCurveHasRecordData(int recordNumber)
        {
            // True for the first visible curve whose data for that record is non-null. Hidden
            // curves are ignored.
            foreach (Curve curve in curves)
            {
                if (!curve.Hidden && (curve.GetCurveData(recordNumber) != null))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the number of records with any data in it for a non hidden curve.
        /// </summary>
        public int GetNbOfNotHiddenRecordsWithData()
        {
            // Largest painted-plane count over visible curves, or 0 when none are visible.
            int ret = 0;
            foreach (var curve in curves)
            {
                if (!curve.Hidden)
                    ret = Math.Max(ret, curve.GetNumberOfPaintedPlanes());
            }
            return ret;
        }

        /// <summary>
        /// Gets the number of records with any data in it for the curve with the specified id.
        /// </summary>
        public int GetNbOfRecordsWithData(Guid curveGuid)
        {
            var curve = GetCurveWithCurveId(curveGuid);
            if (curve == null) return 0;
            // An unknown id gives 0, and negative counts are clamped to 0.
            return Math.Max(0, curve.GetNumberOfPaintedPlanes());
        }

        /// <summary>
        /// Gets a value indicating whether all planes are available.
        /// </summary>
        /// <value><c>true</c> if all planes are available; otherwise, <c>false</c>.</value>
        public bool AllPlanesAvailable()
        {
            // Returns true when any single curve reports its planes available, and false when
            // there are no curves.
            foreach (Curve curve in curves)
            {
                if (curve.AllPlanesAvailable())
                    return true;
            }
            return false;
        }

        public void ResetValueScales()
        {
            // Each axis resets its own minimum and maximum, called with false.
            foreach (AxisValue axisValue in axes)
            {
                axisValue.ResetMinAndMax(false);
            }
        }

        public void UpdateShowBands(bool bShow)
        {
            // The spectrum manager is notified only when the flag actually changes.
            if (bandsAndEventsSettings.ShowBands != bShow)
            {
                bandsAndEventsSettings.ShowBands = bShow;
                manager.View.AllSlavesManager.SpectrumManager.BandsUpdated();
            }
        }

        public void UpdateEnableCollapsedBands(bool bShow)
        {
            // The spectrum manager is notified only when the flag actually changes.
            if (bandsAndEventsSettings.EnableCollapsedBands != bShow)
            {
                bandsAndEventsSettings.EnableCollapsedBands = bShow;
                // background color of bands can change (by bitmaps etc.). This information is in the FFT spectrum manager.
                manager.View.AllSlavesManager.SpectrumManager.BandsUpdated();
            }
        }

        public bool IsShowBands()
        {
            return bandsAndEventsSettings.ShowBands;
        }

        public bool IsEnableCollapsedBands()
        {
            return bandsAndEventsSettings.EnableCollapsedBands;
        }

        /// <summary>
        /// Called when the layout mode changes to ensure the settings are correct for the new mode.
        /// </summary>
        public void OnLayoutModeChanged(bool bBeforeDoLayout)
        {
            // Before layout, axes and curves are told the mode is changing, and axis visibility
            // and colours are recomputed for the new mode, where contour shows a single axis.
            // After layout only the axes are told.
            if (bBeforeDoLayout)
            {
                foreach (var va in axes)
                    va.OnLayoutModeChanged(true);
                foreach (var cu in curves)
                    cu.OnLayoutModeChanged();
                CorrectColorIndicesAndVisibilityOfValuesAxes();
            }
            else
            {
                foreach (var va in axes)
                    va.OnLayoutModeChanged(false);
            }
        }

        /// <summary>
        /// The new axis gets the given colour index. Callers add it to axes and to both maps
        /// themselves.
        /// </summary>
        protected AxisValue CreateAxis(int colorIndex)
        {
            return new AxisValue(manager, colorIndex);
        }

        /// <summary>
        /// Gets the advance parameters information from the data input.
        /// </summary>
        public void AdvanceAxes(AdvanceInfo[] advanceInfos)
        {
            foreach (AxisValue value in ValueAxes)
            {
                // Forwards the advance information to each value axis; curves are not involved.
                value.Advance(advanceInfos);
            }
        }

        /// <summary>
        /// Gets the advance parameters information from the data input.
        /// </summary>
        public void AdvanceAxes(long x)
        {
            foreach (AxisValue value in ValueAxes)
            {
                // Forwards the advance value to each value axis; curves are not involved.
                value.Advance(x);
            }
        }
        
        /// <summary>
        /// Resets the advance parameters.
        /// </summary>
        public void ResetAdvanceParameters()
        {
            // Each curve resets its advance parameters, and each axis then resets both its
            // auto-scaling and amplitude-scaling history.
            foreach (Curve curve in Curves)
            {
                curve.ResetAdvanceParameters();
            }
            foreach (AxisValue value in ValueAxes)
            {
                value.ResetAutoScalingHistory();
                value.ResetAmplitudeScalingHistory();
            }
        }
    }
}
