/*
 * Extends the read-only dictionary so the indexer, ContainsKey and TryGetValue lower-case the key
 * before the lookup. Other members, such as Contains on a pair, use the key unchanged. The wrapped
 * dictionary must therefore hold lower-case keys or compare keys without case.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;

namespace qualelia.qualeliaFilesLiteDotNet
{
  internal class ReadOnlyCaseInsensitiveStringDictionary<ValueType> : ReadOnlyDictionary<string, ValueType>
  {
    public ReadOnlyCaseInsensitiveStringDictionary(IDictionary<string, ValueType> data)
      : base(data)
    {
    }

    public override ValueType this[string key]
    {
      get
      {
        // "Name" is looked up as "name". ToLower uses the current culture, and a null key throws
        // NullReferenceException.
        ValueType valueType = this.m_data[key.ToLower()];
        GC.KeepAlive(this);
        return valueType;
      }
      // Writes are refused here just as in the base class.
      set => throw new ReadOnlyException();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool ContainsKey(string key)
    {
      bool found = this.m_data.ContainsKey(key.ToLower());
      GC.KeepAlive(this);
      return found;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool TryGetValue(string key, out ValueType value)
    {
      bool found = this.m_data.TryGetValue(key.ToLower(), out value);
      GC.KeepAlive(this);
      return found;
    }
  }
}
