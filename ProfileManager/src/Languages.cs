/*
 * Two-value choice between All, the zero default, and List.
 */
namespace ProfileManager
{
    public enum Languages
    {
        All = 0,
        List = 1,
    }
}
