/*
 * Marks a game-side provider: a service the game registers in GameServices and fetches through its
 * typed getters. It adds nothing to the IService lifecycle.
 */
namespace BrataRen.Framework.Services
{
    public interface IProvider : IService
    {
    }
}
