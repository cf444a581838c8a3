/*
 * Registers a control as a named docking window with a docking library State and size, then shows,
 * hides and watches it for visibility changes through the returned IDockingWindow.
 */
using Crownwood.DotNetMagic.Docking;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.Client.View
{
  public interface IDockingService
  {
    IDockingWindow RegisterControl(string id, Control control, string title, Image image, State state, Size size);

    event EventHandler DockingWindowVisibleChanged;
  }

  public interface IDockingWindow
  {
    string Id { get; }
    Control Control { get; }
    bool ShowInFullScreen { get; set; }

    void Show();
    void Hide();
    bool IsVisible();

    event EventHandler VisibleChanged;
  }

}
