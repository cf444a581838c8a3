/*
 * Gives a read-only view of a file's modules as readers, backed by the reader's native file. Count
 * reads the native module count on each call. Contains checks the native file for the item's
 * module number. Enumeration is done by ModuleValueEnumerator. Add, Remove and Clear all throw
 * NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using std;

namespace qualelia.qualeliaFilesLiteDotNet
{
  internal partial class ModuleValueCollection : ICollection<QualeliaModuleReader>
  {
    private QualeliaFileReader m_reader;

    internal ModuleValueCollection(QualeliaFileReader reader) => this.m_reader = reader;

    public virtual void Add(QualeliaModuleReader item) => throw new NotSupportedException("Not supported because this would require modifying parent Module collection");

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool Remove(QualeliaModuleReader item) => throw new NotSupportedException("Not supported because this would require modifying parent Module collection");

    public virtual void Clear() => throw new NotSupportedException("Not supported because this would require modifying parent Module collection");

    public virtual bool IsReadOnly
    {
      [return: MarshalAs(UnmanagedType.U1)] get => true;
    }

    public virtual unsafe int Count
    {
      get
      {
        // Reads the module count from the native file on each call, so no snapshot is kept.
        int count = this.m_reader.m_file->m_moduleCount;
        GC.KeepAlive(this);
        return count;
      }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool Contains(QualeliaModuleReader other)
    {
      bool found;
      // Membership is decided only by the item's ModuleNumber, so any reader whose number exists
      // in this file counts, whatever file it came from. A null item throws NullReferenceException
      // here.
      if (Module1.FindModule(this.m_reader.m_file, other.ModuleNumber) == null)
        found = false;
      else
        found = true;
      GC.KeepAlive(this);
      return found;
    }

    public virtual IEnumerator<QualeliaModuleReader> GetEnumerator()
    {
      // Each call starts a new enumerator, so separate loops do not share a position.
      return new ModuleValueEnumerator(this.m_reader);
    }

    public virtual IEnumerator EnumeratorNonGeneric()
    {
      return new ModuleValueEnumerator(this.m_reader);
    }

    IEnumerator IEnumerable.GetEnumerator() => this.EnumeratorNonGeneric();
  }
}
