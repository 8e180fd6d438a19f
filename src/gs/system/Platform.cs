/*
 * Enumerates runtime platforms with explicit values; Undefined is 0 and thus the default.
 */
namespace gs.system
{
    public enum Platform
    {
        Undefined = 0,
        iOS = 1,
        Android = 2,
        Web = 3,
        StandaloneWindows = 4,
        StandaloneOSX = 5,
        StandaloneLinux = 6
    }
}
