/*
 * Internal analytics environment; Sandbox is zero, so it is the default.
 */
namespace BrataRen.Framework.GGAnalytics.SDK
{
    enum Environment
    {
        Sandbox,
        Production
    }
}
