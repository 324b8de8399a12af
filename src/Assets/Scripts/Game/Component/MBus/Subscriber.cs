/*
 * Receivers implement this interface; OnEvent is handed each Event passed to them.
 */
namespace Assets.Scripts.Game.Component.MBus
{
    public interface Subscriber
    {
        void OnEvent(Event anEvent);
    }
}
