using System;
using System.Collections.Generic;
using System.Globalization;

namespace qualelia.qualeliaFilesLiteDotNet
{
    public partial class QualeliaFileReader
    {
        private List<QualeliaChannelReader> m_channels = new List<QualeliaChannelReader>();

        public QualeliaFileReader()
        {
            m_bFileClosed = new FileClosedSignaller(true);
        }

        internal IList<QualeliaChannelReader> ChannelList => m_channels;

        /// <summary>
        /// Opens the file through the native library (a file still open is closed first) and
        /// wraps its channels. Throws when the file can't be read or the password is wrong.
        /// </summary>
        private unsafe void Open(string fileName, string password, bool forUpdate)
        {
            Close();
            m_file = NativeFunctions.OpenFile(fileName, password, forUpdate, false);
            m_bFileClosed = new FileClosedSignaller(false);
            int n = NativeFunctions.ChannelCount(m_file);
            for (int i = 0; i < n; i++)
                m_channels.Add(new QualeliaFileChannelReader(this, NativeFunctions.ChannelAt(m_file, i)));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Closes the file; its channel, module and info field objects report it closed.
        /// </summary>
        public virtual unsafe void Close()
        {
            m_bFileClosed.fileClosed = true;
            m_channels = new List<QualeliaChannelReader>();
            if (m_file != null)
            {
                NativeFunctions.CloseFile(m_file);
                m_file = null;
            }
        }

        private void ReleaseNative()
        {
            Close();
        }

        public virtual string GetVersion()
        {
            return NativeFunctions.LibraryVersion();
        }

        /// <summary>
        /// Gets a channel by its ID (ChannelID.Equals), or null if the file has no such channel.
        /// </summary>
        public virtual QualeliaChannelReader QueryChannelByID(ChannelID id)
        {
            if (m_bFileClosed.fileClosed)
                throw new InvalidOperationException("File not opened");
            foreach (QualeliaChannelReader c in m_channels)
                if (c.GetID().Equals(id))
                    return c;
            return null;
        }

        /// <summary>
        /// Reads the quick facts of a file from its header alone (no password needed): start and
        /// end time, the UTC offset from the info field "$PDA_UtcOffset" (e.g. "+02:00", local
        /// minus UTC), whether it is still being written and whether it has a password.
        /// </summary>
        public static unsafe QualeliaShortFileInfo ReadShortFileInfo(string path)
        {
            CQualeliaFile* f = NativeFunctions.OpenFile(path, null, false, true);
            try
            {
                QualeliaShortFileInfo info = new QualeliaShortFileInfo();
                info.StartTime = new DateTime(f->start_time(), DateTimeKind.Local);
                info.EndTime = new DateTime(f->end_time(), DateTimeKind.Local);
                info.FileIsBusy = f->busy();
                info.PasswordProtected = f->password_protected();
                IDictionary<string, string> fields = new InfoFieldDictionary(f, (CHeader*)f);
                string s;
                TimeSpan offset;
                if (fields.TryGetValue("$PDA_UtcOffset", out s)
                    && TimeSpan.TryParse(s.Replace("+", string.Empty), CultureInfo.InvariantCulture, out offset))
                {
                    info.UtcOffset = (int)offset.TotalMinutes;
                    info.UtcOffsetValid = true;
                }
                if (fields.TryGetValue("configid", out s))
                    int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out info.ConfigId);
                return info;
            }
            finally
            {
                NativeFunctions.CloseFile(f);
            }
        }
    }
}
