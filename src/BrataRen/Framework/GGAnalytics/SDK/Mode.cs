/*
 * Analytics SDK mode; DEBUG is zero, so it is the default.
 */
namespace BrataRen.Framework.GGAnalytics.SDK
{
    public enum Mode
    {
        DEBUG,
        PROD
    }
}
