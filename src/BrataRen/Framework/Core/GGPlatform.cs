/*
 * UNKNOWN is zero, so an unset platform value reads as UNKNOWN.
 */
namespace BrataRen.Framework.Core
{
    /// <summary>
    /// GG Unity SDK supported platforms enum
    /// </summary>
    public enum GGPlatform
    {
        UNKNOWN = 0,
        UNITY_EDITOR = 1,
        IOS = 2,
        ANDROID = 3,
        AMAZON = 4
    }
}
