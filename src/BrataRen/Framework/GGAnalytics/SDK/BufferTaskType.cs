/*
 * Lists the operations on an analytics buffer: add, drop head, persist and send.
 */
namespace BrataRen.Framework.GGAnalytics.SDK
{
    public enum BufferTaskType
    {
        ADD,
        REMOVE_HEAD,
        PERSIST,
        SEND
    }
}
