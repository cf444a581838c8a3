/*
 * Wraps the incremental blob reading of a QualeliaFileChannelReader by binding delegates to three
 * of its non-public methods: initialize, read and stop. Set is called first; it initializes the
 * read for a data type and stores the returned clock count and range end. Read is then called
 * repeatedly, and Stop ends the read and resets the clock count. A clock count of zero marks the
 * reader as not initialized, and HasClockCount and Clock report this state.
 */
using qualelia.qualeliaFilesLiteDotNet;
using qualelia.Logging;
using System;
using System.Runtime.InteropServices;

namespace qualelia.HD.Client.Files
{
    class DatIncrementalBlobReader
    {
        ulong _clockcount;
        bool _eofChanged;
        int _iBlobCount;
        float _rangeEnd;
        float _rangeStart;
        HD.Common.DataTypeX _type;
        long _fileEofTicks100ns;
        readonly InitIBR_Invoker _init;
        readonly IbrInvoker _read;
        readonly StopIBR_Invoker _stop;

        public DatIncrementalBlobReader(QualeliaFileChannelReader ifr)
        {
            _clockcount = 0;
            _fileEofTicks100ns = 0;

            _rangeEnd = float.NaN;
            _rangeStart = float.NaN;

            _type = HD.Common.DataTypeX.EquiTime;
            _iBlobCount = DatFileWriter.BlobSize;

            if (ifr != null)
            {
                // CreateDelegate throws if a method is not found or if its signature does not
                // match the delegates declared at the end of this class, so a renamed or changed
                // method fails here, at construction.
                const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;

                // the this-pointer from the managed code is added automatically by Delegate.CreateDelegate
                // the argument types must exactly match with the InitIncrementalBlobRead method in C# and QualeliaFilesReaderDNet.h

                _init = Delegate.CreateDelegate(typeof(InitIBR_Invoker), ifr, ifr.GetType().GetMethod("InitIncrementalBlobRead", flags)) as InitIBR_Invoker;
                _read = Delegate.CreateDelegate(typeof(IbrInvoker), ifr, ifr.GetType().GetMethod("IncrementalBlobRead", flags)) as IbrInvoker;
                _stop = Delegate.CreateDelegate(typeof(StopIBR_Invoker), ifr, ifr.GetType().GetMethod("StopIncrementalBlobRead", flags)) as StopIBR_Invoker;
            }
        }

        #region Auxiliary methods
        public bool HasClockCount()
        {
            return (_clockcount != 0);
        }

        public bool HasFileEofChanged()
        {
            return _eofChanged;
        }

        public ulong Clock
        {
            get
            {
                if (_clockcount != 0)
                    return _clockcount;

                // While no read is initialized, this returns ulong.MaxValue instead of zero.
                return ulong.MaxValue;
            }
        }

        public long RangeEnd
        {
            get
            {
                // Converts the range end reported by the init call. Time data goes from seconds to
                // 100 ns ticks (2.5 s gives 25,000,000), length data goes from metres to
                // millimetres (1.5 m gives 1500), and any other type yields 0.
                if (_type == HD.Common.DataTypeX.EquiTime)
                    return (Int64)(_rangeEnd * TimeSpan.FromSeconds(1).Ticks);
                if (_type == HD.Common.DataTypeX.EquiLength)
                    return (Int64)(_rangeEnd * 1000);   //from m to mm
                return 0;
            }
        }

        public int NrBlobs
        {
            get
            {
                return _iBlobCount;
            }
        }

        public long NewEof
        {
            get { return _fileEofTicks100ns * 10; }
        }

        public void Set(HD.Common.DataTypeX type)
        {
            if (_init is null)
                return;

            _type = type;

            try
            {
                // The non-equidistant flag is passed separately from the base type. The base type
                // is chosen from IsTime and IsLength, and falls back to EquiIndex.
                bool bIsNonEqui = (_type == HD.Common.DataTypeX.NequiTime) ||
                                  (_type == HD.Common.DataTypeX.NequiLength);

                XBaseType baseType = XBaseType.EquiIndex;
                if (_type.IsTime())
                    baseType = XBaseType.EquiTime;
                else if (_type.IsLength())
                    baseType = XBaseType.EquiLength;

                _clockcount = _init(baseType, bIsNonEqui, out _rangeStart, out _rangeEnd);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                throw;  // throw error where the file is opened for the error message
            }
            catch (Exception ex)
            {
                // Other failures are logged and leave the reader uninitialized, so HasClockCount
                // returns false, although _type has already been updated.
                _clockcount = 0;
                garroVik.Log(ex);
            }
        }

        public unsafe int Read(void* pData, int length, out long firstIndex)
        {
            ulong res = _read(pData, length, out int nrValuesRead, out firstIndex);
            // Only the FileChanged result is examined here, and the flag is overwritten on every
            // call, so HasFileEofChanged reflects just the most recent Read.
            _eofChanged = (res == unchecked((ulong)IfReaderError.FileChanged));
            return nrValuesRead;
        }

        public void Stop()
        {
            if (_stop != null)
            {
                try
                {
                    _stop();
                }
                catch (Exception e)
                {
                    garroVik.Log(e);
                }
            }
            // This is reset even when the stop call fails or no delegate exists, so HasClockCount
            // is false afterwards.
            _clockcount = 0;
        }
        #endregion

        #region Interfaces to IncrementalBlobReader
        /// <summary>
        /// The reader instance is bound as the delegate target, so these signatures list only the
        /// method's own parameters and must match them exactly.
        /// </summary>
        delegate ulong InitIBR_Invoker(XBaseType baseType, bool nonEqui, out float rangeStart, out float rangeEnd);
        unsafe delegate ulong IbrInvoker(void* pData, int length, out int nrValsRead, out long firstIndex);
        delegate void StopIBR_Invoker();
        #endregion
    }
}
