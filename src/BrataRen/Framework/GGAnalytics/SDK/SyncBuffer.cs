/*
 * Buffer that does its work at once: every event is written to local storage when it is added and
 * when it leaves, and the events go out one at a time, oldest first. A failed send keeps the event
 * for the next kick.
 */
namespace BrataRen.Framework.GGAnalytics.SDK
{
    internal class SyncBuffer : AbstractBuffer
    {
        public SyncBuffer(GAConfig config, SceneAdapter sceneAdapter) : base(config, sceneAdapter) {}

        public override void Send(Event anEvent)
        {
            events.Add(anEvent);
            Persist();
            KickQueue();
        }

        public override void Persist()
        {
            Write();
        }

        public override void KickQueue()
        {
            if(sending != null || events.Count == 0)
            {
                return;
            }

            Event head = events[0];
            sending = head;

            HTTPAdapter.SendEvent(sceneAdapter, config, head, () =>
            {
                sending = null;

                if(events.Remove(head))
                {
                    Persist();
                }

                KickQueue();
            }, () =>
            {
                sending = null;
            });
        }

        public override void DestroyBuffer()
        {
            events.Clear();
            DeleteFile();
        }

        public override bool HasPendingEvents()
        {
            return events.Count > 0;
        }
    }
}
