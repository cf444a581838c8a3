using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace qualelia.qualeliaFilesLiteDotNet
{
    /// <summary>
    /// Read-only list of the channels of an open file.
    /// </summary>
    internal class FileChannelList : ReadOnlyCollection<QualeliaChannelReader>
    {
        internal FileChannelList(QualeliaFileReader reader) : base(reader.ChannelList)
        {
        }
    }

    /// <summary>
    /// Read-only list of the channels of one module of an open file.
    /// </summary>
    internal class FileChannelForModuleList : ReadOnlyCollection<QualeliaChannelReader>
    {
        internal FileChannelForModuleList(QualeliaFileReader reader, int moduleNumber)
            : base(reader.ChannelList.Where(c => c.GetID().ModuleNumber == moduleNumber).ToList())
        {
        }
    }
}
