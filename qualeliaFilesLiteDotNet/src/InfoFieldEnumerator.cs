/*
 * Enumerators and a read-only string collection over info fields that live in a CHeader reached
 * through a raw pointer. Each enumerator starts at index -1, and MoveNext pre-increments it and
 * compares it with InfoFieldCount, which is read from the header on every call rather than cached.
 * The collection passes its pointer and flag to a new enumerator on each GetEnumerator call, and
 * it rejects every change. GC.KeepAlive(this) after each pointer read keeps the object reachable
 * until that read has finished.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace qualelia.qualeliaFilesLiteDotNet
{
    unsafe partial class InfoFieldEnumerator : IEnumerator<KeyValuePair<String, String>>
    {
        /// <summary>
        /// -1 means positioned before the first field, so the first MoveNext moves to index 0.
        /// </summary>
        private Int32 index;
        private CHeader* m_header;

        internal InfoFieldEnumerator(CHeader* header)
        {
            index = -1;
            m_header = header;
        }

        #region IEnumerator<KeyValuePair<string,string>> Members

        public virtual Boolean MoveNext()
        {
            // With InfoFieldCount 3, successive calls give index 0, 1 and 2 (true) and then 3
            // (false). With a count of 0, the first call already returns false.
            bool res = (++index < m_header->InfoFieldCount);
            GC.KeepAlive(this);
            return res;
        }

        public virtual void Reset()
        {
            // Restores the start position, so the next MoveNext begins again at the first field.
            index = -1;
        }

        #endregion
        #region IDisposable-Members
        /// <summary>
        /// Holds nothing to release; the header pointer is left untouched.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            // let garbage collector ignore it:
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }


        #endregion
    }

    unsafe partial class InfoFieldKeyOrValueEnumerator : IEnumerator<String>
    {
        private Int32 index;
        /// <summary>
        /// Taken unchanged from the collection that creates this enumerator.
        /// </summary>
        private Boolean m_bDoKeys;
        private CHeader* m_header;

        internal InfoFieldKeyOrValueEnumerator(CHeader* header, Boolean bDoKeys)
        {
            index = -1;
            m_bDoKeys = bDoKeys;
            m_header = header;
        }

        #region IEnumerator<string> Members

        public virtual Boolean MoveNext()
        {
            bool res = (++index < m_header->InfoFieldCount);
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// The non-generic Current forwards to the typed Current.
        /// </summary>
        Object IEnumerator.Current 
        {
            get { return this.Current; }
        }

        public virtual void Reset()
        {
            index = -1;
        }

        #endregion
        #region IDisposable-Members
        protected virtual void Dispose(Boolean disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            // let garbage collector ignore it:
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }


        #endregion
    }

    unsafe partial class InfoFieldKeyOrValueCollection : ICollection<String>
    {
        private Boolean m_bDoKeys;
        private CHeader* m_header;

        internal InfoFieldKeyOrValueCollection(CHeader* header, Boolean doKeys)
        {
            m_bDoKeys = doKeys;
            m_header = header;
        }

        #region ICollection<T>-Members

        /// <summary>
        /// Add, Remove and Clear all throw, which matches IsReadOnly returning true.
        /// </summary>
        public virtual void Add(String item)
        {
            throw new NotSupportedException("Not supported because this would require modifying parent infofield collection");
        }

        public virtual Boolean Remove(String item)
        {
            throw new NotSupportedException("Not supported because this would require modifying parent infofield collection");
        }

        public virtual void Clear()
        {
            throw new NotSupportedException("Not supported because this would require modifying parent infofield collection");
        }

        public virtual Boolean IsReadOnly
        {
            get { return true; }
        }

        public virtual Int32 Count
        {
            // Uses the same live bound as MoveNext, so on an unchanged header a fresh enumerator
            // returns true exactly Count times.
            get { Int32 res = m_header->InfoFieldCount; GC.KeepAlive(this); return res; }
        }

        #endregion

        #region IEnumerable<T>-Members
        // methods required as IEnumerable<T> implementors
        public virtual global::System.Collections.Generic.IEnumerator<String> GetEnumerator()
        {
            // A new enumerator on each call means separate enumerations never share a position.
            return new InfoFieldKeyOrValueEnumerator(m_header, m_bDoKeys);
        }

        // IEnumerable<T> derives from IEnumerable
        public virtual IEnumerator EnumeratorNonGeneric()
        {
            return new InfoFieldKeyOrValueEnumerator(m_header, m_bDoKeys);
        }

        #endregion

        #region IEnumerable-Members

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            // The explicit non-generic interface method routes through EnumeratorNonGeneric.
            return this.EnumeratorNonGeneric();
        }

        #endregion
    }
}
