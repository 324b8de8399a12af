/*
 * The game's local notifications: the reminders sent while the player is away.
 */
namespace BrataRen.Framework.Services.Notifications
{
    public interface INotification : IProvider
    {
    }
}
