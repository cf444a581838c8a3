/*
 * Returns untyped information for one module number.
 */
namespace qualelia.Client.Data
{
    public interface IOrbitInfoProvider
    {
        object GetOrbitInfo(int moduleNr);
    }
}
