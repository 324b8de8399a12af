/*
 * Kinds of analytics events, from install and login to revenue.
 */
namespace BrataRen.Framework.GGAnalytics.SDK
{
    public enum EventType
    {
        INSTALL,
        LOGIN,
        EVENT,
        REVENUE,
        SERVER_REVENUE
    }
}
