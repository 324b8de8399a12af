/*
 * Star reward contract that holds a total count plus a per-game and a per-session count, each of
 * the latter with its own reset; listeners receive an int.
 */
using System;

namespace BrataRen.Framework.Services.StarService
{
    public interface IStar : IProvider, IService
    {
        void AddStar(int star);
        bool AddStarWithScore(int currentScore, int targetScore);
        void RemoveStar(int star);
        int GetStarCount();
        int GetStarCountPerGame();
        void ResetStarCountPerGame();
        int GetStarEarnPerSession();
        void ResetStarEarnPerSession();
        void LoadStarEarnPerGame();
        void AddListener(Action<int> listener);
        void RemoveListener(Action<int> listener);
    }
}
