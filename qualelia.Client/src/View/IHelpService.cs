/*
 * Binds a help topic to a control, or shows a topic under a parent.
 */
using System.Windows.Forms;

namespace qualelia.Client.View
{
  public interface IHelpService
  {
    void RegisterHelp(Control ctrl, string helpTopic);

    void ShowHelp(Control parent, string helpTopic);
  }
}
