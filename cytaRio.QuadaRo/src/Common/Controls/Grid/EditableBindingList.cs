using System;
using System.ComponentModel;
using System.Linq;

namespace cytaRio.QuadaRo.Common.Controls.Grid
{
    /// <summary>
    /// Class for customizing the behaviour of the <see cref="BindingList{T}"/> in GridControl
    /// - enables buttons to move items up or down the list of bounded to a <see cref="System.Windows.Forms.BindingSource"/>
    /// - adds new rows in grid view when new item is added to list - removes rows when items are removed
    /// - makes the automatic ordering of the grid view columns the same as the list
    /// </summary>
    public class EditableBindingList<T> : BindingList<T>, ITypedList
    {
        #region constructors
        public EditableBindingList()
        {
            // New rows come from AddNew. For BindingList, this needs a parameterless constructor
            // of T or an AddingNew handler.
            AllowNew = true;
        }
        #endregion

        #region Swap and Move
        void Swap(int index1, int index2)
        {
            T tmp = this[index1];
            this[index1] = this[index2];
            this[index2] = tmp;
        }

        /// <summary>
        /// Moves selected items in list up
        /// </summary>
        public bool MoveUp(int[] indexes)
        {
            // check if first Item is at the top of the list; list is reordered
            if (indexes.Length == 0 || indexes[0] == 0)
                return false;

            // indexes must be distinct and ascending, because only the first one is range-checked.
            // Ascending order moves a block such as {2,3} up as a unit: swap(1,2), then swap(2,3).
            // Events stay off during the swaps and are only restored afterward. A single reset then
            // tells bound controls about the new order.
            bool activeValue = this.RaiseListChangedEvents;
            this.RaiseListChangedEvents = false;
            foreach (int i in indexes)
                Swap(i - 1, i);
            this.RaiseListChangedEvents = activeValue;
            this.ResetBindings();

            return true;
        }

        /// <summary>
        /// Moves selected items in list down
        /// </summary>
        public bool MoveDown(int[] indexes)
        {
            // check if last item is at the bottom of the list; list is reordered
            if (indexes.Length == 0 || indexes[indexes.Length - 1] >= this.Count - 1)
                return false;

            bool activeValue = this.RaiseListChangedEvents;
            this.RaiseListChangedEvents = false;
            // Highest index first, so {2,3} becomes swap(3,4), then swap(2,3). The same ascending,
            // distinct precondition applies.
            foreach (int i in Enumerable.Reverse(indexes))
                Swap(i, i + 1);
            this.RaiseListChangedEvents = activeValue;
            this.ResetBindings();

            return true;
        }
        #endregion

        #region ITypedList implementation
        // needed to avoid wrongly ordered columns
        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            // Descriptors come from T itself, not from the items, so the columns are the same even
            // when the list is empty. listAccessors is ignored.
            return TypeDescriptor.GetProperties(typeof(T));
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return typeof(T).Name;
        }
        #endregion
    }
}
