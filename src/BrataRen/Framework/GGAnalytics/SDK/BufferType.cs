/*
 * Selects synchronous or asynchronous buffering for analytics events.
 */
namespace BrataRen.Framework.GGAnalytics.SDK
{
    public enum BufferType
    {
        SYNC,
        ASYNC
    }
}
