/*
 * Holds short file facts such as start and end time, config id, UTC offset and flags as public
 * fields, with no behaviour.
 */
using System;

namespace qualelia.qualeliaFilesLiteDotNet
{
  public class QualeliaShortFileInfo
  {
    public DateTime StartTime;
    public DateTime EndTime;
    public int ConfigId;
    public int UtcOffset;
    public bool UtcOffsetValid;
    public bool FileIsBusy;
    public bool PasswordProtected;
  }
}
