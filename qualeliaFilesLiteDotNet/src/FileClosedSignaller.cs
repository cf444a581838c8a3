/*
 * Holds a closed flag in an object, so every holder of the reference sees later changes.
 */
using System.Runtime.InteropServices;

namespace qualelia.qualeliaFilesLiteDotNet
{
  internal class FileClosedSignaller
  {
    public bool fileClosed;

    public FileClosedSignaller([MarshalAs(UnmanagedType.U1)] bool closed) => this.fileClosed = closed;
  }
}
