/*
 * Gives a read-only view of a file's module numbers, backed by the reader's native file. Count and
 * Contains go to the native data on every call, so results follow the file rather than a snapshot.
 * Enumeration is done by ModuleKeyEnumerator. Add, Remove and Clear all throw
 * NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using std;

namespace qualelia.qualeliaFilesLiteDotNet
{
  internal partial class ModuleKeyCollection : ICollection<int>
  {
    private QualeliaFileReader m_reader;

    internal ModuleKeyCollection(QualeliaFileReader reader) => this.m_reader = reader;

    public virtual void Add(int item) => throw new NotSupportedException("Not supported because this would require modifying parent Module collection");

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool Remove(int item) => throw new NotSupportedException("Not supported because this would require modifying parent Module collection");

    public virtual void Clear() => throw new NotSupportedException("Not supported because this would require modifying parent Module collection");

    public virtual bool IsReadOnly
    {
      [return: MarshalAs(UnmanagedType.U1)] get => true;
    }

    public virtual unsafe int Count
    {
      get
      {
        // Reads m_reader.m_file on each call rather than a pointer copied at construction.
        int count = this.m_reader.m_file->m_moduleCount;
        GC.KeepAlive(this);
        return count;
      }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool Contains(int key)
    {
      bool found;
      // A null result from FindModule means the number is absent from the file.
      if (Module1.FindModule(this.m_reader.m_file, key) == null)
        found = false;
      else
        found = true;
      GC.KeepAlive(this);
      return found;
    }

    public virtual IEnumerator<int> GetEnumerator() => new ModuleKeyEnumerator(this.m_reader);

    public virtual IEnumerator EnumeratorNonGeneric() => new ModuleKeyEnumerator(this.m_reader);

    IEnumerator IEnumerable.GetEnumerator() => this.EnumeratorNonGeneric();
  }
}
