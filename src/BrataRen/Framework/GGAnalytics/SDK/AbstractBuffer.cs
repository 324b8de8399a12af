namespace BrataRen.Framework.GGAnalytics.SDK
{
    public abstract class AbstractBuffer : IBuffer
    {
        public abstract void Send(Event anEvent);

        public abstract void Persist();

        public abstract void KickQueue();

        public abstract void DestroyBuffer();

        public abstract bool HasPendingEvents();
    }
}
