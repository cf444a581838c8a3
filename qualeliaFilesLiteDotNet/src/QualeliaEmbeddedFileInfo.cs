/*
 * Holds an embedded file's name, offset and size as public fields, with no behaviour.
 */
using System;

namespace qualelia.qualeliaFilesLiteDotNet
{
  public class QualeliaEmbeddedFileInfo
  {
    public string Filename;
    public UInt64 Offset;
    public UInt64 Size;
  }
}
