/*
 * Wraps any dictionary and passes reads through to it. Every Add, Remove, Clear and setter throws
 * ReadOnlyException. Each member calls GC.KeepAlive(this) after touching m_data, so the wrapper
 * stays reachable until the call ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;

namespace qualelia.qualeliaFilesLiteDotNet
{
  internal class ReadOnlyDictionary<KeyType, ValueType> : IDictionary<KeyType, ValueType>
  {
    /// <summary>
    /// Held by reference, not copied, so changes made through the original dictionary show through
    /// this view. It is protected so subclasses can change how keys are looked up.
    /// </summary>
    protected IDictionary<KeyType, ValueType> m_data;

    public ReadOnlyDictionary(IDictionary<KeyType, ValueType> data) => this.m_data = data;

    /// <summary>
    /// Wraps a new empty dictionary, which nothing in this class can fill.
    /// </summary>
    public ReadOnlyDictionary() => this.m_data = new Dictionary<KeyType, ValueType>();

    public virtual int Count
    {
      get
      {
        int count = this.m_data.Count;
        GC.KeepAlive(this);
        return count;
      }
    }

    public virtual bool IsReadOnly
    {
      // Always true, whatever the wrapped dictionary reports.
      [return: MarshalAs(UnmanagedType.U1)] get => true;
    }

    public virtual ValueType this[KeyType key]
    {
      get
      {
        // A missing key throws KeyNotFoundException from the wrapped dictionary.
        ValueType valueType = this.m_data[key];
        GC.KeepAlive(this);
        return valueType;
      }
      set => throw new ReadOnlyException();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool ContainsKey(KeyType key)
    {
      bool found = this.m_data.ContainsKey(key);
      GC.KeepAlive(this);
      return found;
    }

    public virtual ICollection<KeyType> Keys
    {
      get
      {
        // Returns the wrapped dictionary's own key collection rather than a copy.
        ICollection<KeyType> keys = this.m_data.Keys;
        GC.KeepAlive(this);
        return keys;
      }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool TryGetValue(KeyType key, out ValueType value)
    {
      bool found = this.m_data.TryGetValue(key, out value);
      GC.KeepAlive(this);
      return found;
    }

    public virtual ICollection<ValueType> Values
    {
      get
      {
        ICollection<ValueType> values = this.m_data.Values;
        GC.KeepAlive(this);
        return values;
      }
    }

    /// <summary>
    /// Mutators throw ReadOnlyException from System.Data rather than NotSupportedException.
    /// </summary>
    public virtual void Add(KeyType key, ValueType value) => throw new ReadOnlyException();

    public virtual void Add(KeyValuePair<KeyType, ValueType> keyval) => throw new ReadOnlyException();

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool Remove(KeyType key) => throw new ReadOnlyException();

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool Remove(KeyValuePair<KeyType, ValueType> keyval)
    {
      throw new ReadOnlyException();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool Contains(KeyValuePair<KeyType, ValueType> keyval)
    {
      // Both key and value must match, using the wrapped dictionary's own comparison rules.
      bool found = this.m_data.Contains(keyval);
      GC.KeepAlive(this);
      return found;
    }

    public virtual void Clear() => throw new ReadOnlyException();

    public virtual void CopyTo(KeyValuePair<KeyType, ValueType>[] target, int index)
    {
      // Throws as the wrapped CopyTo does if target has too little room after index.
      this.m_data.CopyTo(target, index);
      GC.KeepAlive(this);
    }

    public virtual IEnumerator<KeyValuePair<KeyType, ValueType>> GetEnumerator()
    {
      // Returns the wrapped enumerator directly, so changing the wrapped dictionary during a loop
      // invalidates it.
      IEnumerator<KeyValuePair<KeyType, ValueType>> enumerator = this.m_data.GetEnumerator();
      GC.KeepAlive(this);
      return enumerator;
    }

    public virtual IEnumerator NonGenericGetEnumerator()
    {
      IEnumerator<KeyValuePair<KeyType, ValueType>> enumerator = this.m_data.GetEnumerator();
      GC.KeepAlive(this);
      return enumerator;
    }

    IEnumerator IEnumerable.GetEnumerator() => this.NonGenericGetEnumerator();
  }
}
