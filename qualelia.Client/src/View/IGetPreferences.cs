/*
 * Gives the list of preference sets built for a given view host.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace qualelia.Client.View
{
  public interface IGetPreferences
  {
    List<IViewPreferences> GetPreferences(IViewHost host);
  }
}
