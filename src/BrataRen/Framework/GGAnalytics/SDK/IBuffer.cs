/*
 * Internal event buffer: queue sends, persist, kick the queue, report pending events and tear
 * down.
 */
namespace BrataRen.Framework.GGAnalytics.SDK
{
    interface IBuffer
    {
        void Send(Event anEvent);

        void Persist();

        void KickQueue();

        void DestroyBuffer();

        bool HasPendingEvents();
    }
}
