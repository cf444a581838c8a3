/*
 * Gives untyped per-module information, checks for module kind and signal id, and all grids.
 */
namespace qualelia.Client.Data
{
    public interface IPQUInfoProvider
    {
        object GetPQUInfo(int moduleNr);
        bool IsPQUSpectrumModule(int moduleNr);
        bool IsPQUCPUModule(int moduleNr);
        bool IsStandardModule(int moduleNr);
        bool IsPQUSignalId(string id);
        object GetAllPQUGrids();
    }
}
