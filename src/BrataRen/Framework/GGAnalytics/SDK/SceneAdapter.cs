/*
 * Persistent Unity component that runs coroutines for code that is not a MonoBehaviour and
 * forwards application pause and quit notifications to at most one pair of listeners. Configurate
 * sets the mode, where DEBUG turns on logging, and returns the instance for chaining. AddListeners
 * replaces any earlier pair and RemoveListeners clears them.
 */
namespace BrataRen.Framework.GGAnalytics.SDK
{
    using System;
    using System.Collections;
    using UnityEngine;

    public class SceneAdapter : MonoBehaviour
    {
        private Mode m_mode;
        private Action<bool> m_onPause;
        private Action m_onApplicationQuit;

        public SceneAdapter Configurate(Mode mode)
        {
            m_mode = mode;

            return this;
        }

        public void AddListeners(Action<bool> onPause, Action onApplicationQuit)
        {
            if(m_mode == Mode.DEBUG)
            {
                Debug.Log("[GA, SceneAdapter] Added listeners.");
            }
            m_onPause = onPause;
            m_onApplicationQuit = onApplicationQuit;
        }

        public void RemoveListeners()
        {
            if(m_mode == Mode.DEBUG)
            {
                Debug.Log("[GA, SceneAdapter] Removing listeners.");
            }
            m_onPause = null;
            m_onApplicationQuit = null;
        }

        /// <summary>
        /// Coroutines started here stop if this GameObject is destroyed or deactivated.
        /// </summary>
        public Coroutine AttachCoroutine(IEnumerator enumerator)
        {
            return StartCoroutine(enumerator);
        }

        private void Awake()
        {
            // Keeps the object, and so any coroutines started through AttachCoroutine, alive
            // across scene loads.
            DontDestroyOnLoad(gameObject);
        }

        private void OnApplicationPause(bool pauseState)
        {
            if(m_mode == Mode.DEBUG)
            {
                Debug.Log("[GA, SceneAdapter] Pause Received: " + pauseState);
            }


            // Listeners are null before AddListeners and after RemoveListeners, so each callback
            // is checked first.
            if(m_onPause != null)
            {
                m_onPause(pauseState);
            }
        }

        private void OnApplicationQuit()
        {
            if(m_mode == Mode.DEBUG)
            {
                Debug.Log("[GA, SceneAdapter] Quit Received.");
            }

            if(m_onApplicationQuit != null)
            {
                m_onApplicationQuit();
            }
        }
    }
}
