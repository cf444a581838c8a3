/*
 * Supplies image indices for tree nodes by logical or store type, with backup and enabled
 * variants, plus an image count, a module offset and shift-key state.
 */
using qualelia.HD.Common;

namespace qualelia.HD.Client.Interfaces
{
    public interface IHdTreeHelper
    {
        int ImgModulesOffset { get; }

        int ImgCount { get; }

        int GetImageIndex(LogicalType type);

        int GetImageIndex(HdStoreType type);

        int GetImageIndex(HdStoreType type, bool isBackup);

        int GetImageIndex(HdStoreType type, bool isBackup, bool isEnabled);

        bool IsShiftPressed { get; }
    }
}
