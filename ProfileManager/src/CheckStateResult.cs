/*
 * Three-state result whose zero value, None, is the default, with Existing and New after it.
 */
namespace ProfileManager
{
    public enum CheckStateResult
    {
        None = 0,
        Existing = 1,
        New = 2,
    }
}
