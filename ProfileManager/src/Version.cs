/*
 * Enum values None, the zero default, then Version7, Version8 and Version9, numbered 0 to 3.
 */
namespace ProfileManager
{
    public enum Version
    {
        None = 0,
        Version7 = 1,
        Version8 = 2,
        Version9 = 3,
    }
}
