/*
 * Base for the chunk types. It holds the time-ordered slices of one signal, the sample timebase,
 * and sliceCount, the number of slices in the current pass as set by a subclass's RemoveSlices;
 * sliceLock guards changes to the list.
 */
using System;
using System.Collections.Generic;

namespace qualelia.FFT.Managed
{
    #region base class
    internal class SignalChunk
    {
        protected Int32 timebase;        
        protected List<SignalSlice> slices;
        protected Int32 sliceCount = 0;
        protected object sliceLock = new object();

        public SignalChunk(Int32 timebase)
        {
            this.timebase = timebase;
            slices = new List<SignalSlice>();
        }

        #region Add/Remove
        public virtual void Add(SignalSlice slice)
        {
        }
        protected virtual void RemoveSlices()
        { }
        #endregion

        #region Clear
        public virtual void Clear()
        {
            lock (sliceLock)
            {
                sliceCount = 0;
                slices.Clear();
            }
        }
        #endregion
    }
    #endregion
}
