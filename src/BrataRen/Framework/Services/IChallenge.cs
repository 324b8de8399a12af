/*
 * The challenge mode's state as the game reads it: whether a challenge is being played.
 * ChallengeProvider holds it.
 */
namespace BrataRen.Framework.Services
{
    public interface IChallenge : IProvider
    {
        void SetIsInChallenge(bool value);
        bool IsInChallenge();
    }
}
