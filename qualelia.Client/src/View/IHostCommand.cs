/*
 * Runs a host-level command with an untyped argument and returns an untyped result.
 */
namespace qualelia.Client.View
{
  public interface IHostCommand
  {
    object DoCommand(HostCommand command, object argument);
  }
}
