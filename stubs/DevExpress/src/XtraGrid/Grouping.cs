// Stands in for the grouping of DevExpress.XtraGrid.Views.Grid.GridView (DevExpress WinForms): group rows with negative handles
// (-1, -2, ... in display order) over the sorted rows, groups ordered by value or by a group summary (GroupSummarySortInfo),
// group summaries, expanded/collapsed state kept by group value, and the rows shown (group rows and the rows of expanded groups).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Base
{
    public abstract partial class ColumnView
    {
        internal sealed class GroupRow
        {
            public int Handle, Level, Parent, First, Count;
            public GridColumn Column;
            public object Value;
            public string Key;
            public readonly List<int> Groups = new List<int>(); // child group handles (all but the last level)
            public IEnumerable<int> Children => Groups.Count > 0 ? Groups : Enumerable.Range(First, Count);
        }

        internal readonly List<GroupRow> groupRows = new List<GroupRow>();
        readonly HashSet<string> expandedGroups = new HashSet<string>();
        int[] parentOfData = new int[0];
        List<int> shown; // row handles in display order while grouped; null when not grouped

        internal virtual List<GridColumn> GroupingColumns => new List<GridColumn>();
        internal virtual GroupSummarySortInfo GroupSortFor(GridColumn column) => null;
        internal virtual void OnGroupsBuilt() { }

        internal void EnsureRowsBuilt() => EnsureRows();
        internal GroupRow GetGroup(int handle) => handle < 0 && handle >= -groupRows.Count ? groupRows[-handle - 1] : null;
        internal int GroupParent(int handle) => handle >= 0 && handle < parentOfData.Length ? parentOfData[handle] : GetGroup(handle)?.Parent ?? GridControl.InvalidRowHandle;
        internal bool IsGroupExpanded(int handle) { var g = GetGroup(handle); return g != null && expandedGroups.Contains(g.Key); }

        /// <summary>Splits the sorted list rows into groups (one level per grouped column) and returns the rows in group order.</summary>
        List<int> BuildGroups(List<int> sorted)
        {
            groupRows.Clear();
            var columns = GroupingColumns;
            if (columns.Count == 0) { parentOfData = new int[0]; return sorted; }
            var output = new List<int>(sorted.Count);
            var parents = new List<int>(sorted.Count);
            Group(sorted, 0, null, columns, output, parents);
            parentOfData = parents.ToArray();
            return output;
        }

        void Group(List<int> items, int level, GroupRow parent, List<GridColumn> columns, List<int> output, List<int> parents)
        {
            var column = columns[level];
            var runs = new List<List<int>>();
            foreach (int li in items)
                if (runs.Count > 0 && CompareRows(column, runs[runs.Count - 1][0], li, ColumnSortOrder.Ascending) == 0) runs[runs.Count - 1].Add(li);
                else runs.Add(new List<int> { li });
            var sortInfo = GroupSortFor(column);
            if (sortInfo != null)
            {
                var cmp = Comparer<object>.Create(CriteriaOperator.Compare);
                runs = (sortInfo.SortOrder == ColumnSortOrder.Descending ? runs.OrderByDescending(r => SummaryValue(sortInfo.SummaryItem, r), cmp) : runs.OrderBy(r => SummaryValue(sortInfo.SummaryItem, r), cmp)).ToList();
            }
            foreach (var run in runs)
            {
                var g = new GroupRow { Handle = -(groupRows.Count + 1), Level = level, Parent = parent?.Handle ?? GridControl.InvalidRowHandle, Column = column, Value = GetListValue(run[0], column), First = output.Count };
                g.Key = (parent?.Key ?? "") + "\u0001" + column.FieldName + "=" + Convert.ToString(g.Value, CultureInfo.InvariantCulture);
                groupRows.Add(g);
                parent?.Groups.Add(g.Handle);
                if (level + 1 < columns.Count) Group(run, level + 1, g, columns, output, parents);
                else foreach (int li in run) { output.Add(li); parents.Add(g.Handle); }
                g.Count = output.Count - g.First;
            }
        }

        /// <summary>The value of a summary (Count, Min, Max, Sum, Average) over some list rows.</summary>
        internal object SummaryValue(GridSummaryItem item, IEnumerable<int> listIndexes)
        {
            var values = listIndexes.Select(i => GetListValue(i, item.FieldName ?? "")).Where(v => v != null && v != DBNull.Value).ToList();
            try
            {
                switch (item.SummaryType)
                {
                    case SummaryItemType.Count: return listIndexes.Count();
                    case SummaryItemType.Min: return values.Count == 0 ? null : values.Aggregate((a, b) => CriteriaOperator.Compare(a, b) <= 0 ? a : b);
                    case SummaryItemType.Max: return values.Count == 0 ? null : values.Aggregate((a, b) => CriteriaOperator.Compare(a, b) >= 0 ? a : b);
                    case SummaryItemType.Sum: return values.Sum(v => Convert.ToDecimal(v, CultureInfo.InvariantCulture));
                    case SummaryItemType.Average: return values.Count == 0 ? null : (object)values.Average(v => Convert.ToDecimal(v, CultureInfo.InvariantCulture));
                    default: return null;
                }
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException) { return null; }
        }

        internal IEnumerable<int> GroupListIndexes(GroupRow g) => Enumerable.Range(g.First, g.Count).Select(h => rows[h]);

        /// <summary>Lists the rows shown: every top group row, and below an expanded group its child groups or data rows.</summary>
        void BuildShown()
        {
            if (groupRows.Count == 0) { shown = null; return; }
            shown = new List<int>();
            foreach (var g in groupRows) if (g.Level == 0) AddShown(g);
        }

        void AddShown(GroupRow g)
        {
            shown.Add(g.Handle);
            if (expandedGroups.Contains(g.Key)) foreach (int h in g.Children) if (h < 0) AddShown(GetGroup(h)); else shown.Add(h);
        }

        /// <summary>Expands or collapses groups (all when group is null) and moves the focus out of a hidden group.</summary>
        internal void SetGroupsExpanded(GroupRow group, bool expanded, bool recursive)
        {
            foreach (var g in group == null ? groupRows : recursive ? groupRows.Where(x => x == group || IsWithin(x, group)) : new[] { group }.AsEnumerable())
                if (expanded) expandedGroups.Add(g.Key); else expandedGroups.Remove(g.Key);
            if (group == null && !expanded) expandedGroups.Clear();
            BuildShown();
            GridControl?.Display?.SyncRows();
            int f = focusedRowHandle;
            while (shown != null && f != GridControl.InvalidRowHandle && f != GridControl.AutoFilterRowHandle && f != GridControl.NewItemRowHandle && !shown.Contains(f)) f = GroupParent(f);
            if (f != focusedRowHandle && f != GridControl.InvalidRowHandle) SetFocusedRowHandleCore(f, false);
            else GridControl?.Display?.SyncFocus();
        }

        bool IsWithin(GroupRow g, GroupRow ancestor)
        {
            for (var p = GetGroup(g.Parent); p != null; p = GetGroup(p.Parent)) if (p == ancestor) return true;
            return false;
        }

        /// <summary>The group row text: "Caption: value" and the group summaries in brackets.</summary>
        internal string GetGroupText(GroupRow g)
        {
            string value = g.Column.GroupFormat.FormatType != DevExpress.Utils.FormatType.None && !string.IsNullOrEmpty(g.Column.GroupFormat.FormatString)
                ? g.Column.GroupFormat.GetDisplayText(g.Value) : GetListDisplayText(rows[g.First], g.Column, g.Value);
            string text = g.Column.GetTextCaption() + ": " + value;
            var summaries = GroupSummaryItems.Where(i => i.SummaryType != SummaryItemType.None && i.SummaryType != SummaryItemType.Custom).Select(i => SummaryText(i, SummaryValue(i, GroupListIndexes(g)))).ToList();
            return summaries.Count == 0 ? text : text + " (" + string.Join(", ", summaries) + ")";
        }

        internal virtual IEnumerable<GridSummaryItem> GroupSummaryItems => Enumerable.Empty<GridSummaryItem>();

        string SummaryText(GridSummaryItem item, object value)
        {
            if (!string.IsNullOrEmpty(item.DisplayFormat)) return string.Format(item.DisplayFormat, value);
            var column = Columns.ColumnByFieldName(item.FieldName ?? "");
            string v = item.SummaryType == SummaryItemType.Count || column == null || value == null ? Convert.ToString(value) : GetListDisplayText(-1, column, value);
            return (item.SummaryType == SummaryItemType.Average ? "AVG" : item.SummaryType.ToString().ToUpperInvariant()) + "=" + v;
        }
    }
}
