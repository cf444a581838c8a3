/*
 * Lets the enabled state of a view be read and set.
 */
namespace qualelia.Client.View
{
  public interface IViewWithEnable
  {
    bool IsViewEnabled { get; set; }
  }

}
