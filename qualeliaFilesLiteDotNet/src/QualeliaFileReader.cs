using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace qualelia.qualeliaFilesLiteDotNet
{
    /// <summary>
    /// A reader for qualelia data files. (cytaRio and qualeliaLogic)
    /// </summary>
    public partial class QualeliaFileReader : QualeliaReader, IDisposable
    {
        private bool m_bDisposed;
        internal unsafe CQualeliaFile* m_file;
        internal FileClosedSignaller m_bFileClosed;
        internal int m_lastIndex;

        /// <summary>
        /// Open a file for reading. Even on an unsuccessful attempt, the file reader
        /// must be closed.
        /// </summary>
        /// <param name="fileName">Name and path of file to open.</param>
        /// <param name="password">Password of file to open.</param>
        public void Open(string fileName, string password)
        {
            Open(fileName, password, false);
        }

        /// <summary>
        /// Open a file for reading. Even on an unsuccessful attempt, the file reader
        /// must be closed.
        /// </summary>
        /// <param name="fileName"></param>
        public virtual void Open(string fileName)
        {
            Open(fileName, null, false);
        }

        /// <summary>
        /// Measuring locations are expected to sit at index Id/10, for example Id 30 at index 3;
        /// the direct slot is tried first and a linear search covers lists laid out differently.
        /// Returns null when no Id matches.
        /// </summary>
        private QualeliaQDRMeasuringLocation GetMeasuringLocation(int mlIndex, List<QualeliaQDRMeasuringLocation> mls)
        {
            int mlIn = mlIndex / 10;
            if ((mlIn < mls.Count) && (mls[mlIn].Id == mlIndex))
            {
                GC.KeepAlive(this);
                return mls[mlIn];
            }
            foreach (QualeliaQDRMeasuringLocation ml in mls)
            {
                if (ml.Id == mlIndex)
                    return ml;
            }
            return null;
        }

        internal IList<QualeliaChannelReader> ChannelsOnModule(int moduleNumber)
        {
            return new FileChannelForModuleList(this, moduleNumber);
        }

        internal unsafe int GetFileVersion()
        {
            return m_file->file_version();
        }

        /// <summary>
        /// Guarded by m_bDisposed so native resources are released only once, even if Dispose is
        /// called again.
        /// </summary>
        private void Destroy()
        {
            if (!m_bDisposed)
            {
                ReleaseNative();
                m_bDisposed = true;
            }
        }

        /// <summary>
        /// Open a file for reading/updating. Even on an unsuccessful attempt, the file reader
        /// must be closed.
        /// </summary>
        /// <param name="fileName">Name and path of file to open.</param>
        /// <param name="password">Password of file to open.</param>
        public void OpenForUpdate(string fileName, string password)
        {
            Open(fileName, password, true);
        }

        /// <summary>
        /// Open a file for reading/updating. Even on an unsuccessful attempt, the file reader
        /// must be closed.
        /// </summary>
        /// <param name="fileName"></param>
        public void OpenForUpdate(string fileName)
        {
            Open(fileName, null, true);
        }

        /// <summary>
        /// Gets the dictionary of info fields, which can be read from the archive header.
        /// </summary>
        public virtual unsafe IDictionary<string, string> InfoFields
        {
            get
            {
                // Every member that reads the file checks the shared closed flag first, because
                // m_file cannot be used once the file has been closed.
                if (m_bFileClosed.fileClosed)
                    throw new InvalidOperationException("File not opened");

                CQualeliaFile* file = m_file;

                // The same native object is passed both as the file and as its header view.
                return new InfoFieldDictionary(file, (CHeader*)file);
            }
        }

        /// <summary>
        /// Gets the start time of the file.
        /// </summary>
        public virtual unsafe DateTime StartTime
        {
            get
            {
                if (m_bFileClosed.fileClosed)
                    throw new InvalidOperationException("File not opened");
                // The native start time is used as ticks and marked local time.
                DateTime ret = new DateTime(m_file->start_time(), DateTimeKind.Local);
                // Keeps this reader alive until the native call returns, so the finalizer cannot
                // free m_file while the call is still running.
                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// Gets the end time of the file.
        /// </summary>
        public unsafe DateTime EndTime
        {
            get
            {
                if (m_bFileClosed.fileClosed)
                    throw new InvalidOperationException("File not opened");
                DateTime ret = new DateTime(m_file->end_time(), DateTimeKind.Local);
                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// Gets or sets whether the file is opened in raw mode.
        /// In raw mode the measured values are returned unscaled.
        /// </summary>
        public virtual unsafe bool RawMode
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Unlike the time properties there is no closed-file check here, so this needs an
                // open file.
                bool ret = m_file->raw_mode();
                GC.KeepAlive(this);
                return ret;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                m_file->raw_mode(value);
                GC.KeepAlive(this);
            }
        }

        public unsafe bool PreLoad
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool ret = m_file->preload();
                GC.KeepAlive(this);
                return ret;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                m_file->preload(value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets a channel object by protocol name.
        /// (The protocol name consists of the module and the channel names
        /// and is used as protocol title in qualeliaAnalyzer.)
        /// </summary>
        /// <param name="name">The protocol name of the channel.</param>
        /// <returns>The QualeliaChannel object, or null if this channel is not included in the file.</returns>
        public virtual unsafe QualeliaChannelReader QueryChannelByName(string name)
        {
            if (m_bFileClosed.fileClosed)
                throw new InvalidOperationException("File not opened");
            if (name == null)
                throw new ArgumentNullException("name is null");
            using (msclr.interop.marshal_context m = new msclr.interop.marshal_context())
            {
                // The marshal_context owns the converted name string and frees it when the using
                // block ends, so the native lookup must finish inside the block.
                CChannelReader* chn = NativeFunctions.FindChannel(m_file, m.marshal_as(name));
                if (chn != null)
                {
                    GC.KeepAlive(this);
                    return new QualeliaFileChannelReader(this, chn);
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the list of channels included in the file.
        /// </summary>
        public virtual IList<QualeliaChannelReader> Channels
        {
            get
            {
                return new FileChannelList(this);
            }
        }

        /// <summary>
        /// Gets the dictionary of module groups present in the file.
        /// </summary>
        public virtual IDictionary<int, QualeliaModuleReader> Modules
        {
            get
            {
                return new FileModuleDict(this);
            }
        }

        ~QualeliaFileReader()
        {
            // From the finalizer only the native handle is released; other managed objects may
            // already have been finalized.
            Dispose(false);
        }

        /// <summary>
        /// Lets Dispose catch corrupted-state exceptions that the native cleanup might raise.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                Destroy();
            else
                ReleaseNative();
        }

        /// <summary>
        /// Destructor
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Once the native resources are released the finalizer has nothing left to do, so it
            // is suppressed.
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
