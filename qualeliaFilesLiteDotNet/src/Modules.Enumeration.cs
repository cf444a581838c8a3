using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using std;

namespace qualelia.qualeliaFilesLiteDotNet
{
  internal partial class FileModuleDict
  {
    public virtual bool TryGetValue(int key, out QualeliaModuleReader value)
    {
      value = this.ContainsKey(key) ? this[key] : null;
      return value != null;
    }

    public virtual void CopyTo(KeyValuePair<int, QualeliaModuleReader>[] array, int arrayIndex)
    {
      foreach (KeyValuePair<int, QualeliaModuleReader> kv in this)
        array[arrayIndex++] = kv;
    }

    /// <summary>
    /// Steps a native module iterator (made on the first call) to the next module of the file.
    /// </summary>
    internal static unsafe bool MoveNext(QualeliaFileReader reader, ref module_iterator* it)
    {
      if (reader.m_bFileClosed.fileClosed)
        throw new InvalidOperationException("File not opened");
      if (it == null)
      {
        it = (module_iterator*) Marshal.AllocHGlobal(sizeof(module_iterator));
        it->m_index = -1;
      }
      return ++it->m_index < reader.m_file->m_moduleCount;
    }

    internal static unsafe QualeliaModuleReader Current(QualeliaFileReader reader, module_iterator* it)
    {
      if (reader.m_bFileClosed.fileClosed)
        throw new InvalidOperationException("File not opened");
      if (it == null || it->m_index < 0 || it->m_index >= reader.m_file->m_moduleCount)
        throw new InvalidOperationException("The enumerator is not on a module.");
      return new QualeliaModuleReader(reader.m_file, reader, NativeFunctions.ModuleAt(reader.m_file, it->m_index), reader.m_bFileClosed);
    }
  }

  internal unsafe partial class ModuleEnumerator
  {
    public virtual bool MoveNext() => FileModuleDict.MoveNext(this.m_reader, ref this.pIt);

    public virtual void Reset()
    {
      if (this.pIt != null)
        this.pIt->m_index = -1;
    }

    internal KeyValuePair<int, QualeliaModuleReader> CurrentCommon()
    {
      QualeliaModuleReader m = FileModuleDict.Current(this.m_reader, this.pIt);
      return new KeyValuePair<int, QualeliaModuleReader>(m.ModuleNumber, m);
    }
  }

  internal unsafe partial class ModuleKeyEnumerator
  {
    public virtual int Current => FileModuleDict.Current(this.m_reader, this.pIt).ModuleNumber;

    object IEnumerator.Current => this.Current;

    public virtual bool MoveNext() => FileModuleDict.MoveNext(this.m_reader, ref this.pIt);

    public virtual void Reset()
    {
      if (this.pIt != null)
        this.pIt->m_index = -1;
    }
  }

  internal unsafe partial class ModuleValueEnumerator
  {
    public virtual bool MoveNext() => FileModuleDict.MoveNext(this.m_reader, ref this.pIt);

    public virtual void Reset()
    {
      if (this.pIt != null)
        this.pIt->m_index = -1;
    }

    internal QualeliaModuleReader CurrentCommon() => FileModuleDict.Current(this.m_reader, this.pIt);
  }

  internal partial class ModuleKeyCollection
  {
    public virtual void CopyTo(int[] array, int arrayIndex)
    {
      foreach (int k in this)
        array[arrayIndex++] = k;
    }
  }

  internal partial class ModuleValueCollection
  {
    public virtual void CopyTo(QualeliaModuleReader[] array, int arrayIndex)
    {
      foreach (QualeliaModuleReader m in this)
        array[arrayIndex++] = m;
    }
  }
}
