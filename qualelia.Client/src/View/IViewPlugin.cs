/*
 * A plugin gets its host through SetHost, lists its view types in GetViews and builds views by
 * type; IViewPlugin2 adds overloads that take the host on each call.
 */
using qualelia.Client.Data;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;

namespace qualelia.Client.View
{
  public interface IViewPlugin
  {
    void SetHost(IViewHost host);
    ViewInfo[] GetViews();
    IView CreateView(string viewType);

    void GetChannels(XmlNode parentNode, List<string> channels);

    IViewPreferences GetPreferences();
  }

  public interface IViewPlugin2 : IViewPlugin
  {
    IView CreateView(string viewType, IViewHost host);

    IViewPreferences GetPreferences(IViewHost host);
  }

  public interface IClientVersionProvider
  {
    string Version { get; }
  }
}
