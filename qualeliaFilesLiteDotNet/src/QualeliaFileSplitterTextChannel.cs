/*
 * Handles text channels by loading all timestamps and strings at once through QueryNEData. Create
 * returns null unless the reader reports Text, and no incremental read is started.
 */
using System.ComponentModel;

namespace qualelia.qualeliaFilesLiteDotNet
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class QualeliaFileSplitterTextChannel : QualeliaFileSplitterChannel
    {
        string[] m_texts;
        double[] m_timestamps;
        int index;
        public static QualeliaFileSplitterTextChannel Create(QualeliaChannelReader channelReader)
        {
            if (channelReader == null || !channelReader.Text) return null;
            return new QualeliaFileSplitterTextChannel(channelReader);
        }
        private QualeliaFileSplitterTextChannel(QualeliaChannelReader channelReader)
        {
            this.channelReader = channelReader;
            channelReader.QueryNEData(out m_timestamps, out m_texts);
            // Starts at the first text entry.
            index = 0;
        }
    }
}
