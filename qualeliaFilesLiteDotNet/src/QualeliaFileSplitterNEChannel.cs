/*
 * Handles non-equidistant channels by loading all timestamps and values at once through
 * QueryNEData instead of reading incrementally. Create returns null unless the reader reports
 * NonEquidistant.
 */
using System.ComponentModel;

namespace qualelia.qualeliaFilesLiteDotNet
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class QualeliaFileSplitterNEChannel : QualeliaFileSplitterChannel
    {
        double[] m_timestamps;
        int index;
        object m_NEdata;
        public static QualeliaFileSplitterNEChannel Create(QualeliaChannelReader channelReader)
        {
            if (channelReader == null || !channelReader.NonEquidistant) return null;
            return new QualeliaFileSplitterNEChannel(channelReader);
        }
        private QualeliaFileSplitterNEChannel(QualeliaChannelReader channelReader)
        {
            this.channelReader = channelReader;
            channelReader.QueryNEData(out m_timestamps, out m_NEdata);
            // Starts at the first timestamp.
            index = 0;
        }
    }

}
