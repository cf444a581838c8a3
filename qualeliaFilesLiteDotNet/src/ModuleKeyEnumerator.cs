/*
 * Yields module numbers through a native module_iterator that starts null and is freed by Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using std;

namespace qualelia.qualeliaFilesLiteDotNet
{
  internal partial class ModuleKeyEnumerator : IEnumerator<int>
  {
    private unsafe module_iterator* pIt;
    private QualeliaFileReader m_reader;

    internal unsafe ModuleKeyEnumerator(QualeliaFileReader reader)
    {
      // Null marks that no native iterator has been created yet.
      this.pIt = (module_iterator*) 0;
      this.m_reader = reader;
    }

    protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        module_iterator* pIt = this.pIt;
        if (pIt != null)
        {
          // The field is cleared before the delete, so this object stops pointing at the iterator
          // before its memory is freed.
          this.pIt = (module_iterator*) 0;
          Module1.delete((void*) pIt, 4U);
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
