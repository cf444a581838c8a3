using System;
using System.Collections;
using System.Collections.Generic;

namespace qualelia.qualeliaFilesLiteDotNet
{
  internal unsafe partial class InfoFieldDictionary
  {
    /// <summary>
    /// Keys compare case-insensitively. Setting needs a file opened for update; the change
    /// stays in memory.
    /// </summary>
    public virtual string this[string key]
    {
      get
      {
        string value;
        if (!this.TryGetValue(key, out value))
          throw new KeyNotFoundException("No info field " + key);
        return value;
      }
      set
      {
        this.CheckWritable();
        this.m_header->set(key, value);
      }
    }

    public virtual void Add(string key, string value)
    {
      if (this.ContainsKey(key))
        throw new ArgumentException("An info field with this key exists already: " + key);
      this[key] = value;
    }

    public virtual bool ContainsKey(string key) => this.m_header->find(key) >= 0;

    public virtual bool Remove(string key)
    {
      this.CheckWritable();
      return this.m_header->remove(key);
    }

    public virtual bool Remove(KeyValuePair<string, string> keyval) => this.Contains(keyval) && this.Remove(keyval.Key);

    public virtual bool TryGetValue(string key, out string value)
    {
      int i = this.m_header->find(key);
      value = i < 0 ? null : this.m_header->value(i);
      return i >= 0;
    }

    public virtual bool Contains(KeyValuePair<string, string> keyval)
    {
      string value;
      return this.TryGetValue(keyval.Key, out value) && value == keyval.Value;
    }

    public virtual void CopyTo(KeyValuePair<string, string>[] array, int arrayIndex)
    {
      foreach (KeyValuePair<string, string> kv in this)
        array[arrayIndex++] = kv;
    }

    private void CheckWritable()
    {
      if (this.IsReadOnly)
        throw new NotSupportedException("The info fields are read-only; open the file for update.");
    }
  }

  unsafe partial class InfoFieldEnumerator
  {
    public virtual KeyValuePair<string, string> Current => new KeyValuePair<string, string>(m_header->key(index), m_header->value(index));

    object IEnumerator.Current => this.Current;
  }

  unsafe partial class InfoFieldKeyOrValueEnumerator
  {
    public virtual string Current => m_bDoKeys ? m_header->key(index) : m_header->value(index);
  }

  unsafe partial class InfoFieldKeyOrValueCollection
  {
    public virtual bool Contains(string item)
    {
      foreach (string s in this)
        if (m_bDoKeys ? string.Equals(s, item, StringComparison.OrdinalIgnoreCase) : s == item)
          return true;
      return false;
    }

    public virtual void CopyTo(string[] array, int arrayIndex)
    {
      foreach (string s in this)
        array[arrayIndex++] = s;
    }
  }
}
