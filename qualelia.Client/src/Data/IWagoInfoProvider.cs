/*
 * Gives untyped per-module information, a signal id check and all grids as objects.
 */
namespace qualelia.Client.Data
{
    public interface IWagoInfoProvider
    {
        object GetWagoInfo(int moduleNr);
        bool IsWagoSignalId(string id);
        object GetAllWagoGrids();
    }
}
