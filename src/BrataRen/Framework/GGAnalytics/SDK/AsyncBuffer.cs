/*
 * Buffer that leaves the caller at once: adding, sending, dropping the sent head and writing to
 * local storage are queued as tasks and done one per frame on the scene adapter, so a burst of
 * events is written once. Persist (on pause and quit) writes at once.
 */
namespace BrataRen.Framework.GGAnalytics.SDK
{
    using System.Collections;
    using System.Collections.Generic;

    internal class AsyncBuffer : AbstractBuffer
    {
        /// <summary>
        /// At most one task of each kind waits here, as AddTask skips a kind already queued.
        /// </summary>
        private readonly Queue<BufferTaskType> tasks = new Queue<BufferTaskType>();

        /// <summary>
        /// Events given to Send that have not yet been moved into events.
        /// </summary>
        private readonly Queue<Event> added = new Queue<Event>();

        /// <summary>
        /// Events the collector accepted that still sit in events until a REMOVE_HEAD task drops
        /// them.
        /// </summary>
        private readonly List<Event> delivered = new List<Event>();

        /// <summary>
        /// True while a Run coroutine is attached, so only one runs at a time.
        /// </summary>
        private bool running;

        public AsyncBuffer(GAConfig config, SceneAdapter sceneAdapter) : base(config, sceneAdapter) {}

        public override void Send(Event anEvent)
        {
            added.Enqueue(anEvent);
            AddTask(BufferTaskType.ADD);
        }

        public override void Persist()
        {
            // Events still in added are moved first, so Persist also writes those sent this frame.
            while(added.Count > 0)
            {
                events.Add(added.Dequeue());
            }

            Write();
        }

        public override void KickQueue()
        {
            AddTask(BufferTaskType.SEND);
        }

        public override void DestroyBuffer()
        {
            tasks.Clear();
            added.Clear();
            delivered.Clear();
            events.Clear();
            DeleteFile();
        }

        public override bool HasPendingEvents()
        {
            return events.Count > 0 || added.Count > 0;
        }

        private void AddTask(BufferTaskType task)
        {
            // a task already waiting does the same work
            if(!tasks.Contains(task))
            {
                tasks.Enqueue(task);
            }

            if(!running)
            {
                running = true;
                sceneAdapter.AttachCoroutine(Run());
            }
        }

        private IEnumerator Run()
        {
            while(tasks.Count > 0)
            {
                // One frame passes before each task. Three Send calls in one frame make a single
                // ADD, done the next frame; it queues PERSIST and SEND, done over the two frames
                // after.
                yield return null;

                if(tasks.Count > 0)
                {
                    Do(tasks.Dequeue());
                }
            }

            // Cleared once the queue is empty, so the next AddTask attaches a new coroutine.
            running = false;
        }

        private void Do(BufferTaskType task)
        {
            switch(task)
            {
                case BufferTaskType.ADD:
                    while(added.Count > 0)
                    {
                        events.Add(added.Dequeue());
                    }
                    AddTask(BufferTaskType.PERSIST);
                    AddTask(BufferTaskType.SEND);
                    break;

                case BufferTaskType.REMOVE_HEAD:
                    // Event does not override Equals, so this drops the delivered events by
                    // reference.
                    events.RemoveAll(delivered.Contains);
                    delivered.Clear();
                    AddTask(BufferTaskType.PERSIST);
                    AddTask(BufferTaskType.SEND);
                    break;

                case BufferTaskType.PERSIST:
                    Write();
                    break;

                case BufferTaskType.SEND:
                    SendHead();
                    break;
            }
        }

        private void SendHead()
        {
            // Only one send runs at a time; a head already delivered waits for REMOVE_HEAD before
            // the next event goes out.
            if(sending != null || events.Count == 0 || delivered.Contains(events[0]))
            {
                return;
            }

            Event head = events[0];
            sending = head;

            HTTPAdapter.SendEvent(sceneAdapter, config, head, () =>
            {
                sending = null;
                delivered.Add(head);
                AddTask(BufferTaskType.REMOVE_HEAD);
            }, () =>
            {
                // On failure the head stays first and goes out again at the next SEND task, queued
                // by a later Send or KickQueue.
                sending = null;
            });
        }
    }
}
