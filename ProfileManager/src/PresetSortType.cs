/*
 * Preset ordering choice: Alphabetical, the zero default, or LastChanged.
 */
namespace ProfileManager
{
    public enum PresetSortType
    {
        Alphabetical = 0,
        LastChanged = 1,
    }
}
