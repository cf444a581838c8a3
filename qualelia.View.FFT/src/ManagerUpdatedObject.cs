/*
 * Holds one flag for each manager or settings area, so callers can mark which areas to update.
 */
namespace qualelia.View.FFT
{
    public class ManagerUpdatedObject
    {
        public bool AcManager;
        public bool AbManager;
        public bool LayoutManager;
        public bool PrintSettings;
        public bool GeneralSettings;
        public bool ZoneManager;
        public bool MarkerManager;
        public bool ResourceSettings;

        /// <summary>
        /// Sets every flag to the same value, so true marks all areas and false marks none.
        /// </summary>
        public ManagerUpdatedObject(bool updateValueForAll)
        {
            AcManager = updateValueForAll;
            AbManager = updateValueForAll;
            LayoutManager = updateValueForAll;
            PrintSettings = updateValueForAll;
            GeneralSettings = updateValueForAll;
            ZoneManager = updateValueForAll;
            MarkerManager = updateValueForAll;
            ResourceSettings = updateValueForAll;
        }
    }
}
