/*
 * Four states: Newer is the zero default, followed by Older, Unchanged and New.
 */
namespace ProfileManager
{
    public enum Status
    {
        Newer = 0,
        Older = 1,
        Unchanged = 2,
        New = 3,
    }
}
