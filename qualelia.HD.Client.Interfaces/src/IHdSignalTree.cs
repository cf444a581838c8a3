/*
 * Declares the signal tree view contract. It has display and filter properties (mode, context and
 * aggregate options, logical, write-status, store-name, store-type, location and id filters), each
 * with a matching change event. It also covers selection and check-state operations by signal id,
 * expand state, custom root nodes, and drag, double-click and selection events. Node content is
 * supplied through UpdateNodes, which takes a list of reader stores and a connection flag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

using qualelia.HD.Common;

namespace qualelia.HD.Client.Interfaces
{
    public interface IHdSignalTree
    {

        /// <summary>
        /// Declared as a pair with EndStateChange so that callers can bracket several property
        /// changes.
        /// </summary>
        void BeginStateChange();

        void EndStateChange();

        HdTreeMode Mode { get; set; }

        event EventHandler ModeChanged;

        HdTreeContextOptions ContextOptions { get; set; }

        HdTreeAggregateOptions AggregateOptions { get; set; }
        
        HdTreeLogicalFilter LogicalFilter { get; set; }

        HdTreeWriteFilter WriteStatusFilter { get; set; }

        /// <summary>
        /// This has only a getter, unlike WriteStatusFilter, so it can only be read.
        /// </summary>
        string WriteStatusFilterText { get; }

        event EventHandler WriteStatusFilterChanged;

        List<string> StoreNameFilters { get; set; }

        HdTreeTypeFilter StoreTypeFilter { get; set; }

        string LocationNameFilter { get; set; }

        bool AttachedSignalFilter { get; set; }

        HashSet<string> SignalIdFilter { get; set; }

        bool ShowAttachments { get; set; }

        bool AllowDrag { get; set; }

        bool MultiSelect { get; set; }

        bool ShowCheckboxes { get; set; }

        bool ShowAsterisks { get; set; }

        bool ShowBackupDates { get; set; }

        string SelectedSignalId { get; set; }

        /// <summary>
        /// maxDepth defaults to -1 when it is omitted.
        /// </summary>
        void ExpandAll(int maxDepth = -1);

        void CollapseAll();

        string[] GetSelectedSignalIds();

        void SelectSignalIds(string[] ids);

        string[] GetCheckedSignalIds();

        /// <summary>
        /// This overload takes a root id and a flag for reducing checked items into folders.
        /// </summary>
        string[] GetCheckedSignalIds(string rootHdId, bool reduceIntoFolders);

        bool IsPathVisible(string path);

        bool IsAllChecked();

        void CheckAll();

        bool AutoCheck { get; set; }

        Font Font { get; set; }

        void UncheckAll();

        void UpdateInfoFieldFilter(IList<InfoFieldFilter> values);

        /// <summary>
        /// reset defaults to true when it is omitted.
        /// </summary>
        void CheckSignalIds(IEnumerable<string> ids, bool reset = true);

        void SetComparer(IComparer<HdReaderSignal> comparer);


        /// <summary>
        /// Adds a node at the root level.
        /// </summary>
        string AddCustomNode(string text, Image image);

        void ClearCustomNodes();

        event Action<string> SignalSelected;

        event Action SelectionChanged;

        event Action CheckedChanged;

        event Action<string> DoubleClick;

        event Action<Bitmap, List<string>> Drag;

        void UpdateNameMode();

        void UpdateLocalization();

        void RefreshSearch();

        void EnsureAllCheckedNodesAreDisplayed();

        void UpdateSearchOptions();

        event Action ExpandStateChanged;

        List<string> GetExpandedNodes();

        void SetExpandedNodes(List<string> expandedFolders);

        void SetTabMode(HdSignalTreeTab newTab);

        event EventHandler OnTreeUpdated;

        bool ContainsEmptyNode();

        /// <summary>
        /// Takes the stores, whether the client is connected, and a flag for external nodes.
        /// </summary>
        void UpdateNodes(List<HdReaderStore> stores, bool isConnected, bool externalNodes);
    }
}
