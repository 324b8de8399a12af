/*
 * The trash that takes unwanted pieces: its spaces are used one by one, refilled in full, and a
 * rewarded video can refill it once it has been made available. Listeners hear (max, used).
 */
using System;

namespace BrataRen.Framework.Services.PieceTrashService
{
    public interface IPieceTrash : IProvider
    {
        void AddListener(Action<int, int> listener);
        void RemoveListener(Action<int, int> listener);
        bool HasFreeSpace();
        bool IsVideoAvailable();
        void UseVideo();
        void SetVideoAvailable();
        int GetMaxSpace();
        int GetUsedSpace();
        void GiveFullSpace();
        void UseSpace(int count = 1);
    }
}
