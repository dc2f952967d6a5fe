/*
 * Gives MainWindow a static ApplyFilters flag, true by default, shared across instances.
 */
namespace ProfileManager
{
    partial class MainWindow
    {
        public static bool ApplyFilters = true;
    }
}
