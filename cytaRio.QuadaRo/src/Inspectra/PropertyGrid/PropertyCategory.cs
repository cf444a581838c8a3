namespace cytaRio.QuadaRo.Inspectra.PropertyGrid
{
    /// <summary>
    /// Category ranks for MoveCategoryUp: a higher rank puts the category higher in the grid.
    /// </summary>
    public static class PropertyCategory
    {
        public const int ADVANCED_OPTIONS = 1;
        public const int ORBIT_ADVANCED_OPTIONS = 2;
        public const int ORBIT_ANGLES = 3;
        public const int BASIC_OPTIONS = 4;
    }
}
