/*
 * Starts coroutines and stops them through the Unity Coroutine handle that Start returns.
 */
using System.Collections;
using UnityEngine;

namespace BrataRen.Framework.CoroutineController
{
    public interface ICoroutineController
    {
        Coroutine Start(IEnumerator enumerator);

        void Stop(Coroutine coroutine);
    }
}
