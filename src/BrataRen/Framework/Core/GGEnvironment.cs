/*
 * Lists deployment environments and run modes; UNKNWON is zero, so it is the default value.
 */
namespace BrataRen.Framework.Core
{
    public enum GGEnvironment
    {
        UNKNWON = 0,
        DEVELOPMENT = 1,
        TEST = 2,
        STAGING = 3,
        PRODUCTION = 4
    }

    public enum GGMode
    {
        DEBUG,
        PRODUCTION,
        PRODUCTION_DEBUG
    }
}
