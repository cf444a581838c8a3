/*
 * Shows the stored list of known servers in a DevExpress grid, grouped into favorites and recent
 * servers, and lets the user pick, pin, unpin and remove entries. Init loads registry items
 * through ServerRegistryList into the shared datasource list of view objects. That list is bound
 * to the grid once, so every later change edits it in place, re-sorts it with SortItems and calls
 * RefreshDataSource. InitDefaultServer marks the entries that match the default server and port.
 * Mouse, menu and button handlers turn grid hits into row handles, change favorite state or delete
 * rows, and write the result back through ServerRegistryList. They also raise SelectionChanged,
 * SelectDoubleClick or FavoritesChanged so the host can read SelectedServer and SelectedPort.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using qualelia.Utilities.Discovery;
using qualelia.Utilities.Interfaces;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Controls;
using qualelia.Icons.Gui.Standard;
using qualelia.Icons.Gui.All;
using qualelia.Utilities.Forms.DX.Properties;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.Data;
using System.Collections.Concurrent;
using System.Globalization;
using qualelia.Utilities.Forms.Controls;
using DevExpress.XtraGrid.Localization;

namespace qualelia.Utilities.Forms.DX.ServerSelection
{
    public class ControlServerRegistryList : UserControl
    {
        /// <summary>
        /// Bound to gridControl in the constructor and never replaced, so it must be cleared and
        /// refilled in place; list indexes are turned into grid row handles with GetRowHandle.
        /// </summary>
        private List<ServerItemViewObject> datasource;

        /// <summary>
        /// Empty until InitDefaultServer runs, so IsDefault cannot match a server by name before
        /// then.
        /// </summary>
        private string defaultServer;
        private int defaultPort;

        /// <summary>
        /// Set by Init and handed to every ServerRegistryList load, save and delete call, so Init
        /// must run before any favorite or remove action.
        /// </summary>
        private IProfiler profiler;
        private qualeliaSoftware software;

        private TooltipManager tooltipManager;

        /// <summary>
        /// Raised on a left click on a data row outside the favorite column; handlers read
        /// SelectedServer and SelectedPort for the details.
        /// </summary>
        public event EventHandler SelectionChanged;

        public event EventHandler SelectDoubleClick;

        /// <summary>
        /// Raised after every favorite toggle, including the case where an entry is dropped from
        /// the list.
        /// </summary>
        public event EventHandler FavoritesChanged;
        
        /// <summary>
        /// Wraps one ServerItemRegistry for grid binding; the grid reads its properties by field
        /// name, such as ServerAndPort, Alias, TypeText, Type and LastConnection.
        /// </summary>
        [System.Reflection.Obfuscation]
        private class ServerItemViewObject : IEquatable<ServerItemViewObject>, IServerItemViewObject
        {
            private ServerItemRegistry item;
            /// <summary>
            /// Computed by the owning control through IsDefault and kept here, because the registry
            /// item has no default flag.
            /// </summary>
            private bool bDefault;

            /// <summary>
            /// Used as the group sort key through the Type property; the ascending sort on colGroup
            /// puts favorites (0) above recent servers (1).
            /// </summary>
            public const int FavoriteServer = 0;
            public const int RecentServer = 1;

            public ServerItemViewObject(ServerItemRegistry item, bool bDefault)
            {
                this.item = item;
                this.bDefault = bDefault;
            }

            public ServerItemRegistry RegistryItem { get { return item; } }
            public ServerItemBase Item { get { return item; } }
            public bool EverConnected { get { return item.EverConnected; } }
            public bool Default { get { return bDefault; } set { bDefault = value; } }

            public string Server { get { return item.Server; } }
            /// <summary>
            /// A server stored as "localhost" in any letter case is shown as the local machine
            /// name.
            /// </summary>
            public string ServerDisplayName { get { return GetDisplayNameOfServer(item.Server); } }
            public bool LocalHost { get { return item.LocalHost; } }
            public string Alias { get { return item.Alias; } }

            public int Port { get { return item.Port; } }
            /// <summary>
            /// Example: server "srv1", port 8080, not local host, not default gives "srv1:8080"; a
            /// port of 0 or less drops the ":port" part, and a default entry gets the localized
            /// Default text in parentheses appended.
            /// </summary>
            public string ServerAndPort
            {
                get
                {
                    string strServerWithoutPort;
                    if (LocalHost)
                        strServerWithoutPort = string.Format("{0} ({1})", ServerDisplayName, "localhost");
                    else
                        strServerWithoutPort = ServerDisplayName;

                    string strServer = "";
                    if (Port > 0)
                        strServer = string.Format("{0}:{1}", strServerWithoutPort, Port);
                    else
                        strServer = strServerWithoutPort;

                    if(bDefault)
                        strServer += string.Format(" ({0})", Resources.Default);

                    return strServer;
                }
            }
            private static string GetDisplayNameOfServer(string server)
            {
                if (server.ToUpperInvariant() == "LOCALHOST")
                {
                    return Environment.MachineName;
                }
                return server;
            }

            public string TypeText
            {
                get
                {
                    if (item.Favorite) return Resources.Favorite;
                    else return Resources.Recent;
                }
            }
            /// <summary>
            /// Grouping goes by this number rather than TypeText, so the order of the groups does
            /// not depend on the localized captions.
            /// </summary>
            public int Type { get { return item.Favorite ? FavoriteServer : RecentServer; } }
            public bool Favorite { get { return item.Favorite; } set { item.Favorite = value; } }

            public long LastConnectionTime { get { return item.LastUTCTime; } }
            /// <summary>
            /// Stored ticks of 0 or less, or beyond the DateTime range, give DateTime.MinValue; the
            /// date editor treats that value as its NullDate and shows an empty cell.
            /// </summary>
            public DateTime LastConnection
            {
                get
                {
                    if (item.LastUTCTime > DateTime.MinValue.Ticks && item.LastUTCTime <= DateTime.MaxValue.Ticks)
                        return (new DateTime(item.LastUTCTime, DateTimeKind.Utc)).ToLocalTime();
                    else
                        return DateTime.MinValue;
                }
            }

            /// <summary>
            /// List.IndexOf uses this comparison, so two entries with the same display name and
            /// port count as the same item; "localhost" and the machine name match because both
            /// display as the machine name.
            /// </summary>
            public bool Equals(ServerItemViewObject other)
            {
                return ServerDisplayName == other.ServerDisplayName && Port == other.Port;
            }
        }

        public ControlServerRegistryList()
        {
            InitializeComponent();

            // Both favorite editors get a 12 pixel icon scaled by DPI: a star for pinned rows and
            // a plain symbol for the others.
            this.repositoryItemButtonEditFavorite.Buttons[0].ImageOptions.Image = qualelia.Icons.Gui.All.Images.StarOrange(12, MiraToScalingModes.Dpi);
            this.repositoryItemButtonEditNotFavorite.Buttons[0].ImageOptions.Image = qualelia.Icons.Gui.All.Images.Symbol(12, MiraToScalingModes.Dpi);

            //---- LastConnection time edit config
            DateTimeFormatInfo dfi = CultureInfo.CurrentCulture.DateTimeFormat;
            // The last-connection column shows the current culture's short date followed by its
            // long time.
            this.repositoryItemDateEdit1.DisplayFormat.FormatString = dfi.ShortDatePattern+ " " + dfi.LongTimePattern;
            this.repositoryItemDateEdit1.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            // Matches the DateTime.MinValue that LastConnection returns for missing times, so
            // those cells stay blank.
            this.repositoryItemDateEdit1.NullDate = DateTime.MinValue;
            this.repositoryItemDateEdit1.NullText = string.Empty;

            this.datasource = new List<ServerItemViewObject>();
            this.gridControl.DataSource = datasource;

            tooltipManager = new TooltipManager(this.gridView);
            // The tooltip manager is attached to gridView and lives exactly as long as this
            // control.
            this.Disposed += (s,e)=> tooltipManager.Dispose();
        }

        /// <summary>
        /// Replaces the whole list with what ServerRegistryList.Load returns and expands both
        /// groups; default flags use whatever default server is set at that time.
        /// </summary>
        public void Init(IProfiler profiler, qualeliaSoftware software, int defaultPort)
        {
            this.profiler = profiler;
            this.software = software;

            List<ServerItemRegistry> items = ServerRegistryList.Load(profiler, software, defaultPort);
            LoadViewObjects(items);

            gridView.ExpandAllGroups();
        }

        /// <summary>
        /// Recomputes the default flag of every loaded entry, so it may run before or after Init;
        /// the sort is redone because the flag changes ServerAndPort, which is the last sort key.
        /// </summary>
        public void InitDefaultServer(string server, int port)
        {
            this.defaultServer = server;
            this.defaultPort = port;

            foreach (var viewObject in datasource)
                viewObject.Default = IsDefault(viewObject.Server, viewObject.Port);

            SortItems();
            gridControl.RefreshDataSource();
            gridView.ExpandAllGroups();
        }

        /// <summary>
        /// Writes the complete current list back, so entries dropped from datasource are not part
        /// of what gets saved.
        /// </summary>
        private void SaveItemsToRegistry()
        {
            IEnumerable<ServerItemRegistry> items = datasource.Select(x => x.RegistryItem);
            ServerRegistryList.Save(profiler, software, items.ToList());
        }

        /// <summary>
        /// Duplicates by server name (case-insensitive) and port are skipped, so the first
        /// occurrence in the loaded list wins.
        /// </summary>
        private void LoadViewObjects(List<ServerItemRegistry> items)
        {
            datasource.Clear();

            // add found servers, but only once
            foreach (var item in items)
            {
                ServerItemViewObject viewObject = GetViewObject(item.Server, item.Port);
                if (viewObject == null)
                {
                    viewObject = new ServerItemViewObject(item, IsDefault(item));
                    datasource.Add(viewObject);
                }
            }

            SortItems();
            gridControl.RefreshDataSource();
        }

        // update server item's properties if the properties are obtained by discovery.
        // update UI after discvoery if necessary.
        internal void UpdateItemsAfterDiscovery(List<ServerItemDiscovery> items)
        {
            // update isLocalServer and items on UI
            foreach (var item in items)
            {
                // match data item
                ServerItemRegistry registryItem = GetViewObject(item.Server)?.RegistryItem;
                // Only servers already in the list are updated; a discovered server that is not
                // listed is ignored, and the first entry with that name is used whatever its port.
                if (registryItem!=null)
                {
                    // The registry item is saved again only when the copy reports a change.
                    if(item.CopyToRegistryItem(registryItem))
                        registryItem.SaveToRegistry(profiler, software, false);
                }
            }

            SortItems();
            gridControl.RefreshDataSource();
        }

        private bool IsDefault(ServerItemRegistry item)
        {
            return IsDefault(item.Server, item.Port);
        }
        /// <summary>
        /// Matches when the names are equal ignoring case and the ports are equal, or when the
        /// ports are equal and ServerItemRegistry.IsLocalHost accepts both this server and the
        /// default server.
        /// </summary>
        private bool IsDefault(string server, int port)
        {
            if (server == null)
                return false;

            if ((server.ToUpperInvariant() == defaultServer?.ToUpperInvariant() && port == defaultPort))
                return true;

            if (port == defaultPort && ServerItemRegistry.IsLocalHost(server) && ServerItemRegistry.IsLocalHost(this.defaultServer))
                return true;

            return false;
        }

        /// <summary>
        /// Favorites come first, then newer connection times, then ServerAndPort text. Example: a
        /// favorite connected at tick 5 sorts above a recent server connected at tick 10, and two
        /// recent servers with equal times are ordered by their names.
        /// </summary>
        private void SortItems()
        {
            datasource.Sort((x, y) =>
            {
                // pin-up favorite servers
                var cmp2 = y.Favorite.CompareTo(x.Favorite);
                if (cmp2 != 0) return cmp2;

                // sort by last-connection-time
                cmp2 = y.LastConnectionTime.CompareTo(x.LastConnectionTime);
                if (cmp2 != 0) return cmp2;

                // sort by names
                return x.ServerAndPort.CompareTo(y.ServerAndPort);
            });
        }

        // update view-object and set focus if specified; always refresh data first
        private void RefreshGridView
        (
            ServerItemViewObject updatedViewObject,
            ServerItemViewObject focusedViewObject
        )
        {
            // Data is refreshed before any row handle is looked up, because handles depend on the
            // current order of datasource.
            gridControl.RefreshDataSource();

            // IndexOf goes through ServerItemViewObject.Equals, so the handle found belongs to the
            // first entry with the same display name and port.
            if (focusedViewObject != null)
                gridView.FocusedRowHandle = gridView.GetRowHandle(datasource.IndexOf(focusedViewObject));
            else
                gridView.FocusInvalidRow(); // clear selecton on current view

            // When a row changed, the layout is rebuilt and the grid scrolls so that the row is on
            // screen after re-sorting.
            if (updatedViewObject != null)
            {
                var updatedRowHandle = gridView.GetRowHandle(datasource.IndexOf(updatedViewObject));
                gridView.LayoutChanged(); // recaculate rows order
                gridView.MakeRowVisible(updatedRowHandle); // ensure visible after sorting
            }
        }

        /// <summary>
        /// Server names are compared ignoring case and the port must match exactly; the server
        /// argument must not be null.
        /// </summary>
        private ServerItemViewObject GetViewObject(string server, int port)
        {
            ServerItemViewObject viewObject = datasource.Find(x => (x.Server.ToUpperInvariant() == server.ToUpperInvariant()) && x.Port == port);
            return viewObject;
        }

        /// <summary>
        /// Matches on the name alone and returns the first hit in the current sort order, whatever
        /// the port.
        /// </summary>
        private ServerItemViewObject GetViewObject(string server)
        {
            ServerItemViewObject viewObject = datasource.Find(x => (x.Server.ToUpperInvariant() == server.ToUpperInvariant()));
            return viewObject;
        }

        // selected server's information
        public string SelectedServer
        {
            get
            {
                ServerItemViewObject focusedViewObj = gridView.GetFocusedRow() as ServerItemViewObject;
                return focusedViewObj?.Server;
            }
        }
        /// <summary>
        /// Returns -1 when no data row has focus, for example when a group row has focus or after
        /// FocusInvalidRow.
        /// </summary>
        public int SelectedPort
        {
            get
            {
                ServerItemViewObject focusedViewObj = gridView.GetFocusedRow() as ServerItemViewObject;
                return focusedViewObj?.Port ?? -1;
            }
        }
        /// <summary>
        /// An unknown server and port clears the focus instead of leaving the old row selected.
        /// </summary>
        public void UpdateSelectedServer(string server, int port)
        {
            ServerItemViewObject newViewObject = GetViewObject(server, port);
            if (newViewObject != null)
            {
                var index = datasource.IndexOf(newViewObject);
                var rowhandle = gridView.GetRowHandle(index);
                gridView.FocusedRowHandle = rowhandle;
            }
            else
                gridView.FocusInvalidRow();
        }

        // handle single click
        private void gridView_MouseUp(object sender, MouseEventArgs e)
        {
            // only handle left button single-click
            if(e.Button != MouseButtons.Left)
                return;
            // The hit test uses the current cursor position rather than the event coordinates,
            // converted to grid client coordinates.
            Point p = gridControl.PointToClient(Cursor.Position);
            GridHitInfo hitInfo = gridView.CalcHitInfo(p);
            // Clicks in the favorite column are left out because gridView_MouseDown already
            // toggles the favorite there.
            if (hitInfo.InRow && gridView.IsDataRow(hitInfo.RowHandle) && hitInfo.Column != colFavorite)
            {
                ServerItemViewObject viewObject = gridView.GetRow(hitInfo.RowHandle) as ServerItemViewObject;
                if (viewObject != null)
                {
                    if (SelectionChanged != null)
                        SelectionChanged(this, EventArgs.Empty);
                }
            }
        }

        // handle double click
        private void gridView_DoubleClick(object sender, EventArgs e)
        {
            // Uses the same hit rules as a single click, so double clicks on group rows, empty
            // space or the favorite column do nothing.
            Point p = gridControl.PointToClient(Cursor.Position);
            GridHitInfo hitInfo = gridView.CalcHitInfo(p);
            if (hitInfo.InRow && gridView.IsDataRow(hitInfo.RowHandle) && hitInfo.Column != colFavorite)
            {
                ServerItemViewObject viewObject = gridView.GetRow(hitInfo.RowHandle) as ServerItemViewObject;
                if (viewObject != null)
                {
                    SelectDoubleClick?.Invoke(this, EventArgs.Empty);
                }
            }

        }

        // favorites operations
        public bool HasFavorites()
        {
            return datasource.Find(x => x.Favorite) != null;
        }

        /// <summary>
        /// True when at least one entry is pinned or EverConnected is set, so a list made only of
        /// other entries counts as empty.
        /// </summary>
        public bool ContainsEverConnectedOrFavorite
        {
            get
            {
                return datasource.Find(x => x.Favorite || x.EverConnected) != null;
            }
        }

        /// <summary>
        /// Returns false for a null or empty name; otherwise true when the exact server and port
        /// are not listed or are listed but not pinned.
        /// </summary>
        public bool CanAddToFavorites(string server, int port)
        {
            if (string.IsNullOrEmpty(server))
                return false;
            ServerItemViewObject viewObject = GetViewObject(server, port);
            return viewObject == null || viewObject.Favorite == false;
        }

        /// <summary>
        /// An existing entry is looked up by name alone; its port is overwritten with the given one
        /// before it is pinned, and otherwise a new registry item for that server and port is
        /// added.
        /// </summary>
        public void AddToFavorites(string server, int port)
        {
            // The focused row is captured before sorting so that RefreshGridView can focus the
            // same object again after rows move.
            ServerItemViewObject focusedViewObject = gridView.GetRow(gridView.FocusedRowHandle) as ServerItemViewObject;

            ServerItemViewObject updateItem = GetViewObject(server);
            if (updateItem != null)
            {
                updateItem.RegistryItem.Port = port;
                updateItem.Favorite = true;
            }
            else
            {
                updateItem = new ServerItemViewObject(new ServerItemRegistry(server, port, true), IsDefault(server, port));
                datasource.Add(updateItem);
            }
            SortItems();

            RefreshGridView(updateItem, focusedViewObject);
            SaveItemsToRegistry();
        }

        // Menu items act on the row that was right-clicked, whose handle is in their Tag.
        private void RemoveMenuRow(object sender, EventArgs e)
        {
            // The Tag was set to the clicked row handle when the menu was built in
            // ShowContextMenu.
            RemoveRow((int)((DXMenuItem)sender).Tag);
        }

        private void RemoveAllRecentServers(object sender, EventArgs e)
        { 
            bool changedDatasource = false;
            // Runs backwards so that removing an entry does not shift the indexes still to be
            // visited.
            for (int i = datasource.Count - 1; i >= 0; i--)
            {
                ServerItemViewObject viewObject = datasource[i];
                if (!viewObject.Favorite)
                {
                    // Each removal deletes that server from the registry; the grid is refreshed
                    // only once, after the loop.
                    RemoveRow(viewObject, false);
                    changedDatasource = true;
                }
            }

            if (changedDatasource)
            {
                // The entry at the end of the remaining list, if any, gets the focus and is
                // scrolled into view.
                ServerItemViewObject updateItem = (datasource.Count > 0) ? datasource[datasource.Count - 1] : null;
                if(updateItem != null)
                    RefreshGridView(updateItem, updateItem);
            }
        }

        private void RemoveRow(int rowHandle)
        {
            ServerItemViewObject viewObject = gridView.GetRow(rowHandle) as ServerItemViewObject;
            if (viewObject != null)
            {
                RemoveRow(viewObject);
            }
        }

        /// <summary>
        /// The registry entry is deleted by server name, and deleting the grid row removes the
        /// object from the bound datasource list.
        /// </summary>
        private void RemoveRow(ServerItemViewObject viewObject, bool bUpdateGridView=true)
        {
            ServerRegistryList.DeleteFromRegistry(profiler, software, viewObject.Server);

            int viewObjectIndex = datasource.IndexOf(viewObject);
            gridView.DeleteRow(gridView.GetRowHandle(viewObjectIndex));

            if (bUpdateGridView)
            {
                ServerItemViewObject updatedItem = null;
                if (datasource.Count > 0)
                {
                    // Focus moves to the entry that now holds the removed index, or to the last
                    // entry when the removed one was at the end. Example: removing index 3 from 4
                    // entries leaves 3, so index 2 gets the focus.
                    int updatedItemIndex = Math.Min(Math.Max(0, viewObjectIndex), (datasource.Count - 1));
                    var updatedRowHandle = gridView.GetRowHandle(updatedItemIndex);
                    updatedItem = gridView.GetRow(updatedRowHandle) as ServerItemViewObject;
                }

                RefreshGridView(updatedItem, updatedItem);
            }
        }

        private void SwitchFavoriteOfMenuRow(object sender, EventArgs e)
        {
            SwitchFavorite((int)((DXMenuItem)sender).Tag);
        }

        private void SwitchFavoriteOfFocusedRow()
        {
            SwitchFavorite(gridView.FocusedRowHandle);
        }

        private void SwitchFavorite(int rowHandle)
        {
            // Group rows and invalid handles give no view object, so the method does nothing for
            // them.
            ServerItemViewObject viewObject = gridView.GetRow(rowHandle) as ServerItemViewObject;
            if (viewObject == null)
                return;

            ServerItemViewObject focusedViewObject = gridView.GetRow(gridView.FocusedRowHandle) as ServerItemViewObject;

            // A favourite whose LastConnectionTime is long.MinValue is dropped from the list
            // entirely instead of being unpinned. Focus is cleared if it pointed at that row, and
            // a null row skips the scroll step in RefreshGridView.
            if (viewObject.Favorite && viewObject.LastConnectionTime == long.MinValue) // un-saved favorite server
            {
                datasource.Remove(viewObject);
                if (focusedViewObject == viewObject)
                    focusedViewObject = null;
                viewObject = null;
            }
            else // favorite server
            {
                viewObject.Favorite = !viewObject.Favorite;
            }

            // Re-sorting moves a toggled entry between the favorite and recent groups before the
            // grid is refreshed and the list saved.
            SortItems();
            RefreshGridView(viewObject, focusedViewObject);
            SaveItemsToRegistry();

            if (FavoritesChanged != null)
                FavoritesChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Both the favorite and the not-favorite button editors call this handler, and it acts on
        /// the focused row.
        /// </summary>
        private void repositoryItemButtonEdit1_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            SwitchFavoriteOfFocusedRow();
        }

        /// <summary>
        /// Picks the editor per row so that the favorite column shows the star icon for pinned rows
        /// and the plain symbol for the rest.
        /// </summary>
        private void gridView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            if (e.Column != colFavorite)
                return;

            ServerItemViewObject viewObject =gridView.GetRow(e.RowHandle) as ServerItemViewObject;
            if (viewObject == null)
                return;

            if (viewObject.Favorite)
                e.RepositoryItem = this.repositoryItemButtonEditFavorite;
            else
                e.RepositoryItem = this.repositoryItemButtonEditNotFavorite;
        }

        private void gridView_MouseDown(object sender, MouseEventArgs e)
        {
            Point p = gridControl.PointToClient(Control.MousePosition);
            GridHitInfo hitInfo = gridView.CalcHitInfo(gridControl.PointToClient(Control.MousePosition));

            // A click on a favorite cell toggles that row at once, and Handled stops the grid from
            // also processing the press.
            if (hitInfo.InRowCell && hitInfo.Column == colFavorite)
            {
                SwitchFavorite(hitInfo.RowHandle);
                ((e as DXMouseEventArgs).Handled) = true;
                return;
            }

            // A right click below the last row builds a fresh menu that disposes itself and clears
            // this field when it closes.
            if (hitInfo.HitTest == GridHitTest.EmptyRow && e.Button == MouseButtons.Right)
            {
                contextMenu = new GridViewMenu(gridView);
                contextMenu.CloseUp += (s, t) =>
                {
                    contextMenu.Dispose();
                    contextMenu = null;
                };

                ShowContextMenu(hitInfo, contextMenu, p);
            }
        }

        GridViewMenu contextMenu;

        private void gridView_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            if (e.Menu != null)
            {
                ShowContextMenu(e.HitInfo, e.Menu, e.Point);
            }
        }

        private void ShowContextMenu(GridHitInfo hitInfo, GridViewMenu menu, System.Drawing.Point p)
        {
            bool bAssumeBlankPopUpMenu = false;
            // Empty space and the recent group row only offer removing all recent servers; the
            // favorite group row offers nothing.
            if (hitInfo.HitTest == GridHitTest.EmptyRow)
            {
                bAssumeBlankPopUpMenu = true;
            }
            else if (hitInfo.InGroupRow)
            {
                object tag = gridView.GetGroupRowValue(hitInfo.RowHandle);
                if (tag is int && (int)tag == ServerItemViewObject.RecentServer)
                {
                    bAssumeBlankPopUpMenu = true;
                }
            }
            else if (hitInfo.InDataRow)
            {
                ServerItemViewObject viewObject = gridView.GetRow(hitInfo.RowHandle) as ServerItemViewObject;
                if (viewObject != null)
                {
                    // A pinned row only offers unpinning; a recent row offers pinning, removing
                    // itself and removing all recent servers.
                    if (viewObject.Favorite)
                    {
                        DXMenuItem favoriteMenuItem = new DXMenuItem(Resources.RemoveServerToFavorites, SwitchFavoriteOfMenuRow, qualelia.Icons.Gui.All.Images.Symbol(16)) { Tag = hitInfo.RowHandle };
                        menu.Items.Add(favoriteMenuItem);
                    }
                    else
                    {
                        DXMenuItem favoriteMenuItem = new DXMenuItem(Resources.AddServerToFavorites, SwitchFavoriteOfMenuRow, qualelia.Icons.Gui.All.Images.StarOrange(16)) { Tag = hitInfo.RowHandle };
                        menu.Items.Add(favoriteMenuItem);

                        DXMenuItem removeMenuItem = new DXMenuItem(Resources.RemoveRecentServer, RemoveMenuRow, qualelia.Icons.Gui.Standard.Images.Delete(16)) { Tag = hitInfo.RowHandle };
                        menu.Items.Add(removeMenuItem);
                        bAssumeBlankPopUpMenu = true;
                    }
                }
            }

            if (bAssumeBlankPopUpMenu)
            {
                // The remove-all item is added only when at least one entry is not pinned.
                if (datasource.Any(x => !x.Favorite))
                {
                    DXMenuItem removeRecentMenuItem = new DXMenuItem(Resources.RemoveAllRecentServers, RemoveAllRecentServers, qualelia.Icons.Gui.Standard.Images.Delete(16));
                    menu.Items.Add(removeRecentMenuItem);
                }
            }

            // A menu with no items is not shown, for example on the favorite group row.
            if(menu.Items.Count>0)
                menu.Show(p);
        }

        /// <summary>
        /// The grid's own focused row appearance is turned off in the designer settings, so the
        /// focused row is painted here with the system highlight colors.
        /// </summary>
        private void gridView_RowStyle(object sender, RowStyleEventArgs e)
        {
            if(gridView.FocusedRowHandle == e.RowHandle)
            {
                e.Appearance.BackColor = System.Drawing.SystemColors.Highlight;
                e.Appearance.ForeColor = System.Drawing.SystemColors.HighlightText;
            }
        }

        #region Component designer

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Grouped by colGroup with a single group level; it has no indicator, no group panel and
        /// no column menus.
        /// </summary>
        private DevExpress.XtraGrid.Views.Grid.GridView gridView;
        private GridColumn colServerAndPort;
        private DevExpress.XtraGrid.GridControl gridControl;
        private GridColumn colGroup;
        /// <summary>
        /// Has no field name; its cells only host the favorite button editors chosen in
        /// gridView_CustomRowCellEdit.
        /// </summary>
        private GridColumn colFavorite;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit repositoryItemButtonEditFavorite;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit repositoryItemButtonEditNotFavorite;
        private GridColumn colLastConnection;
        private DevExpress.XtraEditors.Repository.RepositoryItemDateEdit repositoryItemDateEdit1;
        private GridColumn colAlias;

        /// <summary>
        /// Releases the designer components; the tooltip manager is released separately by the
        /// Disposed handler set up in the constructor.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlServerRegistryList));
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colServerAndPort = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colAlias = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colGroup = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colLastConnection = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemDateEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            this.colFavorite = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemButtonEditFavorite = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.gridControl = new DevExpress.XtraGrid.GridControl();
            this.repositoryItemButtonEditNotFavorite = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEditFavorite)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEditNotFavorite)).BeginInit();
            this.SuspendLayout();
            // 
            // gridView
            // 
            this.gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colServerAndPort,
            this.colAlias,
            this.colGroup,
            this.colLastConnection,
            this.colFavorite});
            this.gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gridView.GridControl = this.gridControl;
            this.gridView.GroupCount = 1;
            resources.ApplyResources(this.gridView, "gridView");
            this.gridView.Name = "gridView";
            this.gridView.OptionsBehavior.AutoPopulateColumns = false;
            this.gridView.OptionsCustomization.AllowColumnMoving = false;
            this.gridView.OptionsCustomization.AllowGroup = false;
            this.gridView.OptionsDetail.AllowZoomDetail = false;
            this.gridView.OptionsDetail.EnableMasterViewMode = false;
            this.gridView.OptionsDetail.ShowDetailTabs = false;
            this.gridView.OptionsDetail.SmartDetailExpand = false;
            this.gridView.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gridView.OptionsFilter.AllowFilterEditor = false;
            this.gridView.OptionsFilter.AllowMRUFilterList = false;
            this.gridView.OptionsFilter.ShowCustomFunctions = DevExpress.Utils.DefaultBoolean.False;
            this.gridView.OptionsMenu.EnableColumnMenu = false;
            this.gridView.OptionsMenu.EnableFooterMenu = false;
            this.gridView.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.gridView.OptionsSelection.EnableAppearanceHideSelection = false;
            this.gridView.OptionsSelection.UseIndicatorForSelection = false;
            this.gridView.OptionsView.ShowAutoFilterRow = true;
            this.gridView.OptionsView.ShowDetailButtons = false;
            this.gridView.OptionsView.ShowGroupPanel = false;
            this.gridView.OptionsView.ShowIndicator = false;
            this.gridView.OptionsView.ShowPreviewRowLines = DevExpress.Utils.DefaultBoolean.False;
            this.gridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colGroup, DevExpress.Data.ColumnSortOrder.Ascending)});
            this.gridView.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.gridView_RowStyle);
            this.gridView.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.gridView_CustomRowCellEdit);
            this.gridView.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(this.gridView_PopupMenuShowing);
            this.gridView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gridView_MouseDown);
            this.gridView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.gridView_MouseUp);
            this.gridView.DoubleClick += new System.EventHandler(this.gridView_DoubleClick);
            // 
            // colServerAndPort
            // 
            resources.ApplyResources(this.colServerAndPort, "colServerAndPort");
            this.colServerAndPort.FieldName = "ServerAndPort";
            this.colServerAndPort.Name = "colServerAndPort";
            this.colServerAndPort.OptionsColumn.AllowEdit = false;
            this.colServerAndPort.OptionsColumn.AllowFocus = false;
            this.colServerAndPort.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.True;
            this.colServerAndPort.OptionsColumn.ReadOnly = true;
            // 
            // colAlias
            // 
            resources.ApplyResources(this.colAlias, "colAlias");
            this.colAlias.FieldName = "Alias";
            this.colAlias.Name = "colAlias";
            this.colAlias.OptionsColumn.AllowEdit = false;
            this.colAlias.OptionsColumn.AllowFocus = false;
            this.colAlias.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.True;
            this.colAlias.OptionsColumn.ReadOnly = true;
            // 
            // colGroup
            // 
            this.colGroup.FieldName = "TypeText";
            this.colGroup.FieldNameSortGroup = "Type";
            this.colGroup.Name = "colGroup";
            this.colGroup.OptionsColumn.AllowEdit = false;
            this.colGroup.OptionsFilter.AllowFilter = false;
            // 
            // colLastConnection
            // 
            resources.ApplyResources(this.colLastConnection, "colLastConnection");
            this.colLastConnection.ColumnEdit = this.repositoryItemDateEdit1;
            this.colLastConnection.FieldName = "LastConnection";
            this.colLastConnection.Name = "colLastConnection";
            this.colLastConnection.OptionsColumn.AllowEdit = false;
            this.colLastConnection.OptionsColumn.AllowFocus = false;
            this.colLastConnection.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.True;
            this.colLastConnection.OptionsColumn.ReadOnly = true;
            // 
            // repositoryItemDateEdit1
            // 
            resources.ApplyResources(this.repositoryItemDateEdit1, "repositoryItemDateEdit1");
            this.repositoryItemDateEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemDateEdit1.Buttons"))))});
            this.repositoryItemDateEdit1.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemDateEdit1.CalendarTimeProperties.Buttons"))))});
            this.repositoryItemDateEdit1.Name = "repositoryItemDateEdit1";
            // 
            // colFavorite
            // 
            this.colFavorite.ColumnEdit = this.repositoryItemButtonEditFavorite;
            this.colFavorite.Name = "colFavorite";
            this.colFavorite.OptionsFilter.AllowAutoFilter = false;
            this.colFavorite.OptionsFilter.AllowFilter = false;
            resources.ApplyResources(this.colFavorite, "colFavorite");
            // 
            // repositoryItemButtonEditFavorite
            // 
            resources.ApplyResources(this.repositoryItemButtonEditFavorite, "repositoryItemButtonEditFavorite");
            this.repositoryItemButtonEditFavorite.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemButtonEditFavorite.Buttons"))), resources.GetString("repositoryItemButtonEditFavorite.Buttons1"), ((int)(resources.GetObject("repositoryItemButtonEditFavorite.Buttons2"))), ((bool)(resources.GetObject("repositoryItemButtonEditFavorite.Buttons3"))), ((bool)(resources.GetObject("repositoryItemButtonEditFavorite.Buttons4"))), ((bool)(resources.GetObject("repositoryItemButtonEditFavorite.Buttons5"))), editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, resources.GetString("repositoryItemButtonEditFavorite.Buttons6"), resources.GetObject("repositoryItemButtonEditFavorite.Buttons7"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("repositoryItemButtonEditFavorite.Buttons8"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("repositoryItemButtonEditFavorite.Buttons9"))))});
            this.repositoryItemButtonEditFavorite.ButtonsStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.repositoryItemButtonEditFavorite.Name = "repositoryItemButtonEditFavorite";
            this.repositoryItemButtonEditFavorite.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.repositoryItemButtonEditFavorite.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.repositoryItemButtonEdit1_ButtonClick);
            // 
            // gridControl
            // 
            resources.ApplyResources(this.gridControl, "gridControl");
            this.gridControl.MainView = this.gridView;
            this.gridControl.Name = "gridControl";
            this.gridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemButtonEditFavorite,
            this.repositoryItemButtonEditNotFavorite,
            this.repositoryItemDateEdit1});
            this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});
            // 
            // repositoryItemButtonEditNotFavorite
            // 
            resources.ApplyResources(this.repositoryItemButtonEditNotFavorite, "repositoryItemButtonEditNotFavorite");
            this.repositoryItemButtonEditNotFavorite.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemButtonEditNotFavorite.Buttons"))))});
            this.repositoryItemButtonEditNotFavorite.ButtonsStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.repositoryItemButtonEditNotFavorite.Name = "repositoryItemButtonEditNotFavorite";
            this.repositoryItemButtonEditNotFavorite.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.repositoryItemButtonEditNotFavorite.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.repositoryItemButtonEdit1_ButtonClick);
            // 
            // ControlServerRegistryList
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gridControl);
            this.Name = "ControlServerRegistryList";
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEditFavorite)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEditNotFavorite)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
        #endregion

    }
}
