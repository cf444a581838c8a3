/*
 * Exposes offline data as an ordered list of name and value-list pairs.
 */
using System.Collections.Generic;
using qualelia.Client.Data;

namespace qualelia.Client.View
{
  public interface IFieldsOffline
  {
    IList<KeyValuePair<string, System.Collections.IList>> GetFields();
  }
}
