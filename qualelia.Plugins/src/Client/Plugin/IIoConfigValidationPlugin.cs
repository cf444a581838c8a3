/*
 * Named plugin contract that checks a modified I/O config against the original.
 */
namespace qualelia.Client.Plugin
{
    public interface IIoConfigValidationPlugin
    {
        string GetName();
        int Validate(string originalIoConfigFile, string modifiedIoConfigFile);
    }
}
