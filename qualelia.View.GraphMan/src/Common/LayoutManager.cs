/*
 * Declares a three-valued ScientificMode and internal typed collection contracts for RECT values.
 * IRECTList adds indexed access and editing to IRECTCollection, and IRECTCollection hands out an
 * IRECTEnumerator whose MoveNext, Current and Reset members mirror those of the non-generic .NET
 * IEnumerator.
 */
using qualelia.Utility;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using System.Resources;

namespace qualelia.View.GraphMan.Common
{
    public enum ScientificMode
    { 
        Auto,
        Always,
        Never,
    }

    internal interface IRECTCollection
    {
        int Count { get; }
        bool IsSynchronized { get; }
        object SyncRoot { get; }
        /// <summary>
        /// Like ICollection.CopyTo, the second argument is the index in the destination array where
        /// copying starts.
        /// </summary>
        void CopyTo(qualelia.View.Utility.RECT[] array, int arrayIndex);
        IRECTEnumerator GetEnumerator();
    }

    internal interface IRECTEnumerator
    {
        qualelia.View.Utility.RECT Current { get; }

        bool MoveNext();
        void Reset();
    }

    internal interface IRECTList : IRECTCollection
    {
        bool IsFixedSize { get; }
        bool IsReadOnly { get; }
        qualelia.View.Utility.RECT this[int index] { get; set; }

        int Add(qualelia.View.Utility.RECT value);
        void Clear();
        bool Contains(qualelia.View.Utility.RECT value);
        int IndexOf(qualelia.View.Utility.RECT value);
        void Insert(int index, qualelia.View.Utility.RECT value);
        void Remove(qualelia.View.Utility.RECT value);
        void RemoveAt(int index);
    }
}
