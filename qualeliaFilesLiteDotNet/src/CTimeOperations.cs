/*
 * Declares an internal class with no members, fields or behaviour.
 */
namespace qualelia.qualeliaFilesLiteDotNet
{
  internal class CTimeOperations
  {
  }
}
