/*
 * Exposes the modules of a native file as a read-only dictionary keyed by module number. Lookups
 * call Module1.FindModule on the native file pointer taken from the reader. Each hit is wrapped in
 * a new QualeliaModuleReader that shares the reader's closed flag. Count, ContainsKey and the
 * indexer check that flag first and throw ArgumentException once it is set. Every setter, Add,
 * Remove and Clear throws ReadOnlyException. Enumeration and the Keys and Values views are built
 * from the reader, not from this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using std;

namespace qualelia.qualeliaFilesLiteDotNet
{
  internal partial class FileModuleDict : IDictionary<int, QualeliaModuleReader>
  {
    /// <summary>
    /// Pointer copied once from the reader at construction; lookups use this copy.
    /// </summary>
    private unsafe CQualeliaFile* m_file;
    private QualeliaFileReader m_reader;

    /// <summary>
    /// Modules are looked up by module number, not by position. Every read builds a new
    /// QualeliaModuleReader, so two reads of one key return different objects.
    /// </summary>
    public virtual unsafe QualeliaModuleReader this[int key]
    {
      set => throw new ReadOnlyException();
      get
      {
        // The flag is checked before any native access, so a closed file fails here instead of
        // reaching FindModule.
        if (this.m_reader.m_bFileClosed.fileClosed)
          throw new ArgumentException("The file this module belongs to has been closed.");
        CModule* module = Module1.FindModule(m_file, key);
        // A zero pointer means no module has this number, and the indexer throws instead of
        // returning null.
        if ((IntPtr) module == IntPtr.Zero)
          throw new ArgumentException("The requested module was not found in this file.");
        QualeliaModuleReader moduleReader = new QualeliaModuleReader(m_reader.m_file, m_reader, module, m_reader.m_bFileClosed);
        // Keeps this object reachable until the native calls above have finished with its fields.
        GC.KeepAlive(this);
        return moduleReader;
      }
    }

    internal unsafe FileModuleDict(QualeliaFileReader reader)
    {
      this.m_file = reader.m_file;
      this.m_reader = reader;
    }

    public virtual unsafe int Count
    {
      get
      {
        if (this.m_reader.m_bFileClosed.fileClosed)
          throw new ArgumentException("The file this module belongs to has been closed.");
        // The count is read straight from the native file structure, without walking the modules.
        int count = this.m_file->m_moduleCount;
        GC.KeepAlive(this);
        return count;
      }
    }

    public virtual bool IsReadOnly
    {
      [return: MarshalAs(UnmanagedType.U1)] get => true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool ContainsKey(int key)
    {
      if (this.m_reader.m_bFileClosed.fileClosed)
        throw new ArgumentException("The file this module belongs to has been closed.");
      bool found;
      if (Module1.FindModule(this.m_file, key) == null)
        found = false;
      else
        found = true;
      GC.KeepAlive(this);
      return found;
    }

    public virtual void Add(KeyValuePair<int, QualeliaModuleReader> kvp) => throw new ReadOnlyException();

    public virtual void Add(int key, QualeliaModuleReader value) => throw new ReadOnlyException();

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool Remove(KeyValuePair<int, QualeliaModuleReader> keyval)
    {
      throw new ReadOnlyException();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool Remove(int key) => throw new ReadOnlyException();

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool Contains(KeyValuePair<int, QualeliaModuleReader> kvp)
    {
      bool found;
      // A pair matches only when a module exists for the key and its ModuleNumber equals that key.
      // The pair's Value is never compared, so for key 3 any reader object passes if module 3
      // exists.
      if (this.TryGetValue(kvp.Key, out QualeliaModuleReader module) && 
          module != null && 
          module.ModuleNumber == kvp.Key)
      {
        found = true;
      }
      else
        found = false;
      GC.KeepAlive(this);
      return found;
    }

    public virtual void Clear() => throw new ReadOnlyException();

    /// <summary>
    /// Each call builds a new enumerator from the reader; this dictionary's own fields are not
    /// used.
    /// </summary>
    public virtual IEnumerator<KeyValuePair<int, QualeliaModuleReader>> GetEnumerator()
    {
      return new ModuleEnumerator(this.m_reader);
    }

    public virtual IEnumerator NonGenericGetEnumerator() => 
      new ModuleEnumerator(this.m_reader);

    IEnumerator IEnumerable.GetEnumerator() => this.NonGenericGetEnumerator();

    /// <summary>
    /// Each access builds a new view over the reader rather than returning a cached collection.
    /// </summary>
    public virtual ICollection<int> Keys => new ModuleKeyCollection(this.m_reader);

    public virtual ICollection<QualeliaModuleReader> Values => new ModuleValueCollection(this.m_reader);
  }
}
