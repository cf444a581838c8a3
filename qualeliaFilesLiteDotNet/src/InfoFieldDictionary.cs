/*
 * Presents the info fields of one native header as a string-to-string dictionary. It keeps raw
 * pointers to the native file and the header. It reads the count from the header and the writable
 * flag from the file. It hands the header pointer to separate enumerator and key or value
 * collection classes. No closed-file check is made here, so both pointers must stay valid while
 * the dictionary is in use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using std;

namespace qualelia.qualeliaFilesLiteDotNet
{
  internal partial class InfoFieldDictionary : IDictionary<string, string>
  {
    private unsafe CHeader* m_header;
    private unsafe CQualeliaFile* m_file;

    internal unsafe InfoFieldDictionary(CQualeliaFile* file, CHeader* header)
    {
      this.m_header = header;
      this.m_file = file;
    }

    public virtual unsafe int Count
    {
      get
      {
        int count = this.m_header->InfoFieldCount;
        GC.KeepAlive(this);
        return count;
      }
    }

    public virtual unsafe bool IsReadOnly
    {
      // Read-only exactly when the native writable field is zero; any nonzero value allows writes.
      [return: MarshalAs(UnmanagedType.U1)] get => this.m_file->m_writable == 0;
    }

    public virtual void Add(KeyValuePair<string, string> keyval)
    {
      // Splits the pair and forwards to Add(key, value).
      this.Add(keyval.Key, keyval.Value);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Clear is refused even when the file is writable.
    /// </summary>
    public virtual void Clear() => throw new NotSupportedException();

    public virtual unsafe IEnumerator<KeyValuePair<string, string>> GetEnumerator()
    {
      return new InfoFieldEnumerator(this.m_header);
    }

    public virtual unsafe IEnumerator NonGenericGetEnumerator()
    {
      return new InfoFieldEnumerator(this.m_header);
    }

    IEnumerator IEnumerable.GetEnumerator() => this.NonGenericGetEnumerator();

    public virtual unsafe ICollection<string> Keys => new InfoFieldKeyOrValueCollection(this.m_header, true);

    public virtual unsafe ICollection<string> Values => new InfoFieldKeyOrValueCollection(this.m_header, false);
  }
}
