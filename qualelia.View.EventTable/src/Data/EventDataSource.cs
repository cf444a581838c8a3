using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace qualelia.View.EventTable.Data
{
    /// <summary>
    /// The rows the grid shows: a list that tells the grid when rows were added, removed or
    /// reordered.
    /// </summary>
    public class EventDataSource<T> : List<T>, IBindingList
    {
        public EventDataSource() { }

        public EventDataSource(IEnumerable<T> items) : base(items) { }

        public event ListChangedEventHandler ListChanged;

        /// <summary>
        /// Adds the items (none for null).
        /// </summary>
        public new void AddRange(IEnumerable<T> items)
        {
            if (items == null)
                return;
            base.AddRange(items);
            OnReset();
        }

        /// <summary>
        /// Removes the items (none for null).
        /// </summary>
        public void RemoveRange(IEnumerable<T> items)
        {
            if (items == null)
                return;
            var remove = new HashSet<T>(items);
            if (RemoveAll(remove.Contains) > 0)
                OnReset();
        }

        public new void Clear()
        {
            base.Clear();
            OnReset();
        }

        public new void Sort()
        {
            base.Sort();
            OnReset();
        }

        public EventDataSource<T> Clone() => new EventDataSource<T>(this);

        private void OnReset() => ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, -1));

        bool IBindingList.AllowEdit => true;
        bool IBindingList.AllowNew => false;
        bool IBindingList.AllowRemove => false;
        bool IBindingList.SupportsChangeNotification => true;
        bool IBindingList.SupportsSearching => false;
        bool IBindingList.SupportsSorting => false;
        bool IBindingList.IsSorted => false;
        ListSortDirection IBindingList.SortDirection => ListSortDirection.Ascending;
        PropertyDescriptor IBindingList.SortProperty => null;
        object IBindingList.AddNew() => throw new NotSupportedException();
        void IBindingList.AddIndex(PropertyDescriptor property) { }
        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction) => throw new NotSupportedException();
        int IBindingList.Find(PropertyDescriptor property, object key) => throw new NotSupportedException();
        void IBindingList.RemoveIndex(PropertyDescriptor property) { }
        void IBindingList.RemoveSort() { }
    }
}
