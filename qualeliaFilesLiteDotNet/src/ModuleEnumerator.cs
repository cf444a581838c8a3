/*
 * Enumerates a file's modules as number-to-reader pairs through a native module_iterator. The
 * iterator pointer starts null and is freed only in Dispose. Both Current properties return the
 * result of the same CurrentCommon call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using std;

namespace qualelia.qualeliaFilesLiteDotNet
{
  internal partial class ModuleEnumerator : IEnumerator<KeyValuePair<int, QualeliaModuleReader>>
  {
    private unsafe module_iterator* pIt;
    private QualeliaFileReader m_reader;

    internal unsafe ModuleEnumerator(QualeliaFileReader reader)
    {
      // Null means no native iterator exists yet; Dispose relies on this to skip the delete.
      this.pIt = (module_iterator*) 0;
      this.m_reader = reader;
    }

    public virtual KeyValuePair<int, QualeliaModuleReader> Current => this.CurrentCommon();

    object IEnumerator.Current => this.CurrentCommon();

    protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        module_iterator* pIt = this.pIt;
        if (pIt != null)
        {
          // Frees the native iterator, then nulls the field so a second Dispose finds nothing to
          // free.
          Module1.delete((void*) pIt, 4U);
          this.pIt = (module_iterator*) 0;
        }
        GC.KeepAlive(this);
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
    }
  }
}
