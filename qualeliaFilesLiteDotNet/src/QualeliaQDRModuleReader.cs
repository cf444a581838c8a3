/*
 * Adds a channel list of its own to a module reader. Channels are added through AddChannel, and
 * the Channels override returns a read-only wrapper over that list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace qualelia.qualeliaFilesLiteDotNet
{
  internal class QualeliaQDRModuleReader : QualeliaModuleReader
  {
    private List<QualeliaChannelReader> m_channels;
    private ReadOnlyCollection<QualeliaChannelReader> m_roChannels;

    /// <summary>
    /// Passes a fixed icon index of 13 to the base constructor.
    /// </summary>
    public QualeliaQDRModuleReader(
      QualeliaReader reader,
      int module,
      string name,
      FileClosedSignaller fileClosed)
      : base(reader, module, name, 13)
    {
      List<QualeliaChannelReader> channels = new List<QualeliaChannelReader>();
      this.m_channels = channels;
      this.m_roChannels = new ReadOnlyCollection<QualeliaChannelReader>(channels);
    }

    /// <summary>
    /// Copies the source module's fields but starts with an empty channel list; the source's
    /// channels are not carried over.
    /// </summary>
    public QualeliaQDRModuleReader(QualeliaModuleReader src)
      : base(src)
    {
      List<QualeliaChannelReader> channels = new List<QualeliaChannelReader>();
      this.m_channels = channels;
      this.m_roChannels = new ReadOnlyCollection<QualeliaChannelReader>(channels);
    }

    /// <summary>
    /// The wrapper reads the live list, so channels added later through AddChannel appear in it.
    /// </summary>
    public override IList<QualeliaChannelReader> Channels => this.m_roChannels;

    internal void AddChannel(QualeliaChannelReader channel)
    {
      this.m_channels.Add(channel);
      GC.KeepAlive(this);
    }
  }
}
