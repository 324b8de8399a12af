/*
 * The scene object that runs the framework's coroutines: services are no MonoBehaviours, so they
 * attach theirs here (modelled on GGAnalytics' SceneAdapter). It is created on first use, kept
 * across scene loads, and is the ICoroutineController handed to HttpAdapterUnityImpl.
 */
using System.Collections;
using BrataRen.Framework.CoroutineController;
using UnityEngine;

namespace BrataRen.Framework.SceneAttach
{
    public class SceneAttachment : MonoBehaviour, ICoroutineController
    {
        private const string OBJECT_NAME = "SceneAttachment";

        private static SceneAttachment instance;

        public static SceneAttachment Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject(OBJECT_NAME).AddComponent<SceneAttachment>();
                }

                return instance;
            }
        }

        public static Coroutine AttachCoroutine(IEnumerator enumerator)
        {
            return Instance.StartCoroutine(enumerator);
        }

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        // Explicit, so that the engine does not take it for the Start message.
        Coroutine ICoroutineController.Start(IEnumerator enumerator)
        {
            return StartCoroutine(enumerator);
        }

        void ICoroutineController.Stop(Coroutine coroutine)
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
        }
    }
}
