/*
 * Manages the value axes and the plot items of an orbit or circle view, and keeps three structures
 * in step: the Items list, the axes list, and the two maps from item to value axis and from axis
 * to its items, while links to base axes live in Manager.AbManager. CreateSettings takes a
 * snapshot of items and axes. ApplySettings clears these structures, rebuilds the axes and then
 * the items, reuses old objects by index and disposes the leftovers. Removal and swap paths unlink
 * items from both maps, drop an emptied axis when another remains, renumber item YAxis indices and
 * end with a full settings round trip through the Manager. XML load and save, colour and name
 * picking, pan and zoom, and client info lookups through host services are built on the same
 * lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using qualelia.Utility;
using System.Diagnostics;
using DevExpress.Data.Linq.Helpers;
using qualelia.Client.View;
using qualelia.Client.Data;
using cytaRio.Shared;
using System.Collections;
using cytaRio.Shared.Inspectra;

namespace qualelia.View.Orbit
{
    /// <summary>
    /// Serves IClientInfoRetriever through GetClientInfo. Most methods assume that every item with
    /// YAxis &gt;= 0 has an entry in itemToAxis and appears in that axis's list in axisToItems.
    /// </summary>
    internal class AcManager : IClientInfoRetriever
    {
        /// <summary>
        /// Starts with one hidden default axis, flagged as main axis, that has an empty item list
        /// and whose control is already on the view, so axes[0] exists for IsZoomed and MainAxis
        /// right after construction.
        /// </summary>
        public AcManager(Manager manager)
        {
            this.Manager = manager;
            this.Items = new List<IItem>();

            axes = new List<AxisValue>();
            itemToAxis = new Dictionary<IItem, AxisValue>();
            axisToItems = new Dictionary<AxisValue, List<IItem>>();

            defaultAxis = new AxisValue(manager, 0, 1, true);
            axisToItems.Add(defaultAxis, new List<IItem>());
            defaultAxis.Control.Visible = false;
             manager.View.Controls.Add(defaultAxis.Control);

            axes.Add(defaultAxis);
            
        }

        /// <summary>
        /// Disposes items and axes but leaves the lists filled, so the manager should not be used
        /// after this call.
        /// </summary>
        public void Dispose()
        {
            foreach (IItem item in Items)
                item.Dispose();

            foreach (AxisValue axis in axes)
                axis.Dispose();
        }
        #region curves
        /// <summary>
        /// Builds a new list on each call by filtering Items in order. Callers that index into it,
        /// such as UpdateOfflineInspectraInputs, get a fresh list every time.
        /// </summary>
        public List<ItemCurve> Curves
        {
            get
            {
                List<ItemCurve> curves = new List<ItemCurve>();
                foreach (IItem item in Items)
                {
                    ItemCurve curve = item as ItemCurve;
                    if (curve != null)
                        curves.Add(curve);
                }
                return curves;
            }
        }

        /// <summary>
        /// Returns the first ItemCurve in Items order, or null when none exists.
        /// </summary>
        public ItemCurve FirstCurve
        {
            get
            {
                int i = Items.FindIndex(x => x is ItemCurve);
                return i < 0 ? null : Items[i] as ItemCurve;
            }
        }

        public IEnumerable<ItemOrbitCurve> AllOrbitCurves 
        {
            get
            {
                return Items.FindAll(x => x is ItemOrbitCurve).Cast<ItemOrbitCurve>();
            }
        }

        public ItemCircleCurve FirstCircleCurve
        {
            get
            {
                int i = Items.FindIndex(x => x is ItemCircleCurve);
                return i < 0 ? null : Items[i] as ItemCircleCurve;
            }
        }
        #endregion
        #region basic
        public Manager Manager { get; private set; }

        public List<IItem> Items { get; private set; }

        private readonly List<AxisValue> axes;
        private AxisValue defaultAxis;
        /// <summary>
        /// Walks the axes backwards and keeps those whose position the layout manager resolves to
        /// Left. Example: axes [A(Left), B(Right), C(Left)] give [C, A].
        /// </summary>
        public List<Axis> TopLeftAxes
        {
            get
            {
                List<Axis> result = new List<Axis>();
                LayoutManager layManager = this.Manager.LayoutManager;
                //from last to first, to adhere to order defined in settings
                for (int i = axes.Count - 1; i >= 0; --i)
                    if (layManager.GetValuePos(axes[i].Layout.Position) == Position.Left)
                        result.Add(axes[i]);
                return result;
            }
        }
        /// <summary>
        /// The complement of TopLeftAxes: any resolved position other than Left counts here, and
        /// the backwards order is the same.
        /// </summary>
        public List<Axis> BottomRightAxes
        {
            get
            {
                List<Axis> result = new List<Axis>();
                LayoutManager layManager = this.Manager.LayoutManager;
                //from last to first, to adhere to order defined in settings
                for (int i = axes.Count - 1; i >= 0; --i)
                    if (layManager.GetValuePos(axes[i].Layout.Position) != Position.Left)
                        result.Add(axes[i]);
                return result;
            }
        }
        /// <summary>
        /// Returns the live list and not a copy, so a caller that changes it changes the manager's
        /// axes.
        /// </summary>
        public List<AxisValue> ValueAxes
        {
            get { return axes; }
        }
        /// <summary>
        /// Chooses the side by comparing the axis's own Layout.Position to Left, then returns true
        /// when that side's list has exactly one axis.
        /// </summary>
        public bool IsAlone(AxisValue vAxis)
        {
            if (vAxis.Layout.Position == Position.Left)
                return this.TopLeftAxes.Count == 1;
            else
                return this.BottomRightAxes.Count == 1;
        }

        /// <summary>
        /// True only when the axis is mapped, its list is not null and c sits at index 0, which is
        /// the earliest item still linked to that axis.
        /// </summary>
        public bool IsFirst(ItemCurve c, AxisValue vAxis)
        {
            List<IItem> items;
            return (this.axisToItems.TryGetValue(vAxis, out items) && items != null && items.IndexOf(c) == 0);
        }
        /// <summary>
        /// Reads only the first axis and throws ArgumentOutOfRangeException while axes is empty,
        /// for example after Clear.
        /// </summary>
        public bool IsZoomed()
        {
            return axes[0].IsZoomed();
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for items with no value axis, that is
        /// items whose YAxis is negative.
        /// </summary>
        public AxisValue GetValueAxis(IItem item)
        {
            return itemToAxis[item];
        }

        public bool IsOnlyAxisMember(IItem item)
        {
            return axisToItems[itemToAxis[item]].Count == 1;
        }

        /// <summary>
        /// Returns the live list held in axisToItems; changing it bypasses itemToAxis.
        /// </summary>
        public List<IItem> GetItems(AxisValue vAxis)
        {
            return axisToItems[vAxis];
        }

        /// <summary>
        /// Maps each item of the axis to its position in Items, in the axis's own order. Example:
        /// axis items [c2, c0] with Items [c0, x, c2] give [2, 0]; an item that is missing from
        /// Items gives -1.
        /// </summary>
        public List<int> GetItemsIndices(AxisValue vAxis)
        {
            List<IItem> items = axisToItems[vAxis];
            List<int> result = new List<int>(items.Count);
            foreach (IItem item in items)
            {
                result.Add(Items.IndexOf(item));
            }
            return result;
        }

        /// <summary>
        /// Appends into the caller's list, items first and then axes.
        /// </summary>
        public void GetChannels(List<string> channels)
        {
            foreach (IItem item in this.Items)
                item.GetChannels(channels);

            foreach (AxisValue axis in axes)
                axis.GetChannels(channels);
        }
        #endregion

        #region cursor & mainaxis
        /// <summary>
        /// Returns the first axis flagged MainAxis, or null, which PassZoomOperation checks for.
        /// </summary>
        public AxisValue MainAxis
        {
            get { return this.axes.Find(x => x.MainAxis); }
        }
        #endregion

        #region colour
        /// <summary>
        /// Collects colour indices of curve items only; other item types never block a colour, and
        /// duplicates stay in the list.
        /// </summary>
        List<int> UsedCurveColorIndices()
        {
            List<int> colorIndices = new List<int>();

            foreach (IItem item in this.Items)
            {
                if (item is ItemCurve)
                    colorIndices.Add(item.ColorIndex);
            }

            return colorIndices;
        }

        /// <summary>
        /// Same as the instance version, but reads ColorIndexOrbit from curve settings, so a colour
        /// can be picked before any item exists.
        /// </summary>
        static List<int> UsedCurveColorIndices(AcSettings acSettings)
        {
            List<int> colorIndices = new List<int>();

            foreach (IItemSettings itemSet in acSettings.ItemSettingsList)
            {
                CurveSettings curveSet = itemSet as CurveSettings;
                if (curveSet == null)
                    continue;

                colorIndices.Add(curveSet.ColorIndexOrbit);
            }

            return colorIndices;
        }

        /// <summary>
        /// Returns the smallest pool index that no curve uses. Example: pool of 4 with used [0, 2]
        /// gives 1. When every index is used it falls back to 0.
        /// </summary>
        public int UnusedCurveColorIndex()
        {
            List<int> colorIndices = UsedCurveColorIndices();

            Color[] colors = this.Manager.Res.colorPool;
            for (int i = 0; i < colors.Length; i++)
            {
                if (!colorIndices.Contains(i))
                    return i;
            }
            return 0;
        }

        /// <summary>
        /// Like UnusedCurveColorIndex but also skips one given index. Example: used [0] and
        /// not-to-use 1 give 2. The fallback is still 0, even when 0 is the index to avoid.
        /// </summary>
        public int UnusedCurveColorIndexNotUsing(int colorIndexNotToUse)
        {
            List<int> colorIndices = UsedCurveColorIndices();

            Color[] colours = this.Manager.Res.colorPool;
            for (int i = 0; i < colours.Length; i++)
            {
                if (!colorIndices.Contains(i) && i != colorIndexNotToUse)
                    return i;
            }
            return 0;
        }

        public static int UnusedCurveColorIndex(AcSettings acSettings, ResourceSettings res)
        {
            List<int> colorIndices = UsedCurveColorIndices(acSettings);

            for (int i = 0; i < res.colorPool.Length; i++)
            {
                if (!colorIndices.Contains(i))
                    return i;
            }
            return 0;
        }

        /// <summary>
        /// Assigns colours by position modulo the pool size. Example: a pool of 3 and 5 items give
        /// 0, 1, 2, 0, 1. Each axis that has items then takes the colour of its first item.
        /// </summary>
        public void AutoColor()
        {
            Color[] colours = this.Manager.Res.colorPool;
            for (int i = 0; i < Items.Count; i++)
                Items[i].ColorIndex = i % colours.Length;

            foreach (AxisValue vAxis in axes)
                if (axisToItems[vAxis].Count != 0)
                    vAxis.ColorIndex = axisToItems[vAxis][0].ColorIndex;
        }
        #endregion

        #region DataManipulation
        /// <summary>
        /// Reverse maps of the value-axis links. Both are updated together on every add, remove and
        /// swap, and ClearSoft empties both.
        /// </summary>
        private Dictionary<IItem, AxisValue> itemToAxis;
        private Dictionary<AxisValue, List<IItem>> axisToItems;

        /// <summary>
        /// Resolves each axis's preferred position through the layout manager and stores the
        /// result, which TopLeftAxes and BottomRightAxes then resolve again.
        /// </summary>
        public void UpdatePositions()
        {
            foreach (AxisValue axisvalue in axes)
            {
                axisvalue.Layout.Position = this.Manager.LayoutManager.GetValuePos(axisvalue.PrefPos);
            }
        }

        /// <summary>
        /// In offline host mode a curve is removed only by asking the IOfflineInputs service, which
        /// calls back into the Manager to drop the curve. When the service is not available the
        /// method returns without removing anything. Other items, and every item outside offline
        /// mode, go straight to RemoveInternal.
        /// </summary>
        public void Remove(IItem item)
        {
            if (Manager.View.OfflineHost)
            {// the remove(item) method is called from the various derived classes' controls. We can intercept it here 
             // and route it via a standard offlineInput in case we are dealing with curvs and we are running in offline
             // iPML mode (the user interface would otherwise just remove the input from the user interface, which will be
             // constantly re-added because the user interface is always consistent with the values of the global
             // offlineInputs).
                ItemCurve curve = item as ItemCurve;
                if (curve != null)
                {
                    var offlineInputs = Manager.View.Host.GetService(typeof(IOfflineInputs)) as IOfflineInputs;
                    // remove the Input from the shared class list
                    if (offlineInputs != null)
                        offlineInputs.RemoveInput(curve.Settings.SpecificSettings.Id);
                    // the above method will call back through the Manager's updateOfflineInputs() method and
                    // will remove the Curve from the current control object.

                    // Note that this is only done for iPML curves. Since we don't currently allow those to 
                    // actually bind any offline curves as long as we don't have more inputs than curves,
                    // this is the simpler solution. If that is changed, then iPML curves are no longer treated in
                    // method exclusively via the offlineInput object.
                    return;
                }
            }

            // remove it from the standard GUI object
            RemoveInternal(item);
        }

        /// <summary>
        /// Unlinks the item from its value axis, from its base axis, or from both, when each index
        /// is non-negative. It then rebuilds everything from a settings snapshot, which also
        /// renumbers the remaining items.
        /// </summary>
        public void RemoveInternal(IItem item)
        {
            if (item == null)
                return;

            if (item.YAxis >= 0)
            {
                // Throws KeyNotFoundException when an item with YAxis >= 0 was never mapped.
                AxisValue vAxis = itemToAxis[item];
                axisToItems[vAxis].Remove(item);
                itemToAxis.Remove(item);
                item.Dispose();
                Items.Remove(item);

                // Runs after the unlink so that HandleItemRemove sees the reduced count and can
                // drop an axis that has become empty.
                HandleItemRemove(vAxis);
            }
            if (item.XAxis >= 0)
            {
                AxisBase axis = this.Manager.AbManager.ItemToAxis[item];
                this.Manager.AbManager.AxisToItems[axis].Remove(item);
                this.Manager.AbManager.ItemToAxis.Remove(item);
                item.Dispose();
                Items.Remove(item);
                this.Manager.AbManager.HandleItemRemove(axis);
            }

            // CreateSettings then ApplySettings rebuilds axes and items from the current state, so
            // indices and colours match the new contents.
            this.Manager.ApplySettings(this.Manager.CreateSettings());
        }

        /// <summary>
        /// Treats every listed item as belonging to vAxis. Pass a copy and not axisToItems[vAxis]
        /// itself, because the loop removes entries from that list while it indexes into
        /// axisToItems. Returns without action when Items is already empty.
        /// </summary>
        public void Remove(List<IItem> axisItems, AxisValue vAxis)
        {
            if (Items.Count == 0)
                return;

            for (int i = 0; i < axisItems.Count; i++)
            {
                IItem item = axisItems[i];
                // Here the base-axis link is removed before the value-axis link, the reverse of
                // RemoveInternal.
                if (item.XAxis >= 0)
                {
                    AxisBase axis = this.Manager.AbManager.ItemToAxis[item];
                    this.Manager.AbManager.AxisToItems[axis].Remove(item);
                    item.Dispose();
                    Items.Remove(item);
                    this.Manager.AbManager.ItemToAxis.Remove(item);
                    this.Manager.AbManager.HandleItemRemove(axis);
                }
                if (item.YAxis >= 0)
                {
                    axisToItems[vAxis].Remove(item);
                    itemToAxis.Remove(item);
                    item.Dispose();
                    Items.Remove(item);

                    // Called after each item, so an axis can be removed only after its last listed
                    // item leaves it.
                    HandleItemRemove(vAxis);
                }
            }

            // One settings round trip after the whole batch, not one per item.
            this.Manager.ApplySettings(this.Manager.CreateSettings());
        }

        /// <summary>
        /// When the axis still has items it takes the colour of the first one. When it is empty and
        /// another axis exists, the axis and its control are removed and every value-axis item's
        /// YAxis is reset to its axis's new index. Example: removing B from [A, B, C] moves items
        /// on C from 1 to 1 and items on A stay at 0. The last remaining axis is kept even when
        /// empty.
        /// </summary>
        public void HandleItemRemove(AxisValue vAxis)
        {
            if (axisToItems[vAxis].Count > 0)
            {
                vAxis.ColorIndex = axisToItems[vAxis][0].ColorIndex;
            }
            else if (axes.Count > 1)
            {
                axes.Remove(vAxis);
                axisToItems.Remove(vAxis);

                this.Manager.View.Controls.Remove(vAxis.Control);
                vAxis.Control.Dispose();

                foreach (IItem item in Items)
                {
                    if (item.YAxis >= 0)
                    {
                        AxisValue vnAxis = itemToAxis[item];
                        // An item whose axis was just removed gets -1 here, because IndexOf no
                        // longer finds it; Swap relies on that case.
                        item.YAxis = axes.IndexOf(vnAxis);
                    }
                }
            }

            this.Manager.OnCurveRemoved(false);
        }

        /// <summary>
        /// Copies the axis's item list into an array first, because Remove(list, axis) removes
        /// entries from axisToItems[vAxis] while it iterates. The Begin and End calls on the
        /// provider bracket the whole batch. A null axis returns at once; an unmapped axis throws.
        /// </summary>
        public void Remove(AxisValue vAxis)
        {
            if (vAxis == null)
                return;

            List<IItem> vAxisItems = axisToItems[vAxis];
            IItem[] items = new IItem[vAxisItems.Count];
            vAxisItems.CopyTo(items);

            this.Manager.View.Provider.BeginRemoveReferences();
            Remove(new List<IItem>(items), vAxis);
            this.Manager.View.Provider.EndRemoveReferences();
        }

        /// <summary>
        /// Disposes items and axis controls and then empties all four collections, which leaves no
        /// axis at all, not even a default one. IsZoomed must not be called until LoadFromXml or
        /// ApplySettings adds one.
        /// </summary>
        public void Clear()
        {
            DisposeItems();
            DisposeVerticalAxes();
            ClearSoft();
            this.Manager.OnCurveRemoved(true);
        }

        /// <summary>
        /// Only curves and XY pairs hold paint data to clear; other item types are skipped.
        /// </summary>
        public void ClearPaintHistory()
        {
            foreach (IItem item in Items)
            {
                ItemCurve itemCurve = item as ItemCurve;
                if (itemCurve != null)
                    itemCurve.ClearPaintData();
                else
                {
                    ItemXYPair itemXY= item as ItemXYPair;
                    if(itemXY != null)
                        itemXY.ClearPaintData();
                }
            }
        }
        /// <summary>
        /// The flag reaches only curves; XY pairs reset without it.
        /// </summary>
        public void ResetAdvanceParameters(bool bResetInspectra)
        {
            foreach (IItem item in Items)
            {
                ItemXYPair itemXY = item as ItemXYPair;
                if (itemXY != null)
                    itemXY.ResetAdvanceParameters();

                ItemCurve itemCurve = item as ItemCurve;
                if (itemCurve != null)
                    itemCurve.ResetAdvanceParameters(bResetInspectra);
            }
        }

        private void DisposeItems()
        {
            foreach (IItem item in Items)
                DisposeItem(item);
        }

        private static void DisposeItem(IItem item)
        {
            item.Dispose();
        }

        private void DisposeVerticalAxes()
        {
            foreach (AxisValue axis in axes)
                DisposeVerticalAxis(axis);
        }

        /// <summary>
        /// The Contains check removes the control from the view only when it is there, while the
        /// control is disposed in every case.
        /// </summary>
        private void DisposeVerticalAxis(AxisValue vAxis)
        {
            if (this.Manager.View.Controls.Contains(vAxis.Control))
                this.Manager.View.Controls.Remove(vAxis.Control);
            vAxis.Control.Dispose();
        }

        /// <summary>
        /// Only empties the collections and disposes nothing. ApplySettings relies on this so that
        /// the old axes and items it copied beforehand can be reused.
        /// </summary>
        private void ClearSoft()
        {
            axes.Clear();
            Items.Clear();
            itemToAxis.Clear();
            axisToItems.Clear();
        }
        #endregion
        #region swap
        /// <summary>
        /// Moves startItem to endItem's value axis, or to a new axis of its own when endItem is
        /// null. Null start items, images and curves are ignored. Every item's axis indices are
        /// then renumbered and the manager reapplies settings and layout.
        /// </summary>
        public void Swap(IItem startItem, IItem endItem, bool moveInFront)
        {
            if (startItem == null || startItem is ItemImage)
                return;

            if (startItem is ItemCurve)
                return;

            AxisValue startAxis = itemToAxis[startItem];
            List<IItem> startAxisItems = axisToItems[startAxis];

            if (endItem == null)
            {
                // Unlinking first lets HandleItemRemove drop the source axis if startItem was its
                // only item. That runs before the new axis is added, so an only axis stays in
                // place, empty.
                startAxisItems.Remove(startItem);
                HandleItemRemove(startAxis);

                // The new axis takes startItem's colour and is numbered axes.Count + 1. This
                // one-based count matches the numbering that LoadFromXml uses.
                AxisValue vAxis = new AxisValue(this.Manager, startItem.ColorIndex, axes.Count + 1, false);
                axes.Add(vAxis);

                itemToAxis[startItem] = vAxis;
                axisToItems.Add(vAxis, new List<IItem>() { startItem });

                this.Manager.View.Controls.Add(vAxis.Control);
            }
            else if (startItem != endItem)
            {
                startAxisItems.Remove(startItem);
                HandleItemRemove(startAxis);

                // startItem takes endItem's axis and its YAxis and is appended to the end of that
                // axis's list.
                itemToAxis[startItem] = itemToAxis[endItem];
                startItem.YAxis = endItem.YAxis;
                axisToItems[itemToAxis[endItem]].Add(startItem);
            }

            foreach (IItem item in Items)
            {
                // The startItem clause is needed because HandleItemRemove may have set
                // startItem.YAxis to -1 when its old axis was removed; without it startItem would
                // keep -1 while itemToAxis points to its new axis.
                if (item.YAxis >= 0 || item == startItem)
                {
                    AxisValue vAxis = itemToAxis[item];
                    item.YAxis = axes.IndexOf(vAxis);
                }
                if (item.XAxis >= 0)
                {
                    AxisBase vAxis = this.Manager.AbManager.ItemToAxis[item];
                    item.XAxis = this.Manager.AbManager.Axes.IndexOf(vAxis);
                }
            }

            this.Manager.ApplySettings(this.Manager.CreateSettings());
            this.Manager.LayoutManager.DoLayout();
        }
        #endregion

        #region settings

        /// <summary>
        /// Snapshots items in Items order and axes in axes order. That order matters because each
        /// item's YAxis and XAxis are positions in these lists. The type checks run in a fixed
        /// order and stop at the first match, and item types outside the six listed are left out of
        /// the snapshot.
        /// </summary>
        public AcSettings CreateSettings()
        {
            AcSettings settings = new AcSettings(this.Manager.View.Mode);

            foreach (IItem item in Items)
            {
                ItemCurve curve = item as ItemCurve;
                if (curve != null)
                {
                    settings.ItemSettingsList.Add(curve.CreateSettings());
                    continue;
                }
                ItemImage image = item as ItemImage;
                if (image != null)
                {
                    settings.ItemSettingsList.Add(image.CreateSettings());
                    continue;
                }
                ItemRegion region = item as ItemRegion;
                if (region != null)
                {
                    settings.ItemSettingsList.Add(region.CreateSettings());
                    continue;
                }
                ItemCursor cursor = item as ItemCursor;
                if (cursor != null)
                {
                    settings.ItemSettingsList.Add(cursor.CreateSettings());
                    continue;
                }
                ItemXYPair xyPair = item as ItemXYPair;
                if (xyPair != null)
                {
                    settings.ItemSettingsList.Add(xyPair.CreateSettings());
                    continue;
                }
                ItemText txt = item as ItemText;
                if (txt != null)
                {
                    settings.ItemSettingsList.Add(txt.CreateSettings());
                    continue;
                }
            }

            foreach (AxisValue vAxis in ValueAxes)
            {
                settings.AxisSettingsList.Add(vAxis.CreateSettings());
            }

            return settings;
        }
        /// <summary>
        /// no xml settings stored with orbit items,
        /// so this can cause a lot of errors: assume they are on the first (bottom) axis
        /// </summary>
        private static void ConfigureBaseAxesForOrbitItems(AcSettings settings)
        {
            // Changes the caller's settings object in place. ApplyItems later clamps index 0 to
            // the base axis count, and an empty base axis list turns it into -1.
            foreach (IItemSettings itemSet in settings.ItemSettingsList.Where(x => x is CurveSettings))
            {
                itemSet.XAxis = 0;
            }
        }

        /// <summary>
        /// Reuses old axes by index and creates any extra ones with the main-axis flag from the
        /// settings, adding their controls to the view. Each axis gets a fresh empty item list and
        /// is shown only when ShowAxis is set and the view must be active. Old axes beyond the
        /// settings count lose their controls. Example: 3 old axes and 2 settings reuse the first 2
        /// and dispose the third's control. Returns the axes whose ApplySettings reported a change,
        /// for autoscaling later.
        /// </summary>
        private List<AxisValue> ApplyAxisValues(List<AxisValueSettings> axisSettingsList, List<AxisValue> oldAxes, bool bViewActive)
        {
            List<AxisValue> appliedAxes = new List<AxisValue>();
            for (int i = 0; i < axisSettingsList.Count; i++)
            {
                AxisValueSettings aSettings = axisSettingsList[i];
                AxisValue axis;
                if (i < oldAxes.Count)
                    axis = oldAxes[i];
                else
                {
                    axis = new AxisValue(this.Manager, 0, 0, aSettings.MainAxis);
                    this.Manager.View.Controls.Add(axis.Control);
                }
                axes.Add(axis);

                axisToItems.Add(axis, new List<IItem>());
                if (axis.ApplySettings(aSettings, new SettingsActions(false)))
                    appliedAxes.Add(axis);
                axis.Control.Visible = aSettings.ShowAxis && bViewActive;
            }
            for (int i = axisSettingsList.Count; i < oldAxes.Count; i++)
            {
                DisposeVerticalAxis(oldAxes[i]);
            }
            return appliedAxes;
        }
        /// <summary>
        /// Builds items in settings order. Curves, cursors and XY pairs reuse the old item at the
        /// same index only when its type matches; images, regions and text items are always created
        /// anew from cloned settings. Settings of any other type add nothing, which shifts later
        /// Items positions against settings positions.
        /// </summary>
        private void ApplyItems(List<IItemSettings> itemSettings, List<IItem> oldItems, SettingsActions actions)
        {
            for (int i = 0; i < itemSettings.Count; i++)
            {
                IItemSettings sett = itemSettings[i];

                #region check for valid axes
                // Clamps out-of-range indices in the settings object itself. Example: YAxis 5 with
                // 2 axes becomes 1. With no axes it becomes -1, so the item gets no value-axis
                // link.
                if (sett.YAxis > axes.Count - 1)
                    sett.YAxis = axes.Count - 1;
                if (sett.XAxis > this.Manager.AbManager.Axes.Count - 1)
                    sett.XAxis = this.Manager.AbManager.Axes.Count - 1;
                #endregion
                #region apply
                IItem item = null;
                CurveSettings currSettings = sett as CurveSettings;
                if (currSettings != null)
                {
                    ItemCurve itemCurve;
                    if (i < oldItems.Count && oldItems[i] is ItemCurve)
                    {
                        itemCurve = oldItems[i] as ItemCurve;
                        itemCurve.ApplySettings(currSettings, actions);
                    }
                    else
                    {
                        // New curves need a non-negative draw position. The view mode picks the
                        // orbit or circle curve type.
                        Debug.Assert(currSettings.DrawPosition >= 0);
                        if (this.Manager.View.Mode == OrbitView.ViewMode.Orbit)
                            itemCurve = new ItemOrbitCurve(Manager, (CurveSettings)currSettings.Clone(), true);
                        else
                            itemCurve = new ItemCircleCurve(Manager, (CurveSettings)currSettings.Clone(), true);
                    }
                    item = itemCurve;
                }
                else
                {
                    ItemImageSettings imageSettings = sett as ItemImageSettings;
                    if (imageSettings != null)
                    {
                        item = new ItemImage(this.Manager, (ItemImageSettings)imageSettings.Clone());
                    }
                    else
                    {
                        ItemRegionSettings regionSettings = sett as ItemRegionSettings;
                        if (regionSettings != null)
                        {
                            item = new ItemRegion(this.Manager, (ItemRegionSettings)regionSettings.Clone());
                        }
                        else
                        {
                            ItemCursorSettings cursorSettings = sett as ItemCursorSettings;
                            if (cursorSettings != null)
                            {
                                ItemCursor cursor;
                                if (i < oldItems.Count && oldItems[i] is ItemCursor)
                                {
                                    cursor = oldItems[i] as ItemCursor;
                                    cursor.ApplySettings(cursorSettings, actions);
                                }
                                else
                                    cursor = new ItemCursor(this.Manager, (ItemCursorSettings)cursorSettings.Clone());
                                item = cursor;
                            }
                            else
                            {
                                ItemXYPairSettings xySettings = sett as ItemXYPairSettings;
                                if (xySettings != null)
                                {
                                    ItemXYPair itemXY;
                                    if (i < oldItems.Count && oldItems[i] is ItemXYPair)
                                    {
                                        itemXY = oldItems[i] as ItemXYPair;
                                        itemXY.ApplySettings(xySettings, actions);
                                    }
                                    else
                                        itemXY = new ItemXYPair(this.Manager, (ItemXYPairSettings)xySettings.Clone());
                                    item = itemXY;
                                }
                                else
                                {
                                    ItemTextSettings txtSettings = sett as ItemTextSettings;
                                    if (txtSettings != null)
                                    {
                                        item = new ItemText(this.Manager, (ItemTextSettings)txtSettings.Clone());
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion
                #region post apply
                if (item != null)
                {
                    // A negative index means no link on that axis kind, so an item can sit on a
                    // value axis, a base axis, both or neither.
                    if (sett.YAxis >= 0)//value axis
                    {
                        itemToAxis.Add(item, axes[sett.YAxis]);
                        axisToItems[axes[sett.YAxis]].Add(item);
                    }
                    if (sett.XAxis >= 0)//time axis
                    {
                        this.Manager.AbManager.ItemToAxis[item] = this.Manager.AbManager.Axes[sett.XAxis];
                        this.Manager.AbManager.AxisToItems[this.Manager.AbManager.Axes[sett.XAxis]].Add(item);
                    }
                    // Items get their position in Items only when they were built, so the index
                    // check against oldItems above lines up with settings only while no settings
                    // were skipped.
                    Items.Add(item);
                }
                #endregion

            }
            // Old items that were not reused are disposed; reused ones stay alive in Items.
            for (int i = 0; i < oldItems.Count; i++)
            {
                if (!this.Items.Contains(oldItems[i]))
                    DisposeItem(oldItems[i]);
            }
        }
        /// <summary>
        /// Sets each axis colour from its style, but only on axes that have items. Foreground gives
        /// -1. Item gives the first item that is neither image nor text, or 0 when none qualifies.
        /// Custom gives CustomColorIndex. Every axis relabels, empty ones included.
        /// </summary>
        private void UpdateColorsOfAxisValues()
        {
            foreach (AxisValue vAxis in axes)
            {
                if (axisToItems[vAxis].Count > 0)
                {
                    switch (vAxis.ColorStyle)
                    {
                        case AxisValueColorStyle.Foreground: vAxis.ColorIndex = -1; break;
                        case AxisValueColorStyle.Item:
                            {
                                vAxis.ColorIndex = 0;
                                foreach (IItem item in axisToItems[vAxis])
                                {
                                    if (!(item is ItemImage) && !(item is ItemText))//general rule: an image has no color, so we should not make it the color of the axis
                                    {
                                        vAxis.ColorIndex = item.ColorIndex;
                                        break;
                                    }
                                }
                            }; break;
                        case AxisValueColorStyle.Custom: vAxis.ColorIndex = vAxis.CustomColorIndex; break;
                    }
                }
                vAxis.UpdateLabel();//to update the color of the label
            }
        }

        /// <summary>
        /// Copies the old lists before ClearSoft empties them, so that ApplyAxisValues and
        /// ApplyItems can reuse their objects. Axes must be built before items, because item
        /// settings index into axes, and base-axis item links must be cleared first so ApplyItems
        /// can relink them. Autoscaling runs after items so that it sees their data. Sets
        /// FullLayout on the caller's actions object.
        /// </summary>
        public void ApplySettings(AcSettings settings, SettingsActions actions)
        {
            List<AxisValue> oldAxes = new List<AxisValue>(axes);
            List<IItem> oldItems = new List<IItem>(Items);

            // Evaluated before the axis indices in the settings are changed.
            bool bViewActive = Manager.ViewMustBeActive(settings.ItemSettingsList);
            ConfigureBaseAxesForOrbitItems(settings);
            ClearSoft();//clears: axes, items, itemToAxis, axisToItems
            this.Manager.AbManager.ClearItems();
            List<AxisValue> appliedAxes = ApplyAxisValues(settings.AxisSettingsList, oldAxes, bViewActive);
            ApplyItems(settings.ItemSettingsList, oldItems, actions);

            foreach (var axis in appliedAxes)
                axis.DynAutoScale();//do this once, after Items are applied

            UpdateColorsOfAxisValues();

            this.Manager.OnCurveAdded(false);
            actions.FullLayout = true;

        }

        /// <summary>
        /// Clears everything, then expects an AcManager child element. With no AxisValue children a
        /// hidden default axis is rebuilt as in the constructor; otherwise each axis is loaded with
        /// a one-based count and shown. Items are read grouped by element type (curves, images,
        /// regions, cursors, XY pairs, text) and not in document order, and they are added to Items
        /// without being linked into itemToAxis or axisToItems.
        /// </summary>
        public AcSettings LoadFromXml(IViewHost3 viewHost, XmlNode node)
        {
            // Clear leaves axes empty, so the default or loaded axes below are the only ones
            // present afterwards.
            Clear();

            try
            {
                node = node["AcManager"];
                XmlNodeList axes = node.SelectNodes("child::AxisValue");
                if (axes.Count == 0)
                {
                    defaultAxis = new AxisValue(this.Manager, 0, 1, true);
                    defaultAxis.Control.Visible = false;
                    this.Manager.View.Controls.Add(defaultAxis.Control);

                    this.axes.Add(defaultAxis);
                    axisToItems.Add(defaultAxis, new List<IItem>());
                }
                int count = 1;
                foreach (XmlNode xmlAxis in axes)
                {
                    AxisValue vAxis = AxisValue.LoadFromXml(xmlAxis, this.Manager, count);
                    this.axes.Add(vAxis);

                    axisToItems.Add(vAxis, new List<IItem>());
                    vAxis.Control.Visible = true;
                    this.Manager.View.Controls.Add(vAxis.Control);
                    count++;
                }

                XmlNode items = node["Items"];
                foreach (XmlNode curveXml in items.SelectNodes("child::Curve"))
                {
                    // The number passed is the count of settings of that type already loaded plus
                    // one. Example: after two curves the third gets 3. CreateSettings runs again
                    // on each pass to get this count.
                    CurveSettings cSett = CurveSettings.LoadFromXml(curveXml, this.CreateSettings().ItemSettingsList.FindAll(p => p is CurveSettings).Count + 1, this.Manager.View.Mode);
                    if (this.Manager.View.Mode == OrbitView.ViewMode.Orbit)
                        this.Items.Add(new ItemOrbitCurve(this.Manager, (CurveSettings)cSett.Clone(), true));
                    else
                        this.Items.Add(new ItemCircleCurve(this.Manager, (CurveSettings)cSett.Clone(), true));
                }

                foreach (XmlNode imageXml in items.SelectNodes("child::Image"))
                {
                    ItemImageSettings imSett = ItemImageSettings.LoadFromXml(viewHost, imageXml, this.CreateSettings().ItemSettingsList.FindAll(p => p is ItemImageSettings).Count + 1);
                    ItemImage itemImage = new ItemImage(this.Manager, (ItemImageSettings)imSett.Clone());
                    this.Items.Add(itemImage);
                }

                foreach (XmlNode regionXml in items.SelectNodes("child::Region"))
                {
                    ItemRegionSettings regSett = ItemRegionSettings.LoadFromXml(regionXml, this.CreateSettings().ItemSettingsList.FindAll(p => p is ItemRegionSettings).Count + 1);
                    // Settings without a stored colour are completed from the element and the
                    // colour pool.
                    if (regSett.Color == Color.Empty)
                        regSett.EnsureCompatibility(regionXml, this.Manager.Res.colorPool);
                    ItemRegion itemRegion = new ItemRegion(this.Manager, (ItemRegionSettings)regSett.Clone());
                    this.Items.Add(itemRegion);
                }

                foreach (XmlNode cursorXml in items.SelectNodes("child::Cursor"))
                {
                    ItemCursorSettings curSett = ItemCursorSettings.LoadFromXml(viewHost, cursorXml, this.CreateSettings().ItemSettingsList.FindAll(p => p is ItemCursorSettings).Count + 1);
                    if (curSett.Color == Color.Empty)
                        curSett.EnsureCompatibility(cursorXml, this.Manager.Res.colorPool);
                    ItemCursor itemCursor = new ItemCursor(this.Manager, (ItemCursorSettings)curSett.Clone());
                    this.Items.Add(itemCursor);
                }

                foreach (XmlNode xyPairXml in items.SelectNodes("child::XYPair"))
                {
                    ItemXYPairSettings xySett = ItemXYPairSettings.LoadFromXml(xyPairXml, this.CreateSettings().ItemSettingsList.FindAll(p => p is ItemXYPairSettings).Count + 1);
                    ItemXYPair itemXY = new ItemXYPair(this.Manager, (ItemXYPairSettings)xySett.Clone());
                    this.Items.Add(itemXY);
                }

                foreach (XmlNode txtXml in items.SelectNodes("child::Text"))
                {
                    ItemTextSettings txtSett = new ItemTextSettings(this.CreateSettings().ItemSettingsList.FindAll(p => p is ItemTextSettings).Count + 1);
                    txtSett.LoadFromXml(txtXml);
                    ItemText itemTxt = new ItemText(this.Manager, (ItemTextSettings)txtSett.Clone());
                    this.Items.Add(itemTxt);
                }

                // Any exception from here up is swallowed. The state keeps whatever was loaded
                // before the failure, for example nothing but an empty axis list when the
                // AcManager element is missing, and the snapshot below reflects that state.
                this.Manager.OnCurveAdded(true);

            }
            catch (Exception)
            {
            }
            return this.CreateSettings();
        }

        /// <summary>
        /// Writes one AcManager element holding an AxisValue element per axis, then an Items
        /// element into which each item writes itself, in axes and Items order.
        /// </summary>
        public void SaveToXml(IViewHost3 viewHost, XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("AcManager");
            #region AxisValues
            foreach (AxisValue vAxis in axes)
            {
                xmlOut.WriteStartElement("AxisValue");
                vAxis.SaveToXml(xmlOut);
                xmlOut.WriteEndElement();
            }
            #endregion
            #region Items
            List<IItem> items = Items;
            xmlOut.WriteStartElement("Items");
            foreach (IItem item in items)
            {
                item.SaveToXml(viewHost, xmlOut);
            }
            xmlOut.WriteEndElement();
            #endregion
            xmlOut.WriteEndElement();
        }
        #endregion

        /// <summary>
        /// curveIndex counts curves only, not Items positions. Out of range fails a debug assertion
        /// and returns null.
        /// </summary>
        public ClientInfo GetClientInfo(int curveIndex)
        {
            List<ItemCurve> curves = Curves;

            if (curveIndex >= 0 && curveIndex < curves.Count)
                return curves[curveIndex].ClientInfo;

            Debug.Assert(false);
            return null;
        }

        /// <summary>
        /// Returns -1 when the host is null or offers no module number service; otherwise the
        /// service's answer is returned as is.
        /// </summary>
        public static int GetModuleNrOfId(string id, IViewHost3 viewHost3)
        {
            // get the uuid->modulenr from idb
            IModuleNumberProvider moduleNumProvider = viewHost3?.GetService(typeof(IModuleNumberProvider)) as IModuleNumberProvider;
            if (moduleNumProvider == null)
                return -1;

            return moduleNumProvider.GetModuleNumber(id);
        }

        public int GetModuleNrOfId(string id)
        {
            return GetModuleNrOfId(id, Manager.View.Host);
        }

        /// <summary>
        /// Returns null when the service is missing or its result is not a CalculationInformation.
        /// The host itself must not be null.
        /// </summary>
        public static CalculationInformation GetCalculationInformation(string inspectraId, IViewHost3 host)
        {
            var inspectraInfoProvider = host.GetService(typeof(IInspectraInfoProvider)) as IInspectraInfoProvider;
            if (inspectraInfoProvider == null)
                return null;
            return inspectraInfoProvider.GetInspectraInfo(inspectraId) as CalculationInformation;
        }

        public bool UpdateClientInfo(string id, ClientInfo clientInfo)
        {
            return UpdateClientInfo(id, clientInfo, Manager.View.Host);
        }

        /// <summary>
        /// Passes the lookup result, possibly null, to the client info and reports the client
        /// info's own validity afterwards.
        /// </summary>
        public static bool UpdateClientInfo(string inspectraId, ClientInfo clientInfo, IViewHost3 host)
        {
            var calcInfo = GetCalculationInformation(inspectraId, host);

            clientInfo.UpdateInfo(calcInfo);
            return clientInfo.IsValid;
        }

        /// <summary>
        /// Brings the number of curves in line with nrInputs. Extra curves are removed from the end
        /// through RemoveInternal, which skips the offline routing of Remove that calls back here.
        /// Missing curves are dropped in with IDs built from their curve index. Example: 2 curves
        /// and nrInputs 4 create IDs for 2 and 3.
        /// </summary>
        internal void UpdateOfflineInspectraInputs(int nrInputs)
        {
            if (nrInputs < Curves.Count)
            {
                // Works downward because Curves is rebuilt after each removal, and cutting from
                // the end keeps lower indices valid. Example: 5 curves and nrInputs 2 remove
                // indices 4, 3 and 2.
                for (int i = Curves.Count - 1; i >= nrInputs; i--)
                    RemoveInternal(Curves[i]);
            }
            else //nrInputs >= Curves.Count
            {
                // With Shift held, the first new curve goes on the last curve's axis and each
                // later one on the last axis in axes. Without Shift a null axis is passed to
                // DropCurve.
                bool multiple = Control.ModifierKeys == Keys.Shift;
                int lastAxisInd = Curves.Count > 0 ? Curves[Curves.Count - 1].YAxis : -1;
                AxisValue axis = multiple && lastAxisInd >= 0 && lastAxisInd < axes.Count ? axes[lastAxisInd] : null;

                for (int i = Curves.Count; i < nrInputs; i++)
                {
                    this.Manager.DropCurve(axis, CreateInspectraId(i));
                    if (multiple)
                        axis = axes[axes.Count - 1];
                }
            }


            // Each curve whose client info and channels refresh successfully is renamed to the
            // module name from that info.
            for (int i = 0; i < Curves.Count; i++)
                if (Curves[i].UpdateClientInfoAndChannels())
                    Curves[i].Settings.Name = Curves[i].ClientInfo.ModuleName;
        }

        private static string CreateInspectraId(int moduleNr)
        {
            return PdaId.CreateInspectraId(moduleNr);
        }

        /// <summary>
        /// Parallel to Items: entry i is the profile type of Items[i].
        /// </summary>
        internal ProfileBaseType[] ProfileTypes
        {
            get
            {
                ProfileBaseType[] profileTypes = new ProfileBaseType[Items.Count];
                for (int i = 0; i < profileTypes.Length; i++)
                    profileTypes[i] = Items[i].ProfileType;
                return profileTypes;
            }
        }

        /// <summary>
        /// Falls back to the fore colour for an item index out of range, or for a colour index
        /// outside the pool such as -1.
        /// </summary>
        public Color GetColorOfItem(int itemIndex)
        {
            Color col = this.Manager.Res.foreColor;
            if (itemIndex < 0 || itemIndex >= this.Items.Count)
                return col;

            int clInd = this.Items[itemIndex].ColorIndex;
            if (clInd >= 0 && clInd < this.Manager.Res.colorPool.Length)
                col = this.Manager.Res.colorPool[clInd];

            return col;
        }

        /// <summary>
        /// Splits items into two groups, curves and XY pairs against everything else, and returns
        /// the highest draw position in the new item's group plus one, skipping the new settings
        /// object itself by reference. Example: curves at 0 and 2 and a cursor at 5 give 3 for a
        /// new curve. Because drawPos starts at 0, the result is at least 1.
        /// </summary>
        public static int GetNextDrawPosition(IItemSettings newItemSettings, List<IItemSettings> existingItemSettings)
        {
            int drawPos = 0;

            bool isCurveOrXyPair = newItemSettings is CurveSettings || newItemSettings is ItemXYPairSettings;

            foreach (IItemSettings settings in existingItemSettings)
            {
                bool isCurveOrXyPairSearchItem = settings is CurveSettings || settings is ItemXYPairSettings;

                if (!ReferenceEquals(settings, newItemSettings) && isCurveOrXyPairSearchItem == isCurveOrXyPair)
                    drawPos = Math.Max(drawPos, settings.DrawPosition);
            }

            return Math.Max(0, drawPos + 1);

        }

        /// <summary>
        /// A type not listed gives just a single space as prefix.
        /// </summary>
        private static string GetInitialNameWithSpace(Type itemType)
        {
            string initialNameWithSpace = string.Empty;

            if (itemType == typeof(ItemOrbitCurve) || itemType == typeof(ItemCircleCurve))
                initialNameWithSpace = ItemCurve.InitialName;
            else if (itemType == typeof(ItemImage))
                initialNameWithSpace = ItemImage.InitialName;
            else if (itemType == typeof(ItemText))
                initialNameWithSpace = ItemText.InitialName;
            else if (itemType == typeof(ItemRegion))
                initialNameWithSpace = ItemRegion.InitialName;
            else if (itemType == typeof(ItemXYPair))
                initialNameWithSpace = ItemXYPair.InitialName;
            else if (itemType == typeof(ItemCursor))
                initialNameWithSpace = ItemCursor.InitialName;

            initialNameWithSpace += " ";

            return initialNameWithSpace;
        }

        public static string GetInitialName(Type itemType, int number)
        {
            return GetInitialNameWithSpace(itemType) + number;
        }

        /// <summary>
        /// Scans every name that is the type's initial name, a space and a parsable integer, and
        /// returns the largest such number plus one. Example: suffixes 2 and 7 give 8. int.MinValue
        /// marks that nothing matched, and the max/min check also avoids overflowing int.MaxValue +
        /// 1; both cases, like negative suffixes, give 1.
        /// </summary>
        public static string GetAvailableName(AcSettings acSettings, Type itemType)
        {
            string initialNameWithSpace = GetInitialNameWithSpace(itemType);

            int maxNumberBehindInitialName = int.MinValue;
            foreach (IItemSettings settings in acSettings.ItemSettingsList)
            {
                int nthCurve;
                if (settings.Name.StartsWith(initialNameWithSpace)
                    && settings.Name.Length - initialNameWithSpace.Length > 0
                    && Int32.TryParse(settings.Name.Substring(initialNameWithSpace.Length), out nthCurve))
                {
                    if (nthCurve > maxNumberBehindInitialName)
                        maxNumberBehindInitialName = nthCurve;
                }
            }
            int newNumber;
            if (!Int32Ex.IsMaxOrMin(maxNumberBehindInitialName) && maxNumberBehindInitialName >= 0)
                newNumber = maxNumberBehindInitialName + 1;
            else
                newNumber = 1;

            return GetInitialName(itemType, newNumber);
        }

        #region pan & zoom
        /// <summary>
        /// Pans the axis's current scale. Only when the scale changed does it redo the axis layout
        /// and invalidate the control. The return value reports that change.
        /// </summary>
        public bool PanAc(AxisValue axisValue, int pixFrom, int pixTo, Graphics gfx, ref bool fullLayReq)
        {
            bool changed = axisValue.PanCurrentScale(pixFrom, pixTo, true);

            if (changed)
            {
                changed = axisValue.Layout.DoLayout(gfx) || changed;
                axisValue.Control.Invalidate();
            }
            return changed;
        }

        /// <summary>
        /// Same pattern as PanAc, with a zoom around a relative centre.
        /// </summary>
        public bool ZoomAc(AxisValue axisValue, double fctZoomCenter, float fctZoom, Graphics gfx, ref bool fullLayReq)
        {
            bool changed = axisValue.ZoomCurrentScale(fctZoomCenter, fctZoom, true);
            if (changed)
            {
                changed = axisValue.Layout.DoLayout(gfx) || changed;
                axisValue.Control.Invalidate();
            }
            return changed;
        }

        /// <summary>
        /// Without a main axis nothing is zoomed and the scale buttons are not updated either.
        /// </summary>
        public void PassZoomOperation(ZoomInformation zoomInformation)
        { 
            if (MainAxis == null)//if no axis, we cannot scale
                return;

            ZoomInformation.PassOrbitZoomOperation(zoomInformation, MainAxis);

            this.Manager.View.UpdateScaleButtons();
        }

        #endregion

        #region circle
        /// <summary>
        /// Returns the largest samples-per-cycle value among circle curves whose calculation
        /// properties are available. Example: values 64 and 128 give 128. Returns 1 when no curve
        /// supplies one.
        /// </summary>
        public int GetMaxNumberOfValues_Cycle()
        {
            int numberOfValues = -1;
            for (int i = 0; i < Items.Count; i++)
            {
                var calcProps = (Items[i] as ItemCircleCurve)?.CircleClientInfo?.CycleInfo?.CalculationProperties;

                if (calcProps != null)
                    numberOfValues = Math.Max(numberOfValues, calcProps.RealNrSamplesPerCycle);
            }

            if (numberOfValues < 0)
                return 1;

            return numberOfValues;
        }

        /// <summary>
        /// Works from settings alone: for each circle-mode curve it builds a fresh CircleClientInfo
        /// and refreshes it through the host. A valid info that lacks cycle properties counts as 0,
        /// so one such curve with no others gives 0, not 1.
        /// </summary>
        public static int GetMaxNumberOfValues_Cycle(AcSettings s, IViewHost3 host)
        {
            int numberOfValues = -1;

            for (int i = 0; i < s.ItemSettingsList.Count; i++)
            {
                CurveSettings cs = s.ItemSettingsList[i] as CurveSettings;

                if (cs != null && cs.Mode == OrbitView.ViewMode.Circle)
                {
                    ClientInfo clientInfo = new CircleClientInfo();
                    if (UpdateClientInfo(cs.SpecificSettings.Id, clientInfo, host))
                    {
                        CircleClientInfo circleClientInfo = clientInfo as CircleClientInfo;
                        if (circleClientInfo != null)
                            numberOfValues = Math.Max(numberOfValues, circleClientInfo.CycleInfo?.CalculationProperties?.RealNrSamplesPerCycle ?? 0);
                    }
                }
            }

            if (numberOfValues < 0)
                return 1;

            return numberOfValues;
        }

        /// <summary>
        /// Calls the IItem version of the method on each curve through the cast.
        /// </summary>
        public void ThrowAwayUnnecessaryData(int numberOfPlanes)
        {
            foreach (var curve in Curves)
            {
                ((IItem)curve).ThrowAwayUnnecessaryData(numberOfPlanes);
            }
        }
        #endregion
    }
}
