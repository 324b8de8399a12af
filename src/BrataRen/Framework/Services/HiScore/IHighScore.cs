/*
 * The player's best score: NewScore raises it when beaten, and the listeners hear the new best.
 */
using System;

namespace BrataRen.Framework.Services.HiScore
{
    public interface IHighScore : IProvider
    {
        void NewScore(long score);
        long GetHighScore();
        void AddListener(Action<long> listener);
    }
}
