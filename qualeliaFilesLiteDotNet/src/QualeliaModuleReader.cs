/*
 * Describes one module and gives its number, name, icon index, info fields and channels. A module
 * built from a name and icon carries a fixed two-entry info dictionary and no native file. A
 * module without that dictionary builds an InfoFieldDictionary over its native header on each
 * read. The copy constructor shares the closed flag and info fields with its source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using std;

namespace qualelia.qualeliaFilesLiteDotNet
{
  public partial class QualeliaModuleReader
  {
    internal unsafe CQualeliaFile* m_file;
    internal int m_module;
    internal int m_icon;
    internal string m_name;
    internal QualeliaReader m_reader;
    internal FileClosedSignaller m_bFileClosed;
    internal IDictionary<string, string> m_infofields;

    /// <summary>
    /// Sets no native file and no closed flag, so the fixed info dictionary built below is what
    /// keeps InfoFields away from native code.
    /// </summary>
    internal unsafe QualeliaModuleReader(QualeliaReader reader, int module, string name, int iconIndexed)
    {
      this.m_reader = reader;
      this.m_file = (CQualeliaFile*) 0;
      this.m_icon = iconIndexed;
      this.m_name = name;
      this.m_module = module;
      // The wrapper lower-cases keys, so "ImageIndex" becomes "imageindex". Only because this
      // dictionary ignores case does that still find the "imageIndex" entry.
      var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      d.Add("imageIndex", this.m_icon.ToString());
      d.Add("name", this.m_name);
      this.m_infofields = new ReadOnlyCaseInsensitiveStringDictionary<string>(d);
    }

    /// <summary>
    /// Copies every field, and the closed flag and info dictionary are shared by reference, so
    /// closing the file shows in both readers.
    /// </summary>
    internal unsafe QualeliaModuleReader(QualeliaModuleReader src)
    {
      this.m_bFileClosed = src.m_bFileClosed;
      this.m_reader = src.m_reader;
      this.m_file = src.m_file;
      this.m_name = src.m_name;
      this.m_module = src.m_module;
      this.m_icon = src.m_icon;
      this.m_infofields = src.m_infofields;
    }

    public virtual unsafe IDictionary<string, string> InfoFields
    {
      get
      {
        IDictionary<string, string> infofields = this.m_infofields;
        // A dictionary set at construction is returned as is; only readers without one go on to
        // the native header.
        if (infofields != null)
          return infofields;
        // Checked before FindModule so a closed file throws instead of touching native memory.
        if (this.m_bFileClosed.fileClosed)
          throw new InvalidOperationException("File not opened");
        CModule* module = Module1.FindModule(this.m_file, this.m_module);
        // Each call builds a new dictionary that points into the module's native header.
        InfoFieldDictionary infoFields = new InfoFieldDictionary(this.m_file, &module->m_header);
        GC.KeepAlive(this);
        return infoFields;
      }
    }

    public virtual IList<QualeliaChannelReader> Channels
    {
      get
      {
        // Only a QualeliaFileReader can list channels. Any other reader type gets null, not an
        // empty list.
        QualeliaFileReader reader = this.m_reader as QualeliaFileReader;
        if (reader != null)
        {
          IList<QualeliaChannelReader> channels = reader.ChannelsOnModule(this.m_module);
          GC.KeepAlive(this);
          return channels;
        }
        GC.KeepAlive(this);
        return null;
      }
    }

    public virtual int ModuleNumber => this.m_module;

    public virtual int IconIndex => this.m_icon;

    public virtual string Name => this.m_name;
  }
}
