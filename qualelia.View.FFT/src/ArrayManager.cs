/*
 * Keeps a pool of ReusableArray objects that all share one power-of-two length. The pool is split
 * between an available dictionary and a used dictionary, both keyed by array id. InitializeArrays
 * fills the pool, NewArray moves an entry from available to used, and FreeArray moves it back, so
 * a pooled id sits in exactly one of the two dictionaries at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace qualelia.View.FFT
{
    public class ArrayManager
    {
        #region Members
        private readonly Dictionary<int, ReusableArray> availableArrays;
        private readonly Dictionary<int, ReusableArray> usedArrays;
        
        private int arraySize; // This must be a power of 2 so that Fourier transformation works properly        
        /// <summary>
        /// Keeps counting across InitializeArrays calls, so ids from an earlier initialization are
        /// not handed out again after a reinitialization.
        /// </summary>
        private int nextArrayId;
        #endregion

        #region Constructor
        public ArrayManager ()
        {
            this.availableArrays = new Dictionary<int, ReusableArray> ();
            this.usedArrays = new Dictionary<int, ReusableArray> ();
            this.nextArrayId = 0;
        }
        #endregion

        #region Public members
        public int NrArrays
        {
            get
            {
                return availableArrays.Count + usedArrays.Count;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return NrArrays == 0;
            }
        }

        public void Dispose ()
        {            
            this.availableArrays.Clear ();
            this.usedArrays.Clear ();
        }

        /// <summary>
        /// Discards all pooled arrays, then creates nrArrays new ones whose length is nrValues
        /// rounded up to a power of two; for example nrArrays 3 and nrValues 600 give three arrays
        /// of length 1024 (log2 600 is about 9.23, ceiling 10).
        /// </summary>
        public void InitializeArrays (int nrArrays, int nrValues)
        {
            this.availableArrays.Clear ();
            this.usedArrays.Clear ();
            UpdateInternalArraySize (nrValues);            

            for (int i = 0; i < nrArrays; ++i)
            {
                this.availableArrays.Add (this.nextArrayId, new ReusableArray (this.nextArrayId, this.arraySize));
                nextArrayId++;
            }
        }

        /// <summary>
        /// This method takes the smallest power of 2 that is not smaller than the given number
        /// </summary>
        private void UpdateInternalArraySize (int minimumSize)
        {
            // Zero or negative sizes give arrays of length 0 instead of reaching Math.Log, which
            // has no finite value there.
            if (minimumSize <= 0)
            {
                this.arraySize = 0;
                return;
            }
            this.arraySize = (int) Math.Pow (2, Math.Ceiling (Math.Log (minimumSize, 2)));
        }

        public ReusableArray NewArray ()
        {                   
            // When the pool is empty, a fresh array with id -1 is returned untracked;
            // FreeArray(-1) finds nothing in usedArrays, so such an array never joins the pool.
            if (this.availableArrays.Count > 0)
            {
                var first = this.availableArrays.First();

                var returnValue = first.Value;
                this.usedArrays[first.Key] = returnValue;
                this.availableArrays.Remove(first.Key);
                return returnValue;
            }
            return new ReusableArray (-1, this.arraySize);                      
        }

        public void FreeArray (int arrayId)
        {
            ReusableArray array;
            if (this.usedArrays.TryGetValue(arrayId, out array))
            {
                this.usedArrays.Remove(arrayId);
                this.availableArrays.Add(arrayId, array);
            }
        }
        #endregion
    }
}
