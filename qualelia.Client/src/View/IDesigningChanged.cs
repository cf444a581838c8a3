using System.Windows.Forms;

namespace qualelia.Client.View
{
  //changed by the host
  public interface IDesigningChanged
  {
    /// <summary>
    /// Called by the host when the design mode of plrView changes.
    /// </summary>
    void OnDesigningChanged(IViewContainer plrView);
  }

}
